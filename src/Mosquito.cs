/*
 * A flying enemy that hops between random points in FixedUpdate, pausing 0.5 s at each. While
 * Playing it attacks on every third arrival; otherwise it leaves toward the far upper left. In
 * rage mode it gains HP and coins and swaps three skeleton attachments for RAGE ones. A death at
 * rage power level splits it into two copies that can't split again. Deaths during Playing also
 * add one step to an achievement through the Achievements object.
 */
using UnityEngine;

public class Mosquito : Enemy {
	private float movementDelay = 0.5f;
	public Color rageDeathColor;
	public bool canBreed = true;
	private float movementCD;
	private int flightMoves;
	private Vector3 flightTarget;

	private void Start () {
		Initialize();
		NewFlightTarget();
	}
	
	override public void SetupRageMode() {
		// Copies made on death have canBreed cleared, so they skip the rage boost.
		if (!canBreed) {
			return;
		}
		HP += bonusHP;
		// maxHP is raised with HP, so the boosted amount counts as full health.
		maxHP = HP;
		coinsAmount += 5;

		var skeletonRenderer = GetComponent<Spine.Unity.SkeletonRenderer>();
		var skeleton = skeletonRenderer.skeleton;
		
		string key;
		string slotName = "hlava_01";
		// Each key has the form "RAGE/<slot>/<attachment>". It is looked up in the skeleton data
		// and placed into the slot of that name, and the same step repeats for each of the three
		// slots.
		key = "RAGE/" + slotName + "/hlava";
		Spine.Attachment attachment = Spine.Unity.SpineAttachment.GetAttachment(key, skeleton.Data);
		skeleton.FindSlot(slotName).attachment = attachment;
		
		slotName = "telo_01";
		key = "RAGE/" + slotName + "/telo";
		attachment = Spine.Unity.SpineAttachment.GetAttachment(key, skeleton.Data);
		skeleton.FindSlot(slotName).attachment = attachment;
		
		slotName = "telo_02";
		key = "RAGE/" + slotName + "/telo_2";
		attachment = Spine.Unity.SpineAttachment.GetAttachment(key, skeleton.Data);
		skeleton.FindSlot(slotName).attachment = attachment;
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
			flightMoves++;
			// flightMoves counts arrivals. Every third one during Playing triggers an attack and
			// resets the count; outside Playing it just keeps counting.
			if (gameManager.gameState == "Playing" && flightMoves == 3) {
				flightMoves = 0;
				canAttack = true;
				skelAnimation.state.SetAnimation(0, "ATTACK", false);
				skelAnimation.state.AddAnimation(0, "FLY", true, 0);			
			}
			NewFlightTarget();
		} else {
			// While ATTACK or DMG plays, velocity is left as it was, which is zero right after an
			// arrival. So the mosquito holds still during these animations.
			if (skelAnimation.AnimationName != "ATTACK" && skelAnimation.AnimationName != "DMG") {
				rigBody.velocity = Vector3.ClampMagnitude((flightTarget - transform.position) * movementSpeed, movementSpeed);
			}
		}
	}
		
	private void NewFlightTarget() {
		if (gameManager.gameState == "Playing") {
			do {
				flightTarget = new Vector3(Random.Range(-3f, 7f), Random.Range(-0.5f, 2.5f), transform.position.z);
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
			Vector2 target = spawnedProjectile.transform.position - gameManager.player.GetPosition();
			// Adding 180° turns the player-to-projectile angle into a heading toward the player.
			angle = 180 + Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg ;
		} else {
			angle = shotSpawnBone.WorldRotationX;
		}
		spawnedProjectile.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));
		spawnedProjectile.GetComponent<Rigidbody2D>().velocity = spawnedProjectile.transform.localRotation * new Vector3(speed, 0f, speed);
	}
	
	override public void OnTakeDamage(float damage) {
		// Plays a one-off hit reaction, then returns to looping FLY.
		skelAnimation.state.SetAnimation(0, "DMG", false);
		skelAnimation.state.AddAnimation(0, "FLY", true, 0);
	}
	
	override public void OnDie() {
		GameObject spawnedParticles = Instantiate(deathParticles, transform.position + Vector3.up, Quaternion.Euler(0f, 180f, 0f));
		gameManager.DestroyObject(spawnedParticles, spawnedParticles.GetComponent<ParticleSystem>().main.duration);
		if (gameManager.gameState == "Playing") {
			FindObjectOfType<Achievements>().IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
		}
		// Each copy is cloned from this object and shares its audio source. canBreed is cleared so
		// it can't split again, and countDeath is cleared. The death burst is tinted
		// rageDeathColor.
		if (gameManager.powerLevel >= rageLevel && canBreed) {
			spawnedParticles.GetComponent<ParticleSystem>().startColor = rageDeathColor;
			GameObject spawnedEnemy = Instantiate(gameObject, transform.position, Quaternion.identity);
			Mosquito spawnedMosquito = spawnedEnemy.GetComponent<Mosquito>();
			spawnedMosquito.audioSource = audioSource;
			spawnedMosquito.canBreed = false;
			spawnedMosquito.countDeath = false;
			spawnedEnemy = Instantiate(gameObject, transform.position, Quaternion.identity);
			spawnedMosquito = spawnedEnemy.GetComponent<Mosquito>();
			spawnedMosquito.audioSource = audioSource;
			spawnedMosquito.canBreed = false;
			spawnedMosquito.countDeath = false;
		}
	}
}
