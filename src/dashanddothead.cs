/*
 * Turns this object about its local y axis toward hangle, in degrees, by at most hspeed degrees
 * per fixed step.
 */
using UnityEngine;

public class dashanddothead : MonoBehaviour
{
	public float hangle;
	float hspeed=5.0f;

	void Start ()
	{
		hangle=0;
	}

	void FixedUpdate ()
	{
		Vector3 e=gameObject.transform.localRotation.eulerAngles;
		// eulerAngles gives 0..360, so values over 180 are mapped into -180..180 to compare with
		// the signed goal.
		float h=e.y; if (h>180) h-=360;
		if (h!=hangle)
		{
			if (h<hangle)
			{
				// Snaps to the goal once it is within one step: going from 0 toward 12 the angle
				// reads 5, 10, then 12.
				if ((h+hspeed)<hangle)  gameObject.transform.localRotation=Quaternion.Euler(e.x,e.y+hspeed,e.z);
					else gameObject.transform.localRotation=Quaternion.Euler(e.x,hangle,e.z);
			}
			else
			{
				if ((h-hspeed)>hangle)  gameObject.transform.localRotation=Quaternion.Euler(e.x,e.y-hspeed,e.z);
					else gameObject.transform.localRotation=Quaternion.Euler(e.x,hangle,e.z);
			}
		}
	}

	void Update ()
	{
	}
}
