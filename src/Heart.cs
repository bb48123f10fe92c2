/*
 * A bobbing target that drifts along its local left at movementSpeed and heals the heroes when
 * killed.
 */
using UnityEngine;

public class Heart : Enemy {
	public float frequency = 2.5f;
	public float magnitude = 1.5f;
	private Vector3 axis;
	private Vector3 pos;
	
	private void Start () {
		Initialize();
		skelAnimation.state.AddAnimation(0, "FLY", true, 0);
		pos = transform.position;
		axis = transform.up;
	}

	private void Update () {
		pos += -transform.right * Time.deltaTime * movementSpeed;
		// pos is the straight track, and the sine offset along the starting up axis adds
		// ±magnitude. At frequency 2.5, one bob lasts 2π/2.5 ≈ 2.5 s.
		transform.position = pos + axis * Mathf.Sin (Time.time * frequency) * magnitude;
	}
	
	override public void OnDie() {
		GameObject spawnedParticles = Instantiate(deathParticles, transform.position, Quaternion.Euler(0f, 180f, 0f));
		Destroy(spawnedParticles, spawnedParticles.GetComponent<ParticleSystem>().main.duration);
		gameManager.HealHeroes();
	}
}
