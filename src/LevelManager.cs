/*
 * Runs the level-select screen: on start it reads saved progress to lock level buttons, light
 * earned stars and colour the arrows between unlocked levels, then each frame fades a full-screen
 * image. A button press sets a string state to "Play" or "Menu", the fade to opaque runs, and the
 * target scene loads once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {

    private int startLevel;

    private string gameState = "Loading";
    public int unlockedLevel;
    public AudioClip playSound;
    public AudioClip clickSound;
    private AudioSource audioSource;

    public Image[] arrows;
    public Button[] firstStageButtons;
    public Button[] secondStageButtons;
    public Sprite firstStageLock;
    public Sprite secondStageLock;


    public Image fader;
    private float faderAlpha;
    private bool soundOn;

    // Use this for initialization
    void Start () {
        // With nothing saved, level 1 is unlocked and sound is on.
        unlockedLevel = PlayerPrefs.GetInt("Level", 1);
        soundOn = PlayerPrefs.GetString("Sound", "on") == "on";

        audioSource = GetComponent<AudioSource>();

        int stars = 0;

        for (int i = 0; i < firstStageButtons.Length; i++)
        {
            // Button i stands for level i + 1; with unlockedLevel 3, buttons 0 to 2 stay
            // interactable and arrows 0 and 1 turn yellow. Star icons are the children of each
            // button's first child, so a saved star count must not exceed that child count.
            if(i + 1 > unlockedLevel)
            {
                firstStageButtons[i].interactable = false;
            }
            else
            {
                stars = PlayerPrefs.GetInt("StarsLevel" + (i + 1), 0);
                for (int s = 0; s < stars; s++)
                {
                    firstStageButtons[i].transform.GetChild(0).transform.GetChild(s).GetComponent<Image>().color = Color.white;
                }
                if(i > 0)
                {
                    arrows[i - 1].color = Color.yellow;
                }
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        if (gameState == "Loading")
        {
            Color faderColor = fader.color;
            // faderAlpha starts at 0, so the first frame snaps the fader to opaque before it fades
            // out at 2 per second, about half a second.
            if (faderAlpha == 0f)
                faderAlpha = 1f;
            else
                faderAlpha -= 2f * Time.deltaTime;
            faderColor.a = faderAlpha;
            fader.color = faderColor;
        }
        else if (gameState == "Play" || gameState == "Menu")
        {
            Color faderColor = fader.color;
            // The loading fade leaves alpha below zero, so it is reset before fading back in;
            // otherwise the fade to black would lag.
            if (faderAlpha < 0f)
                faderAlpha = 0f;
            faderAlpha += 2f * Time.deltaTime;
            faderColor.a = faderAlpha;
            fader.color = faderColor;
            if (faderAlpha >= 1f)
            {
                if (gameState == "Play")
                {
                    // Switching to "Transition" before loading stops this branch from calling
                    // LoadScene again on later frames.
                    gameState = "Transition";
                    SceneManager.LoadScene("Scene " + startLevel);
                }
                else if (gameState == "Menu")
                {
                    gameState = "Transition";
                    SceneManager.LoadScene("Garage");
                }
            }
        }
    }

    public void StartLevel(int level)
    {
        if (soundOn)
            audioSource.PlayOneShot(playSound);
        gameState = "Play";
        startLevel = level;
    }

    public void GoToMenu()
    {
        if (soundOn)
            audioSource.PlayOneShot(clickSound);
        gameState = "Menu";
    }
}
