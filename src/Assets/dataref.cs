using UnityEngine;

/// <summary>
/// Both fields stay zero unless set in the Inspector or by other code.
/// </summary>
public class dataref : MonoBehaviour
{
    public int col;

    public int line;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
