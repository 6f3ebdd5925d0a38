/*
 * Xunit cases for the menus, difficulty, shop, leaderboards and no-ads purchase. Each case starts
 * the scene with Play.Launch, which writes the given PlayerPrefs keys before the scene loads. It
 * then drives the scene with text commands through Run and checks the results through Shows screen
 * lines, PlayerPrefs, audio one-shots and the Play Games score table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests {
    private const string Content = "ShopMenu/ShopItemPanel/Viewport/Content/";
    /// <summary>
    /// Left open after "Select: " so each assertion appends "on)" when that colour is the chosen
    /// one or "off)" when it is owned but not chosen.
    /// </summary>
    private const string Owned = ": button (HiddenImg: off, ColorImg: on, Gaveta: off, Gaveta/Text: off, Select: ";
    /// <summary>
    /// A colour not yet bought shows its price of 200 and has no selection state.
    /// </summary>
    private const string ForSale = ": button (HiddenImg: on, ColorImg: off, Gaveta: on, Gaveta/Text: \"200\", Select: off)";

    [Fact]
    public void DifficultyIsSavedMarkedAndUsedByTheNextRun() {
        Scene scene = Play.Launch();

        scene.Run("difficulty 2");
        // The difficulty button's click is the first one-shot on the first audio source.
        Assert.Equal("click", scene.game.audio[0].oneShots[0].name);
        scene.Shows("StartMenu/DificultyPanel/HardcoreDificulty: shown", "StartMenu/DificultyPanel/HCGlow: alpha 1",
            "StartMenu/DificultyPanel/NormalDificulty: not shown", "StartMenu/DificultyPanel/NormalGlow: alpha 0",
            "StartMenu/DificultyPanel/HardDificulty: not shown", "StartMenu/DificultyPanel/HardGlow: alpha 0");
        Assert.Equal(2, PlayerPrefs.GetInt("dificuldade"));
        // Hardcore reaches speed cap 2 after 20 points, where normal difficulty needs 50, so this
        // shows the saved difficulty changed the thresholds.
        scene.Run("start", "point 20", "wait 0.05");
        Assert.Equal(2, scene.game.GetMaxSpeed());
    }

    [Fact]
    public void ShopShowsMoneyOwnedColoursAndABannerUntilBack() {
        Scene scene = Play.Launch(("money", 30));

        scene.Run("shop");
        // Money is zero-padded to four digits (30 gives "x 0030"), and colour 0 is owned and
        // selected before anything is bought.
        scene.Shows("menu: ShopMenu", "ShopMenu/MoneyPanel/MoneyText: \"x 0030\"", Content + "Button (0)" + Owned + "on)",
            Content + "Button (1)" + ForSale, "banner: bottom");
        scene.Run("back");
        scene.Shows("menu: StartMenu", "StartMenu/MoneyPanel/MoneyText: \"x 0030\"", "banner: none");
    }

    [Fact]
    public void BuyingAColourTakes200AndChoosesIt() {
        Scene scene = Play.Launch(("money", 450));

        // Buying colour 3 with 450 costs 200, leaving 250.
        scene.Run("shop", "buy 3");
        scene.Shows("ShopMenu/MoneyPanel/MoneyText: \"x 0250\"", Content + "Button (3)" + Owned + "on)",
            Content + "Button (0)" + Owned + "off)");
        Assert.Equal(250, PlayerPrefs.GetInt("money"));
        // The shopBtn_N key set to 1 marks colour N as owned, and ballColor records the chosen
        // index.
        Assert.Equal(1, PlayerPrefs.GetInt("shopBtn_3"));
        Assert.Equal(3, PlayerPrefs.GetInt("ballColor"));
    }

    [Fact]
    public void TooLittleMoneyBuysNothingAndAnOwnedColourIsFree() {
        // 199 is one short of the 200 price, and shopBtn_5 makes colour 5 already owned.
        Scene scene = Play.Launch(("money", 199), ("shopBtn_5", 1));

        scene.Run("shop", "buy 4");
        scene.Shows("ShopMenu/MoneyPanel/MoneyText: \"x 0199\"", Content + "Button (4)" + ForSale);
        Assert.False(PlayerPrefs.HasKey("shopBtn_4"));
        // ballColor was never written, so GetInt returns its default of 0.
        Assert.Equal(0, PlayerPrefs.GetInt("ballColor"));
        // An owned colour is selected without charging, so money stays at 199.
        scene.Run("buy 5");
        scene.Shows("ShopMenu/MoneyPanel/MoneyText: \"x 0199\"", Content + "Button (5)" + Owned + "on)");
        Assert.Equal(5, PlayerPrefs.GetInt("ballColor"));
    }

    [Fact]
    public void LeaderboardsGetTheThreeRecordsAndGameOverPostsThem() {
        Scene scene = Play.Launch(("recorde", 12), ("hardRecorde", 7), ("xHardRecorde", 3));
        TextWriter console = Console.Out;
        StringWriter shown = new StringWriter();
        // Console output is captured so the leaderboard log line can be checked, and it is
        // restored in finally even if Run fails.
        Console.SetOut(shown);
        try {
            scene.Run("leaderboards");
        } finally {
            Console.SetOut(console);
        }

        // Each of the three saved records goes to its own leaderboard id: normal 12, hard 7, extra
        // hard 3.
        Assert.Equal(new Dictionary<string, long> {
            [GPGSIds.leaderboard__normal] = 12, [GPGSIds.leaderboard__hard] = 7, [GPGSIds.leaderboard__extra_hard] = 3
        }, PlayGamesPlatform.Instance.scores);
        Assert.Contains("leaderboard " + GPGSIds.leaderboard__hard + ": 7", shown.ToString());
        // Three deaths end a normal run that started with three lives, and game over posts the
        // score of 20.
        scene.Run("start", "point 20", "die", "die", "die");
        Assert.Equal(20, PlayGamesPlatform.Instance.scores[GPGSIds.leaderboard__normal]);
    }

    [Fact]
    public void AReceiptRemovesAdsAndTheButton() {
        Scene scene = Play.Launch();
        // Setting the receipt on the betaball.noads product before the short wait lets the scene
        // read it.
        UnityEngine.Object.FindObjectOfType<IAPButton>().GetProductWithId("betaball.noads").hasReceipt = true;

        scene.Run("wait 0.02");
        Assert.Equal(1, scene.game.GetNoAds());
        Assert.Equal(1, PlayerPrefs.GetInt("noAds"));
        scene.Run("start", "die", "die", "die");
        scene.Shows("menu: GameOver", "banner: none", "video ads shown: 0");
        // Ad-free play means no banner, no video ad at game over, and menus[4] stays inactive.
        Assert.False(scene.game.menus[4].activeSelf);
    }

    [Fact]
    public void UnpaidReceiptOverridesASavedNoAdsAndAFinishedPurchaseSetsIt() {
        Scene scene = Play.Launch(("noAds", 1));

        // With no receipt on the product, the saved noAds of 1 is set back to 0 in memory and in
        // PlayerPrefs.
        scene.Run("wait 0.02");
        Assert.Equal(0, scene.game.GetNoAds());
        Assert.Equal(0, PlayerPrefs.GetInt("noAds"));
        // menus[4] is activated first so the final assertion proves NoAdsSuccess deactivates it.
        scene.game.menus[4].SetActive(true);
        scene.game.NoAdsSuccess();
        Assert.Equal(1, scene.game.GetNoAds());
        Assert.Equal(1, PlayerPrefs.GetInt("noAds"));
        Assert.False(scene.game.menus[4].activeSelf);
    }
}
