/*
 * Runs a boss enemy whose fight is a fixed timeline of skeleton-animation sequences. StartAttack
 * launches delayed coroutines, each of which replaces the animation track and queues repeats
 * followed by a looping deflect stance. The effects themselves (spawning enemies, meteors, the
 * escape) only happen when animation events reach ProcessEvent. While any deflect animation plays,
 * Update makes the boss invincible, and OnTakeDamage swaps between the up and down deflect poses;
 * both escape and death report to gameManager through DevilGone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Devil : Enemy 
{ 
	public GameObject spawnCloud, meteorPrefab, victoryBats;
	public AudioClip laughter;
	private BoxCollider2D boxCollider;
	private GameObject shadow;
	/// <summary>
	/// Only shadowAttached starts true; JumpBack clears it, after which Update makes the unparented
	/// shadow follow the boss's x while keeping its own y.
	/// </summary>
	private bool fightStarted, shadowAttached = true;
	private Spawner spawner;
	private BGManager BGManager;

	/// <summary>
	/// At 3, SpawnEnemy produces gargoyles; StartAttack drops it to 0 for early plays, so rats are
	/// spawned instead.
	/// </summary>
	private int spawnLevel = 3;

	private void Start () 
	{
		Initialize ();
		shadow = transform.GetChild (0).gameObject;
		spawner = FindObjectOfType<Spawner> ();
		BGManager = FindObjectOfType<BGManager> ();
		boxCollider = GetComponent<BoxCollider2D> ();

		// DevilIncoming is only announced when the active scene's name contains "Scene".
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name.Contains ("Scene")) 
		{
			gameManager.DevilIncoming ();
		}
	}

	void Update () 
	{
		// Does not attempt to move the shadow until it is detached
		if (HP > 0) 
		{
			if (!shadowAttached && shadow != null) 
			{
				shadow.transform.position = new Vector3 (transform.position.x, shadow.transform.position.y);
			}

			// Any animation whose name contains DEFLECT turns invincibility on; each attack
			// coroutine turns it off again when it starts a new sequence.
			if (!invincible && skelAnimation.AnimationName.Contains ("DEFLECT")) 
			{
				invincible = true;
			}
		}

	}

	public override void ProcessMovement () 
	{
		if (BGManager != null && BGManager.scrolling)
		{
			// Moves only while the background is scrolling, stepping by the fixed timestep.
			transform.position += moveVector * Time.fixedDeltaTime;
		}
	}

	// Determining the attacks and their timing based on the stage of the story
	public void StartAttack (int plays) 
	{
		if (!fightStarted) 
		{
			fightStarted = true;

			// Fewer than 5 plays: three spawn animations start at once, then at 2.6 s JUMP_BACK
			// replaces whatever is queued, and its jumpBack event makes the boss escape.
			if (plays < 5) 
			{// Pre-story, just spawning enemies and escaping

				invincible = false;
				spawnLevel = 0;
				StartCoroutine (StartSpawningEnemy (0f, 3));
				StartCoroutine (StartJumpBack (2.6f));

			} 
			else 
			{	// Starting levels, set cycle of spawning, meteor showers and tongue attacks
				// Every coroutine starts now, so each delay counts in seconds from the start of
				// the fight, not from the previous attack. If a sequence is still queued when the
				// next one fires, SetAnimation replaces it.
				StartCoroutine (StartSpawningEnemy (0f, 2));
				StartCoroutine (StartMeteorShower (7f, 2));

				StartCoroutine (StartSpawningEnemy (11f, 2));
				StartCoroutine (StartTongueAttack (14f, 3));
				StartCoroutine (StartMeteorShower (17f, 2));

				StartCoroutine (StartTongueAttack (20f, 4));
				StartCoroutine (StartMeteorShower (24f, 3));
				StartCoroutine (StartTongueAttack (27f, 3));

				StartCoroutine (StartSpawningEnemy (30f, 3));
				StartCoroutine (StartMeteorShower (35f, 4));

				StartCoroutine (StartTongueAttack (41f, 4));
				StartCoroutine (StartSpawningEnemy (45f, 3));
				StartCoroutine (StartMeteorShower (50f, 4));

				StartCoroutine (StartTongueAttack (55f, 5));
				StartCoroutine (StartSpawningEnemy (61f, 4));
				StartCoroutine (StartMeteorShower (65f, 4));

				StartCoroutine (StartTongueAttack (69f, 5));
				StartCoroutine (StartSpawningEnemy (74f, 4));
				StartCoroutine (StartMeteorShower (78f, 4));

				StartCoroutine (StartTongueAttack (82f, 5));
				StartCoroutine (StartSpawningEnemy (87f, 5));
				StartCoroutine (StartTongueAttack (92f, 5));

				StartCoroutine (StartMeteorShower (97f, 5));
				StartCoroutine (StartTongueAttack (102f, 5));
			}
		}
	}
	// Jump back/escape coroutine
	IEnumerator StartJumpBack (float delay) 
	{
		yield return new WaitForSeconds (delay);
		invincible = false;

		if (gameManager.soundOn) 
		{
			audioSource.PlayOneShot (laughter);
		}

		skelAnimation.state.SetAnimation (0, "JUMP_BACK", false);
	}

	// Performing a meteor shower attack
	IEnumerator StartMeteorShower (float delay, int waves) 
	{
		yield return new WaitForSeconds (delay);

		if (HP > 0) 
		{
			invincible = false;
			skelAnimation.state.SetAnimation (0, "ATTACK_1", false);

			// SetAnimation already plays the first wave, hence waves - 1 repeats; with waves = 2,
			// ATTACK_1 plays twice and then the down stance loops. A value of 1 or less still
			// plays once.
			for (int i = 0; i < waves - 1; i++) 
			{
				skelAnimation.state.AddAnimation (0, "ATTACK_1", false, 0);
			}

			skelAnimation.state.AddAnimation (0, "DEFLECT_STANCE_DOWN", true, 0);
		}
	}

	// Performing a tongue attack
	IEnumerator StartTongueAttack (float delay, int attacks) 
	{
		yield return new WaitForSeconds (delay);

		if (HP > 0) 
		{
			invincible = false;
			skelAnimation.state.SetAnimation (0, "ATTACK_2", false);

			for (int i = 0; i < attacks - 1; i++) 
			{
				skelAnimation.state.AddAnimation (0, "ATTACK_2", false, 0);
			}

			skelAnimation.state.AddAnimation (0, "DEFLECT_STANCE_DOWN", true, 0);
		}
	}

	//	Spawning Enemy Sequence
	IEnumerator StartSpawningEnemy (float delay, int waves) 
	{	
		yield return new WaitForSeconds (delay);

		if (HP > 0) 
		{
			invincible = false;
			skelAnimation.state.SetAnimation (0, "SPAWN_ENEMY", false);

			for (int i = 0; i < waves - 1; i++) 
			{
				skelAnimation.state.AddAnimation (0, "SPAWN_ENEMY", false, 0);
			}

			skelAnimation.state.AddAnimation (0, "DEFLECT_STANCE_DOWN", true, 0);
		}
	}

	// Spawns single cloud and a new enemy at the same time: a gargoyle at full spawn level, a rat otherwise
	private void SpawnEnemy() 
	{
		// After the adjustment below, the cloud sits at the boss position plus (-1, 0.5, -1), and
		// the enemy appears 0.2 below the boss.
		Vector3 cloudPosition = transform.position + Vector3.left * 1f;

		if (spawnLevel == 3) 
		{
			spawner.SpawnGargoyle (transform.position + Vector3.down * 0.2f);
		} 
		else 
		{
			spawner.SpawnRat (transform.position + Vector3.down * 0.2f);
		}

		cloudPosition += Vector3.back + Vector3.up * 0.5f;
		GameObject cloud = Instantiate (spawnCloud, cloudPosition, Quaternion.Euler (0,180,0));
		gameManager.DestroyObject (cloud, cloud.GetComponent<ParticleSystem> ().main.duration);
	} 

	// For escape
	private void JumpBack() 
	{
		// The boss leaps up and right. It and the shadow are destroyed after 1 s, and the shadow
		// is unparented so it stops following the leap.
		rigBody.velocity = new Vector3 (10f, 10f);
		gameManager.DestroyObject (gameObject, 1f);
		gameManager.DestroyObject (shadow, 1f);
		shadow.transform.SetParent (null);
		shadowAttached = false;
		gameManager.DevilGone();
	}

	// Spawns 3 meteors instead of one projectile in the attack
	private void SpawnMeteors() 
	{
		for (int i = 0; i < 3; i++)
		{
			// With i = 0..2, meteors appear at (7, 4.3), (9, 4.65) and (11, 5.0), all falling at
			// (-6, -2.5).
			GameObject meteor = Instantiate (meteorPrefab, new Vector3 (7 + 2 * i, 4.3f + i * 0.35f), Quaternion.identity);
			Rigidbody2D rb = meteor.GetComponent<Rigidbody2D> ();
			rb.velocity = (Vector3.down * 2.5f + Vector3.left * 6f) * 1f;
		}
	}

	//Called from the animation events
	public override void ProcessEvent (string eventString) 
	{
		if (eventString == "spawnEnemy") 
		{
			SpawnEnemy ();
		}
		else if (eventString == "jumpBack")
		{
			JumpBack ();
		}
		else if (eventString == "spawnMeteors") 
		{
			SpawnMeteors ();
		}
	}

	public override void OnTakeDamage (float damage) 
	{
		// A hit in the down stance flips the boss to the looping up stance. A hit in the up stance
		// plays DEFLECT_DOWN and DEFLECT_DOWN_NEXT, then loops the down stance. Hits during any
		// other animation change nothing.
		if (skelAnimation.AnimationName == "DEFLECT_STANCE_DOWN" || skelAnimation.AnimationName == "DEFLECT_DOWN_NEXT") 
		{
			skelAnimation.state.SetAnimation (0, "DEFLECT_UP", false);
			skelAnimation.state.AddAnimation (0, "DEFLECT_STANCE_UP", true, 0);
		}

		else if (skelAnimation.AnimationName == "DEFLECT_STANCE_UP" || skelAnimation.AnimationName == "DEFLECT_UP_NEXT") 
		{
			skelAnimation.state.SetAnimation (0, "DEFLECT_DOWN", false);
			skelAnimation.state.AddAnimation (0, "DEFLECT_DOWN_NEXT", false, 0);
			skelAnimation.state.AddAnimation (0, "DEFLECT_STANCE_DOWN", true, 0);
		}
	}

	public override void OnDie () 
	{					
		// Spawns a burst of smoke on death
		GameObject deathParticles = Instantiate (this.deathParticles, transform.position + Vector3.up, Quaternion.Euler (0, 180, 0));
		gameManager.DestroyObject (deathParticles, deathParticles.GetComponent<ParticleSystem> ().main.duration);
		// The achievement is only unlocked while gameState is "Playing".
		if (gameManager.gameState == "Playing")
			FindObjectOfType<Achievements> ().UnlockAchievement ("ACHIEVEMENT_ID_DEVIL");
		// Turning off the collider keeps the dying boss from being hit again while DEAD plays.
		boxCollider.enabled = false;
		skelAnimation.state.SetAnimation (0, "DEAD", false);
		Destroy (shadow, 2.4f);	// time before collapse
		gameManager.DevilGone();
	}
}
