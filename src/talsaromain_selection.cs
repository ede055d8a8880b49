/*
 * Handles the editor's selection of scene objects and the panels that follow it, and draws a
 * per-frame overlay. OnSelectionChanged reads RTObjectSelection and trims the selection to objects
 * carrying msystem, climbing up from msubsystem children. In player mode it then picks a scratch,
 * python or manual mode; otherwise it shows gizmos, the object panel and the toolbox, and lends
 * the selected msystem's ios panel to a toolbox tab. The static program helpers try the
 * interpretor before ipython. The toolbox handlers convert field text back to scene values through
 * unity and fromdist, and the dontgetfromotb flag stops them running while code writes those
 * fields. OnGUI draws remote-user labels and a timing line, and can force garbage collections.
 */
using UnityEngine;
using UnityEngine.UI;
using RLD;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine.Networking;

public partial class talsaromain : MonoBehaviour
{
    // Genere une texture uni
    private Texture2D MakeTex(int width, int height, Color col)
    {
        // Fills a width*height colour array with one colour; the 2x2 calls in OnGUI need 4
        // entries.
        Color[] pix = new Color[width * height];

        for (int i = 0; i < pix.Length; i++)
        {
            pix[i] = col;
        }

        // Apply uploads the pixels to the GPU; without it the box backgrounds would not show the
        // set colour.
        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }

    void OnGUI()
    {
        // Remote desktop
        if (multiuserclientconnected == 5 && Camera.main != null && remoteclientms != null)
        {
            // Draws a label at the screen position of each remote client object. The index arrays
            // are parallel, so remoteclientms, remotemsclientsclient, remotemsclientstatus and
            // remoteclientmsdisplayname must all have the same length.
            for (int i = 0; i < remoteclientms.Length; i++)
            {
                // A negative client index marks an unused slot, and nothing is drawn for it.
                if (remotemsclientsclient[i] < 0) continue;

                // Status 0 gives a grey box numbered from one (index 0 shows "1") with the
                // translated not-connected text. Statuses 1, 3 and 4 give a teal box with the
                // display name. Any other status draws nothing.
                switch (remotemsclientstatus[i])
                {
                    case 0:
                        // The style is built on the first draw, because GUI.skin can only be read
                        // inside OnGUI. Later calls reuse it and its texture.
                        if (remotenotconnectedstyle == null)
                        {
                            this.remotenotconnectedstyle = new GUIStyle(GUI.skin.box);
                            remotenotconnectedstyle.normal.background = MakeTex(2, 2, new Color(0.5f, 0.5f, 0.5f, 0.5f));
                        }
                        Vector3 ypos2 = Camera.main.WorldToScreenPoint(remoteclientms[i].gameObject.transform.position);
                        GUI.contentColor = Color.white;
                        // WorldToScreenPoint measures y from the bottom, while GUI rectangles
                        // measure from the top, so y is flipped with Screen.height. A point at
                        // y=100 on a 1080-pixel screen is drawn at 980.
                        GUI.Box(new Rect(ypos2.x, Screen.height - ypos2.y, 100, 30), (1 + remotemsclientsclient[i]).ToString() + " " + language.gettranslation("Non connecté"), remotenotconnectedstyle);
                        break;
                    case 1:
                    case 3:
                    case 4:
                        if (remoteconnectedstyle == null)
                        {
                            this.remoteconnectedstyle = new GUIStyle(GUI.skin.box);
                            remoteconnectedstyle.normal.background = MakeTex(2, 2, new Color(0.0f, 0.5f, 0.5f, 0.5f));
                        }

                        Vector3 ypos = Camera.main.WorldToScreenPoint(remoteclientms[i].gameObject.transform.position);
                        GUI.contentColor = Color.white;
                        GUI.Box(new Rect(ypos.x, Screen.height - ypos.y, 100, 30), remoteclientmsdisplayname[i], remoteconnectedstyle);
                        break;
                }
            }

        }

        // Client
        if (isremotesession == 6 && !interactdisabled && Camera.main != null)
        {
            // Same labelling as the block above, but read from the client-side arrays remotems,
            // remotemsclients, remotemsstatus and remotemsdisplayname, and skipped while
            // interaction is disabled.
            for (int i = 0; i < remotemsclients.Length; i++)
            {
                if (remotemsclients[i] < 0) continue;

                switch (remotemsstatus[i])
                {
                    case 0:
                        if (remotenotconnectedstyle == null)
                        {
                            this.remotenotconnectedstyle = new GUIStyle(GUI.skin.box);
                            remotenotconnectedstyle.normal.background = MakeTex(2, 2, new Color(0.5f, 0.5f, 0.5f, 0.5f));
                        }
                        Vector3 ypos2 = Camera.main.WorldToScreenPoint(remotems[i].gameObject.transform.position);

                        GUI.contentColor = Color.white;
                        GUI.Box(new Rect(ypos2.x, Screen.height - ypos2.y, 100, 30), (1 + remotemsclients[i]).ToString() + " " + language.gettranslation("Non connecté"), remotenotconnectedstyle);
                        break;
                    case 1:
                    case 3:
                    case 4:
                        if (remoteconnectedstyle == null)
                        {
                            this.remoteconnectedstyle = new GUIStyle(GUI.skin.box);
                            remoteconnectedstyle.normal.background = MakeTex(2, 2, new Color(0.0f, 0.5f, 0.5f, 0.5f));
                        }

                        Vector3 ypos = Camera.main.WorldToScreenPoint(remotems[i].gameObject.transform.position);
                        GUI.contentColor = Color.white;
                        GUI.Box(new Rect(ypos.x, Screen.height - ypos.y, 100, 30), remotemsdisplayname[i], remoteconnectedstyle);
                        break;

                }

            }
        }

        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Integer division sets the label height to 2% of the screen and the font to 1%. At h=1080
        // that is 21 and 10 pixels.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 200;
        style.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        // deltaTime is in seconds. A value of 0.02 gives "20.0 ms (50 fps)"; a zero deltaTime
        // would make fps infinite.
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;

        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        if (multiuserclientconnected == 5)
        {
            text += " remote latency (ms): " + remoteclientdeltatime;
        }

        // The managed heap is measured in whole units of 1,000,000 bytes, with the fractional part
        // dropped.
        int currheap = (int)(System.GC.GetTotalMemory(false) / 1000000);

        // If the heap grew by more than 2 units since the last OnGUI call (for example 50 to 53),
        // a run of 20 forced collections is armed.
        if (currheap > maxheap + 2)
        {
            collectcount = 20;
        }
        // Each OnGUI call in the run does one collection and re-measures the heap. Unity can call
        // OnGUI several times per frame, so the run can end within fewer than 20 frames.
        if (collectcount > 0)
        {
            collectcount--;
            ncollect++;
            System.GC.Collect();
            maxheap = (int)(System.GC.GetTotalMemory(false) / 1000000);
            currheap = maxheap;
        }
        // The current size becomes the baseline for the next growth check, whether or not a
        // collection ran.
        maxheap = currheap;
        GUI.Label(rect, text, style);
    }

