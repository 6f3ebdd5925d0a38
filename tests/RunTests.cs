/*
 * Xunit cases for play: starting a run, steering, pickup spawning, speed levels by score, pickups
 * and slow motion, lives, death and respawn, game over and records. Each case launches a fresh
 * scene through Play.Launch, drives it with Run commands such as "start", "point N", "die" and
 * "wait S", and checks the results through Shows screen lines or the game's getters. The Pickups
 * helper finds which pickups a platform holds, and several cases use it.
 */
using System.Linq;
using StartApp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RunTests {
    private const string Stats = "GameOver/StatsPanel/";

    /// <summary>
    /// Lists the names of a platform's children that match a game.pickUps prefab name plus
    /// "(Clone)". For example, a spawned CoinPickup appears as "CoinPickup(Clone)", while effect
    /// objects such as "CoinFx(Clone)" are left out unless they are in pickUps.
    /// </summary>
    private static string[] Pickups(Plataform platform, Scene scene) {
        return Enumerable.Range(0, platform.transform.childCount).Select(i => platform.transform.GetChild(i).gameObject.name)
            .Where(n => scene.game.pickUps.Any(p => n == p.name + "(Clone)")).ToArray();
    }

    [Fact]
    public void StartPlaysResetsAndPlacesTheBallAfterOneSecond() {
        Scene scene = Play.Launch();
        Ball ball = scene.game.player.GetComponent<Ball>();
        // The speed is set to 5 and a banner is added so the checks below show that start resets
        // the speed to 1 and removes the banner.
        ball.speed = 5;
        StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC, StartAppWrapper.BannerPosition.BOTTOM);

        scene.Run("start");
        // Single makes sure start plays exactly one one-shot, the click.
        Assert.Equal("click", scene.game.audio[0].oneShots.Single().name);
        Assert.True(scene.game.audio[1].isPlaying);
        Assert.Contains(scene.game.audio[1].clip, scene.game.musics);
        Assert.Equal(1, ball.speed);
        // At 0.9 seconds the ball is still hidden, and at 1.0 second it is placed at (-1, -2.4)
        // with the score counter at the same height.
        scene.Run("wait 0.9");
        scene.Shows("banner: none", "menu: InGame", "InGame/ScorePanel/ScoreText: \"0000\"", "InGame/LifePanel/LifeText: \"x 03\"", "ball: hidden");
        scene.Run("wait 0.1");
        scene.Shows("ball: at (-1, -2.4)", "score counter: at y -2.4, on", "time scale: 1", "InGame/PowersPanel: hidden");
    }

    [Fact]
    public void SteeringFollowsTheButtonsAndANewRunStartsStill() {
        Scene scene = Play.Launch();

        scene.Run("left");
        Assert.Equal(-1, scene.game.GetMovin());
        scene.Run("right");
        Assert.Equal(1, scene.game.GetMovin());
        scene.Run("release");
        Assert.Equal(0, scene.game.GetMovin());
        // Start sets movement back to 0 even while left is held.
        scene.Run("left", "start");
        Assert.Equal(0, scene.game.GetMovin());
    }

    [Fact]
    public void PickupsSpawnOnEmptyUnspikedPlatformsBelowTheScreenOnlyDuringARun() {
        Scene scene = Play.Launch();

        // Sixteen seconds on the menu spawn nothing, so spawning depends on a run being in
        // progress.
        scene.Run("wait 16");
        Assert.All(scene.platforms, p => Assert.Empty(Pickups(p, scene)));
        scene.Run("start", "wait 16");
        Plataform[] holding = scene.platforms.Where(p => Pickups(p, scene).Length > 0).ToArray();
        Assert.NotEmpty(holding);
        Assert.All(holding, p => {
            // Each platform holding a pickup is below y -8, has no spikes, is not empty, and holds
            // exactly one pickup.
            Assert.True(p.transform.position.y < -8 && !p.spiked && !p.empty);
            Assert.Single(Pickups(p, scene));
        });
    }

    [Fact]
    public void HardcoreSpawnsOnlyCoins() {
        Scene scene = Play.Launch();
        // After the first coin, coins stop, leaving room for any other pickup.
        scene.game.spawnPickupMinTimes[1] = scene.game.spawnPickupMaxTimes[1] = 1000;

        // Difficulty 2 is hardcore, and across 16 seconds exactly one coin appears and no other
        // pickup.
        scene.Run("difficulty 2", "start", "wait 16");
        Assert.Equal(new[] { "CoinPickup(Clone)" }, scene.platforms.SelectMany(p => Pickups(p, scene)).ToArray());
    }

    [Fact]
    public void PointsShowAndRaiseTheSpeedCapAtTheFirstThreshold() {
        Scene scene = Play.Launch();

        // Forty-nine points leave the cap at 1, and the fiftieth raises it to 2; the short wait
        // lets the level change take effect.
        scene.Run("start", "point 49", "wait 0.05");
        scene.Shows("InGame/ScorePanel/ScoreText: \"0049\"");
        Assert.Equal(1, scene.game.GetMaxSpeed());
        scene.Run("point", "wait 0.05");
        Assert.Equal(2, scene.game.GetMaxSpeed());
    }

    [Theory]
    [InlineData(0, new[] { 50, 150, 300, 550, 950, 1600 })]
    [InlineData(1, new[] { 20, 60, 120, 220, 380, 640 })]
    public void LevelsComeAtEachThresholdUpToMaxLevel(int difficulty, int[] thresholds) {
        Scene scene = Play.Launch();
        scene.Run("difficulty " + difficulty, "start");

        int score = 0;
        for (int i = 0; i < thresholds.Length; i++) {
            // Adds just enough points to sit one below the next threshold. With difficulty 0 and i
            // = 1, the score is 50, so 99 points bring it to 149 and the cap stays 2; one more
            // point reaches 150 and the cap becomes 3.
            scene.Run("point " + (thresholds[i] - 1 - score), "wait 0.05");
            Assert.Equal(1 + i, scene.game.GetMaxSpeed());
            scene.Run("point", "wait 0.05");
            Assert.Equal(2 + i, scene.game.GetMaxSpeed());
            score = thresholds[i];
        }
        // After the six thresholds the cap stays at 7 however many points are added.
        scene.Run("point 10000", "wait 0.2");
        Assert.Equal(7, scene.game.GetMaxSpeed());
    }

    [Fact]
    public void TakenPickupsAddALifeACoinAndSlowMotion() {
        Scene scene = Play.Launch();
        // The effects of taken pickups appear as children of platforms[6], which the assertion at
        // 261 checks.
        Transform platform = scene.platforms[6].transform;
        Image filler = scene.game.menus[1].transform.FindChild("PowersPanel").FindChild("TimeFiller").GetComponent<Image>();
        scene.Run("start", "wait 1");

        // Life and coin play their sounds in order, and the life pickup raises the lives from 3 to
        // 4.
        scene.Run("life", "coin", "wait 0.05");
        Assert.Equal(new[] { "life", "coin" }, scene.game.audio[0].oneShots.TakeLast(2).Select(c => c.name));
        scene.Shows("InGame/LifePanel/LifeText: \"x 04\"");
        Assert.Equal(new[] { "LifeFx(Clone)", "CoinFx(Clone)" },
            Enumerable.Range(0, platform.childCount).Select(i => platform.GetChild(i).gameObject.name).ToArray());
        // Power slows time and music pitch together to 0.3.
        scene.Run("power");
        Assert.Equal(0.3f, Time.timeScale);
        Assert.Equal(0.3f, scene.game.audio[1].pitch);
        scene.Run("wait 1");
        // After one second the time filler is visible and more than 0.3 full.
        Assert.True(filler.gameObject.activeSelf && filler.fillAmount > 0.3f);
        // With a second power taken, the effect is still running 2.4 seconds later, and 0.2
        // seconds after that time scale and pitch are back to 1 with the panel hidden.
        scene.Run("power", "wait 2.4");
        Assert.True(filler.gameObject.activeSelf && filler.fillAmount < 1);
        scene.Run("wait 0.2");
        scene.Shows("time scale: 1", "InGame/PowersPanel: hidden");
        Assert.Equal(1, scene.game.audio[1].pitch);
    }

    [Fact]
    public void LivesStopAtSixWithATriggerAndALossAlwaysApplies() {
        Scene scene = Play.Launch();
        // Three life pickups take the lives from 3 to 6.
        scene.Run("start", "wait 1", "life", "life", "life", "wait 0.05");
        scene.Shows("InGame/LifePanel/LifeText: \"x 06\"");

        // A seventh life leaves the count at 6 and fires the MaxLivesAchieved trigger instead,
        // while a death still lowers it to 5.
        scene.Run("life", "wait 0.05");
        scene.Shows("InGame/LifePanel/LifeText: \"x 06\"", "animator trigger: MaxLivesAchieved");
        scene.Run("die", "wait 0.05");
        scene.Shows("InGame/LifePanel/LifeText: \"x 05\"");
    }

    [Fact]
    public void DeathTakesALifeAndRespawnsInSlowMotion() {
        Scene scene = Play.Launch();
        scene.Run("start", "wait 1");
        // The ball is moved far away so the respawn position is clearly set by the death.
        scene.game.player.transform.position = new Vector3(3, -20, 1.5f);

        scene.Run("die", "wait 0.05");
        // Lives drop from 3 to 2, the ball returns to (-1, -2.4) and time runs at 0.3.
        scene.Shows("InGame/LifePanel/LifeText: \"x 02\"", "ball: at (-1, -2.4)", "time scale: 0.3");
    }

    [Fact]
    public void RespawnSkipsHitPlatformsAndStaysWhenNoneIsValid() {
        Scene scene = Play.Launch();
        scene.Run("start", "wait 1");

        // With platforms[3] marked hit, the respawn lands at (0, -3.9) instead of (-1, -2.4).
        scene.platforms[3].hit = true;
        scene.Run("die");
        scene.Shows("ball: at (0, -3.9)");
        // Once platforms[4] is also hit, no platform qualifies and the ball keeps the position set
        // just before the death.
        scene.platforms[4].hit = true;
        scene.game.player.transform.position = new Vector3(3, -20, 1.5f);
        scene.Run("die");
        scene.Shows("ball: at (3, -20)");
    }

    [Fact]
    public void GameOverShowsTheRunSavesTheRecordAndMoneyAndShowsAds() {
        Scene scene = Play.Launch(("recorde", 5), ("money", 10));
        // The record of 5 is beaten by 1600, two coins take the money from 10 to 12, and three
        // deaths end the run.
        scene.Run("start", "wait 1", "point 1600", "wait 0.2", "coin", "coin", "die", "die", "die");

        scene.Shows("menu: GameOver", Stats + "GameOverText: \"Game Over\"", Stats + "EndScoreText: \"Score: 1600\"",
            Stats + "NewRecordText: \"New record!\"", Stats + "MoneyPanel/MoneyText: \"x 0012\"",
            "ball: hidden", "time scale: 1", "banner: bottom", "video ads shown: 1");
        Assert.Equal(1600, PlayerPrefs.GetInt("recorde"));
        Assert.Equal(12, PlayerPrefs.GetInt("money"));
        // The level is back to 1, so the next run levels up again.
        scene.Run("start", "point 50", "wait 0.05");
        Assert.Equal(2, scene.game.GetMaxSpeed());
        // Starting the next run hides the new-record text again.
        Assert.False(scene.game.menus[2].transform.FindChild("StatsPanel").FindChild("NewRecordText").gameObject.activeSelf);
    }

    [Fact]
    public void RecordIsSavedAndFlaggedOnlyWhenBeatenForTheCurrentDifficulty() {
        Scene scene = Play.Launch(("recorde", 5), ("hardRecorde", 9));
        // On difficulty 1 the record is hardRecorde, and scoring 9 only ties the saved 9, so
        // nothing is flagged.
        scene.Run("difficulty 1", "start", "point 9", "die", "die", "die");
        scene.Shows(Stats + "NewRecordText: hidden");
        Assert.Equal(9, PlayerPrefs.GetInt("hardRecorde"));

        // Scoring 10 beats 9, so the record is saved and flagged, while the normal record stays at
        // 5.
        scene.Run("start", "point 10", "die", "die", "die");
        scene.Shows(Stats + "NewRecordText: \"New record!\"");
        Assert.Equal(10, PlayerPrefs.GetInt("hardRecorde"));
        Assert.Equal(5, PlayerPrefs.GetInt("recorde"));
    }

    [Fact]
    public void MainMenuDropsTheBannerAndShowsTheNewRecordAndMoney() {
        Scene scene = Play.Launch();
        // Three points show as "0003" in the normal record, and one coin gives money "x 0001";
        // going back to the menu removes the banner.
        scene.Run("start", "wait 1", "point 3", "coin", "die", "die", "die", "menu");

        scene.Shows("menu: StartMenu", "StartMenu/RecordsPanel/NormalPanel/NormalText: \"0003\"",
            "StartMenu/MoneyPanel/MoneyText: \"x 0001\"", "banner: none");
    }
}
