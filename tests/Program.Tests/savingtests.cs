/*
 * Drives the scene-3 editor, and the login scene's cloud client, to check that scenes, Python
 * programs and pupils' solutions are saved, listed, loaded and deleted on the server. Each test
 * signs in with its own user id through editor, places props through the library and toolbox with
 * spawn and programmable, and acts through the same clicks a user makes (app.run, app.pick,
 * answer). The outcome is checked on the server itself, with commands sent by server and crypted,
 * or in the scene after a reload. Many settings are statics (the menu mode, the sub-user, the
 * player mode, the quota), so a test that changes one sets it back in a finally block. idle is
 * called between steps because a shown message or disabled interaction makes the next click miss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using CompressString;
using RLD;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene 3: saving, loading and deleting scenes, programs and solutions through the server stand-in
public class savingtests
{
    /// <summary>
    /// Looked up again on each use, because app.load(3) replaces the scene and its talsaromain.
    /// </summary>
    static talsaromain t => UnityEngine.Object.FindObjectOfType<talsaromain>();

    // The editor (scene 3), signed in as a user of our own so that each test has its own rows on the server
    static void editor(string id)
    {
        // The same id goes to login and to xyz, so the client's requests and the server commands
        // below address the same rows.
        app.signedin("3");
        login.talsarouserid = xyz.userid = id;
        talsaromainmenu.mode = 0;
        talsaromainmenu.subuserid = "";
        mainscript.pleaseopensubuserid = "";
        mainscript.pleaseopensceneid = "";
        language.newlang = "fr";
        talsaromain.scenechanged = false;
        // Empty sub-user and pending-open ids keep mainscript from opening a pupil's solution on
        // load; only the solution tests set them.
        talsaromain.playermode = false; // a static: a test in player mode before would leave it on
        app.load(3);
        Assert.NotNull(t);
        idle(true);
    }

    // Until no message is shown (each stays its time, in real time) and the scene takes clicks again: a user reads it
    static void idle(bool interact = false)
    {
        // The private msg field holds the message currently on screen, or null when none is shown.
        FieldInfo msg = typeof(talsaromain).GetField("msg", BindingFlags.NonPublic | BindingFlags.Instance);
        DateTime end = DateTime.Now.AddSeconds(10);
        // A || interact && B groups as A || (interact && B): without interact, only the message is
        // awaited. After 10 seconds the loop ends without failing, and the next assertion reports
        // the problem.
        while (DateTime.Now < end && ((msg.GetValue(t) as GameObject) != null || interact && talsaromain.interactdisabled))
        {
            Host.Frame();
            System.Threading.Thread.Sleep(10);
        }
    }

    // A panel's button, by its label
    static void answer(GameObject panel, string label)
    {
        // Inactive children are searched too; First throws when no button has that label.
        Button b = panel.GetComponentsInChildren<Button>(true).First(x => x.GetComponentInChildren<Text>(true)?.text == label);
        string path = b.name;
        // Builds the full hierarchy path for the click command: a button b under panel under
        // Canvas gives Canvas/panel/b.
        for (Transform p = b.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
        app.run("click " + path);
    }

    // A command straight to the server, and its decrypted answer
    static string server(string cmd)
    {
        xyz x = t.xyz;
        string r = "";
        // The command goes out encrypted as the r query parameter, in the same way the client
        // sends it.
        x.CryptString(cmd, ref r);
        // .Result blocks, so the test stays on the thread that runs the frames.
        string body = new HttpClient().GetStringAsync(xyz.endpoint + "?r=" + r).Result;
        // a long answer comes in crypted chunks separated by $
        return string.Concat(body.Substring(1, body.Length - 2).Split('$').Select(c => { string a = ""; x.DecryptString(c, ref a); return a; }));
    }

    /// <summary>
    /// Substring(5) drops the five-character head (the client's answers show it as *OKI*); each
    /// entry ends with ';' and its fields are split by '%', the name being field 0.
    /// </summary>
    static string[] scenes(string id) => server("V*" + id).Substring(5).Split(';', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split('%')[0]).ToArray();
    /// <summary>
    /// The same listing for programs, keyed by the user and the device's internal name.
    /// </summary>
    static string[] progs(string id, string dev) => server("W*" + id + "*" + dev).Substring(5).Split(';', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split('%')[0]).ToArray();
    /// <summary>
    /// Field 3 of a scene's entry is the id that solutions refer to; with no such name First
    /// throws.
    /// </summary>
    static string sceneid(string id, string name) => server("V*" + id).Substring(5).Split(';').Select(s => s.Split('%')).First(s => s[0] == name)[3];

    /// <summary>
    /// show returns the scene's visible elements as text, so one substring test covers a path or a
    /// label.
    /// </summary>
    static bool shown(string text) => app.run("show").Contains(text);
    static bool browser() => app.until(() => GameObject.Find("FileBrowser") != null);
    static bool box() => app.until(() => GameObject.Find("EasyMessageBox") != null);

    // ---- the props, from the editor's library ----
    static GameObject prefab<T>() where T : Component
    {
        // Returns the first prefab, across all libraries in order, that carries a T component.
        for (int l = 0; l < RTPrefabLibDb.Get.NumLibs; l++)
            for (int p = 0; p < RTPrefabLibDb.Get.GetLib(l).NumPrefabs; p++)
            {
                GameObject g = RTPrefabLibDb.Get.GetLib(l).GetPrefab(p).UnityPrefab;
                if (g != null && g.GetComponent<T>() != null) return g;
            }
        throw new Exception("no " + typeof(T).Name + " in the library");
    }

    // A prop from its library button, selected and placed through the toolbox's position (metres: 1 unit = 10 cm)
    static GameObject spawn<T>(Vector3 at) where T : Component
    {
        RTPrefab rt = null;
        // The outer loop stops once rt is set and break ends the inner one, so the first match in
        // library order is used, as in prefab.
        for (int l = 0; l < RTPrefabLibDb.Get.NumLibs && rt == null; l++)
            for (int p = 0; p < RTPrefabLibDb.Get.GetLib(l).NumPrefabs; p++)
                if (RTPrefabLibDb.Get.GetLib(l).GetPrefab(p).UnityPrefab.GetComponent<T>() != null) { rt = RTPrefabLibDb.Get.GetLib(l).GetPrefab(p); break; }
        Assert.NotNull(rt);
        idle(true);
        app.deselect();
        // The quotes keep the path one argument when the prefab name holds spaces.
        app.run("click \"Canvas/edittoolbox/library/" + rt.UnityPrefab.name + "\"");
        idle(true);
        // The last T that FindObjectsOfType returns is taken as the newly placed one.
        GameObject g = UnityEngine.Object.FindObjectsOfType<T>().Last().gameObject;
        select(g);
        app.run("click settransformtab");
        // The toolbox shows tenths of a world unit, so at.x = 1 types 0.1; Invariant keeps the
        // decimal point '.', whatever the culture.
        app.run(FormattableString.Invariant($"type {tb}position/x {at.x / 10}"));
        app.run(FormattableString.Invariant($"type {tb}position/y {at.y / 10}"));
        app.run(FormattableString.Invariant($"type {tb}position/z {at.z / 10}"));
        return g;
    }

    /// <summary>
    /// Path of the transform tab's fields within the object toolbox.
    /// </summary>
    const string tb = "Canvas/panelobject/objecttoolbox/tab0/";

    // The selected prop's colour, through its Couleur button and the colour picker
    static void paint(string hex)
    {
        app.run("click setiostab");
        app.run("click setbodycolor");
        // Six hex digits: C80A14 gives red 200, green 10, blue 20, as the round-trip test reads
        // back.
        app.run("type UI_ColorPicker/hex " + hex);
        app.run("click UI_ColorPicker/ok");
    }

    static msystem[] systems() => UnityEngine.Object.FindObjectsOfType<msystem>();
    /// <summary>
    /// Reads _Color from the renderer's material as a byte colour, so exact values can be compared.
    /// </summary>
    static Color32 colour(GameObject g) => (Color32)g.GetComponent<Renderer>().material.GetColor("_Color");
    static void select(GameObject g)
    {
        idle(true);
        app.select(g);
        // Fails at once when the click selected something else, before a later step acts on the
        // wrong prop.
        Assert.Equal(g, talsaromain.selectedObjects.FirstOrDefault());
    }

    // An object that holds a program (Python): the manager prop carries the interpreters, as the robots do
    static GameObject programmable(Vector3 at, string python)
    {
        GameObject g = spawn<manager>(at);
        app.deselect();   // its program is set below: a later selection shows it
        // is_initprog is called before prog is set, and two frames then let the component take it
        // in.
        g.GetComponent<interpretor>().is_initprog();
        g.GetComponent<ipython>().prog = python;
        Host.RunFrames(2);
        idle();
        return g;
    }

    static void savescene(string name)
    {
        idle(true);
        app.run("click save");
        app.pick(name);
        // box() waits for a dialog through app.until; when the name is new and none comes, the
        // save goes on after that wait. When an overwrite prompt comes, Oui accepts it.
        if (box() && shown("Ecraser"))
            app.run("click Oui");
    }

    static void panels()
    {
        // Both private modes set to 0, which makes save and load open the talsaromain panels
        // (filesavedlg, fileloaddlg) rather than the FileBrowser.
        typeof(talsaromain).GetField("savedlgmode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(t, 0);
        typeof(talsaromain).GetField("loaddlgmode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(t, 0);
    }

    // ---- job: StringCompressor ----
    [Fact]
    public void the_compressor_restores_bytes_and_strings()
    {
        // 3000 bytes repeating 0..6 are redundant enough that the compressed form must be shorter.
        byte[] b = Enumerable.Range(0, 3000).Select(i => (byte)(i % 7)).ToArray();
        byte[] c = StringCompressor.Compress(b);
        Assert.True(c.Length < b.Length);
        Assert.Equal(b, StringCompressor.Decompress(c));
        // Accented characters check that the string form keeps its text through encoding.
        Assert.Equal("Scène à sauver", StringCompressor.DecompressString(StringCompressor.CompressString("Scène à sauver")));
    }

    // ---- the cloud client's commands against the server stand-in (X, V/v, Y, D; x, W/w, y, d; o, A), from the login scene's xyz ----
    [Fact]
    public void the_cloud_client_stores_lists_loads_and_deletes()
    {
        app.signedin("3");
        login.talsarouserid = xyz.userid = "520";
        // Scene 1 hosts the xyz client; its requests are awaited through the static phase fields.
        app.load(1);
        xyz x = UnityEngine.Object.FindObjectOfType<xyz>();
        byte[] scene = Enumerable.Range(0, 400).Select(i => (byte)i).ToArray();
        x.savescene("maison", scene);
        // Each request's phase reaches 3 when its answer is stored in the matching answer field.
        Assert.True(app.until(() => xyz.phase7 == 3));
        Assert.StartsWith("*OKI", x.answer7);
        x.getscenelist("520", false);
        Assert.True(app.until(() => xyz.phase9 == 3));
        Assert.StartsWith("*OKI*maison%", x.answer9);
        x.loadscene("maison");
        Assert.True(app.until(() => xyz.phase8 == 3));
        // The load answer is the saved bytes as uppercase hex with no dashes, after the *OKI*
        // head.
        Assert.Equal("*OKI*" + BitConverter.ToString(scene).Replace("-", ""), x.answer8);
        x.deletescene("maison");
        Assert.True(app.until(() => xyz.phase16 == 3));
        Assert.StartsWith("*OKI", x.answer16);

        x.saveprog("p1", "mbot", new byte[] { 1, 2, 255 });
        Assert.True(app.until(() => xyz.phase11 == 3));
        x.getproglist("520", false, "mbot");
        Assert.True(app.until(() => xyz.phase12 == 3));
        Assert.StartsWith("*OKI*p1%", x.answer12);
        x.loadprog("p1", "mbot");
        Assert.True(app.until(() => xyz.phase10 == 3));
        // {1, 2, 255} comes back as 0102FF.
        Assert.Equal("*OKI*0102FF", x.answer10);
        x.deleteprog("p1", "mbot");
        Assert.True(app.until(() => xyz.phase17 == 3));
        Assert.StartsWith("*OKI", x.answer17);

        byte[] sol = new byte[] { 77, 83, 79, 49, 58, 0, 0, 0, 0 };
        x.savesolution("91", "5", sol);
        Assert.True(app.until(() => xyz.phase22 == 3));
        x.loadsolution("91", "5");
        // Loading a solution ends at phase 4 and gives raw bytes in data24, compared as they were
        // sent.
        Assert.True(app.until(() => xyz.phase24 == 4));
        Assert.Equal(sol, x.data24);
    }

    // ---- save the scene ----
    [Fact]
    public void a_scene_is_saved_through_the_cloud_file_browser()
    {
        editor("501");
        // Seeds a scene named ancienne (data 00) for user 501, so the browser has an entry to
        // show.
        server("X*ancienne*00*501");
        spawn<cube>(new Vector3(1, 0, 0));
        app.run("click save");
        Assert.True(browser());
        Assert.True(shown("FileBrowser/entries/ancienne"));
        app.pick("atelier");
        Assert.True(app.until(() => scenes("501").Contains("atelier")));
        // A completed save clears the changed flag.
        Assert.False(talsaromain.scenechanged);
    }

    [Fact]
    public void the_messages_say_what_happened()
    {
        editor("517");
        spawn<cube>(new Vector3(1, 0, 0));
        app.run("click save");
        app.pick("atelier");
        DateTime end = DateTime.Now.AddSeconds(10);
        // Waits for message slot 1 itself, since idle would wait for it to go away.
        while (DateTime.Now < end && !t.msgs[1].activeSelf)
            Host.Frame();
        Assert.Contains("Canvas/msg1/message text \"Enregistrement de la scène : terminé\"", app.run("show"));
        // Slot 3 holds the failure text even while hidden; only its wording is checked.
        Assert.Equal("Echec : Enregistrement de la scène", t.msgs[3].GetComponentInChildren<Text>(true).text);
    }

    [Fact]
    public void saving_over_a_scene_asks_first()
    {
        editor("502");
        spawn<cube>(new Vector3(1, 0, 0));
        savescene("atelier");
        Assert.True(app.until(() => scenes("502").Contains("atelier")));
        // Y returns the stored scene, kept to tell whether it changes.
        string before = server("Y*502*atelier");
        spawn<sphere>(new Vector3(0, 2, 0));
        idle(true);
        app.run("click save");
        app.pick("atelier");
        Assert.True(box() && shown("Ecraser atelier?"));
        app.run("click Non");
        // The condition never holds, so until runs its whole span of 20: time in which a save sent
        // after Non would have reached the server.
        app.until(() => false, 20);
        Assert.Equal(before, server("Y*502*atelier"));
        savescene("atelier");
        // The sphere added earlier makes the second save differ from before.
        Assert.True(app.until(() => server("Y*502*atelier") != before));
    }

    [Fact]
    public void a_save_beyond_the_quota_shows_its_message()
    {
        editor("503");
        server("X*premiere*00*503");
        // With one scene seeded, a limit of 1 makes the next save exceed it; the finally restores
        // the limit for the other tests.
        serverhost.MaxScenes = 1;
        try
        {
            spawn<cube>(new Vector3(1, 0, 0));
            app.run("click save");
            app.pick("deuxieme");
            Assert.True(box());
            Assert.True(shown("Votre quota de sauvegarde de scènes est dépassé"));
            Assert.DoesNotContain("deuxieme", scenes("503"));
        }
        finally { serverhost.MaxScenes = int.MaxValue; }
    }

    // ---- load a scene (the round trip) ----
    [Fact]
    public void a_scene_saved_and_loaded_again_comes_back_the_same()
    {
        editor("504");
        spawn<cube>(new Vector3(1, 0.5f, 2));
        paint("C80A14");
        spawn<text3d>(new Vector3(-2, 0, 3));
        app.run("click setiostab");
        app.run("type thetext Bonjour");
        paint("0000FF");
        spawn<sphere>(new Vector3(0, 1, -4));
        Host.RunFrames(3);
        // Sorted by display name so that the order matches after the reload.
        var before = systems().Select(m => (m.internalname, m.displayname, m.transform.position)).OrderBy(v => v.displayname).ToList();
        savescene("salle");
        Assert.True(app.until(() => scenes("504").Contains("salle")));

        talsaromain.scenechanged = false;
        // Reloading scene 3 clears every prop, so what comes back can only come from the server.
        app.load(3);
        idle(true);
        Assert.Empty(systems());
        app.run("click load");
        app.pick("salle");
        // A prop's deferedload becomes null once its delayed loading has ended.
        Assert.True(app.until(() => systems().Length == 3 && systems().All(m => m.deferedload == null)));
        Host.RunFrames(5);
        var after = systems().Select(m => (m.internalname, m.displayname, m.transform.position)).OrderBy(v => v.displayname).ToList();
        Assert.Equal(before.Count, after.Count);
        for (int i = 0; i < before.Count; i++)
        {
            Assert.Equal(before[i].internalname, after[i].internalname);
            Assert.Equal(before[i].displayname, after[i].displayname);
            // Positions are compared within 0.001, not exactly.
            Assert.True(Vector3.Distance(before[i].position, after[i].position) < 0.001f, before[i] + " / " + after[i]);
        }
        Assert.Equal(new Color32(200, 10, 20, 255), colour(UnityEngine.Object.FindObjectOfType<cube>().gameObject));
        text3d t2 = UnityEngine.Object.FindObjectOfType<text3d>();
        Assert.Equal("Bonjour", t2.TM.text);
        Assert.Equal(new Color32(0, 0, 255, 255), (Color32)t2.TM.color);
    }

    [Fact]
    public void loading_into_a_changed_scene_asks_first()
    {
        editor("505");
        // Stores the current project, holding no prop yet, as vide.
        server("X*vide*" + BitConverter.ToString(talsaromain.projecttobytes()).Replace("-", "") + "*505");
        spawn<cube>(new Vector3(1, 0, 0));
        Assert.True(talsaromain.scenechanged);
        app.run("click load");
        Assert.NotNull(GameObject.Find("confirmerasecurrent"));
        Assert.Null(GameObject.Find("FileBrowser"));
        // Oui on the confirmation clears the scene before the browser opens.
        answer(t.confirmerasecurrent, "Oui");
        Assert.True(browser());
        Assert.Empty(systems());
        app.pick("vide");
        // Waits long enough for any load to finish; vide must leave the scene without systems.
        app.until(() => false, 30);
        Assert.Empty(systems());
    }

    // ---- delete a scene ----
    [Fact]
    public void a_scene_is_deleted_from_the_file_browser()
    {
        editor("506");
        server("X*brouillon*00*506");
        app.run("click load");
        // The second argument makes pick use the entry's delete action rather than opening it.
        app.pick("brouillon", "delete");
        Assert.True(box() && shown("Supprimer brouillon?"));
        app.run("click Oui");
        Assert.True(app.until(() => !scenes("506").Contains("brouillon")));
    }

    [Fact]
    public void a_global_scene_is_read_only()
    {
        editor("513");
        // A scene stored under user id 0 is listed to every user and cannot be deleted from the
        // editor.
        server("X*modele513*00*0");
        app.run("click load");
        Assert.True(browser());
        Assert.True(shown("FileBrowser/entries/modele513"));
        app.pick("modele513", "delete");
        Assert.True(box() && shown("Le fichier est en lecture seule"));
        app.run("click OK");
        Assert.Contains("modele513", scenes("0"));
        server("D*modele513*0"); // global scenes are listed to every user: leave none to the other tests
    }

    // ---- the selected object's program ----
    [Fact]
    public void a_program_saved_and_loaded_again_is_the_same()
    {
        editor("507");
        GameObject g = programmable(new Vector3(0, 0, 0), "while True:\n    print('bip')\n");
        // The device's internal name keys its programs on the server.
        string dev = g.GetComponent<msystem>().internalname;
        select(g);
        app.run("click saveprog");
        app.pick("clignote");
        Assert.True(app.until(() => progs("507", dev).Contains("clignote")));
        // Cleared so that the awaited non-empty program can only come from the load.
        g.GetComponent<ipython>().prog = "";
        idle(true);
        app.run("click loadprog");
        app.pick("clignote");
        Assert.True(app.until(() => g.GetComponent<ipython>().prog != ""));
        Assert.Equal("while True:\n    print('bip')\n", g.GetComponent<ipython>().prog);
    }

    [Fact]
    public void a_program_is_deleted_from_the_file_browser()
    {
        editor("508");
        GameObject g = programmable(new Vector3(0, 0, 0), "print(1)");
        string dev = g.GetComponent<msystem>().internalname;
        // Seeds program vieux for this device through the lowercase x command.
        server("x*vieux*00*508*" + dev);
        select(g);
        app.run("click loadprog");
        app.pick("vieux", "delete");
        Assert.True(box() && shown("Supprimer vieux?"));
        app.run("click Oui");
        Assert.True(app.until(() => !progs("508", dev).Contains("vieux")));
    }

    // ---- the panels' own path (filemode), scenes and programs ----
    [Fact]
    public void the_save_and_load_panels_save_overwrite_load_and_delete()
    {
        editor("509");
        panels();
        server("X*ancienne*00*509");
        spawn<cube>(new Vector3(3, 0, 1));
        app.run("click save");
        Assert.True(t.filesavedlg.activeInHierarchy);
        // Only the seeded ancienne is listed at first.
        Assert.True(app.until(() => t.sdd.options.Count == 1));
        app.run("type filename nouvelle");
        // Typing a name makes the OK button appear.
        Assert.True(t.filesaveok.activeSelf);
        idle();
        app.run("click saveok");
        Assert.True(app.until(() => scenes("509").Contains("nouvelle")));

        // an existing name: the warning, cancelled, then accepted
        string before = server("Y*509*ancienne");
        idle(true);
        app.run("click save");
        Assert.True(app.until(() => t.sdd.options.Count == 2));
        // Choosing an entry fills the name field, as the next assertion shows.
        app.run("choose sdd " + t.sdd.options.FindIndex(o => o.text == "nouvelle"));
        Assert.Equal("nouvelle", t.filename.text);
        app.run("choose sdd " + t.sdd.options.FindIndex(o => o.text == "ancienne"));
        Assert.Equal("ancienne", t.filename.text);
        idle();
        app.run("click saveok");
        // An existing name brings the overwrite warning instead of saving.
        Assert.True(t.scenefileoverwritewarning.activeSelf);
        app.run("click overwritecancel");
        Assert.False(t.scenefileoverwritewarning.activeSelf);
        app.until(() => false, 20);
        Assert.Equal(before, server("Y*509*ancienne"));
        idle(true);
        app.run("click save");
        Assert.True(app.until(() => t.sdd.options.Count == 2));
        app.run("type filename ancienne");
        idle();
        app.run("click saveok");
        idle();
        app.run("click overwriteok");
        Assert.True(app.until(() => server("Y*509*ancienne") != before));

        // load through the panel
        talsaromain.scenechanged = false;
        idle();
        app.run("click load");
        Assert.True(t.fileloaddlg.activeInHierarchy);
        Assert.True(app.until(() => t.ldd.options.Exists(o => o.text == "nouvelle") && t.ldd.options.Exists(o => o.text == "ancienne")));
        app.run("choose ldd " + t.ldd.options.FindIndex(o => o.text == "nouvelle"));
        Assert.Equal("nouvelle", t.filename2.text);
        idle();
        app.run("click loadok");
        // The cube was placed at toolbox values 0.3, 0, 0.1 and comes back at world (3, 0, 1).
        Assert.True(app.until(() => systems().Length == 1 && systems()[0].transform.position == new Vector3(3, 0, 1)));

        // delete through the panel
        idle(true);
        app.run("click load");
        Assert.True(app.until(() => t.ldd.options.Exists(o => o.text == "ancienne")));
        app.run("choose ldd " + t.ldd.options.FindIndex(o => o.text == "ancienne"));
        idle();
        app.run("click deletefile");
        Assert.True(app.until(() => !scenes("509").Contains("ancienne")));
        // A delete also closes the load panel.
        Assert.False(t.fileloaddlg.activeSelf);
    }

    [Fact]
    public void the_panels_save_and_load_a_program()
    {
        editor("510");
        panels();
        GameObject g = programmable(new Vector3(0, 0, 0), "print('panneau')");
        string dev = g.GetComponent<msystem>().internalname;
        select(g);
        app.run("click saveprog");
        Assert.True(t.filesavedlg.activeInHierarchy);
        app.run("type filename prog1");
        idle();
        app.run("click saveok");
        Assert.True(app.until(() => progs("510", dev).Contains("prog1")));
        g.GetComponent<ipython>().prog = "";
        idle(true);
        app.run("click loadprog");
        // The only program saved for this device is prog1, so index 0 is it.
        Assert.True(app.until(() => t.ldd.options.Count == 1));
        app.run("choose ldd 0");
        idle();
        app.run("click loadok");
        Assert.True(app.until(() => g.GetComponent<ipython>().prog == "print('panneau')"));
        // Closes both panels so the editor is left without an open panel.
        app.run("click savecancel");
        app.run("click loadcancel");
    }

    // ---- a pupil's solution ----
    [Fact]
    public void a_pupils_solution_is_saved_and_opened_again_by_the_teacher()
    {
        editor("511");
        GameObject g = programmable(new Vector3(0, 0, 0), "print('sujet')");
        // playercanusepython marks this prop's program as one a pupil may change, which the
        // solution bytes then carry.
        g.GetComponent<msystem>().playercanusepython = true;
        savescene("exercice");
        Assert.True(app.until(() => scenes("511").Contains("exercice")));
        string id = sceneid("511", "exercice");

        // the pupil's answer, sent as playfromplaymode sends it
        g.GetComponent<ipython>().prog = "print('solution')";
        // The solution is saved under sub-user 77 and the scene id from the listing.
        t.xyz.savesolution("77", id, talsaromain.solutiontobytes());
        Assert.True(app.until(() => global::xyz.phase22 == 3));
        Assert.StartsWith("*OKI", global::xyz.answer22);

        // the teacher opens it (mainscript.onseeclick): the scene, then the solution over it
        talsaromain.scenechanged = false;
        app.load(3);
        idle(true);
        // Set after the load so that mainscript acts on them in the new scene: it opens the scene
        // and puts the solution over it.
        mainscript.pleaseopensubuserid = "77";
        mainscript.pleaseopensceneid = id;
        mainscript.pleaseopensubusedchallenge = "exercice";
        Assert.True(app.until(() => UnityEngine.Object.FindObjectOfType<ipython>() is ipython p && p.prog == "print('solution')"));
    }

    [Fact]
    public void a_pupil_in_player_mode_gets_the_solution_back_and_saves_it_on_play()
    {
        editor("512");
        GameObject g = programmable(new Vector3(0, 0, 0), "print('sujet')");
        g.GetComponent<msystem>().playercanusepython = true;
        savescene("defi");
        Assert.True(app.until(() => scenes("512").Contains("defi")));
        string id = sceneid("512", "defi");
        g.GetComponent<ipython>().prog = "print('avant')";
        t.xyz.savesolution("79", id, talsaromain.solutiontobytes());
        Assert.True(app.until(() => global::xyz.phase22 == 3));

        // the pupil (a sub-user of 512) opens the scene in player mode: the solution comes over it
        talsaromain.scenechanged = false;
        // Mode 1 with a sub-user and its visible scenes puts the editor in player mode for pupil
        // 79.
        talsaromainmenu.mode = 1;
        talsaromainmenu.subuserid = "79";
        talsaromainmenu.subuservisiblescenes = "defi";
        try
        {
            app.load(3);
            idle(true);
            app.run("click playeronlyloadbutton");
            app.pick("defi");
            // Up to 600 for the scene and then the solution to arrive; the program must be the one
            // saved earlier.
            Assert.True(app.until(() => UnityEngine.Object.FindObjectOfType<ipython>() is ipython p && p.prog == "print('avant')", 600));
            // The loaded scene's id is what play uses to save the solution.
            Assert.Equal(id, talsaromain.lastsceneid);

            // play: the solution is saved
            UnityEngine.Object.FindObjectOfType<ipython>().prog = "print('apres')";
            idle();
            app.run("click playfromplaymode");
            Assert.True(app.until(() => global::xyz.phase22 == 3));
            // The A command returns raw solution bytes, so they are fetched as bytes and not
            // decrypted like the text answers of server.
            byte[] saved = new HttpClient().GetByteArrayAsync(xyz.endpoint + "?r=" + crypted("A*79*" + id)).Result;
            UnityEngine.Object.FindObjectOfType<ipython>().prog = "";
            // bytestosolution returns 0 here and writes the saved program back into the cleared
            // prop.
            Assert.Equal(0, talsaromain.bytestosolution(saved));
            Assert.Equal("print('apres')", UnityEngine.Object.FindObjectOfType<ipython>().prog);
        }
        finally
        {
            // Player mode and the menu statics outlive the scene, so they are reset even when an
            // assertion fails.
            talsaromain.playermode = false;
            talsaromainmenu.mode = 0;
            talsaromainmenu.subuserid = "";
            talsaromainmenu.subuservisiblescenes = "";
        }
    }

    static string crypted(string cmd)
    {
        string r = "";
        t.xyz.CryptString(cmd, ref r);
        return r;
    }
}
