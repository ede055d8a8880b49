/*
 * Start screen that picks the interface language and the server endpoint, then moves on to the
 * login scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using SimpleFileBrowser;

using UnityEngine.Networking;
using RendaVel.Runtime.PCL;

public class startwebgl : MonoBehaviour
{
    public language L;
    public Dropdown languageselect;
    public Text buttontext;

    // Start is called before the first frame update
    void Start()
    {
        // newlang is set before L.Start and oldlang after it, the same order each case below
        // follows.
        language.newlang = "fr";
        L.Start();
        language.oldlang = "fr";
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// The endpoint is reset at each change, and only index 2 switches it to the second server. An
    /// index outside 0 to 5 changes only the endpoint.
    /// </summary>
    public void onchangelanguage()
    {
        xyz.endpoint = "http://www.publisher.example/xyz/xyz2.php";

        switch (languageselect.value)
        {
            case 0:
                language.newlang = "fr";
                L.Start();
                language.oldlang = "fr";
                break;
            case 1:
                language.newlang = "en";
                L.Start();
                language.oldlang = "en";
                break;
            case 2:
                language.newlang = "cn";
                L.Start();
                language.oldlang = "cn";
                xyz.endpoint = "http://203.0.113.10/xyz/xyz2.php";
                break;
            case 3:
                language.newlang = "sp";
                L.Start();
                language.oldlang = "sp";
                break;
            case 4:
                language.newlang = "cl";
                L.Start();
                language.oldlang = "cl";
                break;
            case 5:
                language.newlang = "cr";
                L.Start();
                language.oldlang = "cr";
                break;
        }
    }
    /// <summary>
    /// Shows a translated status text, prepares fonts, then loads the login scene.
    /// </summary>
    public void onpointerdown()
    {
        buttontext.text = language.gettranslation("Démarrage en cours...");
        PCLTools.initfonts();
        SceneManager.LoadScene("login");
    }
}
