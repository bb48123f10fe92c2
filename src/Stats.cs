/*
 * Holds combat stats as base values that grow per level, plus separate upgrade bonuses.
 * UpdateStats adds to both, and the getters combine them. Calls accumulate, so running UpdateStats
 * twice doubles the gains. Attack delay works the other way: levels and upgrades both lower it.
 */
using UnityEngine;

public class Stats : MonoBehaviour {

    public float maxHP;
    public float perLevelHP;
    float HPUpgrade;
    public float perUpgradeHP;

    public float damage;
    public float perLevelDamage;
    float damageUpgrade;
    public float perUpgradeDamage;

    public float attackDelay;
    public float perLevelAttackDelay;
    float attackDelayUpgrade;
    public float perUpgradeAttackDelay;

    public float bulletSpeed;

    public Color color;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void UpdateStats(int level, int healthLevel, int damageLevel, int speedLevel)
    {
        // Level 1 adds no growth. Example: level 3 with perLevelHP 10 adds 20 to maxHP.
        level -= 1;

        if (level > 0)
        {
            LevelHP(level);
            LevelDamage(level);
            LevelSpeed(level);
        }

        UpgradeHP(healthLevel);
        UpgradeDamage(damageLevel);
        UpgradeSpeed(speedLevel);
    }

    public void LevelHP(int amount)
    {
        maxHP += perLevelHP * amount;
    }
    public void UpgradeHP(int amount)
    {
        HPUpgrade += perUpgradeHP * amount;
    }

    public void LevelDamage(int amount)
    {
        damage += perLevelDamage * amount;
    }
    public void UpgradeDamage(int amount)
    {
        damageUpgrade += perUpgradeDamage * amount;
    }

    public void LevelSpeed(int amount)
    {
        // Levelling lowers the delay between attacks, which makes attacks faster.
        attackDelay -= perLevelAttackDelay * amount;
    }
    public void UpgradeSpeed(int amount)
    {
        attackDelayUpgrade += perUpgradeAttackDelay * amount;
    }

    public string GetHP()
    {
        return (maxHP + HPUpgrade).ToString();
    }
    public int HP()
    {
        // The cast truncates, so 99.9 becomes 99.
        return (int)(maxHP + HPUpgrade);
    }
    public string GetHPDetail()
    {
        // Shows the base and upgrade parts separately, for example "(100 + 20)".
        return "(" + maxHP + " + " + HPUpgrade + ")";
    }

    public string GetDamage()
    {
        return (damage + damageUpgrade).ToString();
    }
    public float Damage()
    {
        return (damage + damageUpgrade);
    }
    public string GetDamageDetail()
    {
        return "(" + damage + " + " + damageUpgrade + ")";
    }

    public string GetSpeed()
    {
        // The upgrade is subtracted because it shortens the delay. Example: 1.00 - 0.15 formats as
        // "0.85".
        return (attackDelay - attackDelayUpgrade).ToString("0.00");
    }
    public float Speed()
    {
        return (attackDelay - attackDelayUpgrade);
    }
    public string GetSpeedDetail()
    {
        return "(" + attackDelay.ToString("0.00") + " - " + attackDelayUpgrade.ToString("0.00") + ")";
    }

    
}
