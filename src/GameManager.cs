/*
 * Runs a Unity game's session flow from one MonoBehaviour. Awake loads saved records, money,
 * difficulty and purchase flags from PlayerPrefs, and Start sets up ads, Google Play Games sign-in
 * and the menu text. The menu buttons then call TapStart, TapShop, SetDificuldade and
 * PurchaseColor. During play, Update raises the level along a Fibonacci-like score ladder and
 * spawns pickups on timers, while KillPlayer, RespawnPlayer and GameOver move the game between
 * lives, respawns and the end screen. Time.timeScale is shared state written by PauseGame,
 * ResumeGame and the SlowMo coroutine, so whichever writes last wins.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using StartApp;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameManager : MonoBehaviour {
    /// <summary>
    /// Passed to RespawnPlayer by KillPlayer: 0 plays a death effect and then slow motion, and 1
    /// does neither.
    /// </summary>
    public int respawnType;
    public GameObject player;
    public int gameScore;
    public Animator animUI;
    /// <summary>
    /// Indices as used below: 0 main menu, 1 in-game HUD (its active state also gates the HUD and
    /// pickup work in Update), 2 game over screen, 3 shop, and 4 is hidden once ads are turned off.
    /// </summary>
    public GameObject[] menus;
    public GameObject scoreCounter;
    public GameObject[] pickUps;
    /// <summary>
    /// Indices as used below: 0 death respawn, 1 platform respawn, 2 game over, 3 extra life, 4
    /// coin.
    /// </summary>
    public GameObject[] fxParticles;
    /// <summary>
    /// audio[0] plays one-shot sound effects; audio[1] plays the music, and its pitch follows
    /// Time.timeScale during slow motion.
    /// </summary>
    public AudioSource[] audio;
    public AudioClip[] sounds;
    public AudioClip[] musics;

    /// <summary>
    /// Goes up only through ExtraLives, which refuses to add once lives reaches 6, and goes down
    /// through KillPlayer.
    /// </summary>
    private int lives;
    private int score;
    /// <summary>
    /// fiboScore is the score that triggers the next level; fiboTemp and fiboTemp2 hold the two
    /// values summed to get the next step, as traced in Update.
    /// </summary>
    private int fiboScore;
    private int fiboTemp;
    private int fiboTemp2;
    private Spawn spawner;
    private Walls[] walls;
    private int level;
    /// <summary>
    /// Starts at 1 and goes up by 1 per level, so with maxLevel 7 it tops out at 7; it is returned
    /// by GetMaxSpeed.
    /// </summary>
    private float levelMaxSpeed;
    /// <summary>
    /// Selected difficulty, 0 normal, 1 hard, 2 hardcore; it indexes firstLevel, so it must stay
    /// within that array's range.
    /// </summary>
    private int dificuldade;
    private int recorde;
    private int hardRecorde;
    private int xHardRecorde;
    /// <summary>
    /// Coins picked up in the current run; AddMoney moves them into the saved money total at game
    /// over.
    /// </summary>
    private int coins;
    private int money;
    private GameObject powerPanel;
    private Text moneyText;
    private Text normalText;
    private Text hardText;
    private Text hardcoreText;
    private Text scoreText;
    private Text lifeText;
    private Text gameOverText;
    private Text endScoreText;
    private Text newRecordText;
    private Text endMoneyText;
    private Image timeFiller;
    private Text shopMoneyText;
    private Coroutine slowMoCoroutine;
    /// <summary>
    /// gameUI and gameOverUI record that the HUD and game over Text references have been looked up,
    /// so the FindChild chains run only once.
    /// </summary>
    private bool gameUI;
    private bool gameOverUI;
    private bool newRecord;
    /// <summary>
    /// Last value passed to MoveButton; TapStart clears it so input does not carry over into a new
    /// run.
    /// </summary>
    private float movin;
    /// <summary>
    /// 1 means ads are disabled and 0 means they are shown; it is saved under the "noAds" key.
    /// </summary>
    private int noAds;
    /// <summary>
    /// Set once Update has found the product through an IAPButton, which stops the per-frame
    /// purchase check.
    /// </summary>
    private bool noAdsVerify;

    public int startingLives = 3;
    /// <summary>
    /// First level-up score for each difficulty, indexed by dificuldade.
    /// </summary>
    public int[] firstLevel = new int[] { 50, 20, 20 };
    public float pauseTime = 2f;
    public float slowMoTime = 2f;
    [Range(0f, 1f)]
    public float slowMoMag = 0.3f;
    public float slowMoFade = 1f;
    public float startingSpeed = 1f;
    public int maxLevel = 7;
    public float maxSpeed = 8f;
    /// <summary>
    /// Per pickup type (0 point, 1 coin, 2 power), the range in seconds from which each wait
    /// between spawns is drawn.
    /// </summary>
    public float[] spawnPickupMinTimes = new float[] { 4f, 2f, 5f };
    public float[] spawnPickupMaxTimes = new float[] { 12f, 4f, 15f };
    /// <summary>
    /// spawnPickupRandom holds the current wait drawn for each type, and spawnPickupTimer the time
    /// elapsed toward it.
    /// </summary>
    private float[] spawnPickupRandom = new float[3];
    private float[] spawnPickupTimer = new float[3];

    private void Start() {
        // noAds was already read from PlayerPrefs in Awake, which Unity runs before Start, so a
        // buyer never starts the ad SDKs.
        if (noAds == 0) {
            StartAppWrapper.init();
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
        }

        // Google Play Games must be initialized and activated before Social.Active points at it
        // for the sign-in below.
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        PlayGamesPlatform.Activate();

        // authenticate user:
        if (!Social.Active.localUser.authenticated) {
            Social.localUser.Authenticate((bool success) => {
                if (!success) {

                } else {

                }
            });
        }

        score = 0;
        // dificuldade was loaded in Awake; all three ladder values start at the difficulty's first
        // threshold, which is what Update's first-step branch checks for.
        fiboScore = firstLevel[dificuldade];
        fiboTemp = firstLevel[dificuldade];
        fiboTemp2 = firstLevel[dificuldade];
        levelMaxSpeed = 1;
        level = 1;
        animUI.SetBool("StartMenu", true);

        // These Text references must be cached before UpdateMainUI, which writes to them.
        moneyText = menus[0].transform.FindChild("MoneyPanel").FindChild("MoneyText").GetComponent<Text>();
        normalText = menus[0].transform.FindChild("RecordsPanel").FindChild("NormalPanel").FindChild("NormalText").GetComponent<Text>();
        hardText = menus[0].transform.FindChild("RecordsPanel").FindChild("HardPanel").FindChild("HardText").GetComponent<Text>();
        hardcoreText = menus[0].transform.FindChild("RecordsPanel").FindChild("HardcorePanel").FindChild("HardcoreText").GetComponent<Text>();
        UpdateMainUI();

        // Draws the first wait for each pickup type, for example somewhere between 4 and 12
        // seconds for type 0 with the default ranges.
        spawnPickupRandom[0] = Random.Range(spawnPickupMinTimes[0], spawnPickupMaxTimes[0]);
        spawnPickupRandom[1] = Random.Range(spawnPickupMinTimes[1], spawnPickupMaxTimes[1]);
        spawnPickupRandom[2] = Random.Range(spawnPickupMinTimes[2], spawnPickupMaxTimes[2]);
    }

    // assegura os diferentes records v
    private void Awake() {
        // Cached once, because InitSpeedAll and ResetSpeedAll reuse the spawner and walls, while
        // platforms are searched again on each call.
        spawner = FindObjectOfType<Spawn>();
        walls = FindObjectsOfType<Walls>();

        // Each saved value is read if its key exists; otherwise the key is written as 0 so later
        // reads find it.
        if (PlayerPrefs.HasKey("recorde")) {
            recorde = PlayerPrefs.GetInt("recorde");
        } else {
            PlayerPrefs.SetInt("recorde", 0);
            recorde = 0;
        }

        if (PlayerPrefs.HasKey("hardRecorde")) {
            hardRecorde = PlayerPrefs.GetInt("hardRecorde");
        } else {
            PlayerPrefs.SetInt("hardRecorde", 0);
            hardRecorde = 0;
        }

        if (PlayerPrefs.HasKey("xHardRecorde")) {
            xHardRecorde = PlayerPrefs.GetInt("xHardRecorde");
        } else {
            PlayerPrefs.SetInt("xHardRecorde", 0);
            xHardRecorde = 0;
        }

        if(PlayerPrefs.HasKey("money")) {
            money = PlayerPrefs.GetInt("money");
        } else {
            PlayerPrefs.SetInt("money", 0);
            money = 0;
        }
        coins = 0;

        if (PlayerPrefs.HasKey("dificuldade")) {
            dificuldade = PlayerPrefs.GetInt("dificuldade");
        } else {
            PlayerPrefs.SetInt("dificuldade", 0);
            dificuldade = 0;
        }

        // shopBtn_0 set to 1 marks shop color 0 as owned from the start, matching the default
        // ballColor of 0.
        if (!PlayerPrefs.HasKey("shopBtn_0")) {
            PlayerPrefs.SetInt("shopBtn_0", 1);
        }

        if(!PlayerPrefs.HasKey("ballColor")) {
            PlayerPrefs.SetInt("ballColor", 0);
        }

        // verifica se disablou os ads
        if(PlayerPrefs.HasKey("noAds")) {
            noAds = PlayerPrefs.GetInt("noAds");
            if (noAds == 1) {
                menus[4].SetActive(false);
            }
        } else {
            
        }

        // Speeds are initialized with Time.timeScale at 0 and then set back to 1.
        PauseGame();
        InitSpeedAll();
        ResumeGame();
    }
    
    public void TapStart() {
        // Plays the tap sound and picks a random music track; the int overload of Random.Range
        // excludes its upper bound, so the index stays inside musics.
        audio[0].PlayOneShot(sounds[0]);

        audio[1].clip = musics[Random.Range(0, musics.Length)];
        audio[1].Play();

        // Sets levelMaxSpeed back to 1 and resets every speed; level itself was reset to 1 by
        // GameOver or Start.
        ResetSpeedAll();
        newRecord = false;

        if(gameOverUI) {
            // newRecordText exists only after the first GameOver, hence the gameOverUI check.
            newRecordText.gameObject.SetActive(false);
        }
        coins = 0;
        lives = startingLives;
        // The score ladder restarts at the current difficulty's first threshold, so a difficulty
        // change between runs takes effect here.
        fiboScore = firstLevel[dificuldade];
        fiboTemp = firstLevel[dificuldade];
        fiboTemp2 = firstLevel[dificuldade];
        if (!gameUI) {
            powerPanel = menus[1].transform.FindChild("PowersPanel").gameObject;
            timeFiller = menus[1].transform.FindChild("PowersPanel").FindChild("TimeFiller").GetComponent<Image>();
            scoreText = menus[1].transform.FindChild("ScorePanel").FindChild("ScoreText").GetComponent<Text>();
            lifeText = menus[1].transform.FindChild("LifePanel").FindChild("LifeText").GetComponent<Text>();
            gameUI = true;
        }

        if (noAds == 0) {
            if (StartAppWrapper.checkIfBannerExists(StartAppWrapper.BannerPosition.BOTTOM)) {
                StartAppWrapper.removeBanner(StartAppWrapper.BannerPosition.BOTTOM);
            }
        }

        animUI.SetBool("StartMenu", false);
        animUI.SetBool("InGame", true);
        animUI.SetBool("GameOver", false);

        // Both buttons are selected in turn, so RightButton ends up as the selected one.
        menus[1].transform.FindChild("LeftButton").GetComponent<Button>().Select();
        menus[1].transform.FindChild("RightButton").GetComponent<Button>().Select();

        movin = 0;

        // The player and score counter appear one scaled second later, inside WaitAnim.
        StartCoroutine(WaitAnim());
    }

    public void MainUI() {
        audio[0].PlayOneShot(sounds[0]);
        if(noAds == 0) {
            if (StartAppWrapper.checkIfBannerExists(StartAppWrapper.BannerPosition.BOTTOM)) {
                StartAppWrapper.removeBanner(StartAppWrapper.BannerPosition.BOTTOM);
            }
        }

        // newRecordText is assigned only in GameOver, so this call relies on a game over screen
        // having been shown earlier.
        newRecordText.gameObject.SetActive(false);

        animUI.SetBool("StartMenu", true);
        animUI.SetBool("InGame", false);
        animUI.SetBool("GameOver", false);

        UpdateMainUI();
    }

    private void UpdateMainUI() {
        // The "D4" format pads to at least four digits, so 37 shows as "0037"; larger numbers such
        // as 12345 are shown in full.
        moneyText.text = "x " + money.ToString("D4");
        normalText.text = recorde.ToString("D4");
        hardText.text = hardRecorde.ToString("D4");
        hardcoreText.text = xHardRecorde.ToString("D4");

        SelectDiffBtn();
    }

    /// <summary>
    /// Highlights the current difficulty by fading its glow in and the others out, and by showing
    /// only its mask graphic. A value outside 0 to 2 changes nothing.
    /// </summary>
    private void SelectDiffBtn() {
        Mask normal = menus[0].transform.FindChild("DificultyPanel").FindChild("NormalDificulty").GetComponent<Mask>();
        Mask hard = menus[0].transform.FindChild("DificultyPanel").FindChild("HardDificulty").GetComponent<Mask>();
        Mask hardcore = menus[0].transform.FindChild("DificultyPanel").FindChild("HardcoreDificulty").GetComponent<Mask>();
        RawImage normalGlow = menus[0].transform.FindChild("DificultyPanel").FindChild("NormalGlow").GetComponent<RawImage>();
        RawImage hardGlow = menus[0].transform.FindChild("DificultyPanel").FindChild("HardGlow").GetComponent<RawImage>();
        RawImage hardcoreGlow = menus[0].transform.FindChild("DificultyPanel").FindChild("HCGlow").GetComponent<RawImage>();

        switch (dificuldade) {
            case 0:     // normal
                // ignoreTimeScale is true, so the fade also runs while the game is paused at
                // timeScale 0.
                normalGlow.CrossFadeAlpha(1, 0.2f, true);
                hardGlow.CrossFadeAlpha(0, 0.2f, true);
                hardcoreGlow.CrossFadeAlpha(0, 0.2f, true);
                normal.showMaskGraphic = true;
                hard.showMaskGraphic = false;
                hardcore.showMaskGraphic = false;
                break;
            case 1:     // dificil
                normalGlow.CrossFadeAlpha(0, 0.2f, true);
                hardGlow.CrossFadeAlpha(1, 0.2f, true);
                hardcoreGlow.CrossFadeAlpha(0, 0.2f, true);            
                normal.showMaskGraphic = false;
                hard.showMaskGraphic = true;
                hardcore.showMaskGraphic = false;
                break;
            case 2:     // hardcore
                normalGlow.CrossFadeAlpha(0, 0.2f, true);
                hardGlow.CrossFadeAlpha(0, 0.2f, true);
                hardcoreGlow.CrossFadeAlpha(1, 0.2f, true);
                normal.showMaskGraphic = false;
                hard.showMaskGraphic = false;
                hardcore.showMaskGraphic = true;
                break;
        }
    }

    /// <summary>
    /// Stores a movement value from the on-screen buttons; GetMovin returns the last value set.
    /// </summary>
    public void MoveButton(float m) {
        movin = m;
    }

    public float GetMovin() {
        return movin;
    }

    void Update() {
        // atualiza a UI apenas quando necessario
        if (menus[1].activeSelf) {
            scoreText.text = score.ToString("D4");
            lifeText.text = "x " + lives.ToString("D2");

            spawnPickupTimer[0] += Time.deltaTime;
            spawnPickupTimer[1] += Time.deltaTime;
            spawnPickupTimer[2] += Time.deltaTime;

            // When a timer passes its drawn wait, a new wait is drawn and the timer restarts, even
            // on hardcore, where point and power pickups are not spawned and only coins appear.
            if (spawnPickupTimer[0] > spawnPickupRandom[0]) {
                spawnPickupRandom[0] = Random.Range(spawnPickupMinTimes[0], spawnPickupMaxTimes[0]);
                spawnPickupTimer[0] = 0;
                if(dificuldade < 2) {
                    SpawnPickup(0);
                }
            }
            if (spawnPickupTimer[1] > spawnPickupRandom[1]) {
                spawnPickupRandom[1] = Random.Range(spawnPickupMinTimes[1], spawnPickupMaxTimes[1]);
                spawnPickupTimer[1] = 0;
                 SpawnPickup(1);
            }
            if (spawnPickupTimer[2] > spawnPickupRandom[2]) {
                spawnPickupRandom[2] = Random.Range(spawnPickupMinTimes[2], spawnPickupMaxTimes[2]);
                spawnPickupTimer[2] = 0;
                if (dificuldade < 2) {
                    SpawnPickup(2);
                }
            }
        }

        // aumento f(n) = f(n-1) + f(n-2) v
        if (level < maxLevel && score >= fiboScore) {
            level++;

            levelMaxSpeed += 1;

            // Only the first step finds fiboScore still equal to the start value, so only then
            // does fiboTemp stay put.
            if (fiboScore == firstLevel[dificuldade]) {
                fiboScore += fiboTemp + fiboTemp2;
                fiboTemp2 = fiboTemp + fiboTemp2;
            } else {
                fiboScore += fiboTemp + fiboTemp2;
                int tmp = fiboTemp2;
                fiboTemp2 = fiboTemp + fiboTemp2;
                fiboTemp = tmp;
            }
        }

        // Polls every frame until an IAPButton is in the scene and returns a product for this id,
        // then checks only once.
        if (!noAdsVerify) {
            Product noAdsPurchase = null;
            IAPButton purchase = FindObjectOfType<IAPButton>();
            if (purchase != null) {
                noAdsPurchase = purchase.GetProductWithId("betaball.noads");
            }
            if (noAdsPurchase != null) {
                noAdsVerify = true;
                // A receipt turns ads off and hides menus[4]; no receipt writes 0, which replaces
                // any saved 1.
                if (noAdsPurchase.hasReceipt) {
                    PlayerPrefs.SetInt("noAds", 1);
                    noAds = 1;
                    menus[4].SetActive(false);
                } else {
                    PlayerPrefs.SetInt("noAds", 0);
                    noAds = 0;
                }

            }
        }
    }

    // player
    // life = +1 (se = -1, remove)
    public void ExtraLives(int life, Transform p = null) {
        // Negative values always apply, while positive ones apply only below 6 lives, so 5 lives
        // plus 1 gives 6 and any later gain only fires the MaxLivesAchieved trigger.
        if (lives < 6 || life < 0) {
            if (life > 0) {
                // For a gain, p must be non-null because its scale is divided below. The effect is
                // parented to p, and dividing by p's local scale cancels it out.
                GameObject fx = Instantiate(fxParticles[3], new Vector3(player.transform.position.x, player.transform.position.y + 0.65f, 1.5f), Quaternion.Euler(-90, 0, 0), p);
                float newX = fx.transform.localScale.x / p.localScale.x;
                float newY = fx.transform.localScale.y / p.localScale.y;
                float newZ = fx.transform.localScale.z / p.localScale.z;

                fx.transform.localScale = new Vector3(newX, newY, newZ);
                audio[0].PlayOneShot(sounds[4]);
            }

            lives += life;
        } else {
            animUI.SetTrigger("MaxLivesAchieved");
        }
    }

    public void KillPlayer() {
        // remove uma vida ^
        ExtraLives(-1);

        // verificacao se ainda tem vida v
        if (lives < 1) {
            // At 0 lives the hit sound plays, the music stops and the game ends; otherwise the
            // player is respawned in the mode set by respawnType.
            audio[0].PlayOneShot(sounds[2]);
            audio[1].Stop();
            GameOver();
        } else {
            RespawnPlayer(respawnType);
        }
    }

    // respawn player em relacao a quaql nodo proximo
    // type: 0 -- slowMo a cada morte
    //       1 -- slowMo quando spawna
    public void RespawnPlayer(int type) {
        // Time stops while the player is moved, and ResumeGame restarts it before slow motion may
        // lower it again.
        PauseGame();

        if (type == 0) {
            GameObject fx = Instantiate(fxParticles[0], new Vector3(player.transform.position.x, player.transform.position.y + 0.65f, 1.5f), Quaternion.identity);
            fx.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

        // The score counter is switched off during the move and switched on again at the player's
        // new height.
        scoreCounter.GetComponent<ScoreCounter>().Deactivate();

        // Takes the first platform in the order FindObjectsOfType returns them that lies between y
        // -5.5 and 0 and is neither spiked nor hit. If none qualifies, the player stays where it
        // is.
        Plataform[] plataforms = FindObjectsOfType<Plataform>();
        for (int i = 0; i < plataforms.Length; i++) {                                           // percorre as plataformas
            if (-5.5 < plataforms[i].transform.position.y) {                                    // verifica se esta na tela
                if (plataforms[i].transform.position.y < 0 && !plataforms[i].spiked && !plataforms[i].hit) {  // verifica se valido (abaixo do meio da tela e sem spike)
                    // spawnar particula fx
                    GameObject fx = Instantiate(fxParticles[1], 
                        new Vector3(plataforms[i].transform.position.x, plataforms[i].transform.position.y + 0.4f, 1.5f), 
                        Quaternion.identity, plataforms[i].transform);

                    float newX = fx.transform.localScale.x / plataforms[i].transform.localScale.x;
                    float newY = fx.transform.localScale.y / plataforms[i].transform.localScale.y;
                    float newZ = fx.transform.localScale.z / plataforms[i].transform.localScale.z;

                    // Halves the effect's size after cancelling the platform's scale.
                    fx.transform.localScale = new Vector3(newX * 0.5f, newY * 0.5f, newZ * 0.5f);

                    audio[0].PlayOneShot(sounds[1]);

                    // Places the player 0.6 above the chosen platform, on the shared depth of 1.5.
                    player.transform.position = new Vector3(plataforms[i].transform.position.x, plataforms[i].transform.position.y + 0.6f, 1.5f);
                    break;
                }
            }
        }
        scoreCounter.transform.position = new Vector3(0, player.transform.position.y, 1.5f);
        scoreCounter.GetComponent<ScoreCounter>().Activate();

        ResumeGame();

        // Only type 0 starts slow motion; type 1 is the quiet respawn used when a run begins.
        switch (type) {
            case 0:
                SlowMo();
                break;
            case 1:

                break;
        }
    }

    // spawn em algum NODO apenas que esteja FORA da parte VISIVEL (tela)
    // type: 0 -- pickup de ponto	
    //       1 -- pickup de moeda
    //       2 -- pickup de power
    public void SpawnPickup(int type) {
        // Searches for a platform below y -8 that is not spiked and is still empty. The first
        // match gets the pickup as a child, with the platform's scale cancelled, and is then
        // marked not empty so it never holds two. With no match, nothing is spawned.
        GameObject astro = null;
        Plataform[] plataforms = FindObjectsOfType<Plataform>();
        for(int i=0; i<plataforms.Length; i++) {
            // verifica se fora da tela
            if(plataforms[i].transform.position.y < -8) {
                // verifica se tem spikes
                if (!plataforms[i].spiked && plataforms[i].empty) {
                    // cria o astro
                    astro = Instantiate(pickUps[type],
                        new Vector3(plataforms[i].transform.position.x,
                        plataforms[i].transform.position.y + 0.24999997f,
                        1.5f), Quaternion.identity, plataforms[i].transform);

                    // ajusta o scale dele para o scale da plataforma
                    float newX = astro.transform.localScale.x / plataforms[i].transform.localScale.x;
                    float newY = astro.transform.localScale.y / plataforms[i].transform.localScale.y;
                    float newZ = astro.transform.localScale.z / plataforms[i].transform.localScale.z;

                    astro.transform.localScale = new Vector3(newX, newY, newZ);
                    plataforms[i].empty = false;
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Saves the choice immediately and refreshes the highlight; the score ladder picks it up at
    /// the next TapStart.
    /// </summary>
    public void SetDificuldade(int d) {
        audio[0].PlayOneShot(sounds[0]);
        dificuldade = d;
        PlayerPrefs.SetInt("dificuldade", dificuldade);
        SelectDiffBtn();
    }

    // UI
    public void GameOver() {
        // The player is hidden first, and the effect still reads its last position.
        player.SetActive(false);

        GameObject fx = Instantiate(fxParticles[2], new Vector3(player.transform.position.x, player.transform.position.y + 0.65f, 1.5f), Quaternion.identity);
        fx.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        PauseGame();

        if (gameOverUI == false) {
            gameOverText = menus[2].transform.FindChild("StatsPanel").FindChild("GameOverText").GetComponent<Text>();
            endScoreText = menus[2].transform.FindChild("StatsPanel").FindChild("EndScoreText").GetComponent<Text>();
            newRecordText = menus[2].transform.FindChild("StatsPanel").FindChild("NewRecordText").GetComponent<Text>();
            endMoneyText = menus[2].transform.FindChild("StatsPanel").FindChild("MoneyPanel").FindChild("MoneyText").GetComponent<Text>();
            gameOverUI = true;
        }

        scoreCounter.SetActive(false);

        // The score is copied to gameScore before it is cleared, because SetRecord and the end
        // screen read gameScore.
        gameScore = score;
        score = 0;
        level = 1;
        SetRecord();

        // Coins from this run are added to the saved money before endMoneyText shows the total.
        AddMoney();
        
        // timeScale goes back to 1 before the ad and the menu animation triggers, undoing the
        // pause above.
        ResumeGame();
        ShowAd();

        animUI.SetBool("StartMenu", false);
        animUI.SetBool("InGame", false);
        animUI.SetBool("GameOver", true);

        gameOverText.text = "Game Over";
        endScoreText.text = "Score: " + gameScore.ToString("D4");
        if (newRecord) {
            newRecordText.gameObject.SetActive(true);
        }
        endMoneyText.text = "x " + money.ToString("D4");

        if (noAds == 0) {
            StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC, StartAppWrapper.BannerPosition.BOTTOM);
        }
    }

    public void AddMoney() {
        // Adds this run's coins to the total and saves it; coins itself is cleared at the next
        // TapStart.
        money += coins;
        PlayerPrefs.SetInt("money", money);
    }

    public void AddCoins(int c, Transform p = null) {
        // p must be non-null, since its scale is divided to cancel the parent's scale on the
        // effect.
        GameObject fx = Instantiate(fxParticles[4], new Vector3(player.transform.position.x, player.transform.position.y + 0.65f, 1.5f), Quaternion.Euler(-90,0,0), p);
        float newX = fx.transform.localScale.x / p.localScale.x;
        float newY = fx.transform.localScale.y / p.localScale.y;
        float newZ = fx.transform.localScale.z / p.localScale.z;

        fx.transform.localScale = new Vector3(newX, newY, newZ);

        coins += c;

        audio[0].PlayOneShot(sounds[3]);
    }

    /// <summary>
    /// Updates and saves the record only for the active difficulty and only when gameScore beats
    /// it, setting newRecord. It then reports all three saved records to their leaderboards,
    /// whether or not any changed.
    /// </summary>
    public void SetRecord() {
        switch (dificuldade) {
            case 0:
                if (recorde < gameScore) {
                    recorde = gameScore;
                    PlayerPrefs.SetInt("recorde", recorde);
                    newRecord = true;
                }
                break;
            case 1:
                if (hardRecorde < gameScore) {
                    hardRecorde = gameScore;
                    PlayerPrefs.SetInt("hardRecorde", hardRecorde);
                    newRecord = true;
                }
                break;
            case 2:
                if (xHardRecorde < gameScore) {
                    xHardRecorde = gameScore;
                    PlayerPrefs.SetInt("xHardRecorde", xHardRecorde);
                    newRecord = true;
                }
                break;
            default:
                Debug.LogError("Deu merda na dificuldade!\nDificuldade = " + dificuldade);
                break;
        }

        Social.ReportScore(recorde, GPGSIds.leaderboard__normal, (bool success) => {
            if (success) {

            } else {

            }
        });

        Social.ReportScore(hardRecorde, GPGSIds.leaderboard__hard, (bool success) => {
            if (success) {

            } else {

            }
        });

        Social.ReportScore(xHardRecorde, GPGSIds.leaderboard__extra_hard, (bool success) => {
            if (success) {

            } else {

            }
        });
    }

    /// <summary>
    /// Gives the ball, every current platform, the walls and the spawner the same starting speed.
    /// </summary>
    public void InitSpeedAll() {
        player.GetComponent<Ball>().InitSpeed(startingSpeed);

        Plataform[] p = FindObjectsOfType<Plataform>();

        foreach (Plataform plat in p) {
            plat.InitSpeed(startingSpeed);
        }
        foreach (Walls wall in walls) {
            wall.InitSpeed(startingSpeed);
        }
        spawner.InitSpeed(startingSpeed);
    }

    /// <summary>
    /// Puts levelMaxSpeed back to 1 and calls ResetSpeed on the same objects that InitSpeedAll sets
    /// up.
    /// </summary>
    public void ResetSpeedAll() {
        levelMaxSpeed = 1;
        player.GetComponent<Ball>().ResetSpeed();

        Plataform[] p = FindObjectsOfType<Plataform>();

        foreach(Plataform plat in p) {
            plat.ResetSpeed();
        }
        foreach (Walls wall in walls) {
            wall.ResetSpeed();
        }
        spawner.ResetSpeed();
    }

    // slowmo
    public void SlowMo(bool playSlowSFX = false) {
        // Stops any running slow motion first, so only one coroutine writes timeScale and a new
        // call restarts the full duration.
        if(slowMoCoroutine != null) {
            StopCoroutine(slowMoCoroutine);
        }
        slowMoCoroutine = StartCoroutine(SlowMo (slowMoTime, slowMoMag, slowMoFade));
        if(playSlowSFX) {
            audio[0].PlayOneShot(sounds[5]);
        }
    }

    IEnumerator WaitAnim() {
        yield return new WaitForSeconds(1);
        player.SetActive(true);
        scoreCounter.SetActive(true);
        RespawnPlayer(1);
    }

    /// <summary>
    /// Both phases advance by Time.fixedDeltaTime per frame, not real time. With time 2, fade 1 and
    /// fixedDeltaTime 0.02, it holds for 100 frames, then raises timeScale by 0.014 per frame for
    /// 50 frames, from 0.3 to about 1. The filler gains 0.02/3 per frame and reaches 1 after 150
    /// frames. A fade of 0 skips the second loop, so its division never runs.
    /// </summary>
    IEnumerator SlowMo(float time, float magnitude, float fade) {
        float timeTimer = 0;
        float fadeTimer = 0;
        float filler = time + fade;

        powerPanel.SetActive(true);
        timeFiller.fillAmount = 0;

        // Music pitch is set together with timeScale, so the music slows and speeds up with the
        // game.
        audio[1].pitch = Time.timeScale = magnitude;

        while (timeTimer < time) {
            timeTimer += Time.fixedDeltaTime;
            timeFiller.fillAmount += (1f / filler) * Time.fixedDeltaTime;
            yield return null;
        }
        while(fadeTimer < fade) {
            fadeTimer += Time.fixedDeltaTime;
            audio[1].pitch = Time.timeScale += ((1 - magnitude) / fade) * Time.fixedDeltaTime;
            timeFiller.fillAmount += (1f / filler) * Time.fixedDeltaTime;
            yield return null;
        }

        powerPanel.SetActive(false);
        // Sets exactly 1 at the end, clearing any rounding left from the fade steps.
        audio[1].pitch = Time.timeScale = 1;
    }

    IEnumerator PauseGameFor(float time) {
        Time.timeScale = 0;
        // The realtime wait is needed because a scaled wait would never finish while timeScale is
        // 0.
        yield return new WaitForSecondsRealtime(time);
        Time.timeScale = 1;
    }

    public void PauseGame() {
        Time.timeScale = 0;
    }

    public void ResumeGame() {
        Time.timeScale = 1;
    }

    public void AddScore() {
        score++;
    }

    public float GetMaxSpeed() {
        return levelMaxSpeed;
    }

    public float GetStartingSpeed() {
        return startingSpeed;
    }

    /// <summary>
    /// 0 opens the shop with a bottom banner (unless ads are off) and refreshes its contents; 1
    /// removes the banner and returns to the main menu. Any other value only plays the tap sound.
    /// </summary>
    public void TapShop(int i) {
        audio[0].PlayOneShot(sounds[0]);
        switch (i) {
            case 0:
                if (noAds == 0) {
                    StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC, StartAppWrapper.BannerPosition.BOTTOM);
                }
                ShopRefresh();
                animUI.SetBool("ShopMenu", true);
                animUI.SetBool("StartMenu", false);
                break;
            case 1:
                if (noAds == 0) {
                    if (StartAppWrapper.checkIfBannerExists(StartAppWrapper.BannerPosition.BOTTOM)) {
                        StartAppWrapper.removeBanner(StartAppWrapper.BannerPosition.BOTTOM);
                    }
                }
                animUI.SetBool("StartMenu", true);
                animUI.SetBool("ShopMenu", false);
                UpdateMainUI();
                break;
        }
    }

    public void ShopRefresh() {
        shopMoneyText = menus[3].transform.FindChild("MoneyPanel").FindChild("MoneyText").GetComponent<Text>();

        shopMoneyText.text = "x " + money.ToString("D4");

        // Goes through twelve buttons named "Button (0)" to "Button (11)", each matched to a
        // "shopBtn_" key with the same number. Only owned entries (value 1) have their images
        // switched; others are left unchanged. The Select image is then turned on for the index
        // saved as ballColor.
        for (int i = 0; i < 12; i++) {
            string buttonStr = "shopBtn_" + i;
            string objectName = "Button (" + i + ")";
            Transform button = menus[3].transform.FindChild("ShopItemPanel").FindChild("Viewport").FindChild("Content").FindChild(objectName);
            if (PlayerPrefs.HasKey(buttonStr)) {
                int x = PlayerPrefs.GetInt(buttonStr);
                if (x == 1) {
                    button.FindChild("HiddenImg").GetComponent<Image>().enabled = false;
                    button.FindChild("ColorImg").GetComponent<Image>().enabled = true;
                    button.FindChild("Gaveta").GetComponent<Image>().enabled = false;
                    button.FindChild("Gaveta").FindChild("Text").GetComponent<Text>().enabled = false;
                    button.FindChild("Select").GetComponent<Image>().enabled = false;
                }
            }
            if (PlayerPrefs.HasKey("ballColor")) {
                int y = PlayerPrefs.GetInt("ballColor");
                if (i == y) {
                    button.FindChild("Select").GetComponent<Image>().enabled = true;
                }
            }
        }

    }

    /// <summary>
    /// An unowned color costs 200: with 250 money the purchase leaves 50, marks it owned and equips
    /// it. With less than 200 nothing happens. An owned color is simply equipped.
    /// </summary>
    public void PurchaseColor(int id) {
        string buttonStr = "shopBtn_" + id;
        int x = 0;
        if (PlayerPrefs.HasKey(buttonStr)) {
            x = PlayerPrefs.GetInt(buttonStr);
        }
        if (x == 0) {
            if (money >= 200) {
                money -= 200;
                PlayerPrefs.SetInt("money", money);
                PlayerPrefs.SetInt("ballColor", id);
                x = 1;
                PlayerPrefs.SetInt(buttonStr, x);
                ShopRefresh();
            }
        } else {
            PlayerPrefs.SetInt("ballColor", id);
            ShopRefresh();
        }
    }

    /// <summary>
    /// Signs in first if needed; scores are reported and the leaderboard opens only after a
    /// successful sign-in, and a failed one does nothing.
    /// </summary>
    public void ShowLeaderboards() {
        // authenticate user:
        if (!Social.Active.localUser.authenticated) {
            Social.localUser.Authenticate((bool success) => {
                if (success) {
                    SetRecord();
                    Social.ShowLeaderboardUI();
                } else {

                }
            });
        } else {
            SetRecord();
            Social.ShowLeaderboardUI();
        }
    }

    public void ShowAd() {
        if (noAds == 0) {
            // The video is shown only if it is ready; otherwise the call is skipped without
            // retrying.
            if (Advertisement.IsReady("video")) {
                Advertisement.Show("video");
            }
        }
    }

    /// <summary>
    /// Saves the ads-off flag and hides menus[4], matching what Update does when it finds a
    /// receipt.
    /// </summary>
    public void NoAdsSuccess() {
        PlayerPrefs.SetInt("noAds", 1);
        noAds = 1;
        menus[4].SetActive(false);
    }

    public int GetNoAds() {
        return noAds;
    }
}
