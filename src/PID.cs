/*
 * A PID controller that keeps the error integral and the last error between Update calls. Call
 * init to reset them.
 */
using UnityEngine;

// régulateur PID (altitude, rotation et position du drone), gains réglés dans l'inspecteur
[System.Serializable]
public class PID
{
	public float kp = 1f;
	public float ki = 0f;
	public float kd = 0f;

	float integral = 0;
	float lasterror = 0;
	bool first = true;

	public void init()
	{
		integral = 0;
		lasterror = 0;
		first = true;
	}

	public float Update(float setpoint, float actual, float dt)
	{
		float error = setpoint - actual;
		float derivative = 0;
		if (dt > 0)
		{
			integral += error * dt;
			// The first call after init has no previous error, so it adds no derivative kick.
			if (!first)
				derivative = (error - lasterror) / dt;
		}
		first = false;
		lasterror = error;
		return kp * error + ki * integral + kd * derivative;
	}
}
