using UnityEngine;
using UnityEngine.UI;


public class managecat : MonoBehaviour {


    public GameObject wref1;

    // Use this for initialization
    void Start () {
		
	}

    // Update is called once per frame
    void Update () {

        float a = wref1.transform.eulerAngles.z;

        MeshRenderer mr = this.gameObject.GetComponentInChildren<MeshRenderer>();
        // The offset moves one full texture width for every 15 degrees of wref1's z rotation.
        mr.material.SetTextureOffset("_MainTex", new Vector2(a/15f, 0));

    }
}
