/*
 * Builds in code the canvases of the main menu, setup, sub-users and groups scenes. Each starts
 * with canvasscene, which makes the canvas with language, xyz and the scene's script. It then
 * wires buttons and inputs to that script's handlers and assigns its fields by hand. The sub-users
 * and groups scenes share their list UI through listui, whose hidden holder then receives their
 * cell and button models. build.fill runs after the hand assignments, so it only touches fields
 * still left unset.
 */
using UnityEngine;
using UnityEngine.UI;

// Scenes 2 (main menu), 5 (setup), 6 (sub-users) and 7 (groups)
public static partial class scenebuilders
{
    // A scene's canvas ("Canvas") holding the language and xyz components, then the scene's script T
    static T canvasscene<T>(out GameObject c, out language l, out xyz x) where T : MonoBehaviour
    {
        c = build.canvas("Canvas");
        l = c.AddComponent<language>();
        x = c.AddComponent<xyz>();
        // Returns the script so the caller can wire it; the out parameters hand back the canvas
        // and the two shared components.
        return c.AddComponent<T>();
    }

    // Main menu
    static void scene2()
    {
        talsaromainmenu m = canvasscene<talsaromainmenu>(out GameObject c, out language l, out xyz x);
        m.xyz = x;
        m.licenceinfos = build.text(c, "licenceinfos", "");
        // Passed true, so it is the only panel here built visible; startingpanel uses panel's
        // hidden default.
        m.sceneeditorpanel = build.panel(c, "sceneeditorpanel", null, true);
        build.button(m.sceneeditorpanel, "onleveleditor", m.onleveleditor, "Editeur de scènes");
        GameObject play = build.ui(c, "playerpanel");
        m.muif = build.input(play, "muif", "Code de session multi-utilisateurs");
        m.mualiasif = build.input(play, "mualiasif", "Alias");
        build.button(play, "onplay", m.onplay, "Jouer");
        m.deviceeditorpanel = build.panel(c, "deviceeditorpanel", null, true);
        build.button(m.deviceeditorpanel, "ondeviceeditor", m.ondeviceeditor, "Editeur de systèmes");
        // Only the GameObject is kept, because the field holds a GameObject rather than the
        // Button.
        m.setupbutton = build.button(c, "setup", m.setup, "Configuration").gameObject;
        build.button(c, "onfullscreenmode", m.onfullscreenmode);
        build.button(c, "onquit", m.onquit, "Quitter");
        m.startingpanel = build.panel(c, "startingpanel", "Chargement...");
        // Runs last so the fields assigned above are kept and only the empty ones get defaults.
        build.fill(x);
        build.fill(m);
    }

    // Setup: sub-users, groups, scene sharing
    static void scene5()
    {
        setup s = canvasscene<setup>(out GameObject c, out language l, out xyz x);
        s.xyz = x;
        build.button(c, "setusers", s.setusers, "Utilisateurs");
        build.button(c, "setgroups", s.setgroups, "Groupes");
        build.button(c, "sharout", s.sharout, "Partager une scène");
        build.button(c, "sharin", s.sharin, "Importer une scène partagée");
        build.button(c, "home", s.home, "Retour");
        build.fill(x);
    }

    // Sub-users
    static void scene6()
    {
        mainscript m = canvasscene<mainscript>(out GameObject c, out language l, out xyz x);
        m.xyz = x;
        m.subuserscode = build.input(c, "subuserscode");
        // readOnly keeps the user from editing the shown code.
        m.subuserscode.readOnly = true;
        m.filter = build.input(c, "filter", "Filtre");
        // onEndEdit passes the text, which refresh does not take, so the lambda drops it.
        m.filter.onEndEdit.AddListener(v => m.refresh());
        build.button(c, "refresh", m.refresh, "Rafraîchir");
        build.button(c, "onimport", m.onimport, "Importer");
        build.button(c, "onexport", m.onexport, "Exporter");
        build.button(c, "ondeleteall", m.ondeleteall, "Tout effacer");
        build.button(c, "quit", m.quit, "Retour");
        // listui assigns seven of m's fields through out parameters and returns the hidden holder,
        // which then receives the button models.
        GameObject models = listui(c, out m.Immporting, out m.loading, out m.colcontent, out m.content, out m.colnamemodel, out m.linemodel, out m.ifmodel);
        // The first model carries val and del; the second carries val only.
        m.buttonsemodel = butsmodel(models, "buttonsemodel", true);
        m.buttonsemodel2 = butsmodel(models, "buttonsemodel2", false);
        build.fill(x);
        build.fill(m);
    }