    void endchange(Gizmo gizmo, int handleId)
    {
        if (!Physics.autoSimulation) // Make a copy if the user manually modifies the object
            for (int i = 0; i < talsaromain.selectedObjects.Count; i++)
            {
                // Every selected object with an msystem gets marked changed and has its current
                // state saved as the initial one; objects without msystem are skipped.
                msystem m = talsaromain.selectedObjects[i].GetComponent<msystem>();
                if (m)
                {
                    setchanged();
                    m.saveinitial();
                }
            }
    }

    void change(Gizmo gizmo, int handleId)
    {
        // Refreshes the toolbox fields while a handle is dragged, but only for a single selection,
        // since the toolbox shows one object.
        if (selectedObjects.Count == 1)
            refreshobjecttoolbox(selectedObjects[0]);
    }

    /// <summary>
    /// Counts the objects whose transform has no parent, meaning scene-root objects. An empty list
    /// gives 0.
    /// </summary>
    int howmanyparents(List<GameObject> objs)
    {
        int count = 0;

        for (int i = 0; i < objs.Count; i++)
        {
            if (objs[i].transform.parent == null) count++;
        }

        return count;
    }

    void cleanselection()
    {
        int i;

        int purgecount = 0;

        // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        for (i = selectedObjects.Count - 1; i >= 0; i--)
        {
            msystem m = selectedObjects[i].GetComponent<msystem>();

            //
            // Ici je replace le plus possible l'objet sélectionné par msystem
            // En remontant les subsystems
            //
            while (selectedObjects[i] != null && m == null && selectedObjects[i].GetComponent<msubsystem>())
            {
                // Replaces the entry in place with its parent and repeats until an msystem is
                // found or the object has no msubsystem. A subsystem two levels below its msystem
                // climbs twice and adds 2 to purgecount.
                selectedObjects[i] = selectedObjects[i].transform.parent.gameObject;
                m = selectedObjects[i].GetComponent<msystem>();
                purgecount++;
            }

            // Anything still lacking msystem after the climb, such as plain scenery, is dropped
            // from the selection.
            if (!selectedObjects[i].GetComponent<msystem>())
            {
                selectedObjects.RemoveAt(i);
            }
        }

        // If any entry was replaced by a parent, a reselection is requested so that the selection
        // tool and gizmos show the msystem objects instead of the children that were clicked.
        if (purgecount > 0)
        {
            pleasereselect = true;
        }
    }



