using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public AudioClip menuMusic;
    public AudioClip wavesMusic;
    public AudioClip devilMusic;
    public AudioClip politicianMusic;
    public AudioClip winMusic;

    bool musicOn = true;
    AudioSource audioSource;

    // Found on first use, because the scenes call Initialize and the Toggle methods before this
    // object's Start may have run.
    AudioSource Source
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
            return audioSource;
        }
    }

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Initialize();
        ToggleMenuMusic();
    }

    /// <summary>
    /// Reads the "Music" setting ("on" unless saved otherwise) and stops the music when it is off.
    /// </summary>
    public void Initialize()
    {
        musicOn = PlayerPrefs.GetString("Music", "on") == "on";
        if (!musicOn)
        {
            Stop();
        }
    }

    public void ToggleMenuMusic()
    {
        PlayMusic(menuMusic);
    }

    public void ToggleWavesMusic()
    {
        PlayMusic(wavesMusic);
    }

    public void ToggleDevilMusic()
    {
        PlayMusic(devilMusic);
    }

    public void TogglePoliticianMusic()
    {
        PlayMusic(politicianMusic);
    }

    public void ToggleWinMusic()
    {
        PlayMusic(winMusic);
    }

    // Some callers switch music without reading the setting, so the setting is checked here.
    // The music already playing goes on rather than starting over.
    void PlayMusic(AudioClip music)
    {
        if (!musicOn || Source == null)
        {
            return;
        }
        if (Source.clip == music && Source.isPlaying)
        {
            return;
        }
        Source.clip = music;
        // The win music plays once; the others loop.
        Source.loop = music != winMusic;
        Source.Play();
    }

    public void Stop()
    {
        if (Source != null)
        {
            Source.Stop();
        }
    }

    public void Pause()
    {
        if (Source != null)
        {
            Source.Pause();
        }
    }

    public void Unpause()
    {
        if (musicOn && Source != null)
        {
            Source.UnPause();
        }
    }
}
