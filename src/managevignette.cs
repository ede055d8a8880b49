using UnityEngine;
using UnityEngine.UI;

public class managevignette : MonoBehaviour
{

    public RawImage RI;

    /// <summary>
    /// Runs only once, from Start; if vignette is null, RI keeps its current texture.
    /// </summary>
    void refresh()
    {
        if(subbasicbody.vignette)
        RI.texture = subbasicbody.vignette;
    }
    // Start is called before the first frame update
    void Start()
    {
        this.refresh();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
