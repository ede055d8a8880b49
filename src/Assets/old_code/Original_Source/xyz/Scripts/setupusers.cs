using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using SimpleFileBrowser;
using UnityEngine.Networking;

/// <summary>
/// Empty component. It has no behaviour yet.
/// </summary>
public class setupusers : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
