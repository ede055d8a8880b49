using UnityEngine;

public class values : MonoBehaviour
{
    public int rspeed;
    public int lspeed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Driving d = GetComponentInParent<Driving>();
        // Integer division truncates, so a speed of 15 is passed as 1.
        if (d) d.Drive(rspeed / 10, lspeed / 10);
    }


}
