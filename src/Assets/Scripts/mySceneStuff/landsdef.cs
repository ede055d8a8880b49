using System;
using UnityEngine;

/// <summary>
/// Unity does not serialize System.Type, so componentstobesaved cannot be set in the Inspector.
/// </summary>
public class landsdef : MonoBehaviour
{
	// Start is called before the first frame update
	public Type[] componentstobesaved;
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
