using UnityEngine;
using UnityEngine.UI;

public class userinput : MonoBehaviour
{
    /// <summary>
    /// Starts false; true only between an enter call and the next exit call.
    /// </summary>
    public bool overdropdownscrollbar = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void pointerenterdropdownscrollbar(){
        overdropdownscrollbar = true;
    }

    public void pointerexitdropdownscrollbar(){
        overdropdownscrollbar = false;
    }
}
