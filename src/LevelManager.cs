/*
 * Builds and tears down the playable stage. SetupStage first destroys whatever sits under the two
 * roots handed to Init. It then instantiates the town, bakes its navigation meshes, spawns the
 * Sato set for the current GameState mode and gathers the active obstacles. The arrays filled
 * there, mSatoGOs and mObstacles, are the state that the per-frame UpdateSatos and
 * UpdateObstacles, FinishObstacles and GetRemainingSato walk, so Init and then SetupStage must run
 * before any of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// 次の面に関する挙動を担当
/// </summary>
public class LevelManager
{
    /// <summary>
    /// Parents for the instantiated town and Sato prefabs; ClearStage destroys every child of both
    /// on the next SetupStage.
    /// </summary>
    private GameObject mStageRootGO;
    private GameObject mSatoRootGO;
    /// <summary>
    /// Entries stay here after a Sato falls and is deactivated; IsFalled is what tells them apart.
    /// </summary>
    private GameObject[] mSatoGOs;
    private Obstacle[] mObstacles;

    /// <summary>
    /// Both stay at their defaults until a mode case in setupSatos assigns them; a GameMode without
    /// a case there keeps the previous stage's values.
    /// </summary>
    private int mClearTargetXp;
    public int ClearTargetXp { get { return mClearTargetXp; } }
    private float mLimitTime;
    public float LimitTime { get { return mLimitTime; } }

    public LevelManager()
    {
    }

    /// <summary>
    /// Must run before SetupStage, since ClearStage dereferences both roots.
    /// </summary>
    public void Init(GameObject iStageRootGO, GameObject iSatoRootGO)
    {
        mStageRootGO = iStageRootGO;
        mSatoRootGO = iSatoRootGO;
    }

    /// <summary>
    /// ステージを初期化
    /// </summary>
    public void ClearStage()
    {
        // Destroy is deferred to the end of the frame, so the children stay in place and indexing
        // up to the count read here visits each one once.
        var stageChildCount = mStageRootGO.transform.childCount;
        for( int i = 0; i < stageChildCount; ++i )
        {
            // Deactivating first hides the old objects from GameObject.Find and
            // FindGameObjectsWithTag, which return only active objects, so the searches later in
            // the same SetupStage do not pick them up.
            mStageRootGO.transform.GetChild(i).gameObject.SetActive(false);
            UnityEngine.Object.Destroy(mStageRootGO.transform.GetChild(i).gameObject);
        }

        var satoChildCount = mSatoRootGO.transform.childCount;
        for (int i = 0; i < satoChildCount; ++i)
        {
            mSatoRootGO.transform.GetChild(i).gameObject.SetActive(false);
            UnityEngine.Object.Destroy(mSatoRootGO.transform.GetChild(i).gameObject);
        }

        // Releases assets no longer referenced and forces a managed collection, both blocking
        // calls paid once per stage change.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// ステージを生成
    /// </summary>
    public void SetupStage( int iLevel, int iStage)
    {
        // A level at or past GameDefines.MaxLevel logs an error and returns before ClearStage,
        // leaving the current stage and arrays untouched.
        if( GameDefines.MaxLevel <= iLevel )
        {
            Debug.LogError("iLevel >= GameDefines.MaxLevel");
            return;
        }
        // createStage bakes the nav meshes before setupSatos lets each Sato set a NavMeshAgent
        // destination, and the obstacle search runs after both prefabs exist.
        ClearStage();
        createStage(iLevel, iStage);
        setupSatos(iLevel, iStage);
        setupObstacles();
    }

    /// <summary>
    /// mObstacles is null until the first SetupStage, so this method and FinishObstacles must
    /// follow it.
    /// </summary>
    public void UpdateObstacles(int iPlayerLevel, Vector3 iPlayerPos)
    {
        for (int i = 0; i < mObstacles.Length; ++i)
        {
            mObstacles[i].ManualUpdate(iPlayerLevel, iPlayerPos);
        }
    }

    public void UpdateSatos(Vector3 iPlayerPos)
    {
        for (int i = 0; i < mSatoGOs.Length; ++i)
        {
            mSatoGOs[i].GetComponent<Sato>().ManualUpdate(iPlayerPos);
        }
    }

    public void FinishObstacles()
    {
        for (int i = 0; i < mObstacles.Length; ++i)
        {
            mObstacles[i].Finish();
        }
    }

    /// <summary>
    /// Returns a new array of the Satos whose IsFalled is still false; for example, five spawned
    /// with two fallen gives three.
    /// </summary>
    public GameObject[] GetRemainingSato()
    {
        List<GameObject> result = new List<GameObject>();
        for (int i = 0; i < mSatoGOs.Length; ++i)
        {
            if (!mSatoGOs[i].GetComponent<Sato>().IsFalled)
            {
                result.Add(mSatoGOs[i]);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// お店のギミックを生成
    /// </summary>
    private void setupObstacles()
    {
        // Only active objects tagged Obstacle are returned; tagged objects without an Obstacle
        // component are skipped rather than stored as null.
        var obstaclesGO = GameObject.FindGameObjectsWithTag("Obstacle");
        var obstacleList = new List<Obstacle>();
        foreach( GameObject go in obstaclesGO )
        {
            Obstacle obstacle = go.GetComponent<Obstacle>();
            if( null != obstacle)
            {
                obstacleList.Add(obstacle);
            }
        }
        mObstacles = obstacleList.ToArray();

        // Init caches each obstacle's agent and movable area, so it has to run before the first
        // UpdateObstacles.
        for (int i = 0; i < mObstacles.Length; ++i)
        {
            mObstacles[i].Init();
        }
    }

    /// <summary>
    /// 町のステージを生成
    /// </summary>
    private void createStage(int iLevel, int iStage)
    {
        var stageResource = Resources.Load("Stage/SimpleTown");
        float rotateY;
        // Tutorial stages snap to one of four diagonal headings: stage 5 gives (5 % 4) * 90 + 45 =
        // 135 degrees, and stage 4 gives 45. Other modes use the stage number itself as degrees.
        if (GameState.Mode == GameMode.Tutorial)
        {
            rotateY = (iStage % 4) * 90f + 45f;
        }
        else
        {
            rotateY = iStage;
        }

        var stageQuaternion = Quaternion.Euler(0, rotateY, 0);
        var stage = UnityEngine.Object.Instantiate(stageResource, Vector3.zero, stageQuaternion) as GameObject;
        stage.transform.parent = mStageRootGO.transform;

        // Find matches only active objects by name, so objects deactivated by ClearStage are not
        // matched.
        var navMeshGO = GameObject.Find("NavMeshObjects");
        var navMeshesRoot = navMeshGO.transform;
        // Children are switched on before BuildNavMesh so their geometry is part of what the
        // surface bakes.
        for (int i = 0; i < navMeshesRoot.childCount; ++i)
        {
            navMeshesRoot.GetChild(i).gameObject.SetActive(true);
        }
        var navMesh = navMeshGO.GetComponent<NavMeshSurface>();
        navMesh.BuildNavMesh();


        // The field nav mesh is skipped only for tutorial level 0; every other combination bakes
        // it.
        if (iLevel >= 1 || GameState.Mode != GameMode.Tutorial)
        {
            var navMeshGO_field = GameObject.Find("NavMeshObjects_Field");
            var navMeshesRoot_field = navMeshGO_field.transform;
            for (int i = 0; i < navMeshesRoot_field.childCount; ++i)
            {
                navMeshesRoot_field.GetChild(i).gameObject.SetActive(true);
            }
            var navMesh_field = navMeshGO_field.GetComponent<NavMeshSurface>();
            navMesh_field.BuildNavMesh();
        }

        // After baking, the renderers of these children are turned off, so the objects stay active
        // but are not drawn.
        for (int i = 0; i < navMeshesRoot.childCount; ++i)
        {
            navMeshesRoot.GetChild(i).gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    private void setupSatos(int iLevel, int iStage)
    {
        switch (GameState.Mode)
        {
            case GameMode.Tutorial:
                {
                    // Paths are one-based: level 0, stage 5 loads Sato/Level1/Stage1-6.
                    var targetStageResource = Resources.Load("Sato/Level" + (iLevel + 1) + "/Stage" + (iLevel + 1) + "-" + (iStage + 1));
                    // Uses the same heading formula as createStage, so the Satos line up with the
                    // rotated town.
                    float rotateY = (iStage % 4) * 90f + 45f;
                    var targetStageQuaternion = Quaternion.Euler(0, rotateY, 0);
                    var targetStage = UnityEngine.Object.Instantiate(targetStageResource, Vector3.zero, targetStageQuaternion) as GameObject;
                    targetStage.transform.parent = mSatoRootGO.transform;

                    // The loaded prefab must carry a StageInfo; its GoalPoint and TimeLimit become
                    // the clear target and the time limit.
                    StageInfo stageInfo = targetStage.GetComponent<StageInfo>();
                    mClearTargetXp = stageInfo.GoalPoint;
                    mLimitTime = stageInfo.TimeLimit;
                    // Integer division gives one shared set per group of four stages: stage 5
                    // gives 5 / 4 + 1 = 2, so Stage1-Satos-2Q is loaded.
                    var defaultStageResource = Resources.Load("Sato/Level" + (iLevel + 1) + "/Stage" + (iLevel + 1) +  "-Satos-" + (iStage / 4 + 1) + "Q");
                    var defaultStage = UnityEngine.Object.Instantiate(defaultStageResource, Vector3.zero, targetStageQuaternion) as GameObject;
                    defaultStage.transform.parent = mSatoRootGO.transform;

                    break;
                }
            case GameMode.WithoutSato:
                {
                    var stageResource = Resources.Load("Sato/Stage-WithoutSato");
                    var stageQuaternion = Quaternion.Euler(0, iStage, 0);
                    var stage = UnityEngine.Object.Instantiate(stageResource, Vector3.zero, stageQuaternion) as GameObject;
                    stage.transform.parent = mSatoRootGO.transform;
                    // This mode uses a fixed limit of 77 and a target of 9999; InstantDeath below
                    // sets both to 9999.
                    mLimitTime = 77;
                    mClearTargetXp = 9999;
                    break;
                }
            case GameMode.InstantDeath:
                {
                    var stageResource = Resources.Load("Sato/Stage-InstantDeath");
                    var stageQuaternion = Quaternion.Euler(0, iStage, 0);
                    var stage = UnityEngine.Object.Instantiate(stageResource, Vector3.zero, stageQuaternion) as GameObject;
                    stage.transform.parent = mSatoRootGO.transform;
                    mLimitTime = 9999;
                    mClearTargetXp = 9999;
                    break;
                }
        }


        // The search is scene-wide, so any active Sato-tagged object is included, not only those
        // under mSatoRootGO.
        mSatoGOs = GameObject.FindGameObjectsWithTag("Sato");
        // Each Sato picks its own patrol group under this root during its Init.
        var patrolRootGO = GameObject.Find("SatoPatrolPoints");
        for (int i = 0; i < mSatoGOs.Length; ++i)
        {
            mSatoGOs[i].GetComponent<Sato>().Init(patrolRootGO);
        }
    }
}
