/*
 * Lets one object start, stop, select, show, hide and query the other msystem objects in the
 * scene, and report challenge steps, from either block scripts or Python. Start hooks its
 * callbacks into the msystem, interpretor and ipython components on the same GameObject. Block
 * instructions arrive through is_externcycle and is_externvalue, and Python calls arrive through
 * Apply. Both routes use the same helpers, which scan FindObjectsOfType<msystem>() and filter by
 * displayname prefix, where an empty name matches every system. The importloaded array is shared:
 * is_externwarmup clears it, ip_importloaded sets it, and Apply refuses every call until it is
 * set.
 */
using PythonSharp.Language;
using System;
using System.Collections.Generic;
using UnityEngine;
using RLD;
using PythonSharp.Exceptions;


public class manager : MonoBehaviour, IFunction
{
    /// <summary>
    /// The msystem on this GameObject, fetched in Start; FixedUpdate reads its monitoredios without
    /// a null check.
    /// </summary>
    msystem M;
    // ui interface
    public GameObject manualimage; // manual image
    public GameObject autoimage; // auto image
    interpretor INTER = null; // script interpretor
    ipython IPY = null; // python interpretor
    /// <summary>
    /// Python machine passed in through ip_addpfunctions; kept after this object registers itself
    /// in its environment.
    /// </summary>
    PythonSharp.Machine machine;
    /// <summary>
    /// Optional object shown while the system runs (is_externwarmup) and hidden on terminate; each
    /// use checks it for null first.
    /// </summary>
    public GameObject whenrun;
    /// <summary>
    /// Switches to manual mode and swaps which mode image is visible; either image may be
    /// unassigned, so each is null-checked.
    /// </summary>
    public void setmanual()
    {
        manual = true;
        if (autoimage) autoimage.SetActive(false);
        if (manualimage) manualimage.SetActive(true);
    }
    public void setauto()
    {
        manual = false;
        if (autoimage) autoimage.SetActive(true);
        if (manualimage) manualimage.SetActive(false);
    }
    /// <summary>
    /// Called by msystem when a run starts. It clears every import flag, so Apply rejects Python
    /// calls until the script imports the manager module again. It then forces auto mode, shows
    /// whenrun and sets run.
    /// </summary>
    void is_externwarmup()
    {
        for (int i = 0; i < importloaded.Length; i++) importloaded[i] = 0;
        setauto();
        if (whenrun) whenrun.SetActive(true);
        run = true;
    }
    /// <summary>
    /// Called when a run ends, and also from Start. It clears run and hides both mode images and
    /// whenrun, so nothing is visible until the next warm-up.
    /// </summary>
    void is_externterminate()
    {
        run = false;
        if (autoimage) autoimage.SetActive(false);
        if (manualimage) manualimage.SetActive(false);
        if (whenrun) whenrun.SetActive(false);
    }
    /// <summary>
    /// Debug-info hook from the interpretor: for the started-systems block it returns an empty
    /// string, and for any other id it leaves result as it was.
    /// </summary>
    void is_debuginfos(uint id, ref List<iscratch._iSi> piS,uint pos, ref string result)
    {
        switch(id)
        {
            default:
                break;
            case (uint)defs.ids.MANAGER_STARTEDSYSTEMS:
                result = "";
                break;
        }
    }

