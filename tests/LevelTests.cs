/*
 * Drives whole levels in process through the Play helper. Each test builds a save as PlayerPrefs
 * strings, boots the game and clicks through to "Scene N" with Level, then advances simulated time
 * with waits or with Until polls in 0.1 s steps. Checks read back live scene objects found by type
 * or name prefix, on-screen texts, the captured host output and the prefs the game writes. Each
 * test ends with NoErrors, so any error the game logged fails it even when every other assertion
 * passed.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Three earlier plays are saved, and the squad is also saved as the owned set, so each
        /// squad member counts as bought. Extra "Key=Value" entries follow. Hero codes take two
        /// digits each, so "101112" is heroes 10, 11 and 12.
        /// </summary>
        static string[] Save(string squad, params string[] more) => new[] { "Plays=3", "Squad=" + squad, "Owned=" + squad }.Concat(more).ToArray();

        /// <summary>
        /// Leaves out FlyingCoin and Heart objects, so counts and type checks see only the fighting
        /// creatures.
        /// </summary>
        static Enemy[] Enemies() => Object.FindObjectsOfType<Enemy>().Where(e => !(e is FlyingCoin) && !(e is Heart)).ToArray();

        /// <summary>
        /// Matches by name prefix, so spawned copies such as "Bullet(Clone)" count as "Bullet".
        /// </summary>
        static T[] All<T>(string name) where T : Component => Object.FindObjectsOfType<T>().Where(c => c.name.StartsWith(name)).ToArray();

        /// <summary>
        /// Remembers how long the output is before running show and searches only the text appended
        /// after that. A dump from an earlier poll therefore can never satisfy a later Until.
        /// </summary>
        static bool Shown(Play play, string text)
        {
            int from = play.output.ToString().Length;
            play.Do("show");
            return play.output.ToString().Substring(from).Contains(text);
        }

        /// <summary>
        /// Single throws unless exactly one Character name starts with the prefix, so a missing or
        /// doubled hero fails here.
        /// </summary>
        static Character Hero(string name) => Object.FindObjectsOfType<Character>().Single(c => c.name.StartsWith(name));

        [Fact]
        public void TheSquadComesFromTheSaveWithUpgradesLevelsLightsAndAttackLine()
        {
            var play = Level(1, Save("101112", "Char12=1013101150"));
            Character archer = Hero("Archer"), doctor = Hero("Doctor"), soldier = Hero("Soldier");
            // The first squad code (10, the soldier) stands in front at the right, and later codes
            // fall in behind it to the left.
            Assert.Equal(new[] { -8.2f, -6.25f, -4.4f }, new[] { archer, doctor, soldier }.Select(c => c.transform.position.x));
            // Only the archer has a saved record (Char12). The doctor has none and keeps the plain
            // 25.
            Assert.Equal(25 + 2 + 3 * 3, archer.maxHP);
            Assert.Equal(25, doctor.maxHP);
            Assert.Equal(soldier.transform.position.x, soldier.deathLight.transform.position.x);
            // Each hero has its own death light, placed at its x as checked for the soldier above.
            Assert.Equal(3, new[] { archer, doctor, soldier }.Select(c => c.deathLight).Distinct().Count());
            Assert.Equal(3.6f, Play.Find<Spawner>().attackPosition, 3);
            play.NoErrors();
        }

        [Fact]
        public void KeyFFinishesTheLevelWithStarsCoinsLevelRateAndXPSaved()
        {
            // Char11 starts with a record ending 9999. The last checks show it is written back
            // unchanged, while Char10 gains XP.
            var play = Level(1, Save("1011", "Coins=120", "StarsLevel1=1", "ShowRate=2", "Char11=1010109999"));
            // Waits for the first coin pickup so the summary has collected coins to report.
            Until(play, () => Play.Text("Coins") != "120", 20);
            play.Do("key F", "show");
            int coins = int.Parse(Play.Text("Coins"));
            // The collected line is derived from the counter. For example, Coins reading 135 must
            // show "+15". "\r" is stripped so the match holds with Windows line endings.
            Assert.Contains("  Stars: Level complete\n  Starting Coins: 120\n  Collected Coins: +" + (coins - 120), play.output.ToString().Replace("\r", ""));
            // Stars are not lit right at the end. After 4.2 s, two or three are lit, and that
            // count is what gets saved.
            Assert.False(Game.Find("Star 1").GetComponent<Image>().enabled);
            play.Do("wait 4.2");
            int stars = Enumerable.Range(1, 3).Count(i => Game.Find("Star " + i).GetComponent<Image>().enabled);
            Assert.InRange(stars, 2, 3);
            Assert.Equal(stars.ToString(), Pref("StarsLevel1"));
            Assert.Equal(coins.ToString(), Pref("Coins"));
            Assert.Equal("2", Pref("Level"));
            // ShowRate counts down from 2 to 1 on finishing.
            Assert.Equal("1", Pref("ShowRate"));
            Assert.StartsWith("101010", Pref("Char10"));
            // The soldier's record keeps its first six digits, and its tail from index 6 has risen
            // above 1000.
            Assert.True(int.Parse(Pref("Char10").Substring(6)) > 1000);
            Assert.Equal("1010109999", Pref("Char11"));
            play.NoErrors();
        }

        [Fact]
        public void MenuRestartAndEscapeLeaveTheLevel()
        {
            var play = Level(1, Save("10"));
            // Each way out of a level adds one to Plays: 3 to 4 after Restart, then 4 to 5 after
            // Menu.
            play.Do("key F", "click Restart", "wait 1");
            Assert.Equal("Level Selection", play.Scene);
            Assert.Equal("4", Pref("Plays"));
            play.Do("click \"Level 1\"", "wait 1", "key F", "click Menu", "wait 1");
            Assert.Equal("Garage", play.Scene);
            Assert.Equal("5", Pref("Plays"));
            play.Do("click Play", "wait 1", "click \"Level 1\"", "wait 1", "key Escape");
            // Escape inside a level makes the host print quit as its last line.
            Assert.EndsWith("quit\n", play.output.ToString().Replace("\r", ""));
            play.NoErrors();
        }

        [Fact]
        public void PauseStopsTimeAndMusicAndSpaceDoublesTheScrolling()
        {
            var play = Level(1, Save("10"));
            Transform city = Game.Find("City").transform;
            play.Do("click Pause");
            Assert.Equal(0, Time.timeScale);
            Assert.Contains("music: waves (paused)", play.output.ToString());
            float x = city.position.x;
            play.Do("wait 1");
            // While paused, timeScale is 0 and the city stays still across a full second.
            Assert.Equal(x, city.position.x);
            play.Do("click Pause");
            Assert.Equal(1, Time.timeScale);
            Assert.EndsWith("music: waves\n", play.output.ToString().Replace("\r", ""));
            x = city.position.x;
            play.Do("keydown Space", "wait 1");
            // Holding Space moves the city about 2 units left per second. After keyup it moves
            // about 1 per second. Both are checked to within 0.05 either way.
            Assert.InRange(city.position.x, x - 2.1f, x - 1.9f);
            play.Do("keyup Space");
            x = city.position.x;
            play.Do("wait 1");
            Assert.InRange(city.position.x, x - 1.05f, x - 0.95f);
            play.NoErrors();
        }

        [Fact]
        public void ANarrowScreenGetsALargerView()
        {
            var play = new Play(Save("10"));
            // Set before any wait, so the Launch Screen and Garage load with the 1440-wide screen.
            Screen.width = 1440;
            play.Do("wait 3", "click", "wait 2");
            Assert.Equal(6.8f, Camera.main.orthographicSize);
            play.Do("click Play", "wait 1");
            Assert.Equal("Level Selection", play.Scene);
            // The Garage view is 6.8, while Level Selection and the level use 5.98.
            Assert.Equal(5.98f, Camera.main.orthographicSize);
            play.Do("click \"Level 1\"", "wait 1");
            Assert.Equal(5.98f, Camera.main.orthographicSize);
            play.NoErrors();
        }

        [Fact]
        public void MusicFollowsTheLevelAndStaysOffWhenSetOff()
        {
            var play = Level(1, Save("10"));
            play.Do("key F");
            // Finishing right away stops the level music just after it started.
            Assert.Contains("music: waves\nmusic: waves (stopped)\n", play.output.ToString().Replace("\r", ""));
            play.NoErrors();
            // A fresh Play with Music=off must print no music line at all, even across the level's
            // start and end.
            play = Level(1, Save("10", "Music=off"));
            play.Do("wait 2", "key F");
            Assert.DoesNotContain("music:", play.output.ToString());
            play.NoErrors();
        }

        [Fact]
        public void TheBackgroundScrollsRecyclesTheGroundShowsProgressAndItsEndEndsTheLevel()
        {
            var play = Level(1, Save("101112"));
            Transform ground = Game.Find("Ground 1").transform, city = Game.Find("City").transform;
            float x = ground.position.x;
            play.Do("wait 5");
            Assert.True(ground.position.x > x);
            // After 5 s the first ground piece has been moved along and given a different sprite.
            Assert.NotEqual("ground 1", ground.GetComponent<SpriteRenderer>().sprite.name);
            // Progress is the city's leftward travel over 60. For example, a city at x = -12 gives
            // a fill of 0.2. Two decimals are compared.
            Assert.Equal(-city.position.x / 60, Game.Find("Progress Bar").GetComponent<Image>().fillAmount, 2);
            play.Do("keydown Space");
            // Holding Space speeds the run to the background's end, which must finish the level
            // within 50 s and set Level to 2.
            Until(play, () => Shown(play, "Stars: Level complete"), 50);
            Assert.True(Play.Find<BGManager>().end);
            Assert.Equal("2", Pref("Level"));
            play.NoErrors();
        }

        [Fact]
        public void EachLevelStartsOneGroundWidthFurtherAlong()
        {
            // Of the City's first four children, picks the one nearest x = 0, the piece centred on
            // screen.
            string Middle() => Enumerable.Range(0, 4).Select(i => Game.Find("City").transform.GetChild(i)).OrderBy(t => System.Math.Abs(t.position.x)).First().name;
            // The same save (Level=3) is entered once at level 1 and once at level 3, so only the
            // level entered changes the starting piece.
            Level(1, Save("10", "Level=3"));
            Assert.Equal("City 2", Middle());
            var play = Level(3, Save("10", "Level=3"));
            Assert.Equal("City 3", Middle());
            play.NoErrors();
        }

        [Fact]
        public void WavesKeepToTheBudgetHaltTheScrollNearEnemiesFillTheBarAndBringHeartsToTheHurt()
        {
            var play = Level(1, Save("10"));
            play.Do("wait 2.5");
            // At 2.5 s, level 1 has one or two enemies out, all rats or mummies.
            Assert.InRange(Enemies().Length, 1, 2);
            Assert.All(Enemies(), e => Assert.True(e is Rat || e is Mummy));
            Image bar = Game.Find("Progress Bar").GetComponent<Image>();
            Assert.True(bar.fillAmount > 0);
            // Waits for a ground enemy to cross x = 1, then steps 0.05 s more. That lets the
            // scrolling stop and the lead soldier switch to its standing attack animation.
            Until(play, () => Enemies().Any(e => !e.isFlying && e.transform.position.x < 1), 30);
            play.Do("wait 0.05");
            Assert.False(Play.Find<BGManager>().scrolling);
            Assert.Equal("STAY_ATTACK", Hero("Soldier").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
            // Hearts only need to appear once the soldier has taken damage, which the next line
            // confirms.
            Until(play, () => All<Heart>("Heart").Length > 0, 30);
            Assert.True(Hero("Soldier").IsDamaged());
            play.NoErrors();
        }

        [Fact]
        public void EachLevelStartsWithItsPoolAndTheSpawnerMovesOnWhenThePoolRunsOut()
        {
            var play = Level(2, Save("101112", "Level=2"));
            Until(play, () => Enemies().Length > 0, 5);
            // Level 2's first enemies are zombies and mosquitoes. Once rifle zombies or gargoyles
            // turn up, the spawner's level reads 3.
            Assert.All(Enemies(), e => Assert.True(e is Zombie || e is Mosquito));
            Until(play, () => Enemies().Any(e => e is RifleZombie || e is Gargoyle), 60);
            Assert.Equal(3, Play.Find<Spawner>().level);
            play.NoErrors();
        }

        [Fact]
        public void AfterHundredSecondsOfSpawningThePoliticianIsDue()
        {
            var play = Level(1, Save("17"));
            Spawner spawner = Play.Find<Spawner>();
            // spawnPolitician is private, so it is read by reflection.
            var due = typeof(Spawner).GetField("spawnPolitician", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            play.Do("wait 95");
            Assert.True(spawner.spawning);
            // At 95 s spawning is still on. Within the next 10 s, either the private flag turns
            // true or a Politician is already out. By then spawning must have stopped.
            Until(play, () => (bool)due.GetValue(spawner) || All<Politician>("Politician").Length > 0, 10);
            Assert.False(spawner.spawning);
            play.NoErrors();
        }

        [Fact]
        public void AutofireKillsAndAimingSteersTheShots()
        {
            var play = Level(1, Save("10"));
            // A coin gain shows the default autofire has killed something before aiming starts.
            Until(play, () => Play.Text("Coins") != "0", 20);
            play.Do("aim 0 4", "wait 0.6");
            // The leftmost bullet is checked, and it must be climbing faster than 5 after aiming
            // at (0, 4).
            Rigidbody2D shot = All<Rigidbody2D>("Bullet").OrderBy(b => b.transform.position.x).First();
            Assert.True(shot.velocity.y > 5);
            // Release ends the aim so it does not carry into later steps.
            play.Do("release");
            play.NoErrors();
        }

        [Fact]
        public void KnivesThrowThreePotionsBreakIntoACloudAndArtilleryFallsWhereAimed()
        {
            var play = Level(1, Save("111415"));
            Until(play, () => All<Projectile>("Knife").Length >= 3, 3);
            // DeltaAngle maps each knife's z rotation into -180..180, so 355 becomes -5. The three
            // rounded angles, sorted, must be -5, 0 and 5.
            Assert.Equal(new[] { -5f, 0, 5 }, All<Projectile>("Knife").Take(3).Select(k => (float)System.Math.Round(Mathf.DeltaAngle(0, k.transform.eulerAngles.z))).OrderBy(a => a));
            // A potion whose sprite is hidden has broken. Its collider, now 1.5 by 1.5, must stay
            // enabled as the cloud.
            Until(play, () => All<Projectile>("Potion").Any(p => !p.GetComponent<SpriteRenderer>().enabled), 3);
            Projectile cloud = All<Projectile>("Potion").First(p => !p.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(new Vector2(1.5f, 1.5f), cloud.GetComponent<BoxCollider2D>().size);
            Assert.True(cloud.GetComponent<BoxCollider2D>().enabled);
            play.Do("aim 3 -3");
            // Aiming at (3, -3) makes a shell come down at x = 3 ± 0.1. It is still above y = 4
            // and falling faster than 10.
            Until(play, () => All<Projectile>("Shell").Any(p => Mathf.Abs(p.transform.position.x - 3) < 0.1f), 3);
            Rigidbody2D shell = All<Rigidbody2D>("Shell").First(p => Mathf.Abs(p.transform.position.x - 3) < 0.1f);
            Assert.True(shell.transform.position.y > 4);
            Assert.True(shell.velocity.y < -10);
            play.Do("release");
            play.NoErrors();
        }

        [Fact]
        public void AnArtilleryShellHurtsTheEnemyItLandsOnOnce()
        {
            var play = Level(1, Save("15"));
            Enemy hurt = null;
            // The first enemy whose HP bar has shrunk is the one the shell landed on.
            Until(play, () => (hurt = Enemies().FirstOrDefault(e => e.HPBar.transform.localScale.x < 1)) != null, 30);
            // The bar must show the shell's damage taken exactly once: 1 - damage / maxHP, to
            // three decimals.
            Assert.Equal(1 - All<Projectile>("Shell")[0].damage / hurt.maxHP, hurt.HPBar.transform.localScale.x, 3);
            play.NoErrors();
        }

        [Fact]
        public void TheImpalerAndTheBearStrikeInMeleeForDoubleDamage()
        {
            var play = Level(1, Save("16"));
            play.Do("aim -6 4");
            // Aiming behind the squad, the lone hero 16 waits until the game reports melee range,
            // then releases.
            Until(play, () => Play.Find<GameManager>().meleeRange, 30);
            play.Do("release");
            // Each hero must show its melee hit text: "Text: 6" for hero 16 and "Text: 8" for hero
            // 17.
            Until(play, () => Shown(play, "Text: 6"), 5);
            play.NoErrors();
            play = Level(1, Save("17"));
            Until(play, () => Shown(play, "Text: 8"), 30);
            play.NoErrors();
        }

        [Fact]
        public void AghorasLaserBurnsWhatItTouches()
        {
            var play = Level(1, Save("18"));
            LineRenderer laser = Play.Find<LineRenderer>();
            // Hero 18's laser is the scene's LineRenderer. Coins rising afterward show it has
            // killed.
            Until(play, () => laser.enabled, 5);
            Until(play, () => Play.Text("Coins") != "0", 30);
            play.NoErrors();
        }

        [Fact]
        public void RocketsHomeOnThePointerOrbsTurnIntoFallingMinesAndSniperShotsPierce()
        {
            var play = Level(1, Save("131920"));
            Until(play, () => All<Projectile>("Rocket").Length > 0, 3);
            play.Do("aim 0 4", "wait 0.5");
            // A rocket climbing faster than 5 after aiming at (0, 4) shows it turns toward the
            // pointer.
            Assert.True(All<Rigidbody2D>("Rocket").First().velocity.y > 5);
            play.Do("release");
            Until(play, () => All<Projectile>("Mine").Length > 0, 3);
            // Once a mine exists, no orb remains.
            Assert.Empty(All<Projectile>("Orb"));
            Rigidbody2D mine = All<Rigidbody2D>("Mine").First();
            float vy = mine.velocity.y;
            play.Do("wait 0.1");
            // The mine's vertical speed drops over 0.1 s, so it is falling.
            Assert.True(mine.velocity.y < vy);
            // "!mine" uses Unity's destroyed-object check, so a destroyed or hidden mine both
            // count as gone off.
            Until(play, () => !mine || !mine.GetComponent<SpriteRenderer>().enabled, 3);
            var hits = typeof(Projectile).GetField("hitList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // A sniper shot whose private hitList already has a hit while its sprite is still
            // shown has gone through an enemy and flown on.
            Until(play, () => All<Projectile>("Sniper").Any(p => hits.GetValue(p) is System.Collections.IList hit && hit.Count > 0 && p.GetComponent<SpriteRenderer>().enabled), 20);
            Assert.True(All<Rigidbody2D>("Sniper").Max(p => p.velocity.x) > 15);
            play.NoErrors();
        }

        [Fact]
        public void AShotCracksAGargoylesSkull()
        {
            var play = Level(3, Save("101112", "Level=3"));
            Until(play, () => All<Skull>("Skull").Length > 0, 60);
            Skull skull = All<Skull>("Skull").First();
            // Each poll re-aims at the skull's current place. Invariant culture keeps a dot as the
            // decimal separator in the command. The poll ends once the skull is destroyed or its
            // collider is off.
            Until(play, () =>
            {
                if (skull)
                    play.Do("aim " + skull.transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + skull.transform.position.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                return !skull || !skull.GetComponent<Collider2D>().enabled;
            }, 5);
            play.Do("release");
            play.NoErrors();
        }

        [Fact]
        public void AFallenHeroRisesInItsLightTheNextLeadsAndTheLeadsFallEndsTheRun()
        {
            var play = Level(6, Save("1011", "Level=6"));
            Character soldier = Hero("Soldier"), doctor = Hero("Doctor");
            play.Do("aim -4 4");
            // Aiming behind keeps the soldier taking hits until its HP bar is empty.
            Until(play, () => soldier.HPBar.transform.localScale.x == 0, 40);
            Assert.Equal("UP", soldier.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
            Assert.True(soldier.deathLight.descending);
            // The fallen soldier plays "UP" and its light descends. The doctor becomes the player,
            // so the run goes on.
            Assert.Same(doctor, Play.Find<GameManager>().player);
            Assert.False(Shown(play, "Dead: Your squad has fallen"));
            Until(play, () => soldier.transform.position.y > 6, 5);
            // The soldier first rises above y = 6, and only later does the whole squad's fall end
            // the run without a stars screen.
            Until(play, () => Shown(play, "Dead: Your squad has fallen"), 30);
            Assert.Null(Game.Find("Stars"));
            play.NoErrors();
        }

        [Fact]
        public void WatchingTheAdClearsTheStageAndRespawnsTheSquad()
        {
            var play = Level(3, Save("10", "Level=3"));
            play.Do("wait 8", "aim -4 4");
            Until(play, () => Game.Find("Watch Ad") != null, 40);
            // The skulls are gathered before the ad so the test can check afterward that it
            // destroyed them.
            GameObject[] skulls = All<Skull>("Skull").Select(s => s.gameObject).ToArray();
            Assert.NotEmpty(skulls);
            // The XP saved at the fall, plus the kills of the clearing: the whole run's XP, saved once.
            int xp = int.Parse(Pref("Char10").Substring(6)) + Play.All<Enemy>().Where(e => e.countDeath).Sum(e => e.xp);
            play.Do("release", "click Watch Ad", "wait 0.1");
            // Assert.False on a Unity object passes once it has been destroyed.
            Assert.All(skulls, skull => Assert.False(skull));
            Assert.Contains("ad shown: rewardedVideo", play.output.ToString());
            Assert.Null(Game.Find("Game Over"));
            Assert.Empty(Enemies());
            Character soldier = Hero("Soldier");
            Assert.False(soldier.IsDamaged());
            // After the ad there are no enemies, the soldier is healed, the state is "Playing"
            // again and the level music resumes.
            Assert.Equal("Playing", Play.Find<GameManager>().gameState);
            Assert.EndsWith("music: waves\n", play.output.ToString().Replace("\r", ""));
            play.Do("key F");
            // Finishing must save exactly that total, so the XP is saved once, not once at the
            // fall and again at the end.
            Assert.Equal(xp, int.Parse(Pref("Char10").Substring(6)));
            play.NoErrors();
        }
    }
}