    void cleanselectionplayermode()
    {
        int i;

        int purgecount = 0;

        for (i = selectedObjects.Count - 1; i >= 0; i--)
        {
            msystem m = selectedObjects[i].GetComponent<msystem>();
            // Same upward climb as cleanselection, counting each step.
            while (selectedObjects[i] != null && m == null && selectedObjects[i].GetComponent<msubsystem>())
            {
                purgecount++;
                selectedObjects[i] = selectedObjects[i].transform.parent.gameObject;
                m = selectedObjects[i].GetComponent<msystem>();
            }

            // In player mode an object stays selected only if it has an msystem, the player is
            // allowed to select it, and it has an ios panel.
            if (m == null || (!m.playercanselect) || !m.ios)
            {
                selectedObjects.RemoveAt(i);
            }
        }

        if (purgecount > 0)
        {
            pleasereselect = true;
        }
    }

    void OnSelectionChanged(ObjectSelectionChangedEventArgs args)
    {

        // Player mode: the camera is detached and the editor panels are hidden first, so that
        // every selection starts from the same neutral view before a mode is chosen.
        if (playermode)
        {
            // playerdetachdrone
            Camera.main.transform.SetParent(null);

            hidegizmos();
            panelobject.SetActive(false);
            objecttoolbox.SetActive(false);

            if (inios) exitios();

            selectedObjects = RTObjectSelection.Get.SelectedObjects;

            // Impossible de sélectionner un non msystem
            int oldcount = selectedObjects.Count;
            // Objects the player may not select are removed here, and climbed subsystems are
            // replaced by their msystem.
            cleanselectionplayermode();

            // Force la reselection
            if (oldcount != selectedObjects.Count)
            {
                pleasereselect = true;
                return;
            }


            if (selectedObjects.Count == 1)
            {
                msystem m = selectedObjects[0].GetComponent<msystem>();

                // From the modal window
                if (m.playercanattachcamera)
                {
                    // Continue locking camera to object from modal window (cancelled when scratch or manual is selected (because we want bigger gui then)
                    if (Physics.autoSimulation)
                    {
                        Camera.main.transform.SetParent(m.gameObject.transform);
                    }
                }

                // Scratch mode is offered when allowed and the object's program is not python. It
                // is only requested once more than 3000 ms of Environment.TickCount have passed
                // since playermodemanualtime, so a recent switch to manual mode is not overridden.
                if (m.playercanusescratch && hasprogram(selectedObjects[0]) != 2)
                {

                    if ((Environment.TickCount - playermodemanualtime) > 3000)
                    {

                        playerscratchmodetime = Environment.TickCount;
                        pleaseplayerscratchmode = true;
                    }
                }
                else
                {
                    // Python player mode starts only if neither the python editor nor python
                    // player mode is already open, so repeated selections of the same object do
                    // not start it twice.
                    if (m.playercanusepython)
                    {

                        if (!inpythonedit)
                        {
                            if (!inpythonplayermode)
                            {
                                playerpythonmode();
                                python();
                            }
                        }
                    }
                    else
                    {
                        // Manual mode ne nécessite pas de désinstaller scratch
                        playermanualmode();
                    }
                }




                // Two sets of mode buttons are kept in step. Manual needs an ios panel. Scratch is
                // hidden when the program is python (2), and python is hidden when the program is
                // scratch (1).
                pmanualmode.transform.parent.gameObject.SetActive(m.ios != null);
                pscratchmode.transform.parent.gameObject.SetActive(m.playercanusescratch && hasprogram(selectedObjects[0]) != 2);
                ppythonmode.transform.parent.gameObject.SetActive(m.playercanusepython && hasprogram(selectedObjects[0]) != 1);

                pmanualmode2.transform.parent.gameObject.SetActive(m.ios != null);
                pscratchmode2.transform.parent.gameObject.SetActive(m.playercanusescratch && hasprogram(selectedObjects[0]) != 2);
                ppythonmode2.transform.parent.gameObject.SetActive(m.playercanusepython && hasprogram(selectedObjects[0]) != 1);
            }
            else
            {
                // With zero or several objects selected, any open scratch or python editor is
                // closed and every mode button is hidden.
                if (inscratchedit) exitscratch();
                if (inpythonedit) exitpython();
                pmanualmode.transform.parent.gameObject.SetActive(false);
                pscratchmode.transform.parent.gameObject.SetActive(false);
                ppythonmode.transform.parent.gameObject.SetActive(false);

                pmanualmode2.transform.parent.gameObject.SetActive(false);
                pscratchmode2.transform.parent.gameObject.SetActive(false);
                ppythonmode2.transform.parent.gameObject.SetActive(false);
            }

            // Unless the user has moved the split by hand, it animates to half the screen when a
            // mode button is visible and collapses to 1% when none is.
            if (pmanualmode.transform.parent.gameObject.activeSelf ||
                pscratchmode.transform.parent.gameObject.activeSelf ||
                ppythonmode.transform.parent.gameObject.activeSelf)
            {
                if (!splithasbeenchangedmanually)
                {
                    autosplit = true; // avant c'était immédiat
                    setsplitgoal = 0.5f;
                }
            }
            else
            {
                if (!splithasbeenchangedmanually)
                {
                    autosplit = true; // avant c'était immédiat, forcé par la nouvelle version de Talsaro 0.11.7
                    setsplitgoal = 0.01f; // 0.01f = 1%
                }

            }


            return;
        }

        // Outside player mode, selection events are ignored while interaction is disabled.
        if (interactdisabled) return;

        {
            // Keeps the old selection reference before replacing it, so that other code can
            // compare the two.
            lastselectedObjects = selectedObjects; // Useful to test is the selection has changed

            selectedObjects = RTObjectSelection.Get.SelectedObjects;
            cleanselection();

            // The msystem that was monitored for the last single selection stops being monitored
            // before the new selection is handled.
            if (savemsystem)
            {
                savemsystem.GetComponent<msystem>().monitoredios = false;
                savemsystem = null;
            }

            // Remet la valeur d'origine
            if (saveioschild && saveiosparent)
            {
                saveioschild.transform.SetParent(saveiosparent.transform);
            }

            // On le désactive il faut fermer
            if (saveioschild)
            {
                saveioschild.SetActive(false);
                saveioschild = null;
            }

            //
            // Display the gizmo only when one object is selected (no multiple selection)
            // Force the gizmos to be active so they don't disappear at initialization
            //
            if (selectedObjects.Count == 0)
            {
                // No gizmos without a selection. Any non-empty selection, including several
                // objects, gets the universal gizmo.
                hidegizmos();
            }
            else
            {
                universal();
            }

            if (selectedObjects.Count > 0)
            {
                panelobject.SetActive(true);
                // The panel shows the name, or the count for several objects, plus the program
                // controls.
                refreshpanelobject(selectedObjects);

                if (selectedObjects.Count == 1)
                {
                    // For a single selection, the msystem's ios panel is moved into tab 3 and
                    // placed at its origin. The original parent is saved so the next selection
                    // change can put the panel back. Tab 3's button is shown only when such a
                    // panel exists.
                    msystem m = selectedObjects[0].GetComponent<msystem>();

                    savemsystem = selectedObjects[0];
                    if (m != null && m.ios != null)
                    {
                        // Force la position de l'.ios
                        this.saveioschild = m.ios;
                        this.saveiosparent = m.ios.transform.parent.transform.gameObject;

                        // Moche mais il faut que ce soit en dessous
                        m.ios.transform.SetParent(this.objecttabs[3].transform);
                        m.ios.SetActive(true);
                        RectTransform r = m.ios.GetComponent<RectTransform>();
                        r.localPosition = new Vector3(0, 0);

                        objecttabsbuttons[3].gameObject.SetActive(true);

                        m.monitoredios = true;
                    }
                    else
                    {
                        // Objects without msystem or without ios hide tab 3, so the tab does not
                        // show an earlier object's panel.
                        objecttabsbuttons[3].gameObject.SetActive(false);
                    }

                    objecttoolbox.SetActive(true);
                    refreshobjecttoolbox(selectedObjects[0]);
                }
                else
                {
                    // Pas de tabs sur sélection multiple
                    objecttoolbox.SetActive(false);
                }
            }
            else
            {
                panelobject.SetActive(false); // Supprime la boite blanche toute entière
                objecttoolbox.SetActive(false);
            }
        }
    }

