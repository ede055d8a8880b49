/*
 * Runs the login screen. The user gives either a name and password or one encrypted connection
 * code; _login decrypts them if needed and sends them through the shared xyz object. Update then
 * polls xyz's phase and answer fields each frame to act on the server replies. A good phase13
 * reply is parsed into static user fields that later scenes read, and then sessionvalidatexyz is
 * called. A good phase14 reply loads scene 2, and other phase14 replies open one of three failure
 * panels. Start can also take the connection code from the command line.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using SimpleFileBrowser;
using UnityEngine.Networking;
using System;
using RendaVel.Runtime.PCL;


public class login : MonoBehaviour
{

    public Button loginbutton;

    public Button signinbutton;
    EventSystem system;

    public Dropdown dropdownquality;
    public Dropdown maxfps;
    /// <summary>
    /// Filled from the phase13 reply in Update and read by other scenes, for example setup's check
    /// of talsarouserstatus. Being static, they outlive the scene load.
    /// </summary>
    static public string talsarouserid;
    static public string talsarousername;
    static public string talsarouseremail;
    static public string talsarouserstatus;
    static public string talsarofullname;
    static public string talsaromainuserstatus = "";


    public GameObject failedpanel;
    public GameObject loggedpanel;
    public GameObject waitpanel;
    public GameObject failedpaneltoomuchusers;
    public GameObject failedpanellicenseoutofdate;
    public GameObject qualityddfr;

    public InputField name;
    public InputField connectioncode;
    public InputField password;

    public xyz xyz;

    /// <summary>
    /// Set by _login: lastconnectioncode stays empty unless a connection code split into two parts,
    /// and lastpassword holds the typed password in encrypted form.
    /// </summary>
    public static string lastpassword;
    public static string lastconnectioncode;

    /// <summary>
    /// True only until the first Update, which hides every panel once.
    /// </summary>
    private bool pleasehidepanels = true;
    // Start is called before the first frame update
    void Start()
    {
        // Cleared here and refilled only for connection-code logins, so a value from an earlier
        // login does not linger.
        login.talsaromainuserstatus = "";
        for (var i = 0; i < dropdownquality.options.Count; i++)
        {
            dropdownquality.options[i].text = language.gettranslation(dropdownquality.options[i].text);
        }
        Application.targetFrameRate = 50;
        // Everything after the first CODE= in the command line, up to its end, becomes the
        // connection code; for example "app CODE=abc" fills in "abc".
        string cmd = Environment.CommandLine;
        if (cmd != null)
        {
            int x = cmd.IndexOf("CODE=");
            if (x >= 0)
            {
                connectioncode.text = cmd.Substring(x + 5);
            }
        }

        system = EventSystem.current;
        
        language.oldlang = "fr";
        signinbutton.enabled = false;

        QualitySettings.SetQualityLevel(0);
    }

    /// <summary>
    /// Applies the quality dropdown, then maps the frame-rate dropdown index to a target: 0 gives
    /// 50, 1 gives 20, 2 gives 10, 3 gives 5, 4 gives 100 and 5 gives 1000. Any other index keeps
    /// the current rate.
    /// </summary>
    public void setquality()
    {
        int q = 0;
        q = qualityddfr.GetComponent<Dropdown>().value;
        QualitySettings.SetQualityLevel(q);
        q = maxfps.value;
        switch (q)
        {
            case 0:
                Application.targetFrameRate = 50;
                break;
            case 1:
                Application.targetFrameRate = 20;
                break;
            case 2:
                Application.targetFrameRate = 10;
                break;
            case 3:
                Application.targetFrameRate = 5;
                break;
            case 4:
                Application.targetFrameRate = 100;
                break;
            case 5:
                Application.targetFrameRate = 1000;
                break;
        }
    }

    public void failedok()
    {
        failedpanel.SetActive(false);
    }
    public void failedok2()
    {
        failedpaneltoomuchusers.SetActive(false);
    }
    public void failedok3()
    {
        failedpanellicenseoutofdate.SetActive(false);
    }

    /// <summary>
    /// Writes 10 to phase13, the same value Update writes after handling a reply, so Update no
    /// longer sees 3 there.
    /// </summary>
    public void logincancel()
    {
        xyz.phase13 = 10;
        waitpanel.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {
        if (pleasehidepanels)
        {
            pleasehidepanels = false;
            waitpanel.SetActive(false);
            failedpanel.SetActive(false);
            loggedpanel.SetActive(false);
            failedpaneltoomuchusers.SetActive(false);
            failedpanellicenseoutofdate.SetActive(false);
        }

        // The code and the name/password pair exclude each other. A non-empty code hides and
        // clears name and password, and a typed name or password hides and clears the code. When
        // all are empty, every field is shown.
        if (connectioncode.text.Length > 0)
        {
            name.gameObject.SetActive(false);
            password.gameObject.SetActive(false);
            name.text = "";
            password.text = "";
        }
        else
        {
            name.gameObject.SetActive(true);
            password.gameObject.SetActive(true);
            if (name.text.Length > 0 || password.text.Length > 0)
            {
                connectioncode.gameObject.SetActive(false);
                connectioncode.text = "";
            }
            else
            {
                connectioncode.gameObject.SetActive(true);
            }
        }

        // Tab moves focus to the selectable below the current one. Exceptions from the lookup are
        // swallowed, and focus stays put when nothing is found.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (system.currentSelectedGameObject != null)
            {
                if (system.currentSelectedGameObject.GetComponent<Selectable>() != null)
                {
                    Selectable next = null;
                    try {
                        next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
                    } catch { }
                    if (next != null)
                    {

                        InputField inputfield = next.GetComponent<InputField>();
                        if (inputfield != null)
                            inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

                        system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
                    }
                }
            }
        }

        //server reply
        if (xyz.phase14 == 3)
        {
            // Reset first so each phase14 reply is handled once.
            xyz.phase14 = 10;
            // A reply starting with *OKI loads scene 2, and *NO5 and *NO6 open their own panels.
            // Any other reply that is not the empty string shows the generic failure panel.
            if (xyz.answer14 != null && xyz.answer14.Length >= 5 && xyz.answer14.Substring(0, 4) == "*OKI")
            {
                waitpanel.SetActive(false);
                loggedpanel.SetActive(true);
                SceneManager.LoadScene(2);
            }
            else
            {
                waitpanel.SetActive(false);
                if (xyz.answer14 != null && xyz.answer14.Length >= 4 && xyz.answer14.Substring(0, 4) == "*NO5")
                {
                    failedpaneltoomuchusers.SetActive(true);
                }
                else
                {
                    if (xyz.answer14 != null && xyz.answer14.Length >= 4 && xyz.answer14.Substring(0, 4) == "*NO6")
                    {
                        failedpanellicenseoutofdate.SetActive(true);
                    }
                    else
                    {
                        if (xyz.answer14 != "")
                        {
                            failedpanel.SetActive(true);
                        }
                    }
                }
            }
        }



        if (xyz.phase13 == 3)
        {
            xyz.phase13 = 10;
            if (xyz.answer13 != null && xyz.answer13.Length >= 5)
                if (xyz.answer13.Substring(0, 5) == "*OKI*")
                {
                    // Splitting on '*' gives a leading empty part, so *OKI*42*user*1x*mail*Full
                    // Name yields 7 parts: [2] id, [3] name, [4] status, [5] email and [6] full
                    // name.
                    string[] params2 = xyz.answer13.Split('*');
                    if (params2.Length == 7)
                    {
                        login.talsaromainuserstatus = "";
                        login.talsarouserid = params2[2];
                        login.talsarousername = params2[3];
                        login.talsarouseremail = params2[5];
                        // After a connection-code login, the raw status goes to
                        // talsaromainuserstatus and is then mapped: one starting with 2 or 3
                        // becomes 5, and any other has its first character replaced by 6, so 1ab
                        // becomes 6ab.
                        if (lastconnectioncode != "")
                        {
                            login.talsaromainuserstatus = params2[4];
                            if ((params2[4].Substring(0, 1) == "2") || (params2[4].Substring(0, 1) == "3"))
                            {
                                login.talsarouserstatus = "5";
                            }
                            else
                            {
                                login.talsarouserstatus = "6" + params2[4].Substring(1);
                            }
                        }
                        else
                            login.talsarouserstatus = params2[4];
                        login.talsarofullname = params2[6];
                        xyz.userid = login.talsarouserid;
                        xyz.username = login.talsarousername;

                        // The return skips the failure panel below.
                        xyz.sessionvalidatexyz();

                        return;
                    }
                }
            {
                // Reached for any phase13 reply that is not a 7-part *OKI* reply.
                waitpanel.SetActive(false);
                failedpanel.SetActive(true);
            }

        }
    }
    /// <summary>
    /// Shows the wait panel and sends the credentials; the reply comes back later through phase13
    /// in Update.
    /// </summary>
    public void _login()
    {

        waitpanel.SetActive(true);

        lastconnectioncode = "";
        string nametry = name.text;
        string passwordtry = password.text;
        // The code decrypts to a name and an encrypted password separated by '§'. If decryption
        // fails or the split does not give exactly two parts, the placeholder name and password
        // are sent.
        if (connectioncode.text.Length > 0)
        {
            string datadescrypted = "";
            if (!xyz.DecryptString(connectioncode.text, ref datadescrypted))
            {
                passwordtry = "unknow";
                nametry = "unknow";
            }
            else
            {
                string[] ss = datadescrypted.Split('§');
                if (ss.Length != 2)
                {
                    passwordtry = "unknow";
                    nametry = "unknow";
                }
                else
                {
                    nametry = ss[0];
                    // The password part is decrypted a second time, and lastconnectioncode is set
                    // only on this path.
                    xyz.DecryptString(ss[1], ref passwordtry);
                    lastconnectioncode = connectioncode.text;
                }
            }
        }


        xyz.getuser2xyz(nametry, "", passwordtry);
        // Encrypts the typed password with a fixed key; during a connection-code login Update has
        // already emptied that field.
        xyz.CryptString(password.text, ref lastpassword, 98765432);



    }

    /// <summary>
    /// Removes every * { } ' " ; from the name, so a*b;c becomes abc, and writes back only if
    /// something was removed.
    /// </summary>
    public void usernamechanged()
    {
        string textinput = name.text;
        while(true)
        {
            char[] banlist = { '*', '{', '}', '\'', '"', ';' };
            int x = textinput.IndexOfAny(banlist);
            if (x < 0)
                break;
            textinput = textinput.Substring(0, x) + textinput.Substring(x + 1);
        };

        if (textinput != name.text)
            name.text = textinput;
    }
    public void onfreelicenserequest()
    {
        Application.OpenURL(language.newlang == "fr" ? "https://www.vendor.example/contact?lang=fr" : "https://www.vendor.example/contact");
    }
    public void onfullscreenmode()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }
    public void quit()
    {
        SceneManager.LoadScene(0);
    }
}
