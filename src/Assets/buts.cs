using UnityEngine;

/// <summary>
/// Holds two object references set from outside; defines no behaviour of its own.
/// </summary>
public class buts : MonoBehaviour
{
    public GameObject val;
    public GameObject del;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
