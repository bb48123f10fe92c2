// The scenes the game loads by name, built in code in their plainest working form.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static void Build(string name)
        {
            if (name == Game.FirstScene)
                Boot();
            else if (name == "Launch Screen")
                LaunchScreen();
            else if (name == "Garage")
                Garage();
            else if (name == "Level Selection")
                LevelSelection();
            else if (name.StartsWith("Scene ") && int.TryParse(name.Substring(6), out int level))
                Level(level);
            else
                throw new System.ArgumentException("no scene named " + name);
        }

        // The first scene: signs in to Play Games, starts the music, both kept across scenes, and
        // goes straight on to the Launch Screen.
        static void Boot()
        {
            Make.Camera();
            Achievements achievements = Make.Add<Achievements>("Achievements");
            GameObject music = Make.Obj("MusicPlayer");
            music.AddComponent<AudioSource>();
            MusicPlayer player = music.AddComponent<MusicPlayer>();
            player.menuMusic = Make.Clip("menu", 60);
            player.wavesMusic = Make.Clip("waves", 60);
            player.devilMusic = Make.Clip("devil", 60);
            player.politicianMusic = Make.Clip("politician", 60);
            player.winMusic = Make.Clip("win", 20);
            SceneTransition transition = Make.Add<SceneTransition>("SceneTransition");
            transition.nextScene = "Launch Screen";
            transition.autoTransition = true;
            transition.achievements = achievements;
        }
    }

    // Prefabs are built once for a run and are part of no scene.
    public static partial class Prefabs
    {
        public static void Build()
        {
            BuildEnemies();
            BuildHeroes();
        }
    }
}
