/*
 * Serialises the scene's programmable systems into byte buffers, rebuilds scenes and programs from
 * those buffers, and starts, stops and resets the simulation. projecttobytes writes a versioned,
 * compressed record of the camera and every msystem. bytestoproject reads that record back field
 * by field in the same order, reading each field only when the stored version includes it, while
 * bytestoprogram swaps one block or Python program into matching objects. runsim, stopsim and
 * resetsim toggle Physics.autoSimulation and the run state of systems, interpreters and Python
 * components, and runsim can open a remote session through masterremoteconnect. The setobjecttab
 * helpers switch the object panel tabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RLD;
using TMPro;
using XenStudio.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public partial class talsaromain : MonoBehaviour
{
    /// <summary>
    /// Builds an uncompressed buffer holding the programs of systems the player may program: the
    /// five-byte header, a count, then for each such system an int length followed by that many
    /// bytes from programtobytes. A null programtobytes result is written as length 0 with no
    /// payload, so a reader can still step past it. Example: two eligible systems with 10-byte and
    /// null payloads give header, 2, 10, ten bytes, 0.
    /// </summary>
    public static byte[] solutiontobytes()
    {
        byte[] cbuff = new byte[5];

        cbuff[0] = 77;cbuff[1] = 83;cbuff[2] = 79;cbuff[3] = 49; cbuff[4] = 58; // MSO1,M = Talsaro,S = system file,O = one system, 1 = version 1

        // Both loops test the same condition over the same array, so the count pushed at 32 equals
        // the number of length-prefixed entries that follow.
        msystem[] list = FindObjectsOfType<msystem>();

        int droptask = 0;

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].playercanusepython || list[i].playercanusescratch)
            {
                droptask++;
            }
        }
        push(ref cbuff, droptask);

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].playercanusepython || list[i].playercanusescratch)
            {
                byte[] ztaskarray = programtobytes(list[i].gameObject);

                int len = 0;
                if (ztaskarray != null)
                {
                    len = ztaskarray.Length;

                    push(ref cbuff, len);

                    // Grows the buffer by the payload size and copies the payload into the new
                    // tail, directly after the length that push has just appended.
                    System.Array.Resize(ref cbuff, cbuff.Length + len);
                    System.Array.Copy(ztaskarray, 0, cbuff, cbuff.Length - len, len);
                }
                else
                {
                    push(ref cbuff, len);
                }
            }
        }

        return cbuff;
    }
    /// <summary>
    /// Uses the same layout as solutiontobytes, but writes payload entries only for systems whose
    /// displayname contains the "(REMOTE:" tag for this slot. Example: slot "2" matches "Arm
    /// (REMOTE:2)".
    /// </summary>
    public static byte[] solutiontobytesmultiuser(string slot)
    {
        byte[] cbuff = new byte[5];

        cbuff[0] = 77; cbuff[1] = 83; cbuff[2] = 79; cbuff[3] = 49; cbuff[4] = 58; // MSO1,M = Talsaro,S = system file,O = one system, 1 = version 1

        // The closing parenthesis in the search text keeps slot "1" from matching a name tagged
        // "(REMOTE:12)".
        string dn = "(REMOTE:" + slot + ")";
        msystem[] list = FindObjectsOfType<msystem>();

        int droptask = 0;

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].playercanusepython || list[i].playercanusescratch)
            {
                droptask++;
            }
        }
        push(ref cbuff, droptask);

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i].displayname.IndexOf(dn) < 0) continue;

            if (list[i].playercanusepython || list[i].playercanusescratch)
            {
                byte[] ztaskarray = programtobytes(list[i].gameObject);

                int len = 0;
                if (ztaskarray != null)
                {
                    len = ztaskarray.Length;

                    push(ref cbuff, len);

                    System.Array.Resize(ref cbuff, cbuff.Length + len);
                    System.Array.Copy(ztaskarray, 0, cbuff, cbuff.Length - len, len);
                }
                else
                {
                    push(ref cbuff, len);
                }
            }
        }

        return cbuff;
    }

    /// <summary>
    /// Writes the whole scene: the header, fileversion, the custom device and media id lists, the
    /// main camera pose, then one record per msystem, and compresses the result. The order of these
    /// pushes is the layout bytestoproject reads, so a new field must be added at the same point in
    /// both and gated there by a raised fileversion.
    /// </summary>
    public static byte[] projecttobytes()
    {
        byte[] cbuff = new byte[5];

        cbuff[0] = 77;cbuff[1] = 73; cbuff[2] = 82; cbuff[3] = 49; cbuff[4] = 58; // MIRx1,M = Talsaro,I = Project file,R =  version 1, 1 = version 1

        push(ref cbuff,fileversion);

        msystem[] list = FindObjectsOfType<msystem>();

        // Each id list is written as a count followed by its entries. bytestoproject reads them
        // back the same way for version 12 and later.
        List<int> customdeviceids = getcustomdevicesids();
        List<int> mediaids = getmediasids();

        push(ref cbuff, customdeviceids.Count);
        for (int i = 0; i < customdeviceids.Count; i++)
        {
            push(ref cbuff, customdeviceids[i]);
        }

        push(ref cbuff, mediaids.Count); // v12 Custom devices
        for (int i = 0; i < mediaids.Count; i++)
        {
            push(ref cbuff, mediaids[i]);
        }

        push(ref cbuff, Camera.main.transform.position);
        push(ref cbuff, Camera.main.transform.rotation);

        // list.Length is written before the loop, so the reader expects that many records. The
        // array comes from FindObjectsOfType<msystem>, so GetComponent<msystem> finds a component
        // on each object.
        push(ref cbuff, list.Length);
        if (list != null && list.Length > 0)
        {
            for (int i = 0; i < list.Length; i++)
            {
                // Strips the "(Clone)" suffix Unity adds to instantiated objects, so
                // "Robot(Clone)" is stored as "Robot" and can be matched against prefab names on
                // load.
                string n = list[i].gameObject.name;
                int id = n.IndexOf("(Clone)");
                if (id >= 0)
                {
                    n = n.Substring(0, id);
                }
                msystem ms = list[i].GetComponent<msystem>();
                if (ms)
                {
                    push(ref cbuff, n);
                    push(ref cbuff, ms.internalname);

                    push(ref cbuff, ms.ipos);
                    push(ref cbuff, ms.irot);
                    push(ref cbuff, ms.iscale);

                    push(ref cbuff, ms.imass);

                    push(ref cbuff, ms.isfriction);
                    push(ref cbuff, ms.idfriction);
                    push(ref cbuff, ms.ibouncing);

                    push(ref cbuff, ms.playercanusescratch);
                    push(ref cbuff, ms.playercanusepython);

                    push(ref cbuff, ms.playercanselect);
                    push(ref cbuff, ms.playercanattachcamera);

                    // -1 marks a built-in system. Any other value is the midevice id that
                    // bytestoproject uses to pick a loaded custom device instead of a prefab.
                    int customid = -1;// v12 Custom devices
                    midevice md = list[i].GetComponent<midevice>();
                    if (md)
                    {
                        customid = md.deviceid;
                    }
                    push(ref cbuff, customid);// v12 Custom devices


                    // Empty strings are still pushed when the object has no interpretor or
                    // ipython, so every record has the same field sequence.
                    string iSdata = "";
                    string pythonprogdata = "";

                    interpretor interpretor = list[i].GetComponent<interpretor>();
                    if (interpretor)
                    {
                        iseditor.iS_save(ref interpretor.myiS, ref iSdata);
                    }
                    ipython ipython = list[i].GetComponent<ipython>();
                    if (ipython)
                    {
                        pythonprogdata = ipython.prog;
                    }
                    push(ref cbuff, iSdata);
                    push(ref cbuff, pythonprogdata);

                    push(ref cbuff, ms.displayname); // v7

                    // ms.save appends the object's own data last. bytestoproject reads it back as
                    // an int length followed by that many bytes and keeps them in deferedload.
                    ms.save(ref cbuff); // v6 remote control
                }
            }
        }

        // Of the three builders here, only the project buffer is compressed; bytestoproject
        // decompresses before it checks the header.
        byte[] a = CompressString.StringCompressor.Compress(cbuff);

        return a;
    }

    /// <summary>
    /// Rebuilds a scene from a projecttobytes buffer. It returns 0 on success, -1 for a bad header,
    /// -100 for a version newer than fileversion, -1000 or -1001 for a licence refusal, and other
    /// negative codes for the field that failed to read. Fields are read in the writer's order,
    /// each only when the version includes it, so older files load with the defaults set at the top
    /// of the loop. With onlygetdependancies it returns after filling customdeviceids and mediaids.
    /// </summary>
    public static int bytestoproject(byte[] cbuff, ref List<int> customdeviceids, ref List<int> mediaids, bool onlygetdependancies = false)
    {
        byte[] a = CompressString.StringCompressor.Decompress(cbuff);

        if (a == null || a.Length < 5)
            return -1;
        if (a[0] != 77 || a[1] != 73 || a[2] != 82 || a[3] != 49)
            return -1;
        if (a[4] != 58) // :
            return -1;

        int version = 0;
        int currindx = 0;
        int objcount = 0;

        currindx = 5;

        if (!pop(ref a, ref currindx, ref version))
            return -2;

        if (version > fileversion)
            return -100;

        // For version 12 and later, the stored ids are appended to fresh lists from
        // getcustomdevicesids and getmediasids, and those lists replace the caller's lists through
        // the ref parameters.
        if (version >= 12) // v12 Custom devices
        {
            List<int> customdeviceids1 = getcustomdevicesids();
            List<int> mediaids1 = getmediasids();
            int nbcustom = 0;
            int nbmedia = 0;
            pop(ref a, ref currindx, ref nbcustom); for (int j = 0; j < nbcustom; j++) { int id = -1; pop(ref a, ref currindx, ref id); customdeviceids1.Add(id); }
            pop(ref a, ref currindx, ref nbmedia); for (int j = 0; j < nbmedia; j++) { int id = -1; pop(ref a, ref currindx, ref id); mediaids1.Add(id); }
            mediaids = mediaids1;
            customdeviceids = customdeviceids1;
        }

        // This early return lets a caller learn which custom devices and media a project needs
        // before anything is placed in the scene.
        if (onlygetdependancies) return 0;

        // The camera pose was added at version 8; for files before that, the main camera stays
        // where it is.
        if (version >= 8) // v8 position
        {
            Vector3 pos = new Vector3();
            Quaternion rot = new Quaternion();

            if (!pop(ref a, ref currindx, ref pos)) return -101;
            if (!pop(ref a, ref currindx, ref rot)) return -102;
            Camera.main.transform.position = pos;
            Camera.main.transform.rotation = rot;
        }

        if (!pop(ref a, ref currindx, ref objcount))
            return -3;

        for (int i = 0; i < objcount; i++)
        {
            int customid = -1; // v12 Custom devices
            string unity3dname = "";
            Vector3 pos = new Vector3();
            Quaternion rot = new Quaternion();
            Vector3 scale = new Vector3();
            float mass = 0;

            float sfriction = 0;
            float dfriction = 0;
            float bouncing = 0;

            // Permissions default to true, so files written before versions 9 to 11 load with
            // every player action allowed.
            bool canuseS = true;
            bool canuseP = true;
            bool canselect = true;
            bool cancameraattach = true;

            if (!pop(ref a, ref currindx, ref unity3dname))
            {
                return -4;
            }

            string internalname = "";
            if (version >= 7)
            {
                if (!pop(ref a, ref currindx, ref internalname))
                {
                    return -104;
                }
            }
            if (!pop(ref a, ref currindx, ref pos))
            {
                return -5;
            }
            if (!pop(ref a, ref currindx, ref rot))
            {
                return -6;
            }
            if (!pop(ref a, ref currindx, ref scale))
            {
                return -7;
            }
            if (!pop(ref a, ref currindx, ref mass))
            {
                return -8;
            }
            // Friction and bounciness were added at version 13. Older files keep 0 here and also
            // skip the collider update further down.
            if (version >= 13)
            {
                if (!pop(ref a, ref currindx, ref sfriction))
                {
                    return -113;
                }
                if (!pop(ref a, ref currindx, ref dfriction))
                {
                    return -114;
                }
                if (!pop(ref a, ref currindx, ref bouncing))
                {
                    return -115;
                }
            }
            if (version >= 9)
            {
                if (!pop(ref a, ref currindx, ref canuseS))
                {
                    return -108;
                }
                if (!pop(ref a, ref currindx, ref canuseP))
                {
                    return -109;
                }
            }
            if (version >= 10)
            {
                if (!pop(ref a, ref currindx, ref canselect))
                {
                    return -110;
                }
            }
            if (version >= 11)
            {
                if (!pop(ref a, ref currindx, ref cancameraattach))
                {
                    return -111;
                }
            }

            if (version >= 12) // v12 Custom devices
            {
                if (!pop(ref a, ref currindx, ref customid))
                {
                    return -112;
                }
            }

            string _s = "";
            string python = "";

            if (version >= 2)
            {
                if (!pop(ref a, ref currindx, ref _s)) // v2 interpreter
                {
                    return -9;
                }
            }

            if (version >= 3)
            {
                if (!pop(ref a, ref currindx, ref python)) // v2 python
                {
                    return -10;
                }
            }

            string displayname = "";
            if (version >= 4)
            {
                if (!pop(ref a, ref currindx, ref displayname)) // v4 display name
                {
                    return -11;
                }
            }

            // rtobj becomes the template to instantiate: a loaded custom device when customid is
            // set, otherwise a prefab found in the prefab libraries.
            GameObject rtobj = null;

            if (customid != -1)
            {
                // When the user status starts with "4" or "6", the text from its third character
                // on is a prefix that internalname must start with, ignoring case. Example: status
                // "4:ab" gives l = "ab", so "ABarm" passes, while "xyarm" or "a" shows the licence
                // message and the load stops with -1001.
                if ((login.talsarouserstatus.Substring(0, 1) == "4") || (login.talsarouserstatus.Substring(0, 1) == "6"))
                {
                    string l = login.talsarouserstatus.Substring(2);
                    if (internalname.Length < l.Length || (string.Compare(l, internalname.Substring(0, l.Length), StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        string msg = "Vous devez disposer d'une licence Standard ou Premium pour lire cette scène";
                        EasyMessageBox.Show(language.gettranslation(msg), null, null, null, false, null, "Ok", null, null, language.gettranslation("En savoir plus sur les versions"), () => { if (language.newlang == "fr") { Application.OpenURL("http://vendor.example?lang=fr"); } else { Application.OpenURL("http://vendor.example"); } }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None);
                        return -1001;
                    }
                }
                int n;
                // Finds the position of customid in customdeviceids and takes the same position in
                // loadedcustomdevices, so both lists must be in the same order; a position whose
                // loaded entry is missing or null is passed over. With no match the error is
                // logged and no object is created, but the record's trailing block is still
                // skipped below.
                for (n = 0; n < customdeviceids.Count; n++)
                {
                    if (customdeviceids[n] == customid && n < talsaromain.loadedcustomdevices.Count && talsaromain.loadedcustomdevices[n] != null) break;
                }
                if (n < customdeviceids.Count)
                {
                    rtobj = loadedcustomdevices[n]; // Custom System
                }
                else
                {
                    Debug.LogError("Can't find custom system: " + internalname+" : "+unity3dname);
                }
            }
            else
            {
	
                RTPrefab rt = null; // System
	            bool found = false;
	            // Older names stored in files are mapped to the current bilingual prefab names
	            // before the name match.
	            if (unity3dname == "strip") unity3dname = "[FR]Ruban[EN]Strip";
	            if (unity3dname == "Sphere") unity3dname = "[FR]Sphère[EN]Sphere";
	            if (unity3dname == "Start_Area") unity3dname = "[FR]Départ[EN]Start";
	            if (unity3dname == "line1") unity3dname = "[FR]Ligne d'arrivée[EN]Finishing line";
	            if (unity3dname == "manager") unity3dname = "Manager";

                // From version 7 on, prefabs are matched by msystem internalname; before that, by
                // Unity prefab name. Setting libIndex to NumLibs and breaking exits both loops at
                // the first match. _LibIndex selects which library Lib returns, and it stays
                // changed after the search.
                for (int libIndex = 0; libIndex < RTPrefabLibDb.Get.NumLibs; libIndex++)
                {
                    RTPrefabLibDb.Get._LibIndex = libIndex;
                    for (int prefIndex = 0; prefIndex < RTPrefabLibDb.Get.Lib.NumPrefabs; prefIndex++)
                    {
                        rt = RTPrefabLibDb.Get.Lib.GetPrefab(prefIndex);

                        if (version >= 7)
                        {
                            msystem ms = rt.UnityPrefab.GetComponent<msystem>();
                            if (ms)
                            {
                                if (ms.internalname == internalname)
                                {
                                    libIndex = RTPrefabLibDb.Get.NumLibs;
                                    found = true;
                                    rtobj = rt.UnityPrefab;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            string rtname = rt.UnityPrefab.name;
                            if (rtname == unity3dname)
                            {
                                libIndex = RTPrefabLibDb.Get.NumLibs;
                                rtobj = rt.UnityPrefab;
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (found == false)
                {
                    Debug.LogError("Can't find system: " + internalname + " : " + unity3dname);
                }
                else
                {
                    // Applies the same prefix licence rule as for custom devices, but systems
                    // marked isglobal skip the check. A refusal returns -1000.
                    if ((login.talsarouserstatus.Substring(0, 1) == "4") || (login.talsarouserstatus.Substring(0, 1) == "6"))
                    {
                        string l = login.talsarouserstatus.Substring(2);
                        msystem m = rtobj.GetComponent<msystem>();
                        if (m && !m.isglobal)
                            if (m.internalname.Length < l.Length || (string.Compare(l, m.internalname.Substring(0, l.Length), StringComparison.OrdinalIgnoreCase) != 0))
                        {
                            string msg = "Vous devez disposer d'une licence Standard ou Premium pour lire cette scène";
                            EasyMessageBox.Show(language.gettranslation(msg), null, null, null, false, null, "Ok", null, null, language.gettranslation("En savoir plus sur les versions"), () => { if (language.newlang == "fr") { Application.OpenURL("http://vendor.example?lang=fr"); } else { Application.OpenURL("http://vendor.example"); } }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None);
                            return -1000;
                        }
                    }
                }
            }

            // When no template was found, the else branch for version 6 and later still reads and
            // skips the object's trailing block, keeping currindx on the next record.
            if (rtobj != null)
            {
                // The object is instantiated at the stored position and rotation; scale, mass and
                // the other stored values are applied afterwards.
                GameObject obj = GameObject.Instantiate(rtobj, pos, rot);
                if (obj)
                {
	                if (customid != -1)
	                {
                        // Custom devices get their msystem at load time, with internalname taken
                        // from midevice.devicename. The mini console and its TMP_InputField are
                        // taken from child 1 and that child's first child, but only when the
                        // hierarchy has them.
                        msystem msx = obj.AddComponent<msystem>();
                        midevice md = obj.GetComponent<midevice>();
                        msx.internalname = md.devicename;
                        if (md.gameObject.transform.childCount >= 2 && md.gameObject.transform.GetChild(1).transform.childCount >= 1)
                        {
                            msx.miniconsole = md.gameObject.transform.GetChild(1).gameObject;
                            msx.console = md.gameObject.transform.GetChild(1).transform.GetChild(0).gameObject.GetComponentInChildren<TMPro.TMP_InputField>();
                        }
                    }

                    obj.transform.localScale = new Vector3(scale.x, scale.y, scale.z);

                    Rigidbody rb = obj.GetComponent<Rigidbody>();
                    if (rb)
                    {
                        rb.mass = mass;
                    }
                    else
                    {
                        // RB missing catastrophic level 11
                    }

                    if (version >= 13)
                    {
                        Collider cl=obj.GetComponent<Collider>();

                        if (cl && cl.material)
                        {
                            cl.material.staticFriction = sfriction;
                            cl.material.dynamicFriction = dfriction;
                            cl.material.bounciness = bouncing;
                        }
                    }

                    interpretor interpretor = obj.GetComponent<interpretor>();
                    if (interpretor)
                    {
                        interpretor.is_initprog();
                        // The object is passed to iS_load only for version 5 files and later;
                        // older files pass null. pleaseinvalidate is then raised by one plus the
                        // number of loaded _iSis entries.
                        iseditor.iS_load((version >= 5 ? obj : null), ref interpretor.myiS, _s);
                        display.pleaseinvalidate += 1 + interpretor.myiS._iSis.Count;
                    }
                    ipython ipython = obj.GetComponent<ipython>();
                    if (ipython)
                    {
                        ipython.prog = python;
                    }
                    msystem ms = obj.GetComponent<msystem>();
                    if (ms)
                    {
                        ms.playercanusepython = canuseP;
                        ms.playercanusescratch = canuseS;
                        ms.playercanselect = canselect;
                        ms.playercanattachcamera = cancameraattach;
                        ms.displayname = displayname;
                    }
                    if (version >= 6)
                    {
                        int tasksize = 0;

                        // tasksize is checked against the bytes left, so the copy cannot run past
                        // the buffer. The block is kept in ms.deferedload rather than applied
                        // here.
                        if (!pop(ref a, ref currindx, ref tasksize) || tasksize > a.Length - currindx)
                        {
                            return -12;
                        }
                        if (tasksize > 0)
                        {
                            ms.deferedload = new byte[tasksize];
                            System.Array.Copy(a, currindx, ms.deferedload, 0, tasksize);
                            currindx += tasksize;
                        }
                    }
                } 
            }
            else if (version >= 6)
            {
                int tasksize = 0;

                if (!pop(ref a, ref currindx, ref tasksize) || tasksize > a.Length - currindx)
                {
                    return -12;
                }
                currindx += tasksize;
            }
        }

        return 0;
    }

    /// <summary>
    /// Loads one program into each object in o that has interpretor, ipython and msystem and whose
    /// internalname equals the stored objname. The header differs from the project header in its
    /// fourth byte, and the version is checked against progfileversion. type 0 carries block
    /// program data and type 1 Python source; any other type reads nothing more and returns 0, as
    /// does a buffer that matches no object.
    /// </summary>
    public static int bytestoprogram(byte[] cbuff, List<GameObject> o)
    {
        byte[] a = CompressString.StringCompressor.Decompress(cbuff);

        if (a == null || a.Length < 5)
            return -1;
        if (a[0] != 77 || a[1] != 73 || a[2] != 82 || a[3] != 50)
            return -1;
        if (a[4] != 58) // :
            return -1;

        int version = 0;
        int currindx = 0;

        currindx = 5;
        if (!pop(ref a, ref currindx, ref version))
            return -2;

        if (version > progfileversion)
            return -100;

        string objname = "";
        if (!pop(ref a, ref currindx, ref objname))
        {
            return -6;
        }

        string _s = "";
        string python = "";
        int type = 0;

        if (!pop(ref a, ref currindx, ref type)) // v2 type
        {
            return -3;
        }
        if (type == 0)
        {
            if (!pop(ref a, ref currindx, ref _s)) // v2 interpreter
            {
                return -4;
            }

            for (int i = 0; i < o.Count; i++)
            {
                interpretor interpretor = o[i].GetComponent<interpretor>();
                ipython ipython = o[i].GetComponent<ipython>();
                msystem mm = o[i].GetComponent<msystem>();

                if (interpretor != null && ipython != null && mm != null && objname == mm.internalname)
                {
                    // While the simulation runs, the components are stopped before the program is
                    // replaced and restarted afterwards, so a new program takes effect live. When
                    // the simulation is paused, the program is only loaded.
                    if (Physics.autoSimulation)
                    {
                        ipython.stop();
                        interpretor.stop();
                        mm.stop();
                    }
                    // Loading a block program clears the Python program, and loading Python clears
                    // the block program, so an object keeps one kind of program.
                    ipython.prog = "";

                    interpretor.myiS._iSis = null;
                    interpretor.myiS._iVis = null;
                    interpretor.is_initprog();
                    iseditor.iS_load(o[i], ref interpretor.myiS, _s);

                    if (Physics.autoSimulation)
                    {
                        mm.run();
                        if (interpretor.hasprogram())
                        {
                            interpretor.run();
                        }
                    }
                }
            }
        }
        if (type == 1)
        {
            if (!pop(ref a, ref currindx, ref python)) // v2 python
            {
                return -5;
            }

            for (int i = 0; i < o.Count; i++)
            {
                interpretor interpretor = o[i].GetComponent<interpretor>();
                ipython ipython = o[i].GetComponent<ipython>();
                msystem mm = o[i].GetComponent<msystem>();

                if (interpretor != null && ipython != null && mm != null && objname == mm.internalname)
                {
                        // For Python, the components are stopped whether or not the simulation
                        // runs, and they restart only when it is running.
                        ipython.stop();
                        interpretor.stop();

                        interpretor.myiS._iSis = null;
                        interpretor.myiS._iVis = null;
                        interpretor.is_initprog();

                        ipython.prog = python;

                    if (Physics.autoSimulation)
                    {
                        mm.run();
                        if (ipython.hasprogram())
                        {
                            ipython.run();
                        }
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Starts a hosting session. url may hold two parts joined by '*': the part before becomes
    /// remoteserver and the part after, if present, is passed to createremotesession, while without
    /// '*' the whole string is passed. Example: "host*path" sets remoteserver "host" and sends
    /// "path". The session is refused with a message unless talsarouserstatus is "2" and
    /// talsaromainuserstatus is empty.
    /// </summary>
    public void masterremoteconnect(int nremote,string url)
    {
        if (url == null || url.Length == 0)
        {
            EasyMessageBox.Show(language.gettranslation("URL non valide"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None);
            return;
        }

        string[] args = url.Split('*');
        remoteserver = args[0];

        if (login.talsarouserstatus != "2" || login.talsaromainuserstatus != "")
        {
            string msg = "Vous devez disposer d'une licence Premium pour activer le mode multi utilisateurs en ligne";
            EasyMessageBox.Show(language.gettranslation(msg), null, null, null, false, null, "Ok", null, null, language.gettranslation("En savoir plus sur les versions"), () => { if (language.newlang == "fr") { Application.OpenURL("http://vendor.example?lang=fr"); } else { Application.OpenURL("http://vendor.example"); } }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None);
            return;
        }

        // The current scene is serialised with projecttobytes and sent as the session's initial
        // content. isremotesession and gnremote are set only when that buffer exists.
        byte[] b = projecttobytes();
        if (b != null)
        {
            isremotesession = 1;
            if (args.Length > 1)
            {
                url = args[1];
            }
            xyz.createremotesession(url, b);
            gnremote = nremote;
        }            
    }

    /// <summary>
    /// Acts only when the simulation is stopped. In editor mode it scans systems for a "(REMOTE:n)"
    /// tag to fill the remote client tables, and asks for a server URL when any tag is found. It
    /// then plays subsystems and sets globalrun. Unless this is a multi-user client, it also turns
    /// physics on and runs every msystem, interpreter and Python program.
    /// </summary>
    public void runsim()
    {
        if (Physics.autoSimulation == false)
        {
            isremotesession = 0;

            msubsystem[] list;

            int i;
            if (!playermode)
            {
                remotems = FindObjectsOfType<msystem>();
                // These arrays run in parallel to remotems: entry i holds the client slot, display
                // name, status and change flag for remotems[i].
                remotemsclients = new int[remotems.Length];
                remotemsdisplayname = new string[remotems.Length];
                remotemsstatus = new int[remotems.Length];
                remotemsprogchanged = new int[remotems.Length];
                int nremote = 0;

                for (i = 0; i < remotems.Length; i++)
                {
                    remotems[i].remotenum = -1;

                    remotemsclients[i] = -1;
                    remotemsstatus[i] = 0;
                    remotemsdisplayname[i] = "";

                    // Example: displayname "Arm (REMOTE:3)" leaves "3)", whose leading digits are
                    // "3", so x is 3, the system gets remotenum 2 and nremote becomes at least 3.
                    // A tag without digits, or a number outside 1 to maxremoteclient, leaves
                    // remotenum at -1.
                    int pos = remotems[i].displayname.IndexOf("(REMOTE:");
                    if (pos >= 0)
                    {
                        string n = remotems[i].displayname.Substring(pos + 8);
                        int j = 0;
                        while (j < n.Length && n[j] >= '0' && n[j] <= '9') j++;
                        n = n.Substring(0, j);

                        int x = -1;
                        int.TryParse(n, out x);
                        if (x > 0 && x <= maxremoteclient)
                        {
                            remotems[i].remotenum = x - 1;
                            remotemsclients[i] = x - 1;
                            nremote = Math.Max(nremote, x);
                        }
                    }
                }

                if (nremote > 0)
                {
                    // An empty answer is replaced by the fixed local address in the lambda before
                    // masterremoteconnect is called.
                    EasyMessageBox.Show(language.gettranslation("Entrez l'URL du serveur (serveur local si vide) :"), null, null, null, false, null, "OK", null, null, "Annuler", null, null, null, null, null, null, false, language.gettranslation("URL"), null, (x1, x2) => { string url = x1; string dummy = x2; if (url == null || url.Length == 0) { url = "127.0.0.1"; }; masterremoteconnect(nremote, url); }, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None);
                }
            }

            list = FindObjectsOfType<msubsystem>();

            for (i = 0; i < list.Length; i++)
            {
                list[i].play();
            }

            iscratch.drawruncount = 0;

            progdropdownobj.SetActive(false);

            globalrun = true;

            refreshpanelobject(selectedObjects);

            // A multi-user client leaves physics off and skips the local run loop below.
            if (multiuserclientsessionid == null || multiuserclientsessionid.Length == 0)
            {
                Physics.autoSimulation = true;
            }

            Stop.image.sprite = Stop0;
            Run.image.sprite = Run1;

            GameObject[] os = FindObjectsOfType<GameObject>();

            // Copies the open Python editor text into the selected object's program, so unsaved
            // edits are what runs.
            if (inpythonedit)
            {
                ipython pp = saveselectedObjects[0].GetComponent<ipython>();
                if (pp)
                {
                    pp.prog = pythoneditor.pythonprog.text;
                    pp.pythonprog = pythoneditor.pythonprog;
                }
            }

            if (multiuserclientsessionid == null || multiuserclientsessionid.Length == 0)
            {
                for (i = 0; i < os.Length; i++)
                {
                    msystem mm = os[i].GetComponent<msystem>();
                    if (mm)
                    {
                        mm.run();
                    }
                    interpretor interpretor = os[i].GetComponent<interpretor>();
                    if (interpretor != null && interpretor.hasprogram())
                    {
                        interpretor.run();
                    }
                    ipython ipython = os[i].GetComponent<ipython>();
                    if (ipython != null && ipython.hasprogram())
                    {
                        ipython.run();
                    }
                }
            }
        }

        // This is set even when the simulation was already running.
        pleaserefreshpanelobject = 10;
     }
    /// <summary>
    /// Stops everything runsim started: subsystems, globalrun and physics. It then stops each
    /// msystem and closes its mini console, stops each interpreter, and stops each Python component
    /// that has a program.
    /// </summary>
    public void stopsim()
    {
        msubsystem[] list = FindObjectsOfType<msubsystem>();

        for (int i = 0; i < list.Length; i++)
        {
            list[i].stop();
        }

        globalrun = false;
        Physics.autoSimulation = false;

        Stop.image.sprite = Stop1;
        Run.image.sprite = Run0;
        GameObject[] os = FindObjectsOfType<GameObject>();

        refreshpanelobject(selectedObjects);

        for (int i = 0; i < os.Length; i++)
        {
            msystem mm = os[i].GetComponent<msystem>();
            if (mm)
            {
                mm.stop();
                mm.closeminisconsole();
            }
            interpretor interpretor = os[i].GetComponent<interpretor>();
            if (interpretor)
            {
                interpretor.stop();
            }
            ipython ipython = os[i].GetComponent<ipython>();
            if (ipython != null && ipython.hasprogram())
            {
                ipython.stop();
            }
        }

        pleaserefreshpanelobject = 10;
    }
    /// <summary>
    /// Resets each msystem, then restores object transforms with restoreobjstransform. The toolbox
    /// is refreshed only when exactly one object is selected, and physics and run state are left
    /// unchanged.
    /// </summary>
    public void resetsim()
    {
        
        GameObject[] os = FindObjectsOfType<GameObject>();

        refreshpanelobject(selectedObjects);

        for (int i = 0; i < os.Length; i++)
        {
            msystem mm = os[i].GetComponent<msystem>();

            if (mm)
            {
                mm.reset();
            }
        }

        restoreobjstransform();

        if (selectedObjects.Count == 1)
        {
            refreshobjecttoolbox(selectedObjects[0]);
        }
    }

    /// <summary>
    /// Shows only the tab at pos and hides the others. The selected tab's button background becomes
    /// a translucent grey and the others an opaque light grey. objecttabsbuttons must have at least
    /// as many entries as objecttabs.
    /// </summary>
    public void setobjecttab(int pos)
    {
        for(int i = 0; i < objecttabs.Length; i++)
        {
            objecttabs[i].SetActive(i == pos ? true : false);

            objecttabsbuttons[i].gameObject.transform.parent.gameObject.GetComponent<Image>().color = ( i == pos ? new Color32(128, 128, 128, 32) : new Color32(195, 195, 195, 255));
        }
    }
    /// <summary>
    /// Tab indexes used by these helpers: 0 transform, 1 physics, 2 label, 3 ios, 4 player mode.
    /// </summary>
    public void setphysictab()
    {
        setobjecttab(1);
    }

    public void setlabeltab()
    {
        setobjecttab(2);
    }

    public void settransformtab()
    {
        setobjecttab(0);
    }

    public void setiostab()
    {
        setobjecttab(3);
    }

    public void setplayermodetab()
    {
        setobjecttab(4);
    }
}
