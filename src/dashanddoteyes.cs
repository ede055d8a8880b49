/*
 * Animates a segmented eye display toward a target level activeeyese from 0 to 7 that other
 * components set. Every 20 ms of Environment.TickCount the shown level lastactiveeyese moves one
 * step toward the target, and each fixed step switches the eyes objects on or off to match that
 * level.
 */
using UnityEngine;
using System;

public class dashdoteyes : MonoBehaviour
{
	int lasteyestime;
	public GameObject[] eyes;
	public int activeeyese;
	public int lastactiveeyese;

	void Start ()
	{
		for (int i=0; i<eyes.Length; i++) eyes[i].SetActive(false);
		activeeyese=lastactiveeyese=0;
	}

	void FixedUpdate ()
	{
		int ticks=Environment.TickCount;

		// One level per 20 ms, so going from 0 to 7 takes about 140 ms.
		if (ticks>=lasteyestime)
		{
			lasteyestime=ticks+20;

			if (activeeyese!=lastactiveeyese)
			{
				if (activeeyese<lastactiveeyese)
				{
					lastactiveeyese--;
				}
				else
				{
					lastactiveeyese++;
				}
			}
		}

		// Level 1 lights eyes[0], levels 2 to 6 each add a pair, and level 7 adds eyes[11], so the
		// array needs at least 12 entries.
		eyes[0].SetActive(lastactiveeyese>0);

		eyes[1].SetActive(lastactiveeyese>1);
		eyes[2].SetActive(lastactiveeyese>1);

		eyes[3].SetActive(lastactiveeyese>2);
		eyes[4].SetActive(lastactiveeyese>2);

		eyes[5].SetActive(lastactiveeyese>3);
		eyes[6].SetActive(lastactiveeyese>3);

		eyes[7].SetActive(lastactiveeyese>4);
		eyes[8].SetActive(lastactiveeyese>4);

		eyes[9].SetActive(lastactiveeyese>5);
		eyes[10].SetActive(lastactiveeyese>5);

		eyes[11].SetActive(lastactiveeyese>6);
	}

	void Update ()
	{
	}
}