    public void editprog()
    {
        // Dropdown value 1 opens the scratch editor and 2 opens the python editor; 0, meaning no
        // program, does nothing.
        if (progdropdown.value == 1)
        {
            scratch();
        }
        else if (progdropdown.value == 2)
        {
            python();
        }
    }

    public void progmodechange()
    {
        // The edit button is hidden only for value 0, since there is nothing to edit without a
        // program.
        if (progdropdown.value == 0)
        {
            progeditbutton.SetActive(false);
        }
        else
        {
            progeditbutton.SetActive(true);
        }
    }

    // 1 = scratch, 2 = python, 0 = no program
    public static int hasprogram(GameObject o)
    {
        // Returns -1 unless the object has both an interpretor and an ipython. Scratch is checked
        // first, so an object holding both kinds of program reports 1.
        interpretor qn = o.GetComponent<interpretor>();
        ipython py = o.GetComponent<ipython>();
        if (!qn || !py) return -1; else if (qn.hasprogram()) return 1; else if (py.hasprogram()) return 2; else return 0;
    }

    public static int runanyprogram(GameObject o)
    {
        // Starts the scratch program if there is one, otherwise the python one. It returns 0 even
        // when neither has a program and nothing was started; -1 means a component is absent.
        interpretor qn = o.GetComponent<interpretor>();
        ipython py = o.GetComponent<ipython>();
        if (!qn || !py) return -1; else
        {
            if (qn.hasprogram()) qn.run(); else
            {
                if (py.hasprogram()) py.run();
            }
            return 0;
        }
    }

