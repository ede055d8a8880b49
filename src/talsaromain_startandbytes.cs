/*
 * Edits a single selected system through numeric toolbox fields, hooks the editor's selection,
 * gizmo and prefab events at startup, and packs system programs into byte buffers or unpacks them.
 * refreshobjecttoolbox fills the fields from an object and raises dontgetfromotb while it writes
 * them, so refreshobjectfromtoolbox, which reads the same fields back onto the object, does
 * nothing during that refresh. Start must run before the toolbox is used, because it builds
 * customCulture, which every parse and format here depends on. The push/pop overloads add to or
 * read from a byte array at a moving position. programtobytes and the bytestosolution pair build
 * on that same layout.
 */
using System;
using System.Globalization;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using RLD;
using CompressString;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using XenStudio.UI;
using XenStudio;
using System.Text;

public partial class talsaromain : MonoBehaviour
{
    public void refreshobjectfromtoolbox()
    {
        // Skipped while refreshobjecttoolbox is writing the fields, so values written out are not
        // read straight back.
        if (dontgetfromotb == true) return;
        if (selectedObjects.Count != 1) return;
        
        Vector3 newpos = new Vector3(0, 0, 0);

        // float.TryParse sets the output to 0 when parsing fails, so an empty or invalid field
        // moves that axis to 0 rather than leaving it unchanged.
        float.TryParse(tooloboxtransformsif[0].text, NumberStyles.Float, customCulture, out newpos.x);
        // fromdist turns the typed value back into a local position, the reverse of the todist
        // call used when the field is filled.
        newpos.x = fromdist(newpos.x);
        float.TryParse(tooloboxtransformsif[1].text, NumberStyles.Float, customCulture, out newpos.y);
        newpos.y = fromdist(newpos.y);
        float.TryParse(tooloboxtransformsif[2].text, NumberStyles.Float, customCulture, out newpos.z);
        newpos.z = fromdist(newpos.z);

        selectedObjects[0].transform.localPosition = newpos;

        // The same vector is reused for the Euler angles in degrees (fields 3-5), then for the
        // scale (fields 6-8).
        float.TryParse(tooloboxtransformsif[3].text, NumberStyles.Float, customCulture, out newpos.x);
        float.TryParse(tooloboxtransformsif[4].text, NumberStyles.Float, customCulture, out newpos.y);
        float.TryParse(tooloboxtransformsif[5].text, NumberStyles.Float, customCulture, out newpos.z);

        selectedObjects[0].transform.localRotation = Quaternion.Euler(newpos);

        float.TryParse(tooloboxtransformsif[6].text, NumberStyles.Float, customCulture, out newpos.x);
        float.TryParse(tooloboxtransformsif[7].text, NumberStyles.Float, customCulture, out newpos.y);
        float.TryParse(tooloboxtransformsif[8].text, NumberStyles.Float, customCulture, out newpos.z);

        msystem xyz = selectedObjects[0].GetComponent<msystem>();

        if (xyz)
        {
            // Scale is applied only to systems that allow it. For others, fields 6-8 are parsed
            // but ignored.
            if (xyz.cansetscale == true)
            {
                selectedObjects[0].transform.localScale = newpos;
            }
        }

        Vector3 envcubesize = new Vector3(0, 0, 0);

        Renderer renderer = selectedObjects[0].GetComponent<Renderer>();

        if (renderer)
        {
            // renderer.bounds is an axis-aligned box in world space. Clearing the rotation for a
            // moment makes its size follow the object's own extents, not the box around the
            // rotated shape. The rotation is put back right after.
            Quaternion objectRotation = selectedObjects[0].transform.rotation;
            selectedObjects[0].transform.rotation = Quaternion.identity;
            
            envcubesize = renderer.bounds.size;

            selectedObjects[0].transform.rotation = objectRotation;
        }

        // Fields 9-11 show the measured size read-only. With no Renderer they show 0.0000.
        tooloboxtransformsif[9].text = todist(envcubesize.x).ToString("0.0000", customCulture);
        tooloboxtransformsif[10].text = todist(envcubesize.y).ToString("0.0000", customCulture);
        tooloboxtransformsif[11].text = todist(envcubesize.z).ToString("0.0000", customCulture);

        
        // With physics paused (edit mode), the edit becomes the system's new initial state and is
        // recorded as a scene change.
        if (Physics.autoSimulation == false)
        {
            msystem mlmsys = selectedObjects[0].GetComponent<msystem>();
            if (mlmsys)
            {
                setchanged();
                mlmsys.saveinitial();
            }
        }

    }
    /// <summary>
    /// Returns early for objects without an msystem, leaving the fields as they were.
    /// </summary>
    void refreshobjecttoolbox(GameObject o)
    {
        msystem xyz = o.GetComponent<msystem>();
        if (!xyz) return;

        // Holds refreshobjectfromtoolbox off until the last field is written. Without this,
        // writing field 0 could push half-updated values back onto the object.
        dontgetfromotb = true;

        tooloboxtransformsif[0].text = todist(o.transform.localPosition.x).ToString("0.0000", customCulture) ;
        tooloboxtransformsif[1].text = todist(o.transform.localPosition.y).ToString("0.0000", customCulture);
        tooloboxtransformsif[2].text = todist(o.transform.localPosition.z).ToString("0.0000", customCulture);

        // eulerAngles gives each angle in the 0 to 360 range, so -90 is shown as 270.0000.
        tooloboxtransformsif[3].text = (o.transform.localRotation.eulerAngles.x).ToString("0.0000", customCulture);
        tooloboxtransformsif[4].text = (o.transform.localRotation.eulerAngles.y).ToString("0.0000", customCulture);
        tooloboxtransformsif[5].text = (o.transform.localRotation.eulerAngles.z).ToString("0.0000", customCulture);

        // The scale row and the size row (fields 9-11) are hidden for systems that cannot be
        // scaled.
        if (xyz.cansetscale == true)
        {
            tooloboxtransformsif[6].transform.parent.gameObject.SetActive(true);
            tooloboxtransformsif[6].text = o.transform.localScale.x.ToString("0.0000", customCulture);
            tooloboxtransformsif[7].text = o.transform.localScale.y.ToString("0.0000", customCulture);
            tooloboxtransformsif[8].text = o.transform.localScale.z.ToString("0.0000", customCulture);
        }   
        else
        {
            tooloboxtransformsif[6].transform.parent.gameObject.SetActive(false);
        }

        Vector3 envcubesize = new Vector3(0, 0, 0);

        Renderer renderer = o.GetComponent<Renderer>();

        if (renderer)
        {
            Quaternion objectRotation = o.transform.rotation;
            o.transform.rotation = Quaternion.identity;
            envcubesize = renderer.bounds.size;
            o.transform.rotation = objectRotation;
        }


        if (xyz.cansetscale == true)
        {
            tooloboxtransformsif[9].transform.parent.gameObject.SetActive(true);
            tooloboxtransformsif[9].text = todist(envcubesize.x).ToString("0.0000", customCulture);
            tooloboxtransformsif[10].text = todist(envcubesize.y).ToString("0.0000", customCulture);
            tooloboxtransformsif[11].text = todist(envcubesize.z).ToString("0.0000", customCulture);
        }
        else
        {
            tooloboxtransformsif[9].transform.parent.gameObject.SetActive(false);
        }        

        Collider rbcol = o.GetComponent<Collider>();
        float rbmass = 0;
        Rigidbody rb = o.GetComponent<Rigidbody>();
        if (rb)
        {
            rbmass = rb.mass;
        }
        
        // The physic material row appears only if the system allows it and has a Collider with a
        // material. The mass row depends only on cansetmass and shows 0 when there is no
        // Rigidbody.
        if ((xyz.cansetphysmat == true) && (rbcol != null) && (rbcol.material != null))
        {
            tooloboxphysicsif[1].transform.parent.gameObject.SetActive(true);
            tooloboxphysicsif[1].text = rbcol.material.staticFriction.ToString("0.0000", customCulture);
            tooloboxphysicsif[2].text = rbcol.material.dynamicFriction.ToString("0.0000", customCulture);
            tooloboxphysicsif[3].text = rbcol.material.bounciness.ToString("0.0000", customCulture);
        } else
        {
            tooloboxphysicsif[1].transform.parent.gameObject.SetActive(false);
        }

        if (xyz.cansetmass == true)
        {
            tooloboxphysicsif[0].transform.parent.gameObject.SetActive(true);

            tooloboxphysicsif[0].text = tomass(rbmass).ToString("0.0000", customCulture);
        } else
        {
            tooloboxphysicsif[0].transform.parent.gameObject.SetActive(false);
        }

        String dn = "";

        dn = xyz.displayname;

        tooloboxlabelsif[0].text = dn;

        // The two scripting toggles follow the interpretor and ipython components of
        // selectedObjects[0], not of o. A toggle is hidden and forced off when its component is
        // absent.
        interpretor scor = selectedObjects[0].GetComponent<interpretor>();
        ipython pyt = selectedObjects[0].GetComponent<ipython>();

        tooloboxplayermodetg[0].gameObject.SetActive(scor != null);
        tooloboxplayermodetg[1].gameObject.SetActive(pyt != null);

        tooloboxplayermodetg[0].isOn = (scor != null) ? xyz.playercanusescratch : false;
        tooloboxplayermodetg[1].isOn = (pyt != null) ? xyz.playercanusepython : false;
        tooloboxplayermodetg[2].isOn = xyz.playercanselect;
        tooloboxplayermodetg[3].isOn = xyz.playercanattachcamera;

        dontgetfromotb = false;
    }

