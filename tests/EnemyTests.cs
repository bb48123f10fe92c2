/*
 * Drives whole levels through the Play harness and checks enemy behaviour only from outside:
 * animation names, positions, HP bar scales, pickups, particle names and the lines the harness
 * writes to its output. Tests start a level, most of them with preference strings, then hand Until
 * a condition that ORs what it sees into flags, so a behaviour seen on any one check stays
 * counted. Some calls also pass a lambda that builds a message from those flags. The helpers read
 * a component's Spine animation, skeleton and HP bar scale, and Track turns destroyed projectiles
 * into hits on a hero. Each test ends with NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Reads the animation name from the SkeletonAnimation on the same object; the tests
        /// compare it with the game's fixed animation names to follow each unit's state.
        /// </summary>
        static string Anim(Component c) => c.GetComponent<SkeletonAnimation>().AnimationName;

        static Spine.Skeleton Skeleton(Component c) => c.GetComponent<SkeletonAnimation>().skeleton;

        /// <summary>
        /// The tests treat an x scale of 1 as a full bar and a lower value as damage taken.
        /// </summary>
        static float Bar(Component hpBar) => hpBar.transform.localScale.x;

        /// <summary>
        /// True when any Text shows exactly this string; used for the floating '+amount' labels.
        /// </summary>
        static bool Shown(string text) => All<Text>().Any(t => t.text == text);

        // Follows the bodies whose names start with one of the names, and adds to hits the names of
        // those that vanished where the hero stands.
        static void Track(Dictionary<GameObject, Vector3> seen, HashSet<string> hits, Character hero, params string[] names)
        {
            Vector3 at = hero.transform.position;
            // Vanished bodies are checked before the current ones are recorded, so a body first
            // recorded on this call can count only on a later one; each vanished entry is dropped
            // whether it hit or not.
            foreach (var body in seen.ToArray())
                if (!body.Key)
                {
                    // Uses the position recorded on an earlier call. Example: hero at (-5, -3) and
                    // a Skull last seen at (-4, -2): the x gap is 1, which is under 2, and -2 lies
                    // between -4 and 0, so "Skull" is added; names.First finds a prefix because
                    // only matching bodies are ever recorded.
                    if (Math.Abs(body.Value.x - at.x) < 2 && body.Value.y > at.y - 1 && body.Value.y < at.y + 3)
                        hits.Add(names.First(n => body.Key.name.StartsWith(n)));
                    seen.Remove(body.Key);
                }
            // Refreshed on every call, so the check above always sees the last position a body had
            // before it vanished.
            foreach (Rigidbody2D body in All<Rigidbody2D>())
                if (names.Any(n => body.name.StartsWith(n)))
                    seen[body.gameObject] = body.transform.position;
        }

        /// <summary>
        /// Counts output lines equal to line after trimming, so '\r' endings and indentation don't
        /// matter; used to check that a line was printed exactly once.
        /// </summary>
        static int Lines(Play play, string line) => play.output.ToString().Split('\n').Count(l => l.Trim() == line);

        [Fact]
        public void OnTheFirstPlayTheDevilSummonsThreeRatsJumpsAwayAndTheWavesBegin()
        {
            // No preference strings are given, which is the first-play case this test is about.
            var play = Level(1);
            Spawner spawner = Play.Find<Spawner>();
            Until(play, () => Play.Find<Devil>() != null, 2);
            Devil devil = Play.Find<Devil>();
            // The devil's music must have been announced exactly once by the time the devil
            // appears.
            Assert.Equal(1, Lines(play, "music: devil"));
            var rats = new HashSet<Rat>();
            var animations = new HashSet<string>();
            float highest = -10;
            // Until the devil is gone, gathers every rat ever present, the devil's animations and
            // its highest y; while the spawner runs, the devil may only be in JUMP_BACK.
            Until(play, () =>
            {
                rats.UnionWith(All<Rat>());
                if (devil)
                {
                    animations.Add(Anim(devil));
                    highest = Math.Max(highest, devil.transform.position.y);
                    Assert.True(!spawner.spawning || Anim(devil) == "JUMP_BACK");
                }
                return !devil;
            }, 15);
            // Three distinct rats over the whole intro, not necessarily three alive at once.
            Assert.Equal(3, rats.Count);
            Assert.Superset(new HashSet<string> { "IDLE", "SPAWN_ENEMY", "JUMP_BACK" }, animations);
            Assert.True(highest > 0, "it jumps away");
            // Replace strips '\r' so the expected tail holds on any line ending: the devil music
            // and then the waves music must be the last two lines.
            Assert.EndsWith("music: devil\nmusic: waves\n", play.output.ToString().Replace("\r", ""));
            Assert.True(spawner.spawning);
            play.NoErrors();
        }

        [Fact]
        public void RatsAndMummiesWalkUpBiteTheLeadHeroShowTheirHitBarsAndDropCoins()
        {
            var play = Level(1, "Plays=3", "Owned=1017", "Squad=17");
            Character bear = Play.Find<Character>();
            float bearBar = 1;
            bool ratBit = false, mummyBit = false, coinDropped = false, barShown = false, barHidden = false;
            // An attacking enemy must stand at or before its attack position, and a biting rat
            // must wear the NORMAL skin with no RAGE attachment.
            Until(play, () =>
            {
                foreach (Enemy e in All<Enemy>())
                    if (Anim(e) == "ATTACK")
                    {
                        Assert.True(e.transform.position.x <= e.attackPosition);
                        ratBit |= e is Rat;
                        mummyBit |= e is Mummy;
                        if (e is Rat)
                        {
                            Assert.Equal("NORMAL", Skeleton(e).Skin.Name);
                            Assert.Null(Skeleton(e).FindSlot("RAGE/noha1z").Attachment);
                        }
                    }
                coinDropped |= All<PickUp>().Length > 0;
                // A bar partly down with its background faded above half alpha counts as shown; a
                // full bar with a background at zero alpha counts as hidden, and both must be seen
                // on some enemy.
                barShown |= All<Enemy>().Any(e => Bar(e.HPBar) < 1 && Bar(e.HPBar) > 0 && e.HPBarBG.crossFadeColor.a > 0.5f);
                barHidden |= All<Enemy>().Any(e => Bar(e.HPBar) == 1 && e.HPBarBG.crossFadeColor.a == 0);
                // Keeps the lowest bar of the Character found at the start, so any bite leaves a
                // value below 1.
                bearBar = Math.Min(bearBar, Bar(bear.HPBar));
                return ratBit && mummyBit && coinDropped && barShown && barHidden && bearBar < 1;
            }, 30, () => $"{ratBit} {mummyBit} {coinDropped} {barShown} {barHidden} {bearBar}");
            play.NoErrors();
        }

        [Fact]
        public void InRageZombiesWearPumpkinsAndFallApartIntoLegsAndGibsRatsChangeSkinAndMosquitoesSplit()
        {
            var play = Level(3, "Plays=3", "Level=3");
            Spawner spawner = Play.Find<Spawner>();
            // Sets the spawner's level by hand and spawns a rat at a fixed spot, so the RAGE rat
            // can be checked without waiting for a wave.
            spawner.SetLevel(2);
            spawner.SpawnRat(new Vector3(8, -3.85f));
            // After the short wait the rat must wear the RAGE skin, carry the RAGE attachment and
            // have a maxHP of 9.
            play.Do("wait 0.1");
            Rat rat = Play.Find<Rat>();
            Assert.Equal("RAGE", Skeleton(rat).Skin.Name);
            Assert.NotNull(Skeleton(rat).FindSlot("RAGE/noha1z").Attachment);
            Assert.Equal(9, rat.maxHP);
            Until(play, () => Play.Find<Zombie>(), 10);
            play.Do("wait 0.1");
            Zombie zombie = Play.Find<Zombie>();
            Assert.Equal(45, zombie.maxHP);
            Assert.Equal("RAGE hlava_X", Skeleton(zombie).FindSlot("hlava").Attachment.Name);
            Until(play, () => Play.Find<Mosquito>(), 10);
            play.Do("wait 0.1");
            Mosquito mosquito = Play.Find<Mosquito>();
            Assert.Equal(6, mosquito.maxHP);
            Assert.Equal("RAGE hlava_01", Skeleton(mosquito).FindSlot("hlava_01").Attachment.Name);
            // 100 damage is far above the mosquito's 6 HP; afterwards exactly two mosquitoes that
            // cannot breed, each with 6 HP, must be within 1 unit of where it was.
            mosquito.TakeDamage(100, false);
            play.Do("wait 0.1");
            Assert.Equal(2, All<Mosquito>().Count(m => !m.canBreed && m.maxHP == 6 && Vector3.Distance(m.transform.position, mosquito.transform.position) < 1));

            bool burst = false, legs = false, crawled = false;
            Vector3 last = zombie.transform.position;
            // Follows the zombie until it is gone, noting a pumpkin burst particle, legs moved
            // under Ground Objects and the WALKD animation, and keeping its last position for the
            // pickup check.
            Until(play, () =>
            {
                burst |= All<ParticleSystem>().Any(p => p.name == "Pumpkin Burst(Clone)");
                legs |= Game.Find("Zombie Legs(Clone)")?.transform.parent?.name == "Ground Objects";
                if (zombie)
                {
                    crawled |= Anim(zombie) == "WALKD";
                    last = zombie.transform.position;
                }
                return !zombie;
            }, 30);
            Assert.True(burst && legs && crawled, $"{burst} {legs} {crawled}");
            // Four different gib names must exist among the bodies, and a pickup must lie within 3
            // units of where the zombie was last seen.
            string[] gibs = All<Rigidbody2D>().Select(b => b.name).Where(n => n.StartsWith("Zombie Gib")).ToArray();
            Assert.Equal(4, gibs.Distinct().Count());
            Assert.Contains(All<PickUp>(), p => Vector3.Distance(p.transform.position, last) < 3);
            play.NoErrors();
        }

        [Fact]
        public void SpidersReleaseMosquitoesThatSpitAtTheLeadHeroAndRocketZombiesLoopAndDiveIntoIt()
        {
            var play = Level(4, "Plays=3", "Level=4");
            Character soldier = Play.Find<Character>();
            var seen = new Dictionary<GameObject, Vector3>();
            var hits = new HashSet<string>();
            float top = -10;
            bool spiderStopped = false, released = false;
            Until(play, () =>
            {
                // Counts a blood spit or a rocket zombie that vanished near the soldier; the loop
                // ends only when both names are in hits.
                Track(seen, hits, soldier, "Blood Spit", "Rocket Zombie");
                // Append keeps the running maximum when no rocket zombie exists, since Max over
                // top alone returns top.
                top = All<RocketZombie>().Select(r => r.transform.position.y).Append(top).Max();
                foreach (Spider spider in All<Spider>())
                    spiderStopped |= spider.transform.position.x <= spider.attackPosition && Anim(spider) == "IDLE";
                released |= spiderStopped && All<Mosquito>().Any(m => !m.countDeath);
                return spiderStopped && released && hits.Count == 2;
            }, 30, () => $"{spiderStopped} {released} {string.Join(",", hits)}");
            Assert.True(top > 7, "the rockets loop up out of sight before they dive");
            Assert.True(Bar(soldier.HPBar) < 1);
            // The rocket zombie achievement must have been reported in the output.
            Assert.Contains("achievement: ACHIEVEMENT_ID_ROCKET_ZOMBIE", play.output.ToString());
            play.NoErrors();
        }

        [Fact]
        public void WerewolvesLeapInBiteAndJumpBackRifleZombiesShootFromTheirLineAndGargoylesThrowSkulls()
        {
            var play = Level(6, "Plays=3", "Level=6", "Owned=1017", "Squad=17");
            Character bear = Play.Find<Character>();
            // A gargoyle is spawned at (9, 1) so skulls get thrown at the squad during the level.
            Play.Find<Spawner>().SpawnGargoyle(new Vector3(9, 1));
            var seen = new Dictionary<GameObject, Vector3>();
            var hits = new HashSet<string>();
            bool leapt = false, bit = false, jumpedBack = false, shotFromLine = false;
            float bar = 1;
            Until(play, () =>
            {
                Track(seen, hits, bear, "Rifle Bullet", "Skull");
                foreach (Werewolf wolf in All<Werewolf>())
                {
                    // Leaps and jump-backs count only above y -2, and a jump-back only once a bite
                    // has been seen.
                    leapt |= Anim(wolf) == "SKOK" && wolf.transform.position.y > -2;
                    jumpedBack |= bit && Anim(wolf) == "USKOK" && wolf.transform.position.y > -2;
                    // During UTOK the wolf must be left of its attack position, and a drop in the
                    // bear's bar against the previous check counts as the bite.
                    if (Anim(wolf) == "UTOK")
                    {
                        Assert.True(wolf.transform.position.x < wolf.attackPosition);
                        bit |= Bar(bear.HPBar) < bar;
                    }
                }
                // Updated after the wolves are checked, so the comparison above uses the previous
                // check's value: 0.8 then 0.7 counts as a bite, 0.7 twice does not.
                bar = Bar(bear.HPBar);
                foreach (RifleZombie zombie in All<RifleZombie>())
                    shotFromLine |= Anim(zombie) == "ATACK" && zombie.transform.position.x <= zombie.attackPosition;
                return leapt && bit && jumpedBack && shotFromLine && hits.Count == 2;
            }, 30, () => $"{leapt} {bit} {jumpedBack} {shotFromLine} {string.Join(",", hits)}");
            // Killing every werewolf must leave no Werewolf Tracer particle behind.
            foreach (Werewolf wolf in All<Werewolf>())
                wolf.TakeDamage(1000, false);
            play.Do("wait 0.1");
            Assert.DoesNotContain(All<ParticleSystem>(), p => p.name.StartsWith("Werewolf Tracer"));
            play.NoErrors();
        }

        [Fact]
        public void DroppedCoinsLieScrollIntoTheSquadAndCountWhileShotDiamondsPayAtOnceAndShotHeartsHeal()
        {
            var play = Level(1, "Plays=6", "Owned=1017", "Squad=1710", "Coins=0");
            Character bear = All<Character>().Single(c => c.name.StartsWith("Bear"));
            // 10 damage first, so a shot heart has something to heal.
            bear.TakeDamage(10);
            PickUp coin = null;
            float coinX = 0, bearBar = 1;
            int coinsBefore = 0;
            bool scrolledIn = false, diamondPaid = false, healed = false;
            Until(play, () =>
            {
                // Aims at the first flying coin whose collider is on, else at a heart left of x 8,
                // else releases; Invariant formatting writes the coordinates with a dot whatever
                // the culture.
                Enemy target = All<FlyingCoin>().FirstOrDefault(d => d.GetComponent<Collider2D>().enabled) ?? (Enemy)All<Heart>().FirstOrDefault(h => h.transform.position.x < 8);
                play.Do(target ? FormattableString.Invariant($"aim {target.transform.position.x} {target.transform.position.y}") : "release");
                int coins = int.Parse(Play.Text("Coins"));
                // The object cast skips any overloaded ==, so this branch runs only until a coin
                // is chosen, and a chosen coin that is later destroyed goes to the branches below;
                // the choice is a pickup at rest below y -3.5, and coinsBefore is refreshed on
                // each try.
                if ((object)coin == null)
                {
                    coin = All<PickUp>().FirstOrDefault(p => p.GetComponent<Rigidbody2D>().velocity == Vector2.zero && p.transform.position.y < -3.5f);
                    coinX = coin ? coin.transform.position.x : 0;
                    coinsBefore = coins;
                }
                else if (coin)
                {
                    // A lying coin may only move left, or stay put while the background is not
                    // scrolling.
                    Assert.True(coin.transform.position.x < coinX || coin.transform.position.x == coinX && !Play.Find<BGManager>().scrolling);
                    coinX = coin.transform.position.x;
                }
                else if (!scrolledIn)
                {
                    // Once the coin is gone, the count must have risen by at least its amount and
                    // a '+amount' label must be shown: amount 5 taken from 12 coins needs at least
                    // 17 and '+5'.
                    Assert.True(coins >= coinsBefore + coin.amount && Shown("+" + coin.amount));
                    scrolledIn = true;
                }
                // A '+50' label together with at least 50 coins counts as the diamond's payment.
                diamondPaid |= Shown("+50") && coins >= 50;
                // Any rise of the bear's bar from one check to the next counts as healing.
                healed |= Bar(bear.HPBar) > bearBar;
                bearBar = Bar(bear.HPBar);
                return scrolledIn && diamondPaid && healed;
            }, 20, () => $"{scrolledIn} {diamondPaid} {healed}");
            play.NoErrors();
        }

        [Fact]
        public void PoliticianWalksInTakesOffDropsACoinPerHundredDamageAndEscapesUpwardSoTheWavesResume()
        {
            var play = Level(1, "Plays=3", "Owned=1017", "Squad=17");
            Spawner spawner = Play.Find<Spawner>();
            // Spawning the politician must switch the music and stop the spawner.
            spawner.SpawnPolitician();
            play.Do("wait 0.1");
            Politician politician = Play.Find<Politician>();
            Assert.Contains("music: politician", play.output.ToString());
            Assert.False(spawner.spawning);
            Until(play, () => Anim(politician) == "WALK", 5);
            int coins = All<PickUp>().Length;
            // 99 damage drops no coin; one more makes 100, which must drop exactly one and switch
            // the animation to WALK_COIN.
            politician.TakeDamage(99, false);
            play.Do("wait 0.1");
            Assert.Equal(coins, All<PickUp>().Length);
            politician.TakeDamage(1, false);
            play.Do("wait 0.1");
            Assert.Equal(coins + 1, All<PickUp>().Length);
            Assert.Equal("WALK_COIN", Anim(politician));
            var animations = new HashSet<string>();
            float lastY = 0;
            bool jetpack = false;
            // Records animations, height and jetpack state until the politician object is gone;
            // lastY keeps its height at the last check.
            Until(play, () =>
            {
                if (!politician)
                    return true;
                animations.Add(Anim(politician));
                lastY = politician.transform.position.y;
                jetpack |= politician.jetpackFX.isPlaying;
                return false;
            }, 40);
            Assert.Superset(new HashSet<string> { "WALK", "START_ENGINE", "START_BAD", "FLY" }, animations);
            Assert.True(jetpack && lastY > 4.5f, "it flies off upward on its jetpack");
            // An escape must not report the politician achievement, and the waves music must
            // follow the politician music as the last two lines.
            Assert.DoesNotContain("YOUR_POLITICIAN_ACHIEVEMENT_ID", play.output.ToString());
            Assert.EndsWith("music: politician\nmusic: waves\n", play.output.ToString().Replace("\r", ""));
            Assert.True(spawner.spawning);
            play.NoErrors();
        }

        [Fact]
        public void APoliticianTakesOffWhenEnemiesThatCameAfterHimHoldUpTheSquad()
        {
            var play = Level(1, "Plays=3");
            Spawner spawner = Play.Find<Spawner>();
            spawner.SpawnPolitician();
            play.Do("wait 0.1");
            Politician politician = Play.Find<Politician>();
            Until(play, () => Anim(politician) == "WALK", 5);
            // A rat spawned at x 0.5 after the politician must stop the scrolling and make the
            // politician start its engine within a tenth of a second.
            spawner.SpawnRat(new Vector3(0.5f, -3.85f));
            play.Do("wait 0.1");
            Assert.False(Play.Find<BGManager>().scrolling);
            Assert.Equal("START_ENGINE", Anim(politician));
            play.NoErrors();
        }

        [Fact]
        public void PoliticianKilledBurstsIntoCoinsAndTheWavesResume()
        {
            var play = Level(1, "Plays=3");
            Spawner spawner = Play.Find<Spawner>();
            spawner.SpawnPolitician();
            // Two seconds let the politician get going before 1000 damage kills it outright.
            play.Do("wait 2");
            int coins = All<PickUp>().Length;
            Play.Find<Politician>().TakeDamage(1000, false);
            play.Do("wait 0.1");
            Assert.Null(Play.Find<Politician>());
            // Death must drop exactly six pickups, report the achievement and leave the waves
            // music as the last line.
            Assert.Equal(coins + 6, All<PickUp>().Length);
            Assert.Contains("achievement: YOUR_POLITICIAN_ACHIEVEMENT_ID", play.output.ToString());
            Assert.EndsWith("music: waves\n", play.output.ToString().Replace("\r", ""));
            Assert.True(spawner.spawning);
            play.NoErrors();
        }

        [Fact]
        public void FromTheFifthPlayTheDevilFightsWithSummonsMeteorsAndTongueDeflectsAndDiesIntoTheAngelEnding()
        {
            var play = Level(7, "Plays=5", "Level=7", "Owned=101112", "Squad=101112");
            // The long limit covers the waves played before the devil appears.
            Until(play, () => Play.Find<Devil>() != null, 240);
            Devil devil = Play.Find<Devil>();
            GameManager game = Play.Find<GameManager>();
            var animations = new HashSet<string>();
            bool summoned = false, meteors = false, deflected = false;
            float leadBar = 1;
            string before = "";
            Until(play, () =>
            {
                // now and then hold the devil's animation at this check and at the previous one.
                string now = Anim(devil), then = before;
                before = now;
                animations.Add(now);
                summoned |= All<Gargoyle>().Length > 0;
                meteors |= All<Meteor>().Length > 0;
                // The lead hero's lowest bar during ATTACK_2 shows whether the tongue hit it.
                if (now == "ATTACK_2")
                    leadBar = Math.Min(leadBar, Bar(game.player.HPBar));
                // Only when DEFLECT shows on two checks in a row is 5 damage dealt, and it must
                // leave the bar unchanged; deflected stops it from being tried again.
                if (now.Contains("DEFLECT") && then.Contains("DEFLECT") && !deflected)
                {
                    float bar = Bar(devil.HPBar);
                    devil.TakeDamage(5, false);
                    Assert.Equal(bar, Bar(devil.HPBar));
                    deflected = true;
                }
                return now == "DEAD";
            }, 40);
            Assert.True(summoned && meteors && deflected);
            Assert.Superset(new HashSet<string> { "SPAWN_ENEMY", "ATTACK_1", "ATTACK_2", "DEAD" }, animations);
            Assert.True(leadBar < 1, "the tongue hurts the lead hero");
            // When the devil dies, ShowWho must be 1 and the digits of Char10 after its sixth
            // character must exceed 1000; the value is kept to compare later.
            Assert.Equal("1", Pref("ShowWho"));
            string saved = Pref("Char10");
            Assert.True(int.Parse(saved.Substring(6)) > 1000, "the run's XP is saved as the devil dies");
            Assert.Contains("achievement: ACHIEVEMENT_ID_DEVIL", play.output.ToString());
            Assert.EndsWith("music: win\n", play.output.ToString().Replace("\r", ""));

            Angel angel = Play.Find<Angel>();
            // After the angel reaches phase 2, every enemy left must be the devil; Assert.All also
            // passes when none are left.
            Until(play, () => angel.phase == 2, 5);
            play.Do("wait 0.1");
            Assert.All(All<Enemy>(), e => Assert.Same(devil, e));
            // Once every character plays UP and Level becomes 8, the stars must be shown and
            // ShowWho and Char10 must still hold the values they had at the devil's death.
            Until(play, () => All<Character>().All(c => Anim(c) == "UP"), 9);
            Until(play, () => Pref("Level") == "8", 3);
            Assert.True(game.stars.activeInHierarchy);
            Assert.Equal("1", Pref("ShowWho"));
            Assert.Equal(saved, Pref("Char10"));
            play.NoErrors();
        }
    }
}
