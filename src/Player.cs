/*
 * Keeps the player's growth state and mirrors it onto the scene. AddXp accumulates points, levels
 * up against mPlayerLevelDefines, and rescales the renderer, colliders, canvases, camera and the
 * separate PlayerControl object, whose speed it also sets. Movement is done by PlayerControl's
 * rigidbody, and ManualUpdate copies that object's position onto this transform. Start resolves
 * the scene references and then calls Setup, which resets everything to level 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class Player : MonoBehaviour
{
    /// <summary>
    /// updateLevel copies this from the current level row and pushes it to PlayerControl, so an
    /// Inspector value is replaced as soon as Setup runs.
    /// </summary>
    public float PlayerSpeed = 1.0f;
    /// <summary>
    /// Nine rows, index 0 to 8; mLevel indexes this list directly and stops at the last row.
    /// </summary>
    private List<PlayerLevelDefines> mPlayerLevelDefines = new List<PlayerLevelDefines>()
    {
        { new PlayerLevelDefines(){ NextLevelXp = 5, Scale = 0.5f, CameraDistance = 2.5f, Speed = 1.0f } },
        { new PlayerLevelDefines(){ NextLevelXp = 10, Scale = 0.675f, CameraDistance = 3.1f, Speed = 1.13f } },
        { new PlayerLevelDefines(){ NextLevelXp = 30, Scale = 0.911f, CameraDistance = 3.85f, Speed = 1.29f } },
        { new PlayerLevelDefines(){ NextLevelXp = 50, Scale = 1.23f, CameraDistance = 4.79f, Speed = 1.46f } },
        { new PlayerLevelDefines(){ NextLevelXp = 80, Scale = 1.66f, CameraDistance = 5.95f, Speed = 1.65f } },
        { new PlayerLevelDefines(){ NextLevelXp = 120, Scale = 2.24f, CameraDistance = 7.39f, Speed = 1.87f } },
        { new PlayerLevelDefines(){ NextLevelXp = 200, Scale = 3.03f, CameraDistance = 9.18f, Speed = 2.13f } },
        { new PlayerLevelDefines(){ NextLevelXp = 300, Scale = 4.24f, CameraDistance = 11.8f, Speed = 2.50f } },
        { new PlayerLevelDefines(){ NextLevelXp = 3000, Scale = 5.51f, CameraDistance = 14.14f, Speed = 2.73f } },
    }; 
    public Camera playerCamera;

    public GameObject EffectGO;

    private GameObject[] mYamadaArrowGOs;
    private const float ArrowRadius = 0.7f;

    [SerializeField]
    private GameObject mRendererGO;
    [SerializeField]
    private GameObject mColliderGO;
    [SerializeField]
    private GameObject mTriggerGO;
    [SerializeField]
    private GameObject mRadarCanvasGO;
    [SerializeField]
    private GameObject mPointCanvasGO;
    [SerializeField]
    private GameObject mXPCanvasGO;

    [SerializeField]
    private GameObject mPointTextPrefab;

    [SerializeField]
    private GameObject mPlayerControlGO;

    private Slider mXpSlider;
    private PlayerControl mPlayerControl;

    private Transform mTransform;
    private Transform mPlayerControlTransform;

    private int mTotalXp;
    public int TotalXp { get { return mTotalXp; } }
    /// <summary>
    /// Counts only toward the next level and drops by the threshold on level-up, while mTotalXp
    /// keeps the running sum.
    /// </summary>
    private int mCurrentXp;
    public int CurrentXp { get { return mCurrentXp; } }
    public int NextXp
    {
        get
        {
            return mPlayerLevelDefines[mLevel].NextLevelXp;
        }
    }
    public float CurrentScale { get { return mPlayerLevelDefines[mLevel].Scale; } }
    private int mLevel;
    public int Level { get { return mLevel; } }
    public Vector3 Pos { get { return mTransform.position; } }

    void Start()
    {
        // These lookups must come before Setup: updateXpUI uses the slider, updateLevel uses
        // mPlayerControl, and resetYamadaRadars walks the arrows.
        mYamadaArrowGOs = GameObject.FindGameObjectsWithTag("UI_Arrow");
        mPlayerControl = mPlayerControlGO.GetComponent<PlayerControl>();
        mXpSlider = GameObject.Find("XpSlider").GetComponent<Slider>();
        mTransform = transform;
        mPlayerControlTransform = mPlayerControlGO.transform;
        Setup();
    }

    public void ManualUpdate()
    {
        // The player follows the physics-driven control object instead of moving on its own.
        mTransform.position = mPlayerControlTransform.position;
    }

    public void Setup()
    {
        mTotalXp = 0;
        mCurrentXp = 0;
        mLevel = 0;
        updateXpUI();
        updateLevel();
        resetYamadaRadars();
    }

    public void SetStartPosition(Vector3 iPosition)
    {
        mPlayerControlGO.transform.position = iPosition;
        transform.position = iPosition;
        // The camera goes to its parent's origin and is then snapped to row 0's distance, (0, 2.5,
        // -2.5), with no animation, whatever the current level.
        playerCamera.transform.localPosition = Vector3.zero;
        setCameraDistance(mPlayerLevelDefines[0].CameraDistance);
    }

    public void ShowCompleteEffect()
    {
        Vector3 effectPos = transform.position;
        effectPos.y = 0;
        var effect = Instantiate(EffectGO, effectPos, Quaternion.identity);
        var scale = mPlayerLevelDefines[mLevel].Scale;
        effect.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void resetYamadaRadars()
    {
        for (int i = 0; i < mYamadaArrowGOs.Length; ++i)
        {
            mYamadaArrowGOs[i].SetActive(false);
        }
    }

    public void UpdateYamadaRadars(GameObject[] yamadaGOs)
    {

    }

    public void AddXp(int iXp)
    {
        // Negative XP can lower the current amount but not below 0; the total is not clamped and
        // can go negative.
        mCurrentXp = Mathf.Max(0, mCurrentXp + iXp);
        mTotalXp += iXp;

        {
            var go = Instantiate(mPointTextPrefab);
            go.transform.SetParent(mPointCanvasGO.transform);
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = Vector3.zero;
            // Text size follows the player: at level 3 it is 1.23 * 0.4 = 0.492.
            go.GetComponent<AddPointUI>().Setup(iXp, mPlayerLevelDefines[mLevel].Scale * 0.4f);
        }
        
        // Levels up at most once per call. At level 0 with 3 XP, adding 20 gives 23; that levels
        // once to 1 with 18 left against a threshold of 10, and the Slider clamps the 1.8 ratio.
        // The last row never levels up, so XP keeps growing there.
        if (mCurrentXp >= NextXp && mLevel < mPlayerLevelDefines.Count - 1)
        {
            mCurrentXp -= NextXp;
            mLevel++;
            updateLevel();
        }
        updateXpUI();
    }

    private void updateXpUI()
    {
        // The fill is current over threshold; for example, 7 of 10 gives 0.7.
        mXpSlider.value = mCurrentXp / (float)NextXp;
    }

    private void updateLevel()
    {
        var scale = mPlayerLevelDefines[mLevel].Scale;
        var rendererScale = mRendererGO.transform.localScale;
        // The renderer keeps its own height and scales only in x and z.
        mRendererGO.transform.localScale = new Vector3(scale, rendererScale.y, scale);
        mColliderGO.transform.localScale = new Vector3(scale, scale, scale);
        mTriggerGO.transform.localScale = new Vector3(scale, scale, scale);

        var triggerRadius = 0.4f;
        // The trigger is thinner at the first two levels: 0.3, then 0.35, then 0.4 from level 2
        // on.
        if (mLevel == 0)
        {
            triggerRadius = 0.3f;
        }
        else if (mLevel == 1)
        {
            triggerRadius = 0.35f;
        }
        mTriggerGO.GetComponent<CapsuleCollider>().radius = triggerRadius;
        mRadarCanvasGO.transform.localScale = new Vector3(scale, scale, scale);
        const float CanvasScale = 0.005f;
        // The canvases scale with the player: level 3 gives 0.005 * 1.23 = 0.00615.
        var pointCanvasScale = CanvasScale * scale;
        mPointCanvasGO.transform.localScale = new Vector3(pointCanvasScale, pointCanvasScale, pointCanvasScale);
        mXPCanvasGO.transform.localScale = new Vector3(pointCanvasScale, pointCanvasScale, pointCanvasScale);

        var cameraDistance = mPlayerLevelDefines[mLevel].CameraDistance;
        StartCoroutine(changeCameraDistance(cameraDistance));
        PlayerSpeed = mPlayerLevelDefines[mLevel].Speed;
        mPlayerControl.PlayerSpeed = PlayerSpeed;

        const float MinScale = 2.0f;
        // The control object does not shrink below 2: levels 0 to 4 all use 2.0, and level 5 uses
        // 2.24.
        float controlScale = Mathf.Max(MinScale, scale);
        mPlayerControlGO.transform.localScale = new Vector3(controlScale, controlScale, controlScale);
    }

    IEnumerator changeCameraDistance(float cameraDistance)
    {
        var startPosition = playerCamera.transform.localPosition;
        var endPosition = new Vector3(startPosition.x, cameraDistance, -cameraDistance);

        int count = 0;
        // Runs only while the camera sits below the target height, so a smaller distance leaves
        // the camera where it is. Slerp arcs about the parent origin and clamps t at 1. At about
        // 60 frames per second, t grows by about 0.033 per frame and reaches endPosition after
        // some 30 frames, which ends the loop.
        while (playerCamera.transform.localPosition.y < cameraDistance)
        {
            count++;
            playerCamera.transform.localPosition = Vector3.Slerp(startPosition, endPosition, count * 2.0f * Time.deltaTime);
            yield return null;
        }
    }

    private void setCameraDistance( float cameraDistance)
    {
        var oldPosition = playerCamera.transform.localPosition;
        var newPosition = new Vector3(oldPosition.x, cameraDistance, -cameraDistance);
        playerCamera.transform.localPosition = newPosition;
    }
}
