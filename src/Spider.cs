/*
 * Drives a spawner enemy that walks along moveVector and, each time attackCD allows, spawns one
 * Mosquito above and to its right. On death it leaves particles and three more mosquitoes at
 * random offsets. While the background scrolls, it backs away with WALK_BACK instead of idling.
 */
using UnityEngine;

public class Spider : Enemy {

	// Use this for initialization
	void Start ()
    {
        Initialize();
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Turns an IDLE left over from an attack into WALK_BACK once the background scrolls.
		if(gameManager.BGManager.scrolling)
        {
            if (skelAnimation.AnimationName == "IDLE")
                skelAnimation.state.SetAnimation(0, "WALK_BACK", true);
        }
	}

    public GameObject spawnPrefab;

    public override void ProcessMovement()
    {
        // Takes no positional step during STEP_BACK, though WALK is still forced below.
        if (skelAnimation.AnimationName != "STEP_BACK")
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

            // The animation after attacking depends on scrolling: a WALK_BACK loop, not restarted
            // if it is already playing, or IDLE played once.
            if (gameManager.BGManager.scrolling)
            {
                if (skelAnimation.AnimationName != "WALK_BACK")
                    skelAnimation.state.SetAnimation(0, "WALK_BACK", true);
            }
            else
            {
                skelAnimation.state.SetAnimation(0, "IDLE", false);
            }

            

            GameObject mosquito = Instantiate(spawnPrefab, transform.position + Vector3.up *3f + Vector3.right*3f, Quaternion.identity);
            Mosquito mosquitoScript = mosquito.GetComponent<Mosquito>();
            // Each mosquito gets the spider's audioSource and countDeath set to false; the three
            // death spawns below repeat this setup.
            mosquitoScript.audioSource = audioSource;
            mosquitoScript.countDeath = false;
        }
    }

    public override void OnDie()
    {
        GameObject particle = Instantiate(deathParticles, transform.position + Vector3.up * 4.5f + Vector3.right, Quaternion.Euler(0, 180f, 0));
        gameManager.DestroyObject(particle, particle.GetComponent<ParticleSystem>().main.duration);

        Mosquito mosquitoScript;
        // Each death mosquito lands 2.5 to 3 units up and 2.5 to 3 units right, with each axis
        // drawn separately.
        GameObject mosquito = Instantiate(spawnPrefab, transform.position + Vector3.up * Random.Range(2.5f, 3f) + Vector3.right * Random.Range(2.5f, 3f), Quaternion.identity);
        mosquitoScript = mosquito.GetComponent<Mosquito>();
        mosquitoScript.audioSource = audioSource;
        mosquitoScript.countDeath = false;

        mosquito = Instantiate(spawnPrefab, transform.position + Vector3.up * Random.Range(2.5f, 3f) + Vector3.right * Random.Range(2.5f, 3f), Quaternion.identity);
        mosquitoScript = mosquito.GetComponent<Mosquito>();
        mosquitoScript.audioSource = audioSource;
        mosquitoScript.countDeath = false;

        mosquito = Instantiate(spawnPrefab, transform.position + Vector3.up * Random.Range(2.5f, 3f) + Vector3.right * Random.Range(2.5f, 3f), Quaternion.identity);
        mosquitoScript = mosquito.GetComponent<Mosquito>();
        mosquitoScript.audioSource = audioSource;
        mosquitoScript.countDeath = false;
    }
}
