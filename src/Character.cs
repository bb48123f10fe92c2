/*
 * Drives one hero through aiming, ranged and melee attacks, an optional laser, health, healing,
 * and death or ascent, branching on substrings of the GameObject name. Firing is two-stage: when
 * shootingCD runs out, Update calls StartShooting, which plays SHOT and sets isShooting.
 * UpdateAimRotation, hooked into Spine's UpdateWorld, turns that into shootNow, and the next
 * Update calls Shoot. Other heroes fire from Spine animation events handled in Event. Start reads
 * stats for the bar colour, so LoadUpgrades must have run first whenever HPBar is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

public class Character : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by LoadUpgrades and supplies speed, HP, damage and the bar colour.
	/// </summary>
	private Stats stats;
	public int maxHP;
	/// <summary>
	/// Current health, where 0 marks the hero as dead or ascended; most methods return early once
	/// it is 0 or below.
	/// </summary>
	int HP;
	public Image HPBarBG;
	public Image HPBar;
	public GameObject bulletPrefab;
	public GameObject bulletCasePrefab;
	public float shootingDelay;
	float damage;
	/// <summary>
	/// Random spread in degrees on each side. Each Shoot widens it by bulletSpreadSpeed up to
	/// maxBulletSpread, and FixedUpdate narrows it while the button is up.
	/// </summary>
	float bulletSpread;
	float shotAngleOffset;
	public float shootingDelayUpgrade;
	public int healthUpgradeHP;
	Vector3 targetPosition;
	/// <summary>
	/// isShooting marks a started SHOT animation; UpdateAimRotation converts it to shootNow, which
	/// makes the next Update call Shoot.
	/// </summary>
	bool isShooting;
	bool shootNow;
	float shootingCD;
	float shootingAngle;
	public float angleOffset;
	public float idleAngleOffset;
	Vector3 firingPosition;
	Vector3 muzzlePosition;
	Bone weaponBone;
	Bone weaponMuzzleBone;
	Bone bodyBone;
	public float aimDownDelay;
	/// <summary>
	/// Decremented by a fixed 0.01 per skeleton update rather than by time. Once it reaches 0 with
	/// no button held, the aim drifts back toward the idle angle.
	/// </summary>
	float aimDownCD;
	public AudioClip shotSound;
	public AudioClip deathSound;
	AudioSource audioSource;
	GameObject shadow;
	public DeathLight deathLight;
	SkeletonAnimation skelAnimation;
	GameManager gameManager;
	public bool stopShooting;
	LineRenderer laserLine;
	bool laserOn;
	float damageCD;
	/// <summary>
	/// Set to 25 while time is frozen. Afterwards, that many held-button frames only count down
	/// instead of re-aiming.
	/// </summary>
	int unpauseFrames;
	public float bulletSpeed = 20;
	public float maxBulletSpread = 5;
	public float bulletSpreadSpeed = 0.5f;
	public float bulletSpreadCD = 2;
	public float shotVolume = 0.15f;
	bool autofire = true;
	float damageDelay = 0.1f;

	void Start()
	{
		HP = maxHP;
		skelAnimation = GetComponent<SkeletonAnimation>();
		// On the launch screen heroes loop an intro animation and, except Archer, listen for Spine
		// events. Elsewhere they walk, and all but Artillery and Bear rotate the body bone toward
		// the aim.
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Launch Screen")
		{
			if (name.Contains("RPG"))
			{
				skelAnimation.state.SetAnimation(0, "UVOD_ANIM_02", true);
			}
			else
			{
				skelAnimation.state.SetAnimation(0, "UVOD_ANIM", true);
			}
			if (!name.Contains("Archer"))
			{
				skelAnimation.state.Event += Event;
			}
		}
		else
		{
			skelAnimation.state.SetAnimation(0, "WALK", true);
			shootingAngle = angleOffset;
			if (!name.Contains("Artillery") && !name.Contains("Bear"))
			{
				skelAnimation.UpdateWorld += UpdateAimRotation;
			}
		}
		weaponBone = skelAnimation.skeleton.FindBone("zbran");
		bodyBone = skelAnimation.skeleton.FindBone("telo");
		weaponMuzzleBone = skelAnimation.skeleton.FindBone("STRELA_SPAWN");
		audioSource = GetComponent<AudioSource>();
		gameManager = FindObjectOfType<GameManager>();
		// These heroes fire on Spine "SHOOT" or "HIT" events instead of directly from Update.
		// Aghora subscribes below; a subscription made on the launch screen above is dropped first,
		// so Event runs once per event.
		if (name.Contains("Doctor") || name.Contains("Archer") || name.Contains("Artillery") ||
		    name.Contains("Impaler") || name.Contains("Bear") || name.Contains("Wizard"))
		{
			skelAnimation.state.Event -= Event;
			skelAnimation.state.Event += Event;
		}
		// Child 1 is the shadow that death moves and shrinks; child 0 is hidden by TakeDamage on
		// death.
		shadow = transform.GetChild(1).gameObject;
		if (name.Contains("Aghora"))
		{
			// The laser uses the first LineRenderer found in the scene, not necessarily one on
			// this hero.
			laserLine = FindObjectOfType<LineRenderer>();
			skelAnimation.state.Event -= Event;
			skelAnimation.state.Event += Event;
		}
		if (HPBar != null)
		{
			HPBar.color = stats.color;
		}

    }

    void Update()
    {
        if (gameManager == null)
        {
            return;
        }
        // A dead hero only rises while the death light pulls: the body moves up 4.5 units per
        // second and the shadow down by the same amount. When y reaches 6.45 the light starts
        // fading and the shadow is zeroed.
        if (HP <= 0)
        {
            if (deathLight.pulling)
            {
                if (transform.position.y < 6.45f)
                {
                    transform.position += 4.5f * Vector3.up * Time.deltaTime;
                    shadow.transform.position -= 4.5f * Vector3.up * Time.deltaTime;
                    // The shadow's x scale shrinks by 0.4 per second during the rise.
                    shadow.transform.localScale += Vector3.left * 0.4f * Time.deltaTime;
                    if (transform.position.y >= 6.45f)
                    {
                        deathLight.fading = true;
                        shadow.transform.localScale = Vector3.zero;
                    }
                }
            }
            return;
        }

        if (stopShooting)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            if (unpauseFrames == 0)
            {
                UpdateAim();
            }
            else
            {
                unpauseFrames--;
            }
        }

        // The cooldown ticks only while positive. autofire starts true and nothing here clears it,
        // so any frame in the Playing state with the cooldown spent starts the next attack.
        if (shootingCD > 0)
        {
            shootingCD -= Time.deltaTime;
        }
        else if (autofire || Input.GetMouseButton(0))
        {
            if (gameManager.gameState == "Playing")
            {
                StartShooting();
            }
        }

        if (shootNow)
        {
            if (!name.Contains("Aghora"))
            {
                Shoot();
                // Knives fires three projectiles per trigger: centre, then -5 and +5 degrees. The
                // offset is reset so later shots go straight.
                if (name.Contains("Knives"))
                {
                    shotAngleOffset = -5;
                    Shoot();
                    shotAngleOffset = 5;
                    Shoot();
                    shotAngleOffset = 0;
                }
            }
        }

        // The beam is retraced each frame from the muzzle, toward the cursor while the button is
        // held, otherwise along the muzzle bone rotation plus 25 degrees. The raycast covers 20
        // units on layer 9 only.
        if (laserOn)
        {
            if (damageCD > 0)
            {
                damageCD -= Time.deltaTime;
            }
            var from = transform.TransformPoint(new Vector3(weaponMuzzleBone.WorldX, weaponMuzzleBone.WorldY, 0));
            Vector2 direction;
            if (Input.GetMouseButton(0))
            {
                direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - from;
            }
            else
            {
                direction = Quaternion.Euler(0, 0, weaponMuzzleBone.WorldRotationX + 25) * Vector2.right;
            }

            laserLine.SetPosition(0, from);
            var hit = Physics2D.Raycast(from, direction, 20, 1 << 9);
            if (hit.collider != null)
            {
                laserLine.SetPosition(1, hit.point);
                // A skull cracks on every frame of contact, while an enemy is damaged at most once
                // per damageDelay. At 0.1 s that is about ten hits a second.
                if (hit.collider.name.Contains("Skull"))
                {
                    hit.collider.GetComponent<Skull>().Crack();
                }
                else if (damageCD <= 0)
                {
                    damageCD = damageDelay;
                    hit.collider.GetComponent<Enemy>().TakeDamage(stats.Damage(), false, hit.point);
                }
            }
            else
            {
                // With no hit, the beam is drawn at its full 20 unit length.
                var hitPoint = from + (Vector3)direction.normalized * 20;
                laserLine.SetPosition(1, hitPoint);
            }
        }
    }

  
	void FixedUpdate()
	{
		// Spread recovers at bulletSpreadCD degrees per second only while the button is up. For
		// example, 2.5 degrees at the default rate of 2 takes 1.25 s to reach 0.
		if (bulletSpread > 0 && !Input.GetMouseButton(0))
		{
			bulletSpread -= bulletSpreadCD * Time.fixedDeltaTime;
			if (bulletSpread < 0)
			{
				bulletSpread = 0;
			}
		}
	}

	/// <summary>
	/// The argument order differs from UpdateStats. Because HP is reset to the new maximum, a call
	/// mid-fight also fully heals the hero.
	/// </summary>
	public void LoadUpgrades(int weaponLevel, int healthLevel, int speedLevel, int heroLevel)
    {
		if (stats == null)
        {
			stats = GetComponent<Stats>();
        }
		stats.UpdateStats(heroLevel, healthLevel, weaponLevel, speedLevel);

		shootingDelay = stats.Speed();

		maxHP = stats.HP();
		HP = maxHP;

		damage = stats.Damage();
	}

	/// <summary>
	/// Track 1 carries the attack animation on top of the walk or stand loop on track 0.
	/// </summary>
	void StartShooting()
    {
		// Impaler in melee range plays MELEE and leaves isShooting false, so its damage comes only
		// from the HIT event.
		if (name.Contains("Impaler") && gameManager.meleeRange)
        {
			shootingCD = shootingDelay;
			skelAnimation.state.SetAnimation(1, "MELEE", false);
			return;
        }

		if (name.Contains("Bear"))
        {
			// Bear attacks only while standing in melee range. Otherwise it returns without
			// setting a cooldown, so it retries every frame.
			if (skelAnimation.AnimationName == "STAY_ATTACK" && gameManager.meleeRange)
            {
				shootingCD = shootingDelay;
				skelAnimation.state.SetAnimation(1, "SHOT", false);
			}
			else
            {
				return;
            }
		}
        else
        {
			shootingCD = shootingDelay;
			skelAnimation.state.SetAnimation(1, "SHOT", false);
		}

		// These heroes leave isShooting false, so Update never fires them; their Spine SHOOT event
		// calls Shoot instead.
		if (name.Contains("Doctor") || name.Contains("Archer") || name.Contains("Artillery") || name.Contains("Wizard"))
		{
			return;
		}

		isShooting = true;
	}

	void Shoot()
	{
		if (HP <= 0)
		{
			return;
		}

		isShooting = false;
		shootNow = false;

		if (gameManager != null && gameManager.soundOn && shotSound != null)
		{
			audioSource.PlayOneShot(shotSound, shotVolume);
		}

		// Artillery spawns at the cursor's x at height 6 and fires straight down.
		if (name.Contains("Artillery"))
        {
			muzzlePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			muzzlePosition = new Vector3(muzzlePosition.x, 6, 0);
		}
		else
		{
			muzzlePosition = transform.TransformPoint(new Vector3(weaponMuzzleBone.WorldX, weaponMuzzleBone.WorldY, 0));
		}
		var createdBullet = Instantiate(bulletPrefab, muzzlePosition, Quaternion.identity);
		var projectile = createdBullet.GetComponent<Projectile>();
		projectile.audioSource = audioSource;
		projectile.speed = bulletSpeed;
		projectile.damage = damage;
		Vector2 deltaPosition = createdBullet.transform.position - targetPosition;
		// At the defaults, spread grows 0.5 per shot and caps at 5 after ten shots.
		if (bulletSpread < maxBulletSpread)
		{
			bulletSpread += bulletSpreadSpeed;
			if (bulletSpread > maxBulletSpread)
			{
				bulletSpread = maxBulletSpread;
			}
		}
		// A target directly right of the spawn point gives a delta with negative x, so Atan2 gives
		// 180 and the base angle is 360, pointing right. Only the Doctor branch below uses this
		// angle; the default branch follows the muzzle bone and ignores spread.
		float bulletAngle = 180f + Mathf.Atan2(deltaPosition.y, deltaPosition.x) * Mathf.Rad2Deg 
			+ Random.Range(-bulletSpread, bulletSpread) + shotAngleOffset;
		if (skelAnimation.AnimationName.Contains("UVOD_ANIM"))
		{
			createdBullet.transform.rotation = Quaternion.Euler(0, 0, weaponMuzzleBone.WorldRotationX);
		}
		else if (name.Contains("Doctor"))
        {
			// Without a held button, the Doctor throws at a fixed 5 degrees.
			if (!Input.GetMouseButton(0))
			{
				bulletAngle = 5;
			}
			createdBullet.transform.rotation = Quaternion.Euler(0, 0, bulletAngle);
		}
		else if (name.Contains("Artillery"))
        {
			bulletAngle = -90;
			createdBullet.transform.rotation = Quaternion.Euler(0, 0, bulletAngle);
		}
		else
        {
			createdBullet.transform.rotation = Quaternion.Euler(0, 0, weaponMuzzleBone.WorldRotationX + shotAngleOffset);
		}
		var bulletRb = createdBullet.GetComponent<Rigidbody2D>();
		// Velocity follows the bullet's facing at bulletSpeed.
		bulletRb.velocity = createdBullet.transform.localRotation * new Vector3(bulletSpeed, 0, bulletSpeed);

		if (name.Contains("Doctor"))
		{
			// This change to bulletAngle comes after the rotation has been applied, so it
			// does not affect the shot.
			bulletAngle += 90;
			bulletRb.angularVelocity = 500;
		}

		// Casings eject from the weapon bone, backward and upward relative to its rotation, spin
		// at a random rate and are removed after 1.5 s.
		if (bulletCasePrefab)
		{
			muzzlePosition = transform.TransformPoint(new Vector3(weaponBone.WorldX, weaponBone.WorldY, 0));
			var createdBulletCase = Instantiate(bulletCasePrefab, muzzlePosition, Quaternion.Euler(0, 0, weaponBone.WorldRotationX));
			var bulletCaseRb = createdBulletCase.GetComponent<Rigidbody2D>();
			bulletCaseRb.velocity = createdBulletCase.transform.localRotation * new Vector3(-1, 2, 0);
			bulletCaseRb.angularVelocity = Random.Range(-500f, 500f);
			Destroy(createdBulletCase, 1.5f);
		}
	}

	/// <summary>
	/// A melee hit is an invisible projectile with double damage and zero speed. Bear deals area
	/// damage at 2 right and 0.5 up from itself. Other heroes leave a hitbox at the muzzle for 0.1
	/// s, and Impaler's is six times wider on x.
	/// </summary>
	void Melee()
    {
		if (HP <= 0)
		{
			return;
		}

		isShooting = false;
		shootNow = false;

		if (name.Contains("Bear"))
        {
			muzzlePosition = transform.position + Vector3.right * 2;
			muzzlePosition += Vector3.up * 0.5f;
		}
		else
		{
			muzzlePosition = transform.TransformPoint(new Vector3(weaponMuzzleBone.WorldX, weaponMuzzleBone.WorldY, 0));
		}
		var createdBullet = Instantiate(bulletPrefab, muzzlePosition, Quaternion.identity);
		createdBullet.GetComponent<SpriteRenderer>().enabled = false;
		if (name.Contains("Impaler"))
        {
			createdBullet.transform.localScale = Vector3.one + Vector3.right * 5;
		}
		var projectile = createdBullet.GetComponent<Projectile>();
		projectile.damage = damage * 2;
		projectile.audioSource = audioSource;
		projectile.speed = 0;
		if (name.Contains("Bear"))
		{
			projectile.AoEHit();
		}
		else
		{
			Vector2 deltaPosition = createdBullet.transform.position - targetPosition;
			float bulletAngle = 180f + Mathf.Atan2(deltaPosition.y, deltaPosition.x) * Mathf.Rad2Deg
				+ Random.Range(-bulletSpread, bulletSpread) + shotAngleOffset;
			createdBullet.transform.rotation = Quaternion.Euler(0, 0, weaponMuzzleBone.WorldRotationX + shotAngleOffset);
			var bulletRb = createdBullet.GetComponent<Rigidbody2D>();
			bulletRb.velocity = Vector3.zero;
			Destroy(createdBullet, 0.1f);
		}
	}

	/// <summary>
	/// Artillery is skipped because it aims by cursor x at shot time. A cursor straight above the
	/// bone gives Atan2 -90, so the angle is 90 plus angleOffset. Aghora measures from the body
	/// bone and falls back to its idle angle outside 75 to 200.
	/// </summary>
	void UpdateAim()
	{
		if (!name.Contains("Artillery") && Time.timeScale > 0)
		{
			if (name.Contains("Aghora"))
			{
				firingPosition = transform.TransformPoint(new Vector3(bodyBone.WorldX, bodyBone.WorldY, 0));
			}
			else
			{
				firingPosition = transform.TransformPoint(new Vector3(weaponBone.WorldX, weaponBone.WorldY, 0));
			}
			targetPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 deltaPosition = firingPosition - targetPosition;
			shootingAngle = 180f + Mathf.Atan2(deltaPosition.y, deltaPosition.x) * Mathf.Rad2Deg + angleOffset;
			if (name.Contains("Aghora"))
			{
				if (shootingAngle < 75 || shootingAngle > 200)
				{
					shootingAngle = angleOffset + idleAngleOffset;
				}
			}
		}
	}

	/// <summary>
	/// With the button held, the first pass after StartShooting sets shootNow and reloads
	/// aimDownCD. With the button up, autofire shots also get shootNow. Once aimDownCD is spent,
	/// LerpAngle with t 0.8 from idle moves the angle 20% of the way toward idle on each update.
	/// </summary>
	void UpdateAimRotation(ISkeletonAnimation animated)
	{
		if (Time.timeScale > 0)
		{
			bodyBone.Rotation = shootingAngle;
			if (HP <= 0)
            {
				// The callback unsubscribes itself on death, leaving the body bone to the death
				// animation.
				skelAnimation.UpdateWorld -= UpdateAimRotation;
			}
			else if (!Input.GetMouseButton(0))
			{
				if (autofire && isShooting && !shootNow)
				{
					shootNow = true;
				}
				aimDownCD -= 0.01f;
				if (aimDownCD <= 0)
				{
					if (bodyBone.Rotation == angleOffset + idleAngleOffset)
					{
						return;
					}
					shootingAngle = Mathf.LerpAngle(angleOffset + idleAngleOffset, shootingAngle, 0.8f);
				}
			}
			else if (isShooting && !shootNow)
			{
				shootNow = true;
				aimDownCD = aimDownDelay;
			}
		}
		else if (Time.timeScale == 0 && unpauseFrames < 3)
        {
			unpauseFrames = 25;
        }
	}

	public void ToggleMovement(bool walk)
    {
		if (HP > 0 && skelAnimation != null)
		{
			// The loop is changed only when it differs, so repeated calls do not restart it.
			if (walk && skelAnimation.AnimationName != "WALK")
			{
				skelAnimation.state.SetAnimation(0, "WALK", true);
			}
			else if (!walk && skelAnimation.AnimationName != "STAY_ATTACK")
			{
				skelAnimation.state.SetAnimation(0, "STAY_ATTACK", true);
			}
		}
	}

	/// <summary>
	/// On death, HP is clamped to 0, shooting and the laser stop, and GameManager is told. UP
	/// plays, the attack track is cleared, z is set to 0.01 and child 0 is hidden. The death light
	/// descends, and Update later pulls the body up.
	/// </summary>
	public void TakeDamage(int damage)
	{
		if (HP > 0)
		{
			HP -= damage;
			gameManager.SpawnMovingText(HPBarBG.transform.position, damage.ToString(), Color.red, 30, 2);
			if (HP <= 0)
			{
				HP = 0;
				isShooting = false;
				if (laserOn)
				{
					laserLine.enabled = false;
					laserOn = false;
				}
				if (gameManager != null && gameManager.soundOn && deathSound != null)
				{
					audioSource.PlayOneShot(deathSound);
				}

				gameManager.CharacterDied(this);
				skelAnimation.state.SetAnimation(0, "UP", false);
				skelAnimation.state.ClearTrack(1);
				transform.position = new Vector3(transform.position.x, transform.position.y, 0.01f);
				transform.GetChild(0).gameObject.SetActive(false);
				deathLight.descending = true;
			}
			// For example, 15 of 20 HP scales the bar's x to 0.75.
			float healthPercent = (float)HP / maxHP;
			HPBar.transform.localScale = new Vector3(healthPercent, HPBar.transform.localScale.y, HPBar.transform.localScale.z);
		}
	}

	public bool IsDamaged()
    {
		return HP < maxHP;
    }

	/// <summary>
	/// Dead heroes cannot be healed, and HP is capped at maxHP.
	/// </summary>
	public void Heal(int amount)
	{
		if (HP <= 0)
		{
			return;
		}
		HP += amount;
		if (HP > maxHP)
		{
			HP = maxHP;
		}
		float healthPercent = (float)HP / maxHP;
		HPBar.transform.localScale = new Vector3(healthPercent, HPBar.transform.localScale.y, HPBar.transform.localScale.z);
	}

	/// <summary>
	/// This sets HP to 0 directly, so unlike TakeDamage there is no CharacterDied call, death sound
	/// or damage text. Both bars are made transparent.
	/// </summary>
	public void Ascend()
	{
		if (HP > 0)
		{
			HP = 0;
			Color haloColor = Color.white;
			haloColor.a = 0;
			SetHPBarColor(haloColor);
			skelAnimation.state.SetAnimation(0, "UP", false);
			deathLight.descending = true;
		}
	}

	/// <summary>
	/// Blood spit and rifle bullets cost 2 HP, and skulls and meteors cost 5. Coins go to
	/// GameManager, and a rocket zombie detonates against this hero.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (HP > 0)
		{
			if (other.name.Contains("Blood Spit") || other.name.Contains("Rifle Bullet"))
			{
				TakeDamage(2);
				Destroy(other.gameObject);
			}
			if (other.name.Contains("Skull"))
			{
				TakeDamage(5);
				Destroy(other.gameObject);
			}
			else if (other.name.Contains("Coin"))
			{
				gameManager.TakeCoins(other.GetComponent<PickUp>());
			}
			else if (other.name.Contains("Rocket Zombie"))
			{
				other.GetComponent<RocketZombie>().Detonate(this);
			}
			else if (other.name.Contains("Meteor"))
			{
				TakeDamage(5);
				Destroy(other.gameObject);
			}
		}
	}

	/// <summary>
	/// Returns the world origin until Start has found the body bone.
	/// </summary>
	public Vector3 GetPosition()
	{
		if (bodyBone == null)
			return Vector3.zero;
		return transform.TransformPoint(new Vector3(bodyBone.WorldX, bodyBone.WorldY, 0));
	}

    /// <summary>
    /// Dispatches on the event's string form. startLaser zeroes damageCD so the first enemy hit
    /// lands at once.
    /// </summary>
    public virtual void Event(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.ToString() == "SHOOT")
        {
			Shoot();
        }
        else if (e.ToString() == "HIT")
        {
			Melee();
		}
		else if (e.ToString() == "startLaser")
		{
			laserOn = true;
			damageCD = 0;
			laserLine.enabled = true;
		}
		else if (e.ToString() == "stopLaser")
		{
			laserOn = false;
			laserLine.enabled = false;
		}
	}

	public void SetHPBarColor(Color color)
	{
		// A duration of 0 applies the colour immediately.
		HPBarBG.CrossFadeColor(color, 0, true, true);
		HPBar.CrossFadeColor(color, 0, true, true);
	}

	public void Destroy()
	{
		// The shadow is destroyed explicitly along with the hero's GameObject.
		Destroy(shadow);
		Destroy(gameObject);
	}
}
