/*
 * Drives scene 3's player through the app helper: opening in player mode or switching to it, the
 * split that shares the screen between the program panel and the view, the player modes that each
 * system's permissions allow, and the play and stop buttons. The multi-user tests run the program
 * on one side and the test on the other. The test side speaks raw relay frames over a
 * ClientWebSocket, and receive pumps Host.Frame while it waits, so the program keeps running
 * meanwhile. A frame is a payload length, a frame number, then a type and further ints; receive
 * matches the type at byte 8. Dispose restores the statics between tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using RLD;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene 3's player: player mode, and multi-user sessions against the stand-in servers on loopback
public class playertests : IDisposable
{
    // Leaves the statics as the player's quit would (seteditmode, donewscene), for the tests after these
    public void Dispose()
    {
        // xUnit calls Dispose after each test, so every test starts in edit mode with no sub-user.
        talsaromain.playermode = false;
        talsaromain.playmodeisrun = false;
        talsaromainmenu.mode = 0;
        talsaromainmenu.subuserid = null;
        // The session id is private, so it is cleared through reflection.
        typeof(talsaromain).GetField("multiuserclientsessionid", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Key states received from remote clients are cleared so no key stays pressed into the
        // next test.
        Array.Clear(talsaromain.remotekeystats);
        // One frame lets the reset take effect.
        Host.RunFrames(1);
    }

    /// <summary>
    /// Looked up again on each use, so after app.load it returns the new scene's instance.
    /// </summary>
    static talsaromain T => UnityEngine.Object.FindObjectOfType<talsaromain>();
    /// <summary>
    /// Finds a field of any visibility; for a static field the target passed is null, otherwise the
    /// current talsaromain instance.
    /// </summary>
    static object field(string name) => typeof(talsaromain).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(typeof(talsaromain).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).IsStatic ? null : T);

    /// <summary>
    /// The menu mode picks how scene 3 opens: mode 1 opens straight into the player, mode 0 into
    /// the editor; status is the sign-in status passed to app.signedin.
    /// </summary>
    static void open(int mode, string status = "3")
    {
        app.signedin(status);
        talsaromainmenu.mode = mode;
        app.load(3);
        settle();
    }

    static void settle() => app.settle();

    static msystem add(string name) => app.add(name).GetComponent<msystem>();

    [Fact]
    public void the_player_opens_from_the_menu_in_mode_1()
    {
        open(1);
        Assert.True(talsaromain.playermode);
        Assert.True(T.onlyplaytoolbox.activeSelf);
        Assert.False(T.edittoolbox.activeSelf);
        Assert.False(T.library.activeSelf);
        Assert.True(T.split.gameObject.activeSelf);
        // nothing selected: no program panel, the split closes to 1%
        Assert.True(app.until(() => T.split.value == 0.01f, 40));
        Assert.False(T.pmanualmode2.transform.parent.gameObject.activeSelf);
        Assert.False(T.ppythonmode2.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void setplayermode_and_seteditmode_switch_the_panels_and_the_split_moves_the_cameras()
    {
        open(0);
        app.run("click Canvas/edittoolbox/setplayermode");
        Assert.True(talsaromain.playermode);
        Assert.True(T.playtoolbox.activeSelf);
        Assert.False(T.edittoolbox.activeSelf);
        Assert.True(app.until(() => T.split.value == 0.01f, 40));
        // The pointer is held down while the split is dragged, then released below.
        app.run("press");
        app.run("slide split 0.3");
        Host.RunFrames(3);
        // At a split of 0.3 the program camera takes the left 0.3 of the screen and the main
        // camera starts at x = 0.3.
        Assert.Equal(0.3f, T.progcamera.rect.width, 3);
        Assert.Equal(0.3f, T.maincamera.rect.x, 3);
        app.run("release");
        app.run("click Canvas/playtoolbox/seteditmode");
        Assert.False(talsaromain.playermode);
        Assert.True(T.edittoolbox.activeSelf);
        Assert.False(T.playtoolbox.activeSelf);
        Assert.False(T.split.gameObject.activeSelf);
        // Back in edit mode the main camera has the whole width again.
        Assert.Equal(1f, T.maincamera.rect.width);
    }

    // The code shows one of each pair (playplaymode while playing, stopplaymode while stopped; the chosen player mode):
    // the button that stays clickable is the holder's when it has one (the object itself is then its "on" mark), else the object's own
    static void press(GameObject o)
    {
        Button b = o.transform.parent.GetComponent<Button>() ?? o.GetComponent<Button>();
        // The path is quoted so that it stays one argument of the click command.
        app.run("click \"" + app.path(b.gameObject) + "\"");
    }

    static void selectinplayer(msystem m)
    {
        app.select(m.gameObject);
        // The wait gives the player's panels time to react to the selection.
        app.run("wait 0.2");
    }

    [Fact]
    public void the_manual_mode_shows_the_robots_controls()
    {
        open(0);
        msystem m = add("mBot");
        app.run("click Canvas/edittoolbox/setplayermode");
        // These frames let player mode finish switching before anything is selected.
        Host.RunFrames(15);
        selectinplayer(m);
        app.run("click Canvas/playtoolbox/playermanualmode");
        app.run("click Canvas/playerprogpanel/ios/whenrun/autoimage/setmanual");
        // Manual mode exposes the robot's sclm scrollbar in the player's program panel.
        Assert.Contains("Canvas/playerprogpanel/ios/whenrun/sclm scrollbar", app.run("show"));
        app.run("slide Canvas/playerprogpanel/ios/whenrun/sclm 1");
        // Sliding it to 1 changes the robot's tlm text away from 0%.
        Assert.NotEqual("0%", m.GetComponent<mbot>().tlm.text);
    }

    [Fact]
    public void the_player_modes_follow_each_systems_permissions()
    {
        open(0);
        msystem m = add("mBot");
        // Scratch is denied and Python allowed, so the Python mode is chosen on selection.
        m.playercanusescratch = false;
        m.playercanusepython = true;
        m.playercanselect = true;
        app.run("click Canvas/edittoolbox/setplayermode");
        Host.RunFrames(15);
        selectinplayer(m);
        // python allowed: the python mode opens, the program panel shows and the split opens to half
        Assert.True(T.ppythonmode.activeSelf);
        Assert.False(T.pmanualmode.activeSelf);
        Assert.True(T.ppythonmode.transform.parent.gameObject.activeSelf);
        Assert.False(T.pscratchmode.transform.parent.gameObject.activeSelf);
        Assert.True(app.until(() => T.split.value == 0.5f, 40));
        press(T.pmanualmode);
        Assert.True(T.pmanualmode.activeSelf);
        Assert.False(T.ppythonmode.activeSelf);
        // In manual mode the robot's ios panel is moved under the player's program panel.
        Assert.Same(T.playerprogpanel.transform, m.ios.transform.parent);
        // without permissions: manual mode only
        m.playercanusepython = false;
        app.deselect();
        app.run("wait 0.1");
        selectinplayer(m);
        Assert.True(T.pmanualmode.activeSelf);
        Assert.False(T.ppythonmode.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void playfromplaymode_and_stopfromplaymode()
    {
        open(1);
        Host.RunFrames(12);
        Assert.False(talsaromain.playmodeisrun);
        // The play button sets playmodeisrun, and the stop button clears it.
        press(T.playplayonlymode);
        Assert.True(talsaromain.playmodeisrun);
        Assert.True(T.playplayonlymode.activeSelf);
        Assert.False(T.stopplayonlymode.activeSelf);
        press(T.stopplayonlymode);
        Assert.False(talsaromain.playmodeisrun);
        Assert.False(T.playplayonlymode.activeSelf);
        Assert.True(T.stopplayonlymode.activeSelf);
    }

    // ---- multi-user: the program plays one side, the test the other through the relay's raw frames ----

    static string ws => "ws://127.0.0.1:" + app.serverport + "/";

    /// <summary>
    /// Layout: 4-byte payload length, 4-byte frame number, then the payload. A byte array is copied
    /// as is; a uint or an int takes 4 bytes in BitConverter's byte order. Example: frame(0,
    /// 0x11223344u, 2) has an 8-byte payload and is 16 bytes long, with its type at offset 8, the
    /// offset receive checks.
    /// </summary>
    static byte[] frame(int tramenum, params object[] parts)
    {
        List<byte> p = new List<byte>();
        foreach (object o in parts)
            p.AddRange(o is byte[] b ? b : o is uint u ? BitConverter.GetBytes(u) : BitConverter.GetBytes((int)o));
        List<byte> f = new List<byte>(BitConverter.GetBytes(p.Count));
        f.AddRange(BitConverter.GetBytes(tramenum));
        f.AddRange(p);
        return f.ToArray();
    }

    static ClientWebSocket connect()
    {
        ClientWebSocket c = new ClientWebSocket();
        // No proxy, so the connection goes straight to the loopback server.
        c.Options.Proxy = null;
        // Waits up to 5 seconds; the connection state isn't checked here, later sends and receives
        // depend on it.
        c.ConnectAsync(new Uri(ws), CancellationToken.None).Wait(5000);
        return c;
    }

    static void send(ClientWebSocket c, byte[] f) => c.SendAsync(new ArraySegment<byte>(f), WebSocketMessageType.Binary, true, CancellationToken.None).Wait(5000);

    // Receives frames (running the program's frames meanwhile) until one of the given type comes
    static byte[] receive(ClientWebSocket c, uint type, int ms = 8000)
    {
        Stopwatch w = Stopwatch.StartNew();
        while (w.ElapsedMilliseconds < ms)
        {
            // A fresh 64 KB buffer for each message; only the received count is kept.
            byte[] buf = new byte[65536];
            var t = c.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
            while (!t.IsCompleted && w.ElapsedMilliseconds < ms) Host.Frame();
            // null on timeout; callers assert on it.
            if (!t.IsCompleted) return null;
            byte[] f = buf.Take(t.Result.Count).ToArray();
            // Frames shorter than 12 bytes or of another type are skipped and the loop receives
            // again.
            if (f.Length >= 12 && BitConverter.ToUInt32(f, 8) == type) return f;
        }
        return null;
    }

    static string crypt(string s)
    {
        string c = "";
        // The "=" prefix is part of what gets encrypted; mastered checks for it after decrypting a
        // code.
        UnityEngine.Object.FindObjectOfType<xyz>().CryptString("=" + s, ref c, 0);
        return c;
    }

    // The test as master: a session on xyz5 (through the program's own xyz) holding a scene with one mBot, and its relay session
    static (string sid, ClientWebSocket master, uint relayid) mastersession()
    {
        // The session carries the bytes of a scene holding one mBot.
        open(0);
        add("mBot");
        byte[] scene = talsaromain.projecttobytes();
        xyz x = T.xyz;
        x.createremotesession("127.0.0.1:" + app.serverport, scene);
        // phase28 reaching 3 marks the server's answer as ready; the session id follows the
        // answer's first five characters.
        Assert.True(app.until(() => xyz.phase28 == 3));
        string sid = xyz.answer28.Substring(5);
        ClientWebSocket master = connect();
        // The test's first frame to the relay (type 0x11223344, value 2); the reply's uint at
        // offset 12 is the relay id.
        send(master, frame(0, 0x11223344u, 2));
        byte[] r = receive(master, 0x11223344u);
        uint relayid = BitConverter.ToUInt32(r, 12);
        // Registers the relay id with the session as its master.
        x.updatemasterremotesession(sid, "1", relayid.ToString());
        Assert.True(app.until(() => xyz.phase30 == 3));
        return (sid, master, relayid);
    }

    /// <summary>
    /// Private static state of the program's client connection; the tests treat 5 as joined.
    /// </summary>
    static int clientstate => (int)typeof(talsaromain).GetField("multiuserclientconnected", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    // The program as client: joins from the menu with the code and an alias
    static void join(string sid)
    {
        // Scene 2 is the menu; joining goes through its input fields.
        app.load(2);
        // The code typed in is the session id encrypted the way the program encrypts it.
        string code = crypt(sid);
        app.run("type muif " + code);
        app.run("type mualiasif alice");
        app.run("click onplay");
        Host.RunFrames(1);
        Host.RunFrames(2);
        // Joining switches the menu to mode 1, the player.
        Assert.Equal(1, talsaromainmenu.mode);
        Stopwatch w = Stopwatch.StartNew();
        while (clientstate != 5 && w.ElapsedMilliseconds < 8000) Host.Frame();
    }

    [Fact]
    public void a_client_joins_a_session_from_the_menu()
    {
        var (sid, master, relay) = mastersession();
        join(sid);
        Assert.Equal(5, clientstate);
        Assert.True(T.webiconclient.activeSelf);
        Assert.Equal("alice", T.multiuseraliasinputtext.text);
        // The joined session's scene arrives with its single mBot.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<mbot>());
        master.Dispose();
    }

    [Fact]
    public void the_masters_frames_move_the_clients_copy_and_the_clients_keys_reach_the_master()
    {
        var (sid, master, relay) = mastersession();
        join(sid);
        Assert.Equal(5, clientstate);
        mbot copy = UnityEngine.Object.FindObjectOfType<mbot>();
        // the master's packet for its system 0: encoded by an mbot at the new place
        Vector3 was = copy.transform.position;
        // The packet is encoded with the copy moved, and the copy is put back, so only the
        // incoming frames can move it there.
        copy.transform.position = new Vector3(3, 0.5f, -2);
        byte[] packet = copy.GetComponent<msystem>()._getnetworkpacket();
        copy.transform.position = was;
        Assert.Equal(96, packet.Length);
        for (int i = 0; i < 3; i++)
            send(master, frame(i + 1, 0x11224455u, 1000 + i * 20, 0, packet.Length, packet));
        Assert.True(app.until(() => copy.transform.position == new Vector3(3, 0.5f, -2), 200));
        // a key pressed on the client (keystats' OnGUI): its 41 key states come to the master, and again when released
        app.run("keydown UpArrow");
        // Pressing a key on the client sends its key states to the master as type 0x22224455.
        byte[] keys = receive(master, 0x22224455u);
        Assert.NotNull(keys);
        // A 24-byte header, with the count 41 at offset 20, then one byte per key state.
        Assert.Equal(24 + 41, keys.Length);
        Assert.Equal(41, BitConverter.ToInt32(keys, 20));
        // Index 1 of the 41 states is set while UpArrow is held and cleared when it is released.
        Assert.Equal(1, keys[24 + 1]);
        app.run("keyup UpArrow");
        keys = receive(master, 0x22224455u);
        Assert.Equal(0, keys[24 + 1]);
        master.Dispose();
    }

    [Fact]
    public void the_client_leaving_closes_its_client_session()
    {
        var (sid, master, relay) = mastersession();
        join(sid);
        Assert.Equal(5, clientstate);
        talsaromain.scenechanged = true;
        string said = app.run("click Canvas/onlyplaytoolbox/quit") + app.run("click quitok");
        // The output of both clicks is joined, and the client's session is reported as closing.
        Assert.Contains("remote: websocket closing client remote session...", said);
        // Leaving returns to the menu scene.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<talsaromainmenu>());
        master.Dispose();
    }

    static GameObject box(string text) =>
        app.until(() => boxes(text).Any(), 300) ? boxes(text).First() : null;

    static IEnumerable<GameObject> boxes(string text) =>
        UnityEngine.Object.FindObjectsOfType<EasyMessageBox>().Select(b => b.gameObject)
            .Where(b => b.transform.Find("message").GetComponent<Text>().text.Contains(text) && (text != "" || b.transform.Find("input1") != null));

    static void answer(GameObject box, string button, string input = null)
    {
        // Types the input first, when there is one, then clicks the named button.
        if (input != null) app.run("type \"" + app.path(box) + "/input1\" " + input);
        app.run("click \"" + app.path(box) + "/" + button + "\"");
    }

    // The program as master (Premium): a system named (REMOTE:1), the simulation run, the server typed in the box
    static ClientWebSocket mastered(out string slot, out uint relay)
    {
        open(0, "2");
        msystem m = add("mBot");
        // The (REMOTE:1) ending in the display name ties this system to remote slot 1.
        m.displayname = "mBot#1(REMOTE:1)";
        // its block program: when the key "bas" is pressed, the motors run
        m.GetComponent<interpretor>().myiS = new iscratch._iS { _iVis = new List<iscratch._iVi>(), _iSis = new List<iscratch._iSi> {
            block(0x06000002, "Quand la touche {V[espace;haut;bas;droite]:espace} est pressée", new[] { "", "bas", "" }, 1),
            block(0x0E000008, "Mot. droit {V:100}% et Mot. gauche {V:100}%", new[] { "", "100", "", "50", "" }, -1) } };
        app.run("click runsim");
        // Running the simulation asks for the server in an input box, and the loopback address is
        // typed in.
        answer(box(""), "OK", "127.0.0.1:" + app.serverport);
        GameObject code = box("Code de session en ligne");
        // On failure the message lists every open box's text and the session state.
        Assert.True(code != null, string.Join(" | ", boxes("").Concat(UnityEngine.Object.FindObjectsOfType<EasyMessageBox>().Select(b => b.gameObject)).Select(b => b.transform.Find("message").GetComponent<Text>().text)) + " state " + T.isremotesession);
        Assert.Equal(6, T.isremotesession);
        Assert.True(T.webicon.activeSelf);
        // The pin shown in the input field must also appear in the box's message.
        string pin = T.multiusercodeinputtext.text;
        Assert.Contains(pin, code.transform.Find("message").GetComponent<Text>().text);
        answer(code, "Envoyer par email");
        Assert.True(T.mailpanel.activeSelf);
        // the test as client: the code gives the session, xyz5 a slot, the relay the master
        string sid = "";
        T.xyz.DecryptString(pin, ref sid);
        // The decrypted code starts with the "=" that crypt also adds.
        Assert.StartsWith("=", sid);
        T.xyz.conncettoremotesession(sid.Substring(1), "bob");
        Assert.True(app.until(() => xyz.phase29 == 3));
        // Reset so that a later wait on phase29 isn't satisfied by this answer.
        xyz.phase29 = 0;
        // After the first five characters the answer's '*'-separated fields give the slot (field
        // 0) and the relay id (field 2).
        string[] f = xyz.answer29.Substring(5).Split('*');
        slot = f[0];
        relay = uint.Parse(f[2]);
        ClientWebSocket c = connect();
        // Joins the relay with its id and the slot; an int of 0 at offset 12 of the reply means
        // accepted.
        send(c, frame(0, 0x99223344u, (int)relay, int.Parse(slot)));
        byte[] r = receive(c, 0x99223344u);
        Assert.Equal(0, BitConverter.ToInt32(r, 12));
        return c;
    }

    /// <summary>
    /// Only id 0x06000002 is a starter; every value is given valuesblock -1, and after2 and after3
    /// are -1.
    /// </summary>
    static iscratch._iSi block(uint id, string name, string[] v, int after) => new iscratch._iSi { id = id, type = id == 0x06000002 ? iscratch.bt.starter : iscratch.bt.regular,
        name = name, values = v.ToList(), valuesblock = v.Select(x => -1).ToList(), after = after, after2 = -1, after3 = -1,
        isnum = new List<int>(), varindex = new List<int>(), pcvalues = new List<double>(), pccvalues = new List<int>() };

    [Fact]
    public void masterremoteconnect_shares_the_scene_and_its_frames_and_keys_go_through_the_relay()
    {
        ClientWebSocket c = mastered(out string slot, out uint relay);
        Assert.Equal("1", slot);
        // the master's frames: its mBot's packet (96 bytes) for system 0
        byte[] f = receive(c, 0x11224455u);
        Assert.NotNull(f);
        // Within the master's frame, the int at 16 is the system index, 0, and the int at 20 the
        // packet length, 96.
        Assert.Equal(0, BitConverter.ToInt32(f, 16));
        Assert.Equal(96, BitConverter.ToInt32(f, 20));
        // the client's keys reach remotekeystats for its slot, and drive the robot assigned to it (REMOTE:1), not the local keys
        mbot r = UnityEngine.Object.FindObjectOfType<mbot>();
        Assert.Equal(0, r.GetComponent<msystem>().remotenum);
        // The local DownArrow leaves the robot still, since it is driven by its remote slot.
        app.run("keydown DownArrow");
        Assert.Equal(0f, r.rwheel.motor.targetVelocity);
        app.run("keyup DownArrow");
        byte[] keys = new byte[41];
        keys[2] = 1;
        // Key state 2 set, sent with the relay id, slot 1 and the count 41.
        send(c, frame(1, 0x22224455u, (int)relay, 1, 41, keys));
        // Slot 1's keys land in row 0 of remotekeystats.
        Assert.True(app.until(() => talsaromain.remotekeystats[0, 2] == 1, 200));
        // The block program's 100% and 50% become target velocities of 200 and 100.
        Assert.True(app.until(() => r.rwheel.motor.targetVelocity == 200f, 20));
        Assert.Equal(100f, r.lwheel.motor.targetVelocity);
        c.Dispose();
    }

    [Fact]
    public void stopping_the_simulation_closes_the_masters_session()
    {
        ClientWebSocket c = mastered(out string slot, out uint relay);
        app.run("click stopsim");
        // Stopping sends the relay client a frame of type 0x11223366 and resets isremotesession to
        // 0.
        Assert.NotNull(receive(c, 0x11223366u));
        Assert.True(app.until(() => T.isremotesession == 0, 100));
        Assert.False(T.webicon.activeSelf);
        c.Dispose();
    }

    [Fact]
    public void a_main_user_s_play_stores_no_solution()
    {
        open(1);
        app.run("click Canvas/onlyplaytoolbox/playfromplaymode");
        // Without a sub-user, playing never completes a phase22 request within the limit.
        Assert.False(app.until(() => xyz.phase22 == 3, 50));
    }

    [Fact]
    public void a_pupils_solution_saved_on_play_is_opened_by_the_teacher()
    {
        try
        {
            // the pupil (sub-user 11) plays scene 5: a robot that the player may program in Python
            open(0);
            msystem m = add("mBot");
            app.select(m.gameObject);
            // Opens the player-permission tab and turns off Scratch for the player.
            app.run("click Canvas/panelobject/objecttoolbox/setplayermodetabtab/setplayermodetab");
            app.run("click Canvas/panelobject/objecttoolbox/tab4/playercanusescratch");
            Assert.False(m.playercanusescratch);
            // Scene 5 and sub-user 11 are what the solution is stored under.
            talsaromain.lastsceneid = "5";
            talsaromainmenu.subuserid = "11";
            app.run("click Canvas/edittoolbox/setplayermode");
            Host.RunFrames(15);
            selectinplayer(m);
            app.run("type pythonprog \"print('pupil')\"");
            // Reset first, so that a 3 left from before can't pass the wait below.
            xyz.phase22 = 0;
            press(T.playplaymode);
            Assert.True(app.until(() => xyz.phase22 == 3));
            Assert.StartsWith("*OKI", xyz.answer22);
            // the teacher opens the pupil's solution on the same scene
            talsaromainmenu.subuserid = "";
            open(0);
            msystem t = add("mBot");
            // The teacher loads sub-user 11's solution for scene 5 into the new mBot.
            T.xyz.loadsolution("11", "5");
            Assert.True(app.until(() => t.GetComponent<ipython>().prog == "print('pupil')", 300));
        }
        finally { talsaromainmenu.subuserid = null; }
    }
}
