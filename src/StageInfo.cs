/*
 * Per-stage goal score and time limit, read during tutorial stage setup.
 */
using UnityEngine;

public class StageInfo : MonoBehaviour {

	public int GoalPoint;
    public float TimeLimit;
}
