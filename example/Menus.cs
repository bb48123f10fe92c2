// The menu scenes: Launch Screen, Garage and Level Selection.
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// MenuDim greys out stars, arrows and empty slots; MenuClear has zero alpha, so the Garage
        /// and Level Selection faders start invisible, unlike the black Launch Screen fader.
        /// </summary>
        static readonly Color MenuDim = new Color(0.3f, 0.3f, 0.3f), MenuClear = new Color(0, 0, 0, 0);

        // Heroes playing their intro and shooting on its events; after a second a tap fades out to the Garage.
        static void LaunchScreen()
        {
            Make.Camera().gameObject.AddComponent<CameraSetup>();
            // One bullet prefab is shared by all three heroes. Zero gravity keeps it flying
            // straight, and its 0.3 by 0.1 collider is a trigger.
            GameObject bullet = Make.Prefab("Bullet", go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Make.Sprite("bullet");
                go.AddComponent<Rigidbody2D>().gravityScale = 0;
                Make.Box(go, 0.3f, 0.1f, true);
                go.AddComponent<Projectile>().hitParticles = Make.ParticlesPrefab("Hit");
            });
            string[] heroes = { "Soldier", "Archer", "RPG" };
            for (int i = 0; i < heroes.Length; i++)
                IntroHero(heroes[i], -6 + 2.5f * i, -1.5f - i, bullet);
            Transform ui = Make.Canvas().transform;
            SceneTransition transition = Make.Add<SceneTransition>("SceneTransition");
            transition.nextScene = "Garage";
            transition.transitionSpeed = 2;
            transition.tapToPlay = Make.Text("Tap To Play", ui, "TAP TO PLAY", 0, -4).gameObject;
            transition.fader = Make.Image("Fader", ui);
            transition.fader.color = Color.black;
        }

        static void IntroHero(string name, float x, float y, GameObject bullet)
        {
            // The hero sits at the root, with its body and, half a unit lower, its shadow as
            // children.
            GameObject go = Make.Obj(name, null, x, y);
            Make.Obj(name + " Body", go.transform).AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
            Make.Obj(name + " Shadow", go.transform, 0, -0.5f).AddComponent<SpriteRenderer>().sprite = Make.Sprite("shadow");
            go.AddComponent<AudioSource>();
            // Three bones form a chain in which each bone's parent is the one before, named as the
            // scripts look them up.
            var data = new SkeletonData(name);
            data.AddBone("telo", null, 0, 1);
            data.AddBone("zbran", "telo", 0.4f);
            data.AddBone("STRELA_SPAWN", "zbran", 0.6f);
            // The test uses Contains, so any hero name containing RPG gets "UVOD_ANIM_02" and the
            // rest get "UVOD_ANIM", each with one SHOOT event.
            data.AddAnimation(name.Contains("RPG") ? "UVOD_ANIM_02" : "UVOD_ANIM", 1, ("SHOOT", 0.5f));
            // No animation name is passed, so no starting animation is set here.
            Make.Skeleton(go, data);
            Character hero = go.AddComponent<Character>();
            hero.maxHP = 10;
            hero.bulletPrefab = bullet;
        }

        // The hero shop and squad: every world button sits in the hero selection panel, which hides while
        // the secret camera looks down at the bats; texts and panels are on the canvas.
        static void Garage()
        {
            Make.Camera();
            Transform ui = Make.Canvas().transform;
            GameObject manager = Make.Obj("GarageManager");
            manager.AddComponent<AudioSource>();
            GarageManager garage = manager.AddComponent<GarageManager>();
            garage.clickButton = Make.Clip("click");
            garage.spendCoinsSound = Make.Clip("spend coins");
            garage.soundOnClick = Make.Clip("sound on");
            garage.upgradePricesTab = Prefabs.UpgradePrices;
            garage.levelXPTable = Prefabs.LevelXPTable;
            garage.coinPrefab = Prefabs.Coin;
            garage.cameraMaxSpeed = 0.5f;
            garage.iconScaleSmall = Vector3.one;
            garage.iconScaleSelected = new Vector3(1.2f, 1.2f, 1);
            garage.panelBG = Make.Sprite("panel");
            garage.panelSelectedBG = Make.Sprite("panel selected");
            garage.defaultSlotIcon = Make.Sprite("empty slot");
            garage.defaultSlotColor = MenuDim;

            garage.coinsText = Make.Text("Coins", ui, "", 7, 4.5f);
            // The Animator goes on the coins text's own object.
            garage.coinsAnimator = garage.coinsText.gameObject.AddComponent<Animator>();
            garage.rewardCoins = Make.Text("Reward", ui, "", 1, 3.5f);
            garage.heroName = Make.Text("Hero Name", ui, "", 0, 2.5f);
            garage.className = Make.Text("Class", ui, "", 0, 2);
            garage.classBar = Make.Image("Class Bar", ui, 0, 1.7f);
            garage.difficulty = Make.Text("Difficulty", ui, "", 0, 1.3f);
            garage.description = Make.Text("Description", ui, "", 0, 0.8f);
            // The level, XP and level bar texts are children of one panel, so they move and hide
            // together.
            garage.levelPanel = Make.Obj("Level Panel", ui, 0, 0);
            garage.level = Make.Text("Level", garage.levelPanel.transform);
            garage.XP = Make.Text("XP", garage.levelPanel.transform, "", 0, -0.4f);
            garage.levelBar = Make.Image("Level Bar", garage.levelPanel.transform, 0, -0.7f);

            GameObject panel = Make.Obj("Hero Selection");
            garage.heroSelectionPanel = panel;
            CharacterPanel stats = Make.Add<CharacterPanel>("Stats Panel", ui, 4.5f);
            // StatRow puts the texts on the stats panel and the upgrade button under Hero
            // Selection, and its out arguments fill the garage's fields directly. Rows sit at y 2,
            // 0.5 and -1.
            stats.buttonHealthUpgrade = StatRow("Health", stats.transform, panel.transform, 2, out garage.healthStat, out garage.healthStatDetail, out garage.healthUpgradePrice);
            stats.buttonDamageUpgrade = StatRow("Damage", stats.transform, panel.transform, 0.5f, out garage.damageStat, out garage.damageStatDetail, out garage.damageUpgradePrice);
            stats.buttonSpeedUpgrade = StatRow("Speed", stats.transform, panel.transform, -1, out garage.speedStat, out garage.speedStatDetail, out garage.speedUpgradePrice);
            // Only health and damage get these GameObject copies; the speed button is held only in
            // buttonSpeedUpgrade.
            stats.healthUpgradeButton = stats.buttonHealthUpgrade.gameObject;
            stats.weaponUpgradeButton = stats.buttonDamageUpgrade.gameObject;
            stats.hpUpgradeParticles = Make.Particles("Health Upgrade FX", stats.transform);
            stats.wpUpgradeParticles = Make.Particles("Damage Upgrade FX", stats.transform);
            garage.statsPanel = stats;

            // There is one CharacterData per HeroTable entry, in the same order.
            var heroes = new GarageManager.CharacterData[Prefabs.HeroTable.Length];
            Transform icons = Make.Obj("Hero Icons", ui, 0, -4.5f).transform;
            for (int i = 0; i < heroes.Length; i++)
            {
                Prefabs.Hero h = Prefabs.HeroTable[i];
                GameObject hero = Make.Obj(h.name, null, 0, 13);
                Prefabs.AddStats(hero, i);
                // Traced for i = 0: icon at x -5.5, class bar width 100, description "Hero 10 of
                // the squad", difficulty EASY. Difficulty takes i / 4, so indexes 0–3 are EASY,
                // 4–7 MEDIUM and 8–11 HARD, which limits the table to twelve heroes.
                heroes[i] = new GarageManager.CharacterData
                {
                    prefab = hero, icon = Make.Image(h.name + " Icon", icons, i - 5.5f), nameTag = Make.Sprite(h.name + " tag"),
                    price = h.price, classBarWidth = 100 + 10 * i, name = h.name, className = h.className,
                    difficulty = new[] { "EASY", "MEDIUM", "HARD" }[i / 4], details = h.name + " the " + h.className, description = "Hero " + (10 + i) + " of the squad",
                };
            }
            garage.characters = heroes;

            GameObject stage = Make.Obj("Stage", null, 0, -3);
            // The three arrays share the slot index i, so entry i in each belongs to the same
            // slot.
            garage.squadSlots = new GarageManager.SquadSlot[3];
            garage.characterPanels = new CharacterPanel[3];
            garage.switchButtons = new ToggleButton[3];
            for (int i = 0; i < 3; i++)
            {
                // For i 0, 1 and 2 this gives y 2, 0.5 and -1, the same heights as the stat rows.
                float y = 2 - 1.5f * i;
                string n = "Slot " + i;
                CharacterPanel slot = Make.Add<CharacterPanel>(n, ui, -4, y);
                Transform t = slot.transform;
                // The slot's texts and images are children of its CharacterPanel, but its button
                // is a world toggle under Hero Selection at x -7. Every slot's prefab is the one
                // Stage object.
                garage.squadSlots[i] = new GarageManager.SquadSlot
                {
                    BG = Make.Image(n + " BG", t), icon = Make.Image(n + " Icon", t), heroName = Make.Text(n + " Name", t),
                    heroClass = Make.Text(n + " Class", t), classBar = Make.Image(n + " Class Bar", t), heroLevel = Make.Text(n + " Level", t),
                    heroXP = Make.Text(n + " XP", t), levelBar = Make.Image(n + " Level Bar", t), prefab = stage,
                    button = Make.Toggle("Hero Slot " + i, panel.transform, -7, y),
                };
                slot.unlockPrice = Make.Text(n + " Unlock Price", t);
                // Every slot shares the stats panel's upgrade buttons rather than getting its own.
                slot.healthUpgradeButton = stats.healthUpgradeButton;
                slot.weaponUpgradeButton = stats.weaponUpgradeButton;
                garage.characterPanels[i] = slot;
                // The switch button sits at x -5.5, beside the slot's own button at -7.
                garage.switchButtons[i] = Make.Toggle("Switch Button " + i, panel.transform, -5.5f, y);
            }

            // The unlock button is a plain holder; its price text and Buy toggle sit at its own
            // origin.
            garage.unlockButton = Make.Obj("Unlock", panel.transform, 0, -4.3f);
            Make.Text("Price", garage.unlockButton.transform);
            Make.Toggle("Buy", garage.unlockButton.transform, 0, 0);
            // The arrows and Play are built but not stored in any garage field.
            Make.Toggle("Arrow Left", panel.transform, -2, -3);
            Make.Toggle("Arrow Right", panel.transform, 2, -3);
            Make.Toggle("Play", panel.transform, 7.5f, -4);
            string[] menu = { "Privacy", "Help", "Music", "Sound", "PlayGames", "Achievements", "Ads", "Secret" };
            for (int i = 0; i < menu.Length; i++)
            {
                string name = menu[i];
                // Traced: Music and Sound get their own names as settings, saved true and returns
                // false. PlayGames gets its name, saved false and returns false. The rest get an
                // empty setting and returns true. Positions run from x -8 for Privacy to 2.5 for
                // Secret.
                bool saved = name == "Music" || name == "Sound", switches = saved || name == "PlayGames";
                ToggleButton button = Make.Toggle(name, panel.transform, -8 + 1.5f * i, 4.3f, switches ? name : "", saved, !switches);
                // Secret is the only menu button kept in a field.
                if (name == "Secret")
                    garage.secretButton = button;
            }

            // The privacy panel starts at x 30, the same spot as its disabledPosition. The help
            // and rate panels below also start at x 30.
            PrivacyPolicy privacy = Make.Add<PrivacyPolicy>("Privacy Policy", ui, 30);
            privacy.disabledPosition = new Vector3(30, 0, 0);
            privacy.text = Make.Text("Privacy Text", privacy.transform, "PRIVACY POLICY: the game keeps its progress on this phone only.");
            privacy.button = Make.Button("Close Privacy", privacy.transform, garage.TogglePrivacyPolicy).gameObject;
            garage.privacyPolicy = privacy;
            garage.helpPanel = Make.Image("Help Panel", ui, 30).gameObject;
            garage.ratePanel = Make.Image("Rate Panel", ui, 30).gameObject;
            // The two lambdas call the same method, with true for Rate and false for Close Rate.
            Make.Button("Rate", garage.ratePanel.transform, () => garage.ToggleRate(true));
            Make.Button("Close Rate", garage.ratePanel.transform, () => garage.ToggleRate(false));
            Make.Button("Back", ui, garage.BackToMenu);
            garage.fader = Make.Image("Fader", ui);
            garage.fader.color = MenuClear;

            VictoryBats bats = Make.Add<VictoryBats>("Victory Bats");
            bats.speed = 0.1f;
            for (int i = 0; i < 3; i++)
            {
                // Bats sit at x -2.5, 0 and 2.5; i % 2 lifts the middle one to y -6.5 while the
                // outer two stay at -7.
                GameObject bat = Make.Obj("Bat " + (i + 1), bats.transform, 2.5f * (i - 1), -7 + 0.5f * (i % 2));
                bat.AddComponent<SpriteRenderer>().sprite = Make.Sprite("bat");
                bats.bats.Add(bat);
            }
        }

        // A stat's value, detail and price texts, and its upgrade button.
        static ToggleButton StatRow(string stat, Transform texts, Transform buttons, float y, out Text value, out Text detail, out Text price)
        {
            // The value, detail and price texts line up at x 0, 1 and 2 on the given row; the
            // button goes at x 7.5 under the other parent.
            value = Make.Text(stat, texts, "", 0, y);
            detail = Make.Text(stat + " Detail", texts, "", 1, y);
            price = Make.Text(stat + " Price", texts, "", 2, y);
            return Make.Toggle(stat + " Upgrade", buttons, 7.5f, y);
        }

        // Seven level buttons, each holding its three stars, the arrows between them, and the way back.
        static void LevelSelection()
        {
            Make.Camera().gameObject.AddComponent<CameraSetup>();
            Transform ui = Make.Canvas().transform;
            GameObject go = Make.Obj("LevelManager");
            go.AddComponent<AudioSource>();
            LevelManager manager = go.AddComponent<LevelManager>();
            manager.playSound = Make.Clip("play");
            manager.clickSound = Make.Clip("click");
            // There are seven buttons and six arrows, one arrow between each pair of neighbours.
            manager.firstStageButtons = new Button[7];
            manager.arrows = new Image[6];
            for (int i = 0; i < 7; i++)
            {
                // The lambda captures this per-iteration copy. A C# for loop shares one i across
                // iterations, so capturing i would make every button start level 8. With the copy,
                // button 3 calls StartLevel(3).
                int level = i + 1;
                Button button = Make.Button("Level " + level, ui, () => manager.StartLevel(level));
                // Make.Button takes no position, so it is set here: x runs from -7.5 for level 1
                // to 7.5 for level 7.
                button.transform.localPosition = new Vector3(2.5f * i - 7.5f, 0);
                Transform stars = Make.Obj("Level " + level + " Stars", button.transform, 0, -0.8f).transform;
                for (int s = 0; s < 3; s++)
                    Make.Image("Level " + level + " Star " + (s + 1), stars, 0.4f * (s - 1)).color = MenuDim;
                manager.firstStageButtons[i] = button;
                if (i > 0)
                {
                    // Arrow i goes at 2.5i - 8.75, the midpoint between button i-1 at 2.5i - 10
                    // and button i at 2.5i - 7.5. It is stored at index i-1.
                    manager.arrows[i - 1] = Make.Image("Arrow " + i, ui, 2.5f * i - 8.75f);
                    manager.arrows[i - 1].color = MenuDim;
                }
            }
            manager.fader = Make.Image("Fader", ui);
            manager.fader.color = MenuClear;
            Make.Button("Back", ui, manager.GoToMenu);
        }
    }
}
