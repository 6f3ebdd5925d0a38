/*
 * Checks the start menu and the services right after launch. With no saved values, it expects zero
 * money and records, normal difficulty, both ad SDKs initialised and a signed-in player. With a
 * saved record, money, difficulty and noAds, it expects those values shown, hard difficulty
 * marked, the remove-ads button hidden and neither ad SDK initialised.
 */
using StartApp;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class LaunchTests {
    [Fact]
    public void FirstLaunchShowsZerosNormalDifficultyAndSetsUpTheServices() {
        Scene scene = Play.Launch();

        scene.Shows("menu: StartMenu", "StartMenu/MoneyPanel/MoneyText: \"x 0000\"",
            "StartMenu/RecordsPanel/NormalPanel/NormalText: \"0000\"",
            "StartMenu/RecordsPanel/HardPanel/HardText: \"0000\"",
            "StartMenu/RecordsPanel/HardcorePanel/HardcoreText: \"0000\"",
            "StartMenu/DificultyPanel/NormalDificulty: shown", "StartMenu/DificultyPanel/NormalGlow: alpha 1",
            "StartMenu/DificultyPanel/HardDificulty: not shown", "StartMenu/RemoveAdsButton: button");
        Assert.True(StartAppWrapper.initialized);
        Assert.True(Advertisement.isInitialized);
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void LaunchReadsTheSavedPreferences() {
        Scene scene = Play.Launch(("recorde", 42), ("money", 7), ("dificuldade", 1), ("noAds", 1));

        // Numbers show zero-padded to four digits, so the record 42 reads "0042" and money 7 reads
        // "x 0007".
        scene.Shows("StartMenu/RecordsPanel/NormalPanel/NormalText: \"0042\"", "StartMenu/MoneyPanel/MoneyText: \"x 0007\"",
            "StartMenu/DificultyPanel/HardDificulty: shown", "StartMenu/DificultyPanel/HardGlow: alpha 1",
            "StartMenu/DificultyPanel/NormalDificulty: not shown", "StartMenu/RemoveAdsButton: hidden");
        Assert.False(StartAppWrapper.initialized);
        Assert.False(Advertisement.isInitialized);
    }
}
