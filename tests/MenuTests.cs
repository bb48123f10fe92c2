/*
 * Exercises the launch screen, the garage and level selection. Garage boots the game with the
 * given prefs and clicks through the launch screen, so every test starts as a player would. Tests
 * then click named buttons and press keys through the host, reading back UI texts, object
 * positions, the camera height, saved prefs and host output lines. The small helpers below each
 * query the current scene or output afresh and hold no state.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class MenuTests
    {
        static string Text(string name) => Play.Text(name);

        static Vector3 At(string name) => Game.Find(name).transform.position;

        static float CameraY => Camera.main.transform.position.y;

        /// <summary>
        /// Trimming first drops trailing blank lines, so this is the last non-blank line. The
        /// second Trim removes a stray "\r".
        /// </summary>
        static string LastLine(Play play) => play.output.ToString().Trim().Split('\n').Last().Trim();

        [Fact]
        public void LaunchScreenHeroesShootFadeInShowTapToPlayAfterASecondAndATapGoesToTheGarage()
        {
            var play = new Play();
            play.Do("wait 0.2");
            Assert.Equal("Launch Screen", play.Scene);
            // At 0.2 s the fader is still mostly opaque. By 0.7 s it has cleared, but "Tap To
            // Play" has not yet appeared.
            Assert.True(Game.Find("Fader").GetComponent<Image>().color.a > 0.5f);
            play.Do("wait 0.5");
            Assert.True(Game.Find("Fader").GetComponent<Image>().color.a <= 0);
            Assert.Null(Game.Find("Tap To Play"));
            Projectile[] shots = Object.FindObjectsOfType<Projectile>();
            // The launch heroes have fired exactly three shots, each moving right faster than 10.
            // By 1.4 s all are gone and "Tap To Play" is up.
            Assert.Equal(3, shots.Length);
            Assert.All(shots, s => Assert.True(s.GetComponent<Rigidbody2D>().velocity.x > 10));
            play.Do("wait 0.7");
            Assert.Empty(Object.FindObjectsOfType<Projectile>());
            Assert.NotNull(Game.Find("Tap To Play"));
            play.Do("click", "wait 1");
            Assert.Equal("Garage", play.Scene);
            play.NoErrors();
        }

        [Fact]
        public void GarageLoadConvertsAnOldSaveShowsItAndOpensTheRatePanelAndTheShowWhoCamera()
        {
            // An old save in one-digit codes is converted on load, each code gaining 10. So Owned
            // "013" becomes "101113", Squad "03" becomes "1013", and Char0's digits "23" become
            // "1213" at the front of Char10.
            var play = Garage("Coins=250", "Owned=013", "Squad=03", "Char0=23", "ShowRate=0", "ShowWho=1");
            Assert.Equal("101113", Pref("Owned"));
            Assert.Equal("1013", Pref("Squad"));
            Assert.Equal("1213101000", Pref("Char10"));
            // Heroes without an old record get the default record.
            Assert.Equal("1010101000", Pref("Char20"));
            Assert.Equal("250", Text("Coins"));
            Assert.Equal("Soldier", Text("Hero Name"));
            Assert.Equal("Rifleman", Text("Class"));
            Assert.Equal("39", Text("Health"));
            Assert.Equal("2.8", Text("Damage"));
            Assert.Equal("LEVEL 1", Text("Level"));
            Assert.Equal("XP 0/100", Text("XP"));
            Assert.Equal("200", Text("Health Price"));
            Assert.Equal("150", Text("Damage Price"));
            Assert.Equal("RPG", Text("Slot 1 Name"));
            Assert.Equal(0, At("Rate Panel").x);
            // ShowRate=0 opens the rate panel at x = 0 and resets the count to 5.
            Assert.Equal("5", Pref("ShowRate"));
            Assert.True(CameraY <= -8.45f);
            Assert.Null(Game.Find("Hero Selection"));
            // ShowWho=1 starts the camera in the lower view, without hero selection, and clears
            // the flag.
            Assert.Equal("0", Pref("ShowWho"));
            play.NoErrors();
        }

        [Fact]
        public void ArrowsBrowseHeroesWrappingAndSkippingThoseKeptInOtherSlotsAndShowPricesOfUnownedOnes()
        {
            var play = Garage("Owned=101112", "Squad=1011");
            // Going left from the soldier lands on the unowned Gunner, priced 4000.
            play.Do("click Arrow Left");
            Assert.Equal("Gunner", Text("Hero Name"));
            Assert.Equal("4000", Text("Price"));
            // Right twice goes back past the soldier and skips the doctor, who sits in the other
            // slot, to reach the owned Archer, which shows no price.
            play.Do("click Arrow Right", "click Arrow Right");
            Assert.Equal("Archer", Text("Hero Name"));
            Assert.Null(Game.Find("Price"));
            Assert.Equal("LEVEL 1", Text("Level"));
            play.NoErrors();
        }

        [Fact]
        public void BuyMovesThePriceOutOfCoinsAndTheCodeIntoOwnedAndTooFewCoinsBuyNothing()
        {
            var play = Garage("Coins=600");
            // The doctor costs 500, so 600 coins leave 100 and Owned gains "11".
            play.Do("click Arrow Right", "click Buy");
            Assert.Equal("100", Text("Coins"));
            Assert.Equal("100", Pref("Coins"));
            Assert.Equal("1011", Pref("Owned"));
            Assert.Null(Game.Find("Price"));
            // The archer costs more than 100, so Buy changes neither coins nor Owned.
            play.Do("click Arrow Right", "click Buy");
            Assert.Equal("Archer", Text("Hero Name"));
            Assert.Equal("100", Text("Coins"));
            Assert.Equal("1011", Pref("Owned"));
            play.NoErrors();
        }

        [Fact]
        public void UpgradesCostTheTablePriceStopAtTenAndSaveCoinsAndTheHeroRecord()
        {
            var play = Garage("Coins=2000", "Char10=1019101000");
            // At a health pair of 19 the upgrade costs 1200, so 2000 coins fall to 800. The pair
            // becomes 20 and Health shows 60.
            Assert.Equal("1200", Text("Health Price"));
            play.Do("click Health Upgrade");
            Assert.Equal("800", Text("Coins"));
            Assert.Equal("60", Text("Health"));
            Assert.Equal("1020101000", Pref("Char10"));
            // At 20, Health Upgrade spends nothing. Damage Upgrade costs 50 (800 to 750) and
            // raises the leading pair from 10 to 11, after which the damage price is 100.
            play.Do("click Health Upgrade", "click Damage Upgrade");
            Assert.Equal("750", Pref("Coins"));
            Assert.Equal("1120101000", Pref("Char10"));
            Assert.Equal("100", Text("Damage Price"));
            play.NoErrors();
        }

        [Fact]
        public void AnEmptySlotShowsTheNextFreeHeroToBuyAndSwitchButtonsSwapHeroesBetweenSlots()
        {
            var play = Garage("Coins=600");
            // An empty slot offers the next hero not yet owned, here the doctor at 500.
            play.Do("click Hero Slot 1");
            Assert.Equal("Doctor", Text("Hero Name"));
            Assert.Equal("500", Text("Price"));
            play.Do("click Buy");
            Assert.Equal("Doctor", Text("Slot 1 Name"));
            play.Do("click Switch Button 2");
            Assert.Equal("Doctor", Text("Slot 2 Name"));
            Assert.Equal("Soldier", Text("Slot 1 Name"));
            play.Do("click Play", "wait 1");
            // After the swap, Play saves the slots in their new order, "1110".
            Assert.Equal("1110", Pref("Squad"));
            play.NoErrors();
        }

        [Fact]
        public void MusicAndSoundTogglesAreSavedAndFollowed()
        {
            var play = Garage();
            // Button clicks are one-shots on the GarageManager's AudioSource, so counting them
            // shows whether click sounds play.
            AudioSource clicks = Play.Find<GarageManager>().GetComponent<AudioSource>();
            play.Do("click Music");
            Assert.Equal("off", Pref("Music"));
            Assert.Equal("music: menu (stopped)", LastLine(play));
            play.Do("click Sound");
            Assert.Equal("off", Pref("Sound"));
            int heard = clicks.oneShots.Count;
            play.Do("click Arrow Right");
            // With Sound off, a click adds no one-shot. After both are switched back on, one click
            // adds exactly one.
            Assert.Equal(heard, clicks.oneShots.Count);
            play.Do("click Music", "click Sound", "click Arrow Right");
            Assert.Equal("on", Pref("Music"));
            Assert.Equal("music: menu", LastLine(play));
            Assert.Equal(heard + 1, clicks.oneShots.Count);
            play.NoErrors();
        }

        [Fact]
        public void PanelsOpenAndClosePrivacyScrollsRatingStoresMinusOneAndTheSecretCameraGoesDownAndBack()
        {
            var play = Garage("ShowRate=0");
            play.Do("click Rate");
            // Choosing Rate stores -1 and moves the rate panel off to x = 30.
            Assert.Equal("-1", Pref("ShowRate"));
            Assert.Equal(30, At("Rate Panel").x);
            play.Do("click Privacy");
            Assert.Equal(0, At("Privacy Policy").x);
            // Dragging from (0, 0) to (0, 2) scrolls the privacy text up to a y between 2 and 2.3.
            play.Do("aim 0 0", "aim 0 2", "release");
            Assert.InRange(At("Privacy Policy").y, 2, 2.3f);
            play.Do("click Close Privacy");
            Assert.Equal(30, At("Privacy Policy").x);
            play.Do("click Help");
            Assert.Equal(0, At("Help Panel").x);
            play.Do("click Help");
            Assert.Equal(30, At("Help Panel").x);
            // Secret drops the camera to the lower view. Back returns it to 0 and restores hero
            // selection.
            play.Do("click Secret", "wait 0.5");
            Assert.True(CameraY <= -8.45f);
            play.Do("click Back", "wait 0.5");
            Assert.Equal(0, CameraY);
            Assert.NotNull(Game.Find("Hero Selection"));
            play.NoErrors();
        }

        [Fact]
        public void TheRewardAdPays300And100PerUnlockedLevel()
        {
            var play = Garage("Level=3", "Coins=100");
            // With Level=3 the shown reward is 500. Watching the ad turns 100 coins into 600, both
            // on screen and in the save.
            Assert.Equal("500", Text("Reward"));
            play.Do("click Ads");
            Assert.Contains("ad shown: rewardedVideo", play.output.ToString());
            Assert.Equal("600", Text("Coins"));
            Assert.Equal("600", Pref("Coins"));
            play.NoErrors();
        }

        [Fact]
        public void PlaySavesTheSquadAndEveryHeroAndGoesToLevelSelection()
        {
            var play = Garage("Owned=1011", "Squad=1011", "Char10=1010101950");
            // A record ending 1950 shows a full level bar.
            Assert.Equal(1, Game.Find("Level Bar").transform.localScale.x);
            play.Do("click \"Arrow Right\"");
            // Right from the soldier skips the doctor, who is in the squad, to the archer at 800.
            Assert.Equal("800", Text("Price"));
            play.Do("click Play", "wait 1");
            Assert.Equal("Level Selection", play.Scene);
            Assert.Equal("1011", Pref("Squad"));
            // Play writes a record for every hero from 10 to 21: the saved one for 10 and the
            // default for the rest.
            for (int id = 10; id < 22; id++)
                Assert.Equal(id == 10 ? "1010101950" : "1010101000", Pref("Char" + id));
            play.NoErrors();
        }

        [Fact]
        public void CheatKeysGiveCoinsUnlockLevelsAndResetTheSave()
        {
            var play = Garage("Coins=5");
            play.Do("key M");
            // M sets coins to 999999. P sets Plays to 5 and Level to 6.
            Assert.Equal("999999", Text("Coins"));
            play.Do("key P");
            Assert.Equal("5", Pref("Plays"));
            Assert.Equal("6", Pref("Level"));
            play.Do("key R", "wait 1");
            Assert.Empty(PlayerPrefs.All);
            // R wipes every pref and reloads the Garage, so "scene: Garage" appears twice and
            // coins read 0.
            Assert.Equal(2, play.output.ToString().Split('\n').Count(l => l.Trim() == "scene: Garage"));
            Assert.Equal("0", Text("Coins"));
            play.NoErrors();
        }

        [Fact]
        public void LevelSelectionLocksLevelsShowsStarsAndArrowsOpensALevelAndGoesBack()
        {
            var play = Garage("Level=3", "StarsLevel1=3", "StarsLevel2=1");
            play.Do("click Play", "wait 1");
            Assert.Equal("Level Selection", play.Scene);
            // With Level=3, level 4 is locked. Clicking it leaves the scene unchanged.
            Assert.False(Game.Find("Level 4").GetComponent<Button>().interactable);
            Assert.Equal(Color.white, Game.Find("Level 1 Star 3").GetComponent<Image>().color);
            Assert.Equal(Color.white, Game.Find("Level 2 Star 1").GetComponent<Image>().color);
            Assert.NotEqual(Color.white, Game.Find("Level 2 Star 2").GetComponent<Image>().color);
            // Earned stars are white and others are not. Arrow 2 is yellow and Arrow 3 is not.
            Assert.Equal(Color.yellow, Game.Find("Arrow 2").GetComponent<Image>().color);
            Assert.NotEqual(Color.yellow, Game.Find("Arrow 3").GetComponent<Image>().color);
            play.Do("click Level 4", "wait 1");
            Assert.Equal("Level Selection", play.Scene);
            play.Do("click Back", "wait 1");
            Assert.Equal("Garage", play.Scene);
            play.Do("click Play", "wait 1", "click Level 3", "wait 0.6");
            // Level 3 opens its scene within 0.6 s.
            Assert.Equal("Scene 3", play.Scene);
            play.NoErrors();
        }

        [Fact]
        public void AchievementsAreShownSignInAndOutAndUnlocksAreReportedOnlyWhileSignedIn()
        {
            // Eleven heroes are owned, and 5200 coins cover the Gunner at 4000, leaving exactly
            // the 1200 that a health upgrade at 19 costs.
            var play = Garage("Owned=1011121314151617181920", "Coins=5200", "Char21=1019101000");
            Assert.Contains("signed in", play.output.ToString());
            play.Do("click Achievements");
            Assert.Equal("achievements shown", LastLine(play));
            play.Do("click PlayGames");
            Assert.Equal("signed out", LastLine(play));
            play.Do("click Arrow Left", "click Buy");
            Assert.Equal(24, Pref("Owned").Length);
            // While signed out, buying the last hero reports no achievement.
            Assert.DoesNotContain("achievement:", play.output.ToString());
            play.Do("click PlayGames");
            Assert.Equal("signed in", LastLine(play));
            play.Do("click Health Upgrade");
            // Once signed back in, raising Char21's health pair from 19 to 20 reports the tank
            // achievement.
            Assert.Equal("achievement: ACHIEVEMENT_ID_YOURE_A_TANK 100%", LastLine(play));
            play.NoErrors();
        }

        [Fact]
        public void VictoryBatsFlyFromTheTopViewToTheirPlacesInTheLowerView()
        {
            var play = new Play();
            play.Do("wait 3", "click", "wait 0.6");
            Assert.Equal("Garage", play.Scene);
            // Right after entering the Garage, Bat 1 is still off to the right.
            Assert.True(At("Bat 1").x > 3.5f);
            play.Do("wait 0.5", "click Secret", "wait 1.5");
            // After the move to the lower view, the bats sit at fixed places, and the middle one
            // lies within 5 units of the camera's height.
            Assert.Equal(new Vector3(-2.5f, -7), At("Bat 1"));
            Assert.Equal(new Vector3(0, -6.5f), At("Bat 2"));
            Assert.Equal(new Vector3(2.5f, -7), At("Bat 3"));
            Assert.InRange(At("Bat 2").y, CameraY - 5, CameraY + 5);
            play.NoErrors();
        }
    }
}
