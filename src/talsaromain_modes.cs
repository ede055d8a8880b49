/*
 * Switches the editor between its working modes and drives programs on the selected objects. It
 * covers the block editor, the Python editor, player mode with a split view, and the device I/O
 * panel. Entering a mode saves the current selection, hides the library, disables scene
 * interaction and sets an in-mode flag. The matching exit method reverses these steps, and
 * seteditmode and the player-panel methods call the exits in turn so only one mode stays open. It
 * also handles starting and stopping programs, quitting (with remote-session status updates),
 * deleting saved files, a capped undo stack of serialized projects, and small material and vector
 * helpers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using RLD;

public partial class talsaromain : MonoBehaviour
{
    static List<GameObject> loadedcustomdevices = new List<GameObject>();
    /// <summary>
    /// Shared selection that every mode method reads from index 0: openscratch needs at least one
    /// object, while openpython and ios act only when exactly one is selected.
    /// </summary>
    public static List<GameObject> selectedObjects = new List<GameObject>();

    public static int unity = 0;

    /// <summary>
    /// Names shown in the load dialog's dropdown, in the same order as its options; deletefile
    /// turns ldd.value into a name with lddoptions[ldd.value].
    /// </summary>
    private List<string> lddoptions = new List<string>();
    private List<string> sddoptions = new List<string>();

    private List<string> lddoptions2 = new List<string>();
    private List<string> sddoptions2 = new List<string>();

    private List<string> lddoptions3 = new List<string>();
    private List<string> sddoptions3 = new List<string>();

    private List<string> lddoptions4 = new List<string>();
    private int pleasehidelib = 0;

    private List<int> customdevicesids = new List<int>();
    private List<int> mediasids = new List<int>();

    static int fileversion = 13;
    static int progfileversion = 1;

    private TMP_Dropdown pleaseopendd = null;

    public static int maxremoteclient = 2;
    /// <summary>
    /// One 41-byte row per remote client slot, so 2 x 41 with maxremoteclient = 2; a static
    /// initializer runs once, so changing maxremoteclient later does not resize this array.
    /// </summary>
    public static byte[,] remotekeystats = new byte[maxremoteclient, 41];
    public static byte[] lastsentekeystats = new byte[41];
    public static bool scenechanged = false;
    int remoteclientwssessionnum = 0;
    /// <summary>
    /// Status code sent with updateclientremotesession: set to "0" on quit, "3" when play starts
    /// and "4" when play stops.
    /// </summary>
    string remotesessionstat = "1";
    bool remotenotfirst = false;
    int remoteoffsettick = 0;
    int remoteclientoffsettick = 0;
    int remoterefresfrate = 20;
    bool remoteclientnotfirst = false;
    int remoteclientdeltatime = 300;

    GUIStyle remotenotconnectedstyle = null;

    GUIStyle remoteconnectedstyle = null;

    GUIStyle remotenotconnectedrunning = null;

    float deltaTime = 0.0f;

    List<GameObject> lastselectedObjects = null;
    /// <summary>
    /// Selection captured when the block or Python editor opens; exitpython writes the edited text
    /// back to saveselectedObjects[0], the object that was opened, not the current selection.
    /// </summary>
    List<GameObject> saveselectedObjects = null;

    int loaddlgmode = 1;
    int savedlgmode = 1;

    /// <summary>
    /// Indexes into msgs for showmsg; deletefile shows msgs[MSG_DELETING] before asking xyz to
    /// delete.
    /// </summary>
    static int MSG_LOADOK = 0;
    static int MSG_SAVEOK = 1;
    static int MSG_LOADERR = 2;
    static int MSG_SAVEERR = 3;
    static int MSG_LOADING = 4;
    static int MSG_SAVING = 5;
    static int MSG_CLONEOK = 6;

    static int MSG_DELETING = 7;
    static int MSG_DELETEOK = 8;
    static int MSG_DELETEERR = 9;

    float poslib = 0f;
    bool pleasehidesaveiospasparent = true;
    string remoteserver = "127.0.0.1";

    GameObject msg = null;

    /// <summary>
    /// deletefile takes the scene branch when this is 0 and the program branch when it is 1; other
    /// values delete nothing.
    /// </summary>
    private int filemode = 0; // scene or prog
    string lastsavescenefilename = "";
    string lastsaveprogfilename = "";

    /// <summary>
    /// Undo snapshots from projecttobytes, newest last; pushundo drops the oldest once there are
    /// more than maxundostacklen.
    /// </summary>
    private List<byte[]> undos = new List<byte[]>();
    private int maxundostacklen = 16;

    public static bool playmodeisrun = false;

    public static int networkkeyframedelay = 1000;


    /// <summary>
    /// Builds the category and block definition text for the block editor and hands it to
    /// iscratch.init. It starts from the built-in translated definitions and appends the object's
    /// own palette and block definitions. If the object has no msystem, iscratch.init is not called
    /// at all.
    /// </summary>
    public static void initblockandcats(GameObject o)
    {
        string cats = "";
        string blk = "";

        // Each category line is name#number#color and each block line is
        // kind#category#id#label#color#color, with lines separated by "\r\n"; a block's second
        // field (6, 7, 8 or 200) matches a category line's number.
        cats = language.gettranslation("Evènements#6#00bfff\r\n" +
                            "Contrôle#7#19abff\r\n" +
                            "Opérateurs#8#59c059\r\n" +
                            "Mise au point#200#808080");

        blk = language.gettranslation("starter#6#6000001#Quand le programme démarre#006080#00bfff\r\n" +
                            "starter#6#6000002#Quand la touche {V[espace;haut;bas;droite;gauche;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espace} est pressée#006080#00bfff\r\n" +
                            "starter#6#6000003#Quand la touche {V[espace;haut;bas;droite;gauche;a;b;c;d;e;f;g;h;i;j;k;l;m;n;o;p;q;r;s;t;u;v;w;x;y;z;0;1;2;3;4;5;6;7;8;9]:espace} est relâchée#006080#00bfff\r\n" +
                            "forever#7#7000002#Pour toujours{2:^}#105080#19abff\r\n" +
                            "if#7#7000003#Si {B} alors#105080#19abff\r\n" +
                            "ifelse#7#7000004#Si {B} alors{2:autrement}#105080#19abff\r\n" +
                            "bvalue#8#8000006#{V} < {V}#306030#59c059\r\n" +
                            "bvalue#8#8000007#{V} = {V}#306030#59c059\r\n" +
                            "bvalue#8#8000008#{V} > {V}#306030#59c059\r\n" +
                            "value#8#8000002#{V} + {V}#306030#59c059\r\n" +
                            "bvalue#8#8000009#{B} et {B}#306030#59c059\r\n" +
                            "bvalue#8#800000a#{B} ou {B}#306030#59c059\r\n" +
                            "bvalue#8#800000b#non {B}#306030#59c059\r\n" +
                            "value#8#8000003#{V} - {V}#306030#59c059\r\n" +
                            "value#8#8000004#{V} * {V}#306030#59c059\r\n" +
                            "value#8#8000005#{V} / {V}#306030#59c059\r\n" +
                            "value#8#800000c#Valeur aléatoire entre {V:0} et {V:100}#306030#59c059\r\n" +
                            "regular#7#7000001#Attendre {V:1} secondes#105080#19abff\r\n" +
                            "regular#7#7000005#Attendre jusqu'à {B}#105080#19abff\r\n" +
                            "loop#7#7000006#répéter jusqu'à {B}{2:^}#105080#19abff\r\n" +
                            "loop#7#7000007#Répéter {V} fois{2:^}#105080#19abff\r\n" +
                            "regular#200#fff0001#Ouvrir la console#404040#808080\r\n" +
                            "regular#200#fff0002#Fermer le console#404040#808080\r\n" +
                            "regular#200#fff0003#Afficher {V}#404040#808080");

        msystem ms = o.GetComponent<msystem>();
        if (ms)
        {
            string cat = cats;
            string palcat = ms.getpaldef();
            // The "\r\n" separator is added only when the object supplies text, so a null or empty
            // palette leaves the built-in list without a trailing blank line; the same rule
            // applies to the block definitions below.
            if ((palcat != null) && (palcat.Length > 0))
            {
                cat += "\r\n";
                cat += palcat;
            }

            string blockdef = blk;
            string def = ms.getblockdef();
            if ((def != null) && (def.Length > 0))
            {
                blockdef += "\r\n";
                blockdef += def;
            }
            // A failing init is logged with the full category and block text rather than thrown,
            // so openscratch continues to the editor setup.
            try
            {
                iscratch.init(cat, blockdef);
            }
            catch
            {
                Debug.LogError("iscratch init error: " + cat + " " + blockdef);
            }
        }
    }

    /// <summary>
    /// Opens the block editor for the first selected object, which needs both an msystem and an
    /// interpretor. The editor, the display and iscratch are all pointed at that same interpretor.
    /// </summary>
    void openscratch()
    {
        // Recorded before the selection check, so the timestamp changes even when nothing opens.
        openscratchtime = Environment.TickCount;

        if (selectedObjects.Count < 1)
            return;

        iscratch.drawruncount = 0;
        // In player mode the scene is neither marked changed nor locked, so a player can edit
        // blocks without the quit warning appearing.
        if (playermode == false)
        {
            setchanged();
            disablesceneinteract();
        }

        // Definitions are loaded before iscratcheditor.init so the editor starts with the palette
        // for this object.
        initblockandcats(selectedObjects[0]);

        msystem ms = selectedObjects[0].GetComponent<msystem>();
        if (ms)
        {
            interpretor inter = selectedObjects[0].GetComponent<interpretor>();
            if (inter)
            {
                iseditor.iS_fixoptions(ref inter.myiS, selectedObjects[0]);
                hidegizmos();
                iscratch.INTER = inter;
                this.display.INTER = inter;
                iscratcheditor.init();
                iscratcheditor.INTER = inter;
                iscratcheditor.gameObject.SetActive(true);
                library.SetActive(false);
                saveselectedObjects = selectedObjects;
                // Requests one redraw plus one per entry in _iSis; for example, 5 entries add 6,
                // and a null list adds 1.
                display.pleaseinvalidate += 1 + (inter.myiS._iSis == null ? 0 : inter.myiS._iSis.Count);
                inscratchedit = true;
            }
        }
    }

    /// <summary>
    /// Undoes openscratch: it restores camera input and clears the interpretor on the display, the
    /// editor and iscratch. The library is shown again only outside player mode.
    /// </summary>
    public void exitscratch()
    {
        var wsc = RLD.MonoSingleton<RLD.RTFocusCamera>.Get.Settings;
        wsc.CanProcessInput = true;
        display.INTER = null;
        iscratcheditor.INTER = null;
        iscratcheditor.gameObject.SetActive(false);
        if (playermode == false)
        {
            library.SetActive(true);
        }
        // Sets restoreseltime to 200 ms past the current tick count.
        restoreseltime = Environment.TickCount + 200;
        inscratchedit = false;
        iscratch.INTER = null;
        enablesceneinteract();
        refreshpanelobject(selectedObjects);
    }

    /// <summary>
    /// Configures the Python canvas for the current mode and then only sets a request
    /// (pleaseopenpython = 10), so openpython runs through that request rather than from here. In
    /// player mode the toolbox is hidden and the canvas renders through a camera; in the editor it
    /// is an overlay.
    /// </summary>
    public void python()
    {

        if (playermode)
        {
            pythontoolbox.SetActive(false);
            pythoncanvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
        else
        {
            pythontoolbox.SetActive(true);
            pythoncanvas.renderMode = RenderMode.ScreenSpaceOverlay;

        }

        pleaseopenpython = 10;
    }

    /// <summary>
    /// Closes the block editor first so both editors are never open together, then opens the Python
    /// editor only when exactly one object is selected and it carries msystem and ipython.
    /// </summary>
    void openpython()
    {
        if (inscratchedit)
            exitscratch();
        if (selectedObjects.Count == 1)
        {

            completion.pleaseinit = true;
            if (playermode == false)
            {
                setchanged();
            }

            msystem ms = selectedObjects[0].GetComponent<msystem>();
            if (ms)
            {
                // Entries are laid out as pairs of a completion word followed by its description,
                // which is empty when there is none.
                completion.words = new string[]{	"time","","time.sleep()",
		                                            "","time.clock()",
                                            		"","print()","Display a value on console or miniconsole","print(\"\")","Display a text on console or miniconsole"  , "and ","" , "as" ,"" , "assert" ,"" , "break" ,"" , "class" ,"" , "continue" ,"" , "def" ,"" , "del" ,"" , "elif:" ,"" , "else:" ,"" , "except" ,"" , "False" ,"" , "finally" ,"" , "for " ,"" , "from" ,"" , "global" ,"" , "if " ,"" , "import " ,"" , "in" ,"" , "is" ,"" , "lambda" ,"" , "None" ,"" , "nonlocal" ,"" , "not "
			            ,"" , "or " ,"" , "pass" ,"" , "raise" ,"" , "return" ,"" , "True" ,"" , "try" ,"" , "while " ,"" , "with" ,"" , "yield" ,""
	            };


                ipython ip = selectedObjects[0].GetComponent<ipython>();
                if (ip)
                {
                    // The editor's text field is given to ipython before getpwords, so the
                    // object's extra words are collected with the editor attached.
                    ip.pythonprog = pythoneditor.pythonprog;
                    string[] ppw = null;
                    ip.getpwords(ref ppw);
                    if (ppw != null)
                    {
                        // Appends the object's words after the built-ins; for example, 10 existing
                        // entries and 4 new ones grow the array to 14, with the new words at
                        // indexes 10 to 13.
                        int i = completion.words.Length;
                        Array.Resize(ref completion.words, i + ppw.Length);
                        for (int j = 0; j < ppw.Length; j++)
                        {
                            completion.words[i + j] = ppw[j];
                        }
                    }

                    disablesceneinteract();

                    hidegizmos();
                    pythoneditor.gameObject.SetActive(true);
                    // An object with no program yet gets its starter program before the text is
                    // copied into the editor.
                    if (ip.prog == "")
                    {
                        ip.getstartprog(ref ip.prog);
                    }

                    // The console is attached only while editing; exitpython sets it back to null.
                    ip.sconsole = pconsole;
                    pythoneditor.pythonprog.text = ip.prog;
                    library.SetActive(false);
                    saveselectedObjects = selectedObjects;

                    inpythonedit = true;
                    // Hotkeys stay off while typing so keys do not trigger editor shortcuts;
                    // exitpython turns them back on.
                    Hotkeys.disablehotkeys = true;

                }

            }

        }


    }






    /// <summary>
    /// Copies the editor text into the saved object's program and detaches the console and text
    /// field before hiding the editor. It then restores the library (editor mode only), scene
    /// interaction and hotkeys.
    /// </summary>
    public void exitpython()
    {

        ipython ip = saveselectedObjects[0].GetComponent<ipython>();
        if (ip)
        {
            ip.prog = pythoneditor.pythonprog.text;
            ip.sconsole = null;
            ip.pythonprog = null;
        }
        pythoneditor.gameObject.SetActive(false);
        if (playermode == false)
        {
            library.SetActive(true);
        }
        restoreseltime = Environment.TickCount + 200;
        inpythonedit = false;
        Hotkeys.disablehotkeys = false;
        enablesceneinteract();
        refreshpanelobject(selectedObjects);

    }

    /// <summary>
    /// Tells the remote session the client is leaving ("0") and returns to edit mode. With unsaved
    /// changes it only shows the warning, leaving quitok or quitcancel to decide; otherwise it
    /// clears the scene and loads scene 2.
    /// </summary>
    public void quit()
    {
        if (multiuserclientconnected > 0)
        {
            remotesessionstat = "0";
            this.xyz.updateclientremotesession(multiuserclientsessionid, remoteclientslot, remotesessionstat, null);
        }


        if (playermode)
            seteditmode();

        if (scenechanged)
        {
            warningquit.SetActive(true);
        }
        else
        {
            donewscene();
            SceneManager.LoadScene(2);
        }
    }

    /// <summary>
    /// In mode 1 with a sub-user id, asks for logout confirmation: "Oui" returns to edit mode,
    /// clears the scene and loads scene 2, and "Non" does nothing. Otherwise it sends "0", closes
    /// the client session, leaves player mode, hides the warning and loads scene 2.
    /// </summary>
    public void quitok()
    {
        if ((talsaromainmenu.mode == 1) && (talsaromainmenu.subuserid != null) && (talsaromainmenu.subuserid.Length > 0))
        {
            EasyMessageBox.Show(language.gettranslation("Voulez-vous vraiment vous déconnecter ?"), null, null, null, false, null,
                language.gettranslation("Oui"), () => 
            {
                seteditmode();
                donewscene();
                SceneManager.LoadScene(2);
            }, 
            null, language.gettranslation("Non"), () => { }, null, null, null,
            null, null, false);

        }
        else
        {
            if (multiuserclientconnected > 0)
            {
                remotesessionstat = "0";
                this.xyz.updateclientremotesession(multiuserclientsessionid, remoteclientslot, remotesessionstat, null);
                Remote.closeclientsession(remoteclientslot, remoteclientwssession);
            }


            if (playermode)
                seteditmode();

            warningquit.SetActive(false);
            donewscene();
            SceneManager.LoadScene(2);
        }
    }

    public void quitcancel()
    {
        warningquit.SetActive(false);
    }

    /// <summary>
    /// Unity calls this when the application exits; the session is disconnected so the server is
    /// told the user left.
    /// </summary>
    public void OnApplicationQuit()
    {
        this.xyz.sessiondisconnect();
    }

    /// <summary>
    /// Enters player mode. The main camera is parented to the first msystem that allows it, and the
    /// loop stops there, so later ones are ignored. The editing UI is hidden, the screen is split
    /// in half, and the player start is requested through pleasestartplayer rather than done here.
    /// </summary>
    public void setplayermode()
    {
        splithasbeenchangedmanually = false;
        msystem[] mss = GameObject.FindObjectsOfType<msystem>();
        for (int i = 0; i < mss.Length; i++)
        {
            if (mss[i].playercanattachcamera)
            {
                Camera.main.transform.SetParent(mss[i].gameObject.transform);
                break;
            }
        }

        playermode = true;
        mouseover3drender();

        library.SetActive(false);
        edittoolbox.SetActive(false);
        // Mode 1 shows the reduced play-only toolbox instead of the full one.
        if (!(talsaromainmenu.mode == 1))
            playtoolbox.SetActive(true);
        else
            onlyplaytoolbox.SetActive(true);

        setsplit(0.5f);
        split.gameObject.SetActive(true);

        pleasestartplayer = 10;
        OnSelectionChanged(null);


    }

    /// <summary>
    /// Clears the selection, then stops and reruns the simulation so it restarts from a stopped
    /// state. It leaves programs marked as not running, with the play button showing.
    /// </summary>
    void startplayer()
    {
        RLD.MonoSingleton<RLD.RTObjectSelection>.Get.ClearSelection(true);
        stopsim();
        runsim();
        playmodeisrun = false;
        playplaymode.SetActive(true);
        stopplaymode.SetActive(false);
    }

    /// <summary>
    /// Moves the divider and sizes both cameras; for example, pos 0.5 gives the program camera the
    /// left half (0 to 0.5) and the main camera the right half (0.5 to 1).
    /// </summary>
    void setsplit(float pos)
    {
        if (split.value != pos)
        {
            // The manual-change flag is saved around the assignment so that a value-change handler
            // run by it, such as fromsplit, cannot leave a programmatic move marked as manual.
            bool oldintsplithasbeenchnaged = splithasbeenchangedmanually;
            split.value = pos;
            splithasbeenchangedmanually = oldintsplithasbeenchnaged;
        }
        if (maincamera && progcamera)
        {
            progcamera.rect = new Rect(0, 0, pos, 1);
            maincamera.rect = new Rect(pos, 0, 1 - pos, 1);
            progcamera.gameObject.SetActive(true);
        }
    }


    /// <summary>
    /// Slider handler that applies the new position only in player mode and marks it as chosen by
    /// the user.
    /// </summary>
    public void fromsplit()
    {
        if (playermode)
        {
            splithasbeenchangedmanually = true;
            setsplit(split.value);
        }
    }

    /// <summary>
    /// Leaves player mode: it detaches the camera, restores the editing UI and the full-screen main
    /// camera, and closes the I/O panel, block editor and Python editor before re-enabling scene
    /// interaction.
    /// </summary>
    public void seteditmode()
    {

        if (Camera.main.transform.parent != null)
        {
            Camera.main.transform.SetParent(null);
        }
        iseditor.disable = false;
        playermode = false;
        library.SetActive(true);
        edittoolbox.SetActive(true);
        playtoolbox.SetActive(false);

        if (maincamera && progcamera)
        {
            progcamera.gameObject.SetActive(false);
            maincamera.rect = new Rect(0, 0, 1, 1);
        }
        split.gameObject.SetActive(false);
        if (inios)
            exitios();
        if (inscratchedit)
            exitscratch();
        if (inpythonedit)
            exitpython();
        enablesceneinteract();
    }

    /// <summary>
    /// For each selected object with an msystem, stops a running interpretor. Only when there is no
    /// running interpretor does it stop a running Python program instead.
    /// </summary>
    public void stopprog()
    {
        for (int i = 0; i < selectedObjects.Count; i++)
        {
            msystem ms = selectedObjects[i].GetComponent<msystem>();
            if (ms)
            {
                interpretor inter = selectedObjects[i].GetComponent<interpretor>();
                if (inter && (inter.isrunning()))
                {
                    inter.stop();
                    pleaserefreshpanelobject = 10;

                }
                else
                {
                    ipython ip = selectedObjects[i].GetComponent<ipython>();
                    if (ip && (ip.isrunning()))
                    {
                        ip.stop();
                        pleaserefreshpanelobject = 10;
                    }

                }

            }

        }

    }

    /// <summary>
    /// Copies any open Python editor text into the object first so unsaved edits are what runs.
    /// Each object runs its block program if it has one, otherwise its Python program, and one that
    /// is already running is not restarted.
    /// </summary>
    public void runprog()
    {

        if (inpythonedit && selectedObjects.Count == 1)
        {
            ipython ip = selectedObjects[0].GetComponent<ipython>();
            if (ip && pythoneditor && pythoneditor.pythonprog)
            {
                ip.prog = pythoneditor.pythonprog.text;
            }
        }
        for (int i = 0; i < selectedObjects.Count; i++)
        {
            msystem ms = selectedObjects[i].GetComponent<msystem>();
            if (ms)
            {
                interpretor inter = selectedObjects[i].GetComponent<interpretor>();
                if (inter && inter.hasprogram())
                {
                    if (!inter.isrunning())
                    {
                        inter.run();
                        pleaserefreshpanelobject = 10;
                    }
                }
                else
                {
                    ipython ip = selectedObjects[i].GetComponent<ipython>();
                    if (ip && ip.hasprogram())
                    {
                        if (!ip.isrunning())
                        {
                            ip.run();
                            pleaserefreshpanelobject = 10;
                        }
                    }

                }

            }
        }
    }

    /// <summary>
    /// Deletes the entry chosen in the load dropdown, either a scene or a program. A program delete
    /// also needs the first selected object's msystem for its internal name. loadcancel runs in
    /// every case, even when nothing was deleted.
    /// </summary>
    public void deletefile()
    {

        if(filemode == 0)
        {
            showmsg(msgs[MSG_DELETING], 120.0f, "");

            xyz.deletescene(lddoptions[ldd.value]);
        }

        if(filemode == 1)
        {
            // The count check keeps an empty selection from indexing selectedObjects[0].
            msystem ms = (selectedObjects.Count > 0) ? selectedObjects[0].GetComponent<msystem>() : null;
            if (ms)
            {
                showmsg(msgs[MSG_DELETING], 120.0f, "");

                xyz.deleteprog(lddoptions[ldd.value], ms.internalname);


            }

        }

        loadcancel();
    }

    /// <summary>
    /// Starts the player's run; a second call while running does nothing. A multiuser client sends
    /// status "3" with the solution for its slot; a single sub-user saves the solution under
    /// lastsceneid instead. Every msystem that lets the player program it gets the editor's Python
    /// text and is started.
    /// </summary>
    public void playfromplaymode()
    {
        if (playmodeisrun == false)
        {
            if (multiuserclientconnected > 0)
            {
                byte[] solu = solutiontobytesmultiuser(remoteclientslot);

                remotesessionstat = "3";
                this.xyz.updateclientremotesession(multiuserclientsessionid, remoteclientslot, remotesessionstat, solu);
            }

            if ((talsaromainmenu.subuserid != null) && (talsaromainmenu.subuserid.Length > 0) && (multiuserclientconnected == 0))
            {
                this.xyz.savesolution(talsaromainmenu.subuserid, lastsceneid, solutiontobytes());
            }



            playmodeisrun = true;
            if (talsaromainmenu.mode == 0)
            {
                playplaymode.SetActive(true);
                stopplaymode.SetActive(false);
            }
            if (talsaromainmenu.mode == 1)
            {
                playplayonlymode.SetActive(true);
                stopplayonlymode.SetActive(false);
            }

            msystem[] mss = GameObject.FindObjectsOfType<msystem>();
            for (int i = 0; i < mss.Length; i++)
            {
                if (mss[i].playercanusepython || mss[i].playercanusescratch)
                {
                    ipython ip = mss[i].gameObject.GetComponent<ipython>();
                    if (ip)
                    {
                        ip.prog = pythoneditor.pythonprog.text;
                        ip.pythonprog = pythoneditor.pythonprog;
                    }
                    runanyprogram(mss[i].gameObject);
                }
            }



        }
    }



    /// <summary>
    /// Sends status "4" with an empty payload when connected, then shows the play button again. A
    /// multiuser client resets and warms up every msystem. Otherwise player-programmable devices
    /// are only stopped, while the others are reset, warmed up and restarted, and the simulation is
    /// reset.
    /// </summary>
    public void stopfromplaymode()
    {
        if (multiuserclientconnected > 0)
        {
            remotesessionstat = "4";
            this.xyz.updateclientremotesession(multiuserclientsessionid, remoteclientslot, remotesessionstat, new byte[0]);
        }

        playmodeisrun = false;
        if (talsaromainmenu.mode == 0)
        {
            playplaymode.SetActive(false);
            stopplaymode.SetActive(true);
        }
        if (talsaromainmenu.mode == 1)
        {
            playplayonlymode.SetActive(false);
            stopplayonlymode.SetActive(true);
        }


        if (multiuserclientconnected > 0)
        {
            msystem[] mss = GameObject.FindObjectsOfType<msystem>();
            for (int i = 0; i < mss.Length; i++)
            {
                mss[i].reset();
                mss[i].warmup();
            }
        }
        else
        {

            msystem[] mss = GameObject.FindObjectsOfType<msystem>();
            for (int i = 0; i < mss.Length; i++)
            {
                if (mss[i].playercanusepython || mss[i].playercanusescratch)
                    stopanyprogram(mss[i].gameObject);
                else
                {
                    mss[i].reset();
                    mss[i].warmup();
                    restartranyprogram(mss[i].gameObject);
                }
            }

            resetsim();
        }

    }

    /// <summary>
    /// Shows the selected device's I/O panel inside playerprogpanel and saves its old parent in
    /// saveiosparent2 for exitios. The parent is kept at unit scale while the panel is moved and
    /// placed at the origin, then shrunk to 0.1, so the panel appears at a tenth of its size.
    /// </summary>
    void ios()
    {
        if (selectedObjects.Count == 1)
        {

            msystem ms = selectedObjects[0].GetComponent<msystem>();

            if (ms && ms.ios)
            {
                saveiosparent2 = ms.ios.transform.parent.transform.gameObject;
                playerprogpanel.transform.localScale = new Vector3(1, 1, 1);
                ms.ios.transform.SetParent(playerprogpanel.transform);
                ms.ios.SetActive(true);
                RectTransform r = ms.ios.GetComponent<RectTransform>();
                r.localPosition = new Vector3(0, 0);
                ms.monitoredios = true;
                inios = true;
                playerprogpanel.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            }
        }
    }

    /// <summary>
    /// Reverses ios: the parent's scale goes back to 1 before the panel returns to its saved
    /// parent, so the panel keeps its original size, and the saved parent is then cleared.
    /// </summary>
    void exitios()
    {
        if (selectedObjects.Count == 1)
        {

            msystem ms = selectedObjects[0].GetComponent<msystem>();

            if (ms && ms.ios)
            {
                ms.ios.SetActive(false);
                playerprogpanel.transform.localScale = new Vector3(1, 1, 1);
                ms.ios.transform.SetParent(saveiosparent2.transform);
                saveiosparent2 = null;
                inios = false;
            }
        }
    }



    /// <summary>
    /// Switches the player panel to manual mode (0). It closes every other mode, toggles both sets
    /// of mode indicators, and opens the I/O panel. inpythonplayermode is true only for the length
    /// of this call.
    /// </summary>
    public void playermanualmode()
    {
        playermodemanualtime = Environment.TickCount;
        inpythonplayermode = true;
        if (inios)
            exitios();
        if (inscratchedit)
            exitscratch();
        if (inpythonedit)
            exitpython();

        playerpanelmode = 0;
        pmanualmode.SetActive(true);
        pscratchmode.SetActive(false);
        ppythonmode.SetActive(false);
        pmanualmode2.SetActive(true);
        pscratchmode2.SetActive(false);
        ppythonmode2.SetActive(false);
        

        ios();
        inpythonplayermode = false;
    }

    /// <summary>
    /// Switches the player panel to block mode (1) after closing the other modes, then opens the
    /// block editor through scratch.
    /// </summary>
    public void playerscratchmode()
    {
        if (inios)
            exitios();
        if (inscratchedit)
            exitscratch();
        if (inpythonedit)
            exitpython();

        playerpanelmode = 1;
        pmanualmode.SetActive(false);
        pscratchmode.SetActive(true);
        ppythonmode.SetActive(false);
        pmanualmode2.SetActive(false);
        pscratchmode2.SetActive(true);
        ppythonmode2.SetActive(false);


        scratch();

    }

    /// <summary>
    /// Switches the player panel to Python mode (2). The Python editor is not closed here because
    /// python only requests an open.
    /// </summary>
    public void playerpythonmode()
    {
        if (inios)
            exitios();
        if (inscratchedit)
            exitscratch();

        playerpanelmode = 2;
        pmanualmode.SetActive(false);
        pscratchmode.SetActive(false);
        ppythonmode.SetActive(true);
        pmanualmode2.SetActive(false);
        pscratchmode2.SetActive(false);
        ppythonmode2.SetActive(true);

        python();
    }

    /// <summary>
    /// Saves a snapshot of the whole project; with 16 stored, a 17th push removes the oldest and
    /// keeps 16.
    /// </summary>
    void pushundo()
    {
        undobutton.SetActive(true);
        undos.Add(projecttobytes());
        if (undos.Count > maxundostacklen)
        {
            undos.RemoveAt(0);
        }
    }

    /// <summary>
    /// Clears the scene and rebuilds it from the newest snapshot; a return of 0 sets
    /// pleaseloaddefered to 1. The snapshot is removed whatever bytestoproject returns, and the
    /// undo button is hidden once the stack is empty.
    /// </summary>
    public void popundo()
    {
        donewscene();
        if (undos.Count > 0)
        {
            List<int> invalids = new List<int>();
            loadbuffer = undos[undos.Count - 1];
            int ret = bytestoproject(loadbuffer, ref customdevicesids, ref invalids, true);
            if (ret!=0)
            {
            }
            else
            {
                pleaseloaddefered = 1;
            }


            undos.RemoveAt(undos.Count - 1);
        }
        if (undos.Count == 0)
        {
            undobutton.SetActive(false);
        }
    }


    /// <summary>
    /// Sets a Standard-shader material's color and switches its render mode to suit the alpha.
    /// Alpha exactly 1 selects opaque mode 0; any lower alpha, such as 0.5, selects transparent
    /// mode 3 with premultiplied blending, no depth writes and queue 3000. Blend settings change
    /// only when the mode differs, and an unchanged color returns at once.
    /// </summary>
    public static void applymatcol(Material material, UnityEngine.Color col)
    {
        if (material.color == col)
            return;
        if (col.a == 1.0f)
        {
            if (material.GetFloat("_Mode") != 0.0f)
            {
                material.SetFloat("_Mode", 0.0f);
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);

                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                // A render queue of -1 makes the material use the shader's own queue again.
                material.renderQueue = -1;

            }
        }
        else
        {
            if (material.GetFloat("_Mode") != 3.0f)
            {
                material.SetFloat("_Mode", 3.0f);
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = 3000;
            }

        }

        material.color = col;

    }


    /// <summary>
    /// Tests each component against 0.001; for example, x of 1.0 and 1.0005 counts as equal, while
    /// 1.0 and 1.002 counts as different.
    /// </summary>
    public static bool isdiff(Vector3 v1, Vector3 v2)
    {
        return ((System.Math.Abs(v1.x - v2.x) > 0.001) ||
            (System.Math.Abs(v1.y - v2.y) > 0.001) ||
            (System.Math.Abs(v1.z - v2.z) > 0.001));
    }

    /// <summary>
    /// Uses a much wider per-component tolerance of 0.1, so a change in x from 0.30 to 0.35 does
    /// not count as different.
    /// </summary>
    public static bool isdiff(Quaternion q1, Quaternion q2)
    {
        return ((System.Math.Abs(q1.x - q2.x) > 0.1) ||
            (System.Math.Abs(q1.y - q2.y) > 0.1) ||
            (System.Math.Abs(q1.z - q2.z) > 0.1) ||
            (System.Math.Abs(q1.w - q2.w) > 0.1));
    }

    public static Vector3 clone(Vector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    public static Quaternion clone(Quaternion q)
    {
        return new Quaternion(q.x, q.y, q.z, q.w);
    }


    public void share()
    {
    }


}
