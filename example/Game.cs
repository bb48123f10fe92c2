// The host's loop: runs the engine stand-in at 60 frames per second of game time, feeds it the
// player's commands and prints what happens (scene loads, quit, achievements, ads, music).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The constructor resets static state shared by the whole program (the player loop, prefs,
    /// random seed, screen, service records), so a newer Game's constructor resets what an older
    /// one reads.
    /// </summary>
    public class Game
    {
        public const string FirstScene = "Boot";

        readonly TextWriter output;
        public bool quit;
        /// <summary>
        /// How many reports and ads have been printed so far, and the count of achievement screens
        /// last seen, so Report prints only what is new.
        /// </summary>
        int reportsSeen, adsSeen, achievementsShown;
        bool signedIn;
        /// <summary>
        /// An empty string means no music; Report compares against it to print changes only.
        /// </summary>
        string music = "";

        /// <summary>
        /// Prefs and the seed are set before Prefabs.Build, and the scene builder is installed
        /// before the first LoadScene so that even the first scene's name is printed; one Frame
        /// then runs and its events are reported.
        /// </summary>
        public Game(TextWriter output, int seed, IEnumerable<string> savedPrefs, int width = 1920, int height = 1080)
        {
            this.output = output;
            PlayerLoop.Reset();
            PlayerPrefs.Load(savedPrefs);
            UnityEngine.Random.InitState(seed);
            Screen.width = width;
            Screen.height = height;
            PlayGamesPlatform.Instance.SignOut();
            PlayGamesPlatform.Instance.Reports.Clear();
            Social.Active = null;
            Advertisement.Shown.Clear();
            achievementsShown = PlayGamesPlatform.Instance.AchievementsUIShown;
            Prefabs.Build();
            PlayerLoop.sceneBuilder = name =>
            {
                output.WriteLine("scene: " + name);
                Scenes.Build(name);
            };
            SceneManager.LoadScene(FirstScene);
            Frame();
        }

        /// <summary>
        /// Ordinal sorting keeps the output in one order whatever order the stored entries come in.
        /// </summary>
        public IEnumerable<string> SavedPrefs() => PlayerPrefs.All.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value);

        public void Frame()
        {
            // After quit, frames do nothing, so further commands and waits no longer move the
            // game.
            if (quit)
                return;
            PlayerLoop.RunFrame();
            Report();
        }

        public void Wait(float seconds)
        {
            // Game time is counted in frames: 0.5 s gives 30, 0.01 s rounds 0.6 up to 1, and 0.008
            // s rounds 0.48 down to none.
            for (int i = 0; i < Math.Round(seconds * 60) && !quit; i++)
                Frame();
        }

        // One command, as a player would give it.
        public void Run(string line)
        {
            // Only the first space splits, so the argument keeps its inner spaces, and surrounding
            // quotes are stripped, as in click "Play Button".
            string[] words = line.Trim().Split(' ', 2);
            string arg = words.Length > 1 ? words[1].Trim().Trim('"') : "";
            switch (words[0])
            {
                case "":
                    break;
                case "click":
                    Click(arg);
                    break;
                case "key":
                    // The key stays down for exactly one frame before it is released.
                    Input.PressKey(Key(arg));
                    Frame();
                    Input.ReleaseKey(Key(arg));
                    Frame();
                    break;
                case "keydown":
                    Input.PressKey(Key(arg));
                    Frame();
                    break;
                case "keyup":
                    Input.ReleaseKey(Key(arg));
                    Frame();
                    break;
                case "aim":
                    string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // The two numbers are world coordinates; ToScreen turns them into a pointer
                    // position. A missing second number makes the indexing throw.
                    Input.PressMouse(ToScreen(new Vector3(Number(xy[0]), Number(xy[1]))));
                    Frame();
                    break;
                case "release":
                    Input.ReleaseMouse();
                    Frame();
                    break;
                case "wait":
                    Wait(Number(arg));
                    break;
                case "show":
                    Show();
                    break;
                case "prefs":
                    foreach (string pref in SavedPrefs())
                        output.WriteLine(pref);
                    break;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Names match without regard to case; an unknown name throws.
        /// </summary>
        static KeyCode Key(string name) => Enum.Parse<KeyCode>(name, true);

        // Taps a UI button, or the 2D collider of the named object through the pointer, as the game
        // reads it; with no name, the middle of the screen.
        public void Click(string name)
        {
            GameObject target = name == "" ? null : Find(name);
            if (name != "" && target == null)
            {
                output.WriteLine("nothing named " + name);
                return;
            }
            Button button = target?.GetComponent<Button>();
            if (button != null)
            {
                // A frame runs even when the button is not interactable, so time moves the same
                // either way.
                if (button.interactable)
                    button.onClick.Invoke();
                Frame();
                return;
            }
            // With no name, or a target without a collider, the pointer lands on the camera's
            // position, which ToScreen maps to the middle of the screen.
            Vector3 point = Camera.main.transform.position;
            Collider2D collider = target?.GetComponent<Collider2D>();
            if (collider != null)
                point = collider.transform.TransformPoint(collider.offset);
            Input.PressMouse(ToScreen(point));
            Frame();
            Input.ReleaseMouse();
            Frame();
        }

        public static GameObject Find(string name)
        {
            GameObject found = null;
            // The loop keeps overwriting, so with several matches the last one found wins; with
            // none the result is null.
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.name == name)
                    found = t.gameObject;
            return found;
        }

        public static Vector3 ToScreen(Vector3 world)
        {
            Camera camera = Camera.main;
            Vector3 c = camera.transform.position;
            // Orthographic mapping: the view is 2 * size high and that times aspect wide. With the
            // camera at x 0, size 5 and aspect 16/9, world x 4.4 gives (4.4 / 17.78 + 0.5) * 1920,
            // about 1435.
            return new Vector3(((world.x - c.x) / (2 * camera.orthographicSize * camera.aspect) + 0.5f) * Screen.width,
                ((world.y - c.y) / (2 * camera.orthographicSize) + 0.5f) * Screen.height);
        }

        void Show()
        {
            output.WriteLine("scene " + SceneManager.GetActiveScene().name);
            // Only enabled texts with content are printed, with line breaks shown as " / ".
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.enabled && text.text != "")
                    output.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
        }

        void Report()
        {
            var reports = PlayGamesPlatform.Instance.Reports;
            for (; reportsSeen < reports.Count; reportsSeen++)
                output.WriteLine("achievement: " + reports[reportsSeen]);
            // If the report list shrank, the count drops to its size so later reports are printed
            // again from there.
            if (reports.Count < reportsSeen)
                reportsSeen = reports.Count;
            if (signedIn != PlayGamesPlatform.Instance.SignedIn)
            {
                signedIn = !signedIn;
                output.WriteLine(signedIn ? "signed in" : "signed out");
            }
            if (achievementsShown != PlayGamesPlatform.Instance.AchievementsUIShown)
            {
                achievementsShown = PlayGamesPlatform.Instance.AchievementsUIShown;
                output.WriteLine("achievements shown");
            }
            for (; adsSeen < Advertisement.Shown.Count; adsSeen++)
                output.WriteLine("ad shown: " + Advertisement.Shown[adsSeen]);
            MusicPlayer player = UnityEngine.Object.FindObjectOfType<MusicPlayer>();
            AudioSource source = player != null ? player.GetComponent<AudioSource>() : null;
            // The text is the clip name, with " (paused)" or " (stopped)" when not playing, and
            // empty when there is no player, source or clip.
            string now = source == null || source.clip == null ? "" : source.clip.name + (source.isPlaying ? "" : source.isPaused ? " (paused)" : " (stopped)");
            if (now != music)
            {
                music = now;
                output.WriteLine("music: " + (now == "" ? "none" : now));
            }
            // The quit flag makes this print once and stops all later frames.
            if (Application.quitRequested && !quit)
            {
                quit = true;
                output.WriteLine("quit");
            }
        }
    }
}
