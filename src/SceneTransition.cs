/*
 * Splash or title screen controller: it either loads nextScene at once, or fades the fader from
 * opaque to clear, waits inputCD seconds, shows the tap prompt and on a click fades to black and
 * loads nextScene. Escape quits the application on any frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneTransition : MonoBehaviour {

    public string nextScene;
    public Achievements achievements;
    public float transitionSpeed;
    public bool autoTransition;
    public GameObject tapToPlay;
    private float inputCD = 1f;

    private Color faderColor;
    public Image fader;
    private float faderAlpha;
    private bool fadingIn;
    private bool fadingOut;

	// Use this for initialization
	void Start () {
        // With autoTransition the scene loads right away and no fade-in is started; achievements,
        // if set, are initialised and toggled first.
        if (autoTransition)
        {
            if(achievements != null)
            {
                achievements.Initialize();
                achievements.Toggle();
            }
            SceneManager.LoadScene(nextScene);
        }
        else if(fader != null)
        {
            fadingIn = true;
            faderColor = fader.color;
            faderAlpha = 1f;
            faderColor.a = faderAlpha;
            fader.color = faderColor;
        }
        if(tapToPlay != null)
            tapToPlay.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();

        // Fading in takes priority, so a click during the fade-in only starts the fade-out once
        // the screen is clear.
        if (fadingIn)
        {
            FadeIn();
        }
        else if (fadingOut)
        {
            FadeOut();
        }
        if(inputCD > 0f)
        {
            inputCD -= Time.deltaTime;
            if(inputCD <= 0f)
            {
                if(tapToPlay != null)
               tapToPlay.SetActive(true);
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            fadingOut = true;
            // Only the colour is reset here; FadeOut takes the alpha from faderAlpha, which is at
            // or below 0 after the fade-in, so the fade to black starts from clear.
            faderColor = Color.black;
            faderColor.a = 0f;
        }
    }

    void FadeIn()
    {
        faderAlpha -= transitionSpeed * Time.deltaTime;
        faderColor.a = faderAlpha;
        fader.color = faderColor;
        if (faderAlpha <= 0f)
        {
            fadingIn = false;
        }
    }

    void FadeOut()
    {
        faderAlpha += transitionSpeed * Time.deltaTime;
        faderColor.a = faderAlpha;
        if (fader != null)
            fader.color = faderColor;
        // Without a fader the fade runs unseen. Load is called every frame until the new scene
        // replaces this one.
        if (faderAlpha >= 1f)
        {
            SceneManager.LoadScene(nextScene);
        }
    }
}
