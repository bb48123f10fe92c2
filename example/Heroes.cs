// Hero prefabs (ids 10 to 21), their projectiles and the level's shared prefabs.
using System;
using Spine;
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        // Plain balance values, shared by the Garage's heroes and the level's hero prefabs.
        public struct Hero
        {
            public string name, className;
            public int price;
            public float maxHP, damage, attackDelay;
            public Color color;
        }

        // Index i is hero id 10 + i; the names hold the words the scripts test.
        public static readonly Hero[] HeroTable =
        {
            new Hero { name = "Soldier", className = "Rifleman", price = 0, maxHP = 30, damage = 2, attackDelay = 0.5f, color = new Color(0.2f, 0.6f, 1) },
            new Hero { name = "Doctor", className = "Alchemist", price = 500, maxHP = 25, damage = 2, attackDelay = 1.2f, color = new Color(0.3f, 1, 0.3f) },
            new Hero { name = "Archer", className = "Marksman", price = 800, maxHP = 25, damage = 3, attackDelay = 0.8f, color = new Color(0.6f, 0.4f, 0.2f) },
            new Hero { name = "RPG", className = "Demolisher", price = 1000, maxHP = 35, damage = 6, attackDelay = 1.5f, color = new Color(1, 0.5f, 0) },
            new Hero { name = "Knives", className = "Thrower", price = 1200, maxHP = 25, damage = 1, attackDelay = 0.6f, color = new Color(0.7f, 0.7f, 0.7f) },
            new Hero { name = "Artillery", className = "Bombardier", price = 1500, maxHP = 30, damage = 5, attackDelay = 1.4f, color = new Color(0.5f, 0.5f, 0) },
            new Hero { name = "Impaler", className = "Lancer", price = 1800, maxHP = 40, damage = 3, attackDelay = 0.9f, color = new Color(0.8f, 0, 0) },
            new Hero { name = "Bear", className = "Brawler", price = 2000, maxHP = 60, damage = 4, attackDelay = 1, color = new Color(0.5f, 0.3f, 0.1f) },
            new Hero { name = "Aghora", className = "Mystic", price = 2500, maxHP = 30, damage = 1, attackDelay = 2, color = new Color(0.6f, 0, 1) },
            new Hero { name = "Wizard", className = "Sorcerer", price = 3000, maxHP = 25, damage = 3, attackDelay = 1, color = new Color(0, 0.8f, 1) },
            new Hero { name = "Sniper", className = "Sharpshooter", price = 3500, maxHP = 25, damage = 8, attackDelay = 2, color = new Color(0.2f, 0.2f, 0.2f) },
            new Hero { name = "Gunner", className = "Heavy", price = 4000, maxHP = 45, damage = 1, attackDelay = 0.25f, color = new Color(1, 1, 0) },
        };

        /// <summary>
        /// Handed to each level's GameManager as its levelXPTable.
        /// </summary>
        public static readonly int[] LevelXPTable = { 100, 200, 300, 400, 500, 600, 700, 800, 900 };
        public static readonly int[] UpgradePrices = { 50, 100, 150, 200, 300, 400, 500, 700, 900, 1200 };

        /// <summary>
        /// Growth comes from the table's base values: per level 10 % of damage and 1 % of attack
        /// delay, per upgrade 20 % and 3 %; HP gains a fixed 2 and 3. The Sniper's damage 8 gives
        /// 0.8 and 1.6, its delay 2 gives 0.02 and 0.06. The index is the table index, hero id
        /// minus 10, and one outside the table throws.
        /// </summary>
        public static Stats AddStats(GameObject go, int index)
        {
            Hero hero = HeroTable[index];
            Stats stats = go.AddComponent<Stats>();
            stats.maxHP = hero.maxHP;
            stats.perLevelHP = 2;
            stats.perUpgradeHP = 3;
            stats.damage = hero.damage;
            stats.perLevelDamage = hero.damage * 0.1f;
            stats.perUpgradeDamage = hero.damage * 0.2f;
            stats.attackDelay = hero.attackDelay;
            stats.perLevelAttackDelay = hero.attackDelay * 0.01f;
            stats.perUpgradeAttackDelay = hero.attackDelay * 0.03f;
            stats.bulletSpeed = 20;
            stats.color = hero.color;
            return stats;
        }

        // Index i is hero id 10 + i, as GameManager.characters reads them.
        public static GameObject[] Heroes;
        /// <summary>
        /// The floating text GameManager shows, handed over as its textPrefab by each level.
        /// </summary>
        public static GameObject TextPrefab;

        /// <summary>
        /// Copied into every projectile Shot builds, so it has to exist before the first Shot call.
        /// </summary>
        static GameObject hitParticles;

        static void BuildHeroes()
        {
            hitParticles = Make.ParticlesPrefab("Hit Particles", 0.5f);
            TextPrefab = Make.Prefab("Moving Text", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<MovingText>();
                Make.Text("Text", go.transform);
            });
            // The mine is built first because the Orb's projectilesList holds it; the one bullet
            // prefab serves three heroes.
            GameObject bullet = Shot("Bullet"), mine = Shot("Mine", 1, p => p.speed = 8);
            // Entry i is the shot of hero i in HeroTable, so this array needs at least as many
            // entries as the table; the Soldier, Aghora and Gunner share the bullet.
            GameObject[] shots =
            {
                bullet,
                Shot("Potion", 1, p => { p.DoT = true; p.hitSound = Make.Clip("glass"); }),
                Shot("Arrow"),
                Shot("Rocket", 0, p =>
                {
                    p.homing = true;
                    p.hitSound = Make.Clip("explosion");
                    Make.Particles("Rocket Trail", p.transform);
                    Make.Particles("Rocket Smoke", p.transform);
                }),
                Shot("Knife"),
                Shot("Shell", 0, p => p.AoE = true),
                Shot("Spear", 0, p => p.penetration = true, 1),
                Shot("Claw", 0, p => { p.AoE = true; p.transform.localScale = new Vector3(5, 1, 1); }),
                bullet,
                Shot("Orb", 0, p => p.projectilesList = new[] { mine }),
                Shot("Sniper", 0, p => { p.penetration = true; Make.Particles("Sniper Trail", p.transform); }),
                bullet,
            };
            GameObject bulletCase = Make.Prefab("Bullet Case", go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Make.Sprite("case");
                go.AddComponent<Rigidbody2D>();
            });
            Heroes = new GameObject[HeroTable.Length];
            for (int i = 0; i < Heroes.Length; i++)
                Heroes[i] = HeroPrefab(i, shots[i], HeroTable[i].name == "Gunner" ? bulletCase : null);
        }

        // A hero projectile: a trigger box on a body that falls only when given gravity.
        static GameObject Shot(string name, float gravity = 0, Action<Projectile> setup = null, float width = 0.5f) => Make.Prefab(name, go =>
        {
            go.AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
            go.AddComponent<Rigidbody2D>().gravityScale = gravity;
            Make.Box(go, width, 0.3f, true);
            Projectile projectile = go.AddComponent<Projectile>();
            projectile.hitParticles = hitParticles;
            setup?.Invoke(projectile);
        });

        // Children: 0 the body (hidden on death), 1 the shadow, 2 the HP bar, 3 the heal particles.
        // The skeleton's SHOT (track 1) raises the events the hero fires on; the others fire as
        // the aim update turns the body.
        static GameObject HeroPrefab(int index, GameObject shot, GameObject bulletCase)
        {
            string name = HeroTable[index].name;
            bool aghora = name == "Aghora";
            // The skeleton data is built once, outside the prefab's setup, and that one object is
            // handed to Make.Skeleton.
            var data = new SkeletonData(name);
            data.AddBone("telo", null, 0, 1);
            // Aghora's weapon bone is turned by -120, and its character below gets an angleOffset
            // of 120 and an idleAngleOffset of -30.
            data.AddBone("zbran", "telo", 0.3f, -0.1f, aghora ? -120 : 0);
            // The spawn point is 0.5 along the weapon, which itself is 0.3 right of and 0.1 below
            // the body bone.
            data.AddBone("STRELA_SPAWN", "zbran", 0.5f, 0);
            data.AddAnimation("WALK", 0.8f);
            data.AddAnimation("STAY_ATTACK", 0.8f);
            data.AddAnimation("UP", 1);
            data.AddAnimation("UVOD_ANIM", 1.5f, ("SHOOT", 0.75f));
            data.AddAnimation("UVOD_ANIM_02", 1.5f, ("SHOOT", 0.75f));
            data.AddAnimation("MELEE", 0.3f, ("HIT", 0.1f));
            // Aghora's SHOT fires startLaser and stopLaser, the Bear's HIT; the Doctor, Archer,
            // Artillery and Wizard fire SHOOT, and the rest have no event on SHOT.
            if (aghora)
                data.AddAnimation("SHOT", 1.2f, ("startLaser", 0.05f), ("stopLaser", 1));
            else if (name == "Bear")
                data.AddAnimation("SHOT", 0.3f, ("HIT", 0.1f));
            else if (name == "Doctor" || name == "Archer" || name == "Artillery" || name == "Wizard")
                data.AddAnimation("SHOT", 0.3f, ("SHOOT", 0.1f));
            else
                data.AddAnimation("SHOT", 0.3f);
            return Make.Prefab(name, go =>
            {
                Make.Skeleton(go, data, "WALK");
                Character character = go.AddComponent<Character>();
                AddStats(go, index);
                go.AddComponent<AudioSource>();
                // A 1 by 2 trigger box raised 0.8 above the origin; the HP bar sits at 2.3.
                Make.Box(go, 1, 2, true, 0, 0.8f);
                Make.Obj("Body", go.transform).AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
                Make.Obj("Shadow", go.transform).AddComponent<SpriteRenderer>().sprite = Make.Sprite("shadow");
                character.HPBarBG = Make.Image("HP Bar BG", go.transform, 0, 2.3f);
                character.HPBar = Make.Image("HP Bar", character.HPBarBG.transform);
                Make.Particles("Heal", go.transform);
                // The table's float HP is truncated to an int here, while AddStats copies it
                // unchanged into Stats.
                character.maxHP = (int)HeroTable[index].maxHP;
                character.bulletPrefab = shot;
                character.bulletCasePrefab = bulletCase;
                // The Doctor's potion is thrown at 9, and its gravity of 1 bends it into an arc;
                // every other hero fires at 20.
                character.bulletSpeed = name == "Doctor" ? 9 : 20;
                character.angleOffset = aghora ? 120 : 0;
                character.idleAngleOffset = aghora ? -30 : 0;
                character.aimDownDelay = 0.5f;
                character.shotSound = Make.Clip("shot");
                character.deathSound = Make.Clip("death");
            });
        }
    }
}
