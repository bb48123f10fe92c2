/*
 * Controls a walking enemy with two body states: upright and, after BreakDown, crawling with a
 * smaller collider, "WALKD"/"ATACK2" animations and reduced speed. Damage drives the transitions:
 * OnTakeDamage may first smash the pumpkin head (particles plus swapping the "hlava" and "sanka"
 * attachments to their "NORMAL" versions) and then break the body once HP reaches breakAtHP.
 * Instances with spawnHalf set start already crawling and never spawn the separated legs. On death
 * it scatters the deathGibs with randomized velocities and, during play, increments an
 * achievement.
 */
using UnityEngine;

public class Zombie : Enemy {

	public GameObject pumpkinExplosionFX;
	public Color pumpkinExplosionColor;
	bool pumpkinSmashed;
	public bool spawnHalf;
	bool crawling;
	public GameObject legsPrefab;
	BoxCollider2D boxCollider;
	/// <summary>
	/// HP threshold for BreakDown; SetupRageMode raises it by bonusHP, e.g. 30 becomes 60 with
	/// bonusHP 30.
	/// </summary>
	float breakAtHP = 30;

	void Start () {
		Initialize();
		boxCollider = GetComponent<BoxCollider2D>();
		if (spawnHalf) {
			BreakDown();
		}
	}

	public override void SetupRageMode () {
		HP += bonusHP;
		maxHP = HP;
		breakAtHP += bonusHP;
		Spine.Unity.SkeletonRenderer skeletonRenderer = GetComponent<Spine.Unity.SkeletonRenderer>();
		Spine.Skeleton skeleton = skeletonRenderer.skeleton;
		string slot = "hlava";
		string attachmentName = "RAGE/"+slot+"/hlava_X";
		Spine.Attachment attachment = Spine.Unity.SpineAttachment.GetAttachment(attachmentName, skeleton.Data);
		skeleton.FindSlot(slot).attachment = attachment;
		slot = "sanka";
		attachmentName = "RAGE/"+slot+"/sanka_X";
		attachment = Spine.Unity.SpineAttachment.GetAttachment(attachmentName, skeleton.Data);
		skeleton.FindSlot(slot).attachment = attachment;
	}

	public override void ProcessAttack () {
		if (!canAttack) {
			canAttack = true;
			if (crawling) {
				skelAnimation.state.SetAnimation(0, "ATACK2", false);
			} else {
				skelAnimation.state.SetAnimation(0, "ATACK", false);
			}
		}
	}

	public override void ProcessMovement () {
		// During the hit and break animations it drifts left at one unit per second and ignores
		// moveVector.
		if (skelAnimation.AnimationName == "DESTR" || skelAnimation.AnimationName == "DMG1" || skelAnimation.AnimationName == "DMG2") {
			transform.position += Vector3.left * Time.fixedDeltaTime;
		} else {
			transform.position += moveVector * Time.fixedDeltaTime;
			if (crawling && skelAnimation.AnimationName != "WALKD") skelAnimation.state.SetAnimation(0, "WALKD", true);
			else if (!crawling && skelAnimation.AnimationName != "WALK") skelAnimation.state.SetAnimation(0, "WALK", true);
		}
	}

	public override void OnTakeDamage (float damage) {
		if (skelAnimation.AnimationName != "DESTR") {
			// In rage mode, the pumpkin smashes once the bonus HP is used up, e.g. maxHP 130 with
			// bonusHP 30 smashes at HP 100 or below.
			if (!crawling && gameManager.powerLevel >= rageLevel && HP <= (maxHP - bonusHP) && !pumpkinSmashed) {
				SmashPumpkin();
			} else if (spawnHalf && !pumpkinSmashed && HP <= 10) {
				SmashPumpkin();
			}

			// Only the first crossing breaks it; while "DESTR" plays the whole method is skipped,
			// so that animation is not interrupted.
			if (HP <= breakAtHP && !crawling) {
				BreakDown();
			} else if (skelAnimation.AnimationName == "ATACK" || skelAnimation.AnimationName == "ATACK2") {
				if (!crawling) {
					skelAnimation.state.SetAnimation(0, "DMG1", false);
				} else {
					skelAnimation.state.SetAnimation(0, "DMG2", false);
				}
			}
		}
	}

