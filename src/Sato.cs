/*
 * Runs one Sato figure on a NavMeshAgent, ticked by LevelManager. Init builds its patrol route
 * from a child of the patrol root and heads for the first point. ManualUpdate either records a
 * fall or steers between chasing the player and patrolling. A fall sets IsFalled, adds Point
 * through GameState, updates the static fall counters and deactivates the object. Player contact
 * hands the body to physics, and DelayMethod returns it to the agent once the player has stayed
 * away long enough.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Sato : MonoBehaviour
{
    public float FalledThreshold = -1f;
    private const int delayFrameCount = 60;
    private const float stageRootScale = 0.1f;
    private const float satoY = 3f;

    private float internalFalledThreshold;
    public int Point = 1;
    private bool isInTrigger;
    public bool IsFalled = false;

    public int PatrolPatternIndex;
    private Transform[] mPoints;

    public bool IsRandomPatrol = false;
    private NavMeshAgent mAgent;
    private int mDestIndex = 0;

    public GameObject SatoMovableGO;
    public GameObject EffectGO;
    public bool IsChasePlayer;
    public float ChaseDistance = 100;
    private SatoMovableArea mSatoMovableArea;
    private bool mIsChasingPlayer = false;

    private float mNextChaseTime;

    public void Init(GameObject iPatrolRootGO)
    {
        // The threshold scales with the figure's own height: -1 with a y scale of 0.5 gives -0.5.
        internalFalledThreshold = FalledThreshold * transform.localScale.y;
        if (null != SatoMovableGO)
        {
            mSatoMovableArea = SatoMovableGO.GetComponent<SatoMovableArea>();
        }

        mAgent = GetComponent<NavMeshAgent>();

        if (null != mAgent)
        {
            InitNextPoint(iPatrolRootGO);
        }
    }
    
    public void ManualUpdate(Vector3 iPlayerPos)
    {
        // IsFalled is set at the start of the fall branch, so each Sato is counted once.
        if( IsFalled)
        {
            return;
        }
        if (transform.position.y < internalFalledThreshold)
        {
            IsFalled = true;
            if (Point < 0)
            {
                feedback();
            }
            if (null != EffectGO)
            {
                Vector3 effectPos = transform.position;
                effectPos.y = 0;
                var effect = Instantiate(EffectGO, effectPos, Quaternion.identity);
                effect.transform.localScale = transform.localScale;
            }

            GameState.Instance.AddPoint(Point);
            gameObject.SetActive(false);
            // Shared static state; the count grows by one for each fall.
            GameState.IsFalledSato = true;
            GameState.FalledSatoCount++;
            return;
        }

        if (null != mAgent && !isInTrigger && mAgent.enabled && mAgent.isOnNavMesh && !mAgent.pathPending)
        {
            // Holds whether the Sato was chasing on the previous tick; if it has just stopped,
            // patrol resumes at once instead of waiting to arrive.
            bool isChasingPlayerCache = false;
            if (IsChasePlayer)
            {
                isChasingPlayerCache = mIsChasingPlayer;
                var satoPos = transform.position;
                satoPos.y = 0;
                // Squared distance is compared with ChaseDistance, so the default 100 means within
                // 10 units. Only the Sato's height is zeroed, so the player's y still counts.
                var dist = (iPlayerPos - satoPos).sqrMagnitude;
                mIsChasingPlayer = dist < ChaseDistance;
            }
            //追尾
            if ( mIsChasingPlayer )
            {
                gotoPlayerPoint(iPlayerPos);
            }
            //徘徊
            else if (mAgent.remainingDistance <= 2f || isChasingPlayerCache)      //追尾をやめたタイミングで次のポイントに移動する
            {
                GotoNextPoint();
            }
        }
    }
    
    public void Finish()
    {
        if (null != mAgent)
        {
            mAgent.enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            this.GetComponent<Rigidbody>().isKinematic = false;
            if (null != mAgent)
            {
                mAgent.enabled = false;
            }
            isInTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            isInTrigger = false;
            StartCoroutine("DelayMethod");
        }
    }

    private IEnumerator DelayMethod()
    {
        for (int i = 0; i < delayFrameCount; i++)
        {
            if (isInTrigger)
            {
                yield break;
            }
            yield return null;
        }
        this.GetComponent<Rigidbody>().isKinematic = true;
        if (null != mAgent)
        {
            mAgent.enabled = true;
        }
    }

    private void InitNextPoint( GameObject iPatrolRootGO )
    {
        // PatrolPatternIndex picks a child group of the patrol root, and that group's children, in
        // order, form the route. An empty group leaves no point to index.
        var patrol = iPatrolRootGO.transform.GetChild(PatrolPatternIndex);
        var pointList = new System.Collections.Generic.List<Transform>();
        for( int i = 0; i < patrol.childCount; ++i)
        {
            pointList.Add(patrol.GetChild(i));
        }
        mPoints = pointList.ToArray();

        int destIndex;
        if (IsRandomPatrol)
        {
            // A random patrol starts at any point; otherwise the route starts at the nearest point
            // by squared distance.
            destIndex = Random.Range(0, mPoints.Length);
        }
        else
        {
            int tempDestIndex = 0;
            float minDist = float.MaxValue;
            for (int i = 0; i < mPoints.Length; ++i)
            {
                float dist = (mPoints[i].position - transform.position).sqrMagnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    tempDestIndex = i;
                }
            }
            destIndex = tempDestIndex;
        }
        mAgent.destination = mPoints[destIndex].position;
        mDestIndex = destIndex;
    }

    private void GotoNextPoint()
    {
        if (IsRandomPatrol)
        {
            int index = 0;
            //同じポイントにならないように調整
            for (int i = 0; i < 10; ++i)
            {
                // Draws up to ten times to avoid repeating the current point; with only one point
                // the index stays 0.
                index = Random.Range(0, mPoints.Length);
                if (index != mDestIndex)
                {
                    break;
                }
            }
            mDestIndex = index;
        }
        else
        {
            // Sequential patrol advances first and then sets the destination: four points starting
            // at 2 visit 3, 0, 1, 2.
            mDestIndex = (mDestIndex + 1) % mPoints.Length;
        }
        mAgent.destination = mPoints[mDestIndex].position;
    }

    private void gotoPlayerPoint( Vector3 iPlayerPos)
    {
        if( Time.time < mNextChaseTime)
        {
            return;
        }

        NavMeshHit hit;
        // NavMeshAgent.Raycast returns true when the navmesh blocks a straight line to the player.
        // Chasing is then skipped, and because mNextChaseTime is unchanged it is tried again on
        // the next tick.
        if ( mAgent.Raycast(iPlayerPos, out hit ))
        {
            return;
        }

        var playerPos = iPlayerPos;
        // The destination keeps the Sato's own height, and it updates at most every 0.2 seconds.
        playerPos.y = transform.position.y;
        mAgent.destination = playerPos;
        mNextChaseTime = Time.time + 0.2f;
    }

    private void feedback()
    {
    }
}
