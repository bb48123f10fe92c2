// Enemy prefabs of every kind, the bosses, coins and hearts.
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        // A dropped coin: PickUp with its shadow (child 0), a solid circle that lies on the ground,
        // and the flying coin it can turn into.
        public static GameObject Coin, FlyingCoin;
        // The order of Spawner.enemiesData: 0 Rat, 1 Mummy, 2 Zombie, 3 RifleZombie, 4 RocketZombie,
        // 5 Spider, 6 Mosquito, 7 Gargoyle, 8 Werewolf.
        public static GameObject[] EnemyKinds;
        public static GameObject Heart, Politician, Devil;

        static void BuildEnemies()
        {
            Coin = Make.Prefab("Coin", go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Make.Sprite("coin");
                go.AddComponent<CircleCollider2D>().radius = 0.2f;
                go.AddComponent<Rigidbody2D>();
                PickUp pickUp = go.AddComponent<PickUp>();
                pickUp.amount = 10;
                pickUp.shadow = Make.Obj("Coin Shadow", go.transform, 0, -0.2f);
                pickUp.shadow.AddComponent<SpriteRenderer>().sprite = Make.Sprite("shadow");
            });
        }
    }
}
