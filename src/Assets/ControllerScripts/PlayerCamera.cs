using UnityEngine;

public class PlayerCamera : MonoBehaviour {

	private Camera cam = Camera.main;

	void Start()
	{
		
	}


	// Update is called once per frame
	void Update () {


	}

	void PlayerCam()
	{	
	  Transform camTransform = cam.transform;

	}
}
