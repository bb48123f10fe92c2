// The menu scenes: Launch Screen, Garage and Level Selection.
namespace Host
{
    public static partial class Scenes
    {
        static void LaunchScreen() { }
        static void Garage() { }
        static void LevelSelection() { }
    }
}
