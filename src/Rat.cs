/*
 * Sets up a walking melee enemy whose look and stats depend on rage. Below rageLevel power it
 * switches to the NORMAL skin, while SetupRageMode adds HP and coins. It loops WALK, plays a
 * one-shot ATTACK and leaves timed death particles.
 */
using UnityEngine;

public class Rat : Enemy
{
	// Use this for initialization
	void Start ()
    {
        Initialize();
        // Below the rage threshold the NORMAL skin is used, and the six RAGE slots have their
        // attachments cleared so they draw nothing.
        if (gameManager.powerLevel < rageLevel)
        {
            Spine.Unity.SkeletonRenderer renderer = GetComponent<Spine.Unity.SkeletonRenderer>();
            Spine.Skeleton skeleton = renderer.skeleton;
            skeleton.SetSkin("NORMAL");

            string slotName = "RAGE/noha1z";
            skeleton.FindSlot(slotName).attachment = null;
            slotName = "RAGE/noha2z";
            skeleton.FindSlot(slotName).attachment = null;
            slotName = "RAGE/noha3z";
            skeleton.FindSlot(slotName).attachment = null;
            slotName = "RAGE/noha4z";
            skeleton.FindSlot(slotName).attachment = null;
            slotName = "RAGE/chvost2";
            skeleton.FindSlot(slotName).attachment = null;
            slotName = "RAGE/chovst3";
            skeleton.FindSlot(slotName).attachment = null;
        }
    }

    public override void SetupRageMode()
    {
        base.SetupRageMode();
        // maxHP is reset to the raised HP so the rat starts at full health; for example, HP 10
        // with bonusHP 5 gives HP and maxHP of 15.
        HP += bonusHP;
        maxHP = HP;
        coinsAmount += 5;
    }

    // Update is called once per frame
    void Update ()
    {
	}

    public override void ProcessMovement()
    {
        if (skelAnimation.AnimationName != "WALK")
            skelAnimation.state.SetAnimation(0, "WALK", true);

        this.transform.position += moveVector * Time.fixedDeltaTime;
    }

    public override void ProcessAttack()
    {
        if (!canAttack)
        {
            canAttack = true;
            skelAnimation.state.SetAnimation(0, "ATTACK", false);
        }

    }

    public override void OnDie()
    {
        GameObject particle = Instantiate(deathParticles, transform.position + Vector3.up * .5f, Quaternion.Euler(0, 180f, 0));
        gameManager.DestroyObject(particle, particle.GetComponent<ParticleSystem>().main.duration);
    }
}
