/*
 * Drives one character slot: it switches between an unlock view and an upgrade view, sets upgrade
 * buttons to available or unavailable, fills two five-segment level bars and plays particle bursts
 * on request. Callers push state in through the public methods; the panel keeps no game data of
 * its own beyond cached components.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterPanel : MonoBehaviour {

    public ToggleButton buttonHealthUpgrade;
    public ToggleButton buttonDamageUpgrade;
    public ToggleButton buttonSpeedUpgrade;

    public SpriteRenderer nameTag;

    public Sprite upgradeReady;
    public Sprite upgradeExpensive;
    public Sprite weaponLevelBought;
    public Sprite weaponLevelEmpty;
    public Sprite healthLevelBought;
    public Sprite healthLevelEmpty;

    public GameObject healthUpgradeButton;
    public GameObject weaponUpgradeButton;

    public GameObject unlockButton;
    public Sprite unlockReady;
    public Sprite unlockExpensive;

    public GameObject weaponBar;
    public GameObject healthBar;

    private SpriteRenderer healthUpgrade;
    private SpriteRenderer weaponUpgrade;

    private SpriteRenderer unlockRenderer;

    public GameObject unlockPanel;
    public GameObject upgradePanel;

    private ToggleButton toggleButtonWeapon;
    private ToggleButton toggleButtonHP;

    public Text unlockText;
    public Text unlockPrice;

    public ParticleSystem hpUpgradeParticles;
    public ParticleSystem wpUpgradeParticles;

    // Use this for initialization
    void Start () {
        // Renderers and toggle buttons are looked up once here from the assigned button objects,
        // so those objects must carry a SpriteRenderer and a ToggleButton before the first frame.
        healthUpgrade = healthUpgradeButton.GetComponent<SpriteRenderer>();
        weaponUpgrade = weaponUpgradeButton.GetComponent<SpriteRenderer>();

        toggleButtonWeapon = weaponUpgradeButton.GetComponent<ToggleButton>();
        toggleButtonHP = healthUpgradeButton.GetComponent<ToggleButton>();
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// Each flag maps to the inverse disabled state on its button; SetDisabled only reacts to a
    /// change, so repeated calls with the same flags redraw nothing.
    /// </summary>
    public void UpdateUpgradePanel(bool weaponUpgradeReady, bool healthUpgradeReady, bool speedUpgradeReady)
    {
        if (weaponUpgradeReady)
        {
            buttonDamageUpgrade.SetDisabled(false);
        }
        else
        {
            buttonDamageUpgrade.SetDisabled(true);
        }
        if (healthUpgradeReady)
        {
            buttonHealthUpgrade.SetDisabled(false);
        }
        else
        {
            buttonHealthUpgrade.SetDisabled(true);
        }
        if (speedUpgradeReady)
        {
            buttonSpeedUpgrade.SetDisabled(false);
        }
        else
        {
            buttonSpeedUpgrade.SetDisabled(true);
        }
    }


    public void UpdateUnlockPanel(bool unlockAvailable)
    {
    }

    /// <summary>
    /// Both bars are treated as exactly five child segments, so each bar needs at least five
    /// children with a SpriteRenderer. A level of 3 marks children 0 to 2 as bought and 3 to 4 as
    /// empty; 5 or more fills every segment and 0 or below leaves all empty.
    /// </summary>
    public void UpdateUpgradeBars(int weaponLevel, int healthLevel)
    {
        for (int i = 0; i < 5; i++)
        {
            if (i < weaponLevel)
            {
                weaponBar.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = weaponLevelBought;
            }
            else
            {
                weaponBar.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = weaponLevelEmpty;
            }

            if (i < healthLevel)
            {
                healthBar.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = healthLevelBought;
            }
            else
            {
                healthBar.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = healthLevelEmpty;
            }
        }
    }

    /// <summary>
    /// Each of these two methods turns one view on and the other off, so the views are never
    /// visible together.
    /// </summary>
    public void ActivateUnlockPanel()
    {
        upgradePanel.SetActive(false);
        unlockPanel.SetActive(true);
    }

    public void ActivateUpgradePanel()
    {
        upgradePanel.SetActive(true);
        unlockPanel.SetActive(false);
    }

    public void SetNameTag(Sprite nameTagSprite)
    {
        nameTag.sprite = nameTagSprite;
    }

    public void UnlockSlot(int heroPrice)
    {
        // The first three children of this slot are switched on, so the unlocked content must sit
        // at those child indices.
        for (int i = 0; i < 3; i++)
        {
            gameObject.transform.GetChild(i).gameObject.SetActive(true);
        }
        // unlockText is optional; the null check lets slots without it still show the price.
        if (unlockText != null)
        {
            unlockText.gameObject.SetActive(false);
        }
        unlockPrice.text = heroPrice.ToString();
    }

    public void WeaponUpgradeFX()
    {
        wpUpgradeParticles.Play();
    }

    public void HealthUpgradeFX()
    {
        hpUpgradeParticles.Play();
    }
}
