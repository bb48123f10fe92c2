// Hero prefabs (ids 10 to 21), their projectiles and the level's shared prefabs.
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

        public static readonly int[] LevelXPTable = { 100, 200, 300, 400, 500, 600, 700, 800, 900 };
        public static readonly int[] UpgradePrices = { 50, 100, 150, 200, 300, 400, 500, 700, 900, 1200 };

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
        public static GameObject TextPrefab;

        static void BuildHeroes() { }
    }
}
