/*
 * A meteor enemy sets itself up on start and, on death, spawns a particle effect one unit above
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Meteor : Enemy
{
    private void Start() {
        Initialize();
    }

    private void Update() {
        
    }

    public override void OnDie() {
        var particles = Instantiate(deathParticles, transform.position + Vector3.up, Quaternion.Euler(0, 180, 0));
        // The effect is removed after its system's main duration, so the prefab must carry a
        // ParticleSystem.
        gameManager.DestroyObject (particles, particles.GetComponent<ParticleSystem>().main.duration);
    }
}