    /// <summary>
    /// Prefix test used by every selection helper: ("robot1","rob") is true and ("ro","rob") is
    /// false because the model is longer. An empty model matches anything, but callers catch that
    /// case first with their own selectall flag.
    /// </summary>
    bool isnamematch(string s,string model)
    {
        if (model.Length > s.Length) return false;
        else
        if (s.Substring(0, model.Length) == model)
        {
            return true;
        }
        else return false;
    }
    /// <summary>
    /// Starts (run true) or stops (run false) the program of each matching system, but only systems
    /// whose isruning is set. A system whose interpretor has at least one block is driven through
    /// the interpretor; its Python program is used only when no such block list exists. Start is
    /// skipped if the program is already running, and stop is skipped if it isn't, so repeating the
    /// call changes nothing.
    /// </summary>
    void setsystemsmode(string s,bool run)
    {
        int count = 0;
        bool selectall = false;
        if (s.Length == 0) selectall = true;
        msystem[] all = FindObjectsOfType<msystem>();
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].isruning)
            {
                if(selectall || isnamematch(all[i].displayname, s))
                {
                    interpretor I = all[i].gameObject.GetComponent<interpretor>();
                    ipython P = all[i].gameObject.GetComponent<ipython>();
                    if(I && I.myiS._iSis.Count>0)
                    {
                        if(run)
                        {
                            // runing is read as 0 for stopped and 1 for running; any other value
                            // is left alone by both branches.
                            if(I.myiS.runing==0)
                            {
                                I.run();
                            }
                        }
                        else
                        {
                            if (I.myiS.runing == 1)
                            {
                                I.stop();
                            }
                        }
                    }
                    else
                    if(P && P.prog!=null && P && P.prog.Length>0)
                    {
                        if(run)
                        {
                            if(!P.pythonhasrun)
                            {
                                P.run();
                            }
                        }
                        else
                        {
                            // Stop is sent if the script has run or is still running, so a
                            // finished script is also stopped.
                            if(P.pythonhasrun || P.pythonruning)
                            {
                                P.stop();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Replaces the editor selection with every matching system, passing an empty list when none
    /// match. The call goes through the RTObjectSelection singleton.
    /// </summary>
    void selectsystems(string s)
    {
        bool selectall = false;
        if (s.Length == 0) selectall = true;
        List<GameObject> list = new List<GameObject>();
        msystem[] all = FindObjectsOfType<msystem>();
        for (int i = 0; i < all.Length; i++)
        {
            if (selectall || isnamematch(all[i].displayname, s))
            {
                list.Add(all[i].gameObject);
            }
        }
        MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(list, false);
    }
    /// <summary>
    /// Shows or hides the text3d label of each matching system; systems without a text3d are
    /// skipped.
    /// </summary>
    void showsystems(string s,bool show)
    {
        bool selectall = false;
        if (s.Length == 0) selectall = true;
        List<GameObject> list = new List<GameObject>();
        msystem[] all = FindObjectsOfType<msystem>();
        for (int i = 0; i < all.Length; i++)
        {
            if (selectall || isnamematch(all[i].displayname, s))
            {
                text3d t = all[i].gameObject.GetComponent<text3d>();
                if(t)
                {
                    t.show(show);
                }
            }
        }
    }
    /// <summary>
    /// Returns one position axis of the first matching system, scaled down by 10. For example, prop
    /// 0 with position.x 25 gives 2.5. With no match, or a prop outside 0–2, the result is 0.
    /// </summary>
    double getobjectsproperty(string s,int prop)
    {
        double r = 0;
        bool selectall = false;
        if (s.Length == 0) selectall = true;
        msystem[] all = FindObjectsOfType<msystem>();
        for (int i = 0; i < all.Length; i++)
        {
            if (selectall || isnamematch(all[i].displayname, s))
            {
                switch(prop)
                {
                    default:break;
                    case 0:
                        r = all[i].gameObject.transform.position.x / 10f;
                        break;
                    case 1:
                        r = all[i].gameObject.transform.position.y / 10f;
                        break;
                    case 2:
                        r = all[i].gameObject.transform.position.z / 10f;
                        break;

                }
                // This break leaves the for loop, not the switch, so only the first system found
                // by FindObjectsOfType counts, even when several names match.
                break;
            }
        }
        return r;
    }
    /// <summary>
    /// Counts contacts. s selects the systems being counted and s2 selects the objects they
    /// touched. For each contactmanager whose own msystem matches s2, each system matching s that
    /// appears in its entered list adds one. A system inside two matching contact managers is
    /// counted twice, so the result is a number of pairs, not of distinct systems.
    /// </summary>
    int getobjectsthathaveacollision(string s,string s2)
    {
        int cnt = 0;
        bool selectall = false;
        if (s.Length == 0) selectall = true;
        bool selectall2 = false;
        if (s2.Length == 0) selectall2 = true;
        contactmanager[] all = FindObjectsOfType<contactmanager>();
        msystem[] systems = FindObjectsOfType<msystem>();
        for (int j = 0; j < all.Length; j++)
        {
            contactmanager scont = all[j].gameObject.GetComponent<contactmanager>();
            msystem ms = scont.gameObject.GetComponent<msystem>();
            if (selectall2 || isnamematch(ms.displayname, s2))
            {
                for (int i = 0; i < systems.Length; i++)
                {
                    if (selectall || isnamematch(systems[i].displayname, s))
                    {
                        if (scont.isinlist(scont.entered, systems[i].gameObject))
                        {
                            cnt += 1;
                        }
                    }
                }
            }
        }
        return cnt;
    }
    // count objects that are runing
    int getstartedobjects(string s)
    {
        int cnt = 0;
        bool selectall = false;
        if (s.Length == 0) selectall = true;
        msystem[] systems = FindObjectsOfType<msystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i].isruning)
            {
                if (selectall || isnamematch(systems[i].displayname, s))
                {
                    interpretor I = systems[i].gameObject.GetComponent<interpretor>();
                    ipython P = systems[i].gameObject.GetComponent<ipython>();
                    if (I && I.myiS._iSis.Count > 0 && I.myiS.runing == 1)
                    {
                        cnt++;
                    }
                    else
                    if (P && P.prog != null && P && P.prog.Length > 0 && P.pythonhasrun)
                    {
                        cnt++;
                    }
                }
            }
        }
        return cnt;
    }
    /// <summary>
    /// Value blocks: evaluates the id's reporter into v. The string arguments come from inputs 1
    /// and 3 through INTER.computestrvalue, and ids not listed leave v unchanged.
    /// </summary>
    void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint poscvalue)
    {
        switch (id)
        {
            default:
                break;
            case (uint)defs.ids.MANAGER_STARTEDSYSTEMS:
                v = (double)getstartedobjects(INTER.computestrvalue(ref piS, pos, 1));
                break;
            case (uint)defs.ids.MANAGER_NBISINTOBJECT:
                // Input 1 is the list of systems to count and input 3 is the object they must have
                // touched, matching the order of getobjectsthathaveacollision.
                v = (double)getobjectsthathaveacollision(INTER.computestrvalue(ref piS, pos, 1),INTER.computestrvalue(ref piS,pos,3));
                break;
            case (uint)defs.ids.MANAGER_GET_SYSTEM_PROPERTY:
                // The property index is read straight from the block's stored choice,
                // pccvalues[1], rather than evaluated. Its position in the choice list (X, Y, Z)
                // maps to cases 0, 1 and 2 of getobjectsproperty.
                v =getobjectsproperty(INTER.computestrvalue(ref piS, pos, 3),piS._iSis[(int)pos].pccvalues[1]);
                break;
        }
    }
    /// <summary>
    /// Boolean-block hook; no id is handled, so v is always left as the interpretor passed it.
    /// </summary>
    void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint poscvalue)
    {
        switch (id)
        {
            default:
                break;
        }
    }
    /// <summary>
    /// Command blocks: each case performs its action once, then passes control to next unless next
    /// is -1, and resets the current block's stat to 0 so the interpretor treats it as finished.
    /// </summary>
    void is_externcycle(uint id, ref iscratch._iS piS,ref int tobeactivated, int next, int count)
    {
        switch (id)
        {
            default:
                break;
            case (uint)defs.ids.MANAGER_STARTSYSTEMS:
                setsystemsmode(INTER.computestrvalue(ref piS,(uint)count,1),true);
                if (next != -1) tobeactivated = next;
                {
                    // The block entry is read out of the list, its stat is changed through ref,
                    // and it is written back. Only the stored copy is what the interpretor sees
                    // afterwards.
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_STOPSYSTEMS:
                setsystemsmode(INTER.computestrvalue(ref piS, (uint)count, 1), false);
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_SELECTSYSTEMS:
                selectsystems(INTER.computestrvalue(ref piS, (uint)count, 1));
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_HIDESYSTEMS:
                showsystems(INTER.computestrvalue(ref piS, (uint)count, 1), false);
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_SHOWSYSTEMS:
                showsystems(INTER.computestrvalue(ref piS, (uint)count, 1), true);
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_SETSTEPNUMBERS:
                // The step count is evaluated as a number and truncated to int, so 2.9 gives 2.
                challengehandle.initialize((int)INTER.computevalue(ref piS, (uint)count, 1));
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_ENDSTEP:
                // Step numbers in scripts start at 1, while challengehandle.endstep receives them
                // shifted down: step 1 is sent as 0.
                challengehandle.endstep((int)INTER.computevalue(ref piS, (uint)count, 1)-1);
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
            case (uint)defs.ids.MANAGER_ABORT:
                challengehandle.abort(INTER.computestrvalue(ref piS, (uint)count, 1));
                if (next != -1) tobeactivated = next;
                {
                    iscratch._iSi si = piS._iSis[count];
                    INTER.setstat(ref si.stat, 0);
                    piS._iSis[count] = si;
                }
                break;
        }
    }
    /// <summary>
    /// Python entry point: every registered manager_ name resolves to this object, and name says
    /// which function was called. All calls fail with TypeError until the module import has been
    /// recorded. Each case checks the exact positional count and rejects any named arguments. Query
    /// functions return their count or value, and all other functions, including unknown names,
    /// return null.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (importloaded[0]==0)
        {
            throw new TypeError("no manager module imported");
        }
        switch (name)
        {
            default:break;
            case "manager_abort":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.abort expect 1 argument");
                }
                challengehandle.abort((string)arguments[0]);
                break;
            case "manager_setstepnumbers":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.setstepnumbers expect 1 argument");
                }
                // The argument must be a boxed int for this unboxing cast; a float from Python
                // would throw InvalidCastException.
                challengehandle.initialize((int)arguments[0]);
                break;
            case "manager_endstep":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.endstep expect 1 argument");
                }
                // As with the block version, the script's step 1 is passed to endstep as 0.
                challengehandle.endstep((int)arguments[0]-1);
                break;
            case "manager_startedsystems":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.startedsystems expect 1 argument");
                }
                // ToString lets a number be passed as a name prefix; for example, 12 matches names
                // starting with "12".
                return getstartedobjects(arguments[0].ToString());
            case "manager_numberofobjectscomeintocontact":
                if (arguments == null || arguments.Count != 2 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.numberofobjectscomeintocontact expect 2 arguments");
                }
                return getobjectsthathaveacollision(arguments[0].ToString(), arguments[1].ToString());
            case "manager_systemproperty":
                if (arguments == null || arguments.Count != 2 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.numberofobjectscomeintocontact expect 2 arguments");
                }
                // The Python argument order is property first and name second, the reverse of
                // getobjectsproperty's parameters. The property must be a boxed int.
                return getobjectsproperty(arguments[1].ToString(),(int)arguments[0]);
            case "manager_startsystems":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.startsystems expect 1 argument");
                }
                setsystemsmode(arguments[0].ToString(),true);
                break;
            case "manager_stopsystems":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.stopsystems expect 1 argument");
                }
                setsystemsmode(arguments[0].ToString(), false);
                break;
            case "manager_selectsystems":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.selectsystems expect 1 argument");
                }
                selectsystems(arguments[0].ToString());
                break;
            case "manager_showsystems":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.showsystems expect 1 argument");
                }
                showsystems(arguments[0].ToString(), true);
                break;
            case "manager_hidesystems":
                if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
                {
                    throw new TypeError("manager.hidesystems expect 1 argument");
                }
                showsystems(arguments[0].ToString(), false);
                break;
        }
        return null;
    }

    /// <summary>
    /// Stores the machine and binds each manager_ name in its environment to this object, so a call
    /// to any of them reaches Apply. These names must match both Apply's cases and the n fields of
    /// keywords.
    /// </summary>
    void ip_addpfunctions(ref PythonSharp.Machine _machine)
    {
        machine = _machine;
        machine.environment.SetValue("manager_startedsystems", this);
        machine.environment.SetValue("manager_startsystems", this);
        machine.environment.SetValue("manager_stopsystems", this);
        machine.environment.SetValue("manager_selectsystems", this);
        machine.environment.SetValue("manager_showsystems", this);
        machine.environment.SetValue("manager_hidesystems", this);
        machine.environment.SetValue("manager_setstepnumbers", this);
        machine.environment.SetValue("manager_endstep", this);
        machine.environment.SetValue("manager_abort", this);
        machine.environment.SetValue("manager_numberofobjectscomeintocontact", this);
        machine.environment.SetValue("manager_systemproperty", this);
    }

    /// <summary>
    /// Replaces every '#' with "$SHARP$", so "a#b" becomes "a$SHARP$b". Block definitions use '#'
    /// as a field separator, so a raw '#' in a system name would split the field. The loop ends
    /// because the replacement contains no '#'.
    /// </summary>
    string replacesharp(string s)
    {
        while(true)
        {
            int pos = s.IndexOf('#');
            if (pos < 0) break;
            s = s.Substring(0, pos) + "$SHARP$" + s.Substring(pos + 1);
        }
        return(s);
    }
    /// <summary>
    /// Builds the choice list for block dropdowns. It starts with the translated placeholder entry,
    /// then adds all system display names sorted and joined by ';'. For example, systems "b" and
    /// "a" give "&lt;placeholder&gt;;a;b". Every "$syslist$" in s is then replaced with that list;
    /// the 9 skipped characters are the length of "$syslist$".
    /// </summary>
    string replacesyslist(string s)
    {
        string sysnames = language.gettranslation("(édition...)");
        msystem[] all = FindObjectsOfType<msystem>();
        // first build the sorted list
        List<string> l = new List<string>();
        for (int i = 0; i < all.Length; i++)
        {
            l.Add(all[i].displayname);
        }
        l.Sort();
        for (int i = 0; i < l.Count; i++)
        {
            // sysnames already holds the placeholder, so this adds a ';' before each name unless
            // the translation came back empty.
            if (sysnames.Length > 0) sysnames += ";";
            sysnames = sysnames + l[i];
        }
        while (true)
        {
            int pos = s.IndexOf("$syslist$");
            if (pos < 0) break;
            string s2 = s.Substring(0, pos) + replacesharp(sysnames) + s.Substring(pos + 9);
            s = s2;
        }
        return (s);
    }
    /// <summary>
    /// Supplies the category and block definitions in the current language. The blocks get the live
    /// system list filled in each time this is called, so systems added later appear on the next
    /// call.
    /// </summary>
    void ip_getscratchblocksandcats(ref string cats, ref string blks)
    {
        cats = language.gettranslation(frcatdef);
        blks = language.gettranslation(frblockdef);
        blks = replacesyslist(blks);
        return;
    }
    /// <summary>
    /// Hands ipython the shared static table that pairs each dotted manager name with the
    /// underscore name bound in the machine.
    /// </summary>
    void ip_getrkeywords(ref ipython.keyword[] rkeywords)
    {
        rkeywords = keywords;
        return;
    }
    void ip_getimports(ref string[] imports)
    {
        imports = _imports;
        return;
    }
    /// <summary>
    /// Called when the script imports the module at index pos of _imports; index 0 ("manager") is
    /// what Apply checks before any call.
    /// </summary>
    void ip_importloaded(int pos)
    {
        importloaded[pos] = 1;
        return;
    }
    /// <summary>
    /// Chooses French help words when the language is "fr" and English for any other language.
    /// </summary>
    void ip_getpwords(ref string[] pwords)
    {
        if (language.newlang == "fr")
        {
            pwords = pwordsfr;
        }
        else pwords = pwordsen;
    }
    void ip_getstartprog(ref string startprog)
    {
        if (language.newlang == "fr")
        {
            startprog = startpythonfr;
        }
        else startprog = startpythonen;
    }
    /// <summary>
    /// One block per \r\n-separated line, with fields separated by '#'. {V[...]} is a dropdown
    /// whose ';'-separated options include $syslist$, which replacesyslist expands. {V:1} is a
    /// value input with 1 as its default.
    /// </summary>
    private string frblockdef = "value#2#e000000#Nombre de systèmes démarrés dans {V[$syslist$]}#202020#c0c0c0\r\nregular#2#e000001#Démarrer des systèmes dans {V[$syslist$]}#202020#c0c0c0\r\nregular#2#e000002#Stopper des systèmes dans {V[$syslist$]}#202020#c0c0c0\r\nregular#2#e000004#Sélectionner les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\nregular#2#e000005#Cacher les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\nregular#2#e000006#Montrer les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\nvalue#2#e000003#Nombre de systèmes dans {V[$syslist$]} entrés en contact avec {V[$syslist$]}#202020#c0c0c0\r\nregular#2#e000007#Définir le nombre d'étapes à {V:1}#202020#c0c0c0\r\nregular#2#e000008#Définir le niveau {V:1} comme terminé#202020#c0c0c0\r\nregular#2#e000009#Définir le défi comme perdu et afficher {V}#202020#c0c0c0\r\nvalue#2#e00000a#Propriété {V[Position X;Position Y;Position Z]:Position Y} pour le système {V[$syslist$]}#202020#c0c0c0";

    private string frcatdef = "Manager#2#ffffff";
    /// <summary>
    /// Pairs of entries: each insertable snippet is followed by its help text, and the first pair
    /// names and describes the module.
    /// </summary>
    string[] pwordsfr = { "manager", "Bibilothèque pour le manager de mode player",
                        "manager.startedsystems(\"\")","manager.startedsystems(<liste>)\nRetourne le nombre de systèmes appartenant à la liste et possédant un programme et démarrés\nParamètre: début du nom des systèmes (vide=tout)",
                        "manager.startsystems(\"\")","manager.startsystems(<liste>)\nDémarre les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
                        "manager.stopsystems(\"\")","manager.stopsystems(<liste>)\nArrête les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
                        "manager.selectsystems(\"\")","manager.selectsystems(<liste>)\nSélectionne les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
                        "manager.showsystems(\"\")","manager.showsystems(<liste>\nMontre les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
                        "manager.hidesystems(\"\")","manager.hidesystems(<liste>)\nCache les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
                        "manager.numberofobjectscomeintocontact(\"\",\"\")","manager.numberofobjectscomeintocontact(<liste>,<objet2>)\nRetourne le nombre de systèmes appartenant à la liste et possédant un programme entrés en contact avec l'objet 2\nParamètres: début du nom des systèmes (vide=tout), nom du deuxième système",
                        "manager.numberofobjectsproperty(<property num>,\"\")","manager.numberofobjectscomeintocontact(1,<nom du système)\nRetourne la propriété d'un système\nParamètres: propriété (0,posx, 1=posy,2=posz), nom d'un système",
                        "manager.setstepnumbers(1)","manager.setstepnumbers(<valeyr>)\nDéfini le nombre d'étapes du défi\nParamètre: nombre d'étapes du défi",
                        "manager.endstep(1)","manager.setstepnumbers(<valeur>)\nMarque l'étape comme terminée\nParamètre: numéro de l'étape",
                        "manager.abort(\"\")","manager.abort(<message>)\nSignale le défi comme perdu et affiche un message\nParamètres: message"};
    string[] pwordsen = { "manager", "Library for the player mode manager",
                        "manager.startedsystems(\"\")","manager.startedsystems(<list>)\nReturn the number of systems belonging to the list and having a program and started\nArguments: begining of the systems name (void=all)",
                        "manager.startsystems(\"\")","manager.startsystems(<list>)\nStart systems belonging to the list\nArguments: begining of the systems name (void=all)",
                        "manager.stopsystems(\"\")","manager.stopsystems(<list>)\nStop systems belonging to the list\nArguments: begining of the systems name (void=all)",
                        "manager.selectsystems(\"\")","manager.selectsystems(<list>)\nSelect systems belonging to the list\nArguments: begining of the systems name (void=all)",
                        "manager.showsystems(\"\")","manager.showsystems(<list>)\nShow systems belonging to the list\nArguments: begining of the systems name (void=all)",
                        "manager.hidesystems(\"\")","manager.hidesystems(<list>)\nHide systems belonging to the list\nArguments: begining of the systems name (void=all)",
                        "manager.numberofobjectscomeintocontact(\"\",\"\")","manager.numberofobjectscomeintocontact(<list>,<object2>)\nReturn number of systems belonging to the list and having a program which had a concact with object2\nArguments: begining of the systems name (void=all), name of 2nd system",
                        "manager.systemproperty(<property num>,\"\")","manager.systemproperty(1,<object name>)\nReturn a system property\nArguments: property (0,posx, 1=posy,2=posz), system name",
                        "manager.setstepnumbers(1)","manager.setstepnumbers(<value>)\nDefine the number of steps for the challenge\nArgument: number of steps",
                        "manager.endstep(1)","manager.setstepnumbers(<value>)\nSet the step as terminated\nArgument: step number",
                        "manager.abort(\"\")","manager.abort(<message>)\nSet the challenge as lost and display a message\nArgument: message"};

    /// <summary>
    /// Starter script shown for a new Python program: commented examples followed by the import
    /// that sets importloaded.
    /// </summary>
    string startpythonfr = "#Script Python associé au manager de mode player\n\n# manager.startedsytems(\"\")\n# manager.startsystems(\"\")\n# manager.stopsystems(\"\")\n# manager.selectsystems(\"\")\n# manager.showsystems(\"\")\n# manager.hidesystems(\"\")\n# manager.numberofobjectscomeintocontact(\"\",\"myobject\")\n# manager.setstepnumbers(1)\n# manager.endstep(1)\n\n\nimport manager\n\n";
    string startpythonen = "#Python script for the player mode manager\n\n# manager.startedsystems(\"\")\n# manager.startsystems(\"\")\n# manager.stopsystems(\"\")\n# manager.selectsystems(\"\")\n# manager.showsystems(\"\")\n# manager.hidesystems(\"\")\n# manager.numberofobjectscomeintocontact(\"\",\"myobject\")\n# manager.setstepnumbers(1)\n# manager.endstep(1)\n\nimport manager\n\n";

    /// <summary>
    /// Set in Start and clone and cleared in the next FixedUpdate.
    /// </summary>
    private bool uidirty = true;
    /// <summary>
    /// One flag per entry of _imports: 0 means not imported since the last warm-up and 1 means
    /// imported.
    /// </summary>
    int[] importloaded = new int[1];
    private string[] _imports = {"manager"};
    public static ipython.keyword[] keywords = {
        new ipython.keyword { o = "manager.startedsystems",n="manager_startedsystems"},
        new ipython.keyword { o = "manager.startsystems",n="manager_startsystems"},
        new ipython.keyword { o = "manager.stopsystems",n="manager_stopsystems"},
        new ipython.keyword { o = "manager.selectsystems",n="manager_selectsystems"},
        new ipython.keyword { o = "manager.showsystems",n="manager_showsystems"},
        new ipython.keyword { o = "manager.hidesystems",n="manager_hidesystems"},
        new ipython.keyword { o = "manager.setstepnumbers",n="manager_setstepnumbers"},
        new ipython.keyword { o = "manager.endstep",n="manager_endstep"},
        new ipython.keyword { o = "manager.abort",n="manager_abort"},
        new ipython.keyword { o = "manager.numberofobjectscomeintocontact",n="manager_numberofobjectscomeintocontact"},
        new ipython.keyword { o = "manager.systemproperty",n="manager_systemproperty"}
    };

    /// <summary>
    /// Fetches sibling components and subscribes to the events each one offers. Any missing
    /// component is skipped, so its hooks simply never fire. Ends by applying the terminated state,
    /// so images and whenrun start hidden and run is false.
    /// </summary>
    void Start()
    {
        uidirty = true;

        IPY = this.gameObject.GetComponent<ipython>();
        INTER = this.gameObject.GetComponent<interpretor>();
        M = this.gameObject.GetComponent<msystem>();
        if(M)
        {
            M.getscratchblockandcats += this.ip_getscratchblocksandcats;
            M.externwarmupeevent += this.is_externwarmup;
            M.externterminateevent += this.is_externterminate;
            M.externload += this.load;
            M.externsave += this.save;
            M.externclone += this.clone;
        }
        if(INTER)
        {
            INTER.externcycleevent += this.is_externcycle;
            INTER.externvalueevent += this.is_externvalue;
            INTER.externbvalueevent += this.is_externbvalue;
            INTER.externdebuginfosevent += this.is_debuginfos;
        }
        if (IPY)
        {
            IPY.externgetpwords += this.ip_getpwords;
            IPY.externgetstartprog += this.ip_getstartprog;
            IPY.externgetimports += this.ip_getimports;
            IPY.externimportloaded += this.ip_importloaded;
            IPY.externaddpfunctions += this.ip_addpfunctions;
            IPY.externgetrkeywords += this.ip_getrkeywords;
        }
            is_externterminate();
    }
    void FixedUpdate()
    {
        if(uidirty)
        {
            uidirty = false;
        }
        if (run)
        {
            if (M.monitoredios)
            {
            }

            if (!manual)
            {
                if (M.monitoredios)
                {

                }
            }
            else
            {
                if (M.monitoredios)
                {

                }
            }
        }
    }
    /// <summary>
    /// Hides this object's renderer in player mode and shows it otherwise, checked every frame. A
    /// Renderer on the same GameObject is required.
    /// </summary>
    void Update()
    {
        if (talsaromain.playermode)
        {
            Renderer r = this.gameObject.GetComponent<Renderer>();
            r.enabled = false;
        }
        else
        {
            Renderer r = this.gameObject.GetComponent<Renderer>();
            r.enabled = true;
        }
    }
    /// <summary>
    /// Writes a single 0 through talsaromain.push and reports success.
    /// </summary>
    public bool save(ref byte[] buff)
    {
        talsaromain.push(ref buff, 0);
        return true;
    }
    public bool load(ref byte[] buff, ref int pos)
    {
        return true;
    }
    public void clone(msystem m)
    {
        uidirty = true;
        return;
    }
    /// <summary>
    /// Set by is_externwarmup and cleared by is_externterminate; FixedUpdate reads it.
    /// </summary>
    bool run = false;
    /// <summary>
    /// True after setmanual and false after setauto; is_externwarmup always resets it to auto.
    /// </summary>
    bool manual = false;

}
