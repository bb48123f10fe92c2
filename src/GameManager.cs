/*
 * Runs one level of a side-scrolling squad battle: it builds up to three heroes from the saved
 * squad string and fades the screen in. Each frame it drives a string-valued game state that keeps
 * the background scrolling until enemies close in, and finishes the level with a victory panel, a
 * game-over panel with a single continue, or a fade to another scene. Enemies, heroes, the devil
 * and the politician report back through public callbacks such as EnemyDestroyed, CharacterDied,
 * DevilIncoming, DevilGone and LevelDone. Those callbacks change shared fields (gameState,
 * canContinue, XP, collectedCoins and the two star flags) that Update, CheckScrolling and the
 * panels read. Progress lives in PlayerPrefs: the coin total, per-hero upgrade and XP strings
 * keyed by hero id, level unlocks, best stars and a play counter. Start runs Initialize before
 * LoadSquad because LoadSquad needs the spawner that Initialize looks up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public string gameState = "Loading"; //Loading, Playing, Continue, Dead, Menu, Transition, Restart
    /// <summary>
    /// Index of the level being played; LevelDone unlocks level + 1 and ShowVictoryPanel keys the
    /// best star count by it.
    /// </summary>
    public int level;
    /// <summary>
    /// Ascending XP thresholds read by GetLevel; entry i is the XP needed to pass hero level i + 1.
    /// </summary>
    public int[] levelXPTable;
    public GameObject[] characters;
    public GameObject deathLightsPivot;
    /// <summary>
    /// One light per squad slot: index 0 goes to character1, 1 to character2 and 2 to character3.
    /// The Continue state reparents all three to deathLightsPivot.
    /// </summary>
    public DeathLight[] deathLights;
    public GameObject[] enemies;
    /// <summary>
    /// Heal particle systems for the spawned heroes, filled by LoadSquad and emptied when a
    /// continue rebuilds the squad.
    /// </summary>
    private List<ParticleSystem> healthFX;
    public Angel angel;
    public bool spawningFlyingCoins;
    private Devil devil;
    private Politician politician;
    public Spawner spawner;
    public int powerLevel;
    /// <summary>
    /// Recomputed each Playing frame by CheckScrolling: true when any ground enemy inside x &lt; 1
    /// is past its own attackPosition.
    /// </summary>
    public bool meleeRange;
    /// <summary>
    /// Kills left before spawningFlyingCoins is raised; counts down only once the play counter is 3
    /// or more.
    /// </summary>
    private int diamondCD;
    public Canvas canvas;
    public GameObject textPrefab;
    public Text coinsText;
    /// <summary>
    /// XP from kills since the last SaveHeroesData. Every squad member gets the full amount, and
    /// saving resets it to zero.
    /// </summary>
    private int XP;
    /// <summary>
    /// Coins picked up in this run, used to split the panel into starting and collected amounts.
    /// </summary>
    private int collectedCoins;
    public Character player;
    /// <summary>
    /// Squad slots in spawn order: character1 is the rearmost hero and its death ends the run. The
    /// others stay null when the squad is smaller.
    /// </summary>
    private Character character1, character2, character3;
    public Image fader;
    private Color fullAlpha = new Color(1, 1, 1, 1);
    private Color zeroAlpha = new Color(1, 1, 1, 0);
    /// <summary>
    /// Fader opacity, 1 is fully covered. It falls at 2 per second in Loading and rises at 2 per
    /// second in Menu and Restart, so each fade takes about half a second.
    /// </summary>
    private float faderAlpha;
    public BGManager BGManager;
    public bool musicOn, soundOn;
    private AudioSource audioSourceEnemy;
    public AudioClip buttonClick,loseSound,winSound,starSound;
    private MusicPlayer musicPlayer;
    public GameObject gameOverPanel;
    public Image coinsPanel;
    public Text startingCoins,collectedCoinsText;
    public GameObject dead,stars;
    public Image[] middleStars;
    public Image[] infoStars;
    public Sprite failedStar;
    private int starsCount;
    /// <summary>
    /// Seconds the scrolling may stay stopped by ordinary enemies before the no-stop star is lost;
    /// CheckScrolling refills it to 0.3 when scrolling resumes.
    /// </summary>
    private float stopCD = 0.3f;
    /// <summary>
    /// Star flags for ShowVictoryPanel: didntDie is cleared by any hero death, didntStop by
    /// CheckScrolling when the stop timer runs out.
    /// </summary>
    private bool didntDie = true,didntStop = true;
    public Animator coinsAnimator;
    /// <summary>
    /// Finished-play counter from PlayerPrefs. It selects the devil-first opening (0), diamond
    /// spawning (3 or more), the faster diamond rate (over 5) and the devil's final fight (5 or
    /// more).
    /// </summary>
    private int plays;
    private Ads ads;
    /// <summary>
    /// Whether dying shows the game-over panel with its continue option. It is cleared by using a
    /// continue or by the devil arriving, and restored by DevilGone while plays is under 5.
    /// </summary>
    private bool canContinue = true;

    void Start()
    {
        Initialize();
        // Set after Initialize, which leaves scrolling off, so the background moves during the
        // fade-in.
        BGManager.scrolling = true;
        LoadSquad();
    }

    void Initialize()
    {
        //Fix for music lag on build
        Vector3 pos = new Vector3(0f, 10f);
        for (int i = 0; i < enemies.Length; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                GameObject tempEnemy = Instantiate(enemies[i], pos, Quaternion.identity);
                Destroy(tempEnemy);
            }
        }

        spawner = FindObjectOfType<Spawner>();
        GameObject movingText = Instantiate(textPrefab, pos, Quaternion.identity);
        movingText.GetComponent<MovingText>().canvas = canvas;
        // The coin label text is the running total: TakeCoins adds to it and the save points write
        // it back as the "Coins" preference, so it must stay a plain integer.
        coinsText.text = PlayerPrefs.GetString("Coins", "0");
        BGManager = FindObjectOfType<BGManager>();
        BGManager.ScrollToLevel(level);

        audioSourceEnemy = gameObject.AddComponent<AudioSource>();
        musicPlayer = FindObjectOfType<MusicPlayer>();
        // Audio settings are stored as "on" or another string; any value other than "on" disables
        // that channel.
        musicOn = PlayerPrefs.GetString("Music", "on") == "on";
        soundOn = PlayerPrefs.GetString("Sound", "on") == "on";

        Camera mainCamera = Camera.main;
        // Screens narrower than 1.7 width to height (16:10 at 1.6, 4:3 at 1.33) get orthographic
        // size 5.98; wider screens keep the scene's camera size.
        if (mainCamera.aspect < 1.7f)
        {
            mainCamera.orthographicSize = 5.98f;
        }
        
        gameOverPanel.SetActive(false);
        BGManager.scrolling = false;

        // The screen starts fully covered, and the Loading state in Update fades it out before
        // StartGame.
        Color faderColor = fader.color;
        faderAlpha = 1f;
        faderColor.a = faderAlpha;
        fader.color = faderColor;

        plays = PlayerPrefs.GetInt("Plays", 0);
        
        if(plays >= 3)
        {
            // Arms the diamond countdown only for players with at least three finished plays;
            // EnemyDestroyed does not touch the countdown below that.
            ResetDiamondSpawn();
        }

        if (Application.isMobilePlatform)
        {
            // The Ads helper exists only on mobile platforms, which is why WatchAd checks the
            // platform again before using it.
            ads = new Ads();
        }
    }

    public AudioSource GetEnemyAudioSource()
    {
        return audioSourceEnemy;
    }

    /// <summary>
    /// Returns the 1-based hero level: the position of the first threshold the XP is still below.
    /// With the table {100, 250, 500}, XP 0 gives 1, XP 100 gives 2 because 100 is not below 100,
    /// and XP 600 is beyond every threshold, so it gives the table length, 3.
    /// </summary>
    int GetLevel(int XP)
    {
        for (int i = 0; i < levelXPTable.Length; i++)
        {
            if (XP < levelXPTable[i])
            {
                return i + 1;
            }
        }

        return levelXPTable.Length;
    }

    /// <summary>
    /// Spawns the squad from the "Squad" preference, a string of two-digit hero ids, using the last
    /// id first. For "101112" hero 12 spawns at x -8.2 as character1, 11 at -6.25 as character2 and
    /// 10 at -4.4 as character3. Each hero's upgrades and XP come from its own "Char" + id string.
    /// On return player is the last hero spawned.
    /// </summary>
    void LoadSquad()
    {
        string charString;
        int charId = 0;
        
        // Kept across calls; the Continue state clears it before calling this again, so the list
        // holds only the current squad's effects.
        if (healthFX == null)
        {
            healthFX = new List<ParticleSystem>();
        }

        int weaponUpgrade, healthUpgrade, speedUpgrade, heroXP;
        
        GameObject tempChar = null;

        string squad = PlayerPrefs.GetString("Squad", "10");

        // index is where the next id to spawn starts, and -2 means none is left: three ids start
        // at 2, two ids at 0, one id at -2.
        int index = 4;

        if (squad.Length > 4)
        {
            charId = int.Parse(squad.Substring(4, 2));
            index = 2;
        }
        else
        {
            if (squad.Length > 2)
            {
                charId = int.Parse(squad.Substring(2, 2));
                index = 0;
            }
            else
            {
                charId = int.Parse(squad.Substring(0, 2));
                index = -2;
            }
        }

        // Ids 10 to 21 select characters[id - 10], each at its own x offset; any other id leaves
        // tempChar null and no first hero is made.
        if (charId == 10)
        {
            tempChar = Instantiate(characters[0], new Vector3(-8f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 11)
        {
            tempChar = Instantiate(characters[1], new Vector3(-8f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 12)
        {
            tempChar = Instantiate(characters[2], new Vector3(-8.2f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 13)
        {
            tempChar = Instantiate(characters[3], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 14)
        {
            tempChar = Instantiate(characters[4], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 15)
        {
            tempChar = Instantiate(characters[5], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 16)
        {
            tempChar = Instantiate(characters[6], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 17)
        {
            tempChar = Instantiate(characters[7], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 18)
        {
            tempChar = Instantiate(characters[8], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 19)
        {
            tempChar = Instantiate(characters[9], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 20)
        {
            tempChar = Instantiate(characters[10], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }
        else if (charId == 21)
        {
            tempChar = Instantiate(characters[11], new Vector3(-8.24f, -3.85f, -0.1f), Quaternion.identity);
        }

        if (tempChar)
        {
            // The per-hero string is fixed width: three two-digit upgrade counts stored plus 10,
            // then four XP digits stored plus 1000. "1213111150" loads weapon 2, health 3, speed 1
            // and 150 XP, and the default "1010101000" loads zeros.
            charString = PlayerPrefs.GetString("Char" + charId, "1010101000");
            weaponUpgrade = int.Parse(charString.Substring(0, 2)) - 10;
            healthUpgrade = int.Parse(charString.Substring(2, 2)) - 10;
            speedUpgrade = int.Parse(charString.Substring(4, 2)) - 10;
            heroXP = int.Parse(charString.Substring(6, 4)) - 1000;
            player = tempChar.GetComponent<Character>();
            player.LoadUpgrades(weaponUpgrade, healthUpgrade, speedUpgrade, GetLevel(heroXP));
            // The hero's death light is detached from its parent and placed at y 7 above the
            // hero's x.
            player.deathLight = deathLights[0];
            deathLights[0].transform.SetParent(null);
            deathLights[0].transform.position = new Vector3(player.transform.position.x, 7f, -1f);
            character1 = player;
            // HP bars stay invisible during the fade-in; StartGame makes them opaque.
            player.SetHPBarColor(zeroAlpha);
            // The heal effect is expected as a ParticleSystem on the hero's fourth child (index
            // 3).
            healthFX.Add(player.transform.GetChild(3).GetComponent<ParticleSystem>());
        }

        //Second char
        if (index >= 0)
        {
            // Each extra hero moves the spawner's attack position by 1.8; CharacterDied subtracts
            // 1.8 per death to match.
            spawner.UpdateAttackPosition(1.8f);

            charId = int.Parse(squad.Substring(index, 2));
            // Steps back one id, so the third hero, if any, comes from the next id toward the
            // start of the string.
            index -= 2;
            
            if (charId == 10)
            {
                tempChar = Instantiate(characters[0], new Vector3(-6.2f, -3.55f), Quaternion.identity);
            }
            else if (charId == 11)
            {
                tempChar = Instantiate(characters[1], new Vector3(-6.25f, -3.55f), Quaternion.identity);
            }
            else if (charId == 12)
            {
                tempChar = Instantiate(characters[2], new Vector3(-6.4f, -3.55f), Quaternion.identity);
            }
            else if (charId == 13)
            {
                tempChar = Instantiate(characters[3], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 14)
            {
                tempChar = Instantiate(characters[4], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 15)
            {
                tempChar = Instantiate(characters[5], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 16)
            {
                tempChar = Instantiate(characters[6], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 17)
            {
                tempChar = Instantiate(characters[7], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 18)
            {
                tempChar = Instantiate(characters[8], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 19)
            {
                tempChar = Instantiate(characters[9], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 20)
            {
                tempChar = Instantiate(characters[10], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }
            else if (charId == 21)
            {
                tempChar = Instantiate(characters[11], new Vector3(-6.45f, -3.55f), Quaternion.identity);
            }

            if (tempChar)
            {
                charString = PlayerPrefs.GetString("Char" + charId, "1010101000");
                weaponUpgrade = int.Parse(charString.Substring(0, 2)) - 10;
                healthUpgrade = int.Parse(charString.Substring(2, 2)) - 10;
                speedUpgrade = int.Parse(charString.Substring(4, 2)) - 10;
                heroXP = int.Parse(charString.Substring(6, 4)) - 1000;
                player = tempChar.GetComponent<Character>();
                player.LoadUpgrades(weaponUpgrade, healthUpgrade, speedUpgrade, GetLevel(heroXP));
                player.deathLight = deathLights[1];
                deathLights[1].transform.SetParent(null);
                deathLights[1].transform.position = new Vector3(player.transform.position.x, 7.1f, -1f);
                character2 = player;
                player.SetHPBarColor(zeroAlpha);
                healthFX.Add(player.transform.GetChild(3).GetComponent<ParticleSystem>());
            }
        }

        //Third char
        if (index >= 0)
        {
            spawner.UpdateAttackPosition(1.8f);

            charId = int.Parse(squad.Substring(index, 2));
            
            if (charId == 10)
            {
                tempChar = Instantiate(characters[0], new Vector3(-4.4f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 11)
            {
                tempChar = Instantiate(characters[1], new Vector3(-4.35f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 12)
            {
                tempChar = Instantiate(characters[2], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 13)
            {
                tempChar = Instantiate(characters[3], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 14)
            {
                tempChar = Instantiate(characters[4], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 15)
            {
                tempChar = Instantiate(characters[5], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 16)
            {
                tempChar = Instantiate(characters[6], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 17)
            {
                tempChar = Instantiate(characters[7], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 18)
            {
                tempChar = Instantiate(characters[8], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 19)
            {
                tempChar = Instantiate(characters[9], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 20)
            {
                tempChar = Instantiate(characters[10], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }
            else if (charId == 21)
            {
                tempChar = Instantiate(characters[11], new Vector3(-4.6f, -3.85f, -0.1f), Quaternion.identity);
            }

            if (tempChar)
            {
                charString = PlayerPrefs.GetString("Char" + charId, "1010101000");
                weaponUpgrade = int.Parse(charString.Substring(0, 2)) - 10;
                healthUpgrade = int.Parse(charString.Substring(2, 2)) - 10;
                speedUpgrade = int.Parse(charString.Substring(4, 2)) - 10;
                heroXP = int.Parse(charString.Substring(6, 4)) - 1000;
                player = tempChar.GetComponent<Character>();
                player.LoadUpgrades(weaponUpgrade, healthUpgrade, speedUpgrade, GetLevel(heroXP));
                player.deathLight = deathLights[2];
                deathLights[2].transform.SetParent(null);
                deathLights[2].transform.position = new Vector3(player.transform.position.x, 7f, -1f);
                character3 = player;
                player.SetHPBarColor(zeroAlpha);
                healthFX.Add(player.transform.GetChild(3).GetComponent<ParticleSystem>());
            }
        }
    }

    //Update is called once per frame, main GameState switch
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            LevelDone();
        }

        // Fades the screen in and starts play once it is fully clear.
        if (gameState == "Loading")
        {
            Color faderColor = fader.color;
            // A faderAlpha of exactly 0 is treated as uninitialized and reset to fully covered
            // before fading.
            if (faderAlpha == 0f)
            {
                faderAlpha = 1f;
            }
            else
            {
                faderAlpha -= 2 * Time.deltaTime;
            }
            faderColor.a = faderAlpha;
            fader.color = faderColor;

            if (faderAlpha <= 0f)
            {
                StartGame();
            }
        }
        else if(gameState == "Playing")
        {
            CheckScrolling();

            if (Input.GetKeyDown(KeyCode.Space))
            {
                BGManager.speedMultiplier = 2;
            }
            else if (Input.GetKeyUp(KeyCode.Space))
            {
                BGManager.speedMultiplier = 1;
            }

            if (Input.GetMouseButtonDown(0))
            {
                Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(p, Vector2.zero);
                if (hit.collider != null)
                {
                    ToggleButton current = hit.collider.GetComponent<ToggleButton>();
                    if (current)
                    {
                        if (current.name == "Pause")
                        {
                            // Pausing sets timeScale to 0, but Update and input still run, so a
                            // second click on the same button resumes play.
                            if (Time.timeScale == 1)
                            {
                                current.SetButton(false);
                                musicPlayer.Pause();
                                Time.timeScale = 0;
                            }
                            else
                            {
                                Time.timeScale = 1;
                                current.SetButton(true);
                                musicPlayer.Unpause();
                            }
                        }
                    }
                }
            }
        }
        else if (gameState == "Continue")
        {
            // Handled for a single frame, because StartGame below switches to Playing. Clearing
            // canContinue first means the next death goes to the menu instead of offering another
            // continue.
            canContinue = false;
            foreach (Enemy enemy in FindObjectsOfType<Enemy>())
            {
                Mosquito mosquito = enemy.GetComponent<Mosquito>();
                if (mosquito != null)
                {
                    mosquito.canBreed = false;
                }
                enemy.TakeDamage(1000f, false);
            }

            foreach (Skull skull in FindObjectsOfType<Skull>())
            {
                Destroy(skull.gameObject);
            }

            gameOverPanel.SetActive(false);
            character1.Destroy();
            if (character2)
            {
                character2.Destroy();
            }
            if (character3)
            {
                character3.Destroy();
            }
            healthFX.Clear();
            spawner.ResetLevel();

            // Death lights go back under the pivot and are reinitialized so LoadSquad can detach
            // and place them again for the new heroes.
            for (int i = 0; i < 3; i++)
            {
                deathLights[i].transform.SetParent(deathLightsPivot.transform);
                deathLights[i].Initialize();
            }

            LoadSquad();
            StartGame();

            if (musicOn)
            {
                musicPlayer.ToggleWavesMusic();
            }
        }
        else if (gameState == "Menu")
        {
            Color faderColor = fader.color;
            faderAlpha += 2 * Time.deltaTime;
            faderColor.a = faderAlpha;
            fader.color = faderColor;

            // Switching to Transition stops this block from running again while the scene loads.
            // The finished play is counted once here.
            if (faderAlpha >= 1f)
            {
                gameState = "Transition";
                PlayerPrefs.SetInt("Plays", PlayerPrefs.GetInt("Plays", 0) + 1);
                SceneManager.LoadScene("Garage");
            }
        }
        else if (gameState == "Restart")
        {
            Color faderColor = fader.color;
            faderAlpha += 2 * Time.deltaTime;
            faderColor.a = faderAlpha;
            fader.color = faderColor;

            if (faderAlpha >= 1f)
            {
                gameState = "Transition";
                PlayerPrefs.SetInt("Plays", PlayerPrefs.GetInt("Plays", 0) + 1);
                SceneManager.LoadScene("Level Selection");
            }
        }
    }

    /// <summary>
    /// Starts the fade to the "Garage" scene through the Menu state, unlocks an achievement, and
    /// plays a click when sound is on.
    /// </summary>
    public void GoToMenu()
    {
        gameState = "Menu";
        FindObjectOfType<Achievements>().UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
        if (soundOn)
        {
            audioSourceEnemy.PlayOneShot(buttonClick);
        }
    }

    public void WatchAd()
    {
        if (soundOn)
        {
            audioSourceEnemy.PlayOneShot(buttonClick);
        }

        // On mobile the ad helper takes over; on other platforms the continue is granted at once.
        if (Application.isMobilePlatform)
        {
            ads.ShowAds(this);
        }
        else
        {
            gameState = "Continue";
        }
    }

    /// <summary>
    /// Enters Playing: the game-over panel is hidden, spawning starts, and the heroes' HP bars
    /// become visible.
    /// </summary>
    void StartGame()
    {
        gameState = "Playing";
        gameOverPanel.SetActive(false);
        spawner.ToggleSpawning(true);

        // On the first play ever, wave spawning is switched off at once and the devil is spawned
        // instead. The local counter becomes 1 so a later continue in this scene takes the normal
        // path.
        if (plays == 0)
        {
            spawner.ToggleSpawning(false);
            spawner.SpawnDevil();
            plays = 1;
        }
        else if(musicPlayer)
        {
            musicPlayer.ToggleWavesMusic();
        }

        if (character1)
        {
            character1.SetHPBarColor(fullAlpha);
        }

        if (character2)
        {
            character2.SetHPBarColor(fullAlpha);
        }

        if (character3)
        {
            character3.SetHPBarColor(fullAlpha);
        }
    }

    void CheckScrolling()
    {
        // The progress bar follows background progress only on non-boss levels.
        if (!spawner.bossLevel)
        {
            spawner.SetProgressBar(BGManager.progressPercentage);
        }

        //Level is done if the BGManager says so and no stragglers remain on stage
        if (BGManager.end)
        {
            spawner.ToggleSpawning(false);
            // With the level ended, the heroes keep fighting in place until the spawner reports no
            // enemies left, then they stop shooting and walk right at 3 units per second.
            if (spawner.enemiesOnScene == 0)
            {
                if (character1)
                {
                    character1.stopShooting = true;
                    character1.ToggleMovement(true);
                    character1.transform.position += Vector3.right * 3 * Time.deltaTime;
                }

                if (character2)
                {
                    character2.stopShooting = true;
                    character2.ToggleMovement(true);
                    character2.transform.position += Vector3.right * 3 * Time.deltaTime;
                }

                if (character3)
                {
                    character3.stopShooting = true;
                    character3.ToggleMovement(true);
                    character3.transform.position += Vector3.right * 3 * Time.deltaTime;
                }

                // ShowVictoryPanel activates the panel, so this guard keeps LevelDone to one call
                // while the heroes walk off.
                if (!gameOverPanel.activeInHierarchy)
                {
                    LevelDone();
                }
            }
            else
            {
                if (character1)
                {
                    character1.ToggleMovement(BGManager.scrolling);
                }

                if (character2)
                {
                    character2.ToggleMovement(BGManager.scrolling);
                }

                if (character3)
                {
                    character3.ToggleMovement(BGManager.scrolling);
                }
            }
        }
        else
        {
            // The loop checks each enemy's own devil and politician components; the checks after
            // it read the devil and politician found, if any, or null.
            Devil foundDevil = null;
            Politician foundPolitician = null;

            //Level is still going, stop when enemies get close enough
            BGManager.scrolling = true;
            // Scrolling is assumed on for this frame and switched off by any enemy below that is
            // close enough.
            meleeRange = false;
            foreach (Enemy enemy in FindObjectsOfType<Enemy>())
            {
                devil = enemy.GetComponent<Devil>();
                politician = enemy.GetComponent<Politician>();
                if (devil)
                {
                    foundDevil = devil;
                    // A devil past x 6.45 stops the scroll and starts its attack with the play
                    // count; continue skips the ground checks for it.
                    if (enemy.transform.position.x < 6.45f)
                    {
                        BGManager.scrolling = false;
                        devil.StartAttack(plays);
                        continue;
                    }
                }

                if (politician)
                {
                    foundPolitician = politician;
                    // A politician past x 6.4 escapes instead of stopping the scroll, because
                    // continue skips the ground-enemy check.
                    if (enemy.transform.position.x < 6.4f)
                    {
                        politician.StartEscaping();
                        continue;
                    }
                }

                // Only ground enemies without a devil stop the scroll, once they pass x 1. An
                // enemy already past its own attackPosition also sets meleeRange.
                if (devil == null && !enemy.isFlying)
                {
                    if (enemy.transform.position.x < 1f)
                    {
                        BGManager.scrolling = false;
                        if (enemy.transform.position.x < enemy.attackPosition)
                        {
                            meleeRange = true;
                        }
                    }
                }
            }
            devil = foundDevil;
            politician = foundPolitician;

            // When something else has stopped the scroll, a politician on stage switches to its
            // jetpack.
            if (politician && !BGManager.scrolling)
            {
                politician.StartJetpack();
            }

            // The no-stop star is lost only after ordinary enemies halt the scroll for 0.3 s in a
            // row. A stop of 0.2 s followed by scrolling refills the timer, while a 0.3 s stop
            // clears didntStop for the rest of the run.
            if (didntStop && politician == null && devil == null && !BGManager.scrolling)
            {
                stopCD -= Time.deltaTime;
                if (stopCD <= 0)
                {
                    didntStop = false;
                }
            }
            else if (BGManager.scrolling && stopCD < 0.3f)
            {
                stopCD = 0.3f;
            }

            if (character1)
            {
                character1.ToggleMovement(BGManager.scrolling);
            }

            if (character2)
            {
                character2.ToggleMovement(BGManager.scrolling);
            }

            if (character3)
            {
                character3.ToggleMovement(BGManager.scrolling);
            }
        }
    }

    /// <summary>
    /// While the devil fights, spawning is off and continues are disabled, so a death during the
    /// fight goes to the menu.
    /// </summary>
    public void DevilIncoming()
    {
        canContinue = false;
        spawner.ToggleSpawning(false);
        if (musicOn)
        {
            if (musicPlayer)
            {
                musicPlayer.ToggleDevilMusic();
            }
        }
    }

    public void PoliticianIncoming()
    {
        spawner.ToggleSpawning(false);
        if (musicOn)
        {
            if (musicPlayer)
            {
                musicPlayer.TogglePoliticianMusic();
            }
        }
    }

    public void PoliticianGone()
    {
        spawner.PoliticianGone();
        if (musicOn)
        {
            if (musicPlayer)
            {
                musicPlayer.ToggleWavesMusic();
            }
        }
    }

    public void DevilGone()
    {
        // Before five plays the devil's defeat resumes normal waves from zero progress and allows
        // continues again.
        if (plays < 5)
        {
            canContinue = true;
            spawner.ToggleSpawning(true);
            spawner.SetProgress(0f);
        }
        else
        {
            // From the fifth play on, beating the devil ends the game: coins and XP are saved, the
            // "ShowWho" flag is set, the angel moves to phase 1, every enemy takes 1000 damage and
            // the heroes stop shooting.
            angel.phase = 1;
            PlayerPrefs.SetString("Coins", coinsText.text);
            PlayerPrefs.SetInt("ShowWho", 1);
            SaveHeroesData();
            foreach (Enemy enemy in FindObjectsOfType<Enemy>())
            {
                Mosquito mosquito = enemy.GetComponent<Mosquito>();
                if (mosquito != null)
                {
                    mosquito.canBreed = false;
                }
                enemy.TakeDamage(1000f, false);
            }

            if (character1)
            {
                character1.stopShooting = true;
            }

            if (character2)
            {
                character2.stopShooting = true;
            }

            if (character3)
            {
                character3.stopShooting = true;
            }

        }
        if (musicOn)
        {
            if (musicPlayer)
            {
                if (plays < 5)
                {
                    musicPlayer.ToggleWavesMusic();
                }
                else
                {
                    musicPlayer.ToggleWinMusic();
                }
            }
        }
    }

    /// <summary>
    /// Finishes the level: coins still on stage are collected, enemies take 1000 damage, the
    /// victory panel opens, and the coin total, level unlock, rate countdown and hero XP are saved.
    /// </summary>
    public void LevelDone()
    {
        foreach (PickUp pickup in FindObjectsOfType<PickUp>())
        {
            // Only pickups whose object name contains "Coin" are credited through TakeCoins.
            if (pickup.name.Contains("Coin"))
            {
                TakeCoins(pickup);
            }
        }
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            Mosquito mosquito = enemy.GetComponent<Mosquito>();
            if (mosquito != null)
            {
                mosquito.canBreed = false;
            }
            enemy.TakeDamage(1000f, false);
        }
        ShowVictoryPanel();

        // The win sound and the music stop happen only on non-boss levels.
        if (soundOn && !spawner.bossLevel)
        {
            musicPlayer.Stop();
            audioSourceEnemy.PlayOneShot(winSound);
        }

        PlayerPrefs.SetString("Coins", coinsText.text);

        // The unlock only moves forward: replaying an earlier level never lowers the stored
        // "Level".
        if (PlayerPrefs.GetInt("Level") < level + 1)
        {
            PlayerPrefs.SetInt("Level", level + 1);
        }

        // Counts down from 5 by one per finished level and stays at 0.
        int showRate = PlayerPrefs.GetInt("ShowRate", 5);
        if (showRate > 0)
        {
            PlayerPrefs.SetInt("ShowRate", showRate - 1);
        }

        SaveHeroesData();
    }

    /// <summary>
    /// Shows the panel in victory form: the death art is hidden, the stars shown, and the coin
    /// panel moved to x -77.
    /// </summary>
    void ShowVictoryPanel()
    {
        gameOverPanel.SetActive(true);
        dead.SetActive(false);
        stars.SetActive(true);
        coinsPanel.rectTransform.localPosition = new Vector3(-77, coinsPanel.rectTransform.localPosition.y);
        // The coin label already includes this run's coins, so the starting amount is total minus
        // collected: 150 total with 30 collected shows "120" and "+30".
        startingCoins.text = (int.Parse(coinsText.text) - collectedCoins).ToString();
        collectedCoinsText.text = "+" + collectedCoins.ToString();

        // Three stars minus one for a hero death and one for a stop that ran out the timer. A run
        // with both loses two and earns 1.
        starsCount = 3;
        if (!didntDie)
        {
            infoStars[1].sprite = failedStar;
            starsCount -= 1;
        }

        if (!didntStop)
        {
            infoStars[2].sprite = failedStar;
            starsCount -= 1;
        }

        // Only a better result replaces the stored star count for this level.
        if (PlayerPrefs.GetInt("StarsLevel" + level, 0) < starsCount)
        {
            PlayerPrefs.SetInt("StarsLevel" + level, starsCount);
        }

        StartCoroutine(ShowStars(starsCount));
    }

    /// <summary>
    /// Hides all three stars, then after 2 s reveals the earned ones 0.7 s apart with their
    /// particle burst. The waits use scaled time, so a timeScale of 0 holds them.
    /// </summary>
    IEnumerator ShowStars(int starsToShow)
    {
        for (int i = 0; i < 3; i++)
        {
            middleStars[i].enabled = false;
        }
        yield return new WaitForSeconds(2f);
        int index = 0;
        while (index < starsToShow)
        {
            yield return new WaitForSeconds(0.7f);
            middleStars[index].enabled = true;
            middleStars[index].transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            if (soundOn)
            {
                musicPlayer.Stop();
                audioSourceEnemy.PlayOneShot(starSound);
            }
            index++;
        }
    }

    /// <summary>
    /// Adds the pickup to both the run count and the coin label total, shows a yellow "+amount" at
    /// the pickup, pulses the coin counter and removes the pickup after 0.01 s.
    /// </summary>
    public void TakeCoins(PickUp coins)
    {
        collectedCoins += coins.amount;
        coinsText.text = (int.Parse(coinsText.text) + coins.amount).ToString();
        SpawnMovingText(coins.transform.position, "+" + coins.amount.ToString(), Color.yellow, 30, 4f);
        coinsAnimator.SetTrigger("Pump");
        DestroyObject(coins.gameObject, 0.01f);
    }

    public void SpawnMovingText(Vector3 spawnPosition, string text, Color textColor, int textSize, float moveSpeed)
    {
        GameObject movingTextClone = Instantiate(textPrefab, spawnPosition, Quaternion.identity);
        MovingText moving = movingTextClone.GetComponent<MovingText>();
        moving.canvas = canvas;
        moving.text = text;
        moving.color = textColor;
        moving.textSize = textSize;
    }

    public void DestroyObject(GameObject objectToDestroy, float delay)
    {
        Destroy(objectToDestroy, delay);
    }

    public bool HeroesAreDamaged()
    {
        if (character3 != null)
        {
            if (character3.IsDamaged())
            {
                return true;
            }
        }
        else if (character2 != null)
        {
            if (character2.IsDamaged())
            {
                return true;
            }
        }
        else
        {
            if (character1.IsDamaged())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Heals character1 and any other hero slot that is still set by 10, then plays every stored
    /// heal effect.
    /// </summary>
    public void HealHeroes()
    {
        int healValue = 10;

        character1.Heal(healValue);
        if (character2 != null)
        {
            character2.Heal(healValue);
        }
        if (character3 != null)
        {
            character3.Heal(healValue);
        }

        for (int i = 0; i < healthFX.Count; i++)
        {
            healthFX[i].Play();
        }
    }

    /// <summary>
    /// Any death costs the no-death star. The first hero's death ends the run; other deaths hand
    /// player to the hero in front and reparent the body and its death light to the background's
    /// ground objects.
    /// </summary>
    public void CharacterDied(Character deadCharacter)
    {
        didntDie = false;
        if (deadCharacter == character1)
        {
            GameOver();

            // The first hero's death adds an extra -10 to the attack position on top of the -1.8
            // applied below.
            spawner.UpdateAttackPosition(-10f);
        }

        if (deadCharacter == character3)
        {
            player = character2;
            deadCharacter.deathLight.transform.SetParent(BGManager.groundObjects.transform);
            deadCharacter.transform.SetParent(BGManager.groundObjects.transform);
        }

        if (deadCharacter == character2)
        {
            player = character1;
            deadCharacter.deathLight.transform.SetParent(BGManager.groundObjects.transform);
            deadCharacter.transform.SetParent(BGManager.groundObjects.transform);
        }

        spawner.UpdateAttackPosition(-1.8f);
    }

    /// <summary>
    /// Stops the run: music and scrolling halt, spawning stops, coins and XP are saved, and the
    /// game-over panel follows after a second.
    /// </summary>
    public void GameOver()
    {
        gameState = "Dead";

        if (soundOn)
        {
            musicPlayer.Stop();
            audioSourceEnemy.PlayOneShot(loseSound);
        }

        BGManager.scrolling = false;

        spawner.ToggleSpawning(false);

        PlayerPrefs.SetString("Coins", coinsText.text);

        SaveHeroesData();

        StartCoroutine(ShowGameOverPanel());
    }

    /// <summary>
    /// Starts the fade that leads to the "Level Selection" scene.
    /// </summary>
    public void Restart()
    {
        gameState = "Restart";
    }

    /// <summary>
    /// Adds the run's XP to every hero in the squad string, rewriting each "Char" + id entry with
    /// its upgrade digits unchanged.
    /// </summary>
    void SaveHeroesData()
    {
        int charId;
        string charString;
        string weaponUpgrade;
        string healthUpgrade;
        string speedUpgrade;
        int xp;

        // Heroes are saved in string order while LoadSquad spawns them in reverse; each entry is
        // keyed by id, so the order does not change the result.
        string squad = PlayerPrefs.GetString("Squad", "10");

        //Save character
        charId = int.Parse(squad.Substring(0, 2));

        // Upgrade counts are copied as written and only the XP field changes. With 25 stored XP
        // and 40 earned the tail becomes "1065"; stored XP stops at 8999 so the field keeps its
        // four digits and the fixed offsets line up.
        charString = PlayerPrefs.GetString("Char" + charId, "1010101000");
        weaponUpgrade = charString.Substring(0, 2);
        healthUpgrade = charString.Substring(2, 2);
        speedUpgrade = charString.Substring(4, 2);
        xp = int.Parse(charString.Substring(6, 4)) - 1000;

        // XP earned since the last save is added to every squad member in full, not split between them.
        PlayerPrefs.SetString("Char" + charId, weaponUpgrade + healthUpgrade + speedUpgrade + (Mathf.Min(xp + XP, 8999) + 1000).ToString());

        if (squad.Length > 2)
        {
            charId = int.Parse(squad.Substring(2, 2));

            charString = PlayerPrefs.GetString("Char" + charId, "1010101000");
            weaponUpgrade = charString.Substring(0, 2);
            healthUpgrade = charString.Substring(2, 2);
            speedUpgrade = charString.Substring(4, 2);
            xp = int.Parse(charString.Substring(6, 4)) - 1000;

            PlayerPrefs.SetString("Char" + charId, weaponUpgrade + healthUpgrade + speedUpgrade + (Mathf.Min(xp + XP, 8999) + 1000).ToString());
        }

        if (squad.Length > 4)
        {
            charId = int.Parse(squad.Substring(4, 2));

            charString = PlayerPrefs.GetString("Char" + charId, "1010101000");
            weaponUpgrade = charString.Substring(0, 2);
            healthUpgrade = charString.Substring(2, 2);
            speedUpgrade = charString.Substring(4, 2);
            xp = int.Parse(charString.Substring(6, 4)) - 1000;

            PlayerPrefs.SetString("Char" + charId, weaponUpgrade + healthUpgrade + speedUpgrade + (Mathf.Min(xp + XP, 8999) + 1000).ToString());
        }

        // The run's XP is now stored, so a later save (the devil's end, then LevelDone) adds only what comes after.
        XP = 0;
    }


    /// <summary>
    /// After one second, shows the game-over panel with the continue option if one is still
    /// allowed, with stars hidden and coins split as on the victory panel. Otherwise it switches to
    /// Menu and fades to the garage.
    /// </summary>
    IEnumerator ShowGameOverPanel()
    {
        yield return new WaitForSeconds(1f);
        if (canContinue)
        {
            gameOverPanel.SetActive(true);
            stars.SetActive(false);
            startingCoins.text = (int.Parse(coinsText.text) - collectedCoins).ToString();
            collectedCoinsText.text = "+" + collectedCoins.ToString();
        }
        else
        {
            gameState = "Menu";
        }
    }

    /// <summary>
    /// Each kill notifies the spawner and adds the enemy's XP to the unsaved total. From three
    /// plays on it also counts down to the next diamond spawn.
    /// </summary>
    public void EnemyDestroyed(Enemy enemy)
    {
        spawner.EnemyDestroyed();
        XP += enemy.xp;
        if (plays >= 3)
        {
            diamondCD--;
            if (diamondCD <= 0)
            {
                 spawningFlyingCoins = true;
            }
        }
    }

    /// <summary>
    /// Restarts the diamond countdown and lowers the spawn flag: 3 kills per diamond after more
    /// than five plays, 6 otherwise. With plays at 4, the sixth kill after a reset raises
    /// spawningFlyingCoins.
    /// </summary>
    public void ResetDiamondSpawn()
    {
        if (plays > 5)
        {
            diamondCD = 3;
        }
        else
        {
            diamondCD = 6;
        }
        spawningFlyingCoins = false;
    }
}
