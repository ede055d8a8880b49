/*
 * Runs the main menu after login. Start cuts a licence end date off the full name, warns when few
 * days remain, shows or hides the editor panels from the user status, and writes the licence line.
 * Buttons store their choice in static fields such as mode and the multiuser code, which outlive
 * SceneManager.LoadScene, and then load another scene. Update opens a sub-user login dialog when a
 * connection code exists, then polls xyz phase fields for the replies and applies the returned
 * rights.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class talsaromainmenu : MonoBehaviour
{
    public GameObject startingpanel;
    public static string multiusercode = "";
    public static string multiuserdisplayname = "";

    public xyz xyz;
    /// <summary>
    /// Set just before each scene load: 0 for the level editor, 1 for play and 2 for the device
    /// editor. Being static, it is still readable in the loaded scene.
    /// </summary>
    public static int mode;

    public InputField muif;

    public InputField mualiasif;

    public Text licenceinfos;

    public GameObject sceneeditorpanel;
    public GameObject deviceeditorpanel;
    public GameObject setupbutton;

    /// <summary>
    /// Set while the sub-user dialog is open, so Update shows the dialog only once.
    /// </summary>
    private bool insublogin;

    private bool sublogged;

    public static string subuserid;

    static string subusername;


    public static string subuservisiblescenes;

    public static string subusercanuseeditor;

    public static string subusercanusedeviceeditor;


    public void onquit()
    {
        // The session is disconnected before scene 1 loads, so it is not left open.
        xyz.sessiondisconnect();
        SceneManager.LoadScene(1);
    }

    public void onfullscreenmode()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }

    public void onleveleditor()
    {
        mode = 0;
        startingpanel.SetActive(true);
        SceneManager.LoadScene(3);
    }

    public void ondeviceeditor()
    {
        // Access needs status "2" either on the user or on the main user. Otherwise a message box
        // offers a link, chosen by the current language.
        if (login.talsarouserstatus != "2" && login.talsaromainuserstatus != "2")
        {
            EasyMessageBox.Show(language.gettranslation("Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes"),
            null,
            null,
            null,
            false,
            null,
            "Ok",

            null,
            null,
            language.gettranslation("En savoir plus sur les versions"),
            () =>
            {
                if (language.newlang == "fr")
                    Application.OpenURL("http://software.example?lang=fr");
                else
                    Application.OpenURL("http://software.example");
            }
            );
        }
        else
        {
            mode = 2;
            startingpanel.SetActive(true);
            SceneManager.LoadScene(4);
        }
    }

    public void onplay()
    {
        // The code and alias typed in are copied into static fields so the play scene can read
        // them after loading.
        multiusercode = muif.text;
        multiuserdisplayname = mualiasif.text;

        mode = 1;
        startingpanel.SetActive(true);
        SceneManager.LoadScene(3);
    }

    public void setup()
    {
        SceneManager.LoadScene(5);
    }

    // Start is called before the first frame update
    void Start()
    {
        multiuserdisplayname = "";
        multiusercode = "";

        // The full name may carry a suffix after "::". The characters after it at positions 0–3,
        // 5–6 and 8–9 are read as year, month and day, and the name is cut back to the part before
        // "::".
        int n = login.talsarofullname.IndexOf("::");
        if (n >= 0)
        {
            string s = login.talsarofullname.Substring(n + 2);
            login.talsarofullname = login.talsarofullname.Substring(0, n);
            int year = -1;
            int month = -1;
            int day = -1;
            int.TryParse(s.Substring(0, 4),out year);
            int.TryParse(s.Substring(5, 2), out month);
            int.TryParse(s.Substring(8, 2), out day);
            System.DateTime startdate = new System.DateTime(year, month, day);
            System.DateTime enddate = System.DateTime.Today;
            // Start date minus today, so Days counts the days left until that date; it is negative
            // once the date has passed.
            System.TimeSpan ts = startdate - enddate;
            // The warning is skipped when a sub-user login is about to start. On a fresh menu both
            // flags are false, so this depends only on whether lastconnectioncode is non-empty.
            if (!(!sublogged && !insublogin && login.lastconnectioncode!=null && login.lastconnectioncode.Length>0))
            {
                if (ts.Days < 50)
                {
                    if (subuserid == null || subuserid.Length == 0)
                    {
                        // Only shown to a main user with no sub-user id and fewer than 50 days
                        // left.
                        EasyMessageBox.Show(language.gettranslation("Votre licence est encore active pour " + ts.Days.ToString() + " jours"),
                        null,
                        null,
                        null,
                        false,
                        null,
                        "OK",

                        null,
                        null,
                        language.gettranslation("Demande de renouvellement"),
                        () =>
                        {
                            string strmessage = "mailto:contact@support.example?subject=talsaro renewal" + "&body=";
                            Application.OpenURL(strmessage);
                        }
                        );
                    }
                }
            }
        }

        //default rigths
        subuservisiblescenes = "";
        subusercanuseeditor = "";
        subusercanusedeviceeditor = "";

        // Status values starting with "5" or "6" hide both editor panels and the setup button.
        // Sub-user rights received in Update can show the editor panels again.
        if (login.talsarouserstatus.Substring(0, 1) == "5" || login.talsarouserstatus.Substring(0, 1) == "6")
        {
            //player only mode
            sceneeditorpanel.SetActive(false);
            deviceeditorpanel.SetActive(false);
            setupbutton.SetActive(false);
        }
        else
        {
            sceneeditorpanel.SetActive(true);
            deviceeditorpanel.SetActive(true);
            setupbutton.SetActive(true);
        }

        language.oldlang = "fr";

        startingpanel.SetActive(false);
        licenceinfos.text = language.gettranslation("Licence accordée à") + " ";
        licenceinfos.text += (login.talsarofullname == "" ? login.talsarousername + " " : login.talsarofullname+ " ");
        switch (login.talsarouserstatus)
        {
            case "2":
                licenceinfos.text += language.gettranslation("Edition Premium");
                break;
            case "3":
                licenceinfos.text += language.gettranslation("Edition Standard");
                break;
            case "5":
                licenceinfos.text += language.gettranslation("Mode Player");
                break;
            default:
                // Any other status starting with "4" is labelled as an edition, and anything else
                // as a player. In both cases the text after the first two characters is appended.
                if (login.talsarouserstatus.Substring(0, 1) == "4")
                {
                    licenceinfos.text += language.gettranslation("Edition Un robot") + ", " + login.talsarouserstatus.Substring(2);
                }
                else
                {
                    licenceinfos.text += language.gettranslation("Mode Player Un robot") + ", " + login.talsarouserstatus.Substring(2);
                }
                break;
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Cancel disconnects and returns to scene 1. Submit keeps the typed user name in
        // subusername, because the reply handled below reads it, and then asks xyz to check it
        // against the main user id.
        if ((!sublogged && !insublogin && login.lastconnectioncode!=null && login.lastconnectioncode.Length>0))
        {
            subuserid = "";
            insublogin=true;
            if (language.newlang == "fr")
            {
                EasyMessageBox.Show("",
                null,
                null,
                null,
                false,
                null,
                "OK",

                null,
                null,
                "Annuler",

                () => {
                    xyz.sessiondisconnect();
                    SceneManager.LoadScene(1);
                },
                null,
                null,
                null,
                () => { },
                () => { },
                false,
                "Nom d'utilisateur",
                "Mot de passe",
                (x1, x2) => { subusername = x1; xyz.checksubuser(login.talsarouserid,x1, x2); });
            }
            else
            {
                EasyMessageBox.Show("",
                null,
                null,
                null,
                false,
                null,
                "OK",

                null,
                null,
                "Cancel",

                () => {
                    xyz.sessiondisconnect();
                    SceneManager.LoadScene(1);
                },
                null,
                null,
                null,
                () => { },
                () => { },
                false,
                "User Name",
                "Password",
                (x1, x2) => { subusername = x1; xyz.checksubuser(login.talsarouserid, x1,x2); });
            }
        }

        // Phase 3 means a reply is ready. It is reset to 0 first so the same answer is applied
        // only once.
        if (xyz.phase27 == 3)
        {
            xyz.phase27 = 0;
            if (xyz.answer27.Length >= 6 && xyz.answer27.Substring(0, 4) == "*OKI")
            {
                // The reply is split on '$'. Field 1 holds the visible scenes and fields 2 and 3
                // are "1"/other flags for the scene and device editors. With fewer than four
                // fields, nothing is changed.
                string[] tokens=xyz.answer27.Split('$');
                if (tokens.Length < 4)
                {

                }
                else
                {
                    subuservisiblescenes = tokens[1];
                    subusercanuseeditor= tokens[2];
                    if(subusercanuseeditor == "1")
                    {
                        sceneeditorpanel.SetActive(true);
                    }
                    else
                    {
                        sceneeditorpanel.SetActive(false);
                    }
                    subusercanusedeviceeditor = tokens[3];
                    if (subusercanusedeviceeditor == "1")
                    {
                            deviceeditorpanel.SetActive(true);
                    }
                    else
                    {
                        deviceeditorpanel.SetActive(false);
                    }
                }
            }
        }

        if (xyz.phase21 == 3)
        {
            xyz.phase21 = 0;
            // Clearing insublogin together with leaving sublogged false lets the dialog reappear
            // on the next frame when the check fails.
            insublogin = false;
            if (xyz.answer21.Length>=6 && xyz.answer21.Substring(0, 4) == "*OKI")
            {
                // The sub-user id is the reply text from index 5 onward.
                subuserid = xyz.answer21.Substring(5);
                // Only the part before the first ':' is sent for group properties. A name with no
                // colon, or one starting with ':', skips that request but still counts as logged
                // in.
                int n = subusername.IndexOf(':');
                if (n > 0)
                {
                    string user = subusername.Substring(0, n);
                    xyz.getgrpprops(login.talsarouserid,user);
                }
                sublogged = true;
            }
        }

    }
}
