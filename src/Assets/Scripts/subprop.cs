using UnityEngine;

/// <summary>
/// Holds only an id and a prop index. The empty Start and Update do nothing.
/// </summary>
public class subprop : MonoBehaviour
{
public int id; 
public int propnum; // prop index in the subsystem manifest
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
