/*
 * Runs the garage menu scene, where the player builds a three-slot squad, buys slots and heroes,
 * and spends coins on weapon, health and speed upgrades for each hero. Start reads owned heroes,
 * squad order, upgrade levels, XP and coins from PlayerPrefs, rewriting an older one-digit save
 * format first. Update then drives a string state machine that fades in, routes mouse clicks by
 * collider name, and fades out to the level selection scene after Play writes the squad and stats
 * back. selectedSquadSlot names the slot being edited, and most helpers read it, so it must be set
 * before they run. A hero is shown by placing its prefab at slot 2's position plus its offset and
 * hidden by lifting it 13 units, with a y of 4 telling the two apart.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class GarageManager : MonoBehaviour
{
    public Text debugText;
    
    /// <summary>
    /// Hidden while the camera sits on the secret screen and shown again when the upward scroll
    /// stops at y 0.
    /// </summary>
    public GameObject heroSelectionPanel;
    /// <summary>
    /// The index in this array is the hero id; saves store it as index plus 10, so ids stay two
    /// digits for indexes 0 to 89.
    /// </summary>
    public CharacterData[] characters;
    public int slotUnlockPrice = 500;
    public int heroUnlockPrice = 900;
    /// <summary>
    /// Counts slots bought in this session; the count is written to the "Slots" key and decides
    /// which achievement fires.
    /// </summary>
    int unlockedSlots = 0;

    //Level XP
    public int[] upgradePricesTab;
    /// <summary>
    /// GetLevel and GetLevelXP compare each entry with a hero's total XP, while GetCharacterLevelXP
    /// subtracts entries one after another; see those methods for worked values.
    /// </summary>
    public int[] levelXPTable;

    /// <summary>
    /// Receives the affordability flags and the upgrade effects for the hero on display.
    /// </summary>
    public CharacterPanel statsPanel;
    int slotSwitch = -1;
    int slotSwitchHero = -1;

    /// <summary>
    /// Hero description filled in the Inspector, plus progress loaded from PlayerPrefs at runtime:
    /// three upgrade levels, total XP and ownership.
    /// </summary>
    [System.Serializable]
    public struct CharacterData
    {
        public GameObject prefab;
        public Image icon;
        public Sprite nameTag;
        public int price;
        public float classBarWidth;
        public string name;
        public string className;
        public string difficulty;
        public string details;
        public string description;

        /// <summary>
        /// Vertical shift added to slot 2's position when this hero's prefab is put on stage.
        /// </summary>
        public float offset;
        /// <summary>
        /// Upgrade levels run from 0 to 10; 10 is the maximum, and at 10 the price getters return
        /// 0.
        /// </summary>
        public int weaponUpgrade;
        public int healthUpgrade;
        public int speedUpgrade;
        /// <summary>
        /// Saved as XP plus 1000 in four digits, so the save format holds 0 to 8999.
        /// </summary>
        public int XP;
        /// <summary>
        /// Set from the "Owned" key on load and by a hero purchase; unowned heroes can be previewed
        /// but not upgraded.
        /// </summary>
        public bool owned;
    }

    /// <summary>
    /// One of the three squad entries in the side display, with its widgets and the hero it holds.
    /// </summary>
    [System.Serializable]
    public struct SquadSlot
    {
        public GameObject prefab;
        public Image BG;
        public ToggleButton button;

        public Text heroName;
        public Text heroClass;
        public Image classBar;

        public Text heroLevel;
        public Text heroXP;
        public Image levelBar;

        public Image icon;
        /// <summary>
        /// Hero previewed in this slot, which may not be owned yet; -1 when the slot is empty.
        /// </summary>
        public int characterNumber;
        /// <summary>
        /// Owned hero the slot keeps, which Play saves; it stays on the last owned choice while
        /// characterNumber browses unowned heroes.
        /// </summary>
        public int selectedCharacter;

        public GameObject priceTag;
    }
    
    public CharacterPanel[] characterPanels;
    public Sprite panelBG;
    /// <summary>
    /// Background for the slot being edited; the slot that loses the selection gets panelBG back.
    /// </summary>
    public Sprite panelSelectedBG;
    public Image classBar;
    public GameObject levelPanel;
    public Image levelBar;
    public Text XP;
    public Text level;
    public Text difficulty;

    public Text description;
    public ToggleButton[] switchButtons;


    /// <summary>
    /// Child 0 holds the hero price text and child 1 the buy button, which is disabled when coins
    /// fall short.
    /// </summary>
    public GameObject unlockButton;

    /// <summary>
    /// Code indexes slots 0, 1 and 2 directly, and slot 2's prefab marks where the displayed hero
    /// stands, so the array needs three entries.
    /// </summary>
    public SquadSlot[] squadSlots;
    public Sprite defaultSlotIcon;
    public Color defaultSlotColor;

    public ToggleButton healthUpgradeButton;
    public Text healthStat;
    public Text healthStatDetail;
    public Text healthUpgradePrice;

    public ToggleButton damageUpgradeButton;
    public Text damageStat;
    public Text damageStatDetail;
    public Text damageUpgradePrice;

    public ToggleButton speedUpgradeButton;
    public Text speedStat;
    public Text speedStatDetail;
    public Text speedUpgradePrice;

    public Image defaultSlot;
    /// <summary>
    /// Slot being edited, 0 to 2; set to 2 on load and changed by SwitchSlot.
    /// </summary>
    int selectedSquadSlot;
    /// <summary>
    /// Every squad hero's icon gets iconScaleSmall before the current one gets iconScaleSelected.
    /// </summary>
    public Vector3 iconScaleSmall;
    public Vector3 iconScaleSelected;
	/// <summary>
	/// Update reads this state: "Loading" fades in, "Play" fades out, and any other value ("Menu",
	/// "Rate", "Privacy Policy", "Transition") runs the menu, with clicks ignored in "Rate" and
	/// "Privacy Policy".
	/// </summary>
	string gameState = "Loading";

    public Text heroName;
    public Text className;
    public ToggleButton[] menuButtons;

    /// <summary>
    /// This label's text is the live coin balance; GetCoinsNumber parses it, and every purchase
    /// writes the new value back to it and to the "Coins" key.
    /// </summary>
    public Text coinsText;
    public GameObject coinPrefab;
    public Animator coinsAnimator;
    public Text rewardCoins;
    public Image fader;

    /// <summary>
    /// Current fader opacity; a value of 0 on load is the cue to start the fade-in from 1.
    /// </summary>
    float faderAlpha;

    /// <summary>
    /// Set from the "Sound" key; gates every one-shot sound played here.
    /// </summary>
    bool soundOn;
    AudioSource audioSource;
    public AudioClip spendCoinsSound;
    public AudioClip clickButton;
    public AudioClip soundOnClick;
    MusicPlayer musicPlayer;

    public ToggleButton secretButton;
    public float cameraMaxSpeed = 1;
    /// <summary>
    /// Units the camera moves each frame: positive scrolls up to the hero screen, negative scrolls
    /// down to the secret screen, and 0 means still.
    /// </summary>
    float cameraSpeed;
    public PrivacyPolicy privacyPolicy;

    public GameObject helpPanel;
    public GameObject ratePanel;

    // Use this for initialization
    
	void Start ()
    {
        // The fades use Time.deltaTime, which is scaled by timeScale, so a timeScale left at 0 by
        // another scene would freeze the fade-in.
        Time.timeScale = 1;
        // The "Level" key defaults to 1, so unlockedLevel starts at 0 and the reward shown is 300;
        // a stored level of 4 gives 300 + 3 * 100 = 600, the same sum GetReward pays.
        unlockedLevel = PlayerPrefs.GetInt("Level", 1) - 1;
        rewardCoins.text = (300 + (unlockedLevel * 100)).ToString();

        // Coins are kept as a string key and copied straight into the label that serves as the
        // balance.
        coinsText.text = PlayerPrefs.GetString("Coins", "0");
        // Slots start empty because LoadSquad only fills as many slots as the saved squad string
        // has entries.
        for (int i = 0; i < squadSlots.Length; i++)
        {
            squadSlots[i].characterNumber = -1;
            squadSlots[i].selectedCharacter = -1;
        }
        // LoadHeroes must run first: it rewrites old saves and sets the owned flags that LoadSquad
        // checks before placing a hero.
        LoadHeroes();
        LoadSquad();      
        audioSource = GetComponent<AudioSource>();
        InitializeAudio();
        UpdateCharacterPanels();

        //crop the screen edges on 4/3 tablets
        Camera c = Camera.main;
        // An aspect below 1.4, such as 4:3 at 1.33, gets size 6.8; below 1.7, such as 16:10 at
        // 1.6, gets 5.98; wider screens keep the scene's size.
        if (c.aspect < 1.4f)
        {
            c.orthographicSize = 6.8f;
        }
        else if (c.aspect < 1.7f)
        {
            c.orthographicSize = 5.98f;
        }

        //Show who 
        if (PlayerPrefs.GetInt("ShowWho", 0) == 1)
        {
            // A one-time flag: it is cleared, then the secret button is pressed, the hero panel
            // hidden and the camera set scrolling down, just as a click on the secret button does.
            PlayerPrefs.SetInt("ShowWho", 0);
            secretButton.Clicked();
            heroSelectionPanel.SetActive(false);
            cameraSpeed = -cameraMaxSpeed;
        }

        selectedSquadSlot = 2;

        // The ads object is created only on mobile platforms.
        if (Application.isMobilePlatform)
        {
            ads = new Ads();
        }

        // The rate panel opens only when "ShowRate" is exactly 0, which resets it to 5; closing
        // the panel with ToggleRate(true) stores -1 instead.
        if(PlayerPrefs.GetInt("ShowRate", 5) == 0)
        {
            PlayerPrefs.SetInt("ShowRate", 5);
            ToggleRate();
        }
        version = PlayerPrefs.GetString("Version", "1.2");
        initialized = true;
    }
    bool initialized;
    int unlockedLevel;
    Ads ads;
    string version;
    /// <summary>
    /// Restarts the menu music on an existing MusicPlayer, if the scene has one, and reads the
    /// sound setting; "on" is the default, and any other stored value turns sound off.
    /// </summary>
    public void InitializeAudio()
    {
        //we only want to initialize music once
        musicPlayer = FindObjectOfType<MusicPlayer>();
        if (musicPlayer)
        {
            //changes the music of the current scene         
            musicPlayer.Initialize();
            musicPlayer.ToggleMenuMusic();
        }
        if (PlayerPrefs.GetString("Sound", "on") == "on")
        {
            soundOn = true;
        }
        else
        {
            soundOn = false;
        }
    }   

    /// <summary>
    /// Marks owned heroes from the "Owned" key, a run of two-digit ids, each the hero index plus
    /// 10; the default "10" means hero 0 only. A string starting with '0' is the old one-digit
    /// format and is rewritten first: "02" becomes "10" + "12" = "1012", meaning heroes 0 and 2.
    /// </summary>
    void LoadHeroes()
    {
        string owned = PlayerPrefs.GetString("Owned", "10");

        if (owned[0] == '0')
        {
            string newOwned = string.Empty;
            for (int i = 0; i < owned.Length; i++)
            {
                newOwned += (int.Parse(owned.Substring(i, 1))+10).ToString();
            }
            owned = newOwned;

            PlayerPrefs.SetString("Owned", owned);
            //Do the same for squad
            string squad = PlayerPrefs.GetString("Squad", "10");
            // The squad key gets the same one-digit to two-digit rewrite, so "20" becomes "1210".
            string newSquad = string.Empty;
            for (int i = 0; i < squad.Length; i++)
            {
                newSquad += (int.Parse(squad.Substring(i, 1)) + 10).ToString();
            }
            PlayerPrefs.SetString("Squad", newSquad);
            string stats;
            string newStats = string.Empty;
            //Do for each character
            for (int i = characters.Length - 1; i >= 0; i--)
            {
                // Old per-hero stats were under "Char"+index. The new key is "Char"+(index+10);
                // going from the last hero down reads each old key before a new one replaces it.
                stats = PlayerPrefs.GetString("Char" + i.ToString(), "999");
                // A missing old record becomes "1010101000", meaning weapon, health and speed at
                // level 0 and 0 XP.
                if (stats == "999")
                {
                    newStats = "1010101000";
                }
                else
                {
                    // Old records keep their first two digits as weapon and health levels, while
                    // speed resets to "10" (level 0) and XP to "1000" (0 XP); old "35" becomes
                    // "1315101000".
                    newStats = (int.Parse(stats.Substring(0, 1)) + 10).ToString();
                    newStats += (int.Parse(stats.Substring(1, 1)) + 10).ToString();
                    newStats += "10";
                    newStats += "1000";
                }
                PlayerPrefs.SetString("Char"+(i+10).ToString(), newStats);
            }
        }
#region set owned heroes
        // Reads two digits at a time and subtracts 10, so "1012" marks heroes 0 and 2 as owned.
        for (int j = 0; j < owned.Length; j+=2)
        {
            characters[int.Parse(owned.Substring(j, 2))-10].owned = true;
        }
#endregion
    }

    /// <summary>
    /// Loads every hero's upgrades and XP, then fills the slots from the saved squad and ends with
    /// slot 2's hero on display.
    /// </summary>
    void LoadSquad()
    {
#region Set upgrades to all characters
        string stats;
        for (int j = 0; j < characters.Length; j++)
        {
            // Record layout: digits 0-1 hold weapon, 2-3 health and 4-5 speed, each level plus 10,
            // then digits 6-9 hold XP plus 1000; "1315101050" loads weapon 3, health 5, speed 0
            // and 50 XP.
            stats = PlayerPrefs.GetString("Char" + (j+10).ToString(), "1010101000");
            characters[j].weaponUpgrade = int.Parse(stats.Substring(0, 2))-10;
            characters[j].healthUpgrade = int.Parse(stats.Substring(2, 2)) - 10;
            characters[j].speedUpgrade = int.Parse(stats.Substring(4, 2)) - 10;
            characters[j].XP = int.Parse(stats.Substring(6, 4)) -1000;
            // Rebuilds the hero's Stats component from its level and its three upgrade counts, so
            // the panels show upgraded values.
            characters[j].prefab.GetComponent<Stats>().UpdateStats(this.GetLevel(j), characters[j].healthUpgrade, characters[j].weaponUpgrade, characters[j].speedUpgrade);
        }
#endregion

        selectedSquadSlot = 2;

        int heroNumber = -1;
        string squad;
        squad = PlayerPrefs.GetString("Squad", "10");
        // Squad entries fill the slots from 2 downward, the order Play writes them: "1210" puts
        // hero 2 in slot 2 and hero 0 in slot 1, leaving slot 0 empty.
        for (int i = 0; i < squad.Length; i+=2)
        {
            heroNumber = int.Parse(squad.Substring(i, 2))-10;
            squadSlots[selectedSquadSlot].characterNumber = heroNumber;
            squadSlots[selectedSquadSlot].selectedCharacter = heroNumber;
            // Only an owned hero loaded into slot 2 is placed on stage; every other entry
            // refreshes its panels with selectionIcon false, so no icon is enlarged.
            if (heroNumber > - 1 && characters[heroNumber].owned && selectedSquadSlot == 2)
            {
                characters[heroNumber].prefab.transform.position = squadSlots[2].prefab.transform.position + new Vector3(0, characters[heroNumber].offset);
                LoadCharacterPanel(true);
            }
            else
            {
                LoadCharacterPanel(false);
            }
            selectedSquadSlot--;
        }
        // Slot 2 becomes the edited slot and is loaded again with its icon enlarged, so the big
        // panel ends on its hero.
        selectedSquadSlot = 2;
        LoadCharacterPanel(true);
    }

	/// <summary>
	/// Runs the camera scroll and the fade states; in the menu states it also refreshes upgrade
	/// prices and routes a left click to the collider under the pointer.
	/// </summary>
	void Update ()
    {
        #region Android back button
        // Escape, which Android also sends for its back button, quits the app.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        #endregion


        // The camera moves a fixed amount per frame, not scaled by deltaTime; the upward scroll
        // stops at y 0 and shows the hero panel again, and the downward scroll stops at -8.45.
        if (cameraSpeed != 0)
        {
            Camera.main.transform.position += Vector3.up * cameraSpeed;
            if (cameraSpeed > 0)
            {
                if (Camera.main.transform.position.y >= 0)
                {
                    cameraSpeed = 0;
                    heroSelectionPanel.SetActive(true);
                }
            }
            if (cameraSpeed < 0)
            {
                if (Camera.main.transform.position.y <= -8.45f)
                {
                    cameraSpeed = 0;
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            coinsText.text = "999999";
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            PlayerPrefs.DeleteAll();
            SceneManager.LoadScene("Garage");
        }
        else if (Input.GetKeyDown(KeyCode.P))
        {
            PlayerPrefs.SetInt("Plays", 5);
            PlayerPrefs.SetInt("Level", 6);
        }
        // Fade-in: the first frame sets alpha to 1, then it drops by 2 per second, reaching 0
        // after about half a second and switching to "Menu".
        if (gameState == "Loading")
        {
            Color fade = fader.color;
            if (faderAlpha == 0)
            {
                faderAlpha = 1;
            }
            else
            {
                faderAlpha -= 2 * Time.deltaTime;
            }
            fade.a = faderAlpha;
            fader.color = fade;
            if (faderAlpha <= 0)
            {
                gameState = "Menu";
            }
        }
        else if (gameState == "Play")
        {
            // Fade-out after Play: alpha rises by 2 per second, and at 1 the state becomes
            // "Transition" before the level selection scene loads, so this branch starts the load
            // only once.
            Color fade = fader.color;
            faderAlpha += 2 * Time.deltaTime;
            fade.a = faderAlpha;
            fader.color = fade;
            if (faderAlpha >= 1)
            {
                gameState = "Transition";
                SceneManager.LoadScene("Level Selection");
            }
        }
        else
        {
            // Every other state runs here, including "Transition" and the click-blocking "Rate"
            // and "Privacy Policy"; the price labels refresh each frame.
            UpdateCharacterPanels();
            if (Input.GetMouseButtonDown(0) && gameState != "Privacy Policy" && gameState != "Rate")
            {
                // The click is turned into a world point and tested with a zero-length 2D raycast,
                // which returns the collider under that point; the collider's GameObject name
                // decides the action.
                Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
                //Asigning a name to a collider
                if (hit.collider != null)
                {
                    string clickedInput = hit.collider.name;

                    // "Buy" is the unlock button: on an empty slot it buys the slot, otherwise it
                    // buys the previewed hero.
                    if (hit.collider.name.Contains("Buy"))
                    {
                        //If the slot is empty it's to unlock a slot
                        int coins = GetCoinsNumber();
                        // Slot purchase: pays slotUnlockPrice, then SelectCharacter(1) fills the
                        // slot with the next hero no other slot keeps, and the slot panel is given
                        // the hero price. The first and second purchases in this session each
                        // unlock an achievement.
                        if (squadSlots[selectedSquadSlot].characterNumber == -1)
                        {
                            if (coins >= slotUnlockPrice)
                            {
                                SpawnSpentCoins(unlockButton.transform.position);
                                coinsText.text = (coins - slotUnlockPrice).ToString();
                                PlayerPrefs.SetString("Coins", coinsText.text);
                                SelectCharacter(1);
                                characterPanels[selectedSquadSlot].UnlockSlot(heroUnlockPrice);
                                unlockedSlots++;
                                PlayerPrefs.SetInt("Slots", unlockedSlots);
                                CheckUpgradeMoneyAll();
                                if (unlockedSlots == 1)
                                {
                                    FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_BUNDLE_OF_FUN");
                                }
                                else if (unlockedSlots == 2)
                                {
                                    FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_EXPANSION_PAK");
                                }
                            }
                        }
                        else
                        {
                            //If the slot has a character and it's locked
                            if (!characters[squadSlots[selectedSquadSlot].characterNumber].owned && coins >= characters[squadSlots[selectedSquadSlot].characterNumber].price)
                            {
                                // Hero purchase needs an unowned hero and enough coins for its
                                // price; it marks the hero owned, makes it the slot's kept hero
                                // and appends its two-digit id to "Owned".
                                SpawnSpentCoins(unlockButton.transform.position);
                                coinsText.text = (coins - characters[squadSlots[selectedSquadSlot].characterNumber].price).ToString();
                                PlayerPrefs.SetString("Coins", coinsText.text);
                                characters[squadSlots[selectedSquadSlot].characterNumber].owned = true;
                                squadSlots[selectedSquadSlot].selectedCharacter = squadSlots[selectedSquadSlot].characterNumber;
                                levelPanel.SetActive(true);
                                PlayerPrefs.SetString("Owned", PlayerPrefs.GetString("Owned", "10") + (squadSlots[selectedSquadSlot].characterNumber + 10).ToString());
                                LoadCharacterPanel();
                                CheckUpgradeMoneyAll();
                                // Ids are two digits, so a length of 24 means 12 owned heroes.
                                if (PlayerPrefs.GetString("Owned", "10").Length == 6 * 4)
                                {
                                    FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_ALL_IN");
                                }
                            }
                        }
                    }
                    else if (hit.collider.name == "Play")
                    {
                        hit.collider.GetComponent<ToggleButton>().Clicked();
                        Play();
                    }
                    else if (hit.collider.name.Contains("Switch Button"))
                    {
                        hit.collider.GetComponent<ToggleButton>().Clicked();
                        // The slot index is the last character of the collider name read as a
                        // digit: "Switch Button 1" gives '1' - '0' = 1.
                        int selectedSlot = clickedInput[clickedInput.Length - 1] - '0';
                        SwitchHeroToSlot(selectedSlot);
                        PlayClick();
                    }
                    else
                    {
                        ToggleButton button = hit.collider.GetComponent<ToggleButton>();
                        if (clickedInput.Contains("Arrow Left"))
                        {
                            SelectCharacter(-1);
                            button.Clicked();
                            PlayClick();
                        }
                        else if (clickedInput.Contains("Arrow Right"))
                        {
                            SelectCharacter(1);
                            button.Clicked();
                            PlayClick();
                        }
                        else if (clickedInput.Contains("Upgrade"))
                        {
                            // The click only counts when the upgrade button is enabled; Upgrade
                            // then checks the coins and the maximum level itself.
                            if (!button.disabled)
                            {
                                Upgrade(hit.collider.gameObject);
                            }
                        }
                        else if (clickedInput.Contains("Hero Slot"))
                        {
                            // Same digit rule as the switch buttons; clicking the slot already
                            // being edited does nothing, otherwise every slot button is reset
                            // before the clicked one is pressed.
                            int selectedSlot = clickedInput[clickedInput.Length - 1] - '0';
                            if (selectedSlot != selectedSquadSlot)
                            {
                                SwitchSlot(selectedSlot);
                                
                                for (int i = 0; i < squadSlots.Length; i++)
                                {
                                    squadSlots[i].button.SetButton(true);
                                }

                                button.Clicked();
                                PlayClick();
                            }
                        }
                        else if (clickedInput.Contains("Privacy"))
                        {
                            TogglePrivacyPolicy();
                            button.Clicked();
                            PlayClick();
                        }
                        else if (clickedInput.Contains("Ads"))
                        {
                            button.Clicked();
                            PlayClick();
                            ads.ShowAds(this);
                        }
                        else if (clickedInput.Contains("Secret"))
                        {
                            // Ignored while the camera moves. Below y 0 the camera scrolls back
                            // up; at or above 0 the hero panel is hidden and the camera scrolls
                            // down.
                            if (cameraSpeed == 0)
                            {
                                button.Clicked();
                                PlayClick();
                                if (Camera.main.transform.position.y < 0)
                                {
                                    cameraSpeed = cameraMaxSpeed;
                                }
                                else
                                {
                                    heroSelectionPanel.SetActive(false);
                                    cameraSpeed = -cameraMaxSpeed;
                                }
                            }

                        }
                        else if (clickedInput.Contains("Help"))
                        {
                            ToggleHelp();
                            button.Clicked();
                            PlayClick();
                        }
                        else if (button != null)
                        {
                            // Any other collider with a ToggleButton is simply pressed; a name
                            // containing "Music" also reinitializes the music player.
                            button.Clicked();
                            if (button.name.Contains("Music"))
                            {
                                musicPlayer.Initialize();
                            }
                        }
                    }

                }
            }
        }
	}
    /// <summary>
    /// The help panel is shown by moving it to the origin and hidden by moving it 30 units right;
    /// any x other than 0 counts as hidden.
    /// </summary>
    void ToggleHelp()
    {
        if (helpPanel.transform.position.x != 0)
        {
            helpPanel.transform.position = Vector3.zero;
        }
        else
        {
            helpPanel.transform.position = Vector3.right * 30;
        }
    }
    /// <summary>
    /// Same show and hide rule as the help panel. Showing sets the "Rate" state, which stops clicks
    /// in Update, and hiding returns to "Menu". Passing true when hiding stores -1 in "ShowRate",
    /// which is not the 0 that makes Start reopen the panel.
    /// </summary>
    public void ToggleRate(bool rate = false)
    {
        if (ratePanel.transform.position.x != 0)
        {
            ratePanel.transform.position = Vector3.zero;
            gameState = "Rate";
        }
        else
        {
            ratePanel.transform.position = Vector3.right*30;
            if (soundOn)
                audioSource.PlayOneShot(clickButton);
            gameState = "Menu";
            if (rate)
            {
                PlayerPrefs.SetInt("ShowRate", -1);
            }
        }
    }
    /// <summary>
    /// Starts the upward scroll; Update stops it at y 0 and shows the hero panel again.
    /// </summary>
    public void BackToMenu()
    {
        PlayClick();
        cameraSpeed = cameraMaxSpeed;
    }
#region Upgrade
    /// <summary>
    /// Buys one level of the stat named by the clicked object ("Health", "Damage" or "Speed") for
    /// the hero previewed in the edited slot. Nothing happens unless the coins cover the price and
    /// the level is below 10. A purchase updates the hero's Stats, the stat texts, the balance and
    /// the hero's saved record, then refreshes the panels.
    /// </summary>
    void Upgrade(GameObject upgradeObject)
    {
        int selectedCharacter = squadSlots[selectedSquadSlot].characterNumber;
        int upgradeLevel = 0;
        int upgradePrice = 0;
        Stats stats = characters[squadSlots[selectedSquadSlot].characterNumber].prefab.GetComponent<Stats>();
        if (upgradeObject.name.Contains("Health"))
        {
            upgradeLevel = characters[selectedCharacter].healthUpgrade;
            // This is the price of the current level, so it must be read before the level goes up.
            upgradePrice = GetHealthUpgradePrice(selectedCharacter);
        }
        else if (upgradeObject.name.Contains("Damage"))
        {
            upgradeLevel = characters[selectedCharacter].weaponUpgrade;
            upgradePrice = GetWeaponUpgradePrice(selectedCharacter);
        }
        else if (upgradeObject.name.Contains("Speed"))
        {
            upgradeLevel = characters[selectedCharacter].speedUpgrade;
            upgradePrice = GetSpeedUpgradePrice(selectedCharacter);
        }
        if (GetCoinsNumber() >= upgradePrice && upgradeLevel < 10)
        {
            ToggleButton button = upgradeObject.GetComponent<ToggleButton>();
            button.Clicked();
            if (upgradeObject.name.Contains("Damage"))
            {
                characters[selectedCharacter].weaponUpgrade++;
                // Reaching level 10 unlocks an achievement.
                if (characters[selectedCharacter].weaponUpgrade < 10)
                {
                    damageUpgradePrice.text = GetWeaponUpgradePrice(selectedCharacter).ToString();
                }
                else
                {
                    damageUpgradePrice.text = "MAX";
                    FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_SOMETHING_ELSE");
                }

                // Adds the level to the live Stats, so GetDamage and GetDamageDetail return the
                // upgraded values.
                stats.UpgradeDamage(1);
                damageStat.text = stats.GetDamage();
                damageStatDetail.text = stats.GetDamageDetail();
                damageUpgradePrice.text = GetWeaponUpgradePrice(selectedCharacter).ToString();
                statsPanel.WeaponUpgradeFX();
            }
            else if (upgradeObject.name.Contains("Health"))
            {
                characters[selectedCharacter].healthUpgrade++;
                if (characters[selectedCharacter].healthUpgrade < 10)
                {
                    healthUpgradePrice.text = GetHealthUpgradePrice(selectedCharacter).ToString();
                }
                else
                {
                    healthUpgradePrice.text = "MAX";
                    FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_YOURE_A_TANK");
                }

                stats.UpgradeHP(1);
                healthStat.text = stats.GetHP();
                healthStatDetail.text = stats.GetHPDetail();
                healthUpgradePrice.text = GetHealthUpgradePrice(selectedCharacter).ToString();
                statsPanel.HealthUpgradeFX();
            }
            else if (upgradeObject.name.Contains("Speed"))
            {
                characters[selectedCharacter].speedUpgrade++;
                if (characters[selectedCharacter].speedUpgrade < 10)
                {
                    speedUpgradePrice.text = GetSpeedUpgradePrice(selectedCharacter).ToString();
                }
                else
                {
                    speedUpgradePrice.text = "MAX";
                    FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_SOMETHING_ELSE");
                }

                stats.UpgradeSpeed(1);
                speedStat.text = stats.attackDelay.ToString(); 
                speedStat.text = stats.GetSpeed();
                speedStatDetail.text = stats.GetSpeedDetail();
                speedUpgradePrice.text = GetSpeedUpgradePrice(selectedCharacter).ToString();
                statsPanel.WeaponUpgradeFX();
            }

            SpawnSpentCoins(upgradeObject.transform.position);
            // coinsText has not changed yet in this method, so GetCoinsNumber still returns the
            // balance before the purchase.
            coinsText.text = (GetCoinsNumber() - upgradePrice).ToString();
            PlayerPrefs.SetString("Coins", coinsText.text);
            // Same layout LoadSquad reads: weapon 3, health 5, speed 1 and 50 XP save as
            // "1315111050".
            PlayerPrefs.SetString("Char" + (selectedCharacter + 10).ToString(), (characters[selectedCharacter].weaponUpgrade + 10).ToString()
                + (characters[selectedCharacter].healthUpgrade + 10).ToString()
                + (characters[selectedCharacter].speedUpgrade + 10).ToString()
                + (characters[selectedCharacter].XP + 1000).ToString());
            LoadCharacterPanel();
            CheckUpgradeMoneyAll();
        }
    }
    /// <summary>
    /// Plays the spend sound if sound is on, pumps the coin counter and throws seven coin sprites
    /// from the given point: two to the left, three straight up and two to the right. Colliders are
    /// off so the coins only fall, sorting order 101 draws them in front of lower orders, and each
    /// coin is destroyed after 2 seconds.
    /// </summary>
    void SpawnSpentCoins(Vector3 spawnPosition)
    {
        if (soundOn)
        {
            audioSource.PlayOneShot(spendCoinsSound);
        }
        coinsAnimator.SetTrigger("Pump");
        GameObject coin;
        Rigidbody2D coinRB;
        for (int i = 0; i < 2; i++)
        {
            coin = Instantiate(coinPrefab, spawnPosition, Quaternion.identity);
            coin.GetComponent<CircleCollider2D>().enabled = false;
            coin.GetComponent<SpriteRenderer>().sortingOrder = 101;
            coinRB = coin.GetComponent<Rigidbody2D>();
            // A horizontal speed of -2 to -1 sends these to the left; all three groups get 8 to 10
            // upward speed and gravity scale 3.
            coinRB.velocity = new Vector3(UnityEngine.Random.Range(-2f, -1), UnityEngine.Random.Range(8f, 10f));
            coinRB.gravityScale = 3;
            Destroy(coin, 2);
        }
        for (int i = 0; i < 3; i++)
        {
            coin = Instantiate(coinPrefab, spawnPosition, Quaternion.identity);
            coin.GetComponent<CircleCollider2D>().enabled = false;
            coin.GetComponent<SpriteRenderer>().sortingOrder = 101;
            coinRB = coin.GetComponent<Rigidbody2D>();
            coinRB.velocity = new Vector3(UnityEngine.Random.Range(-.5f, .5f), UnityEngine.Random.Range(8f, 10f));
            coinRB.gravityScale = 3;
            Destroy(coin, 2);
        }
        for (int i = 0; i < 2; i++)
        {
            coin = Instantiate(coinPrefab, spawnPosition, Quaternion.identity);
            coin.GetComponent<CircleCollider2D>().enabled = false;
            coin.GetComponent<SpriteRenderer>().sortingOrder = 101;
            coinRB = coin.GetComponent<Rigidbody2D>();
            coinRB.velocity = new Vector3(UnityEngine.Random.Range(1f, 2), UnityEngine.Random.Range(8f, 10f));
            coinRB.gravityScale = 3;
            Destroy(coin, 2);
        }
    }
#endregion
    #region select character
    /// <summary>
    /// Moves the edited slot's preview to the next hero in the given direction, wrapping at both
    /// ends and skipping heroes kept by another slot. All heroes are first lifted out of view and
    /// all icons shrunk; the chosen hero is placed on stage, and it becomes the slot's kept hero
    /// only if it is owned.
    /// </summary>
    void SelectCharacter(int direction, bool switchSlot = false)
    {
        for (int i = 0; i < squadSlots.Length; i++)
        {
            if (squadSlots[i].characterNumber != -1)
            {
                characters[squadSlots[i].characterNumber].icon.rectTransform.localScale = iconScaleSmall;
            }
        }
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i].prefab.transform.position.y < 4)
            {
                characters[i].prefab.transform.position += new Vector3(0, 13);
            }
        }
        // An empty slot starts from -1, so direction 1 tries hero 0 first; with 6 heroes, 5 plus 1
        // wraps to 0 and 0 minus 1 wraps to 5.
        int number = squadSlots[selectedSquadSlot].characterNumber;
        // The loop only ends once it finds a hero not kept by either of the other two slots, so at
        // least one such hero must exist.
        while (true)
        {
            number += direction;
            if (number < 0)
            {
                number = characters.Length - 1;
            }
            else if (number == characters.Length)
            {
                number = 0;
            }
            if (characters[number].prefab.transform.position.y > 4)
            {
                // A hero passes if neither other slot keeps it; the edited slot's own kept hero
                // may be chosen again.
                if (squadSlots[0].selectedCharacter != number || selectedSquadSlot == 0)
                {
                    if (squadSlots[1].selectedCharacter != number || selectedSquadSlot == 1)
                    {
                        if (squadSlots[2].selectedCharacter != number || selectedSquadSlot == 2)
                        {
                            characters[number].prefab.transform.position = squadSlots[2].prefab.transform.position + new Vector3(0, characters[number].offset);
                            squadSlots[selectedSquadSlot].characterNumber = number;
                            if (characters[number].owned)
                            {
                                squadSlots[selectedSquadSlot].selectedCharacter = number;
                            }
                            LoadCharacterPanel();
                            break;
                        }
                    }
                }
            }
        }
    }
    #endregion
    #region switch heroes
    /// <summary>
    /// Swaps the kept heroes of the edited slot and the given slot, then makes the given slot the
    /// edited one. The edited slot is refreshed, or cleared if it received an empty slot, before
    /// SwitchSlot changes selectedSquadSlot, because both helpers act on its current value.
    /// </summary>
    public void SwitchHeroToSlot(int slot)
    {
        int character = squadSlots[selectedSquadSlot].selectedCharacter;
        //first switch hero positions
        squadSlots[selectedSquadSlot].selectedCharacter = squadSlots[slot].selectedCharacter;
        squadSlots[selectedSquadSlot].characterNumber = squadSlots[selectedSquadSlot].selectedCharacter;
        if (squadSlots[selectedSquadSlot].selectedCharacter == -1)
        {
            //if empty clear the slot
            ClearSlot();
        }
        else
        {
            LoadCharacterPanel();
        }

        //then switches in the side panel
        squadSlots[slot].selectedCharacter = character;
        squadSlots[slot].characterNumber = character;
        //then resets the buttons of all slots

        switchButtons[selectedSquadSlot].SetButton(true);
        switchButtons[slot].SetButton(false);
        for (int i = 0; i < squadSlots.Length; i++)
        {
            squadSlots[i].button.SetButton(true);
        }
        squadSlots[slot].button.SetButton(false);
        SwitchSlot(slot);

        PlayClick();
    }
    /// <summary>
    /// Empties the edited slot: hides every hero, shrinks the icons, sets both hero fields to -1,
    /// and blanks the slot's side display and the big panel, giving the bars the default color and
    /// a zero-width class bar.
    /// </summary>
    void ClearSlot()
    {
        //First reset the big pics
        for (int i = 0; i < squadSlots.Length; i++)
        {
            if (squadSlots[i].characterNumber != -1)
            {
                characters[squadSlots[i].characterNumber].icon.rectTransform.localScale = iconScaleSmall;
            }
        }
        //Moves all characters down
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i].prefab.transform.position.y < 4)
            {
                characters[i].prefab.transform.position += new Vector3(0, 13);
            }
        }

        squadSlots[selectedSquadSlot].characterNumber = -1;
        squadSlots[selectedSquadSlot].selectedCharacter = -1;
        //Side display
        squadSlots[selectedSquadSlot].icon.sprite = defaultSlotIcon;
        squadSlots[selectedSquadSlot].heroName.text = string.Empty;
        squadSlots[selectedSquadSlot].heroClass.text = string.Empty;
        squadSlots[selectedSquadSlot].classBar.rectTransform.sizeDelta = Vector3.up;
        squadSlots[selectedSquadSlot].classBar.color = defaultSlotColor;

        //Big display
        heroName.text = string.Empty;
        className.text = string.Empty;
        Vector2 vector;
        vector = new Vector2(0, 16);
        classBar.rectTransform.sizeDelta = vector;
        difficulty.text = string.Empty;
        description.text = string.Empty;
        healthStat.text = string.Empty;
        healthStatDetail.text = string.Empty;
        damageStat.text = string.Empty;
        damageStatDetail.text = string.Empty;
        speedStat.text = string.Empty;
        speedStatDetail.text = string.Empty;
        classBar.color = defaultSlotColor;

        //Side display
        squadSlots[selectedSquadSlot].heroLevel.text = string.Empty;
        squadSlots[selectedSquadSlot].heroXP.text = string.Empty;
        squadSlots[selectedSquadSlot].levelBar.rectTransform.localScale = vector;
        squadSlots[selectedSquadSlot].levelBar.color = defaultSlotColor;

        //Big display
        levelBar.rectTransform.localScale = vector;
        levelBar.color = defaultSlotColor;
        XP.text = string.Empty;
        level.text = string.Empty;
    }
    #endregion
    bool CharacterInDirection(int direction)
    {
        int currentCharacter = squadSlots[selectedSquadSlot].characterNumber;
        currentCharacter += direction;
        //If the new character is over the edges 
        if (currentCharacter < 0)
        {
            currentCharacter = characters.Length - 1;
        }
        else if (currentCharacter > characters.Length - 1)
        {
            currentCharacter = 0;
        }
        squadSlots[selectedSquadSlot].characterNumber = currentCharacter;

        return true;
    }
    /// <summary>
    /// Rewrites the three upgrade price labels for the edited slot's hero, skipping an empty slot,
    /// then refreshes affordability through CheckUpgradeMoney; Update calls it every frame in the
    /// menu states.
    /// </summary>
    void UpdateCharacterPanels()
    {
        Stats stats = null;
        if (squadSlots[selectedSquadSlot].characterNumber != -1)
        {
            stats = characters[squadSlots[selectedSquadSlot].characterNumber].prefab.GetComponent<Stats>();
        }
        if (stats != null)
        {
            int currentUpgradePrice;
            currentUpgradePrice = GetWeaponUpgradePrice(squadSlots[selectedSquadSlot].characterNumber);

            damageUpgradePrice.text = currentUpgradePrice.ToString();

            currentUpgradePrice = GetHealthUpgradePrice(squadSlots[selectedSquadSlot].characterNumber);
            healthUpgradePrice.text = currentUpgradePrice.ToString();

            currentUpgradePrice = GetSpeedUpgradePrice(squadSlots[selectedSquadSlot].characterNumber);
            speedUpgradePrice.text = currentUpgradePrice.ToString();
        }
        CheckUpgradeMoney(selectedSquadSlot);
    }
    /// <summary>
    /// Hands the selection from the current slot to selectedSlot. The old slot's hero is lifted out
    /// of view, and if the slot was empty or only previewing an unowned hero it goes back to its
    /// kept hero. The old background and switch button are then reset.
    /// </summary>
    public void SwitchSlot(int selectedSlot)
    {
        // The first pass lifts the current slot's hero; later passes find it already above 4 and
        // leave it alone.
        for (int i = 0; i < characters.Length; i++)
        {
            if (squadSlots[selectedSquadSlot].characterNumber >= 0)
            {
                if (characters[squadSlots[selectedSquadSlot].characterNumber].prefab.transform.position.y < 4)
                {
                    characters[squadSlots[selectedSquadSlot].characterNumber].prefab.transform.position += new Vector3(0, 13);
                }
            }
        }

        for (int i = 0; i < squadSlots.Length; i++)
        {
            if (squadSlots[i].characterNumber != -1)
            {
                characters[squadSlots[i].characterNumber].icon.rectTransform.localScale = iconScaleSmall;
            }
        }

        // A slot left empty or on an unowned preview returns to its kept hero, which may be -1.
        if (squadSlots[selectedSquadSlot].characterNumber == -1 || !characters[squadSlots[selectedSquadSlot].characterNumber].owned)
        {
            squadSlots[selectedSquadSlot].characterNumber = squadSlots[selectedSquadSlot].selectedCharacter;
        }

        int character = squadSlots[selectedSquadSlot].characterNumber;
        if (character > 0)
        {
            characters[character].prefab.transform.position += new Vector3(0, 13);
            if (!characters[squadSlots[selectedSquadSlot].characterNumber].owned)
            {
                if (squadSlots[0].characterNumber != character && squadSlots[1].characterNumber != character && squadSlots[2].characterNumber != character)
                {
                    squadSlots[selectedSquadSlot].characterNumber = squadSlots[selectedSquadSlot].selectedCharacter;
                }
                else
                {
                    squadSlots[selectedSquadSlot].characterNumber = -1;
                }
            }
        }

        squadSlots[selectedSquadSlot].BG.sprite = panelBG;
        switchButtons[selectedSquadSlot].SetButton(true);
        // From here on, the new slot is the edited one.
        selectedSquadSlot = selectedSlot;
        
        // An empty new slot is filled with the next free hero, so the lines below always index a
        // hero.
        if (squadSlots[selectedSquadSlot].characterNumber == -1)
        {
            SelectCharacter(1);
        }

        switchButtons[selectedSquadSlot].SetButton(false);
        // The new slot's hero stands at slot 2's position plus its offset, whichever slot is being
        // edited.
        characters[squadSlots[selectedSquadSlot].characterNumber].prefab.transform.position = squadSlots[2].prefab.transform.position + new Vector3(0, characters[squadSlots[selectedSquadSlot].characterNumber].offset);
        squadSlots[selectedSquadSlot].BG.sprite = panelSelectedBG;
        LoadCharacterPanel();
    }
    /// <summary>
    /// Fills the big panel from the edited slot's hero: name, class bar, the three stats and their
    /// details from its Stats component, difficulty and text. An owned hero also fills the slot's
    /// side display and both level bars, and hides the unlock button; an unowned hero hides the
    /// level panel and shows the unlock button with its price. The slot must hold a hero, since -1
    /// would index outside characters.
    /// </summary>
    void LoadCharacterPanel(bool selectionIcon = true)
    {
        for (int i = 0; i < squadSlots.Length; i++)
        {
            if(squadSlots[i].characterNumber != -1)
                characters[squadSlots[i].characterNumber].icon.rectTransform.localScale = iconScaleSmall; 
        }
        int currentCharacter = squadSlots[selectedSquadSlot].characterNumber;
        if (selectionIcon)
        {
            characters[currentCharacter].icon.rectTransform.localScale = iconScaleSelected;
        }
        squadSlots[selectedSquadSlot].characterNumber = currentCharacter;

        heroName.text = characters[currentCharacter].name;
        className.text = characters[currentCharacter].className;
        //Update bar and color
        Vector2 vector;
        vector = new Vector2(characters[currentCharacter].classBarWidth, 16);
        classBar.rectTransform.sizeDelta = vector;
        Stats charStats = characters[currentCharacter].prefab.GetComponent<Stats>();
        
        healthStat.text = charStats.GetHP();
        healthStatDetail.text = charStats.GetHPDetail();
        
        damageStat.text = charStats.GetDamage();
        damageStatDetail.text = charStats.GetDamageDetail();
        
        speedStat.text = charStats.GetSpeed();
        speedStatDetail.text = charStats.GetSpeedDetail();

        classBar.color = charStats.color;
       
        
        
        difficulty.text = characters[currentCharacter].difficulty;
        description.text = characters[currentCharacter].details + "\n" + characters[currentCharacter].description;
        int coins = GetCoinsNumber();
        if (characters[currentCharacter].owned)
        {
            levelPanel.SetActive(true);
            squadSlots[selectedSquadSlot].icon.sprite = characters[currentCharacter].icon.sprite;
            squadSlots[selectedSquadSlot].heroName.text = characters[currentCharacter].name;
            squadSlots[selectedSquadSlot].heroClass.text = characters[currentCharacter].className;
            squadSlots[selectedSquadSlot].classBar.rectTransform.sizeDelta = vector;
            squadSlots[selectedSquadSlot].classBar.color = charStats.color;

            // All three level helpers read the same table; with {100, 200, 300} and 150 XP this
            // shows "LEVEL 2" and "XP 50/200".
            string levelText = "LEVEL " + GetLevel(currentCharacter);
            string xpText = "XP " + GetCharacterLevelXP(currentCharacter).ToString() + "/" + GetLevelXP(currentCharacter);
            // Bar fill is XP within the level divided by that level's requirement, so 50 of 200
            // gives 0.25. Past the last table entry the requirement is 0 and the bar is full.
            int levelXP = GetLevelXP(currentCharacter);
            float size = levelXP > 0 ? (float)GetCharacterLevelXP(currentCharacter) / levelXP : 1;
            Vector3 levelSize = new Vector3(size, 1, 1);

            squadSlots[selectedSquadSlot].heroLevel.text = levelText;
            squadSlots[selectedSquadSlot].heroXP.text = xpText;
            squadSlots[selectedSquadSlot].levelBar.rectTransform.localScale = levelSize;
            squadSlots[selectedSquadSlot].levelBar.color = charStats.color;

            levelBar.rectTransform.localScale = levelSize;
            levelBar.color = charStats.color;
            XP.text = xpText;
            level.text = levelText;
            unlockButton.SetActive(false);

            //Change upgrade icons colors and tag icons
            int currentUpgradePrice;
            currentUpgradePrice = GetWeaponUpgradePrice(currentCharacter);
            bool canAffordWeapon = coins >= currentUpgradePrice;
            
            currentUpgradePrice = GetHealthUpgradePrice(currentCharacter);
            bool canAffordHealth = coins >= currentUpgradePrice;
            
            currentUpgradePrice = GetSpeedUpgradePrice(currentCharacter);
            bool canAffordSpeed = coins >= currentUpgradePrice;
            // The upgrade buttons light up only for costs the balance covers.
            statsPanel.UpdateUpgradePanel(canAffordWeapon, canAffordHealth, canAffordSpeed);

            // This achievement fires whenever a hero with weapon and health both at level 5 is
            // loaded.
            if (characters[currentCharacter].weaponUpgrade == 5 && characters[currentCharacter].healthUpgrade == 5)
            {
                FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_FIRST_UPGRADE");
            }
        }
        else
        {
            levelPanel.SetActive(false);
            unlockButton.SetActive(true);
            unlockButton.transform.GetChild(0).GetComponent<Text>().text = characters[currentCharacter].price.ToString();
            statsPanel.UpdateUpgradePanel(false, false, false);
        }
    }

    #region Level XP
    /// <summary>
    /// Returns the first table entry above the hero's total XP, or 0 past the last entry; with
    /// {100, 200, 300} and 150 XP it returns 200.
    /// </summary>
    int GetLevelXP(int character, bool previous = false)
    {
        for (int i = 0; i < levelXPTable.Length; i++)
        {
            if (characters[character].XP < levelXPTable[i])
            {
                return levelXPTable[i];
            }
        }
        return 0;
    }
    /// <summary>
    /// Subtracts entries in order until the remainder falls below the next entry: 150 XP against
    /// {100, 200, 300} leaves 50, and 350 XP leaves 250 after the first entry and 50 after the
    /// second, returning 50.
    /// </summary>
    int GetCharacterLevelXP(int character)
    {
        int calculationXP = characters[character].XP; //The XP of the character
        for (int i = 0; i < levelXPTable.Length; i++)
        {
            if (calculationXP < levelXPTable[i])
            {
                return calculationXP;
            }
            calculationXP = calculationXP - levelXPTable[i];
        }
        return calculationXP;
    }
    /// <summary>
    /// The level is one plus the index of the first entry above the total XP, capped at the table
    /// length: 150 XP against {100, 200, 300} is level 2, and 300 or more is level 3.
    /// </summary>
    int GetLevel(int character)
    {
        for (int i = 0; i < levelXPTable.Length; i++)
        {
            if (characters[character].XP < levelXPTable[i])
            {
                return i + 1;
            }
        }
        return levelXPTable.Length;
    }
    #endregion
    /// <summary>
    /// Sets the upgrade buttons and the hero unlock button for one slot from the current balance.
    /// An empty slot returns early and changes neither; a stat at level 10 is never offered, and an
    /// unowned hero gets all three upgrades disabled.
    /// </summary>
    void CheckUpgradeMoney(int squadSlot)
    {
        int coins = GetCoinsNumber();
        int characterNumber = squadSlots[squadSlot].characterNumber;

        bool canAfford = false;
        if (characterNumber == -1)
        {
            canAfford = coins >= slotUnlockPrice;

            return;
        }

        int currentUpgradePrice;
        currentUpgradePrice = GetWeaponUpgradePrice(characterNumber);
        bool canAffordWeapon = coins >= currentUpgradePrice;

        // A maxed stat's price is 0, which any balance covers, so it has to be switched off here.
        if (characters[characterNumber].weaponUpgrade == 10)
        {
            canAffordWeapon = false;
        }

        currentUpgradePrice = GetHealthUpgradePrice(characterNumber);
        bool canAffordHealth = coins >= currentUpgradePrice;

        if (characters[characterNumber].healthUpgrade == 10)
        {
            canAffordHealth = false;
        }

        currentUpgradePrice = GetSpeedUpgradePrice(characterNumber);
        bool canAffordSpeed = coins >= currentUpgradePrice;

        if (characters[characterNumber].speedUpgrade == 10)
        {
            canAffordSpeed = false;
        }
        if (characters[characterNumber].owned)
        {
            statsPanel.UpdateUpgradePanel(canAffordWeapon, canAffordHealth, canAffordSpeed);
        }
        else
        {
            statsPanel.UpdateUpgradePanel(false, false, false);
        }

        // The buy button (child 1) is disabled when coins are below the hero's price, whether or
        // not the hero is owned.
        canAfford = coins >= characters[characterNumber].price;
        if (canAfford)
        {
            unlockButton.transform.GetChild(1).GetComponent<ToggleButton>().SetDisabled(false);
        }
        else
        {
            unlockButton.transform.GetChild(1).GetComponent<ToggleButton>().SetDisabled(true);
        }
    }
    /// <summary>
    /// Reads the balance from the label, returning 0 if the text is not a whole number.
    /// </summary>
    int GetCoinsNumber()
    {
        int coins;
        if (int.TryParse(coinsText.text, out coins))
        {
            return coins;
        }
        return 0;
    }
    /// <summary>
    /// upgradePricesTab is indexed by the current level, so levels 0 to 9 need ten entries and
    /// level 10 costs 0; a weapon at level 3 costs upgradePricesTab[3] to reach level 4.
    /// </summary>
    int GetWeaponUpgradePrice(int characterNumber)
    {
        int upgradeLevel = characters[characterNumber].weaponUpgrade;
        if (upgradeLevel < 10)
        {
            return upgradePricesTab[upgradeLevel];
        }
        return 0;
    }
    /// <summary>
    /// Same table and rule as the weapon price, applied to the health level.
    /// </summary>
    int GetHealthUpgradePrice(int characterNumber)
    {
        int upgradeLevel = characters[characterNumber].healthUpgrade;
        if (upgradeLevel < 10)
        {
            return upgradePricesTab[upgradeLevel];
        }
        return 0;
    }
    /// <summary>
    /// Same table and rule as the weapon price, applied to the speed level.
    /// </summary>
    int GetSpeedUpgradePrice(int characterNumber)
    {
        int upgradeLevel = characters[characterNumber].speedUpgrade;
        if (upgradeLevel < 10)
        {
            return upgradePricesTab[upgradeLevel];
        }
        return 0;
    }
    /// <summary>
    /// Runs the affordability check for slots 0, 1 and 2 in that order, after each change to the
    /// balance.
    /// </summary>
    void CheckUpgradeMoneyAll()
    {
        for (int i = 0; i < squadSlots.Length; i++)
        {
            CheckUpgradeMoney(i);
        }
    }

    public void PlayClick()
    {
        if (soundOn)
            audioSource.PlayOneShot(clickButton);
    }

    /// <summary>
    /// Saves the squad and every hero's record, plays the click, and sets "Play" so Update fades
    /// out and loads the level selection scene.
    /// </summary>
    void Play()
    {
        string squad = string.Empty;
        // Slots are written from slot 2 down, the same order LoadSquad reads. Each slot saves the
        // owned hero it keeps, even while it previews an unowned one.
        for (int i = 0; i < squadSlots.Length; i++)
        {
            // selectedSquadSlot itself steps through 2, 1 and 0 and is left at 0 afterwards.
            selectedSquadSlot = 2-i;
            if (squadSlots[selectedSquadSlot].selectedCharacter != -1)
            {
                if (characters[squadSlots[selectedSquadSlot].selectedCharacter].owned)
                {
                    // Hero 3 in slot 2, slot 1 empty and hero 0 in slot 0 save as "1310".
                    squad += (squadSlots[selectedSquadSlot].selectedCharacter + 10).ToString();
                }
            }
        }
        // An empty result falls back to "10", hero 0 alone.
        if (squad.Length == 0)
        {
            squad = "10";
        }
        PlayerPrefs.SetString("Squad", squad);

        //update stats
        for (int i = 0; i < characters.Length; i++)
        {
            // Every hero is written, not only changed ones, in the layout LoadSquad reads.
            PlayerPrefs.SetString("Char" + (i + 10).ToString(), (characters[i].weaponUpgrade + 10).ToString()
                + (characters[i].healthUpgrade + 10).ToString()
                + (characters[i].speedUpgrade + 10).ToString()
                + (characters[i].XP + 1000).ToString());
        }

        if (soundOn)
            audioSource.PlayOneShot(clickButton);
        gameState = "Play";
    }

    /// <summary>
    /// privacyPolicy.Toggle() reports whether the policy is now open. Opening sets an opaque black
    /// fader and the "Privacy Policy" state, which blocks clicks; closing clears the fader and
    /// returns to "Menu".
    /// </summary>
    public void TogglePrivacyPolicy()
    {
        Color fade = Color.black;
        if (privacyPolicy.Toggle())
        {
            gameState = "Privacy Policy";
            fade.a = 1;
            fader.color = fade;
        }
        else
        {
            gameState = "Menu";
            fade.a = 0;
            fader.color = fade;
        }
    }
    /// <summary>
    /// Adds 300 plus 100 per unlockedLevel to the balance and saves it, the same amount Start shows
    /// in rewardCoins.
    /// </summary>
    public void GetReward()
    {        
        coinsText.text = (GetCoinsNumber() + 300 + (unlockedLevel * 100)).ToString();
        PlayerPrefs.SetString("Coins", coinsText.text);
    }
}
