/*
 * Drives the game's screen flow on one canvas: ShowUI activates only the canvas child named for a
 * Step, then runs that step's setup, which fills texts from UserData and GameState. The Game setup
 * caches the HUD objects (loading image, countdown, slider, stage info, point texts) that
 * UpdateTime, UpdateXp, StartLoading, ShowStageInfo and the unlimited result screen use later, so
 * ShowUI(Step.Game) has to come before those calls. Start must run first, since it finds the
 * canvas and applies the safe area. Stage button clicks leave this class through the SelectStage
 * delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GooglePlayGames;

/// <summary>
/// Receives the zero-based index of the clicked stage button.
/// </summary>
public delegate void SelectStage(int n) ;

/// <summary>
/// Screens ShowUI can switch to; None has no canvas, so getGOName throws for it.
/// </summary>
public enum Step {
    None,
    Title,
    SelectLevel,
    SelectStage,
    Game,
    ResultOK,
    ResultNG,
	ResultUnlimited,
}

public class UIManager : MonoBehaviour
{
    [SerializeField]
    public Text RestYamadaText;
    [SerializeField]
    public Image TimeImage;
    [SerializeField]
    public Text TimeText;
    [SerializeField]
    public GameObject StageButtonPrefab;
    /// <summary>
    /// Each stage button invokes this with its zero-based index; if it is unassigned, a click
    /// throws a NullReferenceException.
    /// </summary>
    [SerializeField]
    public SelectStage SelectStage;

	/// <summary>
	/// The root canvas; its direct children are the per-step screens.
	/// </summary>
	private GameObject mCanvasGO;
	/// <summary>
	/// These HUD references are filled by setupGame and stay null until the Game screen has been
	/// shown once.
	/// </summary>
	private Text mCountDownText;
    private Image mLoadingImage;
    private Text mLoadingText;
    private Text mTipsText;
	private Slider mPointSlider;
    private Text mGoalPointText;
    private Text mCurrentPointText;
    private GameObject mStageInfo;
    private GameObject mReviewButton;

    // Use this for initialization
    void Start()
    {
		// GameObject.Find returns only active objects, so Canvas_UI must be active when Start
		// runs.
		mCanvasGO = GameObject.Find("Canvas_UI");

		ApplySafeArea();
        ShowUI(Step.Title);
    }

	/// <summary>
	/// Screens are matched by exact name from getGOName; a renamed screen object leaves every
	/// screen hidden.
	/// </summary>
	public void ShowUI(Step iStep) {
		// 切り替え
		string canvasName = getGOName(iStep);
		for (int i = 0; i < mCanvasGO.transform.childCount; i++) {
			GameObject child = mCanvasGO.transform.GetChild(i).gameObject;
			if(child.name == canvasName) {
                child.SetActive(true);
			} else {
				child.SetActive(false);
			}
		}

        // 画面設定処理
        switch(iStep) {
            // The setups run after activation because they locate objects with GameObject.Find,
            // which skips inactive ones.
            case Step.Title:
                setupTitle();
                break;

            case Step.SelectLevel:
                setupSelectLevel();
                break;

            case Step.SelectStage:
                setupSelectStage();
                break;

			case Step.Game:
				setupGame();
				break;

			case Step.ResultOK:
				setupResultOK();
				break;

			case Step.ResultNG:
				setupResultNG();
				break;

			case Step.ResultUnlimited:
				setupResultUnlimited();
				break;
		}
    }

    /// <summary>
    /// Points are capped at the goal, e.g. 150 of 100 shows 100 and a full slider; a goal of 0
    /// divides by zero in float arithmetic, which raises no exception but gives NaN or infinity.
    /// </summary>
    public void UpdateXp(int iXp, int iGoalPoint) {
        var tmpXp = Mathf.Min(iXp, iGoalPoint);
        mCurrentPointText.text = tmpXp.ToString();
        mPointSlider.value = (float) tmpXp / iGoalPoint;
    }

    /// <summary>
    /// The countdown overlay turns opaque from 10 seconds down and stays that way; only setupGame
    /// sets it back to transparent.
    /// </summary>
    public void UpdateTime(int remainTime, float ratio) {
		TimeText.text = remainTime.ToString();
		TimeImage.fillAmount = ratio ;

		if (remainTime <= 10) {
			var c = mCountDownText.color;
			c.a = 1.0f;
			mCountDownText.color = c;

			mCountDownText.text = remainTime.ToString();
		}
	}

    public void UpdateRemainSato(int iCount) {
        RestYamadaText.text = iCount.ToString();
    }

	/// <summary>
	/// Needs setupGame to have cached the loading image; the loading text is skipped when absent.
	/// </summary>
	public void StartLoading() {
		if(mLoadingText != null) {
            mLoadingText.gameObject.SetActive(false);
		}

        StartCoroutine(loading());
	}

    /// <summary>
    /// Alpha drops by the frame time each frame, so an opaque image fades in about one second; the
    /// do-while takes at least one step even when already transparent.
    /// </summary>
    IEnumerator loading() {
        do {
            Color c = mLoadingImage.color ;
            c.a = c.a - Time.deltaTime;
            mLoadingImage.color = c ;
            yield return null;
        } while(mLoadingImage.color.a > 0.0);
    }

    /// <summary>
    /// Children of the stage info panel are matched by name and filled per mode, then the panel is
    /// shown and its fade started.
    /// </summary>
    public void ShowStageInfo(int iGoalPoint, float iTimeLimit) {
        mGoalPointText.text = iGoalPoint.ToString() + " pt";

        for (int i = 0; i < mStageInfo.transform.childCount; i++) {
            GameObject child = mStageInfo.transform.GetChild(i).gameObject;
            if (child.name == "ClearConditionText")
            {
                string text = string.Empty;
                switch (GameState.Mode)
                {
                    case GameMode.Tutorial:
                        // Japanese systems get the Japanese wording and all others English, e.g.
                        // goal 100 and limit 60 give "100pt in 60s".
                        if (Application.systemLanguage == SystemLanguage.Japanese)
                        {
                            text = iTimeLimit + "秒で" + iGoalPoint + "pt";
                        }
                        else
                        {
                            text = iGoalPoint + "pt in " + iTimeLimit + "s";
                        }
                        break;
                    // The other modes show fixed localized texts instead of numbers.
                    case GameMode.WithoutSato:
                        text = Lean.Localization.LeanLocalization.GetTranslationText("WithoutSato");
                        break;
                    case GameMode.InstantDeath:
                        text = Lean.Localization.LeanLocalization.GetTranslationText("InstantDeath");
                        break;
                }
                child.GetComponent<Text>().text = text;
            }
            else if(child.name == "ClearConditionLabel")
            {
                string text = string.Empty;
                switch (GameState.Mode)
                {
                    case GameMode.Tutorial:
                        text = Lean.Localization.LeanLocalization.GetTranslationText("ClearConditionLabel");
                        break;
                    case GameMode.WithoutSato:
                        text = Lean.Localization.LeanLocalization.GetTranslationText("GoalLabel");
                        break;
                    case GameMode.InstantDeath:
                        text = Lean.Localization.LeanLocalization.GetTranslationText("GoalLabel");
                        break;
                }
                child.GetComponent<Text>().text = text;
            }

        }

        mStageInfo.SetActive(true);
        StartCoroutine(conditionFadeout());
    }

    /// <summary>
    /// Holds the panel fully visible for one second, then lowers the CanvasGroup alpha by frame
    /// time until it reaches zero; the panel object itself stays active.
    /// </summary>
    IEnumerator conditionFadeout() {
        var stageInfoCanvasGroup = mStageInfo.GetComponent<CanvasGroup>();
        stageInfoCanvasGroup.alpha = 1.0f;
        yield return new WaitForSeconds(1.0f);
        do {
            stageInfoCanvasGroup.alpha -= Time.deltaTime;
            yield return null;
        } while (stageInfoCanvasGroup.alpha > 0.0);
	}

    /// <summary>
    /// Progress is SelectableLevel times MaxStage plus that level's selectable stage, e.g. level 2
    /// and stage 3 give 19; once SelectableLevel reaches MaxLevel only the product is used, because
    /// SelectableStage throws for levels above 4.
    /// </summary>
    private void setupTitle() {
        int progress = 0;
        if (UserData.SelectableLevel >= GameDefines.MaxLevel)
        {
            progress = UserData.SelectableLevel * GameDefines.MaxStage;
        }
        else
        {
            progress = UserData.SelectableLevel * GameDefines.MaxStage + UserData.SelectableStage(UserData.SelectableLevel);
        }
        string progressText = string.Format(Lean.Localization.LeanLocalization.GetTranslationText("Progress"), progress, 40);
        GameObject.Find("ProgressText").GetComponent<Text>().text = progressText ;

        GameObject title = GameObject.Find("Title");
        // The extra mode buttons and the Tutorial label appear only once SelectableLevel reaches
        // MaxLevel.
        bool isTutorialClear = UserData.SelectableLevel >= GameDefines.MaxLevel;
        for (int i = 0; i < title.transform.childCount; i++)
        {
            GameObject child = title.transform.GetChild(i).gameObject;
            if (child.name == "WithoutSatoStartButton" || child.name == "InstantDeathStartButton")
            {
                child.SetActive(isTutorialClear);
            }
        }
        string startText = string.Empty;
        if (isTutorialClear)
        {
            startText = Lean.Localization.LeanLocalization.GetTranslationText("Tutorial");
        }
        else
        {
            startText = Lean.Localization.LeanLocalization.GetTranslationText("Start");
        }
        GameObject.Find("TutorialStartText").GetComponent<Text>().text = startText;
    }

    /// <summary>
    /// Buttons are found by name, Level1Button to Level5Button, and are unlocked when their
    /// zero-based index is at most SelectableLevel, e.g. SelectableLevel 2 unlocks Level1 to
    /// Level3.
    /// </summary>
    private void setupSelectLevel() {
        for (int i = 0; i < GameDefines.MaxLevel; i++)
        {
            bool isSelectable = false;

            if (i <= UserData.SelectableLevel)
            {
                isSelectable = true;
            }

            Transform buttonTransform = GameObject.Find("Level" + (i + 1) + "Button").transform;
            buttonTransform.Find("LockImage").gameObject.SetActive(!isSelectable);
        }
    }

    /// <summary>
    /// Shows the current level's localized name, creates the stage buttons on first use and
    /// refreshes their lock images on every visit.
    /// </summary>
    private void setupSelectStage()
    {
        GameObject levelText = GameObject.Find("LevelText");
        string key = "Level" + (GameState.Level+1);
        levelText.GetComponent<Text>().text = Lean.Localization.LeanLocalization.GetTranslationText(key);

        GameObject stageButtons = GameObject.Find("StageButtons");
        int childCount = stageButtons.transform.childCount;
        // An empty container means the buttons were never built; later visits reuse them.
        if (childCount == 0)
        {
            float width = Screen.width;
            float height = Screen.safeArea.height;
            float marginRatio = isTablet() ? 0.05f : 0.02f;
            // Each button takes a quarter of the width left after eight margins, divided by the
            // canvas scale, e.g. width 1080 on a phone: (1080 - 1080 * 0.02 * 8) * 0.25 = 226.8
            // before scaling.
            float buttonSize = (width - width * marginRatio * 8.0f) * 0.25f / mCanvasGO.transform.localScale.x;
            for (int i = 0; i < GameDefines.MaxStage; i++)
            {
                GameObject instance = GameObject.Instantiate(StageButtonPrefab);
                instance.transform.SetParent(stageButtons.transform, false);
                // Four columns a quarter of the width apart and two rows buttonWidth apart, e.g.
                // at width 1080 with margin 0.02, i = 5 lands in column 1, row 1 at x = 21.6 + 270
                // = 291.6.
                float buttonWidth = width * 0.4f; 
                float x = width * marginRatio + (i % 4) * width * 0.25f;
                float y = height * 0.22f + (i/4) * buttonWidth;
                // y was measured down from the top, so it is flipped into Unity's bottom-up screen
                // coordinates.
                y = height - y;
                instance.transform.position = new Vector3(x, y, 0.0f);

                instance.GetComponent<RectTransform>().sizeDelta= new Vector2(buttonSize, buttonSize);

                Transform stageText = instance.transform.Find("StageText");
                stageText.GetComponent<Text>().text = (i + 1).ToString();

                // Copying i gives each lambda its own value; capturing the loop variable itself
                // would make every button report its final value, 8.
                int stage = i;
                instance.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SelectStage(stage);
                });
            }
        }

        // Children are taken by index 0 to 7, so the container's first children must be these
        // buttons in creation order.
        for (int i = 0; i < GameDefines.MaxStage; i++)
        {
            bool isSelectable = false;

            // SelectableStage throws for levels outside 0 to 4, so GameState.Level must lie in
            // that range.
            if (i <= UserData.SelectableStage(GameState.Level))
            {
                isSelectable = true;
            }

            Transform instance = stageButtons.transform.GetChild(i);
            instance.Find("LockImage").gameObject.SetActive(!isSelectable);
        }
	}

	/// <summary>
	/// Scans the Game screen's direct children to cache HUD references and reset their start state,
	/// then sets the stage label and point texts and counts the play.
	/// </summary>
	private void setupGame() {
        GameObject gameUI = GameObject.Find("Game");
		for (int i = 0; i < gameUI.transform.childCount; i++) {
			GameObject child = gameUI.transform.GetChild(i).gameObject;
            // The loading background starts opaque for StartLoading to fade; the countdown starts
            // transparent until UpdateTime reaches 10.
            if(child.name == "LoadingBG") {
				child.SetActive(true);
                mLoadingImage = child.GetComponent<Image>();
                Color c = mLoadingImage.color ;
                c.a = 1.0f ;
                mLoadingImage.color = c ;
            } else if(child.name == "CountDownText") {
				mCountDownText = child.GetComponent<Text>();
				Color c = mCountDownText.color ;
				c.a = 0.0f ;
				mCountDownText.color = c ;
            } else if(child.name == "LoadingText") {
				mLoadingText = child.GetComponent<Text>();
				child.SetActive(true);
				// The tips text is the loading text's first child.
				mTipsText = child.transform.GetChild(0).gameObject.GetComponent<Text>();

			    // ゲームプレイ回数に応じてTipsTextを切り替える。
                // 切り替える為に、ゲームプレイ回数を2で割った時の余りで状態を切り替える。
			    var idx = GameState.PlayCount % 2;
                mTipsText.text = Lean.Localization.LeanLocalization.GetTranslationText("Tips" + idx.ToString());
            } else if (child.name == "PointSlider") {
                mPointSlider = child.GetComponent<Slider>();
            } else if (child.name == "StageInfo") {
                mStageInfo = child;
            }
		}
        string stageText = string.Empty;
        switch (GameState.Mode)
        {
            case GameMode.Tutorial:
                // Labels are one-based, e.g. Level 0 and Stage 2 show 1-3.
                stageText = (GameState.Level + 1) + "-" + (GameState.Stage + 1);
                break;
            case GameMode.WithoutSato:
                stageText = "Without Sato";
                break;
            case GameMode.InstantDeath:
                stageText = "Instant Death";
                break;
        }
        Text currentStageText = GameObject.Find("CurrentStageText").GetComponent<Text>();
        currentStageText.text = stageText;

        mGoalPointText = GameObject.Find("GoalPointText").GetComponent<Text>();
        mCurrentPointText = GameObject.Find("CurrentPointText").GetComponent<Text>();

        // Incremented after the tip is chosen, so the next game shows the other tip.
        GameState.PlayCount++;
	}

	/// <summary>
	/// Copies the final time and timer fill from the game HUD, so the Game screen must have been
	/// set up before.
	/// </summary>
	private void setupResultOK()
	{
		GameObject.Find("ResultTimeText").GetComponent<Text>().text = TimeText.text;
		GameObject.Find("ForegroundImage").GetComponent<Image>().fillAmount = TimeImage.fillAmount;

		string clearText = string.Empty;
		string nextButtonText = string.Empty;
		// Only the last stage of the last level, Level 4 and Stage 7 counted from zero, shows the
		// completion text and the ToTitle label.
		if (GameState.Level == GameDefines.MaxLevel-1 && GameState.Stage == GameDefines.MaxStage-1)
		{
			clearText = Lean.Localization.LeanLocalization.GetTranslationText("TutorialCompleted");
			nextButtonText = Lean.Localization.LeanLocalization.GetTranslationText("ToTitle");
		}
		else
		{
			clearText = Lean.Localization.LeanLocalization.GetTranslationText("Clear");
			nextButtonText = Lean.Localization.LeanLocalization.GetTranslationText("NextLevel");
		}

		GameObject.Find("ClearText").GetComponent<Text>().text = clearText;
		GameObject.Find("NextButtonText").GetComponent<Text>().text = nextButtonText;

		var stageText = (GameState.Level + 1) + "-" + (GameState.Stage + 1);
        Text currentStageText = GameObject.Find("CurrentStageText").GetComponent<Text>();
        currentStageText.text = stageText;

        // Hides the review button after tutorial levels 0 and 1 and shows it after later ones; it
        // is kept, as GameObject.Find misses it once hidden.
        if(mReviewButton == null) {
            mReviewButton = GameObject.Find("ReviewButton");
        }
        if(mReviewButton != null) {
            mReviewButton.SetActive(!(GameState.Level <= 1 && GameState.Mode == GameMode.Tutorial));
        }
	}

	private void setupResultNG() {
		var stageText = (GameState.Level + 1) + "-" + (GameState.Stage + 1);
        Text currentStageText = GameObject.Find("CurrentStageText").GetComponent<Text>();
        currentStageText.text = stageText;
	}

    /// <summary>
    /// Expects the ResultNG screen to be active so GameObject.Find can reach RestSatoText.
    /// </summary>
    public void updateResultNGYamada(int score) {
        Text yamadaPointText = GameObject.Find("RestSatoText").GetComponent<Text>();
        yamadaPointText.text = score.ToString();
	}

	/// <summary>
	/// Reads the point text cached by setupGame, so the Game screen must have been shown first.
	/// </summary>
	private void setupResultUnlimited() {
        GameObject.Find("PointText").GetComponent<Text>().text = mCurrentPointText.text + " pt";
		GameObject.Find("SatoCountText").GetComponent<Text>().text = GameState.FalledSatoCount.ToString();
	}

    /// <summary>
    /// Maps each step to the name of its canvas child; None and any other value throw.
    /// </summary>
    private string getGOName(Step iStep) {
        switch(iStep) {
            case Step.Title: return "Title";
            case Step.SelectLevel: return "SelectLevel";
            case Step.SelectStage: return "SelectStage";
		    case Step.Game: return "Game";
		    case Step.ResultOK: return "ResultOK";
		    case Step.ResultNG: return "ResultNG";
			case Step.ResultUnlimited: return "ResultUnlimited";
			default:
                throw new Exception("Unexpected iStep");
        }
    }

	//セーフエリアの設定を適応する
	void ApplySafeArea()
	{
		// Every screen's anchors become the safe area as fractions of the screen, e.g. a
		// 1000-pixel-high screen with a safe area from y 50 and height 900 gets vertical anchors
		// 0.05 to 0.95.
		for (int i = 0; i < mCanvasGO.transform.childCount; i++)
		{
			GameObject child = mCanvasGO.transform.GetChild(i).gameObject;
			var rectTransform = child.GetComponent<RectTransform>();
			var safeArea = Screen.safeArea;    //Screen.safeAreaが取得できるセーフエリア情報

			//Canvas(Screen.width,Screen.heigh)あたりの割合に変換してアンカーに入れ込む
			var anchorMin = safeArea.position;
			var anchorMax = safeArea.position + safeArea.size;
			anchorMin.x /= Screen.width;
			anchorMin.y /= Screen.height;
			anchorMax.x /= Screen.width;
			anchorMax.y /= Screen.height;
			rectTransform.anchorMin = anchorMin;
			rectTransform.anchorMax = anchorMax;
		}
	}

	/// <summary>
	/// A height-to-width ratio below 1.775 counts as a tablet, e.g. 2048/1536 = 1.33 does and
	/// 1920/1080 = 1.78 does not; any landscape screen counts too.
	/// </summary>
	private bool isTablet()
	{
		float aspect = (float)Screen.height / Screen.width;
		return aspect < 1.775;
	}
}
