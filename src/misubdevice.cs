using UnityEngine;


/// <summary>
/// Holds only a subdevice name; Start and Update do nothing.
/// </summary>
public class misubdevice : MonoBehaviour
{
    public string subdevicename;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
