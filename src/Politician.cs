/*
 * Runs a fleeing enemy through numbered phases. It drops to the ground and walks, and
 * StartEscaping and StartJetpack lead to the engine start. From phase 5 it alternates between
 * spinning in place and flying in a straight line to random targets (phase 6). Once airborne, the
 * body is reparented under its rotationPoint child, whose rotation and Rigidbody2D velocity then
 * carry it. Damage drops coins, and leaving above y 6 or dying reports to gameManager and removes
 * the detached shadow and rotationPoint.
 */
using UnityEngine;

public class Politician : Enemy {

	// Use this for initialization
	void Start ()
    {
        Initialize();
        // coinsSpawnCD is a damage budget; it starts full, so the first coin comes after
        // coinsSpawnDmg total damage.
        coinsSpawnCD = coinsSpawnDmg;
        // A zero rotationPosition means no spin stop is in progress; Update, Rotation and Fly all
        // test for it.
        rotationPosition = Vector3.zero;

        // Child order matters: index 0 must be the shadow and index 2 the rotation point. The
        // shadow is unparented so it keeps its own height when the body rises.
        shadow = transform.GetChild(0).gameObject;
        rotationPoint = transform.GetChild(2).gameObject;
        shadow.transform.SetParent(null);

        rigBody = rotationPoint.GetComponent<Rigidbody2D>();

        BGManager = FindObjectOfType<BGManager>();

        gameManager.PoliticianIncoming();
    }
	
	// Update is called once per frame
	void Update ()
    {
        Debug.DrawLine(rotationPoint.transform.position, flightTarget);

        if(rotationPosition == Vector3.zero)
            shadow.transform.position = new Vector3(rotationPoint.transform.position.x, shadow.transform.position.y, shadow.transform.position.z);

        if (phaseNumber == 5)
        {
            Rotation();
        }
        else if (phaseNumber == 6)
        {
            Fly();
        }

        // The last flight target has y 10, so crossing y 6 ends the escape; shadow and
        // rotationPoint are no longer children, so each is destroyed on its own.
        if (transform.position.y >= 6f)
        {
            gameManager.PoliticianGone();
            Destroy(shadow);
            Destroy(rotationPoint);
            Destroy(gameObject);
        }

        if (skelAnimation.AnimationName == "WALK")
        {
            if(walkToJetpackCD > 0)
            {
                walkToJetpackCD -= Time.deltaTime;
                if(walkToJetpackCD <= 0)
                {
                    StartJetpack();
                }
            }
        }
        else if(phaseNumber == 2 || phaseNumber == 3)
        {
            if(startCD > 0)
            {
                startCD -= Time.deltaTime;
                // Only phase 2 leads on to flight: START_BAD plays once, FLY is queued to loop
                // after it, and phase 5 starts the first spin stop once FLY is current.
                if(startCD <= 0 && phaseNumber == 2)
                {
                    walkToJetpackCD = 3f;
                    skelAnimation.state.SetAnimation(0, "START_BAD", false);
                    skelAnimation.state.AddAnimation(0, "FLY", true, 0f);
                    phaseNumber = 5;
                }
            }
        }
    }

    int phaseNumber = 0;
    public float rotationSpeed = 10f;
    float rotationCD = 0;
    Vector3 rotationPosition;

    public Vector3 flightTarget;
    public float angleToFlightTarget;
    int flyStops = 0;

    public float flySpeed = 10f;

    void Rotation()
    {
        if (skelAnimation.AnimationName == "FLY" || skelAnimation.AnimationName == "FLY_COIN")
        {
            if (rotationPosition == Vector3.zero)
            {
                rotationCD = 1f;
                rotationPosition = rotationPoint.transform.position;
                flyStops++;

                // On the first stop the hierarchy is inverted: the rotation point is detached and
                // becomes the parent, so rotating and moving it carries the politician.
                if(rotationPoint.transform.parent != null)
                {
                    rotationPoint.transform.SetParent(null);
                    transform.SetParent(rotationPoint.transform);
                }

                if (!jetpackFX.isPlaying)
                    jetpackFX.Play();
            }

            // While rotationCD runs, the point turns by rotationSpeed degrees per second; with the
            // default of 10 it turns 10 degrees during the 1 s stop.
            if (rotationCD > 0)
            {
                rotationCD -= Time.deltaTime;
                if (rotationCD <= 0)
                {
                    phaseNumber = 6;

                    // From the fourth stop on, the target lies at y 10, above the y 6 limit that
                    // removes the object in Update.
                    if (flyStops >= 4)
                    {
                        flightTarget = new Vector3(Random.Range(-3f, 3f), 10f);
                    }
                    else
                    {
                        flightTarget = rotationPoint.transform.position;
                        NewFlightTarget();
                    }

                    Vector2 direction = rotationPoint.transform.position - flightTarget;
                    // Converts the direction to degrees and adds 90 so it matches the z angle at
                    // which transform.up points at the target.
                    angleToFlightTarget = 90f + Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;


                }
                else
                    rotationPoint.transform.rotation = Quaternion.Euler(0f, 0f, rotationPoint.transform.eulerAngles.z + rotationSpeed * Time.deltaTime);
            }
        }
    }

