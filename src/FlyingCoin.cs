/*
 * An enemy that hops between random points and escapes upward after its fifth hop. On death it
 * pays its coins at once, as a pickup handed to the game manager. Its collider stays off until the
 * FLY animation is current, so it can't be hit before then.
 */
using UnityEngine;

public class FlyingCoin : Enemy {
	private float movementDelay = 0.1f;
	private float movementCD;
	private Vector3 flightTarget;
	private int instantCoins;
	private int moves;
	private int movesToFlee = 5;
	private CircleCollider2D circleCollider;
	
	private void Start () {
		Initialize();
		NewFlightTarget();
		skelAnimation.state.AddAnimation(0, "FLY", true, 0);
		// The coin count is moved into instantCoins and coinsAmount is zeroed, so any other use of
		// coinsAmount yields nothing. OnDie pays instantCoins instead.
		instantCoins = coinsAmount;
		coinsAmount = 0;
		circleCollider = GetComponent<CircleCollider2D>();
		circleCollider.enabled = false;
	}

	private void Update() {
		if (!circleCollider.enabled && skelAnimation.AnimationName == "FLY") {
			circleCollider.enabled = true;
		}
		
		// Between hops, movement pauses for movementDelay while the cooldown runs down.
		if (movementCD > 0)
			movementCD -= Time.fixedDeltaTime;
		if (movementCD > 0)
			return;
		if (Vector3.Distance(transform.position, flightTarget) <= 0.1f) {
			movementCD = movementDelay;
			rigBody.velocity = Vector2.zero;
			moves++;
			NewFlightTarget();
			// On the fifth arrival, the new target is raised 10 units, so the coin flies upward,
			// and the object is destroyed 3 seconds later.
			if (moves == movesToFlee) {
				flightTarget += Vector3.up*10;
				Destroy(gameObject, 3);
			}
		} else {
			// Velocity is the remaining offset times movementSpeed, capped at movementSpeed. For
			// example, with speed 2 and a target 0.3 away it is 0.6, so the coin slows as it
			// closes in.
			rigBody.velocity = Vector3.ClampMagnitude((flightTarget - transform.position) * movementSpeed, movementSpeed);
		}
	}
		
	private void NewFlightTarget() {
		// Rerolls until the target is at least 3 units away, so each hop is a real move.
		do {
			flightTarget = new Vector3(Random.Range(-3f, 7f), Random.Range(-0.5f, 2.5f), transform.position.z);
		} while (Vector3.Distance(transform.position, flightTarget) < 3f);
	}
	
	override public void OnDie() {
		GameObject spawnedCoin = Instantiate(coinPrefab, transform.position, Quaternion.Euler(0f, 180f, 0f));
		PickUp pickUp = spawnedCoin.GetComponent<PickUp>();
		pickUp.amount = instantCoins;
		gameManager.TakeCoins(pickUp);
		GameObject spawnedParticles = Instantiate(deathParticles, transform.position, Quaternion.Euler(0f, 180f, 0f));
		Destroy(spawnedParticles, spawnedParticles.GetComponent<ParticleSystem>().main.duration);
	}
}