    private void Awake()
    {
    }

    /// <summary>
    /// Does nothing in player mode. Otherwise it flags the scene as modified and pushes an undo
    /// step.
    /// </summary>
    public void setchanged()
    {
        if (playermode) return;
        scenechanged = true;
        pushundo();
    }

    /// <summary>
    /// Records an undo step before the prefab appears, so the spawn can be undone.
    /// </summary>
    void prefabbeforespawned(RTPrefab prefab, GameObject spawnedObject)
    {
        setchanged();
    }
    void prefabspawned(RTPrefab prefab, GameObject spawnedObject)
    {
        msystem xyz = spawnedObject.GetComponent<msystem>();

        // A spawned object without an msystem is handed to MIS.spawn. A negative result discards
        // it. Otherwise it is kept in pleasespawn at the origin while it loads, and the method
        // returns before the naming below.
        if (!xyz)
        {
            if (MIS.spawn(spawnedObject) < 0)
            {
                Destroy(spawnedObject);

                return;
            }

            pleasespawn = spawnedObject;

            showmsg(msgs[MSG_LOADING], 120.0f, language.gettranslation("Chargement du système"));

            spawnedObject.transform.position = new Vector3(0, 0, 0);
            // The nonzero pleasefittoview value asks for the view to be refitted.
            pleasefittoview = 10;
        }

        if (!xyz) return;

        int alreadyinstance = 0;

        // The count includes the new object itself. With two existing systems named "pump", the
        // new one becomes "pump#3". The first one spawned is "pump#1".
        msystem[] allo = FindObjectsOfType<msystem>();

        for (int i = 0; i < allo.Length; i++)
        {
            if (allo[i].internalname == xyz.internalname) alreadyinstance++;
        }

        xyz.displayname = xyz.internalname + "#" + alreadyinstance.ToString();

        if (globalrun == true)
        {
            xyz.pleaserun = true;
        }

        float high = xyz.defaulthigh;

        // Places the system at its own default height above the origin.
        spawnedObject.transform.position = new Vector3(0, high, 0);
        pleasefittoview = 10;

        // For user statuses starting with 4 or 6, the text from index 2 onward is an author
        // prefix. A non-global system is kept only if its internalname starts with that prefix,
        // ignoring case. For example, with status "4_ab", "AbPump" is kept and "Pump" is removed.
        // The status must be at least one character long for Substring(0, 1).
        if ((login.talsarouserstatus.Substring(0, 1) == "4") || (login.talsarouserstatus.Substring(0, 1) == "6"))
        {
            string authoruser = login.talsarouserstatus.Substring(2);
            msystem mssys = spawnedObject.GetComponent<msystem>();

            if (mssys != null)
            {
                if (!mssys.isglobal)
                {
                    if ((xyz.internalname.Length < authoruser.Length) || (String.Compare(authoruser, xyz.internalname.Substring(0, authoruser.Length), StringComparison.OrdinalIgnoreCase) != 0))
                    {

                        // Selection is cleared before Destroy so nothing keeps a reference to the
                        // removed object.
                        OnSelectionChanged(null);

                        selectedObjects = new List<GameObject>();

                        Destroy(spawnedObject);

                        EasyMessageBox.Show(
                            language.gettranslation("Vous devez disposer d'une licence Standard ou Premium pour accéder à ce système"),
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
                                {
                                    Application.OpenURL("http://www.product.example?lang=fr");
                                }
                                else
                                {
                                    Application.OpenURL("http://www.product.example");
                                }
                            },
                            null,
                            null,
                            null,
                            null,
                            null, false,
                            null,
                            null,
                            null,
                            Buttons.Button1,
                            InAnimationTypes.Popup,
                            null,
                            null,
                            OutAnimationTypes.None,
                            null,
                            MessageLayout.Horizontal,
                            MultipleCallBehaviours.ShowNewInstance,
                            DragTypes.TitleOnly,
                            0
    );

                    }
                }
            }
        }

