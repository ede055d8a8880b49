using UnityEngine;

public class midevice : MonoBehaviour
{
	// Start is called before the first frame update
	public string devicename;
	public string catname;
	public int deviceid;
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
