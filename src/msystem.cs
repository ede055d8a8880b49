/*
 * Component of a simulated system that holds its permissions, its starting transform and physics,
 * and events to which extensions subscribe. Start snapshots the initial state and restore puts it
 * back. Run, stop, reset and the other calls only forward to subscribers. Save, load and the
 * network methods call each subscriber in invocation order and frame their bytes with lengths, so
 * the order of subscription decides the layout. Because extensions subscribe in their own Start,
 * load, clone and run are deferred and performed by Update.
 */
using System;
using UnityEngine;
using TMPro;

public class msystem : MonoBehaviour
{
    public string internalname = "";
    public string displayname = "";

    // droits du joueur et de l'éditeur
    public bool playercanusescratch = true;
    public bool playercanusepython = true;
    public bool playercanselect = true;
    public bool playercanattachcamera = true;
    public bool cansetscale = true;
    public bool cansetmass = true;
    public bool cansetphysmat = true;
    public bool isglobal = false;

    public GameObject ios;
    public bool monitoredios = false;

    public GameObject miniconsole;
    public TMP_InputField console;

    public float defaulthigh = 0;
    public float miny = 0;

    public bool pleaserun = false;
    public bool isruning = false;

    public int remotenum = -1; // -1 local, sinon client distant

    // état initial (restauré au reset de la simulation)
    public Vector3 ipos = new Vector3();
    public Quaternion irot = new Quaternion();
    public Vector3 iscale = new Vector3(1, 1, 1);
    public float imass = 1;
    public float isfriction = 0.6f;
    public float idfriction = 0.6f;
    public float ibouncing = 0;

    public byte[] deferedload = null; // données des extensions, chargées quand elles sont abonnées
    /// <summary>
    /// Clone target kept when no extension had subscribed yet; Update replays the clone once and
    /// clears it.
    /// </summary>
    private msystem pleaseclone = null;

    public delegate void is_externwarmup();
    public event is_externwarmup externwarmupeevent;
    public delegate void is_externterminate();
    public event is_externterminate externterminateevent;
    public delegate void is_externreset();
    public event is_externreset externreset;
    public delegate void is_externrestore();
    public event is_externrestore externrestore;
    public delegate void is_externsaveinitial();
    public event is_externsaveinitial externsaveinitial;
    public delegate void is_externprogmodechanged(bool running);
    public event is_externprogmodechanged externprogmodechanged;
    public delegate void ip_getscratchblocksandcats(ref string cats, ref string blks);
    public event ip_getscratchblocksandcats getscratchblockandcats;
    public delegate void is_externclone(msystem m);
    public event is_externclone externclone;
    public delegate bool is_externload(ref byte[] buff, ref int pos);
    public event is_externload externload;
    public delegate bool is_externsave(ref byte[] buff);
    public event is_externsave externsave;
    public delegate int is_getnetworkpacketlen(bool forsending);
    public event is_getnetworkpacketlen getnetworkpacketlen;
    public delegate byte[] is_getnetworkpacket();
    public event is_getnetworkpacket getnetworkpacket;
    public delegate void is_receivenetworkpacket(byte[] b);
    public event is_receivenetworkpacket receivenetworkpacket;

