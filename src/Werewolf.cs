/*
 * Drives a leaping enemy whose movement is split between Update and Spine animation events: Update
 * walks it left, starts the "SKOK" animation once it passes jumpPosition, and handles landing,
 * while ProcessEvent applies the actual jump velocities when the animations fire "JUMP" and
 * "jumpBack". Once past attackPosition it plays "UTOK" then "USKOK" and leaps back by the same
 * horizontal speed it jumped forward with. A detached shadow and a tracer object that follows the
 * "EYE" bone are created in Start and destroyed in OnDie.
 */
using UnityEngine;

public class Werewolf : Enemy {

	public float jumpPosition;
	public float jumpPower;
	public PolygonCollider2D standingCollider;
	public PolygonCollider2D jumpingCollider;
	Spine.Bone eyeBone;
	bool jumpBack;
	public GameObject tracerPrefab;
	/// <summary>
	/// Created in Start and repositioned every frame onto the "EYE" bone, one unit toward the
	/// camera in z.
	/// </summary>
	GameObject tracer;
	GameObject shadow;
	BGManager BGManager;

	void Start () {
		Initialize();
		jumpingCollider.enabled = false;
		eyeBone = skelAnimation.skeleton.FindBone("EYE");
		tracer = Instantiate(tracerPrefab, transform.TransformPoint(new Vector3(eyeBone.WorldX, eyeBone.WorldY, 0)), Quaternion.identity);
		// The second child is unparented so it stays on the ground line instead of rising with the
		// body during jumps.
		shadow = transform.GetChild(1).transform.gameObject;
		shadow.transform.SetParent(null);
		shadow.transform.position = new Vector3(transform.position.x, -3.7f);
		BGManager = FindObjectOfType<BGManager>();
	}

	void Update () {

		// Past x = -12 all per-frame logic stops, and ProcessEvent ignores events too.
		if (transform.position.x < -12) return;

		// Landing only counts while falling; snapping to y = -3.75 and zeroing gravity keeps it on
		// the ground until the next jump event sets gravity back to 1.
		if (rigBody.velocity.y < 0) {
			if (transform.position.y < -3.75f) {
				onTheGround = true;
				rigBody.gravityScale = 0;
				rigBody.velocity = Vector3.zero;
				transform.position = new Vector3(transform.position.x, -3.75f);
				if (skelAnimation.AnimationName != "CHODZA") {
					if (jumpBack) {
						skelAnimation.state.SetAnimation(0, "USKOK", false);
					} else {
						skelAnimation.state.SetAnimation(0, "DOPAD", false);
						skelAnimation.state.AddAnimation(0, "SKOK", false, 0);
						standingCollider.enabled = true;
						jumpingCollider.enabled = false;
					}
				}
			}
		}

		tracer.transform.position = transform.TransformPoint(new Vector3(eyeBone.WorldX, eyeBone.WorldY, -1f));

		if (skelAnimation.AnimationName == "CHODZA") {
			shadow.transform.position = new Vector3(transform.position.x, -3.7f);
		} else {
			shadow.transform.position = new Vector3(transform.position.x, -3.8f);
		}

		// && binds tighter than ||, so background scrolling alone moves it regardless of animation
		// or position.
		if (transform.position.x > attackPosition && skelAnimation.AnimationName == "CHODZA" || BGManager.scrolling) {
			transform.position += moveVector * Time.deltaTime;
		}

		if (skelAnimation.AnimationName != "DOPAD" && skelAnimation.AnimationName != "USKOK") {
			if (transform.position.x < attackPosition && !jumpBack) {
				canAttack = true;
				jumpBack = true;
				skelAnimation.state.SetAnimation(0, "UTOK", false);
				skelAnimation.state.AddAnimation(0, "USKOK", false, 0);
				standingCollider.enabled = true;
				jumpingCollider.enabled = false;
			}

			// While falling with "SKOK" still playing, switch to the "PADANIE" animation.
			if (rigBody.velocity.y < 0) {
				if (skelAnimation.AnimationName == "SKOK" && !jumpBack) {
					skelAnimation.state.SetAnimation(0, "PADANIE", false);
				}
			}
		}

		if (transform.position.x < jumpPosition && onTheGround) {
			if (skelAnimation.AnimationName != "SKOK" && skelAnimation.AnimationName != "USKOK" && skelAnimation.AnimationName != "PADANIE" && skelAnimation.AnimationName != "DOPAD" && skelAnimation.AnimationName != "UTOK") {
				// Cuts a fast approach speed to 30%, e.g. moveVector.x -2 becomes -0.6; slower
				// speeds stay as they are.
				if (moveVector.x < -0.5f) {
					moveVector *= 0.3f;
				}
				skelAnimation.state.SetAnimation(0, "SKOK", false);
			}
		}
	}

	void FixedUpdate () {
	}

	public override void OnDie () {
		GameObject particles = Instantiate(deathParticles, transform.position + Vector3.up * 1.5f, Quaternion.Euler(0, 180, 0));
		gameManager.DestroyObject(particles, particles.GetComponent<ParticleSystem>().main.duration);
		Destroy(shadow);
		Destroy(tracer);
	}

	public override void ProcessEvent (string eventString) {
		if (transform.position.x < -12) return;

		// Horizontal speed is 85% of the distance to attackPosition, e.g. x = 3 and attackPosition
		// = -2 gives jumpPower 4.25 and velocity (-4.25, 8).
		if (eventString == "JUMP") {
			onTheGround = false;
			rigBody.gravityScale = 1;
			jumpPower = attackPosition - transform.position.x;
			jumpPower = Mathf.Abs(jumpPower) * 0.85f;
			rigBody.velocity = new Vector3(-jumpPower, 8);
			standingCollider.enabled = false;
			jumpingCollider.enabled = true;
		} else if (eventString == "jumpBack") {
			onTheGround = false;
			jumpBack = false;
			rigBody.gravityScale = 1;
			rigBody.velocity = new Vector3(jumpPower, 8);
			standingCollider.enabled = true;
			jumpingCollider.enabled = false;
		}
	}

}
