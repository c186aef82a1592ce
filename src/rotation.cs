/*
 * Adds the per-axis degree amounts to the local rotation about every 0.0167 s, roughly 60 calls a
 * second, so the speed is in degrees per call. clickOn restarts the rotation and clickOff or
 * disabling stops it. Start runs only once, so re-enabling needs clickOn.
 */
using UnityEngine;

public class rotation : MonoBehaviour {
	
	public float xRotation;
	public float yRotation;
	public float zRotation;
	
	void Start () 
	{
		InvokeRepeating("rotate",0.0f,0.0167f);
	}
	
	void OnDisable()
	{
		CancelInvoke();
	}
	
	public void clickOn()
	{
		CancelInvoke();
		InvokeRepeating("rotate",0.0f,0.0167f);
	}
	
	public void clickOff()
	{
		CancelInvoke();
	}
	
	void rotate()
	{
		transform.localEulerAngles += new Vector3(xRotation,yRotation,zRotation);
	}
}
