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
    static void savingui(talsaromain t)
    {
        // The actions (the cloud file browser opens in their place when savedlgmode/loaddlgmode is 1); the program's in progpanel
        build.button(t.toolbox, "save", t.save, "Enregistrer");
        build.button(t.toolbox, "load", t.load, "Charger");
        t.progsavebutton = build.button(t.progpanel, "saveprog", t.saveprog, "Enregistrer le programme").gameObject;
        t.progloadbutton = build.button(t.progpanel, "loadprog", t.loadprog, "Charger le programme").gameObject;

        // The player's own load button (in the player's toolbox; hidden when a multi-user session is joined)
        t.playeronlyloadbutton.transform.SetParent(t.onlyplaytoolbox.transform, false);
        t.playeronlyloadbutton.AddComponent<Button>().onClick.AddListener(t.load);
        build.text(t.playeronlyloadbutton, "Text", "Charger");
        t.playeronlyloadbutton.SetActive(true);

        // The save panel: the name, the existing files, OK (shown when the name is valid), cancel
        filepanel(t.filesavedlg, "save", "filename", "sdd", t.filesaveok, t.savefilenamechange, t.sddvaluechange, t.saveok, t.savecancel,
            out t.saveicon, out t.filename, out t.sdd);

        // The load panel: the same, and delete (shown for the user's own files)
        filepanel(t.fileloaddlg, "load", "filename2", "ldd", t.fileloadok, t.loadfilenamechange, t.lddvaluechange, t.loadok, t.loadcancel,
            out t.loadicon, out t.filename2, out t.ldd);
        t.deletebutton = build.button(t.fileloaddlg, "deletefile", t.deletefile, "Supprimer").gameObject;

        // "Ecraser ... ?": the name shown, yes or no
        foreach (GameObject w in new[] { t.scenefileoverwritewarning, t.progfileoverwritewarning })
        {
            build.ui<TextMeshProUGUI>(w, "name");
            build.button(w, "overwriteok", t.overwriteok, "Oui");
            build.button(w, "overwritecancel", t.overwritecancel, "Non");
        }
    }

    // A save or load panel p: <mode>icon, the name field, the files' list, the scene's OK object (moved into p, holding
    // the <mode>ok button) and <mode>cancel
    static void filepanel(GameObject p, string mode, string field, string list, GameObject ok, UnityAction onname, UnityAction onlist,
        UnityAction onok, UnityAction oncancel, out RawImage icon, out InputField name, out TMP_Dropdown files)
    {
        icon = build.ui<RawImage>(p, mode + "icon");
        name = build.input(p, field, "Nom du fichier...");
        name.onValueChanged.AddListener(v => onname());
        files = filedropdown(p, list);
        files.onValueChanged.AddListener(v => onlist());
        ok.transform.SetParent(p.transform, false);
        build.button(ok, mode + "ok", onok, "OK");
        build.button(p, mode + "cancel", oncancel, "Annuler");
    }

    static TMP_Dropdown filedropdown(GameObject parent, string name)
    {
        TMP_Dropdown d = build.ui<TMP_Dropdown>(parent, name);
        d.captionText = build.ui<TextMeshProUGUI>(d.gameObject, "Label");
        return d;
    }
}