    public static int stopanyprogram(GameObject o)
    {
        // Stops whichever program the same scratch-then-python rule picks. It returns 0 also when
        // there was nothing to stop.
        interpretor qn = o.GetComponent<interpretor>();
        ipython py = o.GetComponent<ipython>();
        if (!qn || !py) return -1; else
        {
            if (qn.hasprogram()) qn.stop(); else
            {
                if (py.hasprogram()) py.stop();
            }
            return 0;
        }
    }


    public static int restartranyprogram(GameObject o)
    {
        // Restarts by stopping and then running the program picked by the scratch-then-python
        // rule.
        interpretor qn = o.GetComponent<interpretor>();
        ipython py = o.GetComponent<ipython>();
        if (!qn || !py) return -1; else
        {
            if (qn.hasprogram())
            {
                qn.stop();
                qn.run();
            }
            else
            {
                if (py.hasprogram())
                {
                    py.stop();
                    py.run();
                }
            }
            return 0;
        }
    }

    // 1 = scratch, 2 = python, 0 = no programs running
    public static int hasruningprogram(GameObject o)
    {
        // Same -1 rule as hasprogram. A running scratch program wins over a running python one.
        interpretor qn = o.GetComponent<interpretor>();
        ipython py = o.GetComponent<ipython>();
        if (!qn || !py) return -1; else if (qn && qn.isrunning()) return 1; else if (py && py.isrunning()) return 2; else return 0;
    }

