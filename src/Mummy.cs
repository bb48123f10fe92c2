/*
 * Drives a melee enemy on top of Enemy: it loops WALK while stepping along moveVector, starts a
 * one-shot ATTACK only while canAttack is false, and on death spawns a particle effect that is
 * handed to gameManager with the particle system's duration.
 */
using UnityEngine;

public class Mummy : Enemy
{
    private void Start()
    {
        Initialize();
    }

    private void Update()
    {
        
    }

    public override void ProcessMovement()
    {
        if (skelAnimation.AnimationName != "WALK")
            skelAnimation.state.SetAnimation(0, "WALK", true);

        this.transform.position += moveVector * Time.fixedDeltaTime;
    }

    public override void ProcessAttack()
    {
        if (!canAttack)
        {
            canAttack = true;
            skelAnimation.state.SetAnimation(0, "ATTACK", false);
        }

    }

    public override void OnDie()
    {
        GameObject particle = Instantiate(deathParticles, transform.position, Quaternion.Euler(-90f, 0, 0));
        gameManager.DestroyObject(particle, particle.GetComponent<ParticleSystem>().main.duration);
    }
}
