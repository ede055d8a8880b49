/*
 * Drives the program's scenes the way a user would, through text commands sent with app.run
 * ("type", "click", "choose", "show"), and checks the result both on screen and on the server.
 * Each test first calls user() to set static sign-in state, then loads a scene by build index.
 * server() seeds or reads the server's rows directly by sending an encrypted command and
 * decrypting the answer. The sub-user and group tests find a list's lines from the paths that
 * "show" prints, and wait on listed() or grplisted() after each change. Static fields such as
 * login.lastconnectioncode are shared by all tests, so the tests that change them put them back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Scenes 2, 5, 6, 7: main menu, setup and sharing, sub-users, groups
public class accountstests
{
    // Signed in (app.signedin) as a user of our own, so that each test has its own rows on the server
    static void user(string id, string status = "3", string fullname = "Prof Test::2030-06-30")
    {
        // Status "2", "3" and "5" are used by the tests below: "2" opens the device editor and
        // sharing, "3" is refused both, and "5" hides the editors and setup.
        app.signedin(status, fullname);
        // The same id goes to both fields, so rows seeded through server() under that id are the
        // ones the loaded scenes list.
        login.talsarouserid = xyz.userid = id;
        login.lastpassword = "secret";
        // An empty connection code makes the menu open the usual way; the tests that set "code"
        // must reset it, because this static value outlives the test.
        login.lastconnectioncode = "";
        // Clears a sub-user id left by an earlier sign-in, since the sub-user test checks that it
        // is empty and then filled.
        talsaromainmenu.subuserid = "";
        language.newlang = "fr";
    }

    /// <summary>
    /// The tests compare this index with 1 (login), 2 (menu), 3 (editor), 4 (device editor), 5
    /// (setup), 6 (sub-users) and 7 (groups).
    /// </summary>
    static int scene => SceneManager.GetActiveScene().buildIndex;
    /// <summary>
    /// Searches the whole text dump, so a match may be an object path, a label or a field value.
    /// </summary>
    static bool shown(string text) => app.run("show").Contains(text);

    // A command straight to the server (to seed rows), or to another one on this machine, and its decrypted answer
    static string server(string cmd, int port = 0)
    {
        // Uses the xyz component of the loaded scene for encryption, so this helper is called only
        // after app.load.
        xyz x = UnityEngine.Object.FindObjectOfType<xyz>();
        string r = "", a = "";
        x.CryptString(cmd, ref r);
        HttpClient h = port == 0 ? new HttpClient() : new HttpClient(new HttpClientHandler { UseProxy = false });
        // The encrypted command goes in the r query parameter, and the call blocks on Result until
        // the answer arrives.
        string body = h.GetStringAsync((port == 0 ? xyz.endpoint : "http://127.0.0.1:" + port + "/xyz/xyz2.php") + "?r=" + r).Result;
        // The body's first and last characters are dropped before decrypting; the decrypted text
        // is what the asserts compare, such as "*OKI" or "*NOK".
        x.DecryptString(body.Substring(1, body.Length - 2), ref a);
        return a;
    }

    static string cell(GameObject g) => g.GetComponent<InputField>().text;

    // The list's lines by the paths that show gives them (the last one is the blank line); a line's input cell, toggle and buttons
    static string[] lines() => app.run("show").Split('\n').Where(l => l.StartsWith("Canvas/content/"))
        .Select(l => string.Join("/", l.Split('/').Take(3))).Distinct().ToArray();
    /// <summary>
    /// Sibling clones share a name, and "show" marks the i-th one with "#" and i+1. For example,
    /// nth("ifmodel(Clone)", 0) gives "ifmodel(Clone)" and nth("ifmodel(Clone)", 1) gives
    /// "ifmodel(Clone)#2".
    /// </summary>
    static string nth(string name, int i) => name + (i > 0 ? "#" + (i + 1) : "");
    static string cellof(string line, int col) => line + "/" + nth("ifmodel(Clone)", col);
    static string toggleof(string line, int i) => line + "/" + nth("togglemodel(Clone)", i);
    static string val(string line) => line + "/buttonsemodel(Clone)/val";

    // ---- the sub-users' list ----
    static GameObject[,] subs => mainscript.GOS;
    /// <summary>
    /// Waits until the rows array exists and the loading object is gone; callers assert the result,
    /// so a list that never loads fails the test.
    /// </summary>
    static bool listed() => app.until(() => mainscript.GOS != null && GameObject.Find("Canvas/loading") == null);
    /// <summary>
    /// The last row is the blank entry line, so names() ranges over 0 to last-1. With alice, bob
    /// and the blank line, GetLength(0) is 3, last is 2, and rows 0 and 1 are read.
    /// </summary>
    static int last => subs.GetLength(0) - 1;
    /// <summary>
    /// Skips rows without a name cell and rows whose name is empty.
    /// </summary>
    static string[] names() => Enumerable.Range(0, last).Where(i => subs[i, 0] != null && cell(subs[i, 0]) != "").Select(i => cell(subs[i, 0])).ToArray();

    // A new sub-user typed on the blank line and validated
    static void addsub(string name, string pw)
    {
        // The blank line is the last one listed, so a new entry is always typed there.
        string blank = lines().Last();
        app.run("type " + cellof(blank, 0) + " " + name);
        app.run("type " + cellof(blank, 1) + " " + pw);
        app.run("click " + val(blank));
    }

    // After an answer: the box says it, then the list comes again
    static bool answered(string message)
    {
        // ok is taken before OK is clicked, and the box is closed even when the message is wrong,
        // so the next step does not run behind an open box.
        bool ok = app.until(() => GameObject.Find("Canvas/EasyMessageBox") != null) && shown(message);
        app.run("click OK");
        return ok;
    }

    // ---- main menu ----
    [Fact]
    public void the_menu_shows_the_licence_and_its_end_date()
    {
        // An end date ten days from today makes the menu read "10 jours".
        user("21", "3", "Prof Test::" + DateTime.Today.AddDays(10).ToString("yyyy-MM-dd"));
        app.load(2);
        Assert.True(shown("Licence accordée à Prof Test Edition Standard"));
        Assert.True(shown("Votre licence est encore active pour 10 jours"));
        Assert.True(shown("Canvas/setup"));
    }

    [Fact]
    public void the_menu_opens_the_editor_and_the_player()
    {
        user("22");
        app.load(2);
        app.run("click onleveleditor");
        // The mode values seen here and below are 0 for the editor, 1 for the player and 2 for the
        // device editor.
        Assert.Equal(0, talsaromainmenu.mode);
        Assert.Equal(3, scene);
        app.load(2);
        app.run("type muif ABC123");
        app.run("type mualiasif bob");
        app.run("click onplay");
        Assert.Equal(1, talsaromainmenu.mode);
        // The player's scene change is waited on, while the editor's at 92 is checked right after
        // the click.
        Assert.True(app.until(() => scene == 3));
        // ABC123 is not a known session, so this refusal shows that the player received the typed
        // code.
        Assert.True(app.until(() => shown("Code de session multi utilisateurs non valide"), 20)); // the player read the code
        Assert.Equal("bob", talsaromainmenu.multiuserdisplayname);
    }

    [Fact]
    public void the_device_editor_is_refused_without_premium()
    {
        user("23", "3");
        app.load(2);
        app.run("click ondeviceeditor");
        Assert.True(shown("Vous devez disposer d'une licence Premium"));
        // The lang parameter of the opened URL matches the "fr" set in user().
        Assert.Contains("OpenURL http://software.example?lang=fr", app.run("click \"En savoir plus sur les versions\""));
        Assert.Equal(2, scene);
        user("23", "2");
        app.load(2);
        app.run("click ondeviceeditor");
        Assert.Equal(2, talsaromainmenu.mode);
        Assert.Equal(4, scene);
    }

    [Fact]
    public void the_menu_opens_setup_toggles_full_screen_and_quits()
    {
        user("24");
        app.load(2);
        // Reading the state first lets the check pass whichever mode the screen started in.
        bool full = Screen.fullScreen;
        app.run("click onfullscreenmode");
        Assert.NotEqual(full, Screen.fullScreen);
        app.run("click setup");
        Assert.Equal(5, scene);
        app.load(2);
        app.run("click onquit");
        Assert.Equal(1, scene);
        // Quitting clears the signed-in user id as well as going back to scene 1.
        Assert.Equal("", xyz.userid);
    }

    [Fact]
    public void a_player_only_licence_hides_the_editors_and_setup()
    {
        user("25", "5");
        app.load(2);
        string s = app.run("show");
        Assert.Contains("Mode Player", s);
        Assert.DoesNotContain("onleveleditor", s);
        Assert.DoesNotContain("Canvas/setup", s);
    }

    [Fact]
    public void a_sub_user_signs_in_with_a_connection_code_and_gets_the_group_rights()
    {
        user("26", "5");
        app.load(2);
        // Seeds a sub-user alice in group grpA under owner 26, with password pw1, through the "t"
        // command.
        Assert.StartsWith("*OKI", server("t*26*grpA:alice*pw1"));
        // Group grpA sees scene1, with rights 1 and 0; these come back as subusercanuseeditor "1"
        // and subusercanusedeviceeditor "0".
        Assert.StartsWith("*OKI", server("7*26*grpA*scene1*1*0"));
        // The code is set only after seeding, and the menu is loaded again so that it asks for the
        // sub-user's name.
        login.lastconnectioncode = "code";
        app.load(2);
        Assert.True(shown("Nom d'utilisateur"));
        Assert.DoesNotContain("onleveleditor", app.run("show"));
        app.run("type input1 grpA:alice");
        app.run("type input2 wrong");
        app.run("click OK");
        Assert.True(app.until(() => GameObject.Find("Canvas/EasyMessageBox") != null));
        // A wrong password leaves subuserid empty.
        Assert.Equal("", talsaromainmenu.subuserid);
        app.run("type input1 grpA:alice");
        app.run("type input2 pw1");
        app.run("click OK");
        Assert.True(app.until(() => GameObject.Find("Canvas/sceneeditorpanel") != null));
        Assert.NotEqual("", talsaromainmenu.subuserid);
        Assert.Equal("scene1", talsaromainmenu.subuservisiblescenes);
        Assert.Equal("1", talsaromainmenu.subusercanuseeditor);
        Assert.Equal("0", talsaromainmenu.subusercanusedeviceeditor);
        Assert.Null(GameObject.Find("Canvas/deviceeditorpanel"));
        login.lastconnectioncode = "";
    }

    [Fact]
    public void cancelling_the_sub_user_sign_in_goes_back_to_the_login()
    {
        user("27");
        login.lastconnectioncode = "code";
        app.load(2);
        app.run("click Annuler");
        // Reset before the assert, so that a failing assert does not leave the code set for other
        // tests.
        login.lastconnectioncode = "";
        Assert.Equal(1, scene);
    }

    // ---- setup ----
    [Fact]
    public void setup_opens_users_groups_and_home()
    {
        user("31");
        app.load(5);
        app.run("click setusers");
        Assert.Equal(6, scene);
        app.load(5);
        app.run("click setgroups");
        Assert.Equal(7, scene);
        app.load(5);
        app.run("click home");
        Assert.Equal(2, scene);
    }

    [Fact]
    public void sharing_out_shows_a_scene_s_share_code_to_a_premium_user()
    {
        user("32", "2");
        app.load(5);
        // Dropping the answer's first five characters leaves the new scene's id.
        string id = server("X*myscene*00*32").Substring(5);
        // Owner 0 makes a global scene, which must not appear among the user's scenes to share.
        server("X*global1*00*0");
        app.run("click sharout");
        Assert.True(app.until(() => GameObject.Find("Canvas/FileBrowser") != null));
        Assert.True(shown("myscene"));
        Assert.False(shown("global1"));
        app.run("click myscene");
        app.run("click ok");
        string s = app.run("show");
        Assert.Contains("Code de partage :", s);
        // 18 is the length of "Code de partage : "; the code runs up to the next quote.
        string code = s.Substring(s.IndexOf("Code de partage : ") + 18).Split('"')[0];
        string back = "";
        // Decrypting the shown code gives back the scene id, so the share code is the encrypted
        // id.
        UnityEngine.Object.FindObjectOfType<xyz>().DecryptString(code, ref back);
        Assert.Equal(id, back);
        Assert.Contains("mailto:?subject=talsaro sharing code (myscene)&body=" + code, app.run("click \"Envoyer par email\""));
        server("D*global1*0"); // global scenes are listed to every user: leave none to the other tests
    }

    [Fact]
    public void sharing_out_is_refused_without_premium()
    {
        user("33", "3");
        app.load(5);
        app.run("click sharout");
        Assert.True(shown("Vous devez disposer d'une licence Premium"));
        Assert.Null(GameObject.Find("Canvas/FileBrowser"));
    }

    [Fact]
    public void a_share_code_imports_the_scene()
    {
        user("34");
        app.load(5);
        // A scene owned by user 99 is encrypted the same way as a share code, to stand for a code
        // received from another user.
        string id = server("X*fromcolleague*00*99").Substring(5);
        string code = "";
        UnityEngine.Object.FindObjectOfType<xyz>().CryptString(id, ref code);
        app.run("click sharin");
        app.run("type input1 " + code);
        app.run("click OK");
        Assert.True(answered("Scène importée"));
        // "V" lists the user's scenes, where the imported one must now appear.
        Assert.Contains("fromcolleague", server("V*34"));
    }

    [Fact]
    public void a_wrong_share_code_is_refused()
    {
        user("35");
        app.load(5);
        app.run("click sharin");
        // Text that does not decrypt is refused on the spot, before any server call.
        app.run("type input1 NOTACODE");
        app.run("click OK");
        Assert.True(shown("Le code est erronné"));
        app.run("click OK");
        string code = "";
        // A well-formed code whose id the import fails on; the check at 265 shows that the user
        // still has no scenes.
        UnityEngine.Object.FindObjectOfType<xyz>().CryptString("999999", ref code);
        app.run("click sharin");
        app.run("type input1 " + code);
        app.run("click OK");
        Assert.True(answered("L'import a échoué"));
        Assert.Equal("*OKI*", server("V*35"));
    }

    // ---- the server keeps its data: db.json written after a change only, whole, and read again by a new start ----
    [Fact]
    public void the_server_writes_its_data_after_a_change_only_and_starts_again_on_it()
    {
        user("61");
        app.load(6);
        string folder = Path.Combine(app.data, "own");
        int port = serverhost.Start(folder);
        // Reading alone changes nothing, so db.json must not exist yet.
        Assert.Equal("*OKI*", server("T*61", port));
        Assert.False(File.Exists(Path.Combine(folder, "db.json")));
        Assert.Equal("*OKI", server("t*61*alice*a", port));
        // After one change, the folder holds db.json and no other file.
        Assert.Equal(new[] { "db.json" }, Directory.GetFiles(folder).Select(Path.GetFileName));
        // A second server started on the same folder, with a port of its own, reads alice back
        // from db.json.
        Assert.Contains("alice", server("T*61", serverhost.Start(folder)));
    }

    // ---- sub-users ----
    [Fact]
    public void sub_users_are_added_edited_and_deleted()
    {
        user("41");
        app.load(6);
        Assert.True(listed());
        Assert.Empty(names());
        addsub("alice", "pw1");
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.True(listed());
        addsub("bob", "pwb");
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.True(listed());
        Assert.Equal(new[] { "alice", "bob" }, names());
        // Column 1 of a row shows the sub-user's password.
        Assert.Equal("pw1", cell(subs[0, 1]));
        // The "O" command with bob's name and password is accepted, which checks on the server
        // that the typed password was stored.
        Assert.StartsWith("*OKI", server("O*41*bob*pwb"));
        string first = lines()[0];
        app.run("type " + cellof(first, 1) + " pw2");
        app.run("click " + val(first));
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.StartsWith("*OKI", server("O*41*alice*pw2"));
        // Each line has its own delete button next to the validate button.
        app.run("click " + first + "/buttonsemodel(Clone)/del");
        Assert.True(shown("Effacer définitivement l'utilisateur alice ?"));
        app.run("click Oui");
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.True(listed());
        Assert.Equal(new[] { "bob" }, names());
    }

    [Fact]
    public void an_empty_or_taken_sub_user_name_or_password_is_refused()
    {
        user("42");
        app.load(6);
        // Seeded behind the list's back, so refresh is needed before the list shows it.
        server("t*42*alice*a");
        app.run("click refresh");
        Assert.True(listed());
        addsub("", "pw");
        Assert.True(answered("La zone Nom ne peut pas être vide"));
        addsub("alice", "pw");
        Assert.True(answered("Ce nom existe déjà"));
        addsub("bob", "");
        Assert.True(answered("La zone Mot de passe ne peut pas être vide"));
        // The empty password is refused before anything reaches the server.
        Assert.DoesNotContain("bob", server("T*42"));
    }

    [Fact]
    public void the_filter_lists_matching_sub_users_and_the_server_refuses_a_hidden_duplicate()
    {
        user("43");
        app.load(6);
        server("t*43*alice*a");
        server("t*43*bob*b");
        // With filter "bo", alice is hidden, so the list's own check for a taken name cannot see
        // her and the server's *NO1 refusal is shown instead.
        app.run("type filter bo");
        Assert.True(listed());
        Assert.Equal(new[] { "bob" }, names());
        addsub("alice", "x");
        Assert.True(answered("Echec : *NO1"));
    }

    [Fact]
    public void delete_all_empties_the_list_and_the_code_is_shown()
    {
        user("44");
        app.load(6);
        string code = "";
        // The expected code is rebuilt with CryptString from the same inputs, including the
        // password set in user().
        UnityEngine.Object.FindObjectOfType<xyz>().CryptString("prof§secret", ref code, 12345);
        Assert.True(shown("Canvas/subuserscode input \"" + code + "\""));
        server("t*44*alice*a");
        server("t*44*bob*b");
        app.run("click ondeleteall");
        // Annuler keeps every row.
        app.run("click Annuler");
        Assert.Contains("alice", server("T*44"));
        app.run("click ondeleteall");
        app.run("click Oui");
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.True(listed());
        Assert.Empty(names());
        Assert.Equal("*OKI*", server("T*44"));
    }

    [Fact]
    public void sub_users_are_imported_from_and_exported_to_a_file()
    {
        user("45");
        app.load(6);
        string dir = Path.Combine(app.data, "files");
        Directory.CreateDirectory(dir);
        // The first line gives a name and a password; the second is a quoted name without a
        // password.
        File.WriteAllLines(Path.Combine(dir, "in.csv"), new[] { "carl;pwc", "\"dave\"" });
        app.run("click onimport");
        app.run("type filename " + Path.Combine(dir, "in.csv"));
        app.run("click ok");
        // The import runs over time behind Canvas/Immporting, so the server is polled for dave
        // before the list is read.
        Assert.True(app.until(() => server("T*45").Contains("dave")));
        Assert.True(app.until(() => GameObject.Find("Canvas/Immporting") == null));
        Assert.True(listed());
        Assert.Equal(new[] { "carl", "dave" }, names());
        app.run("click onexport");
        app.run("type filename " + Path.Combine(dir, "out.txt"));
        app.run("click ok");
        string[] lines = File.ReadAllLines(Path.Combine(dir, "out.txt"));
        Assert.Equal("carl;pwc", lines[0]);
        Assert.StartsWith("dave;", lines[1]);
        // 13 characters minus the 5 of "dave;" leaves 8, so the line without a password is
        // exported with an 8-character one.
        Assert.Equal(13, lines[1].Length);
    }

    [Fact]
    public void a_pupil_s_solution_opens_in_the_editor()
    {
        user("46");
        app.load(6);
        server("t*46*alice*a");
        // The sign-in answer holds alice's id after its first five characters.
        string sub = server("O*46*alice*a").Substring(5);
        string sceneid = server("X*challenge1*00*46").Substring(5);
        // The "o" command ties alice's id to the scene.
        server("o*" + sub + "*" + sceneid);
        app.run("click refresh");
        Assert.True(listed());
        Assert.True(shown(lines()[1] + "/buttonsemodel2(Clone)/val button \"Ouvrir\""));
        app.run("click " + lines()[1] + "/buttonsemodel2(Clone)/val");
        Assert.Equal(0, talsaromainmenu.mode);
        Assert.Equal("alice", mainscript.pleaseopensubusername);
        Assert.Equal(sub, mainscript.pleaseopensubuserid);
        Assert.Equal(sceneid, mainscript.pleaseopensceneid);
        Assert.Equal("challenge1", mainscript.pleaseopensubusedchallenge);
        // The condition is never true, so this waits out the whole period and lets the editor
        // scene load.
        app.until(() => false, 2);
        Assert.Equal(3, scene);
    }

    // ---- groups ----
    static mainscriptgrps grps => UnityEngine.Object.FindObjectOfType<mainscriptgrps>();
    /// <summary>
    /// Same wait as listed(), on the groups component's rows.
    /// </summary>
    static bool grplisted() => app.until(() => grps.GOS != null && GameObject.Find("Canvas/loading") == null);

    // A new group typed on the blank line, its two rights ticked as asked, and validated
    static void addgrp(string name, string scenes, bool ed, bool de)
    {
        string blank = lines().Last();
        app.run("type " + cellof(blank, 0) + " " + name);
        app.run("type " + cellof(blank, 1) + " " + scenes);
        // A right's toggle is clicked only when that right is asked for.
        if (ed)
            app.run("click " + toggleof(blank, 0));
        if (de)
            app.run("click " + toggleof(blank, 1));
        app.run("click " + val(blank));
    }

    [Fact]
    public void groups_are_added_edited_and_deleted()
    {
        user("51");
        app.load(7);
        Assert.True(grplisted());
        addgrp("grpA", "scene1;scene2", true, true);
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.True(grplisted());
        addgrp("grpB", "scene3", true, true);
        Assert.True(answered("Opération réalisée avec succès"));
        // A group reads back as "*OKI", then its scenes, editor right and device-editor right,
        // each after a "$".
        Assert.Equal("*OKI$scene1;scene2$1$1", server("3*51*grpA"));
        Assert.True(grplisted());
        string second = lines()[1];
        // grpB's device-editor toggle is on, so the click at 444 turns it off, and the answer at
        // 447 ends in "$1$0".
        Assert.True(shown(toggleof(second, 1) + " toggle on"));
        app.run("type " + cellof(second, 1) + " scene4");
        app.run("click " + toggleof(second, 1));
        app.run("click " + val(second));
        Assert.True(answered("Opération réalisée avec succès"));
        Assert.Equal("*OKI$scene4$1$0", server("3*51*grpB"));
        Assert.True(grplisted());
        app.run("click " + lines()[0] + "/buttonsemodel(Clone)/del");
        Assert.True(shown("Effacer définitivement le groupe grpA ?"));
        app.run("click Oui");
        Assert.True(answered("Opération réalisée avec succès"));
        // A deleted group answers "*NOK".
        Assert.Equal("*NOK", server("3*51*grpA"));
    }

    [Fact]
    public void an_empty_or_taken_group_name_is_refused()
    {
        user("52");
        app.load(7);
        server("7*52*grpA*s*0*0");
        app.run("click refresh");
        Assert.True(grplisted());
        addgrp("", "scene1", false, false);
        Assert.True(answered("La zone Nom ne peut pas être vide"));
        addgrp("grpA", "scene1", false, false);
        Assert.True(answered("Ce nom existe déjà"));
        // "6" lists the groups separated by "§", so a single entry means that neither refused name
        // was added.
        Assert.Single(server("6*52").Split('§'));
    }

    [Fact]
    public void groups_import_picks_a_local_file_and_quit_goes_back_to_setup()
    {
        user("53");
        app.load(7);
        string f = Path.Combine(app.data, "grps.txt");
        // The text after ";" on grpB's line is not taken as its scene list, as the check at 484
        // shows.
        File.WriteAllText(f, "grpB;x\ngrpC\n");
        app.run("click onimport");
        Assert.True(shown("Chargement d'un fichier texte"));
        app.run("type filename " + f);
        app.run("click ok");
        // The file browser closes as soon as a file is chosen, before the import ends.
        Assert.Null(GameObject.Find("Canvas/FileBrowser"));
        Assert.True(app.until(() => server("6*53").Contains("grpC")));
        Assert.Equal("*OKI$$0$0", server("3*53*grpB"));   // a name file: no password or random string as the scene list
        Assert.Equal("*OKI$$0$0", server("3*53*grpC"));
        Assert.True(app.until(() => GameObject.Find("Canvas/Immporting") == null));
        app.run("click quit");
        Assert.Equal(5, scene);
    }
}