    public void saveinitial()
    {
        ipos = transform.position;
        irot = transform.rotation;
        iscale = transform.localScale;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb) imass = rb.mass;
        Collider cl = GetComponent<Collider>();
        // Friction and bounciness are only snapshotted when the collider has a physic material;
        // otherwise the previous values stay.
        if (cl && cl.material)
        {
            isfriction = cl.material.staticFriction;
            idfriction = cl.material.dynamicFriction;
            ibouncing = cl.material.bounciness;
        }
        if (externsaveinitial != null) externsaveinitial();
    }

    public void restore()
    {
        transform.position = ipos;
        transform.rotation = irot;
        transform.localScale = iscale;
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb)
        {
            rb.mass = imass;
            // Velocities are zeroed so the body restarts still at its saved pose.
            rb.velocity = new Vector3(0, 0, 0);
            rb.angularVelocity = new Vector3(0, 0, 0);
        }
        Collider cl = GetComponent<Collider>();
        if (cl && cl.material)
        {
            cl.material.staticFriction = isfriction;
            cl.material.dynamicFriction = idfriction;
            cl.material.bounciness = ibouncing;
        }
        if (externrestore != null) externrestore();
    }

    public void reset()
    {
        if (externreset != null) externreset();
    }

    public void warmup()
    {
        if (externwarmupeevent != null) externwarmupeevent();
    }

    public void run()
    {
        // isruning is set before warmup, so warmup handlers already see the system as running.
        isruning = true;
        warmup();
    }

    public void stop()
    {
        isruning = false;
        if (externterminateevent != null) externterminateevent();
    }

    public void progmondechange(bool running)
    {
        if (externprogmodechanged != null) externprogmodechanged(running);
    }

    // mini console (blocs "Ouvrir la console", "Fermer la console", "Afficher")
    public void openminiconsole()
    {
        if (miniconsole) miniconsole.SetActive(true);
    }

    public void closeminisconsole()
    {
        if (miniconsole) miniconsole.SetActive(false);
    }

    public void printminiconsole(string s)
    {
        if (console) console.text += s + "\n";
    }

    public string getpaldef()
    {
        string cats = "", blks = "";
        // getpaldef and getblockdef raise the same event and each keeps one of the two strings;
        // handlers receive both by ref, so each sees what earlier handlers wrote.
        if (getscratchblockandcats != null) getscratchblockandcats(ref cats, ref blks);
        return cats;
    }

    public string getblockdef()
    {
        string cats = "", blks = "";
        if (getscratchblockandcats != null) getscratchblockandcats(ref cats, ref blks);
        return blks;
    }

    public void clone(msystem m)
    {
        // les extensions du clone s'abonnent à leur Start: clonage différé si besoin
        if (externclone != null) externclone(m); else pleaseclone = m;
    }

    // bloc de chaque extension: int longueur puis données, le tout précédé de la longueur totale
    public void save(ref byte[] buff)
    {
        byte[] b = new byte[0];
        // Each extension gets b by ref and may grow it; their outputs follow one another in
        // subscription order.
        if (externsave != null)
            foreach (is_externsave f in externsave.GetInvocationList()) f(ref b);
        // The total length is pushed first (12 for two extensions writing 8 and 4 bytes), then
        // those bytes are appended at the end of buff.
        talsaromain.push(ref buff, b.Length);
        Array.Resize(ref buff, buff.Length + b.Length);
        Array.Copy(b, 0, buff, buff.Length - b.Length, b.Length);
    }

    public void load()
    {
        byte[] b = deferedload;
        // Cleared first, so Update does not call load again, even when there is no subscriber or a
        // block is rejected.
        deferedload = null;
        if (b == null || externload == null) return;
        int pos = 0;
        foreach (is_externload f in externload.GetInvocationList())
        {
            int len = 0;
            // Stops when no length can be popped or the length exceeds what remains: with pos 4
            // after the pop, len 10 and b.Length 12, 10 > 8 ends the loop.
            if (!talsaromain.pop(ref b, ref pos, ref len) || len < 0 || len > b.Length - pos) break;
            // The next block's start is fixed before the call, so a handler reading more or less
            // than len does not shift the following extension.
            int next = pos + len;
            f(ref b, ref pos);
            pos = next;
        }
    }

    // réseau: paquets des extensions mis bout à bout, chacun commence par sa longueur
    public int _getnetworkpacketlen(bool forsending)
    {
        int len = 0;
        // The total is the sum of every subscriber's length for the given direction.
        if (getnetworkpacketlen != null)
            foreach (is_getnetworkpacketlen f in getnetworkpacketlen.GetInvocationList()) len += f(forsending);
        return len;
    }

    public byte[] _getnetworkpacket()
    {
        byte[] b = new byte[0];
        if (getnetworkpacket != null)
            foreach (is_getnetworkpacket f in getnetworkpacket.GetInvocationList())
            {
                byte[] p = f();
                // A subscriber returning null adds nothing; the others are concatenated in
                // invocation order.
                if (p == null) continue;
                Array.Resize(ref b, b.Length + p.Length);
                Array.Copy(p, 0, b, b.Length - p.Length, p.Length);
            }
        return b;
    }

    public void _receivenetworkpacket(byte[] b)
    {
        if (receivenetworkpacket == null || b == null) return;
        int pos = 0;
        foreach (is_receivenetworkpacket f in receivenetworkpacket.GetInvocationList())
        {
            // At least four bytes are needed to read a length.
            if (b.Length - pos < 4) break;
            int len = BitConverter.ToInt32(b, pos);
            // The length counts its own four-byte header, so each handler gets its whole packet,
            // header included: in 14 bytes with a first length of 10, the first handler gets bytes
            // 0 to 9 and the second must read a length of exactly 4.
            if (len < 4 || len > b.Length - pos) break;
            byte[] p = new byte[len];
            Array.Copy(b, pos, p, 0, len);
            f(p);
            pos += len;
        }
    }

    void Start()
    {
        saveinitial();
    }

    void Update()
    {
        // les extensions se sont abonnées à leur Start: chargement et clonage différés
        if (deferedload != null) load();
        if (pleaseclone != null)
        {
            msystem m = pleaseclone;
            pleaseclone = null;
            if (externclone != null) externclone(m);
        }
        if (pleaserun)
        {
            // The flag is cleared before run, so each request runs once.
            pleaserun = false;
            run();
        }
    }
}
