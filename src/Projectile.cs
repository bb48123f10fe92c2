using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Projectile : MonoBehaviour 
{
	[SerializeField] private float rotationSpeed = 5f;

	public float damage;
	public float speed;
	private Vector3 speedVector;

	public GameObject hitParticles;

	public AudioSource audioSource;
	public AudioClip hitSound;
	[Range(0f,1f)]
	public float volume = 1f;

	private SpriteRenderer spriteRenderer;
	private Rigidbody2D rigidBody;
	private BoxCollider2D boxCollider;
	private ParticleSystem spawnedParticles;

	private bool hit = false;
	public bool pushing, penetration, homing, DoT, AoE;
	private float hitDelay = 0.5f, hitCD;

	public float fadeTime;
	private Color fadeColor;

	public GameObject[] projectilesList;	// Determines whether a projectile destroys itself and leaves other behind
											// after every OnTriggerEnter2D call

	private float distance;
	private List<Enemy> hitList;	//keeps track of hit enemies for piercing, AoE and Damage over Time projectiles
	private BGManager BGManager;
	private GameManager gameManager;

	private bool autofire;
	private bool initialized;

	private void Start () 
	{
		Initialize ();
	}	
	
	private void Initialize () 
	{
		if (!initialized) 
		{
			// Travel is along local X; rotating by localRotation then clamping to speed keeps the
			// final velocity no longer than speed.
			speedVector = new Vector3 (speed, 0f, 0f);
			spriteRenderer = GetComponent<SpriteRenderer> ();
			rigidBody = GetComponent<Rigidbody2D> ();
			boxCollider = GetComponent<BoxCollider2D> ();

			//----SPECIFIC PROJECTILE BEHAVIOR----
			//for Sniper arrow to  make the particle emitter rotate opposite to the arrow
			if (name.Contains ("Sniper")) 
			{
				ParticleSystem emitter = transform.GetChild (0).GetComponent<ParticleSystem> ();
				emitter.startRotation = Mathf.Deg2Rad * -transform.eulerAngles.z;
			}
			//for Rocket explodes without contact after RocketTimer
			else if (name.Contains ("Rocket")) 
			{
				StartCoroutine (RocketTimer ());
			}

			//for DoT, piercing and AoE projectiles to enable remembering hit enemies
			if (DoT || penetration || AoE) 
			{
				hitList = new List<Enemy> ();
			}

			gameManager = FindObjectOfType<GameManager> ();

			//if in the Launch Screen, turn off homing
			if (SceneManager.GetActiveScene ().name == "Launch Screen") 
			{
				homing = false;	
			}

			if (fadeTime > 0) 
			{
				fadeColor = Color.white;
			}

			rigidBody = GetComponent<Rigidbody2D> ();
		
			initialized = true;

			//Processes the "multiple projectiles" effect: the projectile in the list is spawned and the original destroyed
			if (projectilesList.Length > 0)	//<-- If not empty, the original projectile will destroy itself and spawn the new one
			{
				GameObject particles = Instantiate (hitParticles, new Vector3 (transform.position.x, transform.position.y, -1), Quaternion.Euler (hitParticles.transform.eulerAngles));
				Destroy (particles, particles.GetComponent<ParticleSystem> ().main.duration);

				// Spawns a new random projectile from the projectile list
				GameObject newProj = Instantiate (projectilesList [Random.Range (0, projectilesList.Length)], transform.position, transform.rotation);
				Projectile newProjScript = newProj.GetComponent<Projectile> ();
				newProjScript.audioSource = audioSource;
				newProjScript.damage += damage;
				// Gives the spawned projectile its velocity
				Rigidbody2D rb = newProj.GetComponent<Rigidbody2D> ();
				// Direction comes from this projectile's current velocity, so a zero velocity at
				// Start gives the new projectile zero velocity as well.
				rb.velocity = Vector3.ClampMagnitude (rigidBody.velocity.normalized * newProjScript.speed, newProjScript.speed);

				// Destroys itself
				Destroy (gameObject);
			}
		}
	}

	void Update () 
	{		
		//Updates Damage over Time hits and the background scrolling
		if (DoT) 				
		{
			UpdateDoT ();
		}

		//When Fade Time is set, the sprite changes opacity before destroying
		if (fadeTime > 0) 
		{
			fadeTime -= Time.deltaTime;

			if (fadeTime > 0) 
			{
				fadeColor.a -= 2f * Time.deltaTime;
				spriteRenderer.color = fadeColor;
			}
			else 
			{
				Destroy (gameObject);
			}
		}

		//POTION specific behavior
		if (name.Contains ("Potion")) 
		{
			// Potions break on reaching the floor height even if they hit no enemy, so their
			// damage-over-time cloud still appears.
			if (transform.position.y < -3.5f && !hit) 
			{
				BreakPotion ();
			}
		}

		//ROCKET specific behavior (explosion on collision floor or automatic lock)
		if (name.Contains ("Rocket")) 
		{
			if (transform.position.y < -3.6f && !hit) 
			{
				Explode ();
			}

			//ROCKET autofire and rotation
			if (!hit && homing) 
			{					
				// autofire is never set in this class, so homing here only runs while the left
				// mouse button is held.
				if (autofire || Input.GetMouseButton (0)) // <- When the mouse is held down, rocket homes in on the cursor position
				{
					Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					Vector3 relative = (Vector2)mousePos - (Vector2)transform.position;
					relative.Normalize();

					float angle = Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg;	// <- Converts radians to angles
					// Time.time grows past 1 after the first second, so this lerp then returns the
					// target angle outright; the smoothing comes from the Quaternion.Lerp below.
					angle = Mathf.LerpAngle(transform.rotation.eulerAngles.z, angle, Time.time);

					Quaternion rotationInDirection = Quaternion.AngleAxis(angle, Vector3.forward);
					// rotationSpeed of 5 at 60 fps turns about 8% of the remaining angle per
					// frame.
					transform.rotation = Quaternion.Lerp (transform.rotation, rotationInDirection, Time.deltaTime * rotationSpeed);
					MoveForward ();
				}
			}
		}
		else if (name.Contains ("Mine")) 
		{
			//MINE						
			if (transform.position.y < -3.6f && !hit) 
			{
				Explode ();
			}
		}
	}

	public void MoveForward ()
	{
		rigidBody.velocity = Vector3.ClampMagnitude (transform.localRotation * speedVector, speed);
	}

	//Handles decay of DoT projectiles hits
	private void UpdateDoT () 
	{
		// hitCD stays at 0 until BreakPotion sets it, so the damage ticks and the drift only begin
		// after the potion breaks.
		if (hitCD > 0) 
		{
			hitCD -= Time.deltaTime;

			if (hitCD <= 0) 
			{
				hitCD = hitDelay;

				for (int i = 0; i < hitList.Count; i++) 
				{
					if (hitList [i]) 
					{
						distance = Vector2.Distance (hitList [i].transform.position, transform.position);

						// Only enemies in hitList within 3 units take a tick, every 0.5 s; an
						// enemy that walks away stops taking damage but stays listed.
						if (distance < 3f) 
						{
							hitList [i].TakeDamage (damage, pushing);
						}
					}
				}
			}

			//so the bomb is moving to the left with the background 
			if (BGManager == null) 
			{
				BGManager = FindObjectOfType<BGManager> ();
			}
			else
			{		
				if (BGManager.scrolling) 
				{
					transform.position += Vector3.left * 0.5f * Time.deltaTime;
				}
			}
		}
	}

	IEnumerator RocketTimer () 
	{
		yield return new WaitForSeconds (5f);

		// A rocket that has already hit keeps this coroutine running; the hit flag stops it from
		// exploding a second time.
		if (!hit) 
		{
			Explode ();
		}
	}

	void Explode () 
	{
		hit = true;

		// The sound plays only if the rocket is on screen, which keeps off-screen timer explosions
		// silent.
		if (spriteRenderer.isVisible && gameManager != null && gameManager.soundOn) 
		{
			audioSource.PlayOneShot (hitSound, volume);
		}

		GameObject hitParticles = Instantiate (this.hitParticles, new Vector3 (transform.position.x, transform.position.y, -1f), 
						Quaternion.Euler (this.hitParticles.transform.eulerAngles));

		spriteRenderer.enabled = false;
		boxCollider.enabled = false;
		rigidBody.velocity = Vector3.zero;
				
		Destroy (hitParticles, hitParticles.GetComponent<ParticleSystem> ().main.duration);
		// The object lives 2 s after exploding so the trail particles and the sound can finish.
		Destroy (gameObject, 2f);

		//Turns off remaining cloud of the rocket trail
		if (name.Contains ("Rocket")) 
		{
			transform.GetChild (0).GetComponent<ParticleSystem> ().Stop ();
			transform.GetChild (1).GetComponent<ParticleSystem> ().Stop ();
		}
	}

	void OnBecameInvisible ()
	{
		// ROCKET projectile persists past screen until its collision or timer
		if (name.Contains ("Rocket")) 
		{
			return;
		}
		//Other projectiles destroy themselves when off screen
		else if (!hit) 
		{
			if (name.Contains ("Sniper")) 
			{
				Destroy (gameObject, 1f);
			}
			else 
			{
				Destroy (gameObject);
			}
		}
		//ARROW projectile lingers for 1s before destruction to avoid popping before the whole animation plays on one side of the screen
		else if (name.Contains ("Arrow")) 
		{
			Destroy (gameObject, 1f);
		}
	}

	void BreakPotion()
	{
		hit = true;

		GameObject hitParticles = Instantiate (this.hitParticles, new Vector3 (transform.position.x, transform.position.y, -1f), 
						Quaternion.Euler (this.hitParticles.transform.eulerAngles));
		
		spriteRenderer.enabled = false;
		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = 0;
		rigidBody.gravityScale = 0;
		// The collider grows to 1.5 by 1.5 while staying enabled, so the broken potion keeps
		// touching enemies as a cloud for its 2 s life.
		boxCollider.size = new Vector3(1.5f,1.5f);
		hitCD = hitDelay;
		hitParticles.transform.SetParent (gameObject.transform);

		if (gameManager.soundOn) 
		{
			audioSource.PlayOneShot (hitSound, volume);
		}
	
		Destroy (hitParticles, 2);
		Destroy (gameObject, 2);
	}

	// Called from the Bomb's Explosion Animation
	public void AoEHit ()
	{
		// This animation event can fire before Start, so Initialize runs first to make sure the
		// component references are set.
		Initialize ();
		hit = true;
		spriteRenderer.enabled = false;
		rigidBody.velocity = Vector3.zero;
		rigidBody.angularVelocity = 0;
		rigidBody.gravityScale = 0;
		// The collider stays enabled for 0.1 s so every enemy it overlaps is hit once through Hit
		// before the object is destroyed.
		boxCollider.size = new Vector3 (0.5f, 1.5f);

		if (gameManager.soundOn) 
		{
			audioSource.PlayOneShot (hitSound, volume);
		}
		Destroy (gameObject, 0.1f);
	}

	public void Hit (Enemy hitEnemy)
	{
		//damage over time, piercing and AoE projectiles ignore already hit enemies
		if (DoT || penetration || AoE) 
		{
			//generating new hit list of enemies
			if (!hitList.Contains (hitEnemy)) 
			{
				if (AoE && hit)
				{
					hitEnemy.TakeDamage (damage, pushing);
				}

				hitList.Add (hitEnemy);
			}
			//ignoring second hit in Devil except its piercing projectile
			else if (!hitEnemy.name.Contains ("Devil") || !penetration) 
			{				
				return;
			}
		}

		if (!hit) 
		{
			hitEnemy.TakeDamage (damage, pushing, transform.position);

			//breaks the POTION in place instead of destroying it on impact without damage
			if (name.Contains ("Potion")) 
			{
				BreakPotion ();
				return;
			}

			//turns off remaining cloud of the ROCKET upon impact
			if (name.Contains ("Rocket")) 
			{
				transform.GetChild (0).GetComponent<ParticleSystem> ().Stop ();
				transform.GetChild (1).GetComponent<ParticleSystem> ().Stop ();
			}

			GameObject hitParticles = Instantiate (this.hitParticles, new Vector3 (transform.position.x, transform.position.y, -1f), 
							Quaternion.Euler (this.hitParticles.transform.eulerAngles));
			Destroy (hitParticles, hitParticles.GetComponent<ParticleSystem> ().main.duration);

			//non-piercing projectiles (and any projectile hitting the Devil) stop here
			if (!penetration || hitEnemy.name.Contains ("Devil")) 
			{
				hit = true;
				// makes the projectile sprite invisible, its collider off and its motion stopped
				// destroys gameobject when all hit sound and projectile spawned particle effects are done

				spriteRenderer.enabled = false;
				boxCollider.enabled = false;				
				rigidBody.velocity = Vector3.zero;			

				if (hitSound) 
				{
					if (FindObjectOfType<GameManager> ().soundOn) 
					{
						audioSource.PlayOneShot (hitSound, volume);
					}

					//specific timer of the ROCKET projectile to destroy any remaining soundwave effects without cutting it off
					if (name.Contains ("Rocket")) 			
					{
						Destroy (gameObject, 2f);
					}
					else 
					{
						// Destruction waits for the hit sound to end so the clip is not cut off.
						Destroy (gameObject, hitSound.length);
					}
				} 
				else if (name.Contains ("Sniper")) 
				{
					Destroy (gameObject, 2f);
				} 
				else 
				{
					Destroy (gameObject, 0.4f);
				}
			}
		}
	}

	// Destroys skulls on collision
	void OnTriggerEnter2D (Collider2D other) 
	{
		if (other.name.Contains ("Skull")) 
		{
			other.GetComponent<Skull> ().Crack ();
		}
	}
}
