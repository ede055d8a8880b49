/*
 * Drives a Unity screen for listing, adding, editing, deleting, importing and exporting an
 * account's sub-users through a web endpoint. Each operation builds a '*'-separated command
 * string, encodes it with CryptString and sends it as the "r" query parameter from a coroutine.
 * The coroutine decodes the reply into an answerNNNN field and sets the matching phaseNNNN to 3.
 * Update polls those flags every frame, shows the outcome and usually calls refresh. The list
 * reply is turned into a grid of InputField rows held in the static GOS array, which the click
 * handlers, export and import all work from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Globalization;



public class mainscript : MonoBehaviour
{

    /// <summary>
    /// Scene references assigned in the Inspector: content holds the generated rows, colcontent
    /// holds the column headers, and the *model objects are templates cloned with Instantiate.
    /// </summary>
    public GameObject       content;
    public GameObject colcontent;
    public GameObject      colnamemodel;
    public GameObject      linemodel;
    public GameObject      ifmodel;
    public InputField subuserscode;
    public  xyz             xyz;
    public GameObject    loading;
    public GameObject licensemodel;
    /// <summary>
    /// Grid of generated cells, indexed [row, column]. Columns 0 to 5 are InputFields and column 6
    /// is the button group. It has one more row than the server returned; that last row is the
    /// blank entry row. It is static so the static doexport can read it.
    /// </summary>
    public static GameObject [,] GOS;
    /// <summary>
    /// Server ids of the listed rows, parallel to the first dimension of GOS but without the blank
    /// last row.
    /// </summary>
    string[] ids;
    /// <summary>
    /// Frame countdown before list values are written into the freshly built rows; zero means
    /// nothing is pending.
    /// </summary>
    int pleasefill=0;
    public InputField filter;
    /// <summary>
    /// Set by onseeclick just before SceneManager.LoadScene, so they carry the chosen row's values
    /// across the scene load.
    /// </summary>
    static public string pleaseopensubusername;
    static public string pleaseopensubuserid;
    static public string pleaseopensceneid;
    static public string pleaseopensubusedchallenge;
    /// <summary>
    /// Records which kind of save is in flight: 1 after an add, 2 after an update of an existing
    /// row. The phase1002 handler reads it to decide whether to rebuild the list.
    /// </summary>
    int lastval=0;
    public GameObject buttonsemodel;
    public GameObject buttonsemodel2;
    public Text Immporting;

    /// <summary>
    /// One phase/answer pair per request kind. Each getter or adder sets phase to 0 and answer to
    /// "". Its coroutine then writes the decoded reply and sets phase to 3, and Update consumes it
    /// and resets phase to 0.
    /// </summary>
    int phase1000;
    string answer1000;
    int phase1001;
    string answer1001;
    int phase1002;
    string answer1002;
    int phase1003;
    string answer1003;
    int phase1004;
    string answer1004;
    /// <summary>
    /// Import queue of names and passwords filled by doimport. Update sends the head entry and
    /// removes it once the add reply arrives, so entries go out one request at a time.
    /// </summary>
    static List<string> addids;
    static List<string> addpasswords;
    /// <summary>
    /// 1 while an imported entry's add request is outstanding; it keeps Update from sending the
    /// next entry too early.
    /// </summary>
    static int addinprogress = 0;


    /// <summary>
    /// Forgets the current grid and destroys all row objects under content. Unity's Destroy takes
    /// effect at the end of the frame, so the old rows still exist until then.
    /// </summary>
    void reset()
    {
        GOS = null;
        ids = null;
              
        for (int i=content.transform.childCount-1;i>=0;i--) {
            Destroy(content.transform.GetChild(i).gameObject);
        }



    }

    /// <summary>
    /// Header definition: a translated column title and a pixel width.
    /// </summary>
    public struct data
    {
        public string title;
        public int cx;
    }

    /// <summary>
    /// Six columns; the widths also size every generated cell, so this array must keep one entry
    /// for each of the six InputField columns.
    /// </summary>
    data[] datas = {new data(){title=language.gettranslation("Nom"),cx=200},
        new data(){title=language.gettranslation("Mot de passe"),cx=150},
                new data(){title=language.gettranslation("Défi"),cx=200},
        new data(){title=language.gettranslation("Dernier essai"),cx=200},
        new data(){title=language.gettranslation("Nombre d'essais"),cx=200},
        new data(){title=language.gettranslation("Niveau atteint"),cx=200}
    };

    /// <summary>
    /// Places the header cells left to right by adding up widths. With widths 200, 150, 200, 200,
    /// 200, 200 the cells start at x = 0, 200, 350, 550, 750 and 950.
    /// </summary>
    void createcols()
    {
      
        float px = 0;
        for (int i=0;i<datas.Length;i++) {
            GameObject x = Instantiate(colnamemodel, colcontent.transform);
            InputField cc=x.GetComponent<InputField>();
            x.SetActive(true);
            RectTransform r = x.GetComponent<RectTransform>();
            r.pivot=new Vector2(0,0);
            r.anchoredPosition = new Vector2(px, -15);
            r.sizeDelta = new Vector2(datas[i].cx, r.sizeDelta.y);
            cc.text = talsaromain.tolanguagespecific2(datas[i].title);
            px += datas[i].cx;
        }
    }

    bool logged = false;
   

    /// <summary>
    /// Shows an encoded form of the logged-in user name and password, joined by '§', in
    /// subuserscode, then builds the column headers. The list itself is loaded from the first
    /// Update.
    /// </summary>
    void Start()
    {

        string s = login.talsarousername + "§" + login.lastpassword;
        string h = "";
        xyz.CryptString(s, ref h, 12345);
        subuserscode.text = (h);

        createcols();

    }

   

    /// <summary>
    /// Writes a non-negative value in the base given by the length of baseChars, most significant
    /// digit first. The do/while means 0 yields baseChars[0]. With 36 characters, 37 gives "11".
    /// </summary>
    public static string IntToString(int value, char[] baseChars)
    {
       
        string result = string.Empty;
        int targetBase = baseChars.Length;

        do
        {
            result = baseChars[value % targetBase] + result;
            value = value / targetBase;
        }
        while (value > 0);

        return result;
    }
 

    /// <summary>
    /// Moves each header cell to the world x of the matching cell in the first row, so the headers
    /// follow the row layout. It needs a first row with at least seven children (six cells plus
    /// buttons).
    /// </summary>
    void updatecoltitlepos()
    {
        if (content.transform.childCount == 0) return;
        
        int nl = content.transform.GetChild(0).childCount;
        if (nl < 7) return;
        
        for (int i = 0; i < 6; i++)
        {
            float z;
            z = content.transform.GetChild(0).GetChild(i).position.x;
            Vector3 v = new Vector3(z,colcontent.transform.GetChild(i).position.y);
            colcontent.transform.GetChild(i).position = v;
        }

    }


    /// <summary>
    /// Fires on any cell edit. It finds the row of the currently selected cell and reveals that
    /// row's validate button, so an edit can be saved.
    /// </summary>
    void IFonValueChanged(string s)
    {
        GameObject o = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (o)
        {
            dataref d = o.GetComponent<dataref>();
            if (d)
            {
                buts b = (GOS != null && GOS[d.line, 6]) ? GOS[d.line, 6].GetComponent<buts>() : null;
                if (b)
                {
                    b.val.SetActive(true);
                }
            }

        }
    }

    /// <summary>
    /// Same as IFonValueChanged for a dropdown item, whose row dataref sits four parent levels
    /// above the selected object.
    /// </summary>
    void DDChanged(int v)
    {
        GameObject o = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (o)
        {

            GameObject ifx = o.transform.parent.parent.parent.parent.gameObject;

            dataref d = ifx.GetComponent<dataref>();
            if (d)
            {
                buts b = (GOS != null && GOS[d.line, 6]) ? GOS[d.line, 6].GetComponent<buts>() : null;
                if (b)
                {
                    b.val.SetActive(true);
                }
            }

        }
    }

    /// <summary>
    /// Clears the grid and asks the server for the list again, filtered when the filter box holds
    /// text. The reply is picked up later by the phase1000 branch of Update.
    /// </summary>
    public void refresh()
    {
        reset();


        if (filter.text.Length==0)
        {
            getsubuserlist(login.talsarouserid);
        } else
        {
            getfiltereduserlist(login.talsarouserid,filter.text);


        }
    }

    /// <summary>
    /// Open button of a row without a name. It stores that row's column 2 and column 1 texts, then
    /// looks for the parent sub-user.
    /// </summary>
    void onseeclick()
    {
        GameObject o = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (o)
        {
            dataref d = o.transform.parent.GetComponent<dataref>();
            if (d)
            {
                talsaromainmenu.mode = EMode.ReadWrite; 
                pleaseopensubusedchallenge = GOS[d.line, 2].GetComponent<InputField>().text;
                pleaseopensceneid = GOS[d.line, 1].GetComponent<InputField>().text;

                // Walks upward to the nearest row whose name cell is non-empty and takes its name
                // and column 2 text. If no such row exists above, nothing is loaded.
                for (int i=d.line-1;i>=0;i--)
                {
                    if (GOS[i, 0].GetComponent<InputField>().text.Length>0) {
                        pleaseopensubusername = GOS[i, 0].GetComponent<InputField>().text;
                        pleaseopensubuserid = GOS[i, 2].GetComponent<InputField>().text;
                        SceneManager.LoadScene(3);
                        break;
                    }

                }
            }

        }

    }



    /// <summary>
    /// Validate button: checks the name and password, then adds the row if it is the blank last
    /// row, or updates it on the server otherwise.
    /// </summary>
    void onvalclick()
    {
        GameObject o = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (o)
        {
            dataref d = o.transform.parent.GetComponent<dataref>();
            if (d)
            {

                string n = GOS[d.line, 0].GetComponent<InputField>().text;

                string p = GOS[d.line, 1].GetComponent<InputField>().text;
                if (n.Length < 1)
                {
                    EasyMessageBox.Show(language.gettranslation("La zone Nom ne peut pas être vide"));
                    return;
                }
                // Duplicate-name check over every other row. The upper bound excludes the blank
                // last row.
                for (int i=0;i<GOS.GetLength(0)-1;i++)
                {
                    if (i!=d.line)
                    {
                        if (GOS[i, 0] && GOS[i, 0].GetComponent<InputField>())
                        {
                            if (GOS[i, 0].GetComponent<InputField>().text == n)
                            {
                                EasyMessageBox.Show(language.gettranslation("Ce nom existe déjà"));
                                return;
                            }
                        }
                    }
                }
                if (p.Length < 1)
                {
                    EasyMessageBox.Show(language.gettranslation("La zone Mot de passe ne peut pas être vide"));
                    return;
                }

                // The blank last row becomes a new sub-user. Any other row is updated using its
                // server id from ids.
                if (d.line == GOS.GetLength(0) - 1)
                {
                    addsubuser(n, p);
                    lastval = 1;
                }
                else
                {
                    // Hides the validate button again; IFonValueChanged shows it on the next edit.
                    o.SetActive(false);
                    updatesubuser(ids[d.line], n,p);
                    lastval = 2;


                }


            }

        }
    }
    /// <summary>
    /// Asks for confirmation and deletes the row's sub-user by its server id only if "Oui" is
    /// chosen. The blank last row has no id, and its delete button is hidden.
    /// </summary>
    void ondelclick()
    {
        GameObject o = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (o)
        {
            dataref dr = o.transform.parent.GetComponent<dataref>();
            if (dr)
            {   
                
                string n = GOS[dr.line, 0].GetComponent<InputField>().text;
                EasyMessageBox.Show(language.gettranslation("Effacer définitivement l'utilisateur")+" "+GOS[dr.line, 0].GetComponent<InputField>().text+" ?", null, null, null, false, null, language.gettranslation("Oui"),
                () => {
                    deletesubuser(ids[dr.line]);
                }, null, language.gettranslation("Non"), null, null, null, null, null, null, false, null, null, null, XenStudio.UI.Buttons.Button1, XenStudio.UI.InAnimationTypes.Popup, null, null, XenStudio.UI.OutAnimationTypes.None, null, XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);

            }


        }
    }

    /// <summary>
    /// Reorders a "YYYY-MM-DD..." string to "DD/MM/YYYY" from fixed positions; inputs shorter than
    /// 10 characters give null.
    /// </summary>
    string fromsqldate(string s)
    {
        if (s.Length < 10) return null;

        string x = "";
        x += s.Substring(8, 2);
        x += "/";
        x += s.Substring(5, 2);
        x += "/";
        x += s.Substring(0, 4);
        return x;
    }

    /// <summary>
    /// Like fromsqldate, but everything after the first 10 characters (such as a time part) is kept
    /// after the date.
    /// </summary>
    string fromsqldatetime(string s)
    {
        if (s.Length < 10) return null;

        string x = "";
        x += s.Substring(8, 2);
        x += "/";
        x += s.Substring(5, 2);
        x += "/";
        x += s.Substring(0, 4);
        x += s.Substring(10);
        return x;
    }


    /// <summary>
    /// Reverse of fromsqldate: "DD/MM/YYYY" becomes "YYYY-MM-DD". Null is returned when the string
    /// is too short or has no '/' at positions 2 and 5.
    /// </summary>
    string tosqldate(string s)
    {
        if (s.Length < 10) return null;
        if (!s.Substring(2, 1).Equals("/")) return null;
        if (!s.Substring(5, 1).Equals("/")) return null;

        string x = "";
        x += s.Substring(6, 4);
        x += "-";
        x += s.Substring(3, 2);
        x += "-";
        x += s.Substring(0, 2);
        return x;
    }
    /// <summary>
    /// Update does nothing while this is true.
    /// </summary>
    bool inlogin=false;

    /// <summary>
    /// File-browser save callback. It writes one "name;password" line for every row with a
    /// non-empty name, leaving out the blank last row. Rows without a name are skipped. Write
    /// errors are shown in a message box.
    /// </summary>
    public static void doexport(string path,bool exist,bool delete,bool ro,int id)
    {
        
        List<string> x = new List<string>();
        for (int i=0;i<mainscript.GOS.GetLength(0)-1;i++)
        {
            if (GOS[i,0]!=null && GOS[i,0].GetComponent<InputField>()!=null && GOS[i,0].GetComponent<InputField>().text!=null && GOS[i, 0].GetComponent<InputField>().text.Length > 0
                && GOS[i, 1] != null && GOS[i, 1].GetComponent<InputField>() != null)
            {
                string a = GOS[i, 0].GetComponent<InputField>().text;
                string b = GOS[i, 1].GetComponent<InputField>().text;
                x.Add(a + ";" + b);

            }
        }
        try
        {
            System.IO.File.WriteAllLines(path, x);
        }
        catch (System.Exception e)
        {
            EasyMessageBox.Show(e.Message);
        }


    }

    /// <summary>
    /// File-browser load callback. It turns each line into a name and password and queues them in
    /// addids/addpasswords for Update to send one by one. Any read error empties the queue and
    /// shows the message.
    /// </summary>
    public static void doimport(string path,bool exist,bool delete,bool ro,int _id)
    {
        addinprogress = 0;
        addids = new List<string>();
        addpasswords = new List<string>();
        try
        {
            string[] entries = System.IO.File.ReadAllLines(path);
            for (int i=0;i<entries.Length;i++)
            {
                string[] fields;
                // ';' is tried as the separator first, then ','. A line with neither becomes a
                // lone name.
                if (entries[i].IndexOf(';')>=0)
                {
                    fields = entries[i].Split(';');
                } else
                {
                    if (entries[i].IndexOf(',') >= 0)
                    {
                        fields = entries[i].Split(',');
                    } else {
                        fields = new string[1];
                        fields[0] = entries[i];
                    }
                }
                // A field wrapped in double quotes loses them: "\"bob\"" becomes "bob".
                if (fields[0].Length>=2 && fields[0][0]=='"' && fields[0][fields[0].Length-1]=='"')
                {
                    fields[0] = fields[0].Substring(1, fields[0].Length - 2);
                }
                // A missing password field becomes empty, and an empty password is replaced by a
                // random one below.
                if (fields.Length<2)
                {
                    System.Array.Resize<string>(ref fields, 2);
                    fields[1] = "";
                }
                if (fields[1].Length >= 2 && fields[1][0] == '"' && fields[1][fields[1].Length - 1] == '"')
                {
                    fields[1] = fields[1].Substring(1, fields[1].Length - 2);
                }
                string id = fields[0];
                string nm = fields[1];
                // Lines with an empty name are ignored.
                if(id.Length>0)
                {
                    if (nm.Length==0)
                    {
                        nm = mainscript.randomstring();
                    }
                    addids.Add(id);
                    addpasswords.Add(nm);
                }


            }
        }
        catch (System.Exception e)
        {
            addids = new List<string>();
            addpasswords = new List<string>();
            EasyMessageBox.Show(e.Message);
        }
    }
    /// <summary>
    /// Returns eight random decimal digits drawn from a cryptographic generator.
    /// </summary>
    public static string randomstring()
    {
        string grab = "0123456789";
        string r = "";
        byte[] one = new byte[1];
        using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            for (int i=0;i<8;i++)
            {
                // Bytes 250 to 255 are redrawn. The remaining 250 values are 25 full sets of ten,
                // so each digit from byte % 10 is equally likely.
                do { rng.GetBytes(one); } while (one[0] >= 250);
                r += grab[one[0] % grab.Length];
            }
        }
        return r;
    }

    /// <summary>
    /// Opens the load dialog for .txt and .csv files with doimport as the callback.
    /// </summary>
    public void onimport()
    {
     
        String[] filters2 = new String[2];
        filters2[0] = ".txt";
        filters2[1] = ".csv";
        SimpleFileBrowser.FileBrowser.reset();
        SimpleFileBrowser.FileBrowserHelpers.Mode = 0;
        SimpleFileBrowser.FileBrowser.Mode = 0;
        SimpleFileBrowser.FileBrowser.SetFilters(false, filters2);
        SimpleFileBrowser.FileBrowser.lang = language.newlang;
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(doimport, null, false, null, language.gettranslation("Chargement d'un fichier texte"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
    }
    /// <summary>
    /// Confirmation dialog: the first button does nothing, and the second deletes every sub-user of
    /// the logged-in account.
    /// </summary>
    public void ondeleteall()
    {
        EasyMessageBox.Show(language.gettranslation("Tout effacer") + "?", null, null, null, false, null, language.gettranslation("Annuler"),
                () => {
                }, null, language.gettranslation("Oui"),
                () => {
                    deleteallsubuser(login.talsarouserid);
                }, null, null, null, null, null, null, false, null, null, null, XenStudio.UI.Buttons.Button1, XenStudio.UI.InAnimationTypes.Popup, null, null, XenStudio.UI.OutAnimationTypes.None, null, XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);

    }
    /// <summary>
    /// Opens the save dialog for .txt and .csv files with doexport as the callback.
    /// </summary>
    public void onexport()
    {

        String[] filters2 = new String[2];
        filters2[0] = ".txt";
        filters2[1] = ".csv";

        SimpleFileBrowser.FileBrowser.reset();
        SimpleFileBrowser.FileBrowserHelpers.Mode = 0;
        SimpleFileBrowser.FileBrowser.Mode = 0;
        SimpleFileBrowser.FileBrowser.SetFilters(false, filters2);
        SimpleFileBrowser.FileBrowser.lang = language.newlang;
        SimpleFileBrowser.FileBrowser.ShowSaveDialog(doexport,
            null, false, null, language.gettranslation("Enregistrement d'un fichier texte"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
    }

    /// <summary>
    /// Per-frame state machine that starts the first load, feeds the import queue, fills rows after
    /// the countdown and consumes finished replies.
    /// </summary>
    void Update()
    {
        if (inlogin) return;
        // The first Update call loads the list. Later calls take the else branch.
        if (!logged)
        {
            logged = true;
            refresh();
        }
        else
        {
          
            // Starts the next import entry when none is outstanding. The label shows the name
            // being sent.
            if (addids!=null && addids.Count>0 && addpasswords.Count>0 && addinprogress==0)
            {
                addinprogress = 1;
                Immporting.gameObject.SetActive(true);
                Immporting.text = addids[0];
                addsubuser(addids[0], addpasswords[0]);
            }

            // Values are written on the Update where the countdown reaches 0, ten frames after the
            // rows were built. The reply string is still in answer1000.
            if (pleasefill > 0)
            {
                if (--pleasefill == 0)
                {
                    // Skips the four-character status and the character after it. Rows are split
                    // on '§' and fields on '^'.
                    string[] datas = answer1000.Substring(5).Split(new char[] { '§' });
                    for (int i = 0; i < datas.Length; i++)
                    {
                        // Turning off the row's layout group fixes the cells where the layout
                        // placed them.
                        if (GOS[i, 0] && GOS[i, 0].transform.parent.GetComponent<HorizontalLayoutGroup>())
                        {
                            GOS[i, 0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
                        }
                        string[] dd = datas[i].Split(new char[] { '^' });
                        if (dd.Length > 6)
                        {
                            // Two kinds of row: with an empty name field (dd[1]), name and
                            // password are hidden and the other cells are read-only. Otherwise
                            // only name and password stay visible.
                            if (dd[1].Length==0)
                            {
                                GOS[i, 0].SetActive(false);
                                GOS[i, 1].SetActive(false);

                                GOS[i, 2].GetComponent<InputField>().enabled=false;
                                GOS[i, 3].GetComponent<InputField>().enabled = false;
                                GOS[i, 4].GetComponent<InputField>().enabled =false;
                                GOS[i, 5].GetComponent<InputField>().enabled=false;
                            }
                            else
                            {
                                GOS[i, 2].SetActive(false);
                                GOS[i, 3].SetActive(false);
                                GOS[i, 4].SetActive(false);
                                GOS[i, 5].SetActive(false);
                            }
                        }







                        // Copies fields 1 to 6 into cells 0 to 5. Field 0 is the server id and is
                        // kept in ids instead. Cell 3 is shown as a day-first date.
                        for (int x = 0; x < 6; x+=1)
                        {

                            if (dd.Length==7)
                            {
                                
                                string value=dd[x + 1];
                                
                                switch(x)
                                {
                                    case 0:
                                    case 1:
                                    case 2:
                                    case 4:
                                    case 5:
                                    case 6:
                                        GOS[i, x].GetComponent<InputField>().text=value;
                                        break;
                                    case 3:
                                        GOS[i, x].GetComponent<InputField>().text = fromsqldatetime(value);
                                        break;

                                }
                            }
                        }
                    }
                    loading.SetActive(false);
                    updatecoltitlepos();
                }

            }
            // Reply to an add. While importing, success stays silent and does not refresh, so the
            // queue can continue.
            if (phase1001 == 3)
            {
                phase1001 = 0;
                string Code = "";
                if (answer1001.Length >= 4) Code = answer1001.Substring(0, 4);
                if (Code == "*OKI")
                {
                    if (addinprogress>0)
                    {

                    } else
                    {
                        EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"));
               
                        refresh();
                    }
                }
                else
                {
                    // A failure refreshes and abandons the rest of any import queue.
                    EasyMessageBox.Show(language.gettranslation("Echec :") + " " + answer1001);
                  
                    refresh();
                    if (addids!=null && addids.Count>0)
                    {
                        addinprogress = 0;
                        addids = new List<string>();
                        addpasswords = new List<string>();
                        Immporting.gameObject.SetActive(false);
                    }

                }
                // Removes the acknowledged import entry. Clearing addinprogress lets the next
                // Update send the following one, and the last one triggers a refresh.
                if (addids != null && addids.Count > 0)
                {

                    addids.RemoveAt(0);
                    addpasswords.RemoveAt(0);
                    if (addids.Count==0)
                    {
                        Immporting.gameObject.SetActive(false);
                        refresh();
                    }
                    addinprogress = 0;
                }
            }
            // Reply to an update or to a single add. After an update (lastval 2) the grid is not
            // rebuilt, so edits on other rows stay in place.
            if (phase1002 == 3)
            {
                phase1002 = 0;
                string Code = "";
                if (answer1002.Length >= 4) Code = answer1002.Substring(0, 4);
                if (Code == "*OKI")
                {
                    EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"));
                    if (lastval != 2)
                        refresh();
                }
                else
                {
                    EasyMessageBox.Show(language.gettranslation("Echec :") + " " + answer1002);
                    if (lastval != 2)
                        refresh();

                }
                lastval = 0;
            }
            // Reply to delete-all; the list is reloaded whatever the outcome.
            if (phase1004 == 3)
            {
                phase1004 = 0;
               
                string Code = "";
                if (answer1004.Length >= 4) Code = answer1004.Substring(0, 4);
                if (Code == "*OKI")
                {
                    EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"));
                    refresh();
                }
                else
                {
                    EasyMessageBox.Show(language.gettranslation("Echec :") + " " + answer1004);
                    refresh();

                }
            }
            // Reply to a single delete; the list is reloaded whatever the outcome.
            if (phase1003 == 3)
            {
                phase1003 = 0;
                string Code = "";
                if (answer1003.Length >= 4) Code = answer1003.Substring(0, 4);
                if (Code == "*OKI")
                {
                    EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"));
                    refresh();
                }
                else
                {
                    EasyMessageBox.Show(language.gettranslation("Echec :") + " " + answer1003);
                    refresh();

                }
            }

            // List reply: on "*OKI" one row per record plus a blank entry row is built, and values
            // are filled later through pleasefill. Otherwise only the loading indicator is hidden.
            if (phase1000 == 3)
            {

                reset();

                phase1000 = 0;
                string Code = "";
                if (answer1000.Length >= 4) Code = answer1000.Substring(0, 4);
                if (Code == "*OKI")
                {
                    // Starts the ten-frame countdown handled near the top of Update.
                    pleasefill = 10;
                    string[] datas = answer1000.Substring(5).Split(new char[] { '§' });
                    RectTransform rx = content.GetComponent<RectTransform>();

                    // Scroll content height is 32 pixels per record; for 5 records that is 160.
                    rx.sizeDelta = new Vector2(rx.sizeDelta.x, 32 * (datas.Length));
                    // One extra row for the blank entry row; 7 columns are six cells plus the
                    // button group.
                    GOS = new GameObject[datas.Length + 1, 7];
                    ids = new string[datas.Length];
                    for (int i = 0; i <= datas.Length; i++)
                    {

                        GameObject x = Instantiate(linemodel, content.transform);
                        x.SetActive(true);
                        string[] dd;
                        
                        // Records become their fields, and the extra row is six '^', which split
                        // into seven empty fields.
                        if (i < datas.Length)
                        {
                            dd = datas[i].Split(new char[] { '^' });
                        }
                        else dd = "^^^^^^".Split(new char[] { '^' });

                        // Records without exactly seven fields produce an empty row object with no
                        // cells and no GOS entries.
                        if (dd.Length == 7)
                        {

                            if (i<ids.Length) ids[i] = dd[0];
                            for (int j = 0; j < dd.Length; j++)
                            {
                                // Only six cells are created. The seventh field is not displayed.
                                if (j > 5) break;
                                GameObject a = Instantiate(ifmodel, x.transform);
                                dataref dr = a.GetComponent<dataref>();
                                dr.line = i;
                                dr.col = j;

                                GOS[i, j] = a;
                                InputField ifx = a.GetComponent<InputField>();

                                a.SetActive(true);

                                ifx.onValueChanged.AddListener(IFonValueChanged);

                                // Column 2 is never editable, and on the blank entry row only name
                                // and password can be typed.
                                if (j == 2)
                                {
                                    ifx.enabled = false;
                                }
                                if (i == datas.Length)
                                {
                                    if (j >= 2) ifx.enabled = false;
                                }

                                LayoutElement le = a.GetComponent<LayoutElement>();
                                le.minWidth = this.datas[j].cx;
                                le.preferredWidth = this.datas[j].cx;
                            }

                            // Rows with an empty name get the second button template, which has
                            // only an "Ouvrir" button wired to onseeclick. The blank entry row
                            // counts as a named row.
                            bool next3 = true;
                            if (dd[1].Length==0 && i<datas.Length)
                            {
                                next3 = false;
                            }
                            GameObject buts;
                            if (!next3)
                            {
                                buts = Instantiate(buttonsemodel2, x.transform);
                            }
                            else
                            {
                                buts = Instantiate(buttonsemodel, x.transform);
                            }
                            dataref d2 = buts.GetComponent<dataref>();
                            global::buts b2 = buts.GetComponent<global::buts>();
                            if (b2)
                            {
                                // The blank entry row starts with both buttons hidden; typing
                                // shows validate through IFonValueChanged.
                                if (i == datas.Length)
                                {
                                    if (b2!=null && b2.del!=null) b2.del.SetActive(false);
                                    if (b2 != null && b2.val != null) b2.val.SetActive(false);
                                }
                                if (next3)
                                {
                                    b2.val.GetComponent<Button>().onClick.AddListener(onvalclick);
                                    b2.del.GetComponent<Button>().onClick.AddListener(ondelclick);
                                    b2.val.GetComponentInChildren<Text>(true).text = language.gettranslation("Valider");
                                    b2.del.GetComponentInChildren<Text>(true).text = language.gettranslation("Supprimer");
                                }
                                else
                                {
                                    b2.val.GetComponent<Button>().onClick.AddListener(onseeclick);
                                    b2.val.GetComponentInChildren<Text>().text = language.gettranslation("Ouvrir");

                                }
                            }
                            // The button group is column 6, so IFonValueChanged and DDChanged can
                            // reach it through GOS.
                            d2.line = i;
                            d2.col = 6;

                            GOS[i, 6] = buts;
                            buts.SetActive(true);
                            LayoutElement le2 = buts.GetComponent<LayoutElement>();
                            le2.minWidth = 160;
                            le2.preferredWidth = 160;
                        }
                    }
                }
                else loading.SetActive(false);
            }
        }
    }
    /// <summary>
    /// CRC parameters: reflected polynomial 0xA001 and start value 0xFFFF.
    /// </summary>
    const ushort POLY = 0xA001;
    const ushort INIT = 0xffff;

    /// <summary>
    /// Bitwise CRC-16 over the first len characters. Each character is XORed into the register,
    /// then eight shift steps XOR in POLY whenever the bit shifted out was 1. No final XOR is
    /// applied.
    /// </summary>
    UInt16 _crc16(string buff, UInt32 len)
    {
        int i;
        UInt16 crc;

        crc = INIT;
        i = 0;
        while (i < len)
        {
            crc ^= buff[i];
            for (UInt16 j = 0; j < 8; j++)
            {
                UInt16 LSB = (UInt16)((crc & 0x0001) == 0 ? 0 : 1);
                crc >>= 1;
                if (LSB != 0) crc ^= POLY;
            }
            ++i;
        }

        return crc;
    }

    /// <summary>
    /// Encodes text into the request format. Each character is masked, the two mask characters and
    /// a four-hex-digit CRC are appended, and the bits are repacked five at a time into digits.
    /// Only the low 8 bits of each character are carried, so characters above 255 lose their high
    /// bits.
    /// </summary>
    void CryptString(string ToCrypt, ref string Crypted)
    {
        uint i = 0;
        int bb;
        string t = "";
        string k;
        UInt32 cd;
        string cds = "";
        string ch2 = "";
        UnityEngine.Random.InitState(System.Environment.TickCount);
        ch2 += "A";
        ch2 += "A";
        // 'A' & 63 is 1, so every character has its lowest bit flipped; 'T' (0x54) becomes 'U'
        // (0x55).
        for (int s = 0; s < ToCrypt.Length; ++s)
        {
            t += (char)(ToCrypt[s] ^ (ch2[s & 1] & 63));
        }
        ToCrypt = t;
        // The CRC covers the masked text plus the two mask characters, matching what DecryptString
        // checks.
        ToCrypt += ch2;

        k = _crc16(ToCrypt, (UInt32)ToCrypt.Length).ToString("x4");
        ToCrypt += k;
        bb = 0;

        // Reads bits low-first across characters, five per output digit, carrying into the next
        // character after bit 7. A final group past the end is padded with zero bits. A
        // 3-character input gives 24 bits and 5 digits.
        for (; i < (ToCrypt.Length);)
        {
            cd = 0;
            if ((i < ToCrypt.Length) &&
                    ((((int)ToCrypt[(int)i]) & (1 << bb)) != 0))
            {
                cd |= (1 << 0);
            }

            if (++bb == 8)
            {
                ++i;
                bb = 0;
            }
            if ((i < ToCrypt.Length) &&
                    ((((int)ToCrypt[(int)i]) & (1 << bb)) != 0))
            {
                cd |= (1 << 1);
            }

            if (++bb == 8)
            {
                ++i;
                bb = 0;
            }
            if ((i < ToCrypt.Length) &&
                    ((((int)ToCrypt[(int)i]) & (1 << bb)) != 0))
            {
                cd |= (1 << 2);
            }

            if (++bb == 8)
            {
                ++i;
                bb = 0;
            }
            if ((i < ToCrypt.Length) &&
                    ((((int)ToCrypt[(int)i]) & (1 << bb)) != 0))
            {
                cd |= (1 << 3);
            }

            if (++bb == 8)
            {
                ++i;
                bb = 0;
            }
            if ((i < ToCrypt.Length) &&
                    ((((int)ToCrypt[(int)i]) & (1 << bb)) != 0))
            {
                cd |= (1 << 4);
            }

            if (++bb == 8)
            {
                ++i;
                bb = 0;
            }

            // Each group is 0 to 31, so IntToString with this 36-character table gives exactly one
            // character, '0'–'9' or 'A'–'V'.
            cds += IntToString((int)cd, new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', });
        }
        cds.ToUpper();
        Crypted = cds;

    }

    /// <summary>
    /// Decodes a reply that may consist of several encoded pieces joined by '$', concatenating
    /// their results. It stops with false at the first piece that fails. If the input has no text
    /// after the last '$', the result of the previous piece is returned.
    /// </summary>
    bool DecryptString2(string Crypted, ref string DeCrypted)
    {
        DeCrypted = "";
        bool z = false;
        string unb = "";

        while (true)
        {
            int i = Crypted.IndexOf('$');
            if (i >= 0)
            {
                string s = Crypted.Substring(0, i);
                Crypted = Crypted.Substring(i + 1);
                z = DecryptString(s, ref unb);
                if (z == false)
                {
                    return false;
                }

                DeCrypted = DeCrypted + unb;
            }
            else
            {
                break;
            }
        }
        if (Crypted.Length > 0)
        {
            z = DecryptString(Crypted, ref unb);
            if (z)
            {
                DeCrypted = DeCrypted + unb;
            }
        }
        return z;
    }

    /// <summary>
    /// Reverses CryptString. Digits are unpacked into bits, the trailing CRC is verified, and the
    /// two stored mask characters are used to unmask the text. False is returned on too few bytes
    /// or a CRC mismatch.
    /// </summary>
    bool DecryptString(string Crypted, ref string DeCrypted)
    {

        int i;
        int j;

        string w = "";
        // Work buffer of NUL characters into which bits are ORed; it is longer than needed, since
        // each digit carries only five bits.
        string cl = new string('\0', Crypted.Length);
        uint k = 0;

        UInt32 outb2 = 0;
        string ch2 = "";
        UInt32 gg;
        string k2;


        for (i = 0; i < Crypted.Length; i++)
        {
            // Digit value: '0'–'9' give 0–9, and letters from 'A' on give 10 upward.
            j = (byte)Crypted[i];
            if (j <= '9')
                j -= '0';
            else
                j -= 'A' - 10;
            // For each of the five bits, the byte at outb2 is rebuilt with bit k set. The same
            // step repeats below for bit values 2, 4, 8 and 16.
            if ((j & 1) != 0)
            {
                w = "";
                if (outb2 > 0)
                {

                    w += cl.Substring(0, (int)outb2);
                }

                if (cl.Length <= outb2)
                {
                    return false;
                }


                 
                int lk= cl[(int)outb2];

                lk |= (1 << (int)k);

                w += (char)(lk & 255);
                

                w += cl.Substring((int)outb2 + 1);
                cl = w;

            }

            // After eight bits the next byte is filled, mirroring the encoder's bb counter.
            if (++k == 8)
            {
                outb2++;
                k = 0;
            }

            if ((j & 2) != 0)
            {
                w = "";
                if (outb2 > 0)
                {
                    w += cl.Substring(0, (int)outb2);
                }

                if (cl.Length <= outb2)
                {
                    return false;
                }

                int qq;

                qq = cl[(int)outb2];
                qq |= (1 << (int)k);

                w += (char)(qq & 255);
                
                w += cl.Substring((int)outb2 + 1);
                cl = w;

            }
            if (++k == 8)
            {
                outb2++;
                k = 0;
            }

            if ((j & 4) != 0)
            {
                w = "";
                if (outb2 > 0)
                {
                    w += cl.Substring(0, (int)outb2);
                }



                if (cl.Length <= outb2)
                {
                    return false;
                }
                int ww;

                ww = cl[(int)outb2];
                ww |= (1 << (int)k);

                w += (char)(ww & 255);
             
                w += cl.Substring((int)outb2 + 1);
                cl = w;


            }
            if (++k == 8)
            {
                outb2++;
                k = 0;
            }

            if ((j & 8) != 0)
            {
                w = "";
                if (outb2 > 0)
                {
                    w += cl.Substring(0, (int)outb2);
                }

                if (cl.Length <= outb2)
                {
                    return false;
                }
                int r1;

                r1 = cl[(int)outb2];
                r1 |= (1 << (int)k);

                w += (char)(r1 & 255);
               
                w += cl.Substring((int)outb2 + 1);
                cl = w;

            }
            if (++k == 8)
            {
                outb2++;
                k = 0;
            }

            if ((j & 16) != 0)
            {
                w = "";
                if (outb2 > 0)
                {
                    w += cl.Substring(0, (int)outb2);
                }

                if (cl.Length <= outb2)
                {
                    return false;
                }
                int r2;
 
                r2 = cl[(int)outb2];
                r2 |= (1 << (int)k);

                w += (char)(r2 & 255);
               
                w += cl.Substring((int)outb2 + 1);
                cl = w;

            }
            if (++k == 8)
            {
                outb2++;
                k = 0;
            }
        }

        // Counts the partly filled last byte too. Encoding L characters always leaves outb2 at L +
        // 1 here, and at least 4 CRC characters plus padding are required.
        outb2 += 1;
        if (outb2 < 5)
            return false;

        string crypted_crc;
        UInt16 crypted_crc2;
        // The four hex digits just before the padding byte are the CRC that CryptString appended.
        crypted_crc = cl.Substring((int)outb2 - 5, 4);
        crypted_crc2 = Convert.ToUInt16(crypted_crc, 16);

        cl = cl.Substring(0, (int)outb2 - 5);

        if (_crc16(cl, outb2 - 5) != crypted_crc2)
        {

            return false;

        }

        // The two characters before the CRC are the mask characters; the rest is the masked text.
        ch2 += cl[(int)outb2 - 7];
        ch2 += cl[(int)outb2 - 6];
        cl = cl.Substring(0, (int)outb2 - 7);

        gg = (UInt32)(cl.Length);
        k2 = "";
        // Same XOR as the encoder, which undoes it: 'U' becomes 'T' again.
        for (i = 0; i < gg; ++i)
        {
            int sp = cl[i];
            sp ^= ch2[i & 1] & 63;

            k2 += (char)(sp);
        }

        DeCrypted = k2;

        return true;
    }

    /// <summary>
    /// Requests the full sub-user list for the account. The reply is handled in the phase1000
    /// branch of Update.
    /// </summary>
    public int getsubuserlist(string userid)
    {
        this.loading.SetActive(true);

        phase1000 = 0;
        string s = "T*" + userid;
        string s2 = "";

        CryptString(s, ref s2);
        answer1000 = "";
        StartCoroutine(GetRequest1000(xyz.endpoint + "?r=" + s2));

        return 0;

    }

    /// <summary>
    /// Same as getsubuserlist with a different command prefix and the filter text added; the reply
    /// goes to the same phase1000 branch.
    /// </summary>
    public int getfiltereduserlist(string userid,string filter)
    {
        this.loading.SetActive(true);

        phase1000 = 0;
        string s = "5*" + userid+"*"+filter;
        string s2 = "";

        CryptString(s, ref s2);
        answer1000 = "";
        StartCoroutine(GetRequest1000(xyz.endpoint + "?r=" + s2));

        return 0;

    }

    /// <summary>
    /// Decomposes to FormD and drops non-spacing marks, so "é" (e plus a combining accent) becomes
    /// "e"; the result is recomposed to FormC.
    /// </summary>
    public static string RemoveDiacritics(string text)
    {
        var normalizedString = text.Normalize(NormalizationForm.FormD);
        var stringBuilder = new System.Text.StringBuilder();

        foreach (var c in normalizedString)
        {
            var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
            if (unicodeCategory != UnicodeCategory.NonSpacingMark)
            {
                stringBuilder.Append(c);
            }
        }

        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }

    /// <summary>
    /// Sends a new sub-user for the logged-in account, with accents stripped from the name and
    /// password. Both single adds and import entries use this and are answered through phase1001.
    /// </summary>
    public int addsubuser(string name, string password)
    {
        name = RemoveDiacritics(name);
        password = RemoveDiacritics(password);

        this.loading.SetActive(true);

        phase1001 = 0;
        string s = "t*" + login.talsarouserid + "*" + name + "*" + password;
        string s2 = "";

        CryptString(s, ref s2);
        answer1001 = "";
        StartCoroutine(GetRequest1001(xyz.endpoint + "?r=" + s2));

        return 0;

    }
    /// <summary>
    /// Sends a changed name and password for an existing sub-user id; the reply is handled in
    /// phase1002.
    /// </summary>
    public int updatesubuser(string id,string name,string password)
    {
        this.loading.SetActive(true);

        phase1002 = 0;

        string s = "Q*"+ id + "*" + name + "*" + password;
        string s2 = "";

        CryptString(s, ref s2);
        answer1002 = "";
        StartCoroutine(GetRequest1002(xyz.endpoint + "?r=" + s2));

        return 0;
    }

    /// <summary>
    /// Sends a delete for one sub-user id; the reply is handled in phase1003.
    /// </summary>
    public int deletesubuser(string id)
    {
        this.loading.SetActive(true);

        phase1003 = 0;
        

        string s = "q*"+id;
        string s2 = "";

        CryptString(s, ref s2);
        answer1003 = "";
        StartCoroutine(GetRequest1003(xyz.endpoint + "?r=" + s2));

        return 0;
    }

    /// <summary>
    /// Sends a delete for every sub-user of the account; the reply is handled in phase1004.
    /// </summary>
    public int deleteallsubuser(string userid)
    {
        this.loading.SetActive(true);

        phase1004 = 0;


        string s = "4*"+userid;
        string s2 = "";

        CryptString(s, ref s2);
        answer1004 = "";
        StartCoroutine(GetRequest1004(xyz.endpoint + "?r=" + s2));

        return 0;
    }





    /// <summary>
    /// Performs the GET and decodes the body into answer1000. Update sees the result only through
    /// phase1000 becoming 3.
    /// </summary>
    IEnumerator GetRequest1000(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // Starts as "err" so a malformed or failed reply never begins with "*OKI".
            answer1000 = "err";

            int yl = webRequest.downloadHandler.text.Length;
            string er = webRequest.downloadHandler.text;
            // Only bodies of the form "!…?" are decoded, with the wrapper characters removed.
            if (yl > 2)
            {
                if (er[0] == '!')
                {
                    if (er[yl - 1] == '?')
                    {
                        DecryptString2(er.Substring(1, er.Length - 2), ref answer1000);
                    }
                }
            }

            // Set last, after answer1000 is final, so Update never reads a half-written answer.
            phase1000 = 3;
        }
    }

    /// <summary>
    /// Same as GetRequest1000, reporting through answer1001 and phase1001.
    /// </summary>
    IEnumerator GetRequest1001(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer1001 = "err";

            int yl = webRequest.downloadHandler.text.Length;
            string er = webRequest.downloadHandler.text;
            if (yl > 2)
            {
                if (er[0] == '!')
                {
                    if (er[yl - 1] == '?')
                    {
                        DecryptString2(er.Substring(1, er.Length - 2), ref answer1001);
                    }
                }
            }

            phase1001 = 3;
        }
    }
    /// <summary>
    /// Same as GetRequest1000, reporting through answer1002 and phase1002.
    /// </summary>
    IEnumerator GetRequest1002(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer1002 = "err";

            int yl = webRequest.downloadHandler.text.Length;
            string er = webRequest.downloadHandler.text;
            if (yl > 2)
            {
                if (er[0] == '!')
                {
                    if (er[yl - 1] == '?')
                    {
                        DecryptString2(er.Substring(1, er.Length - 2), ref answer1002);
                    }
                }
            }

            phase1002 = 3;
        }
    }

    /// <summary>
    /// Same as GetRequest1000, reporting through answer1003 and phase1003.
    /// </summary>
    IEnumerator GetRequest1003(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer1003 = "err";

            int yl = webRequest.downloadHandler.text.Length;
            string er = webRequest.downloadHandler.text;
            if (yl > 2)
            {
                if (er[0] == '!')
                {
                    if (er[yl - 1] == '?')
                    {
                        DecryptString2(er.Substring(1, er.Length - 2), ref answer1003);
                    }
                }
            }

            phase1003 = 3;
        }
    }
    /// <summary>
    /// Same as GetRequest1000, reporting through answer1004 and phase1004.
    /// </summary>
    IEnumerator GetRequest1004(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer1004 = "err";

            int yl = webRequest.downloadHandler.text.Length;
            string er = webRequest.downloadHandler.text;
            if (yl > 2)
            {
                if (er[0] == '!')
                {
                    if (er[yl - 1] == '?')
                    {
                        DecryptString2(er.Substring(1, er.Length - 2), ref answer1004);
                    }
                }
            }

            phase1004 = 3;
        }
    }

    /// <summary>
    /// Leaves this screen by loading the scene at build index 5.
    /// </summary>
    public void quit()
    {
        SceneManager.LoadScene(5);
    }

}
