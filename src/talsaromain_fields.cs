/*
 * Declares the state of the talsaromain MonoBehaviour, one part of a partial class, so every part
 * of the class shares these fields on each component instance. Public fields are serialized by
 * Unity and can be assigned in the Inspector. Private fields start at their default values (false,
 * 0 or null) unless code assigns them. Static fields belong to the type rather than to a
 * component, so one value is shared by all talsaromain instances and is not cleared when a
 * component is destroyed.
 */
using System.Globalization;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class talsaromain : MonoBehaviour {

#pragma warning disable 0649	//mutes warning since these are set from the Unity editor instead of code
	public xyz xyz;
	/// <summary>
	/// Seven gizmo references share one declaration; activeGizmo has the same type as the other
	/// six, so it can refer to any one of them.
	/// </summary>
	RLD.Gizmo moveGizmo, rotationGizmo, scaleGizmo, boxScaleGizmo, universalGizmo, extrudeGizmo, activeGizmo;
	public GameObject panelobject;
	public GameObject toolbox;
	public GameObject[] msubprefabs; // BASE VIEWING IN PLAYER VIEW
	private bool pleasedeleteselectedobject, pleasereset;
	private int msgpos, msgphase, lasttimerefreshinrun;
	bool autosplit; float setsplitgoal; int offsettick;
	public InputField multiusercodeinputtext;
	public InputField multiuseraliasinputtext;
	/// <summary>
	/// Static, so there is one value for the whole type, readable through the class name without a
	/// component reference.
	/// </summary>
	public static bool globalrun;
	private bool pleasedosave;
	public static bool interactdisabled;
	private bool savepanelactivated;
	private int validatesessiontime;
	/// <summary>
	/// Both flags are static and public, so any code can set or clear them without holding a
	/// talsaromain instance.
	/// </summary>
	public static bool pleasedisableinteract, pleaseenableinteract;
	public static int pleaserefreshpanelobject;
	private bool playermodemouseoverrender;
	private bool pleaselaunchplayer,pleasereselect;
	private bool pleaseplayerscratchmode;
	private int playerscratchmodetime;
	private int pleaseloaddefered;
	/// <summary>
	/// Starts as null; no buffer exists until code assigns an array.
	/// </summary>
	private byte[] loadbuffer;
	private int customdevicesidspos, mediasidspos, lastdynamicrefreshtime;
	remote Remote;
	public GameObject webicon, webiconclient, playeronlyloadbutton, mailpanel;
	private int lasttimeremotemaster, lasttimeremoteclient;
	msystem[] remoteclientms; string[] remoteclientmsdisplayname; int[] remotemsclientstatus, remotemsclientsclient;
	/// <summary>
	/// remoteclientserver copies the reference held by the static remote.remoteserver when each
	/// instance is constructed, so a later reassignment of remote.remoteserver does not change this
	/// field.
	/// </summary>
	string remoteclientslot; int remoteclientslotnum; string remoteclientserver = remote.remoteserver, remoteclientwssession;
	int remotelasttick;
	private int remoteclientfirsttimesttamp;
	private int pleasefittoview;
	private int curslot32;
	public GameObject maincamerao;
	/// <summary>
	/// scratchcycles and maxheap are public static, so one pair of values is shared by every
	/// instance.
	/// </summary>
	static int G; public static int scratchcycles, maxheap;
	private int collectcount;
	private int ncollect;
	public GameObject objecttoolbox; int restoreseltime;	
	private bool saving;
	//inspector, message panel in iOS/Android etc.
	private bool inloaddlg, insavedlg;
	private GameObject saveiosparent, saveioschild, savemsystem;
	public UnityEngine.UI.InputField[] tooloboxtransformsif;
	public UnityEngine.UI.InputField[] tooloboxphysicsif;
	public UnityEngine.UI.InputField[] tooloboxlabelsif;
	public UnityEngine.UI.Toggle[] tooloboxplayermodetg;
	bool	dontgetfromotb;

	public GameObject progeditbutton, progloadbutton, progsavebutton, progpanel;
	public UnityEngine.UI.Dropdown progdropdown;
	public GameObject progdropdownobj;
	public GameObject progrunning, prognotrunning;
	public UnityEngine.UI.Text panelobjectname;
	private GameObject pleasespawn;
#pragma warning restore 0649
	/// <summary>
	/// Fields from here on are outside the muted region, so warning 0649 is reported again for any
	/// of them that code never assigns.
	/// </summary>
	private CultureInfo customCulture;
	public Text licenseinfo;
	public misystems MIS;
	public GameObject colorpicker;

	private static bool waitformultiusersessionconnection;
	private static int multiuserclientconnected;
	private static string multiuserclientsessionid;
	public GameObject selectm, selectcm, selectmm;
	private bool notfirst;
	public static int gnremote;
	public int isremotesession;
	public int remotesessionid;
	msystem[] remotems; int[] remotemsclients, remotemsprogchanged; string[] remotemsdisplayname;
	int[] remotemsstatus;
	public Button Stop, Run;
	/// <summary>
	/// Eight sprite references share one declaration; each is still a separate serialized slot in
	/// the Inspector.
	/// </summary>
	public Sprite Stop0, Run0, Stop1, Run1, ug, sg, rg, tg;

	//panels selection
	//@msystem
	public Button gselect; public GameObject ogselect;
	//@variable
	public GameObject[] objecttabs; public Button[] objecttabsbuttons;
	public GameObject confirmerasecurrent;
	private bool loadprocessing;
	private bool pleasedonewscene;
	private int pleasecloseremote;
	private bool pleaseduplicate;
	//@library
	public GameObject library; private bool showlib, endoverlib;
	public GameObject[] msgs;
	private int msgtime;
	private int posmsg;
	public TMP_Dropdown ldd, sdd;
	public GameObject filesavedlg, filesaveok, fileloaddlg, fileloadok;
	public Texture scenetex, programtex;
	public RawImage saveicon, loadicon;
	public InputField filename, filename2;
	public GameObject scenefileoverwritewarning, progfileoverwritewarning, deletebutton;
	public static string lastsceneid;
	private GameObject pleaseshowmsg;
	private float pleaseshowmsgduration;
	public iseditor iscratcheditor;
	public display display;
	private bool pleaseopenscratch;
	private int pleaseopenpython;
	public Canvas scratchcanvas, pythoncanvas;
	public GameObject scratchtoolbox, pythontoolbox;
	public static int openscratchtime;
	private bool inpythonedit, inscratchedit;
	public TMP_InputField pconsole;
	public iseditor pythoneditor;
	public GameObject warningquit;
	public Camera maincamera, progcamera;
	public GameObject edittoolbox, playtoolbox, onlyplaytoolbox;
	public static bool playermode;
	private int pleasestartplayer;
	public Slider split;
	private bool splithasbeenchangedmanually;
	/// <summary>
	/// One statement declares ten GameObject references across two lines; all of them are public
	/// and serialized.
	/// </summary>
	public GameObject playplaymode, stopplaymode, playplayonlymode, stopplayonlymode, pmanualmode, pscratchmode, ppythonmode,
		pmanualmode2, pscratchmode2, ppythonmode2;
	private int playerpanelmode;
	private bool inios;
	public GameObject playerprogpanel;
	private GameObject saveiosparent2;
	private bool inpythonplayermode;
	private int playermodemanualtime;
	public GameObject undobutton;
}
