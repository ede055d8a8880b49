/*
 * Simulates a distance sensor by casting a ray from gref1 toward gref2 every frame and publishing
 * the hit distance times ten as an int, with 400 meaning nothing was found.
 */
using UnityEngine;

public class dashdotsensor : MonoBehaviour
{
	public int distance;
	public GameObject gref1;
	public GameObject gref2;

	void Start ()
	{
	}

	void Update ()
	{
		if ((gref1 != null)&&(gref2 != null))
		{
			RaycastHit hit;
			Vector3 origin = gref1.transform.position;
			Vector3 direction = (gref2.transform.position - gref1.transform.position).normalized;
			Debug.DrawLine(gref1.transform.position, gref2.transform.position, Color.red);
			// The ray is limited to 40 units and to layer mask 1, which covers only the Default
			// layer.
			if (Physics.Raycast(origin, direction, out hit, 40, 1))
			{
				// Scaled by 10 and truncated: a hit at 12.34 units reports 123, and the 40-unit
				// range keeps this at most 400.
				distance=(int)(hit.distance*10.0f);
			}
			else
			{
				distance=400;
			}
		}
		else
		{
			distance=400;
		}

	}
}
