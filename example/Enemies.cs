// Enemy prefabs of every kind, the bosses, coins and hearts, and the level's angel.
using System.Collections.Generic;
using System.Globalization;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        // A dropped coin: PickUp with its shadow (child 0), a solid circle that lies on the ground,
        // and the flying coin it can turn into.
        public static GameObject Coin, FlyingCoin;
        // The order of Spawner.enemiesData: 0 Rat, 1 Mummy, 2 Zombie, 3 RifleZombie, 4 RocketZombie,
        // 5 Spider, 6 Mosquito, 7 Gargoyle, 8 Werewolf. Walkers start on the ground (y -3.85), the
        // rocket zombie above y -3.7 (it blows up below), the flyers in the air.
        public static GameObject[] EnemyKinds;
        public static GameObject Heart, Politician, Devil;
        static GameObject deathParticles;

        /// <summary>
        /// Order matters here: Coin comes first because AddEnemy copies Coin into every enemy's
        /// coinPrefab, and deathParticles must exist before FlyingCoin's AddEnemy call, the first
        /// one, reads it.
        /// </summary>
        static void BuildEnemies()
        {
            Coin = Make.Prefab("Coin", go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Make.Sprite("coin");
                // The body keeps Unity's default gravity scale, unlike the enemy bodies AddEnemy
                // makes, so a dropped coin falls instead of hanging where it was spawned.
                go.AddComponent<CircleCollider2D>().radius = 0.2f;
                go.AddComponent<Rigidbody2D>();
                PickUp pickUp = go.AddComponent<PickUp>();
                pickUp.amount = 10;
                // The shadow sits 0.2 below the centre, the circle's radius, so it marks the
                // bottom edge of the coin.
                pickUp.shadow = Make.Obj("Coin Shadow", go.transform, 0, -0.2f);
                pickUp.shadow.AddComponent<SpriteRenderer>().sprite = Make.Sprite("shadow");
            });
            deathParticles = Make.ParticlesPrefab("Death Particles");
            // Named so that the hero's "Coin" pickup test does not take it for a dropped coin.
            FlyingCoin = Make.Prefab("Diamond", go =>
            {
                // Width 0 leaves it without AddEnemy's box, and loop false plays SPAWN once
                // instead of repeating it.
                var coin = AddEnemy<FlyingCoin>(go, 1, 3, 0, 0, Data("SPAWN 0.5", "FLY 0.5"), "SPAWN", false);
                coin.coinsAmount = 50;
                coin.isFlying = true;
                coin.countDeath = false;
                // This trigger circle is the flying coin's only collider, and it is centred on the
                // origin rather than standing on it like AddEnemy's boxes.
                var circle = go.AddComponent<CircleCollider2D>();
                circle.radius = 0.4f;
                circle.isTrigger = true;
            });
            // The coin and flying coin refer to each other, so this link can only be set once both
            // prefabs exist.
            Coin.GetComponent<PickUp>().flyingCoin = FlyingCoin;

            // The mosquito is kept in a local so the very same prefab is both kind 6 and the
            // spider's spawnPrefab.
            GameObject mosquito = BuildMosquito(), gargoyle = BuildGargoyle();
            // The index of each kind here must match Spawner.enemiesData and the heights and
            // ranges arrays in LevelSpawner, which are read by the same index.
            EnemyKinds = new[] { BuildRat(), BuildMummy(), BuildZombie(), BuildRifleZombie(), BuildRocketZombie(), BuildSpider(mosquito), mosquito, gargoyle, BuildWerewolf() };

            Heart = Make.Prefab("Heart", go =>
            {
                // Hearts get a 1 by 1 box, so their HP bar sits at 1.3.
                var heart = AddEnemy<Heart>(go, 2, 1, 1, 1, Data("FLY 1"), null);
                heart.frequency = 1.5f;
                heart.magnitude = 1;
                heart.coinsAmount = 0;
                heart.isFlying = true;
                heart.countDeath = false;
            });
            // Both bosses are built after Coin and deathParticles, which their AddEnemy calls
            // read.
            Devil = BuildDevil();
            Politician = BuildPolitician();
        }

        // An enemy on layer 9 with plain values, a trigger box standing on its origin (none if
        // width is 0), a body that does not fall, a hit bar (its next child) and a placeholder skeleton.
        static T AddEnemy<T>(GameObject go, float hp, float speed, float width, float height, SkeletonData data, string animation, bool loop = true) where T : Enemy
        {
            // The Skull shot is placed on this same layer 9.
            go.layer = 9;
            T enemy = go.AddComponent<T>();
            enemy.maxHP = hp;
            enemy.movementSpeed = speed;
            enemy.rageLevel = 3;
            enemy.coinPrefab = Coin;
            enemy.deathParticles = deathParticles;
            // FlyingCoin, the werewolf and the meteor pass width 0 and add their own colliders
            // afterwards.
            if (width > 0)
                Make.Box(go, width, height, true, 0, height / 2);
            go.AddComponent<Rigidbody2D>().gravityScale = 0;
            // With height 0 the bar still sits 0.3 above the origin.
            enemy.HPBarBG = Make.Image("HP Bar BG", go.transform, 0, height + 0.3f);
            enemy.HPBar = Make.Image("HP Bar", enemy.HPBarBG.transform);
            // Only the meteor passes null: it is drawn with a sprite instead of a skeleton.
            if (data != null)
                Make.Skeleton(go, data, animation, loop);
            return enemy;
        }

        // A walker that attacks once it reaches attackPosition.
        static T AddWalker<T>(GameObject go, float hp, int damage, float attackPosition, float speed, float width, float height, SkeletonData data, string walk = "WALK") where T : Enemy
        {
            T enemy = AddEnemy<T>(go, hp, speed, width, height, data, walk);
            enemy.damage = damage;
            enemy.attackPosition = attackPosition;
            enemy.attackDelay = 1.5f;
            enemy.canBePushed = true;
            enemy.coinsAmount = (int)hp + 5;
            enemy.xp = (int)hp / 5 + 1;
            enemy.bonusHP = hp / 2;
            return enemy;
        }

        // Placeholder skeleton data: a root bone and animations given as
        // "NAME DURATION [EVENT TIME]...".
        internal static SkeletonData Data(params string[] animations)
        {
            var data = new SkeletonData();
            data.AddBone("root", null);
            foreach (string animation in animations)
            {
                string[] w = animation.Split(' ');
                var events = new List<(string, float)>();
                for (int i = 2; i + 1 < w.Length; i += 2)
                    events.Add((w[i], float.Parse(w[i + 1], CultureInfo.InvariantCulture)));
                data.AddAnimation(w[0], float.Parse(w[1], CultureInfo.InvariantCulture), events.ToArray());
            }
            return data;
        }

        // Attachments named name under each skin, for a slot showing attachment name in the setup pose.
        static void Slot(SkeletonData data, string slot, string bone, string name, params string[] skins)
        {
            data.AddSlot(slot, bone, name);
            foreach (string skin in skins)
                data.AddSkin(skin).SetAttachment(slot, name, new RegionAttachment(skin + " " + slot));
        }

        static void AddShadow(string name, Transform parent) => Make.Obj(name, parent).AddComponent<SpriteRenderer>().sprite = Make.Sprite("shadow");

        // A shot that hurts the hero it touches: the hero reads its name.
        static GameObject EnemyShot(string name, int layer = 0) => Make.Prefab(name, go =>
        {
            go.layer = layer;
            go.AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
            go.AddComponent<Rigidbody2D>().gravityScale = 0;
            Make.Box(go, 0.3f, 0.3f, true);
        });

        // Four pieces thrown on death, each with a body.
        static GameObject[] Gibs(string name)
        {
            var gibs = new GameObject[4];
            for (int i = 0; i < 4; i++)
                gibs[i] = Make.Prefab(name + " " + (i + 1), go =>
                {
                    go.AddComponent<SpriteRenderer>().sprite = Make.Sprite(go.name);
                    go.AddComponent<Rigidbody2D>();
                });
            return gibs;
        }

        static GameObject BuildRat() => Make.Prefab("Rat", go =>
        {
            SkeletonData data = Data("WALK 0.6", "ATTACK 0.6 damageCharacter 0.3");
            Slot(data, "telo", "root", "telo", "RAGE", "NORMAL");
            foreach (string slot in new[] { "RAGE/noha1z", "RAGE/noha2z", "RAGE/noha3z", "RAGE/noha4z", "RAGE/chvost2", "RAGE/chovst3" })
                Slot(data, slot, "root", slot.Substring(5), "RAGE");
            // The arguments are 6 HP, damage 1, attack at x -6, speed 2 and a 1 by 1.5 box.
            var rat = AddWalker<Rat>(go, 6, 1, -6, 2, 1, 1.5f, data);
            rat.attackDelay = 1;
            // This can only be set after AddWalker, because the SkeletonAnimation is added inside
            // AddEnemy by Make.Skeleton.
            go.GetComponent<SkeletonAnimation>().initialSkinName = "RAGE";
        });

        static GameObject BuildMummy() => Make.Prefab("Mummy", go =>
            AddWalker<Mummy>(go, 15, 2, -6, 1, 0.8f, 1.8f, Data("WALK 1", "ATTACK 1 damageCharacter 0.5")));

        static GameObject BuildZombie() => Make.Prefab("Zombie", go =>
        {
            SkeletonData data = Data("WALK 1", "WALKD 1", "ATACK 1 damageCharacter 0.5", "ATACK2 1 damageCharacter 0.5", "DMG1 0.4", "DMG2 0.4", "DESTR 0.8 spawnLegs 0.3");
            data.AddBone("hlava", "root", 0, 1.6f);
            Slot(data, "hlava", "hlava", "hlava", "default");
            Slot(data, "sanka", "root", "sanka", "default");
            // The "_X" attachments exist only under RAGE and NORMAL, while the plain ones set up
            // above belong to the default skin.
            foreach (string skin in new[] { "RAGE", "NORMAL" })
                foreach (string slot in new[] { "hlava", "sanka" })
                    data.AddSkin(skin).SetAttachment(slot, slot + "_X", new RegionAttachment(skin + " " + slot + "_X"));
            // AddWalker derives a bonusHP of 20 from 40 HP; the line below replaces it.
            var zombie = AddWalker<Zombie>(go, 40, 2, -6, 1, 0.8f, 1.8f, data);
            // Little enough that the rage pumpkin is smashed before the zombie breaks down.
            zombie.bonusHP = 5;
            zombie.pumpkinExplosionFX = Make.ParticlesPrefab("Pumpkin Burst");
            zombie.pumpkinExplosionColor = new Color(1, 0.5f, 0);
            zombie.legsPrefab = Make.Prefab("Zombie Legs", legs => legs.AddComponent<SpriteRenderer>().sprite = Make.Sprite("zombie legs"));
            zombie.deathGibs = Gibs("Zombie Gib");
        });

        static GameObject BuildRifleZombie() => Make.Prefab("Rifle Zombie", go =>
        {
            SkeletonData data = Data("WALK 1", "ATACK 0.6 SHOOT 0.3", "DMG1 0.4");
            data.AddBone("SHOT_SPAWN", "root", -0.6f, 1.1f);
            // Its attack position of -2 is nearer than the -6 the other walkers use.
            var zombie = AddWalker<RifleZombie>(go, 20, 2, -2, 1, 0.8f, 1.8f, data);
            zombie.attackDelay = 2;
            zombie.projectilePrefab = EnemyShot("Rifle Bullet");
            zombie.deathGibs = Gibs("Rifle Zombie Gib");
        });

        static GameObject BuildRocketZombie() => Make.Prefab("Rocket Zombie", go =>
        {
            // RocketZombie bypasses AddWalker, so its coins, XP and damage are set by hand, and it
            // keeps no attackDelay or attackPosition of its own here.
            var rocket = AddEnemy<RocketZombie>(go, 4, 3, 1.2f, 0.6f, Data("FLY 1"), "FLY");
            rocket.damage = 5;
            rocket.isFlying = true;
            rocket.coinsAmount = 10;
            rocket.xp = 2;
        });

        static GameObject BuildSpider(GameObject mosquito) => Make.Prefab("Spider", go =>
        {
            // Damage 0 and a 2 wide box: the spider does its harm through the mosquitoes it
            // spawns.
            var spider = AddWalker<Spider>(go, 25, 0, -3, 1.2f, 2, 1.8f, Data("WALK 1", "IDLE 1", "WALK_BACK 1", "STEP_BACK 0.5"));
            spider.attackDelay = 4;
            spider.spawnPrefab = mosquito;
        });

        // A flyer that shoots at the lead hero from its "SHOT_SPAWN" bone.
        static T AddFlyer<T>(GameObject go, float hp, float speed, SkeletonData data, GameObject projectile) where T : Enemy
        {
            // The bone is added to the caller's data before AddEnemy hands that data to
            // Make.Skeleton, so the skeleton is built with it.
            data.AddBone("SHOT_SPAWN", "root", -0.4f, 0);
            T enemy = AddEnemy<T>(go, hp, speed, 0.8f, 0.6f, data, "FLY");
            enemy.isFlying = true;
            enemy.projectilePrefab = projectile;
            enemy.coinsAmount = 10;
            // Flyers keep their full HP as bonusHP, where walkers get half.
            enemy.bonusHP = hp;
            return enemy;
        }

        static GameObject BuildMosquito() => Make.Prefab("Mosquito", go =>
        {
            SkeletonData data = Data("FLY 0.5", "ATTACK 0.6 SHOOT 0.3", "DMG 0.3");
            Slot(data, "hlava_01", "root", "hlava", "default", "RAGE");
            Slot(data, "telo_01", "root", "telo", "default", "RAGE");
            Slot(data, "telo_02", "root", "telo_2", "default", "RAGE");
            AddFlyer<Mosquito>(go, 3, 2, data, EnemyShot("Blood Spit")).rageDeathColor = Color.red;
        });

        static GameObject BuildGargoyle() => Make.Prefab("Gargoyle", go =>
        {
            GameObject skull = EnemyShot("Skull", 9);
            // The Skull component is added to the prefab EnemyShot returns, so only this shot
            // carries it.
            skull.AddComponent<Skull>();
            AddFlyer<Gargoyle>(go, 8, 1, Data("FLY 0.6", "ATTACK 0.8 SHOOT 0.4"), skull);
        });

        static GameObject BuildWerewolf() => Make.Prefab("Werewolf", go =>
        {
            SkeletonData data = Data("CHODZA 1", "SKOK 0.5 JUMP 0.3", "PADANIE 0.5", "DOPAD 0.3", "UTOK 0.6 damageCharacter 0.3", "USKOK 0.5 jumpBack 0.2");
            data.AddBone("EYE", "root", 0.6f, 1.6f);
            // Width 0 skips AddEnemy's box; the two polygon triggers below are its colliders
            // instead.
            var wolf = AddWalker<Werewolf>(go, 30, 3, -6, 2, 0, 1.8f, data, "CHODZA");
            // It falls onto the floor line first: only a landing puts it on the ground, ready to leap.
            go.GetComponent<Rigidbody2D>().gravityScale = 1;
            wolf.canBePushed = false;
            wolf.jumpPosition = 1;
            wolf.standingCollider = go.AddComponent<PolygonCollider2D>();
            // The standing triangle is 1.2 wide at the feet and 1.8 tall; the jumping one spans 2
            // between heights 0.4 and 1.4.
            wolf.standingCollider.points = new[] { new Vector2(-0.6f, 0), new Vector2(0.6f, 0), new Vector2(0, 1.8f) };
            wolf.jumpingCollider = go.AddComponent<PolygonCollider2D>();
            wolf.jumpingCollider.points = new[] { new Vector2(-1, 0.4f), new Vector2(1, 0.4f), new Vector2(0, 1.4f) };
            wolf.standingCollider.isTrigger = wolf.jumpingCollider.isTrigger = true;
            wolf.tracerPrefab = Make.ParticlesPrefab("Werewolf Tracer");
            AddShadow("Werewolf Shadow", go.transform);
        });

        static GameObject BuildDevil() => Make.Prefab("Devil", go =>
        {
            // The shadow is added before AddEnemy here, while the werewolf's comes after its HP
            // bar.
            AddShadow("Devil Shadow", go.transform);
            // A 2 by 4 box puts the devil's HP bar at 4.3.
            var devil = AddEnemy<Devil>(go, 60, 2, 2, 4, Data("IDLE 1", "SPAWN_ENEMY 0.8 spawnEnemy 0.4", "JUMP_BACK 0.6 jumpBack 0.3",
                "ATTACK_1 0.8 spawnMeteors 0.4", "ATTACK_2 0.8 damageCharacter 0.4", "DEFLECT_STANCE_DOWN 1", "DEFLECT_STANCE_UP 1",
                "DEFLECT_UP 0.3", "DEFLECT_DOWN 0.3", "DEFLECT_DOWN_NEXT 0.3", "DEFLECT_UP_NEXT 0.3", "DEAD 1.5"), "IDLE");
            devil.attackPosition = 0;
            devil.coinsAmount = 100;
            devil.xp = 20;
            devil.spawnCloud = Make.ParticlesPrefab("Spawn Cloud");
            devil.laughter = Make.Clip("laughter", 2);
            devil.meteorPrefab = Make.Prefab("Meteor", meteor =>
            {
                meteor.AddComponent<SpriteRenderer>().sprite = Make.Sprite("meteor");
                // Width 0 and null data give a bare enemy; the box below is centred on the meteor,
                // unlike AddEnemy's boxes that stand on the origin.
                var m = AddEnemy<Meteor>(meteor, 2, 0, 0, 0, null, null);
                Make.Box(meteor, 0.8f, 0.8f, true);
                m.isFlying = true;
                m.coinsAmount = 0;
                m.countDeath = false;
            });
        });

        static GameObject BuildPolitician() => Make.Prefab("Politician", go =>
        {
            AddShadow("Politician Shadow", go.transform);
            var politician = AddEnemy<Politician>(go, 500, 2, 1, 2, Data("START_ENGINE 1", "WALK 1", "START_BAD 1", "FLY 1", "FLY_COIN 0.5",
                "WALK_COIN 0.5", "FREE_FALL 1"), "START_ENGINE");
            politician.attackPosition = -10;
            politician.rotationSpeed = 180;
            politician.coinsAmountDeath = 5;
            // The rotation point is 1 above the origin and gets its own gravity-free body.
            politician.rotationPoint = Make.Obj("Rotation Point", go.transform, 0, 1);
            politician.rotationPoint.AddComponent<Rigidbody2D>().gravityScale = 0;
            politician.jetpackFX = Make.Particles("Jetpack", go.transform);
            politician.jetpackFX.loop = true;
        });
    }

    public static partial class Scenes
    {
        // The angel that ends the boss fight, waiting above the screen until GameManager sends it down.
        public static Angel AddAngel(Transform parent)
        {
            // The angel starts at x -3, y 8.
            GameObject go = Make.Obj("Angel", parent, -3, 8);
            Angel angel = go.AddComponent<Angel>();
            angel.speed = 3;
            Make.Skeleton(go, Prefabs.Data("FLY 1", "FLY_STAY 1"), "FLY");
            return angel;
        }
    }
}
