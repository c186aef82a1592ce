/*
 * Controls one falling target character. Init sizes it and picks a patrol route; ManualUpdate
 * takes the player position and performs one step. While above its fall threshold it patrols
 * through a NavMeshAgent or, in run-away mode, heads for points away from the player, and touching
 * the player hands it to physics until 60 frames after contact ends. Once below the threshold it
 * is counted in GameState, hidden, replaced by an effect and scored, a single time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class Yamada : MonoBehaviour
{
    /// <summary>
    /// Fall height for scale 1; Init multiplies it by the Y scale.
    /// </summary>
    private const float FalledThreshold = -1.3f;
    
    public bool IsFalled;
    public GameObject EffectGO;
    public int Point;
    
    /// <summary>
    /// Frames to wait after the player leaves before agent control returns.
    /// </summary>
    private const int delayFrameCount = 60;
    private float mThreshold = FalledThreshold;
    private bool isInTrigger = false;
    private Transform[] mPoints;
    private NavMeshAgent mAgent;
    private int mDestIndex;
    public int PatrolPatternIndex;
    public bool IsRandomPatrol = false;
    public bool IsRunAway = false;
    public float RunDistance = 4.0f;
    private float mNextTurnTime;
    public bool IsKing;

    /// <summary>
    /// Has to run before ManualUpdate, since the threshold scales with size, e.g. scale 15 gives
    /// -1.3 * 15 = -19.5; without an agent no route is set up.
    /// </summary>
    public void Init(GameObject iPatrolRootGO) {
        if (IsKing) {
            // Kings get a uniform random scale between 10 and 20.
            float size = Random.Range(10.0f, 20.0f);
            Vector3 localScale = new Vector3(size, size, size);
            this.transform.localScale = localScale;
        }

        mThreshold = FalledThreshold * this.transform.localScale.y;

        mAgent = GetComponent<NavMeshAgent>();
        if(mAgent != null) {
            this.InitNextPoint(iPatrolRootGO);
        }
    }

    public void ManualUpdate(Vector3 iPlayerPos) {
        if(IsFalled) {
            return;
        }

        // IsFalled is set here, so later calls return at the top and the character is counted and
        // scored only once.
        if(this.transform.position.y < mThreshold) {
            this.feedback();

            IsFalled = true;
            GameState.FalledSatoCount++;
            if (this.IsKing) {
                GameState.FalledSatoKingCount++;
            }
            this.gameObject.SetActive(false);
            // The effect appears at ground height under the fall point, sized like the character.
            var pos = this.transform.position;
            pos.y = 0.0f;
            GameObject fallEffect = Instantiate(EffectGO, pos, Quaternion.identity);
            fallEffect.transform.localScale = this.transform.localScale;

            if (Point != 0) {
                GameState.Instance.AddPoint(Point);
            }
        } else {
            if (mAgent != null) {
                // No steering while the player touches it, while physics moves it, or off the
                // NavMesh.
                if (!isInTrigger && mAgent.enabled && mAgent.isOnNavMesh) {
                    if(IsRunAway) {
                        // Run-away choices wait for mNextTurnTime.
                        if (Time.time > mNextTurnTime) {
                            GotoRunAwayPoint(iPlayerPos);
                        }
                    } else {
                        // Patrol moves on within 2 units of the current point, once no path is
                        // still being computed.
                        if (!mAgent.pathPending && mAgent.remainingDistance <= 2.0f) {
                            this.GotoNextPoint();
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Contact with a Player-tagged collider lets physics move it: the rigidbody turns
	/// non-kinematic and the agent is switched off.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			this.GetComponent<Rigidbody>().isKinematic = false;
            if (mAgent != null) {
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

	/// <summary>
	/// Waits delayFrameCount frames and then restores kinematic, agent-driven movement, unless the
	/// player has re-entered, in which case the next exit starts a new wait.
	/// </summary>
	IEnumerator DelayMethod()
	{
		for (int i = 0; i < delayFrameCount; i++)
		{
			if (isInTrigger)
			{
				// StartCoroutine がされた後にもう一度入っていた場合はスキップ
				yield break;
			}

			yield return null;
		}

        this.GetComponent<Rigidbody>().isKinematic = true;
        if (mAgent != null) {
            mAgent.enabled = true;
        }
	}

    private void InitNextPoint(GameObject iPatrolRootGO) {
        // Patrol points are the children of the PatrolPatternIndex-th child of the patrol root, in
        // hierarchy order; with none, indexing mPoints below throws.
        var patrolRootTransform = iPatrolRootGO.transform.GetChild(PatrolPatternIndex);

        var childList = new List<Transform>();
        for (int i = 0; i < patrolRootTransform.childCount; i++) {
            childList.Add(patrolRootTransform.GetChild(i));
        }

        mPoints = childList.ToArray();

        int destIndex;
        // Random patrol starts at any point; ordered patrol starts at the nearest, compared by
        // squared distance to avoid square roots.
        if (IsRandomPatrol) {
            destIndex = Random.Range(0, mPoints.Length);
        } else {
            int index = 0;
            float minDistance = float.MaxValue;
            for (int i = 0; i < mPoints.Length; i++) {
                float distance = (mPoints[i].position - this.transform.position).sqrMagnitude;
                if (distance < minDistance) {
                    minDistance = distance;
                    index = i;
                }
            }
            destIndex = index;
        }

        mAgent.destination = mPoints[destIndex].position;
        mDestIndex = destIndex;
    }

    /// <summary>
    /// Random patrol tries up to 10 draws for a point other than the current one and keeps the last
    /// draw, so with one point it stays put; ordered patrol cycles, e.g. index 3 of 4 wraps to 0.
    /// </summary>
    private void GotoNextPoint() {
        if (IsRandomPatrol) {
            int destIndex = 0;
            for (int i = 0; i < 10; i++) {
                destIndex = Random.Range(0, mPoints.Length);
                if(destIndex != mDestIndex) {
                    break;
                }
            }
            mDestIndex = destIndex;

        } else {
            mDestIndex = (mDestIndex + 1) % mPoints.Length;
        }

        mAgent.destination = mPoints[mDestIndex].position;
    }

    /// <summary>
    /// Does nothing while the player is farther than RunDistance, compared squared (4 gives 16);
    /// that early return leaves mNextTurnTime as it is, so the check repeats next frame.
    /// </summary>
    private void GotoRunAwayPoint(Vector3 iPlayerPos) {
        Vector3 diff = iPlayerPos - this.transform.position;
        float diffSqrMagnitude = diff.sqrMagnitude;
        if (diffSqrMagnitude > RunDistance * RunDistance) {
            return;
        }
        
        bool isRunAway = false;

        // Both passes visit points in random order by sorting the indexes on random keys.
        System.Random r = new System.Random();
        foreach (var i in Enumerable.Range(0, mPoints.Length).OrderBy(x => r.Next())) {
            var point = mPoints[i];
            var diff2 = point.position - this.transform.position;

            // 近い地点は無視する
            if (diff2.sqrMagnitude < 25.0f) {
                continue;
            }

            // diff points toward the player, so both products being negative puts the point on the
            // far side in x and z, e.g. player at +x +z and point at -x -z.
            if(diff.x * diff2.x < 0 && diff.z * diff2.z < 0) {
                mAgent.destination = point.position;
                isRunAway = true;
                break;
            }
        }

        // The second pass needs only one axis opposite: when isZ is true (larger x offset) only x
        // is checked, otherwise only z.
        if(isRunAway == false) {
            bool isZ = (Mathf.Abs(diff.x) > Mathf.Abs(diff.z));
            foreach (var i in Enumerable.Range(0, mPoints.Length).OrderBy(x => r.Next())) {
                var point = mPoints[i];
                var diff2 = point.position - this.transform.position;

                // 近い地点は無視する
                if (diff2.sqrMagnitude < 25.0f) {
                    continue;
                }

                if ((isZ && diff.x * diff2.x < 0) ||
                   (!isZ && diff.z * diff2.z < 0)) {
                    mAgent.destination = point.position;
                    isRunAway = true;
                    break;
                }
            }
        }

        // With no suitable point, it falls back to the normal patrol step.
        if (isRunAway == false) {
            GotoNextPoint();
        }

        // プレイヤーにロックオンするのを防止するため、一定時間ターンを行わない
        mNextTurnTime = Time.time + 0.4f;
    }

    private void feedback() {
    }
}