    void NewFlightTarget()
    {
        do
        {
            flightTarget = new Vector3(Random.Range(-3f, 7f), Random.Range(-.5f, 2.5f), transform.position.z);
        } while (Vector3.Distance(rotationPoint.transform.position, flightTarget)<5f);
    }

    void Fly()
    {
        if (rotationPosition != Vector3.zero)
        {
            // Keeps spinning in phase 6 until the up vector points at the target within plus or
            // minus 2 degrees; DeltaAngle handles the wrap at 0/360.
            rotationPoint.transform.rotation = Quaternion.Euler(0f, 0f, rotationPoint.transform.eulerAngles.z + rotationSpeed * Time.deltaTime);

            if(Mathf.DeltaAngle(rotationPoint.transform.eulerAngles.z, angleToFlightTarget) < 2f)
            {
                if(Mathf.DeltaAngle(rotationPoint.transform.eulerAngles.z, angleToFlightTarget) > -2f)
                {
                    rotationPosition = Vector3.zero;

                    // transform.up has unit length, so the velocity is flySpeed along the facing;
                    // clearing rotationPosition switches Fly to its arrival check.
                    rigBody.velocity = Vector2.ClampMagnitude(rotationPoint.transform.up * flySpeed, flySpeed);

                    SpawnCoin();
                }
            }
        }
        else
        {
            // Arrival within 1 unit stops the body and returns to phase 5, where the zero
            // rotationPosition starts the next stop.
            if (Vector3.Distance(transform.position, flightTarget) < 1f)
            {
                phaseNumber = 5;
                rigBody.velocity = Vector2.zero;
            }
        }
    }

    public override void ProcessMovement()
    {
        // START_ENGINE advances only while the background scrolls, and START_BAD climbs 5 right
        // and 7 up per second. Any other animation except FLY falls at 3 per second until y -3.9,
        // and walking then begins with startCD 5.
        if(skelAnimation.AnimationName == "START_ENGINE" && BGManager.scrolling)
        {
            transform.position += moveVector * Time.fixedDeltaTime;
        }
        else if (skelAnimation.AnimationName == "START_BAD")
        {
            transform.position += (Vector3.right * 5f + Vector3.up * 7f) * Time.fixedDeltaTime;
        }
        else if(skelAnimation.AnimationName != "FLY")
        {
            if(transform.position.y > -3.9f)
            {
                transform.position += Vector3.down * 3f * Time.fixedDeltaTime;
                if(transform.position.y <= -3.9f)
                {
                    startCD = 5f;
                    skelAnimation.state.SetAnimation(0, "WALK", true);
                }
            }
        }
    }

    public GameObject rotationPoint;
    public ParticleSystem jetpackFX;
	
    public void StartEscaping()
    {
        // Takes effect only once, from phase 0; the 5 s walk then ends in StartJetpack.
        if (phaseNumber == 0)
        {
            phaseNumber = 1;
            walkToJetpackCD = 5f;
            skelAnimation.state.SetAnimation(0, "WALK", true);
        }
    }

    public void StartJetpack()
    {
        if(skelAnimation.AnimationName == "WALK")
        {
            phaseNumber++;
            startCD = 3f;
            skelAnimation.state.SetAnimation(0, "START_ENGINE", true);
        }
    }

    public float coinsSpawnDmg = 100f;
    float coinsSpawnCD;

    public override void OnTakeDamage(float damage)
    {
        // Example: with coinsSpawnDmg 100 and hits of 40, the budget goes to 60, 20, then -20,
        // which spawns a coin and refills to 100; the 20 of overshoot is dropped.
        coinsSpawnCD -= damage;
        if(coinsSpawnCD <= 0f)
        {
            SpawnCoin();
            coinsSpawnCD = coinsSpawnDmg;
            // The coin clip replaces only a WALK or START_ENGINE loop and queues that same loop
            // after it; other animations are left alone.
            if(skelAnimation.AnimationName != "FLY" && skelAnimation.AnimationName != "FREE_FALL")
            {
                if(skelAnimation.AnimationName == "START_ENGINE")
                {
                    skelAnimation.state.SetAnimation(0, "WALK_COIN", false);
                    skelAnimation.state.AddAnimation(0, "START_ENGINE", true, 0f);
                }
                else if(skelAnimation.AnimationName == "WALK")
                {
                    skelAnimation.state.SetAnimation(0, "WALK_COIN", false);
                    skelAnimation.state.AddAnimation(0, "WALK", true, 0f);
                }
            }
        }
    }

    public int coinsAmountDeath;

    public override void OnDie()
    {
        GameObject coin;
        float velX, velY;
        for(int i = 0; i<coinsAmountDeath; i++)
        {
            coin = Instantiate(coinPrefab, transform.position, Quaternion.identity);
            velX = Random.Range(2f, 4f);
            if (Random.Range(0, 100) <= 50)
                velX *= -1;
            velY = Random.Range(-5f, 5f);
            coin.GetComponent<Rigidbody2D>().velocity = new Vector3(velX, velY, 0);
        }

        gameManager.PoliticianGone();
        FindObjectOfType<Achievements>().UnlockAchievement("YOUR_POLITICIAN_ACHIEVEMENT_ID");
        Destroy(shadow);
        Destroy(rotationPoint);
    }

    float startCD;
    float walkToJetpackCD;

    GameObject shadow;
    Canvas canvas;

    BGManager BGManager;
}