    public void refreshpanelobject(List<GameObject> objs)
    {
        // Returns without changing the panel when the list is null or empty, or when the first
        // entry cannot be read or has no msystem.
        if (objs == null || objs.Count < 1) return;

        msystem m = null;

        try
        {
            m = objs[0].GetComponent<msystem>();
        }
        catch
        {
            return;
        }

        if (m == null) return;

        bool same = true;
        bool sameScratch = true;
        bool samePython = true;

        int running = 0;
        int notrunning = 0;

        // On verifie les différenze a condition qu'il y ait plusieurs objects dans la liste
        {
            // The local named displayname holds the first object's internalname. Every other
            // object is compared against it to decide whether the selection is homogeneous.
            string displayname = m.internalname;
            if (objs.Count == 1)
            {
                panelobjectname.text = m.displayname;
            }
            else
            {
                // 3 juin avant c'était internalname, passé à displayname
                panelobjectname.text = objs.Count.ToString();
            }

            for (int i = 0; i < objs.Count; i++)
            {
                msystem mm = objs[i].GetComponent<msystem>();

                int hp = hasprogram(objs[i]);

                // An object without both program components, without msystem, or with a different
                // internalname clears same. Once same is false the whole program panel is hidden.
                if (!(hp >= 0 && mm != null && mm.internalname == displayname))
                {
                    same = false;
                    continue;
                }

                // sameScratch stays true only if every matching object has a scratch program;
                // samePython stays true only if every one has a python program.
                if (hp != 1) sameScratch = false;
                if (hp != 2) samePython = false;

                // Each matching object counts as running or not running. For example, 3 objects
                // with 2 running gives running=2 and notrunning=1.
                int hpr = hasruningprogram(objs[i]); // 1 = scratch, 2 = python
                if (hpr > 0)
                {
                    running++;
                }
                else
                {
                    notrunning++;
                }
            }
        }

        if (same)
        {
            progpanel.SetActive(true);

            // Any multi-object selection of identical objects takes this branch, whatever their
            // program kind.
            if (sameScratch || objs.Count > 1)
            {
                if (objs.Count == 1)
                {

                    // For a single object, the run/stop indicators are shown only while globalrun
                    // is set. The dropdown is locked to scratch.
                    if (!globalrun)
                    {

                        progrunning.transform.parent.gameObject.SetActive(false);
                        prognotrunning.transform.parent.gameObject.SetActive(false);

                    }
                    else
                    {
                        progrunning.transform.parent.gameObject.SetActive(true);
                        prognotrunning.transform.parent.gameObject.SetActive(true);

                        if (running > 0)
                        {
                            progrunning.SetActive(true);
                            prognotrunning.SetActive(false);
                        }
                        else
                        {
                            progrunning.SetActive(false);
                            prognotrunning.SetActive(true);
                        }
                    }

                    progdropdownobj.SetActive(true);
                    progdropdown.value = 1;
                    progdropdown.enabled = false;
                    progeditbutton.SetActive(true);
                    progloadbutton.SetActive(true);
                    progsavebutton.SetActive(true);
                }
                else
                {

                    progrunning.transform.parent.gameObject.SetActive(true);
                    prognotrunning.transform.parent.gameObject.SetActive(true);

                    //20 décembre, ça veut dire plusieurs programmes en cours
                    progrunning.SetActive(false);
                    prognotrunning.SetActive(false);
                    if (notrunning == 0 && running > 0)
                    {
                        progrunning.SetActive(true);
                    }
                    if (notrunning > 0 && running == 0)
                    {
                        prognotrunning.SetActive(true);
                    }

                    // With several objects only loading is offered; editing and saving are hidden.
                    progdropdownobj.SetActive(false);
                    progeditbutton.SetActive(false);
                    progloadbutton.SetActive(true);
                    progsavebutton.SetActive(false);
                }
            }
            else
            {
                if (samePython || objs.Count > 1)
                {

                    // A single object with a python program gets the same layout as scratch, with
                    // the dropdown locked to 2.
                    if (objs.Count == 1)
                    {

                        if (!globalrun)
                        {

                            progrunning.transform.parent.gameObject.SetActive(false);
                            prognotrunning.transform.parent.gameObject.SetActive(false);

                        }
                        else
                        {
                            progrunning.transform.parent.gameObject.SetActive(true);
                            prognotrunning.transform.parent.gameObject.SetActive(true);

                            if (running > 0)
                            {
                                progrunning.SetActive(true);
                                prognotrunning.SetActive(false);
                            }
                            else
                            {
                                progrunning.SetActive(false);
                                prognotrunning.SetActive(true);
                            }
                        }

                        progdropdownobj.SetActive(true);
                        progdropdown.value = 2;
                        progdropdown.enabled = false;
                        progeditbutton.SetActive(true);
                        progloadbutton.SetActive(true);
                        progsavebutton.SetActive(true);
                    }
                    else
                    {

                        progrunning.transform.parent.gameObject.SetActive(false);
                        prognotrunning.transform.parent.gameObject.SetActive(false);

                        progdropdownobj.SetActive(false);
                        progeditbutton.SetActive(false);
                        progloadbutton.SetActive(true);
                        progsavebutton.SetActive(false);
                    }
                }
                else
                {

                    // A single object without a program gets an unlocked dropdown at 0. That hides
                    // the edit button until the user picks a kind, which progmodechange then
                    // handles.
                    progrunning.transform.parent.gameObject.SetActive(false);
                    prognotrunning.transform.parent.gameObject.SetActive(false);

                    progdropdownobj.SetActive(true);
                    progdropdown.value = 0;
                    progdropdown.enabled = true;
                    progeditbutton.SetActive(progdropdown.value > 0);
                    progloadbutton.SetActive(true);
                    progsavebutton.SetActive(false);
                }
            }

        }
        else
        {
            progpanel.SetActive(false);
        }

    }



