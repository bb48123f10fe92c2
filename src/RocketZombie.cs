using UnityEngine;

public class RocketZombie : Enemy 
{
	/// <summary>
	/// targetRotation is replaced by TargetPlayer before it is used in the attack.
	/// </summary>
	private float startRotation, spiralDelay, rotatedAngle, targetRotation = 35, rotationSpeed = 30f;
	//0- waiting, 1- circular movement, 2- out of the screen, ready to attack, 3- attacking the player
	private int phase;

	private void Start () 
	{
		Initialize ();
		spiralDelay = Random.Range (1.5f, 2f);	//Determines when the rocket start circular movement
	}

	void Update () 
	{
		// Velocity is set every frame from the current rotation, so turning the rigidbody changes
		// the flight path straight away.
		rigBody.velocity = transform.localRotation * moveVector;

		//Wait time to start circular movement
		if (spiralDelay > 0) 
		{
			spiralDelay -= Time.deltaTime;

			if (spiralDelay <= 0) 
			{
				phase = 1;
			}
		}


		if (phase == 1) 
		{
			// Rotating the rocket clockwise with a set target rotation out of the screen
			if (transform.position.y < 4.5f) 
			{	
				// fixedDeltaTime is used inside Update, so the turn rate depends on frame rate,
				// not on real time.
				rigBody.rotation -= rotationSpeed * Time.fixedDeltaTime;
			}
			// Circular movement done, preparing to target player
			else if (transform.position.y > 7.5f) 
			{				
				phase = 2;	
				// These fields are declared in Enemy, so their effect on when ProcessAttack is
				// called is not seen here.
				attackCD = 1;					//Tweaking the standard behavior, 
				attackPosition = 10f;			// so that the attack is ignited on time
			}
		}

		//end of life if hits the floor
		if (transform.position.y < -3.7f)
		{
			Die ();
		}
	}

	//Mostly same as the character's targeting method: gets the player coordinates on the screen, aims the rocket
	private void TargetPlayer () 
	{
		Vector2 distance = gameManager.player.GetPosition () - transform.position;
		// Adding 180 degrees points the sprite's facing along the way to the player.
		targetRotation = 180f + Mathf.Atan2 (distance.y, distance.x) * Mathf.Rad2Deg;
	}

	public override void ProcessAttack () 
	{		
		// The phase check makes the repositioning happen only once, even if ProcessAttack is
		// called again.
		if (phase != 3) 
		{
			phase = 3;

			//moving the rocket above the archer and targeting the player
			transform.position = new Vector3 (Random.Range (6f, 10f), 7.5f, 0);
			TargetPlayer ();
			rigBody.rotation = targetRotation;
		}
	}

	public override void OnDie ()
	{
		//Spawns a cloud on death and destroys it after its particles are played out
		GameObject deathParticles = Instantiate (this.deathParticles, 
			transform.position + Vector3.up, 
			Quaternion.Euler (0, 180, 0));
		gameManager.DestroyObject (deathParticles, deathParticles.GetComponent<ParticleSystem> ().main.duration);
		if(gameManager.gameState == "Playing")
			FindObjectOfType<Achievements> ().IncrementAchievement ("ACHIEVEMENT_ID_ROCKET_ZOMBIE");
	}

	// Called on contact with the character instead of collision
	// kills both the character and the rocket
	public void Detonate (Character character) 
	{
		character.TakeDamage (damage);
		Die ();
	}
}
