/*
 * Builds and runs an inspector panel for one selected object that carries an msubsystem component.
 * inspect asks that component for prop descriptors and creates one group header for each run of
 * consecutive descriptors with the same component type, plus one editor prefab per descriptor
 * under content. currentprops and currentUIs are kept index-parallel. refresh reads each described
 * member by reflection, trying public properties first and public fields second, and writes the
 * value into the widgets. onifchange, ontgchange and oncolorchange go the other way: they parse
 * widget input, write it back into the component, and then ask every msubsystem in
 * talsarodeviceeditor.mdevices to refresh. Numbers use a culture with a dot decimal separator and
 * positions are shown divided by ten; freezerefresh blocks write-back while inspect builds the
 * panel, and Update runs deferred refreshes and moves focus on Tab.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Threading;
using System.Globalization;

/// <summary>
/// Holds the inspector state. inspect fills currentprops and currentUIs together, so index i of
/// each refers to the same descriptor. groups holds one header per type run, in the order that
/// refresh walks them again.
/// </summary>
public class props : MonoBehaviour
{
    //componentid, typeofprop, component prop name, component field name,name French,name English,prefabindex
    //prefabindex refers to the subobject prefabs (input field, bool, slider, array...)
    public struct prop
    {
        /// <summary>
        /// The object whose component is edited. Every handler fetches that component again with
        /// GetComponent(type) rather than caching it.
        /// </summary>
        public GameObject go;
        /// <summary>
        /// The component type to edit. It is the reflection target for the member lookup, and a
        /// change of type between neighbouring descriptors starts a new group header.
        /// </summary>
        public System.Type type;
        /// <summary>
        /// The name matched against the type's public properties first and its public fields
        /// second. When neither matches, refresh logs an error.
        /// </summary>
        public string propertyname;
        public string fieldname;
        /// <summary>
        /// The title text comes from name_fr when language.newlang is "fr" and from name_en
        /// otherwise.
        /// </summary>
        public string name_fr;
        public string name_en;
        /// <summary>
        /// Index into editprefabs that selects which widget prefab inspect instantiates for this
        /// descriptor.
        /// </summary>
        public int prefabindex;
        /// <summary>
        /// Bit 0x02 is also read: the value is shown as the renderer's bounds size measured with
        /// rotation cleared, and typed sizes are converted into a scale before being written.
        /// </summary>
        public uint special; //special bit0:variable object dimension / changing width does not change the object
        /// <summary>
        /// Only compared with -1 in the handlers. Any other value sets pleaserefresh after a
        /// Vector3 write, so Update calls refresh on the following frame.
        /// </summary>
        public int linkedpropindex; //prop to udpate phisically if this prop changes (ie remote forklift mirfork)
    }

    /// <summary>
    /// Widget prefabs indexed by prop.prefabindex. Each prefab may carry a uiprop listing its input
    /// fields, toggles and images.
    /// </summary>
    public GameObject[] editprefabs;
    /// <summary>
    /// Parent of every generated header and widget. clearinspector destroys its children but keeps
    /// content itself.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Stays null until inspect finishes building the widgets. Update checks for null before
    /// handling Tab, and refresh reads its Length, so refresh must only run after a successful
    /// inspect.
    /// </summary>
    private prop[] currentprops=null;
    /// <summary>
    /// One instantiated widget per entry of currentprops, at the same index.
    /// </summary>
    private List<GameObject> currentUIs = new List<GameObject>();
    /// <summary>
    /// One header per run of same-type descriptors. refresh advances through this list in step with
    /// type changes to find each widget's open state.
    /// </summary>
    private List<GameObject> groups = new List<GameObject>();
    /// <summary>
    /// Re-entrancy counter. A refresh started while one is already running returns at once.
    /// </summary>
    private int inrefresh;
    /// <summary>
    /// While true, the three change handlers return without writing. inspect sets it during
    /// construction because refresh assigns widget values, and those assignments raise change
    /// events.
    /// </summary>
    public bool freezerefresh=false;
    public talsarodeviceeditor MDE;
    /// <summary>
    /// Countdown read by Update. A value of 1 set by onifchange makes the next Update call refresh,
    /// outside the input-change callback.
    /// </summary>
    private int pleaserefresh = 0;
    /// <summary>
    /// Header prefab. Its inspectorgroup supplies the open state, the open/close button and the
    /// title text.
    /// </summary>
    public GameObject groupprefab;

    /// <summary>
    /// Clone of the current culture with "." forced as the decimal separator. Start builds it, and
    /// all four number helpers use it.
    /// </summary>
    CultureInfo customCulture;

    /// <summary>
    /// Position display: the stored value is divided by ten and formatted with four decimals, so
    /// 12.5f shows as "1.2500".
    /// </summary>
    string topos(float f)
    {
        return (f /10.0f).ToString("0.0000", customCulture);
    }
    /// <summary>
    /// Inverse of topos: "1.25" parses to 1.25 and is multiplied by ten to give 12.5. Text that
    /// fails to parse yields 0.
    /// </summary>
    float frompos(string s)
    {
        float f = 0;
        // Parse exceptions are swallowed, so empty or non-numeric text gives 0 instead of an
        // error, and that 0 is what callers then write.
        try
        {
            f = float.Parse(s, customCulture);
            f *= 10;
        }
        catch (System.Exception ex)
        {

        }
        return f;
    }

    /// <summary>
    /// Plain parse with the dot culture and no scaling. Like frompos, it returns 0 when the text
    /// cannot be parsed.
    /// </summary>
    float from(string s)
    {
        float f = 0;
        try
        {
            f = float.Parse(s, customCulture);
        }
        catch (System.Exception ex)
        {

        }
        return f;
    }
    /// <summary>
    /// Plain formatting with four decimals and no scaling, so 0.5f becomes "0.5000".
    /// </summary>
    string to(float f)
    {
        return f.ToString("0.0000", customCulture);
    }
    //should be called when the inspector shapes change
    public void refresh()
    {
        if (inrefresh > 0) return;
        inrefresh++;
        int i;
        // typeof(int) is only a start value no component type can equal, so the first descriptor
        // always starts group 0.
        System.Type lastGroup = typeof(int); //disapear when the group change
        int groupindex=0;
        bool opened = false;
        for (i = 0; i < currentprops.Length; i++)
        {
            // This mirrors the group creation in inspect. With types A, A, B, descriptors 0 and 1
            // read header 0's opened flag, and descriptor 2 advances to header 1.
            if (currentprops[i].type != lastGroup)
            {
                lastGroup = currentprops[i].type;
                inspectorgroup ig = groups[groupindex].GetComponent<inspectorgroup>();
                if (ig)
                {
                    opened = ig.opened;
                }
                groupindex++;
            }
            Component co = currentprops[i].go.GetComponent(currentprops[i].type);
            System.Type tp = currentprops[i].type;
            // GetProperties returns public properties only. A member not found here falls through
            // to the field search below.
            System.Reflection.PropertyInfo[] pis = tp.GetProperties();
            int j;
            for (j = 0; j < pis.Length; j++)
            {
                if (pis[j].Name == currentprops[i].propertyname)
                {
                    GameObject ui = currentUIs[i];
                    // Every widget of a closed group is deactivated. Update's Tab handling skips
                    // inactive widgets for this reason.
                    ui.SetActive(opened);
                    if (ui && co)
                    {
                        uiprop pr = ui.GetComponent<uiprop>();
                        if (pr)
                        {
                            // The title is rewritten on every refresh, so a change of
                            // language.newlang shows on the next refresh.
                            pr.title.text = language.newlang == "fr" ? currentprops[i].name_fr : currentprops[i].name_en;
                            // The switch uses Type.Name, the short name, so a float is "Single"
                            // and a bool is "Boolean". Member types not listed here leave the
                            // widget unchanged.
                            switch (pis[j].PropertyType.Name)
                            {
                                case "Color32":
                                    {
                                        // The Color32 bytes convert to a 0 to 1 float Color, so a
                                        // channel of 255 becomes 1.0. The result goes to the
                                        // widget's first image.
                                        object v = pis[j].GetValue(co);
                                        UnityEngine.Color32 c = (UnityEngine.Color32)v;
                                        Color cf = c;
                                        pr.IMs[0].color = new Color(cf.r, cf.g, cf.b, cf.a);
                                    }
                                    break;
                                case "Boolean":
                                    {
                                        bool b = (bool)pis[j].GetValue(co);
                                        pr.TGs[0].isOn = b;
                                    }
                                    break;
                                case "Single":
                                    {
                                        // Floats are shown unscaled with four decimals in the
                                        // first input field.
                                        float f = (float)pis[j].GetValue(co);
                                        pr.IFs[0].text = to(f);
                                    }
                                    break;
                                case "String":
                                    {
                                        string s = (string)pis[j].GetValue(co);
                                        pr.IFs[0].text = s;
                                    }
                                    break;
                                case "Vector3":
                                    {
                                        // Bit 0x01 marks a dimension and bit 0x02 asks for the
                                        // rendered size instead of the stored vector.
                                        bool isdim=(currentprops[i].special & 0x01) == 0x01;
                                        bool needrot=(currentprops[i].special & 0x02) == 0x02;
                                        Vector3 v = (Vector3)(pis[j].GetValue(co));
                                        // Renderer.bounds is an axis-aligned world box, so it
                                        // grows when the object is rotated. The rotation is
                                        // cleared, the size is read, and the saved rotation is put
                                        // back. Without a Renderer, the break leaves the fields
                                        // showing their previous text.
                                        if (needrot)
                                        {
                                            //if we want the bounds, we are obliged to set rotation to zero and recalculate mesh bounds
                                            Renderer re = currentprops[i].go.GetComponent<Renderer>();
                                            if (re == null)
                                            {
                                                break;
                                            }
                                            Quaternion qbad = currentprops[i].go.transform.rotation;
                                            currentprops[i].go.transform.rotation = new Quaternion();
                                            v = re.bounds.size;
                                            currentprops[i].go.transform.rotation = qbad;
                                        }
                                        // Only a pure dimension is shown raw. Positions and
                                        // rendered sizes both go through topos, so a bounds size
                                        // of 20 displays as "2.0000".
                                        if (isdim && !needrot)
                                        {
                                            pr.IFs[0].text = to(v.x);
                                            pr.IFs[1].text = to(v.y);
                                            pr.IFs[2].text = to(v.z);
                                        }
                                        else
                                        {
                                            pr.IFs[0].text = topos(v.x);
                                            pr.IFs[1].text = topos(v.y);
                                            pr.IFs[2].text = topos(v.z);
                                        }
                                    }
                                    break;
                                case "Quaternion":
                                    {
                                        // A quaternion is shown as Unity Euler angles in degrees,
                                        // which fall in 0 to 360. A yaw of -90 therefore shows as
                                        // "270.0000".
                                        Quaternion q= (Quaternion)(pis[j].GetValue(co));
                                        Vector3 v = q.eulerAngles;
                                        pr.IFs[0].text = to(v.x);
                                        pr.IFs[1].text = to(v.y);
                                        pr.IFs[2].text = to(v.z);
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                }
            }
            // The property loop ran to its end without a match, so the public fields are searched
            // with the same name. The same display rules then apply.
            if (j == pis.Length)
            {
                //test for fieldinfos
                System.Reflection.FieldInfo[] fis = currentprops[i].type.GetFields();
                for (j = 0; j < fis.Length; j++)
                {
                    if (fis[j].Name == currentprops[i].propertyname)
                    {
                        GameObject ui = currentUIs[i];
                        ui.SetActive(opened);
                        if (ui && co)
                        {
                            uiprop pr = ui.GetComponent<uiprop>();
                            if (pr)
                            {
                                pr.title.text = language.newlang == "fr" ? currentprops[i].name_fr : currentprops[i].name_en;
                                switch (fis[j].FieldType.Name)
                                {
                                    case "Color32":
                                        {
                                            object v = fis[j].GetValue(co);
                                            UnityEngine.Color32 c = (UnityEngine.Color32)v;
                                            Color cf = c;
                                            pr.IMs[0].color = new Color(cf.r, cf.g, cf.b, cf.a);
                                        }
                                        break;
                                    case "Boolean":
                                        {
                                            object o= fis[j].GetValue(co);
                                            pr.TGs[0].isOn =(bool)o;
                                        }
                                        break;
                                    case "Single":
                                        {
                                            float f= (float)fis[j].GetValue(co);
                                            pr.IFs[0].text = to(f);
                                        }
                                        break;
                                    case "String":
                                        {
                                            object o = fis[j].GetValue(co);
                                            string s = (string)o;
                                            // In this field branch a string is written only when
                                            // the widget actually has an input field.
                                            if (pr.IFs.Length!=0)
                                            {
                                                pr.IFs[0].text = s;
                                            }
                                        }
                                        break;
                                    case "Vector3":
                                        {
                                            bool isdim = (currentprops[i].special & 0x01) == 0x01;
                                            bool needrot = (currentprops[i].special & 0x02) == 0x02;
                                            Vector3 v = (Vector3)(fis[j].GetValue(co));
                                            if (needrot)
                                            {
                                                //if we want the bounds, we are obliged to set rotation to zero and recalculate mesh bounds
                                                Renderer re = currentprops[i].go.GetComponent<Renderer>();
                                                if (re == null)
                                                {
                                                    break;
                                                }
                                                Quaternion qbad = currentprops[i].go.transform.rotation;
                                                currentprops[i].go.transform.rotation = new Quaternion();
                                                v = re.bounds.size;
                                                currentprops[i].go.transform.rotation = qbad;
                                            }
                                            if (isdim && !needrot)
                                            {
                                                pr.IFs[0].text = to(v.x);
                                                pr.IFs[1].text = to(v.y);
                                                pr.IFs[2].text = to(v.z);
                                            }
                                            else
                                            {
                                                pr.IFs[0].text = topos(v.x);
                                                pr.IFs[1].text = topos(v.y);
                                                pr.IFs[2].text = topos(v.z);
                                            }
                                        }
                                        break;
                                    case "Quaternion":
                                        {
                                            Quaternion q = (Quaternion)(fis[j].GetValue(co));
                                            Vector3 v = q.eulerAngles;
                                            pr.IFs[0].text = to(v.x);
                                            pr.IFs[1].text = to(v.y);
                                            pr.IFs[2].text = to(v.z);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    }
                }
                // The name matched neither a property nor a field. The error is logged, the widget
                // keeps its old content, and the loop moves on to the next descriptor.
                if (j == fis.Length)
                {
                    Debug.LogError("Can't find propertyinfo nor fieldinfo " + currentprops[i].propertyname + " in " + currentprops[i].type);
                }
            }
        }
        inrefresh--;
    }

    /// <summary>
    /// Depth-first and recursive, walking children from the last index down. Destroy is deferred by
    /// Unity until the end of the frame, so the objects remain in the hierarchy while this runs.
    /// </summary>
    void destroychilds(GameObject o,bool selfdestoy)
    {
        for (int i=o.transform.childCount-1;i>=0;i--)
        {
            destroychilds(o.transform.GetChild(i).gameObject, true);
        }
        if (selfdestoy)Destroy(o);
    }

    /// <summary>
    /// Destroys every generated header and widget and resets all three collections. The lists are
    /// replaced rather than cleared, so any list reference held elsewhere keeps its old contents.
    /// </summary>
    public void clearinspector()
    {
        destroychilds(content,false);
        currentprops = null;
        currentUIs = new List<GameObject>();
        groups = new List<GameObject>();
    }

    /// <summary>
    /// Click handler for a header's open/close button. The clicked button comes from the
    /// EventSystem selection, and its parent must carry the inspectorgroup.
    /// </summary>
    public void ongroupopenclose()
    {
        GameObject o = EventSystem.current.currentSelectedGameObject;
        if(o!=null)
        {
            inspectorgroup ig=o.transform.parent.gameObject.GetComponent<inspectorgroup>();
            if (ig!=null)
            {
                // toggle flips the stored open state, and refresh then shows or hides the widgets
                // of every group to match.
                ig.toggle();
                refresh();
            }
        }
    }

    /// <summary>
    /// Listener added by inspect for every toggle. The toggle comes from the EventSystem selection,
    /// not from an argument, and its subprop.propnum picks the descriptor. Only a Boolean member is
    /// written.
    /// </summary>
    public void ontgchange()
    {
        // During inspect the freeze stops the isOn assignments made by refresh from writing back
        // into components.
        if (freezerefresh) return;
        GameObject o = EventSystem.current.currentSelectedGameObject;
        if(o!=null)
        {
            Toggle t = o.GetComponent<Toggle>();
            if (t)
            {
                bool s = t.isOn;
                subprop pr= o.GetComponent<subprop>();
                if (pr)
                {
                    int index = pr.id;
                    int prop = pr.propnum;
                    //step 1 : get the Component reference using the gamobject reference in the currentprop
                    Component co = currentprops[prop].go.GetComponent(currentprops[prop].type);
                    //step 2 : get the property in this type
                    System.Reflection.PropertyInfo[] pis = currentprops[prop].type.GetProperties();
                    int i;
                    for (i = 0; i < pis.Length; i++)
                    {
                        if (pis[i].Name == currentprops[prop].propertyname)
                        {
                            GameObject ui = currentUIs[prop];
                            if (ui && co)
                            {
                                uiprop u = ui.GetComponent<uiprop>();
                                if (u)
                                {
                                    List<GameObject> childdofgo = new List<GameObject>();
                                    u.title.text = language.newlang == "fr" ? currentprops[prop].name_fr : currentprops[prop].name_en;
                                    switch (pis[i].PropertyType.Name)
                                    {
                                        case "Boolean":
                                            if (pis[i].GetValue(co) != (object)s)
                                            {
                                                pis[i].SetValue(co, s);
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if (i == pis.Length)
                    {
                        //test for fieldinfos
                        System.Reflection.FieldInfo[] fis = currentprops[prop].type.GetFields();
                        for (i = 0; i < fis.Length; i++)
                        {
                            if (fis[i].Name == currentprops[prop].propertyname)
                            {
                                GameObject ui = currentUIs[prop];
                                if (ui && co)
                                {
                                    uiprop u = ui.GetComponent<uiprop>();
                                    if (u)
                                    {
                                        List<GameObject> childdofgo = new List<GameObject>();
                                        u.title.text = language.newlang == "fr" ? currentprops[prop].name_fr : currentprops[prop].name_en;
                                        switch (fis[i].FieldType.Name)
                                        {
                                            case "Boolean":
                                                if (fis[i].GetValue(co) != (object)s)
                                                {
                                                    fis[i].SetValue(co, s);
                                                }
                                                break;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        // Every device in talsarodeviceeditor.mdevices that carries an msubsystem is asked to
        // refresh. This happens even when nothing was selected or no member matched.
        for (int i = 0; i < talsarodeviceeditor.mdevices.Count; i++)
        {
            msubsystem s = talsarodeviceeditor.mdevices[i].o.GetComponent<msubsystem>();
            if (s)
            {
                s.refresh();
            }
        }

    }

    /// <summary>
    /// Takes the edited Image directly instead of reading the selection. inspect only stamps
    /// propnum on images and adds no listener to them, and only a Color32 member is written.
    /// </summary>
    public void oncolorchange(Color32 col,Image IM)
    {
        if (freezerefresh) return;
        GameObject o = IM.gameObject;
        if(o!=null)
        {
            if(IM)
            {
                // The Image's float color converts back to bytes, so a channel of 1.0 becomes 255.
                Color32 c=IM.color;
                subprop pr = o.GetComponent<subprop>();
                if (pr)
                {
                    int index = pr.id;
                    int prop = pr.propnum;
                    //step 1 : get the Component reference using the gamobject reference in the currentprop
                    Component co = currentprops[prop].go.GetComponent(currentprops[prop].type);
                    //step 2 : get the property in this type
                    System.Reflection.PropertyInfo[] pis = currentprops[prop].type.GetProperties();
                    int i;
                    for (i = 0; i < pis.Length; i++)
                    {
                        if (pis[i].Name == currentprops[prop].propertyname)
                        {
                            GameObject ui = currentUIs[prop];
                            if (ui && co)
                            {
                                uiprop u = ui.GetComponent<uiprop>();
                                if (u)
                                {
                                    List<GameObject> childdofgo = new List<GameObject>();
                                    u.title.text = language.newlang == "fr" ? currentprops[prop].name_fr : currentprops[prop].name_en;
                                    switch (pis[i].PropertyType.Name)
                                    {                                        
                                        case "Color32":
                                            {
                                                if (pis[i].GetValue(co) != (object)c)
                                                {
                                                    pis[i].SetValue(co, c);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                    if (i == pis.Length)
                    {
                        //test for fieldinfos
                        System.Reflection.FieldInfo[] fis = currentprops[prop].type.GetFields();
                        for (i = 0; i < fis.Length; i++)
                        {
                            if (fis[i].Name == currentprops[prop].propertyname)
                            {
                                GameObject ui = currentUIs[prop];
                                if (ui && co)
                                {
                                    uiprop u = ui.GetComponent<uiprop>();
                                    if (u)
                                    {
                                        List<GameObject> childdofgo = new List<GameObject>();
                                        u.title.text = language.newlang == "fr" ? currentprops[prop].name_fr : currentprops[prop].name_en;
                                        switch (fis[i].FieldType.Name)
                                        {
                                            case "Color32":
                                                {
                                                    if (fis[i].GetValue(co) != (object)c)
                                                    {
                                                        fis[i].SetValue(co, col);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        // As in the other handlers, every msubsystem device is refreshed after the write attempt.
        for (int i = 0; i < talsarodeviceeditor.mdevices.Count; i++)
        {
            msubsystem s = talsarodeviceeditor.mdevices[i].o.GetComponent<msubsystem>();
            if (s)
            {
                s.refresh();
            }
        }
    }

    /// <summary>
    /// Listener for every generated input field, run on each text change. It works on the selected
    /// input field, parses the text according to the member type, and writes the result back.
    /// Dimensions are validated and may detach and reattach the object's children. It then
    /// refreshes all msubsystem devices, unless a value was rejected.
    /// </summary>
    public void onifchange()
    {
        if (freezerefresh) return;
        GameObject o = EventSystem.current.currentSelectedGameObject;
        if(o!=null)
        {
            InputField IF = o.GetComponent<InputField>();
            if (IF)
            {
                // Resets the text color to black, clearing the red mark left by an earlier
                // rejected value before the new text is checked.
                Text t = IF.gameObject.GetComponentInChildren<Text>();
                if (t)
                {
                    t.color = Color.black;
                }
                string s = IF.text;
                subprop pr= o.GetComponent<subprop>();
                if (pr)
                {
                    // id selects which axis (0, 1 or 2) a multi-field widget edits, and the
                    // Vector3 and Quaternion cases use it. propnum is stamped by inspect, but id
                    // is not assigned there.
                    int index = pr.id;
                    int prop = pr.propnum;
                    //step 1 : get the Component reference using the gamobject reference in the currentprop
                    Component co = currentprops[prop].go.GetComponent(currentprops[prop].type);
                    //step 2 : get the property in this type
                    System.Reflection.PropertyInfo[] pis = currentprops[prop].type.GetProperties();
                    int i;
                    for (i = 0; i < pis.Length; i++)
                    {
                        if (pis[i].Name == currentprops[prop].propertyname)
                        {
                            GameObject ui = currentUIs[prop];
                            if (ui && co)
                            {
                                uiprop u = ui.GetComponent<uiprop>();
                                if (u)
                                {
                                    List<GameObject> childdofgo = new List<GameObject>();
                                    u.title.text = language.newlang == "fr" ? currentprops[prop].name_fr : currentprops[prop].name_en;                                    
                                    bool isdim = (currentprops[prop].special & 0x01) == 0x01;
                                    bool needrot = (currentprops[prop].special & 0x02) == 0x02;
                                    Renderer rend = null;
                                    // The renderer is needed only when the rendered size is shown.
                                    // A missing renderer makes the Vector3 case write nothing.
                                    if (needrot) rend=currentprops[prop].go.GetComponent<Renderer>();//if dim and rot this could be trouble at the first occurence of a valid object

                                    // For a dimension, the children are unparented before the
                                    // write so that a change of size or scale on go does not carry
                                    // into them. They are reparented afterwards with their world
                                    // pose kept.
                                    if (isdim)
                                    {//all are far childs are detached
                                        for (int j = 0; j < currentprops[prop].go.transform.childCount; j++)
                                        {
                                            childdofgo.Add(currentprops[prop].go.transform.GetChild(j).gameObject);
                                        }
                                        // Detaching from the highest index down keeps the lower
                                        // indices valid while children leave the transform.
                                        for (int j = childdofgo.Count - 1; j >= 0; j--)
                                        {
                                            currentprops[prop].go.transform.GetChild(j).SetParent(null);
                                        }
                                    }
                                    switch (pis[i].PropertyType.Name)
                                    {
                                        case "Quaternion":
                                            {
                                                Quaternion q = (Quaternion)pis[i].GetValue(co);
                                                Vector3 e = q.eulerAngles;
                                                // Index values other than 0, 1 or 2 leave the Euler
                                                // angles unchanged, so the same rotation is rebuilt.
                                                switch(index)
                                                {
                                                    case 0: e.x = from(s);break;
                                                    case 1: e.y = from(s);break;
                                                    case 2: e.z = from(s);break;
                                                }                                                
                                                // Rebuilds the rotation from the edited angles.
                                                // Typing "90" in the y field of a (0,0,0) rotation
                                                // gives a 90 degree yaw.
                                                q = Quaternion.Euler(e);
                                                if (pis[i].GetValue(co) != (object)q)
                                                {
                                                    pis[i].SetValue(co, q);
                                                }
                                            }
                                            break;
                                        case "Single":
                                            // Text that cannot be parsed writes 0 into the member.
                                            pis[i].SetValue(co, from(s));
                                            break;
                                        case "String":
                                            pis[i].SetValue(co, s);
                                            break;
                                        case "Vector3":
                                            {                                                                                           
                                                Vector3 v;
                                                // A rendered size without a renderer cannot be
                                                // measured. The break skips the write, and the
                                                // children are still reattached below.
                                                if (needrot && rend == null) break;
                                                // The starting vector is the measured unrotated size
                                                // rather than the stored member, so the two axes not
                                                // being edited keep their measured sizes.
                                                if (needrot)
                                                {//can't use rotation while working with non zero rotation, boo
                                                    Quaternion orot = currentprops[prop].go.transform.rotation;
                                                    currentprops[prop].go.transform.rotation = new Quaternion();
                                                    v = rend.bounds.size;
                                                    currentprops[prop].go.transform.rotation = orot;
                                                }
                                                else
                                                {
                                                    v = (Vector3)pis[i].GetValue(co);                                                    
                                                }
                                                switch (index)
                                                {
                                                    case 0:
                                                        // Pure dimensions parse raw. Everything else is
                                                        // multiplied by ten to match the topos display, so
                                                        // typing "1.5" into a position field stores 15.
                                                        if (isdim && !needrot) v.x = from(s); else v.x = frompos(s);
                                                        // A zero or negative dimension is rejected. The text
                                                        // turns red, the children are reattached, and the
                                                        // method returns before any write and before the
                                                        // device refresh.
                                                        if (isdim && v.x <= 0)
                                                        {
                                                            Text te = IF.gameObject.GetComponentInChildren<Text>();
                                                            if (te)
                                                            {
                                                                te.color = Color.red;
                                                            }
                                                            for (int k = 0; k < childdofgo.Count; k++) childdofgo[k].transform.SetParent(currentprops[prop].go.transform, true);
                                                            return;
                                                        }
                                                        break;
                                                    case 1:
                                                        if (isdim && !needrot) v.y = from(s); else v.y = frompos(s);
                                                        if (isdim && v.y<=0)
                                                        {
                                                            Text te = IF.gameObject.GetComponentInChildren<Text>();
                                                            if (te)
                                                            {
                                                                te.color = Color.red;
                                                            }
                                                            for (int k = 0; k < childdofgo.Count; k++) childdofgo[k].transform.SetParent(currentprops[prop].go.transform, true);
                                                            return;
                                                        }
                                                        break;
                                                    case 2:
                                                        if (isdim && !needrot) v.z = from(s); else v.z = frompos(s);
                                                        if (isdim && v.z <= 0)
                                                        {
                                                            Text te = IF.gameObject.GetComponentInChildren<Text>();
                                                            if (te)
                                                            {
                                                                te.color = Color.red;
                                                            }
                                                            for (int k = 0; k < childdofgo.Count; k++) childdofgo[k].transform.SetParent(currentprops[prop].go.transform, true);
                                                            return;
                                                        }
                                                        break;
                                                }
                                                //if needrot mean we have to calculate a correct scale from the currently selected rotation
                                                if (needrot)
                                                {
                                                    // Converts the requested rendered size into a scale:
                                                    // the new scale is the old scale times requested
                                                    // size over measured size, per axis. With
                                                    // localScale.x 2, a measured x of 4 and "0.6" typed,
                                                    // v.x becomes 6 and newscale.x becomes 3. Axes
                                                    // measuring zero keep their scale, and a zero result
                                                    // falls back to the current localScale.
                                                    Quaternion qbad = currentprops[prop].go.transform.rotation;
                                                    currentprops[prop].go.transform.rotation = new Quaternion();
                                                    Vector3 vbad = rend.bounds.size;
                                                    currentprops[prop].go.transform.rotation = qbad;
                                                    Vector3 scalebad = new Vector3(currentprops[prop].go.transform.localScale.x,currentprops[prop].go.transform.localScale.y, currentprops[prop].go.transform.localScale.z);
                                                    Vector3 newscale = scalebad;
                                                    if(vbad.x != 0)newscale.x *= v.x / vbad.x;
                                                    if (vbad.y != 0) newscale.y *= v.y / vbad.y;
                                                    if (vbad.z != 0) newscale.z *= v.z / vbad.z;
                                                    //test if desired scales is 0.0f
                                                    if (newscale.x == 0) newscale.x = currentprops[prop].go.transform.localScale.x;
                                                    if (newscale.y == 0) newscale.y = currentprops[prop].go.transform.localScale.y;
                                                    if (newscale.z == 0) newscale.z = currentprops[prop].go.transform.localScale.z;
                                                    v = newscale;
                                                }
                                                // v now holds either the parsed vector or, with bit
                                                // 0x02, a scale, and that is what gets written.
                                                if (pis[i].GetValue(co) != (object)v)
                                                {
                                                    pis[i].SetValue(co, v);
                                                    int index2=currentprops[prop].linkedpropindex;
                                                    if (index2!=-1)
                                                    {//speedup : we may need to update something else in the parent class : useless for devices, used for wheels (mirfork)
                                                        // Only schedules the refresh. Update runs it on the
                                                        // next frame instead of calling refresh from inside
                                                        // this input callback.
                                                        pleaserefresh = 1; //will appears in the next update loop (we are in a Refresh here, infinite loop is possible
                                                    }
                                                }
                                            }
                                            break;
                                    }
                                    // With worldPositionStays true, the children keep their world
                                    // position, rotation and scale after the parent changed.
                                    if (isdim)
                                    {
                                        for (int j = 0; j < childdofgo.Count; j++)
                                        {
                                            childdofgo[j].transform.SetParent(currentprops[prop].go.transform,true);
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                    // The property search found nothing, so public fields are tried with the same
                    // parsing, validation and child handling.
                    if (i == pis.Length)
                    {
                        //test for fieldinfos
                        System.Reflection.FieldInfo[] fis = currentprops[prop].type.GetFields();
                        for (i = 0; i < fis.Length; i++)
                        {
                            if (fis[i].Name == currentprops[prop].propertyname)
                            {
                                GameObject ui = currentUIs[prop];
                                if (ui && co)
                                {
                                    uiprop u = ui.GetComponent<uiprop>();
                                    if (u)
                                    {
                                        List<GameObject> childdofgo = new List<GameObject>();
                                        u.title.text = language.newlang == "fr" ? currentprops[prop].name_fr : currentprops[prop].name_en;
                                        bool isdim = (currentprops[prop].special & 0x01) == 0x01;
                                        bool needrot = (currentprops[prop].special & 0x02) == 0x02;
                                        Renderer rend = null;
                                        if (needrot) rend = currentprops[prop].go.GetComponent<Renderer>();//if dim and rot this could be trouble at the first occurence of a valid object

                                        if (isdim)
                                        {//all are far childs are detached
                                            for (int j = 0; j < currentprops[prop].go.transform.childCount; j++)
                                            {
                                                childdofgo.Add(currentprops[prop].go.transform.GetChild(j).gameObject);
                                            }
                                            for (int j = childdofgo.Count - 1; j >= 0; j--)
                                            {
                                                currentprops[prop].go.transform.GetChild(j).SetParent(null);
                                            }
                                        }
                                        switch (fis[i].FieldType.Name)
                                        {
                                            case "Quaternion":
                                                {
                                                    Quaternion q = (Quaternion)fis[i].GetValue(co);
                                                    Vector3 e = q.eulerAngles;
                                                    switch (index)
                                                    {
                                                        case 0: e.x = from(s); break;
                                                        case 1: e.y = from(s); break;
                                                        case 2: e.z = from(s); break;
                                                    }
                                                    q = Quaternion.Euler(e);
                                                    if (fis[i].GetValue(co) != (object)q)
                                                    {
                                                        fis[i].SetValue(co, q);
                                                    }
                                                }
                                                break;
                                            case "Single":
                                                fis[i].SetValue(co, from(s));
                                                break;
                                            case "String":
                                                fis[i].SetValue(co, s);
                                                break;
                                            case "Vector3":
                                                {
                                                    Vector3 v;
                                                    // Same rule as for properties: with no renderer, a
                                                    // rendered size cannot be measured, so nothing is
                                                    // written.
                                                    if (needrot && rend == null) break;
                                                    if (needrot)
                                                    {//can't use rotation while working with non zero rotation, boo
                                                        Quaternion orot = currentprops[prop].go.transform.rotation;
                                                        currentprops[prop].go.transform.rotation = new Quaternion();
                                                        v = rend.bounds.size;
                                                        currentprops[prop].go.transform.rotation = orot;
                                                    }
                                                    else
                                                    {
                                                        v = (Vector3)fis[i].GetValue(co);
                                                    }
                                                    switch (index)
                                                    {
                                                        case 0:
                                                            if (isdim && !needrot) v.x = from(s); else v.x = frompos(s);
                                                            if (isdim && v.x <= 0)
                                                            {
                                                                Text te = IF.gameObject.GetComponentInChildren<Text>();
                                                                if (te)
                                                                {
                                                                    te.color = Color.red;
                                                                }
                                                                for (int k = 0; k < childdofgo.Count; k++) childdofgo[k].transform.SetParent(currentprops[prop].go.transform, true);
                                                                return;
                                                            }
                                                            break;
                                                        case 1:
                                                            if (isdim && !needrot) v.y = from(s); else v.y = frompos(s);
                                                            if (isdim && v.y <= 0)
                                                            {
                                                                Text te = IF.gameObject.GetComponentInChildren<Text>();
                                                                if (te)
                                                                {
                                                                    te.color = Color.red;
                                                                }
                                                                for (int k = 0; k < childdofgo.Count; k++) childdofgo[k].transform.SetParent(currentprops[prop].go.transform, true);
                                                                return;
                                                            }
                                                            break;
                                                        case 2:
                                                            if (isdim && !needrot) v.z = from(s); else v.z = frompos(s);
                                                            if (isdim && v.z <= 0)
                                                            {
                                                                Text te = IF.gameObject.GetComponentInChildren<Text>();
                                                                if (te)
                                                                {
                                                                    te.color = Color.red;
                                                                }
                                                                for (int k = 0; k < childdofgo.Count; k++) childdofgo[k].transform.SetParent(currentprops[prop].go.transform, true);
                                                                return;
                                                            }
                                                            break;
                                                    }
                                                    //if needrot mean we have to calculate a correct scale from the currently selected rotation
                                                    if (needrot)
                                                    {
                                                        // Same conversion from requested size to scale as in
                                                        // the property branch: old scale times requested
                                                        // size over measured size, with zero guards.
                                                        Quaternion qbad = currentprops[prop].go.transform.rotation;
                                                        currentprops[prop].go.transform.rotation = new Quaternion();
                                                        Vector3 vbad = rend.bounds.size;
                                                        currentprops[prop].go.transform.rotation = qbad;
                                                        Vector3 scalebad = new Vector3(currentprops[prop].go.transform.localScale.x, currentprops[prop].go.transform.localScale.y, currentprops[prop].go.transform.localScale.z);
                                                        Vector3 newscale = scalebad;
                                                        if (vbad.x != 0) newscale.x *= v.x / vbad.x;
                                                        if (vbad.y != 0) newscale.y *= v.y / vbad.y;
                                                        if (vbad.z != 0) newscale.z *= v.z / vbad.z;
                                                        //test if desired scales is 0.0f
                                                        if (newscale.x == 0) newscale.x = currentprops[prop].go.transform.localScale.x;
                                                        if (newscale.y == 0) newscale.y = currentprops[prop].go.transform.localScale.y;
                                                        if (newscale.z == 0) newscale.z = currentprops[prop].go.transform.localScale.z;
                                                        v = newscale;
                                                    }
                                                    // After a field write, the same linked-index check
                                                    // defers a refresh to the next Update.
                                                    if (fis[i].GetValue(co) != (object)v)
                                                    {
                                                        fis[i].SetValue(co, v);
                                                        int index2 = currentprops[prop].linkedpropindex;
                                                        if (index2 != -1)
                                                        {//speedup : we may need to update something else in the parent class : useless for devices, used for wheels (mirfork)
                                                            pleaserefresh = 1; //will appears in the next update loop (we are in a Refresh here, infinite loop is possible
                                                        }
                                                    }
                                                }
                                                break;
                                        }
                                        if (isdim)
                                        {
                                            for (int j = 0; j < childdofgo.Count; j++)
                                            {
                                                childdofgo[j].transform.SetParent(currentprops[prop].go.transform,true);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Reached after every handled or unmatched edit, but not after a rejected dimension, which
        // returns earlier.
        for(int i=0;i<talsarodeviceeditor.mdevices.Count;i++)
        {

            msubsystem s = talsarodeviceeditor.mdevices[i].o.GetComponent<msubsystem>();
            if(s)
            {
                s.refresh();
            }
        }
    }

    /// <summary>
    /// The EventSystem captured in Start, used by Update's Tab navigation.
    /// </summary>
    private UnityEngine.EventSystems.EventSystem system;
    /// <summary>
    /// Maps a type's full name to a header title in French or English, depending on
    /// language.newlang. Types not listed give an empty title.
    /// </summary>
    private string getclasstitle(System.Type t)
    {
        string s="";
        // Type.ToString gives the namespace-qualified name, which is why the engine types are
        // matched as "UnityEngine.Transform" while the other names carry no namespace.
        string d = t.ToString();
        if(language.newlang=="fr")
        {
            switch(d)
            {
                case "UnityEngine.Transform":s="Transformation";break;
                case "UnityEngine.Rigidbody":s = "Physique";break;
                case "subbasicwheel": s = "Roue";break;
                case "midevice": s = "Système"; break;
                case "misubdevice": s = "Nom"; break;
                case "msubsystem": s = "Sous système"; break;
                case "subgeometrycustom": s = "Géométrie"; break;
                case "subledonecolor": s = "Couleur de la led"; break;
                case "subbasicbody": s = "Vignette"; break;
                case "subbasicsphere": s = "Couleur"; break;
                default: break;
            }
        }
        else
        {
            switch (d)
            {
                case "UnityEngine.Transform": s = "Transform"; break;
                case "UnityEngine.Rigidbody": s = "Physic"; break;
                case "subbasicwheel": s = "Wheel"; break;
                case "midevice": s = "System"; break;
                case "misubdevice": s = "Name"; break;
                case "msubsystem": s = "Subsysetm"; break;
                case "subgeometrycustom": s = "Geometry"; break;
                case "subledonecolor": s = "Led color"; break;
                case "subbasicbody": s = "Vignette"; break;
                case "subbasicsphere": s = "Color"; break;
                default: break;
            }
        }
        return s;
    }
    //get an inspector from an UnityObject
    public void inspect(List<GameObject> objs)
    {
        // The freeze is set first. refresh assigns every widget value and those assignments fire
        // the change listeners, so without the freeze they would write back into the components.
        // Each early exit also clears the freeze.
        freezerefresh = true;
        clearinspector();
        // Exactly one object is accepted. Any other count logs an error and leaves the inspector
        // empty after the clear above.
        if (objs.Count!=1)
        {
            Debug.LogError("only one object at this time");
            freezerefresh = false;
        }
        else
        {
            msubsystem ms=objs[0].GetComponent<msubsystem>();
            if (!ms)
            {
                Debug.LogError("Can only inspect msubsystem objects");
                freezerefresh = false;
            }
            else
            {
                // Descriptors come from the msubsystem. Consecutive entries of the same type share
                // a header, so interleaved types produce one header per run, and refresh follows
                // that same rule.
                props.prop[] p = ms.getprops();
                if (p == null || p.Length == 0)
                {
                    Debug.LogWarning("Nothing to inspect");
                    freezerefresh = false;
                }
                else
                {
                    int i;
                    System.Type lastused=typeof(int); //int is never used in a component
                    for(i=0;i< p.Length; i++)
                    {
                        if(p[i].type !=lastused)
                        {
                            // Each new header starts open, has its button wired to
                            // ongroupopenclose, and takes its title from getclasstitle.
                            GameObject g = Instantiate<GameObject>(groupprefab, content.transform);
                            groups.Add(g);
                            inspectorgroup ig=g.GetComponent<inspectorgroup>();
                            if(ig)
                            {
                                ig.opened = true;
                                ig.openclose.onClick.AddListener(ongroupopenclose);
                                ig.title.text = getclasstitle(p[i].type);
                            }
                            lastused = p[i].type;
                        }
                        // The widget is added at index i of currentUIs, matching index i of p,
                        // which becomes currentprops below.
                        GameObject subo = Instantiate<GameObject>(editprefabs[p[i].prefabindex], content.transform);
                        currentUIs.Add(subo);
                        uiprop up = subo.GetComponent<uiprop>();
                        if (up)
                        {
                            for (int j = 0; j < up.IFs.Length; j++)
                            {
                                // The lambda ignores the new text because onifchange reads the
                                // EventSystem selection. Setting text from code therefore acts on
                                // whatever is selected at that moment, or is skipped under the
                                // freeze.
                                up.IFs[j].onValueChanged.AddListener((s) => onifchange());
                                subprop r = up.IFs[j].GetComponent<subprop>();
                                if (r)
                                {
                                    // propnum links each input field back to its descriptor index
                                    // for the change handlers.
                                    r.propnum = i;
                                }
                            }
                            for (int j = 0; j < up.TGs.Length; j++)
                            {
                                up.TGs[j].onValueChanged.AddListener((b) => ontgchange());
                                subprop r = up.TGs[j].GetComponent<subprop>();
                                if (r)
                                {
                                    r.propnum = i;
                                }
                            }
                            // Images only get their propnum here. No listener is added to them.
                            for (int j = 0; j < up.IMs.Length; j++)
                            {
                                subprop r = up.IMs[j].GetComponent<subprop>();
                                if (r)
                                {
                                    r.propnum = i;
                                }
                            }
                        }
                    }
                    // currentprops is assigned only after all widgets exist, so refresh can index
                    // currentUIs and groups alongside it.
                    currentprops = p;
                    refresh();
                    // Released only after refresh has filled the widgets, so from here on edits
                    // write back into the components.
                    freezerefresh = false;
                }
            }
        }
    }
    void Start()
    {
        system = EventSystem.current;
        // A clone is needed because the current culture's NumberFormat may be read-only. Under a
        // culture such as French, 1.5 would otherwise format as "1,5".
        customCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
        customCulture.NumberFormat.NumberDecimalSeparator = ".";
    }

    /// <summary>
    /// Runs deferred refreshes requested by onifchange. On Tab, it moves focus to the next input
    /// field of the same widget, or to the first input field of the next active widget.
    /// </summary>
    void Update()
    {
        // pleaserefresh set to 1 drops to 0 here and triggers a single refresh. A larger value
        // would delay it by one frame per step.
        if (pleaserefresh > 0)
        {
            --pleaserefresh;
            if (pleaserefresh == 0)
            {//avoid infinite refreshing
                refresh();
            }
        }
        if (Input.GetKeyDown(KeyCode.Tab) && currentprops != null)
        {
            // Tab is matched against the EventSystem selection, so it works only when an input
            // field created by inspect is selected.
            GameObject o = system.currentSelectedGameObject;
            for (int i = 0; i < currentprops.Length; i++)
            {
                uiprop up = currentUIs[i].GetComponent<uiprop>();
                if (up)
                {
                    InputField ifc = null;
                    for (int j = 0; j < up.IFs.Length; j++)
                    {
                        if (up.IFs[j].gameObject == o)
                        {
                            // Moves to the next field of the same widget first, for example from
                            // the x field to the y field of a Vector3.
                            if (j + 1 < up.IFs.Length)
                            {
                                ifc = up.IFs[j + 1];
                            }
                            else
                            {
                                //select next valid uiprop
                                i++;
                                // After the last field of a widget, the search continues in later
                                // widgets. Inactive ones from closed groups and ones without input
                                // fields are skipped.
                                while (i < currentprops.Length)
                                {
                                    if (currentUIs[i].activeSelf)
                                    {
                                        uiprop ifcup = currentUIs[i].GetComponent<uiprop>();
                                        if (ifcup.IFs.Length != 0)
                                        {
                                            ifc = ifcup.IFs[0];
                                            // Pushing i to the end stops both this while loop and
                                            // the outer for loop once a target is found.
                                            i = currentprops.Length;
                                        }
                                    }
                                    i++;
                                }
                            }
                            break;
                        }
                    }
                    if (ifc)
                    {
                        // The simulated click activates the field for typing, and
                        // SetSelectedGameObject moves the selection there so the next Tab and
                        // onifchange see it. If the last field was selected, ifc stays null and
                        // nothing moves.
                        ifc.OnPointerClick(new PointerEventData(system));
                        system.SetSelectedGameObject(ifc.gameObject, new BaseEventData(system));
                    }
                }
            }
        }
    }

}