    // Groups
    static void scene7()
    {
        mainscriptgrps m = canvasscene<mainscriptgrps>(out GameObject c, out language l, out xyz x);
        m.xyz = x;
        m.subuserscode = build.input(c, "subuserscode");
        m.subuserscode.readOnly = true;
        build.button(c, "refresh", m.refresh, "Rafraîchir");
        build.button(c, "onimport", m.onimport, "Importer");
        build.button(c, "quit", m.quit, "Retour");
        GameObject models = listui(c, out m.Immporting, out m.loading, out m.colcontent, out m.content, out m.colnamemodel, out m.linemodel, out m.ifmodel);
        // Groups add an unchecked toggle cell model that the sub-users scene lacks.
        m.togglemodel = cellmodel(build.toggle(models, "togglemodel", false).gameObject);
        m.buttonsemodel = butsmodel(models, "buttonsemodel", true);
        m.buttonsemodel2 = butsmodel(models, "buttonsemodel2", false);
        build.fill(x);
        // not build.fill(m): its GameObject[,] GOS, which Unity doesn't serialize, stays null
    }

    // The list's common part (sub-users and groups): the import message (hidden), the loading panel, the columns and
    // lines, and the models' holder (hidden) with the column name, line and input cell models; returns the holder
    static GameObject listui(GameObject c, out Text immporting, out GameObject loading, out GameObject colcontent, out GameObject content,
        out GameObject colnamemodel, out GameObject line, out GameObject ifmodel)
    {
        immporting = build.text(c, "Immporting", "");
        // Built hidden with empty text.
        immporting.gameObject.SetActive(false);
        loading = build.panel(c, "loading", "Chargement...");
        colcontent = build.ui(c, "colcontent");
        content = build.ui(c, "content");
        // Hidden by panel's default, so none of the models inside it show.
        GameObject models = build.panel(c, "models", null);
        colnamemodel = build.input(models, "colnamemodel").gameObject;
        line = linemodel(models);
        // Only the input cell goes through cellmodel; the column name model is a bare input.
        ifmodel = cellmodel(build.input(models, "ifmodel").gameObject);
        return models;
    }

    // The list's models, under a hidden holder (their copies in the list are active): a line, a cell (input or toggle)
    // and a line's buttons (val and, for an editable line, del)
    static GameObject linemodel(GameObject models)
    {
        GameObject g = build.ui(models, "linemodel");
        // Lays the line's cells side by side.
        g.AddComponent<HorizontalLayoutGroup>();
        return g;
    }

    static GameObject cellmodel(GameObject g)
    {
        // Returns the same object, so calls can nest around build results.
        g.AddComponent<dataref>();
        g.AddComponent<LayoutElement>();
        return g;
    }

    static GameObject butsmodel(GameObject models, string name, bool del)
    {
        // The buttons holder is itself a cell, so it gets dataref and LayoutElement like the input
        // cells.
        GameObject g = cellmodel(build.ui(models, name));
        buts b = g.AddComponent<buts>();
        // Built with a null onclick, so neither val nor del gets a listener here.
        b.val = build.button(g, "val", null, "Valider").gameObject;
        if (del)
            b.del = build.button(g, "del", null, "Supprimer").gameObject;
        return g;
    }
}