    public void refreshobjectfromtoolboxphysics()
    {
        // dontgetfromotb is raised while code writes the toolbox fields, so these handlers do not
        // feed the text back into the object.
        if (!dontgetfromotb && selectedObjects.Count == 1)
        {
            Rigidbody rb = selectedObjects[0].GetComponent<Rigidbody>();

            if (rb)
            {
                float mass = 0;
                // TryParse leaves 0 on bad text. The value is parsed with customCulture and scaled
                // by frommass, so "0.25" becomes 250.
                float.TryParse(tooloboxphysicsif[0].text, NumberStyles.Float, customCulture, out mass);
                mass = frommass(mass);
                if (mass < 0) mass = 0;

                rb.mass = mass;
                // Zero mass, from an empty, invalid or negative entry, turns the body kinematic so
                // physics no longer moves it.
                if (mass == 0)
                {
                    rb.isKinematic = true;
                } else
                {
                    rb.isKinematic = false;
                }
            }

            Collider c = selectedObjects[0].GetComponent<Collider>();
            if (c && c.material)
            {
                float val = 0;
                // Both frictions are clamped to at least 0 and bounciness to 0..1. Typing 1.5
                // stores 1, and unparsable text stores 0.
                float.TryParse(tooloboxphysicsif[1].text, NumberStyles.Float, customCulture, out val); c.material.staticFriction = Math.Max(val, 0);
                float.TryParse(tooloboxphysicsif[2].text, NumberStyles.Float, customCulture, out val); c.material.dynamicFriction = Math.Max(val, 0);
                float.TryParse(tooloboxphysicsif[3].text, NumberStyles.Float, customCulture, out val); c.material.bounciness = Math.Min(Math.Max(val, 0), 1);
            }

            if (!Physics.autoSimulation) // Make a copy if the user manually modifies the object
            {
                msystem m = selectedObjects[0].GetComponent<msystem>();
                if (m)
                {
                    setchanged();
                    m.saveinitial();
                }
            }

        }
    }

    public void refreshobjectfromtoolboxlabel()
    {
        // Reads the live RTObjectSelection list instead of the cached selectedObjects.
        List<GameObject> selectedObjects2 = RTObjectSelection.Get.SelectedObjects;

        if (!dontgetfromotb && selectedObjects2.Count == 1)
        {
            // L'objet msystem modifié
            msystem m = selectedObjects2[0].GetComponent<msystem>();
            // La boite de texte
            if (m)
            {
                // The text is stored as typed, and an empty field gives an empty name.
                m.displayname = tooloboxlabelsif[0].text;
                if (!Physics.autoSimulation) // Make a copy if the user manually modifies the object
                {
                    setchanged();
                    m.saveinitial();
                }
            }
        }
    }

    public void refreshobjectfromtoolbox2()
    {

        if (!dontgetfromotb && selectedObjects.Count == 1)
        {
            Renderer r = selectedObjects[0].GetComponent<Renderer>();

            if (r)
            {
                Vector3 szcur = new Vector3(0, 0, 0);
                // Fields 9 to 11 hold the wanted size in the user's unit, converted by fromdist.
                // With unity 1, "30" gives 3.
                float.TryParse(tooloboxtransformsif[9].text, NumberStyles.Float, customCulture, out szcur.x); szcur.x = fromdist(szcur.x);
                float.TryParse(tooloboxtransformsif[10].text, NumberStyles.Float, customCulture, out szcur.y); szcur.y = fromdist(szcur.y);
                float.TryParse(tooloboxtransformsif[11].text, NumberStyles.Float, customCulture, out szcur.z); szcur.z = fromdist(szcur.z);

                // Sauvegarde la rotation actuelle
                Quaternion qtn = selectedObjects[0].transform.rotation;

                // Affecte la rotation de façon temporaire a zéro pour calculer le twize de l'objet etant donné les système de quaternion
                selectedObjects[0].transform.rotation = Quaternion.identity;

                // Capture 
                Vector3 orisz = r.bounds.size;

                // Restaure la valeur originale
                selectedObjects[0].transform.rotation = qtn;



                // The new scale is the current scale times wanted size over current size. A scale
                // of 1, a bounds size of 2 and a wanted size of 4 give 2.
                Vector3 ratio = new Vector3(
                                selectedObjects[0].transform.localScale.x,
                                selectedObjects[0].transform.localScale.y,
                                selectedObjects[0].transform.localScale.z);


                // Axes with zero measured size are left at their current scale, which avoids a
                // division by zero.
                if (orisz.x != 0) ratio.x *= (szcur.x / orisz.x);
                if (orisz.y != 0) ratio.y *= (szcur.y / orisz.y);
                if (orisz.z != 0) ratio.z *= (szcur.z / orisz.z);

                // Sécurité contre une valeur mauvaise de ratio
                if (ratio.x == 0) ratio.x = selectedObjects[0].transform.localScale.x;
                if (ratio.y == 0) ratio.y = selectedObjects[0].transform.localScale.y;
                if (ratio.z == 0) ratio.z = selectedObjects[0].transform.localScale.z;

                // The guard is raised while fields 6 to 8 are written, so their change handlers do
                // not reapply the scale.
                dontgetfromotb = true;
                tooloboxtransformsif[6].text = ratio.x.ToString("0.0000", customCulture);
                tooloboxtransformsif[7].text = ratio.y.ToString("0.0000", customCulture);
                tooloboxtransformsif[8].text = ratio.z.ToString("0.0000", customCulture);
                dontgetfromotb = false;

                msystem m = selectedObjects[0].GetComponent<msystem>();
                // The scale fields are updated even when the msystem forbids rescaling; the
                // transform itself changes only when cansetscale is set.
                if (m && m.cansetscale)
                {
                    selectedObjects[0].transform.localScale = ratio;
                }

                if (!Physics.autoSimulation) // Make a copy if the user manually modifies the object
                {
                    msystem m2 = selectedObjects[0].GetComponent<msystem>();
                    if (m2)
                    {
                        setchanged();
                        m2.saveinitial();
                    }
                }
            }
        }

    }

