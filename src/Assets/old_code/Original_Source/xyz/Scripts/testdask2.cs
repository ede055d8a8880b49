using UnityEngine;

public class testdask2 : MonoBehaviour
{


    // Start is called before the first frame update
    void Start()
    {
        // Turns on automatic physics stepping for this scene.
        Physics.autoSimulation = true;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
