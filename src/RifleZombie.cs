/*
 * Drives a ranged enemy: it walks along moveVector and fires on an attackCD timer by playing a
 * one-shot clip, while ShootProjectile launches a bullet from the SHOT_SPAWN bone. On death it
 * flings its gib prefabs with spread-out velocities and counts an achievement during play.
 */
using UnityEngine;
using Spine;

public class RifleZombie : Enemy {

	// Use this for initialization
	void Start ()
    {
        Initialize();
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public override void ProcessMovement()
    {
        // While the DMG1 clip plays, the zombie is pushed left at 1 unit per second and WALK is
        // not restarted.
        if(skelAnimation.AnimationName == "DMG1")
        {
            transform.position += Vector3.left * Time.fixedDeltaTime;
            return;
        }

        transform.position += moveVector * Time.fixedDeltaTime;

        if (skelAnimation.AnimationName != "WALK")
            skelAnimation.state.SetAnimation(0, "WALK", true);
    }

    public override void ProcessAttack()
    {
        if(attackCD <= 0)
        {
            canAttack = true;
            attackCD = attackDelay;
            skelAnimation.state.SetAnimation(0, "ATACK", false);
        }
    }

    public override void ShootProjectile()
    {
        float velocity = 7f;
        Bone bone = skelAnimation.skeleton.FindBone("SHOT_SPAWN");
        // Bone world coordinates are relative to the skeleton, so TransformPoint turns them into
        // scene space.
        Vector3 pos = transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
        GameObject bullet = Instantiate(projectilePrefab, pos, Quaternion.Euler(0, 0, bone.rotation+180f));
        // Rotating (7, 0, 7) by a z-only rotation leaves z unchanged, and Rigidbody2D keeps only x
        // and y, so the bullet moves at 7 along its own x axis, which Instantiate set to
        // bone.rotation plus 180 degrees.
        bullet.GetComponent<Rigidbody2D>().velocity = bullet.transform.localRotation * new Vector3(velocity, 0f, velocity);
    }

    public override void OnTakeDamage(float damage)
    {
    }

    public override void OnDie()
    {
        GameObject gib;
        Rigidbody2D rigBody;
        float velX = Random.Range(-4f, -3.5f);
        float type = 1;

        // Picks a side: type -1 flips velX to 3.5..4 and later steps subtract; otherwise velX
        // becomes -2.5..-2 and steps add, so successive gibs fan out.
        if (Random.Range(0, 100) <= 50)
        {
            type = -1;
            velX *= type;
        }
        else
        {
            velX += 1.5f;
        }

        for (int i = 0; i < deathGibs.Length; i++)
        {
            gib = Instantiate(deathGibs[i], transform.position, Quaternion.identity);
            rigBody = gib.GetComponent<Rigidbody2D>();
            if(i == 2)
            {
                velX += Random.Range(.6f, 1f) * type;
                rigBody.velocity = new Vector3(velX, Random.Range(5.5f, 6f));
                rigBody.angularVelocity = Random.Range(-600f, -500f);
            }
            else if(i == 3)
            {
                rigBody.velocity = new Vector3(velX, Random.Range(6.5f, 7f));
                rigBody.angularVelocity = Random.Range(-800f, -500f);
                velX += Random.Range(.6f, 1f) * type;
            }
            else
            {
                rigBody.velocity = new Vector3(velX, Random.Range(7f, 8f));
                rigBody.angularVelocity = Random.Range(-1000f, -500f);
            }
            velX += Random.Range(.6f, 1f) * type;
            Destroy(gib, 2f);
        }

        if (gameManager.gameState == "Playing")
            FindObjectOfType<Achievements>().IncrementAchievement("YOUR_RIFLE_ZOMBIE_ACHIEVEMENT_ID");
    }
}
