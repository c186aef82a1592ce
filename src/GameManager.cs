/*
 * Runs the game flow. Start sets up leaderboards, ads, scene references and a LevelManager, then
 * shows the title. Button handlers step through the title, level and stage screens and call
 * startGame, which resets the GameState counters, picks a stage and starts the GameLoop coroutine.
 * That loop loads the stage, runs StagePlaying each frame until a clear, a cancel or time-out,
 * then calls showResult, which reports scores and may show an interstitial ad that the next
 * startGame replaces. The fields mTime, mIsClear and mIsCancelGame, together with the static
 * GameState and UserData, carry state between these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;
using Lean.Localization;

/// <summary>
/// Scripts on the default order 0 get their Awake, Start and Update calls before this component's.
/// </summary>
[DefaultExecutionOrder(1)]
public class GameManager : MonoBehaviour {
    Player mPlayer;
    PlayerControl mPlayerControl;
    UIManager mUIManager;
    LevelManager mLevelManager;
    /// <summary>
    /// Seconds left in the current stage; loadStage sets it from LimitTime and StagePlaying counts
    /// it down.
    /// </summary>
    float mTime;
    bool mIsClear;
    /// <summary>
    /// Set by OnClick_BackToSelectStage and read by both StagePlaying and GameLoop, so a cancel
    /// ends play and also suppresses the result screen.
    /// </summary>
    bool mIsCancelGame;
    BannerView mBannerView;
    InterstitialAd mInterstitial;
    /// <summary>
    /// True after an interstitial has been shown, so the next startGame loads a fresh one.
    /// </summary>
    bool mIsShowInterstitialAd = false;
    /// <summary>
    /// Handle to the running GameLoop, kept so that a new game can stop the previous loop.
    /// </summary>
    Coroutine mGameLoop;

	private void Awake()
	{
        Debug.Log(SystemInfo.deviceUniqueIdentifier);
        // On a device whose identifier matches either listed value, the saved stage limit is
        // raised to 8 for levels 0 to 4 and the level limit to 5.
        if ("DEV_DEVICE_ID_1" == SystemInfo.deviceUniqueIdentifier ||
            "DEV_DEVICE_ID_2" == SystemInfo.deviceUniqueIdentifier)
        {
            //開発機
            // ステージ全開放
            UserData.SetSelectableStage(0, 8);
            UserData.SetSelectableStage(1, 8);
            UserData.SetSelectableStage(2, 8);
            UserData.SetSelectableStage(3, 8);
            UserData.SetSelectableStage(4, 8);
            UserData.SelectableLevel = 5;
        }
	}

	void Start(){
        setupRanking();

        setupAd();

        //Get references
        mPlayer = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        mPlayerControl = GameObject.Find("PlayerControlTarget").GetComponent<PlayerControl>();
        mUIManager = GameObject.Find("UIManager").GetComponent<UIManager>();
        // The stage screen calls this delegate, so every stage choice passes through selectStage's
        // unlock check.
        mUIManager.SelectStage = selectStage;

        GameObject satoRoot = GameObject.Find("SatoRoot");
        GameObject stageRoot = GameObject.Find("StageRoot");
        mLevelManager = new LevelManager();
        mLevelManager.Init(stageRoot, satoRoot);
        mUIManager.ShowUI(Step.Title);
        setupTitle();
    }

    void setupAd() {
        // アプリID
        string adMobAppId = "YOUR_ADMOB_APP_ID";
        // 広告ユニットID
        string adMobUnitID = "YOUR_BANNER_AD_UNIT_ID"; // バナー

        // 初期化します。
        MobileAds.Initialize(adMobAppId);
        // BannerViewを作成します。
        mBannerView = new BannerView(adMobUnitID, AdSize.SmartBanner, AdPosition.Bottom);
        // Requests from the registered test devices are treated as test requests by the ads
        // library.
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice("TEST_DEVICE_ID_1") // Nexus 5
            .AddTestDevice("TEST_DEVICE_ID_2") // Pixel XL
            .Build();
        // 広告を読み込みます。
        mBannerView.LoadAd(request);

        // The first interstitial is preloaded here so it can be ready by the time showResult
        // checks IsLoaded.
        setupInterstitialAd();
    }

    void setupRanking() {
        // 初期化・ランキング表示条件
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        // Activate makes Play Games the backend of Unity's Social API, which sendRanking and
        // showRanking use; the sign-in result is ignored.
        GooglePlayGames.PlayGamesPlatform.Activate();
        // サインイン
        Social.localUser.Authenticate((bool success) => {
            // No-op
        });
    }

    void setupTitle() {
        var navMeshList = GameObject.Find("NavMeshObjects").transform;
        // Children are activated before each bake so that they are part of the built nav mesh.
        for (int x = 0; x < navMeshList.childCount; x++)
        {
            navMeshList.GetChild(x).gameObject.SetActive(true);
        }
        var navMeshSurface = GameObject.Find("NavMeshObjects").GetComponent<UnityEngine.AI.NavMeshSurface>();
        navMeshSurface.BuildNavMesh();

        var navMeshListField = GameObject.Find("NavMeshObjects_Field").transform;
        for (int x = 0; x < navMeshListField.childCount; x++) {
            navMeshListField.GetChild(x).gameObject.SetActive(true);
        }
        var navMeshSurfaceField = GameObject.Find("NavMeshObjects_Field").GetComponent<UnityEngine.AI.NavMeshSurface>();
        navMeshSurfaceField.BuildNavMesh();

        // ナビメッシュ用障害物を非表示にします
        for (int x = 0; x < navMeshList.childCount; x++)
            navMeshList.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
        // The obstacles stay active and keep shaping the baked mesh, but their renderers are
        // switched off so they are not drawn.
        for (int x = 0; x < navMeshListField.childCount; x++)
            navMeshListField.GetChild(x).GetComponent<MeshRenderer>().enabled = false;

        // タイトル画面のセットアップ
        GameObject[] satoGOs = GameObject.FindGameObjectsWithTag("Sato");
        GameObject patrolRoot = GameObject.Find("SatoPatrolPoints");
        // Every object tagged Sato gets the shared patrol point root.
        foreach (GameObject x in satoGOs) x.GetComponent<Sato>().Init(patrolRoot);
    }
    
    /// <summary>
    /// ゲーム開始
    /// </summary>
    /// <param name="iLevel"></param>
    /// <param name="iStage"></param>
    void startGame(int iLevel,int iStage,GameMode iMode) {
        // The mode is stored before ShowUI and the loop start, because StagePlaying, showResult
        // and sendRanking all branch on GameState.Mode.
        GameState.Mode = iMode;
        mIsCancelGame = false;
        // 落とした佐藤さんのカウントを初期化する
        GameState.FalledSatoCount = 0;
        GameState.FalledSatoKingCount = 0;
        GameState.IsFalledSato = false;

        mUIManager.ShowUI(Step.Game);
        int stage = iStage;
        if (GameMode.Tutorial != iMode) {
            // Random.Range with ints excludes the upper bound, so the factor is 0 to 3; for
            // example 2 gives 2*90+45 = 225. The tutorial keeps the requested stage instead.
            stage = Random.Range(0, 4) * 90 + 45; // 45,135,225,315
        }
        // インタースティシャル広告の表示
        if (mIsShowInterstitialAd) {
            // The ad shown on the last result is destroyed and a new one loaded here.
            setupInterstitialAd();
            mIsShowInterstitialAd = false;
        }

        // ゲーム開始
        // The loop of a game cancelled less than 0.5 s ago is stopped, so its result can't show.
        if (mGameLoop != null) {
            StopCoroutine(mGameLoop);
        }
        mGameLoop = StartCoroutine(GameLoop(iLevel, stage));
    }

    void setupInterstitialAd() {
        // InterstitialAdを作成します。
        string adMobUnitID = "YOUR_INTERSTITIAL_AD_UNIT_ID"; // インタースティシャル
        // The old ad is destroyed before it is replaced, so only one instance is ever held.
        if (mInterstitial != null) {
            mInterstitial.Destroy();
        }
        mInterstitial = new InterstitialAd(adMobUnitID);
        // インタースティシャル広告を読み込みます。
        AdRequest request = new AdRequest.Builder().Build();
        mInterstitial.LoadAd(request);
    }

    IEnumerator GameLoop(int iLevel,int iStage)
    {
        // The loop waits one frame before loading the stage.
        yield return null;
        yield return StartCoroutine(StageStarting(iLevel,iStage));
        mUIManager.StartLoading();
        // Stage info is read from the LevelManager only after StageStarting has set up the stage.
        mUIManager.ShowStageInfo(mLevelManager.ClearTargetXp,mLevelManager.LimitTime);

        yield return StartCoroutine(StagePlaying());

        if (mIsClear) {
            mPlayer.ShowCompleteEffect();
        }

        yield return new WaitForSeconds(0.5f);
        // A cancel during play, or during this half-second wait, ends the coroutine before any
        // result is shown.
        if(mIsCancelGame){
            yield break;
        }

        if (mIsClear) {
            // After a clear the result appears 0.8 s after play ends rather than 0.5 s.
            yield return new WaitForSeconds(0.3f);
        }

        showResult();
    }

    IEnumerator StageStarting(int iLevel,int iStage) {

        // The clear flag is reset before loading, because StagePlaying's do-while tests it only
        // after the first frame.
        mIsClear = false;
        mPlayer.Setup();

        loadStage(iLevel,iStage);

        // A zero-second wait still yields, so StageStarting finishes on a later frame.
        yield return new WaitForSeconds(0.0f);
    }

    IEnumerator StagePlaying()
    {
        int satoCount;
        GameObject[] satoGOs;
        // Each frame runs in a fixed order: input, player, obstacles, converting queued points
        // into XP, moving Satos, then updating the UI. The body always runs at least once.
        do{
            // Playerの入力更新
            mPlayerControl.ManualUpdate();

            // Player自体の更新
            mPlayer.ManualUpdate();

            // stageの更新
            mLevelManager.UpdateObstacles(mPlayer.Level,mPlayer.Pos);

            // Playerのレベルを更新
            updatePlayerLevel();

            // Satoたちを前進させる
            mLevelManager.UpdateSatos(mPlayer.Pos);

            // SatoGameObjectを更新
            satoGOs = mLevelManager.GetRemainingSato();
            satoCount = satoGOs.Length;

            // 残り佐藤さん表示を更新
            mUIManager.UpdateRemainSato(satoCount);

            // XPを更新
            mUIManager.UpdateXp(mPlayer.TotalXp,mLevelManager.ClearTargetXp);

            // Time
            mTime -= Time.deltaTime;
            // The timer shows whole seconds rounded up together with the fraction left; for
            // example 12.3 s of 60 shows 13 and 0.205.
            mUIManager.UpdateTime(Mathf.CeilToInt(mTime), (mTime / mLevelManager.LimitTime));

            //==============
            //クリア条件の確認----------
            switch (GameState.Mode) {
                case GameMode.Tutorial:
                    if (mPlayer.TotalXp >= mLevelManager.ClearTargetXp) {
                        mIsClear = true;
                    }
                    break;
                // Endless mode never sets the clear flag, so it only ends when time runs out or
                // the game is cancelled.
                case GameMode.WithoutSato:
                    break;
                case GameMode.InstantDeath:
                    // Instant-death mode clears as soon as any Sato has fallen. Points queued
                    // after this frame's earlier updatePlayerLevel are flushed here, so they count
                    // before the loop exits.
                    mIsClear = GameState.IsFalledSato;
                    if (GameState.IsFalledSato) {
                        updatePlayerLevel();
                        mUIManager.UpdateXp(mPlayer.TotalXp, mLevelManager.ClearTargetXp);
                    }
                    break;
            }
            //--------------
            //ゲームオーバーの確認-----
            yield return null;
        } while (!mIsClear && !mIsCancelGame && mTime>0.0f);


        // ゲームの教習に用いたステージ情報のクリーンアップ
        if (mIsClear) {
            // 障害物の終了処理：finishorにぶつけたら昇降モーションの前に
            //                  崩壊するのを防ぐ
            mLevelManager.FinishObstacles();
            
            //ステージの開放------------
            if (GameMode.Tutorial == GameState.Mode) {
                // Unlocking uses GameState.Level and Stage, which selectStage set, not GameLoop's
                // parameters. Clearing the highest open stage raises the limit by one, so with a
                // limit of 3, clearing stage 3 makes it 4.
                if (GameState.Stage >= UserData.SelectableStage(GameState.Level)) {
                    UserData.SetSelectableStage(GameState.Level, GameState.Stage + 1);
                }
                //次のレベルの開示--------------
                if (7 == GameState.Stage && GameState.Level >= UserData.SelectableLevel) {
                    UserData.SelectableLevel = GameState.Level + 1;
                }
            }
        }
    }

    void showResult() {
        // リザルトの表示
        // 次のステージ表示
        if (GameMode.WithoutSato == GameState.Mode || GameMode.InstantDeath == GameState.Mode) {
            // Both unlimited modes show the same result screen whether or not mIsClear is set.
            mUIManager.ShowUI(Step.ResultUnlimited);
        } else if (mIsClear) {
            mUIManager.ShowUI(Step.ResultOK);
        } else {
            mUIManager.ShowUI(Step.ResultNG);
        }
        // 累計佐藤さんを職場へ送還
        UserData.TotalSatoCount += GameState.FalledSatoCount;
        sendRanking();

        // 広告表示のカウント
        GameState.ClearCount++;
        if (mInterstitial.IsLoaded() && 4 < GameState.ClearCount) {
            mInterstitial.Show();
            mIsShowInterstitialAd = true;
        }
    }

    void loadStage(int iLevel, int iStage) {
        // SetupStage must run before LimitTime is read for the timer.
        mLevelManager.SetupStage(iLevel, iStage);

        mTime = mLevelManager.LimitTime;
        if (GameState.Mode == GameMode.Tutorial) {
            GameObject startPointGO = GameObject.Find("PlayerStartPoint");
            mPlayer.SetStartPosition(startPointGO.transform.position);
        } else {
            GameObject playerRootGO = GameObject.Find("PlayerStartPoints");
            // The int overload excludes childCount, so any child index from 0 to childCount-1 can
            // be chosen.
            int childNum = Random.Range(0, playerRootGO.transform.childCount);
            Transform startPointGO = playerRootGO.transform.GetChild(childNum);
            mPlayer.SetStartPosition(startPointGO.position);
        }
    }

    void updatePlayerLevel() {
        // The queued points are read and then cleared, so each point is added as XP only once.
        int[] points = GameState.Instance.GetAllPoints();
        GameState.Instance.ClearPoints();
        foreach (int x in points) {
            mPlayer.AddXp(x);
        }
    }

    // ブロック画面から呼ばれる

	void selectStage(int iStage){
		// Only stages up to the saved limit for the current level can start; the stage screen,
		// OnClick_NextStage and OnClick_Retry all go through here.
		if (iStage <= UserData.SelectableStage(GameState.Level)) {
            GameState.Stage = iStage;
            startGame(GameState.Level,iStage, GameMode.Tutorial);
		}
	}

    /// <summary>
    /// 佐藤無限飛翔
    /// </summary>
    public void OnClick_StartWithoutSato()
    {
        startGame(0,0, GameMode.WithoutSato);
    }
    /// <summary>
    /// 佐藤秒殺
    /// </summary>
    public void OnClick_StartInstantDeath()
    {
        startGame(0, 0, GameMode.InstantDeath);
    }

	public void OnClick_StartTutorial(){
            mUIManager.ShowUI(Step.SelectLevel);
	}
	
	public void OnClick_SelectLevel(int iLevel){
		// Levels above the saved level limit are ignored, and the screen stays as it is.
		if (iLevel <= UserData.SelectableLevel) {
			GameState.Level = iLevel;
			mUIManager.ShowUI(Step.SelectStage);
		}
	}

	public void OnClick_BackToTitle(){
		mUIManager.ShowUI(Step.Title);
	}

	public void OnClick_BackToSelectLevel(){
		mUIManager.ShowUI(Step.SelectLevel);
	}
	
	public void OnClick_BackToSelectStage(){
        // The flag ends StagePlaying's loop and makes GameLoop skip the result after its
        // half-second wait.
        mIsCancelGame = true;
        if (GameMode.Tutorial == GameState.Mode) {
            mUIManager.ShowUI(Step.SelectStage);
        } else {
            OnClick_BackToTitle();
        }
	}
	
	public void OnClick_NextStage(){
		if (GameState.IsLastStage) {
			mUIManager.ShowUI(Step.Title);
			return;
		}
		// Stage 7 moves on to the next level, and the modulo wraps the stage; if MaxStage is 8,
		// stage 7 becomes stage 0 of the next level.
		if (GameState.Stage == 7) {
			GameState.Level++;
		}
		GameState.Stage = (GameState.Stage + 1) % GameDefines.MaxStage;
        selectStage(GameState.Stage);
	}
	
	public void OnClick_Retry(){
        // The tutorial replays the same stage through the unlock check, while the other modes
        // start again with a new random stage.
        if (GameMode.Tutorial == GameState.Mode) {
            selectStage(GameState.Stage);
        } else {
            startGame(0, 0, GameState.Mode);
        }
	}

	public void OnClick_Share(){
        if (GameMode.Tutorial == GameState.Mode) {
            // チュートリアルモード
            string subject = LeanLocalization.GetTranslationText("Title");
            int totalStage = 0;
            // Progress counts all stages of the levels below the limit plus the unlocked stages of
            // the limit level; for example, level limit 2 with stage limit 3 and MaxStage 8 gives
            // 19. At or past MaxLevel only full levels count. This matches getClearStages.
            if (UserData.SelectableLevel >= GameDefines.MaxLevel) {
                totalStage = UserData.SelectableLevel * GameDefines.MaxStage;
            }
            else {
                totalStage = UserData.SelectableLevel * GameDefines.MaxStage + UserData.SelectableStage(UserData.SelectableLevel);
            }
            string text = string.Format(LeanLocalization.GetTranslationText("SNSMessage"), totalStage);

            new NativeShare()
                .SetSubject(subject)
                .SetText(text)
                .Share();
        } else {
            // 無限やファイナルスタージ
            StartCoroutine(shareScreenshot());
        }
    }

    IEnumerator shareScreenshot() {
        string fileName = "screenshot.png";
        string imgPath = Application.persistentDataPath + "/" + fileName;
        // The old file is deleted first, so the Exists poll below succeeds only once the new
        // capture has been written.
        System.IO.File.Delete(imgPath);
        // On mobile platforms Unity writes a bare file name under persistentDataPath, which is the
        // path polled below.
        ScreenCapture.CaptureScreenshot(fileName);

        while (true) {
            // The file is checked once per frame, because the capture is written at the end of a
            // frame rather than during this call.
            if (System.IO.File.Exists(imgPath)) {
                break;
            }
            yield return null;
        }

        string title = LeanLocalization.GetTranslationText("Title") + " https://share.example/app";
        string text = title;
        new NativeShare()
            .AddFile(imgPath)
            .SetSubject(title)
            .SetText(text)
            .Share();
    }

    public void OnClick_Ranking()
    {
        showRanking();
    }

    public void OnClick_Review()
    {
        Application.OpenURL("market://details?id="+Application.identifier);
    }

    public void OnClick_MoreApps()
    {
        Application.OpenURL("market://search?q=pub:Daltevo%20Pelvozo");

    }

    public void OnClick_AppIconButton(int iAppIndex) {
        // Only indices 0 to 4 open a store page; any other value does nothing.
        switch (iAppIndex) {
            case 0:
                Application.OpenURL("market://details?id=jp.daltevo_pelvozo.bowlingpuzzle");
                break;
            case 1:
                Application.OpenURL("market://details?id=jp.daltevoosawa.CityBowling");
                break;
            case 2:
                Application.OpenURL("market://details?id=jp.daltevoosawa.CityGolf");
                break;
            case 3:
                Application.OpenURL("market://details?id=jp.daltevoosawa.YamadaOtoshi");
                break;
            case 4:
                Application.OpenURL("market://details?id=jp.daltevoosawa.IceSoccer");
                break;
        }

    }


    // Award ranking score
    void sendRanking() {
        string ID_TUTORIAL = "LEADERBOARD_ID_TUTORIAL"; // 達成記録
        string ID_TOTAL_SATO = "LEADERBOARD_ID_TOTAL_SATO";// 累積撃破数
        string ID_ENDLESS = "LEADERBOARD_ID_ENDLESS";   // 佐藤無限飛翔
        string ID_INSTANT = "LEADERBOARD_ID_INSTANT";   // 佐藤秒殺

        // The cumulative fall count is reported after every game, in every mode; all the callbacks
        // ignore success.
        Social.ReportScore(UserData.TotalSatoCount, ID_TOTAL_SATO, (bool success) => {
            // No-op
        });

        // The tutorial reports stage progress, and the two unlimited modes report the final
        // TotalXp to their own boards.
        switch (GameState.Mode) {
            case GameMode.Tutorial:
                Social.ReportScore(getClearStages(), ID_TUTORIAL, (bool success) => {
                // No-op
            });
                break;
            case GameMode.WithoutSato:
                Social.ReportScore(mPlayer.TotalXp, ID_ENDLESS, (bool success) => {
                // No-op
            });
                break;
            case GameMode.InstantDeath:
                Social.ReportScore(mPlayer.TotalXp, ID_INSTANT, (bool success) => {
                // No-op
            });
                break;

        }
    }
    void showRanking() {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// 総ステージクリア数
    /// </summary>
    int getClearStages() {
        int totalStage = 0;
        if (UserData.SelectableLevel >= GameDefines.MaxLevel) {
            totalStage = UserData.SelectableLevel * GameDefines.MaxStage;
        }
        else {
            totalStage = UserData.SelectableLevel * GameDefines.MaxStage + UserData.SelectableStage(UserData.SelectableLevel);
        }
        return totalStage;
    }
}
