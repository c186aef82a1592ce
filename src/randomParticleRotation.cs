/*
 * Each time the object is enabled, each ticked local axis gets a random extra 0 to 360 degrees,
 * added on top of its current angle.
 */
using UnityEngine;

public class randomParticleRotation : MonoBehaviour 
{
	public bool x;
	public bool y;
	public bool z;
	
	void OnEnable()
	{
		if (x == true)
		{
			transform.localEulerAngles += new Vector3(Random.value*360,0,0);
		}
		
		if (y == true)
		{
			transform.localEulerAngles += new Vector3(0,Random.value*360,0);
		}

		if (z == true)
		{
			transform.localEulerAngles += new Vector3(0,0,Random.value*360);
		}
	}
}
