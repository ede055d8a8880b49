/*
 * Acts as the per-device bridge between an msystem, an interpretor and an ipython component on the
 * same GameObject. Start finds or adds those components and hooks their events, and each handler
 * re-raises a matching public event, adding the interpretor or a Python module name built from the
 * device name. Once gs is set, Update counts frames so that subsystems in gs get coldstart on the
 * first such frame and initialize on the third, then gathers the I/O panels of child subsystems
 * into shared containers. Warmup and terminate set run, which gates the FixedUpdate cycle of UI
 * refresh, manual reading or simulation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PythonSharp.Language;
using PythonSharp;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class substub : MonoBehaviour , IFunction {

	private interpretor INTER;
	private ipython IPY;
	private msystem M;
	public List<GameObject> gs;
	public event ips_getscratchblocksandcats sgetscratchblockandcats;
	public delegate void ips_getscratchblocksandcats(ref int blkid,ref string cats,ref string blks);
	/// <summary>
	/// Builds the category string from the localized device name plus a fixed suffix and starts
	/// blks empty, then lets subscribers edit all three values by ref. Without a midevice
	/// component, cats and blks are left as the caller passed them.
	/// </summary>
	private void ip_getscratchblocksandcats(ref string cats,ref string blks)
	{
		midevice _midevice=GetComponent<midevice>();
		if(_midevice){
			cats=talsaromain.tolanguagespecific2(_midevice.devicename)+"#2#ff6699";
			blks="";
			// The starting block id is passed by ref, so every subscriber sees any change made by
			// earlier ones.
			int blkid=234881024;
			if(sgetscratchblockandcats!=null){sgetscratchblockandcats.Invoke(ref blkid,ref cats,ref blks);}
		}
	}
	public delegate void ips_externcycle(interpretor INTER,uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count);
	public event ips_externcycle sexterncycle;
	public delegate void ips_externbvalue(interpretor INTER,uint id,ref iscratch._iS piS,ref bool v,uint pos,uint valuepos);
	public event ips_externbvalue sexternbvalue;
	public delegate void ips_externvalue(interpretor INTER,uint id,ref iscratch._iS piS,ref double v,uint pos,uint valuepos);
	public event ips_externvalue sexternvalue;

	public delegate void is_externdebuginfos(interpretor INTER,uint id,ref List<iscratch._iSi> piS,uint pos,ref string result);
	public event is_externdebuginfos sexterndebuginfos;

	Machine machine;
	public delegate void ips_addpfunctions(ref PythonSharp.Machine _machine,string devicename);
	public delegate void ips_terminate();



	public object Apply(string name,MonoBehaviour MB,IContext context,IList<object> arguments,IDictionary<string,object> namedArguments)
	{
		return null;
	}
	public event ips_warmup swarmup;
	public delegate void ips_warmup();
	public delegate void ips_getstartprog(ref string startprog,string classname);
	/// <summary>
	/// Frame countdowns set in Start and consumed by Update; they only decrease on frames where gs
	/// is not null.
	/// </summary>
	int pleasedocoldstart=0;
	int pleaseinitialize=0;
	/// <summary>
	/// One loaded flag per entry of _imports; both arrays hold a single slot, so ip_importloaded
	/// only accepts pos 0.
	/// </summary>
	int[] _importloaded=new int[1];
	string[] _imports=new string[1];

	
	private void is_externwarmup()
	{
		// Clears the loaded flags so each run reloads its imports.
		for(int i=0;i<_importloaded.Length;i++){_importloaded[i]=0;}
		setauto();
		if(whenrun){whenrun.SetActive(true);}
		// The anytime panel stays hidden in player mode.
		if(anytime){anytime.SetActive(!talsaromain.playermode);}
		run=true;
		if(swarmup!=null){swarmup.Invoke();}
	}
	public event ips_terminate sterminate;
	/// <summary>
	/// Walks the hierarchy in pre-order, restoring a node before its children and logging each
	/// restore.
	/// </summary>
	private void restore(GameObject G)
	{
		msubsystem _msubsystem=G.GetComponent<msubsystem>();
		if(_msubsystem){Debug.Log("restoring: "+G.name);_msubsystem.restore();}
		for(int i=0;i<G.transform.childCount;i++){restore(G.transform.GetChild(i).gameObject);}
	}
	/// <summary>
	/// Walks the hierarchy in post-order: children save their initial state before their parent
	/// does.
	/// </summary>
	private void saveinitial(GameObject G)
	{
		for(int i=0;i<G.transform.childCount;i++){saveinitial(G.transform.GetChild(i).gameObject);}
		msubsystem _msubsystem=G.GetComponent<msubsystem>();
		if(_msubsystem){_msubsystem.saveinitial();}
	}
	private void is_externrestore()
	{
		restore(gameObject);
	}
	private void is_externsaveinitial()
	{
		saveinitial(gameObject);
	}
	private void is_externreset()
	{
	}
	private void is_externterminate()
	{
		if(sterminate!=null){sterminate.Invoke();}
		run=false;
		if(autoimage){autoimage.SetActive(false);}
		if(manualimage){manualimage.SetActive(false);}
		if(whenrun){whenrun.SetActive(false);}
	}
	public event ips_getstartprog sgetstartprog;
	/// <summary>
	/// Lowercases the name and keeps only ASCII letters and digits, so "Moteur A2" becomes
	/// "moteura2". Accented letters, spaces and punctuation are dropped, and an empty result is
	/// possible.
	/// </summary>
	public static string nametopythonclass(string name)
	{
		string res="";
		name=name.ToLower();
		for(int i=0;i<name.Length;i++){if("abcdefghijklmnopqrstuvwxyz0123456789".IndexOf(name[i])>-1){res+=name[i];}}
		return res;
	}
	/// <summary>
	/// Appends a localized comment header, lets subscribers append their own code, then appends an
	/// import of the device module. For a device named "Pump 1" the text ends with "import pump1".
	/// </summary>
	private void ip_getstartprog(ref string startprog)
	{
		midevice _midevice=GetComponent<midevice>();
		if(language.newlang=="fr")startprog+="#Script Python associé à "+talsaromain.tolanguagespecific2(_midevice.devicename)+"\n\n"; else startprog+="#Python script for "+talsaromain.tolanguagespecific2(_midevice.devicename)+"\n\n";
		if(sgetstartprog!=null){sgetstartprog.Invoke(ref startprog,nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename)));}
		startprog+="\nimport "+nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename))+"\n";
	}
	public event ips_addpfunctions saddpfunctions;
	private void ip_addpfunctions(ref Machine _machine)
	{
		midevice _midevice=GetComponent<midevice>();
		if(saddpfunctions!=null){saddpfunctions.Invoke(ref _machine,nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename)));}
	}
	private void ip_getimports(ref string[] imports)
	{
		midevice _midevice=GetComponent<midevice>();
		// Reuses the same one-slot array on every call, so callers share and see later overwrites
		// of it.
		_imports[0]=nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename));
		imports=_imports;
	}
	public event ips_importloaded simportloaded;
	public delegate void ips_importloaded(int pos);
	private void ip_importloaded(int pos)
	{
		_importloaded[pos]=1;if(simportloaded!=null){simportloaded.Invoke(pos);}
	}
	//Python sharp keywords & code
	public event ips_getpwords sgetpwords;
	public delegate void ips_getpwords(ref string[] pwords,string devicename);
	private void ip_getpwords(ref string[] pwords)
	{
		midevice _midevice=GetComponent<midevice>();
		// Fills a default pair, the module name and a localized description, that subscribers may
		// replace through the ref.
		pwords=new string[2];
		pwords[0]=nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename));
		if(language.newlang=="fr")pwords[1]="Bibilothèque pour "+talsaromain.tolanguagespecific2(_midevice.devicename); else pwords[1]="Library for "+talsaromain.tolanguagespecific2(_midevice.devicename); 
		if(sgetpwords!=null){sgetpwords.Invoke(ref pwords,nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename)));}
	}
	public event ips_getrkeywords sgetrkeywords;
	public delegate void ips_getrkeywords(ref ipython.keyword[] rkeywordsn,string devicename);
	private void ip_getrkeywords(ref ipython.keyword[] rkeywords)
	{
		midevice _midevice=GetComponent<midevice>();
		// Starts from an empty array so that, without subscribers, no keywords are returned.
		rkeywords=new ipython.keyword[0];
		if(sgetrkeywords!=null){sgetrkeywords.Invoke(ref rkeywords,nametopythonclass(talsaromain.tolanguagespecific2(_midevice.devicename)));}
	}
	// Use this for initialization
	void Start () {
		
		// Cold start fires on the first counted Update frame and initialization on the third, so
		// coldstart always runs before initialize.
		pleasedocoldstart=1;
		pleaseinitialize=3;

		IPY = this.gameObject.GetComponent<ipython>();
		if(IPY==null){IPY= this.gameObject.AddComponent<ipython>();}
		
		INTER= this.gameObject.GetComponent<interpretor>();
		if(INTER==null){INTER= this.gameObject.AddComponent<interpretor>();}


		M= this.gameObject.GetComponent<msystem>();
		// Without an msystem no warmup, terminate or mode events arrive, so run stays false and
		// FixedUpdate does nothing.
		if(M){	if(M){M.externprogmodechanged +=new msystem.is_externprogmodechanged(ip_externprogmodechanged);}
				M.getscratchblockandcats+=new msystem.ip_getscratchblocksandcats(ip_getscratchblocksandcats);
				M.externwarmupeevent +=new msystem.is_externwarmup(is_externwarmup);
				M.externterminateevent+=new msystem.is_externterminate(is_externterminate);
				M.externreset+=new msystem.is_externreset(is_externreset);
				M.externrestore+=new msystem.is_externrestore(is_externrestore);
				M.externsaveinitial+=new msystem.is_externsaveinitial(is_externsaveinitial);
		}
		
		// Interpreter callbacks are re-raised with INTER added, so subscribers know which
		// interpreter called them.
		if(INTER!=null){INTER.externcycleevent +=new interpretor.is_externcycle(is_externcycle);
				INTER.externbvalueevent +=new interpretor.is_externbvalue(is_externbvalue);
				INTER.externvalueevent +=new interpretor.is_externvalue(is_externvalue);
				INTER.externdebuginfosevent+=new interpretor.is_externdebuginfos(is_debuginfos);
		}

		if(IPY!=null){
			IPY.externgetpwords +=new ipython.ip_getpwords(ip_getpwords);
			IPY.externgetstartprog +=new ipython.ip_getstartprog(ip_getstartprog);
			IPY.externgetimports+=new ipython.ip_getimports(ip_getimports);
			IPY.externimportloaded+=new ipython.ip_importloaded(ip_importloaded);
			IPY.externaddpfunctions+=new ipython.ip_addpfunctions(ip_addpfunctions);
			IPY.externgetrkeywords+=new ipython.ip_getrkeywords(ip_getrkeywords);
		}
		
	}
	private void is_debuginfos(uint id,ref List<iscratch._iSi> piS,uint pos,ref string result)
	{
		if(sexterndebuginfos!=null){sexterndebuginfos.Invoke(INTER,id,ref piS,pos,ref result);}
	}
	private void is_externcycle(uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
	{
		if(sexterncycle!=null){sexterncycle.Invoke(INTER,id,ref piS,ref tobeactivated,next,count);}
	}
	private void is_externbvalue(uint id,ref iscratch._iS piS,ref bool v,uint pos,uint valuepos)
	{
		if(sexternbvalue!=null){sexternbvalue.Invoke(INTER,id,ref piS,ref v,pos,valuepos);}
	}
	private void is_externvalue(uint id,ref iscratch._iS piS,ref double v,uint pos,uint valuepos)
	{
		if(sexternvalue!=null){sexternvalue.Invoke(INTER,id,ref piS,ref v,pos,valuepos);}
	}

	public void ip_externprogmodechanged(bool running)
	{
		progrunning=running;
	}
	public event ips_externsimnoprog sexternsimnoprog;
	public event ips_externsim sexternsim;
	public event ips_externtouis sexterntouis;
	public delegate void ips_externtouis();
	public delegate void ips_externsimnoprog();
	public delegate void ips_externsim();
	public bool manual=false;
	public event ips_externfromuis sexternfromuis;
	public delegate void ips_externfromuis();
	public event ips_externtouis2 sexterntouis2;
	public delegate void ips_externtouis2();
	/// <summary>
	/// Each physics step while running: outputs are pushed to the UI first when I/Os are monitored.
	/// In manual mode the UI is then read back as input; otherwise the no-program step runs only
	/// while no program is active, the simulation step always runs, and a second UI push follows.
	/// </summary>
	void FixedUpdate () {
		if(run){
			if(M.monitoredios){if(sexterntouis!=null){sexterntouis.Invoke();}}
			if(manual){
				if(M.monitoredios){if(sexternfromuis!=null){sexternfromuis.Invoke();}}
			}else{
				if(!progrunning){if(sexternsimnoprog!=null){sexternsimnoprog.Invoke();}}
				if(sexternsim!=null){sexternsim.Invoke();}
				if(M.monitoredios){if(sexterntouis2!=null){sexterntouis2.Invoke();}}
			}
		}
	}
	/// <summary>
	/// Unity's overloaded == is true for destroyed objects, while ReferenceEquals is true only for
	/// a real null reference. So this is true only for a destroyed object that is still referenced,
	/// not for an empty slot.
	/// </summary>
	private bool IsDestroyed(GameObject gameObject){
	    return gameObject == null && !ReferenceEquals(gameObject, null);
	}
	public event ips_externsetmanu ssetmanu;
	public event ips_externsetauto ssetauto;
	public delegate void ips_externsetauto();
	public delegate void ips_externsetmanu();
	public void setmanual()
	{
		manual=true;
		// Unlike setauto, this dereferences both images without a check, so it needs them
		// assigned, as collectios does.
		autoimage.SetActive(false);
		manualimage.SetActive(true);
		if(ssetmanu!=null){ssetmanu.Invoke();}
	}
	public void setauto()
	{
		manual=false;
		if(autoimage){autoimage.SetActive(true);}
		if(manualimage){manualimage.SetActive(false);}
		if(ssetauto!=null){ssetauto.Invoke();}
	}
	public GameObject whenrun;
	public GameObject anytime;

	public GameObject manualimage;
	public GameObject autoimage;

	public bool run=false;
	public bool progrunning=false;
	
	/// <summary>
	/// Recursively scans the hierarchy depth-first. Each child with an msubsystem that has an ios
	/// panel moves its items into the two target containers, offset vertically by ypos. ypos then
	/// shrinks by the panel height, so the next panel stacks below. Starting at 200 with heights 50
	/// and 30, the first panel's items shift by 200, the second's by 150, and ypos ends at 120.
	/// </summary>
	private void collectios(GameObject G,GameObject targwhenrun,GameObject targanytime,ref float ypos)
	{
		for(int i=0;i<G.transform.childCount;i++){
			GameObject _G=G.transform.GetChild(i).gameObject;
			msubsystem _msubsystem=_G.GetComponent<msubsystem>();
			if(_msubsystem){
				if(_msubsystem.ios){
					float _h=0;
					RectTransform _r=_msubsystem.ios.GetComponent<RectTransform>();
					if(_r){_h=_r.sizeDelta.y;}
					if(_msubsystem.ios.transform.childCount>=1 && targwhenrun){
						GameObject _ios=_msubsystem.ios.transform.GetChild(0).gameObject;
						// Iterates backwards because SetParent removes the child from _ios, which
						// would shift the indices of later children.
						for(int j=_ios.transform.childCount-1;j>=0;j--){
							RectTransform _r2=_ios.transform.GetChild(j).GetComponent<RectTransform>();
							// A child named "(itemname)" is a label that receives the localized
							// subdevice name.
							if(_ios.transform.GetChild(j).name=="(itemname)"){
								Text _t=_ios.transform.GetChild(j).GetComponent<Text>();
								if(_t){
									misubdevice _misubdevice=_G.GetComponent<misubdevice>();
									if(_misubdevice){_t.text=talsaromain.tolanguagespecific2(_misubdevice.subdevicename);}
								}
							}
							_ios.transform.GetChild(j).transform.SetParent(targwhenrun.transform);
							_r2.anchoredPosition=new Vector2(_r2.anchoredPosition.x,_r2.anchoredPosition.y+ypos);

						}
					}
						if(_msubsystem.ios.transform.childCount>=2 && targanytime){
						GameObject _ios=_msubsystem.ios.transform.GetChild(1).gameObject;
						for(int j=_ios.transform.childCount-1;j>=0;j--){
							RectTransform _r2=_ios.transform.GetChild(j).GetComponent<RectTransform>();
							if(_ios.transform.GetChild(j).name=="(itemname)"){
								Text _t=_ios.transform.GetChild(j).GetComponent<Text>();
								if(_t){
									misubdevice _misubdevice=_G.GetComponent<misubdevice>();
									if(_misubdevice){_t.text=talsaromain.tolanguagespecific2(_misubdevice.subdevicename);}
								}
							}
							_ios.transform.GetChild(j).transform.SetParent(targanytime.transform);
							_r2.anchoredPosition=new Vector2(_r2.anchoredPosition.x,_r2.anchoredPosition.y+ypos);
						}
					}
					// The first two children of whenrun serve as the manual and auto buttons;
					// moved items are appended after them, so these indices still point at the
					// original children.
					if(whenrun.transform.childCount>=1){manualimage=whenrun.transform.GetChild(0).gameObject;}
					if(whenrun.transform.childCount>=2){autoimage=whenrun.transform.GetChild(1).gameObject;}
					if(autoimage){
						EventTrigger trigger = autoimage.GetComponent<EventTrigger> ();
		                EventTrigger.Entry entry = new EventTrigger.Entry ();
		                entry.eventID = EventTriggerType.PointerDown;
		                // Pressing the auto image switches to manual mode and pressing the manual
		                // image switches back, so the visible image toggles the mode.
		                entry.callback.AddListener ((data) => {setmanual();});
		                trigger.triggers.Add (entry);
					}
					if(manualimage){
						EventTrigger trigger = manualimage.GetComponent<EventTrigger> ();
		                EventTrigger.Entry entry = new EventTrigger.Entry ();
		                entry.eventID = EventTriggerType.PointerDown;
		                entry.callback.AddListener ((data) => {setauto();});
		                trigger.triggers.Add (entry);
					}
					ypos-=_h;
				}
			}
			collectios(_G,targwhenrun,targanytime,ref ypos);
		}
	}
	void Update () {
		if(pleasedocoldstart>0){if(gs!=null){pleasedocoldstart--;
				if(pleasedocoldstart==0){
					// Destroyed entries are removed backwards to keep indices valid; null entries
					// stay and are skipped by the check below.
					for(int i=gs.Count-1;i>=0;i--){
						if(IsDestroyed(gs[i])){gs.RemoveAt(i);}
					}
					for(int i=0;i<gs.Count;i++){if(gs[i] && !IsDestroyed(gs[i])){msubsystem _msubsystem=gs[i].GetComponent<msubsystem>();
								if(_msubsystem){_msubsystem.coldstart();}
							}
					}
				}
		}}
		if(pleaseinitialize>0){if(gs!=null){pleaseinitialize--;
				if(pleaseinitialize==0){
					for(int i=gs.Count-1;i>=0;i--){
						if(IsDestroyed(gs[i])){gs.RemoveAt(i);}
					}
					for(int i=0;i<gs.Count;i++){if(gs[i] && !IsDestroyed(gs[i])){msubsystem _msubsystem2=gs[i].GetComponent<msubsystem>();
								if(_msubsystem2){_msubsystem2.initialize();}
							}
					}

					string cdddoc="";string cdddNB="";
					// The arguments are passed as cats then blks, and the results are discarded;
					// only the subscribers' side effects remain.
					ip_getscratchblocksandcats(ref cdddNB,ref cdddoc);
					msubsystem _msubsystem=this.gameObject.GetComponent<msubsystem>();
					if(M && _msubsystem && _msubsystem.ios){
						M.ios=_msubsystem.ios;
							GameObject G=null;GameObject A=null;
							if(M.ios.transform.childCount>=1){G=M.ios.transform.GetChild(0).gameObject;}
							if(M.ios.transform.childCount>=2){A=M.ios.transform.GetChild(1).gameObject;}
							anytime=A;
							whenrun=G;
							// Items of the first panel are shifted up by 200 units, and each later
							// panel starts lower by the heights already placed.
							float _yPos=200;
							collectios(this.gameObject,G,A,ref _yPos);
					}
			
	}}}}
}
