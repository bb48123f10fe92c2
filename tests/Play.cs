// Test helper: one run of the game in process, through the host's own scenes and commands.
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Play
    {
        public readonly StringWriter output = new StringWriter();
        public readonly Game game;

        public Play(params string[] savedPrefs)
        {
            game = new Game(output, 7, savedPrefs);
        }

        public Play Do(params string[] commands)
        {
            foreach (string command in commands)
                game.Run(command);
            return this;
        }

        public string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static string Text(string name) => Game.Find(name).GetComponent<UnityEngine.UI.Text>().text;

        // From boot through the Launch Screen into the Garage, as a player gets there.
        public static Play Garage(params string[] prefs)
        {
            var play = new Play(prefs);
            play.Do("wait 3", "click", "wait 2");
            Assert.Equal("Garage", play.Scene);
            return play;
        }

        // On from the Garage through Level Selection into "Scene N".
        public static Play Level(int level, params string[] prefs) => Enter(new Play(prefs), level);

        public static Play Enter(Play play, int level)
        {
            play.Do("wait 3", "click", "wait 2", "click Play", "wait 1", "click \"Level " + level + "\"", "wait 1");
            Assert.Equal("Scene " + level, play.Scene);
            return play;
        }

        // Lets the game run, a tenth of a second at a time, until the condition holds.
        public static void Until(Play play, System.Func<bool> done, float seconds, System.Func<string> why = null)
        {
            for (float t = 0; t < seconds && !done(); t += 0.1f)
                play.Do("wait 0.1");
            Assert.True(done(), "not within " + seconds + " s " + why?.Invoke());
        }

        public static string Pref(string key) => PlayerPrefs.GetString(key, null);

        public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

        public void NoErrors() => Assert.Empty(PlayerLoop.errors.Select(e => e.ToString()));
    }
}
