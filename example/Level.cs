// The level scenes "Scene 1" to "Scene 7".
namespace Host
{
    public static partial class Scenes
    {
        static void Level(int level) { }
    }
}
