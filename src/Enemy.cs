/*
 * Base behaviour for an enemy that moves left until its x reaches attackPosition, then attacks
 * whenever its cooldown has run out. FixedUpdate counts the cooldown down and chooses between the
 * virtual ProcessMovement and ProcessAttack hooks, which subclasses fill in. Spine animation
 * events perform the actual shot or melee hit and reset the cooldown. Projectile hits and incoming
 * damage lead to Die, which spawns coins, reports to the GameManager and usually destroys the
 * object.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using UnityEngine.UI;
using System;

public class Enemy : MonoBehaviour {
	[Header("Settings")]
	public float maxHP = 5f;
	public int damage = 1;
	public float attackDelay = 1f;
	/// <summary>
	/// Seconds left before ProcessAttack may run again. FixedUpdate counts it down, and the shot
	/// and melee animation events set it to attackDelay.
	/// </summary>
	protected float attackCD;
	/// <summary>
	/// World x coordinate. The enemy keeps moving while its x is greater than this and attacks once
	/// it is at or below it.
	/// </summary>
	public float attackPosition = -5f;
	protected bool canAttack;

	public float movementSpeed = 1f;
	protected Vector3 moveVector;

	public bool isFlying;

	public bool canBePushed;
	private Vector3 pushVector;
	public int coinsAmount = 10;
	public int xp = 1;

	public int rageLevel;
	protected bool invincible;
	public float bonusHP;
	protected bool rage;
	public Image HPBarBG;
	public Image HPBar;
	private Color fullAlpha;
	private Color zeroAlpha;

	protected bool onTheGround;

	[Header("FX")]
	public GameObject coinPrefab;
	public GameObject projectilePrefab;
	public AudioSource audioSource;
	public AudioClip deathSound;
	public float volume = 1f;
	public GameObject impactParticles;
	public GameObject deathParticles;
	public GameObject[] deathGibs;

	protected SkeletonAnimation skelAnimation;
	protected Rigidbody2D rigBody;
	protected GameManager gameManager;

	protected float HP;
	/// <summary>
	/// Set at the end of Initialize. Triggers that arrive earlier are ignored because HP and
	/// gameManager are not set yet.
	/// </summary>
	private bool initialized;
	public bool countDeath = true;

	void Start()
	{
		Initialize();
	}

	protected void Initialize()
	{
		HP = maxHP;

		if(HPBarBG)
		{
			fullAlpha = new Color(1f, 1f, 1f, 1f);
			zeroAlpha = new Color(1f, 1f, 1f, 0f);
			// A zero-duration fade hides both bars at once. TakeDamage shows them again and fades
			// them out.
			HPBarBG.CrossFadeColor(zeroAlpha, 0f, true, true);
			HPBar.CrossFadeColor(zeroAlpha, 0f, true, true);
		}

		// The negative x speed moves the enemy left, toward attackPosition.
		moveVector = new Vector3(-movementSpeed, 0f, 0f);
		if (canBePushed) {
			pushVector = new Vector3 (0.3f, 0f, 0f);
		}

		skelAnimation = GetComponent<SkeletonAnimation> ();
		if(skelAnimation)
			skelAnimation.state.Event += Event;
		rigBody = GetComponent<Rigidbody2D> ();
		gameManager = FindObjectOfType<GameManager> ();
		if (gameManager != null) {
			audioSource = gameManager.GetEnemyAudioSource ();
			// Rage is set up when powerLevel is at least rageLevel. For example, a rageLevel of 0
			// turns it on at any non-negative power level.
			if (gameManager.powerLevel >= rageLevel) {
				SetupRageMode ();
			}
		}

		initialized = true;
	}

	public virtual void SetupRageMode()
	{

	}

	void Update () {
		
	}

	void FixedUpdate()
	{
		if (attackCD > 0) {
			attackCD -= Time.fixedDeltaTime;
		}
		// Moving and attacking are exclusive in each step. At the attack position with attackCD
		// still above zero, nothing happens.
		if (transform.position.x > attackPosition) {
			ProcessMovement ();
		} else if (attackCD <= 0) {
			ProcessAttack ();
		}
	}

	public virtual void ProcessAttack()
	{
		
	}

	public virtual void ProcessMovement()
	{

	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!initialized)
			return;
		
		Projectile proj = other.GetComponent<Projectile> ();
		if (proj != null) {
			if (invincible) {
				// An invincible enemy turns the projectile by 90 to 159 degrees, because the int
				// Range excludes its maximum, and stops it homing. The zero-damage call then only
				// flashes the HP bar.
				other.transform.localRotation = Quaternion.Euler (0, 0, other.transform.localRotation.eulerAngles.z + UnityEngine.Random.Range (90, 160));
				proj.MoveForward ();
				proj.homing = false;
				TakeDamage (0, false, proj.transform.position);
			} else {
				proj.Hit (this);
			}
		} else if (other.name.Contains ("Plane")) {
			Die ();
		}
	}

	public virtual void TakeDamage(float damage, bool pushed)
	{
		// The floating damage text appears at the HP bar background's position.
		TakeDamage (damage, pushed, HPBarBG.transform.position);
	}

	public virtual void TakeDamage(float damage, bool pushed, Vector3 hitPosition)
	{
		// Once HP is 0 or below, further hits are ignored.
		if(HP > 0)
		{
			if (pushed && canBePushed) {
				transform.position += pushVector;
				// A push cancels the pending melee hit until canAttack is set again.
				canAttack = false;
			}
			if (!invincible) {
				HP -= damage;
				gameManager.SpawnMovingText (hitPosition, damage.ToString (), Color.white, 25, 3f);
			}
			if (HPBarBG) {
				HPBarBG.CrossFadeColor (fullAlpha, 0, true, true);
				HPBar.CrossFadeColor (fullAlpha, 0, true, true);
				// For example, HP 2 of maxHP 5 scales the bar to 0.4 wide. The bar is shown at
				// full alpha, then fades out over 1.5 seconds.
				float hpPerc = HP / maxHP;
				HPBar.transform.localScale = new Vector3 (hpPerc, HPBar.transform.localScale.y, HPBar.transform.localScale.z);
				HPBarBG.CrossFadeColor (zeroAlpha, 1.5f, true, true);
				HPBar.CrossFadeColor (zeroAlpha, 1.5f, true, true);
			}

			if (HP <= 0) {
				Die ();
			} else {
				// OnTakeDamage runs only when the enemy survives the hit.
				OnTakeDamage (damage);
			}
		}
	}

	public virtual void OnTakeDamage(float damage)
	{

	}

	protected void Die()
	{
		if(coinsAmount > 0)
		{
			SpawnCoin ();
		}

		if (gameManager.soundOn && deathSound) {
			audioSource.PlayOneShot (deathSound, volume);
		}
		
		if(countDeath)
			gameManager.EnemyDestroyed (this);
		OnDie ();
		// Objects whose name contains "Devil" stay in the scene, although OnDie has already run
		// for them.
		if(!this.name.Contains("Devil"))
			Destroy(gameObject);
	}

	protected void SpawnCoin()
	{
		GameObject go = Instantiate (coinPrefab, transform.position, Quaternion.identity);
		PickUp p = go.GetComponent<PickUp> ();
		if (p != null) {
			p.amount = coinsAmount;
			if(countDeath && gameManager.spawningFlyingCoins)
			{
				p.MakeFlying();
				gameManager.ResetDiamondSpawn();
			}
		}

		float velX = UnityEngine.Random.Range(0.5f, 1f);
		// Range(0, 100) returns 0 to 99, so 51 of the 100 values send the coin left.
		if (UnityEngine.Random.Range (0, 100) <= 50) {
			velX = velX * -1;
		}
		go.GetComponent<Rigidbody2D> ().velocity = new Vector3 (velX, 5, 0);
	}

	public virtual void OnDie()
	{
		
	}

	public virtual void ShootProjectile()
	{
	}

	public virtual void ProcessEvent(String eventString)
	{
		
	}

	/// <summary>
	/// Registered on the Spine state in Initialize. Events are ignored once HP is 0 or below.
	/// </summary>
	public virtual void Event (TrackEntry trackEntry, Event e) {
		if (HP <= 0)
			return;
		if(e.ToString() == "SHOOT")
		{
			if (canAttack) {
				attackCD = attackDelay;
				ShootProjectile ();
			}
		}
		else if(e.ToString() == "damageCharacter")
		{
			// The melee hit lands if canAttack is set or the enemy cannot be pushed. It then
			// clears canAttack.
			if (canAttack || canBePushed == false) {
				attackCD = attackDelay;
				gameManager.player.TakeDamage (damage);
				canAttack = false;
			}
		}
		else{
			// Any other event name is passed to ProcessEvent for subclasses.
			ProcessEvent(e.ToString());
		}
	}
}
