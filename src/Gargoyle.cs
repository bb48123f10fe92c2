/*
 * A flying enemy that moves in FixedUpdate between random points, pausing 0.1 s at each. While the
 * game is Playing, each arrival starts ATTACK with FLY queued after it. Outside Playing it heads
 * far up and to the left instead. ShootProjectile fires from the SHOT_SPAWN bone toward the
 * player, or along the bone's rotation when not Playing.
 */
using UnityEngine;

public class Gargoyle : Enemy {
	private float movementCD;
	private float movementDelay = 0.1f;
	private Vector3 flightTarget;

	private void Start () {
		Initialize();
		NewFlightTarget();
	}
	
	private void Update () {

	}
	
	private void FixedUpdate() {
		if (movementCD > 0)
			movementCD -= Time.fixedDeltaTime;
		if (movementCD > 0)
			return;
		if (Vector3.Distance(transform.position, flightTarget) <= 0.1f) {
			movementCD = movementDelay;
			rigBody.velocity = Vector2.zero;
			// An attack that is still playing is not restarted. canAttack is raised for the Enemy
			// base to act on.
			if (gameManager.gameState == "Playing" && skelAnimation.AnimationName != "ATTACK") {
				canAttack = true;
				skelAnimation.state.SetAnimation(0, "ATTACK", false);
				skelAnimation.state.AddAnimation(0, "FLY", true, 0);
			}
			NewFlightTarget();
		} else {
			// Puts FLY back if some other animation is current, without cutting off an attack.
			if (skelAnimation.AnimationName != "FLY" && skelAnimation.AnimationName != "ATTACK") {
				skelAnimation.state.SetAnimation(0, "FLY", true);
			}
			rigBody.velocity = Vector3.ClampMagnitude((flightTarget - transform.position) * movementSpeed, movementSpeed);
		}
	}
		
	private void NewFlightTarget() {
		if (gameManager.gameState == "Playing") {
			do {
				flightTarget = new Vector3(Random.Range(-3f, 7f), Random.Range(0f, 3f), transform.position.z);
			} while (Vector3.Distance(transform.position, flightTarget) < 3f);
		}
		else if (transform.position.x > -13f) {
			flightTarget = new Vector3(-15f, transform.position.y + 10, transform.position.z);
		}
	}
	
	override public void ShootProjectile() {
		float speed = 7f;
		var shotSpawnBone = skelAnimation.skeleton.FindBone("SHOT_SPAWN");
		Vector3 spawnPosition = transform.TransformPoint(new Vector3(shotSpawnBone.WorldX, shotSpawnBone.WorldY, 0f));
		GameObject spawnedProjectile = Instantiate(projectilePrefab, spawnPosition, Quaternion.identity);
		float angle;
		if (gameManager.gameState == "Playing") {
			// This is the vector from the player to the projectile, and adding 180° reverses it.
			// For example, with the projectile at (2,1) and the player at (0,1): Atan2 gives 0°,
			// the angle is 180°, and the shot heads left at the player.
			Vector2 target = spawnedProjectile.transform.position - gameManager.player.GetPosition();
			angle = 180 + Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg ;
		} else {
			angle = shotSpawnBone.WorldRotationX;
		}
		spawnedProjectile.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
		// Rotating (7,0,7) about z gives a 7-unit x/y velocity along the angle. The z part is
		// dropped when the vector becomes a Vector2.
		spawnedProjectile.GetComponent<Rigidbody2D>().velocity = spawnedProjectile.transform.localRotation * new Vector3(speed, 0f, speed);
	}
	
	override public void OnDie() {
		GameObject spawnedParticles = Instantiate(deathParticles, transform.position + Vector3.up, Quaternion.Euler(0f, 180f, 0f));
		// The particles are removed through the game manager once their duration ends.
		gameManager.DestroyObject(spawnedParticles, spawnedParticles.GetComponent<ParticleSystem>().main.duration);
	}
}