        OnSelectionChanged(null);
    }

    /// <summary>
    /// Runs when a selection manipulation ends. With physics paused, each moved system saves its
    /// new pose as the initial state, and each one also calls setchanged.
    /// </summary>
    public void endsnap(ObjectSelectionManipSession session)
    {
        if (Physics.autoSimulation == false)
        {
            for (int sNum = 0; sNum < selectedObjects.Count; sNum++)
            {
                msystem mlmsys = selectedObjects[sNum].GetComponent<msystem>();
                if (mlmsys)
                {
                    setchanged();
                    mlmsys.saveinitial();
                }
            }
        }
    }

    void Start()
    {
        notfirst = false;
        remoteclientnotfirst = false;

        refreshunitselector();

        remotenotfirst = false;
        waitformultiusersessionconnection = false;

        multiuserclientconnected = 0;
        selectedObjects = new List<GameObject>();

        // Mode 1 is player mode: the edit toolbox stays hidden and setplayermode is applied at the
        // end of Start.
        if (talsaromainmenu.mode != 1)
        {
            edittoolbox.SetActive(true);
        }

        if (talsaromainmenu.mode == 1)
        {
            if (talsaromainmenu.multiusercode.Length > 0)
            {
                String decryptedsid = "";


                xyz.DecryptString(talsaromainmenu.multiusercode, ref decryptedsid);

                // A valid decrypted code starts with "=". The rest is the session id, so "=x1"
                // connects to session "x1".
                if ((decryptedsid.Length == 0) || (decryptedsid.Substring(0,1) != "="))
                {
                    EasyMessageBox.Show(
language.gettranslation("Code de session multi utilisateurs non valide"),
null,
null,
null,
false,
null,
"OK",
null,
null,
null,
null,
null,
null,
null,
null,
null, false,
null,
null,
null,
XenStudio.UI.Buttons.Button1,
InAnimationTypes.Popup,
null,
null,
OutAnimationTypes.None,
null,
MessageLayout.Horizontal,
MultipleCallBehaviours.ShowNewInstance,
DragTypes.TitleOnly,
0
);
                } else
                {
                    multiuserclientsessionid = decryptedsid.Substring(1);
                    if ((talsaromainmenu.multiuserdisplayname == null) || (talsaromainmenu.multiuserdisplayname.Length == 0))
                    {
                        // A random alias is used when none was entered.
                        talsaromainmenu.multiuserdisplayname = mainscript.randomstring();
                    }

                    xyz.conncettoremotesession(multiuserclientsessionid, talsaromainmenu.multiuserdisplayname);
                    multiuseraliasinputtext.text = talsaromainmenu.multiuserdisplayname;
                    waitformultiusersessionconnection = true;

                    showmsg(msgs[MSG_LOADING], 120.0f, language.gettranslation("Connexion à la session multi utilisateurs et chargement de la scène"));
                }
                // The code is cleared after one use, whether or not it was valid.
                talsaromainmenu.multiusercode = "";
            }
        }

        colorpicker.SetActive(true);

        licenseinfo.text = (login.talsarofullname == "") ? login.talsarousername : login.talsarofullname;

        ObjectSelectionManipSessionEndHandler OMSKH;

        OMSKH = new ObjectSelectionManipSessionEndHandler(endsnap);
        MonoSingleton<RTObjectSelection>.Get.ManipSessionEnd += OMSKH;


        PrefabLibDbPrefabSpawnedHander PLDSH;

        PLDSH = new PrefabLibDbPrefabSpawnedHander(prefabspawned);
        MonoSingleton<RTPrefabLibDb>.Get.PrefabSpawned += PLDSH;

        PrefabLibDbPrefabSpawnedHander PLDBSH = new PrefabLibDbPrefabSpawnedHander(prefabbeforespawned);
        MonoSingleton<RTPrefabLibDb>.Get.PrefabBeforeSpawned += PLDBSH;

        // Uses a copy of the current culture with "." as the decimal separator, so toolbox text
        // parses and formats the same way on every locale.
        customCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        customCulture.NumberFormat.NumberDecimalSeparator = ".";

        moveGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.MoveGizmo);
        // The move, rotation, scale and universal gizmos report drag updates to change and drag
        // ends to endchange. The box scale and extrude gizmos are fetched but not subscribed.
        moveGizmo.PostDragEnd += new GizmoPostDragEndHandler(endchange);
        moveGizmo.PostDragUpdate += new GizmoPostDragUpdateHandler(change);
        rotationGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.RotationGizmo);
        rotationGizmo.PostDragEnd += new GizmoPostDragEndHandler(endchange);
        rotationGizmo.PostDragUpdate += new GizmoPostDragUpdateHandler(change);
        scaleGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.ScaleGizmo);
        scaleGizmo.PostDragEnd += new GizmoPostDragEndHandler(endchange);
        scaleGizmo.PostDragUpdate += new GizmoPostDragUpdateHandler(change);
        boxScaleGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.BoxScaleGizmo);
        universalGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.UniversalGizmo);
        universalGizmo.PostDragEnd += new GizmoPostDragEndHandler(endchange);
        universalGizmo.PostDragUpdate += new GizmoPostDragUpdateHandler(change);
        extrudeGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.ExtrudeGizmo);

        MonoSingleton<RTObjectSelectionGizmos>.Get.SetTransformSpace(GizmoSpace.Global);
        
        ObjectSelectionChangedHandler OSCH = new ObjectSelectionChangedHandler(OnSelectionChanged);
        MonoSingleton<RTObjectSelection>.Get.Changed += OSCH;

        showmsg(msgs[MSG_LOADING], 120.0f, language.gettranslation("Chargement de la liste des systèmes"));
        MIS.load(login.talsarouserid);

        // Simulation is stopped before player mode is set.
        stopsim();

        if (talsaromainmenu.mode == 1)
        {
            setplayermode();
        }

    }

    /// <summary>
    /// Expects o to carry an msystem. Velocities are cleared only for systems with settable mass,
    /// so they do not keep moving after restore.
    /// </summary>
    void restoreoneobject(GameObject o)
    {
        msystem xyz = o.GetComponent<msystem>();
            
        if (xyz.cansetmass == true)
        {
            Rigidbody rb2 = o.GetComponent<Rigidbody>();

            if (rb2)
            {
                rb2.angularVelocity = new Vector3(0, 0, 0);
                rb2.velocity = new Vector3(0, 0, 0);
            }
        }
        xyz.restore();
    }
    void restoreobjstransform()
    {
        msystem[] allo = FindObjectsOfType<msystem>();

        if (allo != null)
        {
            if (allo.Length > 0)
            {
                for (int i = 0; i < allo.Length; i++)
                {
                    restoreoneobject(allo[i].gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Reads 4 bytes in alpha, red, green, blue order. Like every pop, it returns false without
    /// moving pos when too few bytes remain.
    /// </summary>
    public static bool pop(ref byte[] buff, ref int pos, ref Color32 v)
    {
        if ((buff == null) || ((buff.Length - pos) < 4)) return false;

        byte a = buff[pos];

        byte r = buff[pos + 1];
        byte g = buff[pos + 2];
        byte b = buff[pos + 3];

        v = new Color32(r, g, b, a);

        pos = pos + 4;

        return true;
    }
    public static bool pop(ref byte[] buff, ref int pos, ref int v)
    {
        if ((buff == null) || ((buff.Length - pos) < 4)) return false;

        v = BitConverter.ToInt32(buff, pos);

        pos = pos + 4;

        return true;
    }
    /// <summary>
    /// The size check uses the byte length of a serialized bool, taken from BitConverter, so it
    /// matches push(bool).
    /// </summary>
    public static bool pop(ref byte[] buff, ref int pos, ref bool v)
    {
        byte[] b = BitConverter.GetBytes(v);

        if ((buff == null) || ((buff.Length - pos) < b.Length)) return false;

        v = BitConverter.ToBoolean(buff, pos);

        pos = pos + b.Length;

        return true;
    }
    public static bool pop(ref byte[] buff, ref int pos, ref float v)
    {
        if ((buff == null) || ((buff.Length - pos) < 4)) return false;

        v = BitConverter.ToSingle(buff, pos);

        pos = pos + 4;

        return true;
    }
    /// <summary>
    /// Layout: a 4-byte unsigned count of UTF-16 code units, then 2 bytes per unit. "Hi" takes 4 +
    /// 2×2 = 8 bytes. If the buffer ends mid-string, it returns false with pos already past the
    /// count and v holding the characters read so far.
    /// </summary>
    public static bool pop(ref byte[] buff, ref int pos, ref String v)
    {
        if ((buff == null) || ((buff.Length - pos) < 4)) return false;

        uint strs = BitConverter.ToUInt32(buff, pos);

        pos = pos + 4;

        v = "";

        if (strs != 0)
        {
            for (int i = 0; i < (long)strs; i++)
            {
                if ((buff.Length - pos) < 2)
                {
                    return false;
                }
                v = v + BitConverter.ToChar(buff, pos).ToString();
                pos = pos + 2;
            }
        }

        return true;
    }
    public static bool pop(ref byte[] buff, ref int pos, ref Vector3 v)
    {
        if ((buff == null) || ((buff.Length - pos) < 12)) return false;

        v.x = BitConverter.ToSingle(buff, pos);
        v.y = BitConverter.ToSingle(buff, pos + 4);
        v.z = BitConverter.ToSingle(buff, pos + 8);

        pos = pos + 12;

        return true;
    }
    public static bool pop(ref byte[] buff, ref int pos, ref Quaternion v)
    {
        if ((buff == null) || ((buff.Length - pos) < 16)) return false;

        v.x = BitConverter.ToSingle(buff, pos);
        v.y = BitConverter.ToSingle(buff, pos+4);
        v.z = BitConverter.ToSingle(buff, pos+8);
        v.w = BitConverter.ToSingle(buff, pos+12);

        pos = pos + 16;

        return true;
    }

    /// <summary>
    /// Each push resizes, and so copies, the whole array. buff must not be null. Values use
    /// BitConverter byte order, matching the pops.
    /// </summary>
    public static void push(ref byte[] buff, Color32 v)
    {
        Array.Resize(ref buff, buff.Length + 4);

        // Only the first byte of each short is copied. On a little-endian machine that is the low
        // byte, which is the channel value. The order a, r, g, b matches pop(Color32).
        byte[] thedata = BitConverter.GetBytes((short)v.a);
        Array.Copy(thedata, 0, buff, buff.Length - 4, 1);

        thedata = BitConverter.GetBytes((short)v.r);
        Array.Copy(thedata, 0, buff, buff.Length - 3, 1);
        thedata = BitConverter.GetBytes((short)v.g);
        Array.Copy(thedata, 0, buff, buff.Length - 2, 1);
        thedata = BitConverter.GetBytes((short)v.b);
        Array.Copy(thedata, 0, buff, buff.Length - 1, 1);
    }
    public static void push(ref byte[] buff, int v)
    {
        Array.Resize(ref buff, buff.Length + 4);

        byte[] thedata = BitConverter.GetBytes(v);
        Array.Copy(thedata, 0, buff, buff.Length - 4, 4);
    }
    public static void push(ref byte[] buff, bool v)
    {
        byte[] thedata = BitConverter.GetBytes(v);
        Array.Resize(ref buff, buff.Length + thedata.Length);

        Array.Copy(thedata, 0, buff, buff.Length - thedata.Length, thedata.Length);
    }
    public static void push(ref byte[] buff, float v)
    {
        Array.Resize(ref buff, buff.Length + 4);

        byte[] thedata = BitConverter.GetBytes(v);
        Array.Copy(thedata, 0, buff, buff.Length - 4, 4);
    }
    /// <summary>
    /// Writes the length prefix then each char's 2 bytes at the end of the grown array. This is the
    /// layout pop(String) reads.
    /// </summary>
    public static void push(ref byte[] buff, String v)
    {
        Array.Resize(ref buff, buff.Length + 4 + (v.Length * 2));

        byte[] thedata = BitConverter.GetBytes(v.Length);
        Array.Copy(thedata, 0, buff, buff.Length - 4 - (v.Length * 2), 4);

        thedata = new byte[v.Length * 2];
        for (int c = 0; c < v.Length; c++)
        {
            Array.Copy(BitConverter.GetBytes(v[c]), 0, buff, buff.Length - (v.Length * 2) + (c * 2), 2);
        }
    }
    public static void push(ref byte[] buff, Vector3 v)
    {
        Array.Resize(ref buff, buff.Length + 12);

        byte[] thedata = BitConverter.GetBytes(v.x);
        Array.Copy(thedata, 0, buff, buff.Length - 12, 4);
        thedata = BitConverter.GetBytes(v.y);
        Array.Copy(thedata, 0, buff, buff.Length - 12 + 4, 4);
        thedata = BitConverter.GetBytes(v.z);
        Array.Copy(thedata, 0, buff, buff.Length - 12 + 8, 4);
    }
    public static void push(ref byte[] buff, Quaternion v)
    {
        Array.Resize(ref buff, buff.Length + 16);

        byte[] thedata = BitConverter.GetBytes(v.x);
        Array.Copy(thedata, 0, buff, buff.Length - 16, 4);
        thedata = BitConverter.GetBytes(v.y);
        Array.Copy(thedata, 0, buff, buff.Length - 16 + 4, 4);
        thedata = BitConverter.GetBytes(v.z);
        Array.Copy(thedata, 0, buff, buff.Length - 16 + 8, 4);
        thedata = BitConverter.GetBytes(v.w);
        Array.Copy(thedata, 0, buff, buff.Length - 16 + 12, 4);
    }

    /// <summary>
    /// Layout before compression: the 5-byte header, progfileversion, internalname, a type int (0
    /// for an interpretor program, 1 for an ipython program), then the program text. The whole
    /// buffer is compressed. It returns null if there is no msystem or neither component holds a
    /// program. An interpretor program takes precedence.
    /// </summary>
    public static byte[] programtobytes(GameObject o)
    {
        byte[] buff = new byte[5];

        buff[0] = (byte)'M';
        buff[1] = (byte)'I';
        buff[2] = (byte)'R';
        buff[3] = (byte)'2';
        buff[4] = (byte)':';

        push(ref buff, progfileversion);

        string progstr = "";
        string pyromasprog = "";

        msystem mso = o.GetComponent<msystem>();

        if (!mso) return null;

        interpretor scor = o.GetComponent<interpretor>();

        push(ref buff, mso.internalname);

        if ((scor != null) && (scor.hasprogram() == true))
        {
            push(ref buff, 0);

            iseditor.iS_save(ref scor.myiS, ref progstr);

            push(ref buff, progstr);

            byte[] v1 = StringCompressor.Compress(buff);

            return v1;
        }
        else
        {
            ipython scor2 = o.GetComponent<ipython>();
            if ((scor2 != null) && (scor2.hasprogram() == true))
            {
                push(ref buff, 1);

                // Text in the attached pythonprog is preferred. The prog field is the fallback.
                if ((scor2.pythonprog != null) && (scor2.pythonprog.text != null))
                {
                    pyromasprog = scor2.pythonprog.text;
                }
                else
                {
                    pyromasprog = scor2.prog;
                }

                push(ref buff, pyromasprog);

                byte[] v1 = StringCompressor.Compress(buff);

                return v1;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Collects each distinct midevice deviceid once, in the order first found. It uses a linear
    /// search per object, which is quadratic in the object count.
    /// </summary>
    static List<int> getcustomdevicesids()
    {
        msystem[] allobj = FindObjectsOfType<msystem>();
        List<int> ids = new List<int>();

        for (int j = 0; j < allobj.Length; j++)
        {
            midevice md = allobj[j].gameObject.GetComponent<midevice>();

            if (md)
            {
                int i;
                for (i = 0; i < ids.Count; i++)
                {
                    if (ids[i] == md.deviceid)
                    {
                        break;
                    }
                }

                if (i == ids.Count)
                {
                    ids.Add(md.deviceid);
                }
            }
        }
        return ids;
    }

    /// <summary>
    /// Always returns an empty list.
    /// </summary>
    static List<int> getmediasids()
    {
        List<int> ids = new List<int>();
        return ids;
    }

    /// <summary>
    /// Return codes: -1 if shorter than 5 bytes, -2 to -6 for the first header byte that differs,
    /// -7 for a missing count, -8 for a count mismatch, -9 for a truncated entry, 0 on success.
    /// </summary>
    public static int bytestosolution(byte[] b)
    {
        if (b.Length < 5) return -1;

        if (b[0] != 'M') return -2;
        if (b[1] != 'S') return -3;
        if (b[2] != 'O') return -4;
        if (b[3] != '1') return -5;
        if (b[4] != ':') return -6;

        int pos = 5;

        msystem[] allobje = FindObjectsOfType<msystem>();

        int i;
        int nbobj = 0;
        // Only systems where the player may use scripting take part. The stored count must equal
        // their number.
        for (i = 0; i < allobje.Length; i++)
        {
            if ((allobje[i].playercanusepython == true)||(allobje[i].playercanusescratch == true))
            {
                nbobj++;
            }
        }

        int nbprogs = 0;
        if (pop(ref b, ref pos, ref nbprogs) == false)
        {
            return -7;
        }
        if (nbprogs != nbobj) return -8;
        
        // Entries are matched to systems only by position in the FindObjectsOfType array. With
        // three systems where the second is not eligible, the count must be 2, and the two entries
        // go to the first and third. An entry of length 0 leaves its system's program unchanged.
        for (i = 0; i < allobje.Length; i++)
        {
            if ((allobje[i].playercanusepython == true) || (allobje[i].playercanusescratch == true))
            {
                int sproglg = 0;

                if (pop(ref b, ref pos, ref sproglg) == false)
                {
                    return -9;
                }
                // Rejects a length that runs past the buffer before copying, so Array.Copy never
                // reads out of range.
                if (sproglg > (b.Length - pos))
                {
                    return -9;
                }
                if (sproglg > 0)
                {
                    byte[] aprogb = new byte[sproglg];
                    Array.Copy(b, pos, aprogb, 0, sproglg);
                    pos += sproglg;

                    List<GameObject> listo = new List<GameObject>();
                    listo.Add(allobje[i].gameObject);
                    bytestoprogram(aprogb, listo);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Same format and return codes as bytestosolution. Entries go only to eligible systems whose
    /// displayname contains "(REMOTE:slot)". The count check still compares against every eligible
    /// system.
    /// </summary>
    public static int bytestosolutionmultiuser(byte[] b, string slot)
    {
        if (b.Length < 5) return -1;

        if (b[0] != 'M') return -2;
        if (b[1] != 'S') return -3;
        if (b[2] != 'O') return -4;
        if (b[3] != '1') return -5;
        if (b[4] != ':') return -6;

        string displaynainjecteed = "(REMOTE:" + slot + ")";

        int pos = 5;

        msystem[] allobje = FindObjectsOfType<msystem>();

        int i;
        int nbobj = 0;
        for (i = 0; i < allobje.Length; i++)
        {
            if ((allobje[i].playercanusepython == true) || (allobje[i].playercanusescratch == true))
            {
                nbobj++;
            }
        }

        int nbprogs = 0;
        if (pop(ref b, ref pos, ref nbprogs) == false)
        {
            return -7;
        }
        if ((nbprogs) != nbobj) return -8;

        for (i = 0; i < allobje.Length; i++)
        {
            if (allobje[i].displayname.IndexOf(displaynainjecteed) >= 0)
            {
                if ((allobje[i].playercanusepython == true) || (allobje[i].playercanusescratch == true))
                {
                    int sproglg = 0;

                    if (pop(ref b, ref pos, ref sproglg) == false)
                    {
                        return -9;
                    }
                    if (sproglg > (b.Length - pos))
                    {
                        return -9;
                    }
                    if (sproglg > 0)
                    {
                        byte[] aprogb = new byte[sproglg];
                        Array.Copy(b, pos, aprogb, 0, sproglg);
                        pos += sproglg;

                        List<GameObject> listo = new List<GameObject>();
                        listo.Add(allobje[i].gameObject);
                        bytestoprogram(aprogb, listo);
                    }
                }
            }
        }

        return 0;
    }
}
