/*
 * Drives an obstacle that LevelManager ticks by hand. Init caches the movable area and starts a
 * NavMeshAgent toward the nearest patrol point. ManualUpdate then either scores and hides the
 * obstacle once it drops below a height, or steers the agent to chase the player or keep
 * patrolling. Player contact in the trigger callbacks disables the agent and hands the body to
 * physics, and DelayMethod gives it back after the player has stayed out for a number of frames.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Obstacle : MonoBehaviour
{
    /// <summary>
    /// Number of frames the player must stay out of the trigger before DelayMethod restores
    /// kinematic motion and the agent.
    /// </summary>
    private const int delayFrameCount = 60;
    private const float stageRootScale = 0.2f;
    private const float satoY = 3f;

    public float FalledThreshold = -1f;
    private float internalFalledThreshold;
    public int Point = 1;
    private bool isInTrigger;

    public Transform[] points;
    public bool IsRandomPatrol = false;
    private NavMeshAgent mAgent;
    private int mDestIndex = 0;

    public GameObject SatoMovableGO;
    public GameObject EffectGO;
    private SatoMovableArea mSatoMovableArea;
    private bool mIsChasePlayer = false;

    private float mNextChaseTime;

    public void Init()
    {
        // With the default -1 and the 0.2 scale, the obstacle counts as fallen below y = -0.2.
        internalFalledThreshold = FalledThreshold * stageRootScale;
        if(null != SatoMovableGO)
        {
            mSatoMovableArea = SatoMovableGO.GetComponent<SatoMovableArea>();
        }

        mAgent = GetComponent<NavMeshAgent>();
        if (null != mAgent)
        {
            InitNextPoint();
        }
    }

    public void ManualUpdate(int iPlayerLevel, Vector3 iPlayerPos)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // A fall scores Point once through GameState and deactivates the object; the activeSelf
        // check above then keeps later calls from scoring again.
        if (transform.position.y < internalFalledThreshold)
        {
            if(iPlayerLevel <= Point)
            {
                feedback(iPlayerLevel);
            }
            if (null != EffectGO)
            {
                Vector3 effectPos = transform.position;
                effectPos.y = 0;
                var effect = Instantiate(EffectGO, effectPos, Quaternion.identity);
                effect.transform.localScale = new Vector3(3f, 3f, 3f);
            }

            GameState.Instance.AddPoint(Point);
            gameObject.SetActive(false);
            return;
        }

        //追尾するかをチェック
        if (mSatoMovableArea != null && iPlayerLevel > 2)
        {
            // This is only checked above player level 2; otherwise the flag keeps its last value,
            // which starts as false.
            mIsChasePlayer = mSatoMovableArea.IsPlayerIn;
        }

        // Steering is skipped while the player is in contact, while the agent is disabled or off
        // the mesh, and while a path is still being computed.
        if (null != mAgent && !isInTrigger && mAgent.enabled && mAgent.isOnNavMesh && !mAgent.pathPending)
        {
            //追尾
            if( mIsChasePlayer )
            {
                gotoPlayerPoint(iPlayerPos);
            }
            //徘徊
            else if (mAgent.remainingDistance <= 0.5f)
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

    /// <summary>
    /// プレイヤーが踏んだらきりもみして落ちていき消えるよう
    /// rigidbodyをいじって調整
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Turning kinematic off lets the physics engine push the body, and the agent is
            // disabled so it does not keep driving the body.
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
        // If the player re-enters during the wait, this coroutine ends, and the next exit starts a
        // fresh one.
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

    private void InitNextPoint()
    {
        int destIndex = 0;
        float minDist = float.MaxValue;
        for (int i = 0; i < points.Length; ++i)
        {
            float dist = (points[i].position - transform.position).sqrMagnitude;
            if (dist < minDist)
            {
                minDist = dist;
                destIndex = i;
            }
        }
        // Picks the nearest point by squared distance; points must have at least one entry or the
        // index throws.
        mAgent.destination = points[destIndex].position;
        mDestIndex = destIndex;
    }

    private void GotoNextPoint()
    {
        if (IsRandomPatrol)
        {
            int index = Random.Range(0, points.Length);
            mAgent.destination = points[index].position;
        }
        else
        {
            // Sends the agent to the current index, then advances with wrap-around. With three
            // points and a nearest index of 1, the destinations run 1 from Init, then 1, 2, 0, 1.
            mAgent.destination = points[mDestIndex].position;
            mDestIndex = (mDestIndex + 1) % points.Length;
        }
    }

    private void gotoPlayerPoint(Vector3 iPlayerPos)
    {
        if (Time.time < mNextChaseTime)
        {
            return;
        }
        var playerPos = iPlayerPos;
        // The target height is pinned to satoY, and the destination refreshes at most every 1/5 =
        // 0.2 seconds.
        playerPos.y = satoY;
        mAgent.destination = playerPos;
        mNextChaseTime = Time.time + 1/5f;
    }

    private void feedback(int iPlayerLevel)
    {
    }

}
