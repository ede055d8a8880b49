/*
 * Simulates a quadcopter flight in Unity. Each physics step turns joystick input into a target
 * position, heading and altitude, runs four PID loops against the drone's measured state, and
 * turns their outputs into motor power, a direct horizontal force, a visual tilt of subdrone and
 * an audio pitch. The UI callbacks change only fly_takeoff or the targets gflyx, gflyz and
 * requestedflylevel, which FixedUpdate reads on its next step. init resets all motion and
 * controller state, and gotorun seeds the targets from the current pose. Hitting anything other
 * than the floor or a mission pad sets fall, which cuts all motor power.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using Random = UnityEngine.Random;



public class dronemanage : MonoBehaviour {

	public GameObject[] h;
	public GameObject[] rh;
	/// <summary>
	/// Per-motor power, indexed 0 to 3 alongside h, rh and motors; FixedUpdate writes it and
	/// derives motor force and torque from it.
	/// </summary>
	public float[] power;
	public drone[] motors;
	public AudioSource audios;
	/// <summary>
	/// 1 while the motor sound is running, so Play and Stop are each called once per transition
	/// rather than every step.
	/// </summary>
	int playing = 0;

	public GameObject subdrone;

	public PID pid;
	public PID pidrotation;
	public PID pidx;
	public PID pidz;

	public float altitude = 0;
	public float orientation = 0;
	public float flyorientation = 0;
	public float flyx = 0;
	public float gflyx = 0;
	public float flyz = 0;
	public float gflyz = 0;
	public float z = 0;
	public float lastz = 0;
	public float speedz = 0;

	public float x = 0;
	public float lastx = 0;
	public float speedx = 0;

	public float 			cmdx=0;
	public float 			cmdz=0;

	public float 			_ax = 0f;
	public float 			_az = 0f;

	public int fly_takeoff = 0;

	public Slider turnslider;
	public Slider levelslider;

	public InputField fb;
	public InputField rl;
	public int fall = 0;
	int inittime;
	public Text high;
	public Text rot;
	public Text lr;
	public Text bf;

	public Joystick updown;
	public Joystick rotate;
	public Joystick move;


	public Image itakeoff;
	public Image itakeoffvisu;
	public Dropdown dd;
	public Text progmp;
	CultureInfo customCulture;

	public Image tovisu;

	public Image to;

	public Sprite ton;
	public Sprite toff;

	public Sprite tonvisu;
	public Sprite toffvisu;

	public mpdetector mpd;

	/// <summary>
	/// Base power per motor that the altitude PID output is added to; init restores it.
	/// </summary>
	float equilibreforce = 120.17f;
	// Use this for initialization
	void Start () {
		init ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void gotorun()
	{
		gflyx = transform.position.x;
		gflyz = transform.position.z;
		requestedrotation = transform.rotation.eulerAngles.y;

		// FixedUpdate keeps the body kinematic until 1000 ms have passed since this tick count.
		inittime = Environment.TickCount;

		pid.init();
		pidrotation.init();
		pidx.init();
		pidz.init();
	}

	public float flylevel = 1;

	public void init(){

		rotate.Horizontal = 0;
		to.sprite = toff;
		for (int i = 0; i < 4; i++) {
			power [i] = 0;
			motors [i].torque = 0;
			motors [i].force = 0;

			motors [i].GetComponent<Rigidbody> ().velocity = new Vector3 (0, 0, 0);
			motors [i].GetComponent<Rigidbody> ().angularVelocity = new Vector3 (0, 0, 0);
		}
		gameObject.GetComponent<Rigidbody> ().velocity = new Vector3 (0, 0, 0);
		gameObject.GetComponent<Rigidbody> ().angularVelocity = new Vector3 (0, 0, 0);


		requestedflylevel = 10;
		equilibreforce = 120.17f;
		flylevel = 1;
		pid.init();
		pidrotation.init();
		pidx.init();
		pidz.init();

		altitude = 0;
		orientation = 0;
		flyorientation = 0;
		flyx = 0;
		gflyx = 0;
		flyz = 0;
		gflyz = 0;
		z = 0;
		lastz = 0;
		speedz = 0;

		x = 0f;
		lastx = 0f;
		speedx = 0f;

		_ax = 0;
		_az = 0;

		fly_takeoff = 0;

		lasta = 0;
		lastb = 0;

		xmove = 0;
		zmove = 0;

		fall = 0;
	
	}



	void OnCollisionEnter(Collision collision)
	{
		int ismp = 0;
		// The length check must come first, or Substring(0, 12) throws on names shorter than 12
		// characters.
		if (collision.collider.gameObject.name.Length > 12 && collision.collider.gameObject.name.Substring (0, 12) == "Mission Pad ")
			ismp = 1;
		if (collision.collider.gameObject.name != "floor" && ismp == 0) {
			fall = 1;
			subdrone.transform.localEulerAngles = new Vector3 (0, 0, 0);
			// Clearing the constraints lets the physics body tumble freely once it has crashed.
			gameObject.GetComponent<Rigidbody> ().constraints = 0;
		}
	}

	public float lasta = 0;
	public float lastb = 0;

	public int xmove = 0;
	public int zmove = 0;


	public float requestedflylevel = 10;
	public float requestedrotation = 0;
	void FixedUpdate(){

		if (!Physics.autoSimulation) {
			if (playing != 0) {
				playing = 0;
				audios.Stop ();
			}
			return;
		}
		// For the first second after gotorun the body is frozen, so the drone can't drift before
		// the controllers settle.
		if (Environment.TickCount - inittime < 1000) {
			gameObject.GetComponent<Rigidbody> ().isKinematic = true;
		} else {
			gameObject.GetComponent<Rigidbody> ().isKinematic = false;
		}
		requestedflylevel += updown.Vertical / 10;
		requestedrotation += rotate.Horizontal*10;
		Debug.Log ("requestedtotation:" + requestedrotation.ToString() + " " + rotate.Horizontal.ToString());

		if (high) {
			// Scene units are divided by 10 and labelled as metres; for example, an altitude of 15
			// shows "1.50m".
			high.text = (altitude / 10).ToString ("0.00") + "m, " + (gameObject.GetComponent<Rigidbody> ().velocity.y / 10).ToString ("0.00") + "m/s";
		}
		float real_rot = orientation;
		// Wraps the heading into -180..180 for display only; for example, 350 becomes -10.
		while (real_rot > 180)
			real_rot -= 360;
		while (real_rot < -180)
			real_rot += 360;

		if (rot)
			rot.text = real_rot.ToString ("0") + "deg";
		if (lr)
			lr.text = (gameObject.transform.position.x / 10).ToString ("0.00") + "m, " + (gameObject.GetComponent<Rigidbody> ().velocity.x / 10).ToString ("0.00") + "m/s";
		if (bf)
			bf.text = (gameObject.transform.position.z / 10).ToString ("0.00") + "m, " + (gameObject.GetComponent<Rigidbody> ().velocity.z / 10).ToString ("0.00") + "m/s";



		if (dd)
			dd.gameObject.SetActive (true);
		if (progmp)
			progmp.gameObject.SetActive (false);
	
		if (itakeoff)
			itakeoff.enabled = true;
		if (itakeoffvisu)
			itakeoffvisu.enabled = false;
		if (updown)
			updown.transform.GetChild (0).gameObject.SetActive (true);
		if (move)
			move.transform.GetChild (0).gameObject.SetActive (true);
		if (rotate)
			rotate.transform.GetChild (0).gameObject.SetActive (true);
		
		if (levelslider)
			levelslider.value += updown.Vertical/10;
		if (turnslider)
			turnslider.value += rotate.Horizontal*10;
		
		if (move)
			forb (move.Vertical/10.0f);
		
		if (move)
			rorl (move.Horizontal/10.0f);

		flyorientation = requestedrotation;
		for (int i = 0; i < 4; i++) {
			// Spins each propeller model by its power; the rh object is shown only above 10.
			h [i].transform.Rotate (new Vector3 (0, power [i], 0));
			if (System.Math.Abs (power [i]) > 10) {
				rh [i].transform.Rotate (new Vector3 (0, 1, 0));
				rh [i].SetActive (true);
			} else {
				rh [i].SetActive (false);
			}
			motors [i].force = power [i] / 100;
			// Motors 0 and 2 get positive torque and 1 and 3 negative, so adding vr to 0 and 2
			// while subtracting it from 1 and 3 yaws the body.
			motors [i].torque = ((i == 0 || i == 2) ? (power [i]) : (-power [i]));

		}
		var localidx = new Vector3 (gflyx, 0, gflyz);


		// The target and the position both go through InverseTransformDirection, so the PID loops
		// compare the two in the drone's rotated frame.
		var localv = transform.InverseTransformDirection (localidx);
		flyx = localv.x;
		flyz = localv.z;



		var localp = new Vector3 (transform.position.x, transform.position.y, transform.position.z);

		var localvp = transform.InverseTransformDirection (localp);
		altitude = localvp.y-0.3f;
		x = localvp.x;
		speedx = (x - lastx) / Time.fixedDeltaTime;
		lastx = x;

		// lastz is stored before z is refreshed below.
		speedz = (z - lastz) / Time.fixedDeltaTime;
		lastz = z;

		z = localvp.z;

		orientation = transform.rotation.eulerAngles.y;
		// Brings the measured heading within 180 of the target so the rotation PID turns the short
		// way; for example, 350 against a target of 10 becomes -10.
		while (orientation - flyorientation > 180)
			orientation -= 360;
		while (orientation - flyorientation < -180)
			orientation += 360;

		if (fall != 0) {
			playing = 0;
			audios.Stop ();
			power [0] = 0;
			power [1] = 0;
			power [2] = 0;
			power [3] = 0;
		} else {
			// The controllers run while takeoff is on, or while still airborne after landing; in
			// the second case flylevel 0 steers the drone down.
			if (fly_takeoff != 0 || altitude > 0.001) {
				if (fly_takeoff == 1)
					flylevel = requestedflylevel;
				else
					flylevel = 0;
				float v = pid.Update (flylevel, altitude, Time.fixedDeltaTime * 3);
				if (v > 100)
					v = 100;
				if (v < -100)
					v = -100;

					

				// Time steps are scaled per loop: altitude uses 3x and rotation uses 0.5x.
				float vr = pidrotation.Update (flyorientation, orientation, Time.fixedDeltaTime / 2) / 100;
				cmdx = pidx.Update (flyx, x, Time.fixedDeltaTime);
				cmdz = pidz.Update (flyz, z, Time.fixedDeltaTime);
				if (cmdx > 80)
					cmdx = 80;
				if (cmdx < -80)
					cmdx = -80;
				if (cmdz > 80)
					cmdz = 80;
				if (cmdz < -80)
					cmdz = -80;

				var localcmd = new Vector3 (cmdx, 0, cmdz);


				var worldv = transform.TransformDirection (localcmd);
				// The horizontal command is applied as a direct force, not through motor power;
				// the motors only handle lift and yaw.
				gameObject.GetComponent<Rigidbody> ().AddForce (worldv);


				// The tilt is purely visual, scaled down by 20 and capped at 10 degrees; a cmdx of
				// 80 gives nx = -4.
				float nx = -cmdx / 20;
				if (nx > 10)
					nx = 10;
				if (nx < -10)
					nx = -10;
				float nz = cmdz / 20;
				if (nz > 10)
					nz = 10;
				if (nz < -10)
					nz = -10;

				// lasta and lastb step 0.1 per frame toward the target tilt, so reaching -4 from 0
				// takes 40 steps.
				if (lasta > nx)
					lasta -= 0.1f;
				if (lasta < nx)
					lasta += 0.1f;

				if (lastb > nz)
					lastb -= 0.1f;
				if (lastb < nz)
					lastb += 0.1f;


				subdrone.transform.localEulerAngles = new Vector3 (lastb, 0, lasta);



				// The small random term keeps the four powers from being exactly equal.
				power [0] = equilibreforce + v + vr+Random.Range (0f, 0.005f);
				power [1] = equilibreforce + v - vr +Random.Range (0f, 0.005f);
				power [2] = equilibreforce + v + vr +Random.Range (0f, 0.005f);
				power [3] = equilibreforce + v - vr +Random.Range (0f, 0.005f);

				if (playing == 0) {
					playing = 1;
					audios.Play ();	
				}
				// Pitch follows average power relative to hover power, kept between 0.8 and 1.2;
				// at hover the ratio is 1.
				float vol = (power [0] + power [1] + power [2] + power [3]) / 4 / equilibreforce;
				if (vol > 1.2)
					vol = 1.2f;
				if (vol != 0 && vol < 0.8)
					vol = 0.8f;
				audios.pitch = vol;
			} else {
				// When landed on the ground, each motor spins down by 2 per step; from hover power
				// that takes about 61 steps, and the sound stops once all four reach 0.
				if (power [0] > 2)
					power [0] -= 2;
				else
					power [0] = 0;

				if (power [1] > 2)
					power [1] -= 2;
				else
					power [1] = 0;

				if (power [2] > 2)
					power [2] -= 2;
				else
					power [2] = 0;

				if (power [3] > 2)
					power [3] -= 2;
				else
					power [3] = 0;
				audios.pitch = (float)(power [0] + power [1] + power [2] + power [3]) / 4 / equilibreforce;
				if (power [0] == 0 && power [1] == 0 && power [2] == 0 && power [3] == 0) {
					playing = 0;
					audios.Stop ();

				}

			}
		}
		if (fall == 0) {
			// Each velocity component is clamped to ±8 per step while the drone hasn't crashed.
			var bv = new Vector3 (gameObject.GetComponent<Rigidbody> ().velocity.x, gameObject.GetComponent<Rigidbody> ().velocity.y, gameObject.GetComponent<Rigidbody> ().velocity.z);

			if (bv.x > 8)
				bv.x = 8;
			if (bv.x < -8)
				bv.x = -8;
			if (bv.y > 8)
				bv.y = 8;
			if (bv.y < -8)
				bv.y = -8;
			if (bv.z > 8)
				bv.z = 8;
			if (bv.z < -8)
				bv.z = -8;

			gameObject.GetComponent<Rigidbody> ().velocity = bv;
		}
	}




	/// <summary>
	/// Shifts the horizontal target by v along the drone's current forward axis; the vertical part
	/// is dropped.
	/// </summary>
	public void forb (float v)
	{
		var localv = new Vector3 (0, 0, v);
		var worldv = transform.TransformDirection (localv);
		gflyx+=worldv.x;
		gflyz += worldv.z;

	}


	public void fbchange(){
		if (fly_takeoff == 0) {
			fb.text = "";
			return;
		}
		float v = 0;
		// A failed parse leaves v at 0, so the target doesn't move; the box is cleared either way.
		// float.Parse uses the current culture.
		try {
			v = float.Parse (fb.text);
		} catch (Exception) {
		}
		if (v != 0) {
			forb (v);

		}
		fb.text = "";
	}

	/// <summary>
	/// Same as forb but along the drone's local right axis.
	/// </summary>
	public void rorl (float v){
		var localv = new Vector3 (v, 0, 0);
		var worldv = transform.TransformDirection (localv);
		gflyx += worldv.x;
		gflyz += worldv.z;

		xmove = 1;
		zmove = 1;
	}


	public void rlbchange(){
		if (fly_takeoff == 0) {
			rl.text = "";
			return;
		}
		float v = 0;
		try {
			v = float.Parse (rl.text);
		} catch (Exception) {
		}
		if (v != 0) {
			rorl (v);

		}
		rl.text = "";
	}

	public void takeoff()
	{
		// Controller state is reset only when going from landed to flying, so repeated calls don't
		// disturb a flight in progress.
		if (fly_takeoff == 0) {
			pid.init();
			pidrotation.init();
			pidx.init();
			pidz.init();
		}
		fly_takeoff = 1;
		if (tovisu)
			tovisu.sprite = tonvisu;
	}

	public void land()
	{
		fly_takeoff = 0;
		if (tovisu)
			tovisu.sprite = toffvisu;
	}

	public void switchtakeoff()
	{
		// Toggles between 0 and 1, assuming fly_takeoff holds one of those values.
		fly_takeoff = 1 - fly_takeoff;

		if (fly_takeoff == 1) {
			to.sprite = ton;
		}
		if (fly_takeoff == 0) {
			to.sprite = toff;

		}
	}


	/// <summary>
	/// Returns 0 and targets the detected pad's position plus the (X, Y, Z) offset, with Y becoming
	/// the requested level, only when mp is the pad mpd currently reports. Otherwise it returns -1
	/// and leaves the targets unchanged.
	/// </summary>
	public int navigatetomp(int mp,float X,float Y, float Z)
	{
		if (mpd && mpd.mpdetected == mp) {
			float x=mpd.gother.transform.position.x;
			float y=mpd.gother.transform.position.y;
			float z=mpd.gother.transform.position.z;

			x += X;
			y += Y;
			z += Z;

			gflyx = x;
			gflyz = z;

			requestedflylevel = y;
			xmove = 1;
			zmove =1;

			return 0;
		} else
			return -1;
	}
}
