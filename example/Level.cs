// The level scenes "Scene 1" to "Scene 7" (the last a boss level): the squad's GameManager, the
// Spawner's waves, the scrolling background and the level's UI.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        const int BossLevel = 7;

        /// <summary>
        /// The level number serves as both level and powerLevel. Only the first two enemy kinds,
        /// the rat and the mummy, go to GameManager, while the Spawner gets all nine. The spawner
        /// and background come last.
        /// </summary>
        static void Level(int level)
        {
            Make.Camera();
            Canvas canvas = Make.Canvas();
            GameManager game = Make.Add<GameManager>("GameManager");
            game.level = level;
            game.powerLevel = level;
            game.levelXPTable = Prefabs.LevelXPTable;
            game.characters = Prefabs.Heroes;
            game.enemies = Prefabs.EnemyKinds.Take(2).ToArray();
            game.angel = AddAngel(null);
            game.canvas = canvas;
            game.textPrefab = Prefabs.TextPrefab;
            // The coin counter sits at the top left, the pause toggle at the top right.
            game.coinsText = Make.Text("Coins", canvas.transform, "0", -7, 4.3f);
            game.coinsAnimator = game.coinsText.gameObject.AddComponent<Animator>();
            game.fader = Make.Image("Fader", canvas.transform);
            game.fader.color = Color.black;
            game.buttonClick = Make.Clip("click");
            game.loseSound = Make.Clip("lose", 2);
            game.winSound = Make.Clip("win", 2);
            game.starSound = Make.Clip("star");
            LevelPanel(game, canvas.transform);
            game.deathLightsPivot = Make.Obj("Death Lights", null, 0, 7);
            game.deathLights = new DeathLight[3];
            for (int i = 0; i < 3; i++)
            {
                // The three lights sit at x -2, 0 and 2 under a pivot at y 7.
                DeathLight light = Make.Add<DeathLight>("Death Light " + (i + 1), game.deathLightsPivot.transform, 2 * i - 2);
                light.lightPrefab = LevelSprite("Light", light.transform);
                light.lightBottomPrefab = LevelSprite("Light Bottom", light.transform);
                game.deathLights[i] = light;
            }
            Make.Toggle("Pause", null, 7.3f, 4.3f, returns: false);
            Make.Add<LineRenderer>("Laser").enabled = false;
            GameObject floor = Make.Obj("Floor", null, 0, -4.5f);
            Make.Box(floor, 40, 1);
            GameObject plane = Make.Obj("Plane", null, -12);
            // A tall trigger at x -12, on the far left of the field.
            Make.Box(plane, 1, 20, true);
            LevelSpawner(level, Make.Image("Progress Bar", canvas.transform, 0, 4.5f));
            LevelBackground(level);
        }

        // The panel shown on defeat (Dead, with the ad to continue) and on victory (Stars).
        static void LevelPanel(GameManager game, Transform canvas)
        {
            // The Dead and Stars texts are both children of the one panel, along with the coins
            // panel and the Menu and Restart buttons.
            game.gameOverPanel = Make.Obj("Game Over", canvas);
            Transform panel = game.gameOverPanel.transform;
            game.dead = Make.Text("Dead", panel, "Your squad has fallen").gameObject;
            Make.Button("Watch Ad", game.dead.transform, game.WatchAd);
            game.stars = Make.Text("Stars", panel, "Level complete").gameObject;
            game.failedStar = Make.Sprite("failed star");
            game.middleStars = new Image[3];
            game.infoStars = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                // The middle stars form a row at x -1, 0 and 1; the info stars a column at x -2,
                // from y 0 down to -2.
                game.middleStars[i] = Make.Image("Star " + (i + 1), game.stars.transform, i - 1, 1);
                Make.Particles("Star Sparkles", game.middleStars[i].transform);
                game.infoStars[i] = Make.Image("Info Star " + (i + 1), game.stars.transform, -2, -i);
            }
            game.coinsPanel = Make.Image("Coins Panel", panel, 0, -2);
            game.startingCoins = Make.Text("Starting Coins", game.coinsPanel.transform);
            game.collectedCoinsText = Make.Text("Collected Coins", game.coinsPanel.transform, "", 2);
            Make.Button("Menu", panel, game.GoToMenu);
            Make.Button("Restart", panel, game.Restart);
        }

        static GameObject LevelSprite(string name, Transform parent, float x = 0, float y = 0)
        {
            GameObject go = Make.Obj(name, parent, x, y);
            go.AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
            return go;
        }

        // Enemies come in from the right: on the ground, or in the air within a height range.
        static void LevelSpawner(int level, Image progressBar)
        {
            Spawner spawner = Make.Add<Spawner>("Spawner");
            // The boss level spends its long bar on the last pool; levelling up to 7 brings the devil.
            spawner.level = level == BossLevel ? 6 : level;
            spawner.bossLevel = level == BossLevel;
            spawner.spawnDelay = 2;
            spawner.powerTickDelay = 15;
            spawner.ProgressBar = progressBar;
            spawner.flyingHeart = Prefabs.Heart;
            spawner.politicianPrefab = Prefabs.Politician;
            spawner.devilPrefab = Prefabs.Devil;
            // Entry i belongs to EnemyKinds[i]; only the rocket zombie, mosquito and gargoyle have
            // a nonzero range, which turns useSpawnYRange on for them.
            float[] heights = { -3.85f, -3.85f, -3.85f, -3.85f, -2.5f, -3.85f, 0, 1, -3.75f };
            float[] ranges = { 0, 0, 0, 0, 2, 0, 3, 2, 0 };
            spawner.enemiesData = new Spawner.EnemyData[9];
            for (int i = 0; i < 9; i++)
                spawner.enemiesData[i] = new Spawner.EnemyData
                {
                    enemyPrefab = Prefabs.EnemyKinds[i],
                    spawnPosition = new Vector3(11, heights[i]),
                    useSpawnYRange = ranges[i] > 0,
                    spawnYRange = ranges[i],
                    spawnOffset = new Vector3(1.5f, 0),
                };
            // Each pool brings its kinds in; pools 1 to 5 run out at the top budget (35), which
            // moves the Spawner on to the next pool; pool 6 goes on, on the boss level with the
            // walkers of the first pool until the devil.
            spawner.wavesData = WavePool(1, 0, 1);
            // The second and third numbers pick the two enemy kinds of the pool, as indexes into
            // enemiesData.
            spawner.level2Waves = WavePool(2, 2, 6);
            spawner.level3Waves = WavePool(3, 3, 7);
            spawner.level4Waves = WavePool(4, 5, 4);
            spawner.level5Waves = WavePool(5, 8, 7);
            // On the boss level pool 6 brings back the rat and mummy of the first pool, elsewhere
            // the werewolf and the rifle zombie.
            spawner.level6Waves = level == BossLevel ? WavePool(6, 0, 1, 35) : WavePool(6, 8, 3, 35);
        }

        /// <summary>
        /// Each pool has three waves: "small" with 2 of kind a, power 5 up to 15, spawning every 3;
        /// "mixed" with one a and one b, power 5, spawning every 4; "big" with 2 b and one a, power
        /// 10, spawning every 5. The last two reach lastBudget. WavePool(2, 2, 6) gives 2 zombies,
        /// a zombie and a mosquito, then 2 mosquitoes and a zombie.
        /// </summary>
        static Spawner.WaveData[] WavePool(int pool, int a, int b, int lastBudget = 25) => new[]
        {
            Wave(pool + " small", 5, 15, 3, (a, 2)),
            Wave(pool + " mixed", 5, lastBudget, 4, (a, 1), (b, 1)),
            Wave(pool + " big", 10, lastBudget, 5, (b, 2), (a, 1)),
        };

        static Spawner.WaveData Wave(string name, int power, int maxPower, float delay, params (int kind, int count)[] groups) => new Spawner.WaveData
        {
            name = name,
            power = power,
            maxPower = maxPower,
            spawnDelay = delay,
            groups = groups.Select(g => new Spawner.WaveStruct { enemyID = g.kind, count = g.count }).ToArray(),
        };

        // Layers: 0 "Underground" and 2 "Ground" repeat (3 tiles of width 10), 1 the city that
        // ends the level after 60 s of scrolling (five times that on the boss level, as its
        // spawner's bar), 3 the static sky.
        static void LevelBackground(int level)
        {
            BGManager bg = Make.Add<BGManager>("Background");
            bg.groundSprites = new[] { Make.Sprite("ground 1"), Make.Sprite("ground 2"), Make.Sprite("ground 3") };
            bg.undergroundSprites = new[] { Make.Sprite("underground 1"), Make.Sprite("underground 2") };
            bg.layers = new[]
            {
                BGLayer(bg, "Underground", 2, -5.5f, 3, bg.undergroundSprites[0], true),
                BGLayer(bg, "City", 1, 1, 4, Make.Sprite("city"), false, level == BossLevel ? -300 : -60, 20),
                BGLayer(bg, "Ground", 2, -4.5f, 3, bg.groundSprites[0], true),
                BGLayer(bg, "Sky", 0, 2, 1, Make.Sprite("sky"), false, -1),
            };
            bg.groundObjects = Make.Obj("Ground Objects");
            // The lamp stands under Ground Objects at x 4, y -3.
            LevelSprite("Lamp", bg.groundObjects.transform, 4, -3);
        }

        static BGManager.LayerData BGLayer(BGManager bg, string name, float speed, float y, int tiles, Sprite sprite, bool repeat, float end = 0, float width = 10)
        {
            GameObject layer = Make.Obj(name, bg.transform);
            // Tiles are laid width apart starting one width left of the layer: three tiles of 10
            // sit at -10, 0 and 10, the city's four tiles of 20 at -20, 0, 20 and 40, and the
            // single sky tile at -10.
            for (int i = 0; i < tiles; i++)
                LevelSprite(name + " " + (i + 1), layer.transform, width * (i - 1), y).GetComponent<SpriteRenderer>().sprite = sprite;
            // The speed becomes a purely horizontal vector; end defaults to 0 for the repeating
            // layers.
            return new BGManager.LayerData { name = name, layerObject = layer, speed = new Vector3(speed, 0), width = width, repeat = repeat, endPosition = end };
        }
    }
}
