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

        public void NoErrors() => Assert.Empty(PlayerLoop.errors.Select(e => e.ToString()));
    }
}
