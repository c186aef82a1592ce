// The host's part that Unity's scene and prefab files would hold: TitleScene, GameScene and the
// Resources prefabs, built from code. Not part of the game's own scripts.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    static GameObject sFallEffect;

    /// <summary>
    /// Registers both scenes and loads TitleScene.
    /// </summary>
    public static void Load()
    {
        Engine.Reset();
        SceneManager.Add("TitleScene", buildTitleScene);
        SceneManager.Add("GameScene", buildGameScene);
        SceneManager.LoadScene("TitleScene");
        Engine.Frame();
        Engine.Frame();
    }

    static void buildTitleScene()
    {
        var titleManager = make("TitleManager", null, typeof(TitleManager)).GetComponent<TitleManager>();
        var canvas = ui("Canvas", null);
        text("StartText", button("StartButton", canvas, titleManager.StartGame), "Tap to start");
    }

    static void buildGameScene()
    {
        var prefabs = make("Prefabs", null);
        prefabs.SetActive(false);
        buildPrefabs(prefabs.transform);

        // Player with its parts, following PlayerControlTarget
        var player = make("Player", null);
        player.tag = "Player";
        var renderer = make("Renderer", player.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(ReverseNormals));
        renderer.GetComponent<MeshFilter>().sharedMesh = holeMesh();
        var trigger = make("Trigger", player.transform, typeof(CapsuleCollider));
        trigger.tag = "Player";
        trigger.GetComponent<CapsuleCollider>().isTrigger = true;
        var xpCanvas = ui("XPCanvas", player.transform);
        ui("XpSlider", xpCanvas, typeof(Slider));
        var control = make("PlayerControlTarget", null, typeof(Rigidbody), typeof(PlayerControl));
        control.GetComponent<Rigidbody>().useGravity = false;
        var playerComponent = player.AddComponent<Player>();
        playerComponent.playerCamera = make("PlayerCamera", player.transform, typeof(Camera)).GetComponent<Camera>();
        playerComponent.EffectGO = make("ClearEffect", prefabs.transform);
        set(playerComponent, "mRendererGO", renderer);
        set(playerComponent, "mColliderGO", make("Collider", player.transform, typeof(CapsuleCollider)));
        set(playerComponent, "mTriggerGO", trigger);
        var radarCanvas = ui("RadarCanvas", player.transform);
        for (int i = 0; i < 4; i++)
        {
            ui("YamadaArrow" + i, radarCanvas, typeof(Image)).gameObject.tag = "UI_Arrow";
        }
        set(playerComponent, "mRadarCanvasGO", radarCanvas.gameObject);
        set(playerComponent, "mPointCanvasGO", ui("PointCanvas", player.transform).gameObject);
        set(playerComponent, "mXPCanvasGO", xpCanvas.gameObject);
        set(playerComponent, "mPointTextPrefab", prefabs.transform.Find("AddPointText").gameObject);
        set(playerComponent, "mPlayerControlGO", control);

        var gm = make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        make("SatoRoot", null);
        make("StageRoot", null);
        foreach (string navMeshName in new[] { "NavMeshObjects", "NavMeshObjects_Field" })
        {
            var navMesh = make(navMeshName, null, typeof(NavMeshSurface));
            for (int i = 0; i < 2; i++)
            {
                make("Block" + i, navMesh.transform, typeof(MeshRenderer)).SetActive(false);
            }
        }
        var patrolPoints = make("SatoPatrolPoints", null);
        for (int pattern = 0; pattern < 2; pattern++)
        {
            var patternGO = make("Pattern" + pattern, patrolPoints.transform);
            for (int i = 0; i < 4; i++)
            {
                float angle = (i * 90 + pattern * 45) * Mathf.Deg2Rad;
                make("Point" + i, patternGO.transform).transform.position = new Vector3(5f * Mathf.Cos(angle), 0f, 5f * Mathf.Sin(angle));
            }
        }
        make("PlayerStartPoint", null);
        var startPoints = make("PlayerStartPoints", null);
        for (int i = 0; i < 4; i++)
        {
            make("StartPoint" + i, startPoints.transform).transform.position = new Vector3(i < 2 ? -3f : 3f, 0f, i % 2 == 0 ? -3f : 3f);
        }

        var uiManager = make("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
        uiManager.StageButtonPrefab = prefabs.transform.Find("StageButtonPrefab").gameObject;
        buildCanvas(gm, uiManager);
    }

    static void buildCanvas(GameManager iGM, UIManager iUIManager)
    {
        var canvas = ui("Canvas_UI", null);

        var title = ui("Title", canvas);
        var titleText = text("TitleText", title, "タウンスイープ").gameObject.AddComponent<TextLocalizer>();
        titleText.englishText = "Town Sweep";
        titleText.englishFontSize = 60;
        text("ProgressText", title, "");
        text("TutorialStartText", button("TutorialStartButton", title, iGM.OnClick_StartTutorial), "");
        localized("WithoutSatoText", button("WithoutSatoStartButton", title, iGM.OnClick_StartWithoutSato), "佐藤なし", "Without Sato");
        localized("InstantDeathText", button("InstantDeathStartButton", title, iGM.OnClick_StartInstantDeath), "佐藤秒殺", "Instant Death");
        localized("RankingText", button("RankingButton", title, iGM.OnClick_Ranking), "ランキング", "Ranking");
        localized("MoreAppsText", button("MoreAppsButton", title, iGM.OnClick_MoreApps), "その他のアプリ", "More apps");
        for (int i = 0; i < 5; i++)
        {
            int index = i;
            button("AppIconButton" + i, title, () => iGM.OnClick_AppIconButton(index));
        }

        var selectLevel = ui("SelectLevel", canvas);
        for (int i = 0; i < GameDefines.MaxLevel; i++)
        {
            int level = i;
            var levelButton = button("Level" + (i + 1) + "Button", selectLevel, () => iGM.OnClick_SelectLevel(level));
            text("LevelNumberText", levelButton, (i + 1).ToString());
            lockImage(levelButton);
        }
        button("BackButton", selectLevel, iGM.OnClick_BackToTitle);

        var selectStage = ui("SelectStage", canvas);
        text("LevelText", selectStage, "");
        ui("StageButtons", selectStage);
        button("BackButton", selectStage, iGM.OnClick_BackToSelectLevel);

        var game = ui("Game", canvas);
        ui("LoadingBG", game, typeof(Image));
        text("CountDownText", game, "");
        text("TipsText", text("LoadingText", game, "Loading...").transform, "");
        ui("PointSlider", game, typeof(Slider));
        var stageInfo = ui("StageInfo", game, typeof(CanvasGroup));
        text("ClearConditionLabel", stageInfo, "");
        text("ClearConditionText", stageInfo, "");
        stageInfo.gameObject.SetActive(false);
        text("CurrentStageText", game, "");
        text("GoalPointText", game, "");
        text("CurrentPointText", game, "");
        iUIManager.RestYamadaText = text("RestYamadaText", game, "");
        iUIManager.TimeImage = ui("TimeImage", game, typeof(Image)).GetComponent<Image>();
        iUIManager.TimeText = text("TimeText", game, "");
        button("BackButton", game, iGM.OnClick_BackToSelectStage);

        var resultOK = ui("ResultOK", canvas);
        text("ClearText", resultOK, "").gameObject.AddComponent<TextEffect>();
        text("ResultTimeText", resultOK, "");
        ui("ForegroundImage", resultOK, typeof(Image));
        text("CurrentStageText", resultOK, "");
        text("NextButtonText", button("NextButton", resultOK, iGM.OnClick_NextStage), "");
        button("ReviewButton", resultOK, iGM.OnClick_Review);
        resultButtons(resultOK, iGM);

        var resultNG = ui("ResultNG", canvas);
        text("CurrentStageText", resultNG, "");
        text("RestSatoText", resultNG, "");
        resultButtons(resultNG, iGM);

        var resultUnlimited = ui("ResultUnlimited", canvas);
        text("PointText", resultUnlimited, "");
        text("SatoCountText", resultUnlimited, "");
        resultButtons(resultUnlimited, iGM);
    }

    static void resultButtons(Transform iScreen, GameManager iGM)
    {
        button("RetryButton", iScreen, iGM.OnClick_Retry);
        button("ShareButton", iScreen, iGM.OnClick_Share);
        button("RankingButton", iScreen, iGM.OnClick_Ranking);
        button("BackButton", iScreen, iGM.OnClick_BackToSelectStage);
    }

    static void buildPrefabs(Transform iHolder)
    {
        var stageButton = ui("StageButtonPrefab", iHolder, typeof(Button));
        text("StageText", stageButton, "");
        lockImage(stageButton);

        var pointText = text("AddPointText", iHolder, "");
        pointText.fontSize = 40;
        pointText.gameObject.AddComponent<AddPointUI>();

        sFallEffect = make("FallEffect", iHolder, typeof(randomParticleRotation));
        sFallEffect.GetComponent<randomParticleRotation>().y = true;

        // The town: eight benches in a ring and a cart that patrols, chasing a near player
        var town = make("SimpleTown", iHolder);
        for (int i = 0; i < 8; i++)
        {
            float angle = i * 45 * Mathf.Deg2Rad;
            obstacle("Bench" + i, town.transform, new Vector3(2.5f * Mathf.Cos(angle), 0f, 2.5f * Mathf.Sin(angle)), 1);
        }
        var cart = obstacle("Cart", town.transform, new Vector3(0f, 0f, -6f), 2);
        cart.gameObject.AddComponent<NavMeshAgent>().speed = 0.4f;
        cart.points = new[] { make("CartPointA", town.transform), make("CartPointB", town.transform) }.Select(go => go.transform).ToArray();
        cart.points[0].localPosition = new Vector3(-4f, 0f, -6f);
        cart.points[1].localPosition = new Vector3(4f, 0f, -6f);
        cart.SatoMovableGO = make("CartArea", town.transform, typeof(CapsuleCollider), typeof(SatoMovableArea));
        cart.SatoMovableGO.transform.localPosition = new Vector3(0f, 0f, -6f);
        cart.SatoMovableGO.GetComponent<CapsuleCollider>().isTrigger = true;
        cart.SatoMovableGO.GetComponent<CapsuleCollider>().radius = 3f;
        Resources.Add("Stage/SimpleTown", town);

        // Each tutorial stage: a line of Satos ahead of the start point, turned with the stage
        for (int level = 1; level <= GameDefines.MaxLevel; level++)
        {
            for (int stage = 1; stage <= GameDefines.MaxStage; stage++)
            {
                var stageGO = make("Stage" + level + "-" + stage, iHolder, typeof(StageInfo));
                var info = stageGO.GetComponent<StageInfo>();
                info.GoalPoint = 4 + level + stage;
                info.TimeLimit = 20f;
                for (int i = 0; i < info.GoalPoint + 2; i++)
                {
                    sato(stageGO.transform, new Vector3(0f, 0f, 1f + i * 0.5f), 1, false);
                }
                Resources.Add("Sato/Level" + level + "/" + stageGO.name, stageGO);
            }
            for (int quarter = 1; quarter <= 2; quarter++)
            {
                var satos = make("Stage" + level + "-Satos-" + quarter + "Q", iHolder);
                sato(satos.transform, new Vector3(-5f, 0f, 0f), 1, true).PatrolPatternIndex = quarter - 1;
                sato(satos.transform, new Vector3(0f, 0f, -5f), quarter == 2 ? -1 : 1, true).PatrolPatternIndex = quarter - 1;
                Resources.Add("Sato/Level" + level + "/" + satos.name, satos);
            }
        }

        // The challenges: a grid of Satos to score, a ring of Satos to keep clear of
        var withoutSato = make("Stage-WithoutSato", iHolder);
        for (int i = 0; i < 25; i++)
        {
            sato(withoutSato.transform, new Vector3((i % 5 - 2) * 1.5f, 0f, (i / 5 - 2) * 1.5f), 1, i % 5 == 0);
        }
        Resources.Add("Sato/Stage-WithoutSato", withoutSato);
        var instantDeath = make("Stage-InstantDeath", iHolder);
        for (int i = 0; i < 8; i++)
        {
            float angle = (i * 45 + 22.5f) * Mathf.Deg2Rad;
            sato(instantDeath.transform, new Vector3(6f * Mathf.Cos(angle), 0f, 6f * Mathf.Sin(angle)), 1, false);
        }
        Resources.Add("Sato/Stage-InstantDeath", instantDeath);
    }

    static Obstacle obstacle(string iName, Transform iParent, Vector3 iPosition, int iPoint)
    {
        var go = make(iName, iParent, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Obstacle));
        go.tag = "Obstacle";
        go.transform.localPosition = iPosition;
        go.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        go.GetComponent<Rigidbody>().isKinematic = true;
        var obstacle = go.GetComponent<Obstacle>();
        obstacle.Point = iPoint;
        obstacle.EffectGO = sFallEffect;
        return obstacle;
    }

    static Sato sato(Transform iParent, Vector3 iPosition, int iPoint, bool iPatrols)
    {
        var go = make("Sato", iParent, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Sato));
        go.tag = "Sato";
        go.transform.localPosition = iPosition;
        go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        go.GetComponent<Rigidbody>().isKinematic = true;
        if (iPatrols)
        {
            go.AddComponent<NavMeshAgent>().speed = 0.3f;
        }
        var sato = go.GetComponent<Sato>();
        sato.Point = iPoint;
        sato.EffectGO = sFallEffect;
        return sato;
    }

    /// <summary>
    /// The hole's inside: a small quad facing up.
    /// </summary>
    static Mesh holeMesh()
    {
        var mesh = new Mesh { name = "Hole" };
        mesh.vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, -0.5f) };
        mesh.normals = new[] { new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 0f) };
        mesh.subMeshCount = 1;
        mesh.SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
        return mesh;
    }

    static void lockImage(Transform iButton)
    {
        text("LockText", ui("LockImage", iButton, typeof(Image)), "locked");
    }

    static void localized(string iName, Transform iParent, string iJapanese, string iEnglish)
    {
        text(iName, iParent, iJapanese).gameObject.AddComponent<TextLocalizer>().englishText = iEnglish;
    }

    /// <summary>
    /// Parented before its components are added, so that under the inactive prefab holder none
    /// wakes; a RectTransform in the list becomes its transform.
    /// </summary>
    static GameObject make(string iName, Transform iParent, params Type[] iComponents)
    {
        var go = new GameObject(iName, iComponents.Where(t => t == typeof(RectTransform)).ToArray());
        go.transform.SetParent(iParent, false);
        foreach (Type type in iComponents.Where(t => t != typeof(RectTransform)))
        {
            go.AddComponent(type);
        }
        return go;
    }

    static Transform ui(string iName, Transform iParent, params Type[] iComponents)
    {
        return make(iName, iParent, iComponents.Prepend(typeof(RectTransform)).ToArray()).transform;
    }

    static Text text(string iName, Transform iParent, string iText)
    {
        var text = ui(iName, iParent, typeof(Text)).GetComponent<Text>();
        text.text = iText;
        return text;
    }

    static Transform button(string iName, Transform iParent, UnityAction iOnClick)
    {
        var button = ui(iName, iParent, typeof(Button));
        button.GetComponent<Button>().onClick.AddListener(iOnClick);
        return button;
    }

    /// <summary>
    /// A serialized private field, as the scene file would set it.
    /// </summary>
    static void set(object iTarget, string iField, object iValue)
    {
        iTarget.GetType().GetField(iField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(iTarget, iValue);
    }
}
