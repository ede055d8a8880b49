/*
 * Tracks which numbered mission pad trigger the object is inside and shows the number in a Text.
 * Entering a pad records its number and collider, and exiting that same collider clears both.
 */
using UnityEngine;
using UnityEngine.UI;


public class mpdetector : MonoBehaviour {

	public int mpdetected = 0;
	public Text detectedmp;
	int lastmpdetected = 0;

	public Collider gother;
	void OnTriggerExit(Collider other)
	{
		if (other == gother) {
			
			if (detectedmp)
				detectedmp.text = "";
			mpdetected = 0;
			gother = null;
		}
	}
	void OnTriggerEnter (Collider other) 
	{
		int v = 0;
		if (other.gameObject.name.Length > 12 && other.gameObject.name.Substring (0, 12) == "Mission Pad ")
			v = other.gameObject.name [12] - 48;
		else
			return;

		if (v < 0 || v > 8) {
			if (detectedmp)
				detectedmp.text = "";
			v = -1;
		} else {
			if (detectedmp)
				detectedmp.text = v.ToString();
			mpdetected = v;
			lastmpdetected = v;
			gother = other;

		}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Re-applies the remembered number every frame while a pad collider is held.
		if (gother) {
			mpdetected = lastmpdetected;
			if (detectedmp)
				detectedmp.text = mpdetected.ToString();

		}
	}
}
