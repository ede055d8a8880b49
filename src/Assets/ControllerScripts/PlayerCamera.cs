using UnityEngine;

public class PlayerCamera : MonoBehaviour {

	private Camera cam;

	void Start()
	{
		// Camera.main is read only once, so a camera that becomes main later is not picked up.
		cam = Camera.main;
	}


	// Update is called once per frame
	void Update () {


	}

	void PlayerCam()
	{	
	  Transform camTransform = cam.transform;

	}
}