    public void refreshunitselector()
    {
        // Makes the three toggles match unity: 0 ticks the first, 1 the second and 2 the third.
        selectm.GetComponent<Toggle>().isOn = (unity == 0);
        selectcm.GetComponent<Toggle>().isOn = (unity == 1);
        selectmm.GetComponent<Toggle>().isOn = (unity == 2);
    }

    public void onm()
    {
        // Only a toggle being switched on acts. Turning it off, including when another handler
        // clears it below, changes nothing.
        if (!selectm.GetComponent<Toggle>().isOn) return;

        unity = 0;

        // The toolbox is refilled so the fields show values in the newly chosen unit.
        if (selectedObjects.Count > 0)
            refreshobjecttoolbox(selectedObjects[0]);

        selectcm.GetComponent<Toggle>().isOn = false;
        selectmm.GetComponent<Toggle>().isOn = false;
    }

    public void oncm()
    {
        if (!selectcm.GetComponent<Toggle>().isOn) return;

        unity = 1;

        if (selectedObjects.Count > 0)
            refreshobjecttoolbox(selectedObjects[0]);

        selectm.GetComponent<Toggle>().isOn = false;
        selectmm.GetComponent<Toggle>().isOn = false;
    }

    public void onmm()
    {
        if (!selectmm.GetComponent<Toggle>().isOn) return;

        unity = 2;

        if (selectedObjects.Count > 0)
            refreshobjecttoolbox(selectedObjects[0]);

        selectm.GetComponent<Toggle>().isOn = false;
        selectcm.GetComponent<Toggle>().isOn = false;
    }

    /// <summary>
    /// Converts a stored distance to the display unit for the current unity value; fromdist is its
    /// inverse. With unity 0, todist(5) is 0.5 and fromdist(0.5) is 5. A unity outside 0..2 makes
    /// both return 0.
    /// </summary>
    float todist(float f)
    {
        switch (unity)
        {
            case 0: return f / 10;
            case 1: return f * 10;
            case 2: return f * 100;
        }
        return 0;
    }

    float fromdist(float f)
    {
        switch (unity)
        {
            case 0: return f * 10;
            case 1: return f / 10;
            case 2: return f / 100;
        }
        return 0;

    }

    float tomass(float f)
    {
        // from g to kg
        return f / 1000;
    }

    /// <summary>
    /// Inverse of tomass, so frommass(tomass(x)) gives back x. The physics handler uses it on the
    /// typed mass before storing it on the Rigidbody.
    /// </summary>
    float frommass(float f)
    {
        // from kg to g
        return f * 1000;
    }

    public void refreshobjectfromplayermode()
    {
        // Copies the four player-mode toggles into the single selected msystem. Toggle 0 is
        // scratch, 1 is python, 2 is selection and 3 is camera attach. These flags are the ones
        // OnSelectionChanged and cleanselectionplayermode read in player mode.
        if (!dontgetfromotb && selectedObjects.Count == 1)
        {
            msystem m = selectedObjects[0].GetComponent<msystem>();
            if (m)
            {
                m.playercanusescratch = tooloboxplayermodetg[0].isOn;
                m.playercanusepython = tooloboxplayermodetg[1].isOn;
                m.playercanselect = tooloboxplayermodetg[2].isOn;
                m.playercanattachcamera = tooloboxplayermodetg[3].isOn;
            }
        }
    }
}
