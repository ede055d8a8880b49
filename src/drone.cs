using UnityEngine;

// moteur du drone: applique à son Rigidbody la poussée (force) et le couple (torque) demandés par dronemanage
public class drone : MonoBehaviour
{
	public float torque = 0;
	public float force = 0;

	void FixedUpdate()
	{
		Rigidbody rb = GetComponent<Rigidbody>();
		if (!rb || !Physics.autoSimulation)
			return;
		rb.AddRelativeForce(new Vector3(0, force, 0));
		rb.AddRelativeTorque(new Vector3(0, torque, 0));
	}
}
