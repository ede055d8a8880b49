using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

// Scene 3: the files' part of the editor: the buttons of the scene and of the selected object's program, the save and
// load panels (savedlgmode/loaddlgmode 0) with their name fields and dropdowns, and the overwrite warnings.
// Called by scene3() once the panels exist (filesavedlg, fileloaddlg, filesaveok, fileloadok, the warnings) and
// before build.fill(t), so that the fields made here are the ones the code uses.
public static partial class scenebuilders
{
    static void savingui(talsaromain t, GameObject canvas)
    {
        // The actions (the cloud file browser opens in their place when savedlgmode/loaddlgmode is 1)
        GameObject tb = t.edittoolbox != null ? t.edittoolbox : canvas;
        missingbutton(canvas, tb, "save", t.save, "Enregistrer");
        missingbutton(canvas, tb, "load", t.load, "Charger");
        GameObject po = t.panelobject != null ? t.panelobject : canvas;
        missingbutton(canvas, po, "saveprog", t.saveprog, "Enregistrer le programme");
        missingbutton(canvas, po, "loadprog", t.loadprog, "Charger le programme");

        // The player's own load button (in the player's toolbox; hidden when a multi-user session is joined)
        if (t.playeronlyloadbutton.GetComponent<Button>() == null)
        {
            if (t.onlyplaytoolbox != null)
                t.playeronlyloadbutton.transform.SetParent(t.onlyplaytoolbox.transform, false);
            t.playeronlyloadbutton.AddComponent<Button>().onClick.AddListener(t.load);
            build.text(t.playeronlyloadbutton, "Text", "Charger");
            t.playeronlyloadbutton.SetActive(true);
        }

        // The save panel: the name, the existing files, OK (shown when the name is valid), cancel
        GameObject s = t.filesavedlg;
        t.saveicon = build.ui<RawImage>(s, "saveicon");
        t.filename = build.input(s, "filename", "Nom du fichier...");
        t.filename.onValueChanged.AddListener(v => t.savefilenamechange());
        t.sdd = filedropdown(s, "sdd");
        t.sdd.onValueChanged.AddListener(v => t.sddvaluechange());
        t.filesaveok.transform.SetParent(s.transform, false);
        build.button(t.filesaveok, "saveok", t.saveok, "OK");
        build.button(s, "savecancel", t.savecancel, "Annuler");

        // The load panel: the same, and delete (shown for the user's own files)
        GameObject l = t.fileloaddlg;
        t.loadicon = build.ui<RawImage>(l, "loadicon");
        t.filename2 = build.input(l, "filename2", "Nom du fichier...");
        t.filename2.onValueChanged.AddListener(v => t.loadfilenamechange());
        t.ldd = filedropdown(l, "ldd");
        t.ldd.onValueChanged.AddListener(v => t.lddvaluechange());
        t.fileloadok.transform.SetParent(l.transform, false);
        build.button(t.fileloadok, "loadok", t.loadok, "OK");
        build.button(l, "loadcancel", t.loadcancel, "Annuler");
        t.deletebutton = build.button(l, "deletefile", t.deletefile, "Supprimer").gameObject;

        // "Ecraser ... ?": the name shown, yes or no
        foreach (GameObject w in new[] { t.scenefileoverwritewarning, t.progfileoverwritewarning })
        {
            build.ui<TextMeshProUGUI>(w, "name");
            build.button(w, "overwriteok", t.overwriteok, "Oui");
            build.button(w, "overwritecancel", t.overwritecancel, "Non");
        }
    }

    // A button for the handler, unless the scene already has one of that name
    static void missingbutton(GameObject canvas, GameObject parent, string name, UnityAction onclick, string label)
    {
        if (findnamed(canvas.transform, name) == null)
            build.button(parent, name, onclick, label);
    }

    static Transform findnamed(Transform t, string name)
    {
        if (t.name == name)
            return t;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform f = findnamed(t.GetChild(i), name);
            if (f != null)
                return f;
        }
        return null;
    }

    static TMP_Dropdown filedropdown(GameObject parent, string name)
    {
        TMP_Dropdown d = build.ui<TMP_Dropdown>(parent, name);
        d.captionText = build.ui<TextMeshProUGUI>(d.gameObject, "Label");
        return d;
    }
}