	void SmashPumpkin () {
		pumpkinSmashed = true;
		Spine.Bone headBone = skelAnimation.skeleton.FindBone("hlava");
		Vector3 pos = transform.TransformPoint(new Vector3(headBone.WorldX, headBone.WorldY, 0));
		// Particles spawn 0.65 units above the head bone's world position.
		pos += Vector3.up * 0.65f;
		GameObject particles = Instantiate(pumpkinExplosionFX, pos, Quaternion.identity);
		particles.GetComponent<ParticleSystem>().startColor = pumpkinExplosionColor;
		gameManager.DestroyObject(particles, particles.GetComponent<ParticleSystem>().main.duration);
		Spine.Unity.SkeletonRenderer skeletonRenderer = GetComponent<Spine.Unity.SkeletonRenderer>();
		Spine.Skeleton skeleton = skeletonRenderer.skeleton;
		string slot = "hlava";
		string attachmentName = "NORMAL/"+slot+"/hlava_X";
		Spine.Attachment attachment = Spine.Unity.SpineAttachment.GetAttachment(attachmentName, skeleton.Data);
		skeleton.FindSlot(slot).attachment = attachment;
		slot = "sanka";
		attachmentName = "NORMAL/"+slot+"/sanka_X";
		attachment = Spine.Unity.SpineAttachment.GetAttachment(attachmentName, skeleton.Data);
		skeleton.FindSlot(slot).attachment = attachment;
		// Plays the hit animation that matches the current body type and then loops that body's
		// walk.
		if (!spawnHalf) {
			skelAnimation.state.SetAnimation(0, "DMG1", false);
			skelAnimation.state.AddAnimation(0, "WALK", true, 0);
		} else {
			skelAnimation.state.SetAnimation(0, "DMG2", false);
			skelAnimation.state.AddAnimation(0, "WALKD", true, 0);
		}
	}

	void BreakDown () {
		crawling = true;
		movementSpeed = 1;
		moveVector *= 0.75f;
		skelAnimation.state.SetAnimation(0, "DESTR", false);
		skelAnimation.state.AddAnimation(0, "WALKD", true, 0);
		// Shrinks and lowers the collider for the crawling body; the HP bar is moved down by 1.5
		// to match.
		boxCollider.offset = new Vector2(-0.35f, 0.66f);
		boxCollider.size = new Vector2(1.5f, 1);
		HPBarBG.transform.localPosition += Vector3.down * 1.5f;
	}

	public override void OnDie () {
		// The two-argument Random.Range with a float argument returns a float in [-4, -3.5).
		float velX = UnityEngine.Random.Range(-4, -3.5f);
		float throwMultiplier = 1;
		// The integer Range yields 0 to 99, so 51 of 100 results flip the throw to the right (3.5
		// to 4); otherwise velX moves to between -2.5 and -2.
		if (UnityEngine.Random.Range(0, 100) <= 50) {
			throwMultiplier = -1;
			velX *= throwMultiplier;
		} else {
			velX += 1.5f;
		}
		// After each gib, velX moves by a further 0.6 to 1 in the throw direction, spreading the
		// pieces; index 2 gets an extra step before its launch and index 3 an extra step after it.
		for (int i = 0; i < deathGibs.Length; ++i) {
			GameObject gib = Instantiate(deathGibs[i], transform.position, Quaternion.identity);
			Rigidbody2D gibBody = gib.GetComponent<Rigidbody2D>();
			if (i == 2) {
				velX += UnityEngine.Random.Range(0.6f, 1) * throwMultiplier;
				gibBody.velocity = new Vector3(velX, UnityEngine.Random.Range(5.5f, 6));
				gibBody.angularVelocity = UnityEngine.Random.Range(-600f, -500f);
			} else if (i == 3) {
				gibBody.velocity = new Vector3(velX, UnityEngine.Random.Range(6.5f, 7));
				gibBody.angularVelocity = UnityEngine.Random.Range(-800f, -500f);
				velX += UnityEngine.Random.Range(0.6f, 1) * throwMultiplier;
			} else {
				gibBody.velocity = new Vector3(velX, UnityEngine.Random.Range(7f, 8f));
				gibBody.angularVelocity = UnityEngine.Random.Range(-1000f, -500f);
			}
			velX += UnityEngine.Random.Range(0.6f, 1) * throwMultiplier;
			// Each gib is removed two seconds after spawning.
			Destroy(gib, 2);
		}
		if (gameManager.gameState == "Playing") {
			FindObjectOfType<Achievements>().IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
		}
	}

	public override void ProcessEvent (string eventString) {
		// Parented under the background manager's groundObjects, with the legs placed 1.35 right
		// and 0.15 up from the body.
		if (!spawnHalf && eventString == "spawnLegs") {
			Vector3 spawnPos = transform.position + new Vector3(1.35f, 0.15f);
			GameObject legs = Instantiate(legsPrefab, spawnPos, Quaternion.identity);
			legs.transform.SetParent(FindObjectOfType<BGManager>().groundObjects.transform);
		}
	}
}
