/*
 * Sprite button that either toggles between an on and off sprite or, when returns is set, shows
 * the off sprite briefly as a press before going back to on. It draws through a SpriteRenderer if
 * present and otherwise through a UI Image. Toggles flagged isAttritube persist their state in
 * PlayerPrefs under settingName as "on" or "off", and clicking some named settings also notifies
 * music, sound or achievements objects found in the scene. Initialize runs once and is also forced
 * by Clicked and SetButton, so calls arriving before Start still find the renderer and saved
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    public string settingName;
    public Sprite spriteOn;
    public Sprite spriteOff;
    public float returnDelay;
    private float returnCD;
    public bool returns;
    public bool isAttritube;
    public bool isOn;
    public bool disabled;

    private SpriteRenderer spriteRenderer;
    private Image image;

    private bool initialized;

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        if (initialized)
            return;

        spriteRenderer = GetComponent<SpriteRenderer>();
        image = GetComponent<Image>();

        if (isAttritube)
        {
            // A missing setting counts as "on", so persisted toggles start enabled on first run.
            if (PlayerPrefs.GetString(settingName, "on") == "on")
            {
                isOn = true;
                if(spriteRenderer != null)
                {
                    spriteRenderer.sprite = spriteOn;
                }
                else
                {
                    image.sprite = spriteOn;
                }
            }
            else
            {
                isOn = false;
                if(spriteRenderer != null)
                {
                    spriteRenderer.sprite = spriteOff;
                }
                else
                {
                    image.sprite = spriteOff;
                }
            }
        }
        else
        {
            isOn = true;
        }

        // The button named "PlayGames" registers itself as the achievements login button and shows
        // the on sprite if already signed in.
        if (name == "PlayGames")
        {
            Achievements achievement = FindObjectOfType<Achievements>();
            if(achievement != null)
            {
                achievement.loginButton = this;
                if (achievement.IsSignedIn())
                {
                    if (spriteRenderer != null)
                    {
                        spriteRenderer.sprite = spriteOn;
                    }
                    else
                    {
                        image.sprite = spriteOn;
                    }
                }
            }
        }

        initialized = true;
    }

    // Update is called once per frame
    void Update()
    {
        // After a press on a returning button, the on sprite comes back once returnDelay has run
        // out, unless the button was disabled meanwhile, in which case it keeps the off sprite.
        if (returnCD > 0f)
        {
            returnCD -= Time.deltaTime;
            if (returnCD <= 0f && !disabled)
            {
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = spriteOn;
                }
                else
                {
                    image.sprite = spriteOn;
                }
            }
        }
    }

    public void Clicked()
    {
        if (!initialized)
            Initialize();

        if (returns)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = spriteOff;
            }
            else
            {
                image.sprite = spriteOff;
            }
            returnCD = returnDelay;
        }
        else
        {
            // Non-returning buttons flip isOn; the sprite and any persisted value follow the new
            // state.
            isOn = !isOn;
            if (isOn)
            {
                if (isAttritube)
                {
                    PlayerPrefs.SetString(settingName, "on");
                }

                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = spriteOn;
                }
                else
                {
                    image.sprite = spriteOn;
                }
            }
            else
            {
                if (isAttritube)
                {
                    PlayerPrefs.SetString(settingName, "off");
                }

                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = spriteOff;
                }
                else
                {
                    image.sprite = spriteOff;
                }
            }
        }

        // These lookups expect the matching objects to exist in the scene whenever the named
        // setting is clicked.
        if(settingName == "Music")
        {
            MusicPlayer musicPlayer = GameObject.FindObjectOfType<MusicPlayer>();
            musicPlayer.Initialize();
            musicPlayer.ToggleMenuMusic();
        }
        else if(settingName == "Sound")
        {
            FindObjectOfType<GarageManager>().InitializeAudio();
        }
        else if (settingName == "PlayGames")
        {
            FindObjectOfType<Achievements>().Toggle();
        }

        if(name == "Achievements")
        {
            FindObjectOfType<Achievements>().ShowAchievements();
        }
    }

    /// <summary>
    /// Clearing the countdown cancels the pending return, so the button keeps whatever sprite it
    /// shows now.
    /// </summary>
    public void DontReturn()
    {
        returnCD = 0f;
    }

    public bool OnReturnCD()
    {
        return returnCD > 0f;
    }

    public void SetButton(bool on)
    {
        if (!initialized)
            Initialize();

        isOn = on;
        if (on)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = spriteOn;
            }
            else
            {
                image.sprite = spriteOn;
            }
        }
        else
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = spriteOff;
            }
            else
            {
                image.sprite = spriteOff;
            }
        }
    }

    /// <summary>
    /// Only a change is acted on. Disabling shows the off sprite and sets isOn false through
    /// SetButton; enabling shows the on sprite and sets isOn true.
    /// </summary>
    public void SetDisabled(bool disabled)
    {
        if(this.disabled != disabled)
        {
            this.disabled = disabled;
            if (disabled)
            {
                SetButton(false);
            }
            else
            {
                SetButton(true);
            }
        }
    }
}
