using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;


public class inspectorgroup : MonoBehaviour {
    public Button openclose;
    public Text title;
    public bool opened = false;
    public void open() {
        // Guard keeps rotation in step with the flag; repeated calls never add another quarter
        // turn.
        if (!opened) {
            openclose.transform.Rotate(new Vector3(0, 0, -90));
            opened = true;
        }
    }
    public void close() {
        if (opened) {
            openclose.transform.Rotate(new Vector3(0, 0, 90));
            opened = false;
        }
    }
    public void toggle() {
        if (opened) close(); else open();
    }
    // Start is called before the first frame update
    void Start() {
        // No rotation here: the scene pose counts as opened.
        opened = true;
    }

    // Update is called once per frame
    void Update() {
        
    }
}
