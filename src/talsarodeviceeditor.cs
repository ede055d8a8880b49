/*
 * Runs a Unity scene editor for assembling msubsystem objects. It keeps a flat list of scene
 * objects with parent indices (mdevices), mirrors that list into a tree widget, and keeps tree
 * clicks, the runtime selection, the gizmos and the inspector in step. Listing, saving, loading
 * and deleting are started through xyz, and Update polls its phase and answer fields for the
 * results; listing answers are split into ';'-separated records of '%'-separated fields that feed
 * either dropdowns or the file browser. Many actions only set a flag or a frame countdown that
 * Update acts on later, such as tree rebuilds, cold start, deferred inspection and the spawn
 * check. Status panels slide in and out in FixedUpdate one at a time, with at most one waiting,
 * while scene input is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using RLD;
using UnityEngine.SceneManagement;
using System;
using TMPro;

using XenStudio;
using SimpleFileBrowser;
using System.Globalization;
using System.Threading;


public class talsarodeviceeditor : MonoBehaviour
{
	/// <summary>
	/// Request object whose requests are started from load, save, delete and the periodic session
	/// check; Update reads its phase and answer fields to pick up the results.
	/// </summary>
	public xyz  xyz;
	public TreeDiagramAndTreeList.TreeDiagram DeviceTree;

	/// <summary>
	/// Entry of the flat device list: the scene object and the index of its parent entry in
	/// mdevices, or -1 for a top-level entry. Indices also serve as tree item ids, so removing an
	/// entry shifts every later id, which is why most edits rebuild the whole list.
	/// </summary>
	public  struct mdevice
	{
		public GameObject o;
		public int parent;
	}
	/// <summary>
	/// Static, so it is reset in Start to keep a reloaded scene from inheriting entries.
	/// </summary>
	public static List<mdevice> mdevices = new List<mdevice>();


	public props  inspector;

	/// <summary>
	/// Object just spawned from the prefab library and a frame countdown: with the value 2 set in
	/// prefabspawned, Update decrements to 1 and then to 0, so spawned() is checked on the second
	/// Update.
	/// </summary>
	GameObject initspawned=null;
	int initspawnedcount=0;

	/// <summary>
	/// Copy of the thread culture with '.' as the decimal separator, built in the first Update.
	/// </summary>
	private CultureInfo customCulture;

    public static List<GameObject> selectedObjects = new List<GameObject>();

	/// <summary>
	/// Defers event subscriptions and gizmo lookups from Start to the first Update.
	/// </summary>
	bool pleaseinitapp = false;

	public GameObject colorpicker=null;

	/// <summary>
	/// TickCount deadline for the next session check; it starts at 0, so the first Update with a
	/// positive tick count checks at once, then every 60000 ms.
	/// </summary>
	int validatesessiontime=0;

	/// <summary>
	/// Panel and duration waiting for the current panel to slide out; a newer showmsg call replaces
	/// them.
	/// </summary>
	GameObject pleaseshowmsg=null;
	float pleaseshowmsgduration=0;

	/// <summary>
	/// Status panels indexed by the MSG_ constants below, so the array order must match them.
	/// </summary>
	public GameObject[] msgs;

	/// <summary>
	/// msgtime is the TickCount at which the hold phase ends; posmsg is how far, in pixels, the
	/// panel has slid up, in steps of 10.
	/// </summary>
	int msgtime=0;
	int posmsg=0;

	/// <summary>
	/// Resets the static lists and the heap mark, and turns off automatic physics so objects stay
	/// still until play() turns it back on.
	/// </summary>
	void Start()
	{
		maxheap=0;
		selectedObjects = new List<GameObject>();
		mdevices = new List<mdevice>();

		colorpicker.SetActive(true);

		Physics.autoSimulation=false;
		talsaromainmenu.mode=2;

		pleaseinitapp=true;

	}

	static int MSG_LOADOK=0;
	static int MSG_SAVEOK=1;
	static int MSG_LOADERR=2;
	static int MSG_SAVEERR=3;
	static int MSG_LOADING=4;
	static int MSG_SAVING=5;
	static int  MSG_CLONEOK=6;
	static int MSG_DELETING=7;
	static int MSG_DELETEOK=8;
	static int MSG_DELETEERR=9;


	/// <summary>
	/// Panel currently on screen, null when idle; while set, showmsg only queues.
	/// </summary>
	GameObject msg=null;


	/// <summary>
	/// Dropdown that Update reopens and relabels whenever it finds it collapsed; loadcancel, saveok
	/// and savecancel clear it.
	/// </summary>
	TMP_Dropdown pleaseopendd = null;

	/// <summary>
	/// Parallel lists filled by toddfilelist, where index i of each list belongs to the same
	/// record. For ldd: lddoptions holds field 0 (name), lddoptions2 field 1 (shown as date),
	/// lddoptions3 field 2 (compared with the user id), lddoptions6 field 3 (passed to
	/// deletedevice), lddoptions4 field 4 and lddoptions5 field 5 (icon). The sdd lists keep fields
	/// 0 to 2 only.
	/// </summary>
	List<string> lddoptions = new List<string>();
	List<string> sddoptions = new List<string>();

	List<string> lddoptions2 = new List<string>();
	List<string> sddoptions2 = new List<string>();
	List<string> lddoptions3 = new List<string>();
	List<string> sddoptions3 = new List<string>();
	List<string> lddoptions4 = new List<string>();
	List<string> lddoptions5=new List<string>();
	List<string> lddoptions6=new List<string>();

	/// <summary>
	/// With 1 the list answer opens the file browser; with any other value it fills the in-scene
	/// dropdowns, and load/save show their panels only when the value is 0.
	/// </summary>
	int loaddlgmode=1;
	int savedlgmode=1;

	/// <summary>
	/// Set only when savedevice returns 0; save() uses it to prefill the name field in panel mode.
	/// </summary>
	string lastsavedevicefilename="";

	/// <summary>
	/// The argument is ignored; the clicked item is read from currentItem. Item ids come from
	/// addserie and equal the mdevices index, so the parsed id indexes mdevices directly.
	/// </summary>
	void FromTreeSelect(string s)
	{
		DeviceTree.UnSelectAllItems();
		DeviceTree.currentItem.data.check=true;
		DeviceTree.Refresh();
		string sid=DeviceTree.currentItem.data.id;
		int id=-1;
		int.TryParse(sid,out id);
		if(!(id<0))
		{
			List<GameObject> L=new List<GameObject>();
			L.Add(mdevices[id].o);
			inspector.inspect(L);
			MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(L, false);

		}
	}

	/// <summary>
	/// Linear search for the first entry holding o; when none matches, the tree stays unselected.
	/// </summary>
	void SelectInTree(GameObject o)
	{

		DeviceTree.UnSelectAllItems();
		for(int i=0; i<mdevices.Count; i++)
		{
			if(mdevices[i].o==o)
			{
				DeviceTree.SelectItem(""+i);
				DeviceTree.Refresh();
				return;
			}
		}
	}

	/// <summary>
	/// A single selection highlights its tree item, switches to the universal gizmo and schedules
	/// inspection two Updates later (Update decrements 2 to 1 and then to 0). Any other count
	/// clears the tree highlight and the inspector and hides the gizmos.
	/// </summary>
	void OnSelectionChanged(ObjectSelectionChangedEventArgs args)
	{

        selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        if (selectedObjects.Count == 1)
        {
            SelectInTree(selectedObjects[0]);
            pleaseinspectoneobject = selectedObjects[0];
            pleaseinspectoneobjectcount = 2;
            universal();
        }
		else
		{
			DeviceTree.UnSelectAllItems();
			DeviceTree.Refresh();
            inspector.clearinspector();
			hidegizmos();


		}
	}

	/// <summary>
	/// If something is selected and the first selected object is in mdevices, the new object is
	/// reparented under it and records that entry's index as parent; otherwise it stays top-level
	/// with -1.
	/// </summary>
	void prefabspawned(RTPrefab p, GameObject obj)
	{
		mdevice md;

		md.parent=-1;

		List<GameObject> L=MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
		if(L.Count>0)
		{
			int i=0;
			for(; i<mdevices.Count; i++)
			{
				if(mdevices[i].o==L[0])
				{
					break;
				}
			}
			if(i<mdevices.Count)
			{
				md.parent=i;
				GameObject o=L[0];
				Vector3 v1=obj.transform.lossyScale;
				obj.transform.SetParent(o.transform);
				Vector3 v2=obj.transform.lossyScale;
			}
		}

		md.o=obj;

		// Starts the two-Update countdown after which Update runs the msubsystem spawned() check
		// on this object.
		initspawnedcount=2;
		initspawned=obj;

		midevice d=md.o.GetComponent<midevice>();
		if(d)
		{
			d.devicename=language.newlang=="fr"?"Nouveau système":"New system";
		}
		// The entry is added before refreshtree so that the new object appears in the rebuilt
		// tree.
		mdevices.Add(md);

		refreshtree();

		// Set after any reparenting, so a child sits at its parent's origin and a top-level object
		// at the world origin.
		md.o.transform.localPosition=new Vector3(0,0,0);


		if(activeGizmo!=moveGizmo)
		{
			if(moveGizmo.IsEnabled)
			{
				moveGizmo.SetEnabled(false);
			}

		}


	}

	/// <summary>
	/// Countdowns in Update calls; loading sets both to 1, so cold start and then initialize both
	/// run in the next Update.
	/// </summary>
	int pleasecoldstart=0;
	int pleaseinitialize=0;

	GameObject pleaseinspectoneobject=null;
	int pleaseinspectoneobjectcount=0;

	/// <summary>
	/// Rebuilds the tree from scratch: one series per parent index, -1 first. Example: A(-1), B(0),
	/// C(0) gives series "Main" with A and series "0" with B and C, while addserie(1) and
	/// addserie(2) add nothing. An empty list still gets an empty "Main" series.
	/// </summary>
	void refreshtree()
	{
        DeviceTree.data.series.Clear();

        if (mdevices.Count == 0)
        {
            TreeDiagramAndTreeList.Series s = new TreeDiagramAndTreeList.Series();
            s.id = "Main";
            s.dataList = new List<TreeDiagramAndTreeList.Data>();
            DeviceTree.data.series.Add(s);
        }
        else
        {
            for (int i = -1; i < mdevices.Count; i++)
            {
                addserie(i);
            }
        }

		DeviceTree.Refresh();
	}

	/// <summary>
	/// When a panel is already showing, the new one only waits in pleaseshowmsg, replacing any
	/// earlier waiting panel, and its infos text is not applied. The hold deadline starts counting
	/// now, so slide-in time comes out of it: duration 2 gives TickCount+2000.
	/// </summary>
	void showmsg(GameObject themsg, float duration, string infos="")
	{
		infos=talsaromain.tolanguagespecific2(infos);
		if(msg)
		{
			pleaseshowmsg=themsg;
			pleaseshowmsgduration=duration;
			return;
		}
		msg=themsg;

		// Only a legacy UI Text child receives the text.
		Text t=msg.GetComponentInChildren<Text>();
		if(t)
		{
			t.text=infos;
		}

		msgtime=Environment.TickCount+((int)(duration*1000));
	}

	public GameObject tobesaved;

	public GameObject deletebutton;

	string icon=null;



	/// <summary>
	/// Asks for confirmation, with "Oui" leading to dodeletefile; loadcancel is called right after
	/// the box is requested, closing the load panel and stopping the dropdown from being reopened.
	/// </summary>
	public void deletefile()
	{
		EasyMessageBox.Show(
			language.gettranslation("Supprimer ?"),
			null, null, null,
			false,
			null,
			language.gettranslation("Oui"), () => { dodeletefile(); }, null,
			language.gettranslation("Non"), null, null, null, null, null, null,
			false, null, null, null,
			XenStudio.UI.Buttons.Button1,
			XenStudio.UI.InAnimationTypes.Popup,
			null, null,
			XenStudio.UI.OutAnimationTypes.None, null,
			XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);

		loadcancel();



	}
	/// <summary>
	/// The 120 s hold acts as "until replaced": phase 1 ends as soon as another panel is queued,
	/// which Update does when phase25 reaches 3. The id passed is field 3 of the record selected in
	/// ldd.
	/// </summary>
	public void dodeletefile()
	{
		showmsg(msgs[MSG_DELETING],120,"");

		xyz.deletedevice(lddoptions6[ldd.value]);

	}





	/// <summary>
	/// Removes the first entry holding o and destroys the object only if it was found; the tree is
	/// rebuilt either way.
	/// </summary>
	void deletethisobject(GameObject o)
	{

		for(int i=0; i<mdevices.Count; i++)
		{
			if(mdevices[i].o==o)
			{
				mdevices.RemoveAt(i);
				Destroy(o);
				break;
			}
		}
		refreshtree();
	}

	public InputField filename;
	public InputField filename2;

	/// <summary>
	/// Parses a listing answer: ';' closes a record, each '%' moves to the next field, and fields
	/// after the sixth are dropped because the switch has no case for them. Example for ldd:
	/// "a%d%u%7%x%ic;b" gives record a with lddoptions6 "7", lddoptions4 "x" and lddoptions5 "ic",
	/// then record b with empty fields. A record closed by ';' is kept even with an empty name, but
	/// the final unterminated one only if its name is non-empty.
	/// </summary>
	void toddfilelist(ref TMP_Dropdown dd,string s)
	{
		if(dd==ldd)
		{
			lddoptions=new List<string> ();
			lddoptions2=new List<string> ();
			lddoptions3=new List<string> ();
			lddoptions4=new List<string> ();
			lddoptions5=new List<string> ();
			lddoptions6=new List<string> ();

		}
		else
		{
			sddoptions=new List<string> ();
			sddoptions2=new List<string> ();
			sddoptions3=new List<string> ();
		}
		dd.ClearOptions ();

		string s1="";
		string s2="";
		string s3="";
		string s4="";
		string s5="";

		// Field 5, the icon string later copied to icon, goes into a StringBuilder preallocated at
		// 100000 chars; the other fields are built by string concatenation.
		System.Text.StringBuilder sb=new System.Text.StringBuilder(100000);


		int i = 0;
		int j = 0;
		int k=1;
		for (; i < s.Length; i++)
		{
			if (s[i] == ';')
			{ 
				k++;
				if(dd==ldd)
				{
					lddoptions.Add (s1);
					lddoptions2.Add (s2);
					lddoptions3.Add (s3);
					lddoptions4.Add (s5);
					lddoptions5.Add (sb.ToString());
					lddoptions6.Add (s4);
				}
				else
				{
					sddoptions.Add (s1);
					sddoptions2.Add (s2);
					sddoptions3.Add (s3);
				}
				s1 = "";
				s2 = "";
				s3 = "";
				s4 = "";
				s5 = "";
				sb=new System.Text.StringBuilder(100000);

				j = 0;
			}
			else
			if (s[i] == '%')
			{ 
				j++;
			}
			else
			{
				switch (j)
				{
					case 0:
						s1 = s1 + s[i];
						break;
					case 1:
						s2 = s2 + s[i];
						break;
					case 2:
						s3 = s3 + s[i];
						break;
					case 3:
						s4 = s4 + s[i];
						break;
					case 4:
						s5 = s5 + s[i];
						break;
					case 5:
						sb.Append (s[i]);
						break;

				}
			}
		}

		if(dd==ldd)
		{
			if (s1.Length>0)
			{
				lddoptions.Add (s1);
				lddoptions2.Add (s2);
				lddoptions3.Add (s3);
				lddoptions4.Add (s5);
				lddoptions5.Add (sb.ToString());
				lddoptions6.Add (s4);
			}
			dd.AddOptions (lddoptions);

			// Makes Update open the dropdown and label its rows.
			pleaseopendd = dd;

		}
		else
		{
			if (s1.Length>0)
			{
				sddoptions.Add (s1);
				sddoptions2.Add (s2);
				sddoptions3.Add (s3);
			}
			dd.AddOptions (sddoptions);
			pleaseopendd = dd;
		}


		// The load OK button follows the option count even when dd is the save dropdown; for ldd,
		// lddvaluechange then syncs the name field, icon and delete button with the current value.
		fileloadok.SetActive(dd.options.Count>0?true:false);
		if(dd.options.Count>0)
		{
			if(dd==ldd)
			{
				lddvaluechange();
			}
		}
	}
	public void loadfilenamechange()
	{
		if(filename.text.Length==0)
		fileloadok.SetActive(false);
		else
		fileloadok.SetActive(true);
	}

	/// <summary>
	/// Copies the selected record into the name field, cut at the first tab ("gear\tx" becomes
	/// "gear"), and stores its icon string for the next load. The delete button shows only when the
	/// record's field 2 equals the logged-in user id and the user status does not start with "5" or
	/// "6".
	/// </summary>
	public void lddvaluechange()
	{
		if(ldd.value<0) return;
		string s=lddoptions[ldd.value];
		int t=s.IndexOf("\t");
		if(!(t<0)) s=s.Substring(0,t);
		filename.text=s;
		icon=lddoptions5[ldd.value];
		loadfilenamechange();

		pleaseopendd=ldd;

		if(lddoptions3[ldd.value]==login.talsarouserid)
		{
			if(login.talsarouserstatus.Substring(0,1)=="5" || login.talsarouserstatus.Substring(0,1)=="6")
			{
				deletebutton.SetActive(false);
			}
			else
			{
				deletebutton.SetActive(true);
			}
		}
		else
		{
			deletebutton.SetActive(false);
		}
	}


	/// <summary>
	/// Update countdown, set to 10 by removal and duplication: on the tenth Update mdevices is
	/// rebuilt from the scene and the tree refreshed. Waiting lets Destroy, which Unity defers to
	/// the end of the frame, finish before the scene is scanned.
	/// </summary>
	private static int pleasecreatedevicelist = 0;

	/// <summary>
	/// Makes disable and enable act only on a real change of state, so repeated calls are harmless.
	/// </summary>
	bool interactdisabled=false;
	bool savepanelactivated=false;

	public GameObject toolbox;
	public GameObject toolbox2;
	public GameObject library;
	public GameObject inspect;

	int startloadtime=0;
	int startloadlisttime=0;

	bool pleasesave=false;
	int msgpos=0;
	/// <summary>
	/// Panel state for FixedUpdate: 0 sliding in, 1 holding, 2 sliding out.
	/// </summary>
	int msgphase=0;

	/// <summary>
	/// Polls every deferred flag, countdown and request phase once per frame; an answer is handled
	/// in the same frame its phase reaches the target value, and the phase is reset to 0 so it is
	/// handled only once.
	/// </summary>
	void Update()
	{

		if (pleasecreatedevicelist > 0)
		{
			pleasecreatedevicelist--;
			if (pleasecreatedevicelist == 0)
			{
				createdeviceslist();
				refreshtree();
			}
		}

		// Delete answer: a reply starting with "*OKI" counts as success.
		if(xyz.phase25==3)
		{
			xyz.phase25=0;
			if(xyz.answer25!=null && xyz.answer25.Length>=4 && xyz.answer25.Substring(0,4)=="*OKI")
			{
				showmsg(msgs[MSG_DELETEOK],2,"");
			}
			else
			{
				showmsg(msgs[MSG_DELETEERR],2,"");
			}
		}


		// The per-object toolbox is re-evaluated every frame from the selection count.
		if(MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count==1 )
		{

			toolbox2.SetActive(true);
		}
		else
		{

			toolbox2.SetActive(false);
		}

		if(pleaseinitapp)
		{
			pleaseinitapp=false;
			MonoSingleton<RTObjectSelection>.Get.Changed+=OnSelectionChanged;

			MonoSingleton<RTPrefabLibDb>.Get.PrefabSpawned+=prefabspawned;

			DeviceTree.option.itemSelectEvent.AddListener(FromTreeSelect);

			// Customizes a clone, which leaves the thread's own culture unchanged.
			customCulture = (CultureInfo) Thread.CurrentThread.CurrentCulture.Clone();
			customCulture.NumberFormat.NumberDecimalSeparator = ".";
			
			// Each gizmo that is found calls change during a drag, so the inspector follows the
			// object, and endchange after the drag.
			moveGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.MoveGizmo);
			if (moveGizmo != null)
			{
				moveGizmo.PostDragEnd += endchange;
				moveGizmo.PostDragUpdate += change;
			}
			
			
			universalGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.UniversalGizmo);
			if (universalGizmo != null)
			{
				universalGizmo.PostDragEnd += endchange;
				universalGizmo.PostDragUpdate += change;
			}
			
			
			rotationGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.RotationGizmo);
			if (rotationGizmo != null)
			{
				rotationGizmo.PostDragEnd += endchange;
				rotationGizmo.PostDragUpdate += change;
			}
			
			
			scaleGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.ScaleGizmo);
			if (scaleGizmo != null)
			{
				scaleGizmo.PostDragEnd += endchange;
				scaleGizmo.PostDragUpdate += change;
			}
			
			
			boxScaleGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.BoxScaleGizmo);
			if (boxScaleGizmo != null)
			{
				boxScaleGizmo.PostDragEnd += endchange;
				boxScaleGizmo.PostDragUpdate += change;
			}

			
			universalGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.UniversalGizmo);
			if (universalGizmo != null)
			{
				universalGizmo.PostDragEnd += endchange;
				universalGizmo.PostDragUpdate += change;
			}

			
			extrudeGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.ExtrudeGizmo);
			if (extrudeGizmo != null)
			{
				extrudeGizmo.PostDragEnd += endchange;
				extrudeGizmo.PostDragUpdate += change;
			}
		}

		// Waits until a panel has left phase 0, so with the saving panel just queued by dosave_ or
		// saveok the work in dosave starts once that panel has slid in.
		if(pleasedosave && msgphase!=0)
		{
			pleasedosave=false;
			dosave();
		}


		// TMP_Dropdown builds its rows under "Dropdown List/Viewport/Content"; child 1+i skips the
		// item template kept as the first child. Each row's "filename" label gets the
		// language-specific name and its "date" label field 1.
		if(pleaseopendd && !pleaseopendd.IsExpanded)
		{
			pleaseopendd.Show();
			Transform t1=pleaseopendd.gameObject.transform.Find("Dropdown List");
			if(t1)
			{
				Transform t2=t1.Find("Viewport");
				if(t2)
				{
					Transform t3=t2.Find("Content");
					if(t3)
					{
						for(int i=0; i<pleaseopendd.options.Count; i++)
						{
							Transform t4=t3.GetChild(1+i);
							if(t4)
							{
								Transform t5=t4.Find("filename");
								if(t5)
								{
									TMP_Text tt=t5.GetComponent<TMP_Text>();
									if(tt)
									{
										if(pleaseopendd==ldd)
										{
											if(lddoptions2.Count>i)
											{
												tt.text=talsaromain.tolanguagespecific(lddoptions[i]);
											}
										}
										if(pleaseopendd==sdd)
										{
											if(sddoptions2.Count>i)
											{
												tt.text=talsaromain.tolanguagespecific(sddoptions[i]);
											}

										}
									}
								}
								Transform t6=t4.Find("date");
								if(t6)
								{
									TMP_Text tt=t6.GetComponent<TMP_Text>();
									if(tt)
									{
										if(pleaseopendd==ldd)
										{
											if(lddoptions2.Count>i)
											{
												tt.text=lddoptions2[i];
											}
										}
										if(pleaseopendd==sdd)
										{
											if(sddoptions2.Count>i)
											{
												tt.text=sddoptions2[i];
											}

										}
									}
								}

							}
						}
					}
				}
			}
		}


		// Listing answer: the 5-character prefix "*OKI*" marks success and is stripped. The saving
		// flag set by save() or load() picks the branch, and the dialog mode picks file browser or
		// dropdown.
		if(xyz.phase20==3)
		{
			xyz.phase20=0;
			if(xyz.answer20!=null && xyz.answer20.Length>=5 && xyz.answer20.Substring(0,5)=="*OKI*")
			{
				Debug.Log("devices list loaded from sever in "+(Environment.TickCount-startloadlisttime)+" ms, "+xyz.answer20.Length+" bytes");
				showmsg(msgs[MSG_LOADOK],1,"");

				if(saving)
				{
					if(savedlgmode==1)
					{
						// Records are split on ';' and fields on '%': field 0 name, 1 date, 2
						// owner, 3 id. Records with an empty name are skipped.
						string[] ss=xyz.answer20.Substring(5).Split(';');
						string[] extensions = new[] { "." };

						SimpleFileBrowser.FileBrowserHelpers.cloudfiles=new List<string>();
						SimpleFileBrowser.FileBrowserHelpers.cloudfilesdates=new List<string>();
						SimpleFileBrowser.FileBrowserHelpers.cloudfilesid=new List<string>();
						SimpleFileBrowser.FileBrowserHelpers.cloudfilesowner=new List<string>();
						for (int i = 0; i < ss.Length; i++)
						{
							string[] s=ss[i].Split('%');
							if(s[0].Length>0)
							{
								SimpleFileBrowser.FileBrowserHelpers.cloudfiles.Add(s[0]);
								SimpleFileBrowser.FileBrowserHelpers.cloudfilesdates.Add(s[1]);
								SimpleFileBrowser.FileBrowserHelpers.cloudfilesid.Add(s[3]);
								SimpleFileBrowser.FileBrowserHelpers.cloudfilesowner.Add(s[2]);
							}
						}



						FileBrowser.reset();
			
						FileBrowserHelpers.Mode=1;
						FileBrowser.Mode=1;
						FileBrowser.SetFilters(true, extensions);

						insavedlg=true;
						FileBrowser.lang=language.newlang;

						// dosave_ and cancelsave receive the result; input stays off while
						// insavedlg keeps FixedUpdate from turning it back on.
						FileBrowser.ShowSaveDialog( dosave_, cancelsave,false, "", language.gettranslation("Enregistrement du système"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");

						disablesceneinteract();

					}
					else
					{

						toddfilelist(ref sdd,xyz.answer20.Substring(5));

						// Prefills the save name with the first listed name when the field is
						// empty.
						if(filename2.text.Length==0 && sddoptions.Count>0) filename2.text=sddoptions[0];
						sdd.enabled=true;
					}
				}
				else
				{

					if(loaddlgmode==1)
					{
						string[] ss=xyz.answer20.Substring(5).Split(';');
						string[] extensions = new[] { "." };

						SimpleFileBrowser.FileBrowserHelpers.cloudfiles=new List<string>();
						SimpleFileBrowser.FileBrowserHelpers.cloudfilesdates=new List<string>();
						SimpleFileBrowser.FileBrowserHelpers.cloudfilesid=new List<string>();
						SimpleFileBrowser.FileBrowserHelpers.cloudfilesowner=new List<string>();
						for (int i = 0; i < ss.Length; i++)
						{
							string[] s=ss[i].Split('%');
							if(s[0].Length>0)
							{
								SimpleFileBrowser.FileBrowserHelpers.cloudfiles.Add(s[0]);
								SimpleFileBrowser.FileBrowserHelpers.cloudfilesdates.Add(s[1]);
								SimpleFileBrowser.FileBrowserHelpers.cloudfilesid.Add(s[3]);
								SimpleFileBrowser.FileBrowserHelpers.cloudfilesowner.Add(s[2]);
							}
						}



						FileBrowser.reset();
						FileBrowserHelpers.Mode=1;
						FileBrowser.Mode=1;
						FileBrowser.SetFilters(true, extensions);

						// Input was already disabled by load(); inloaddlg keeps FixedUpdate from
						// re-enabling it while the browser is open.
						inloaddlg=true;
						FileBrowser.lang=language.newlang;


						FileBrowser.ShowLoadDialog(doload, cancelload,false, "", language.gettranslation("Chargement du système"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), language.gettranslation("Supprimer"));
					}
					else
					{
						toddfilelist(ref ldd,xyz.answer20.Substring(5));
						ldd.enabled=true;
					}
				}

				
			}
			else
			{
				showmsg(msgs[MSG_LOADERR],2,"");
			}
		}

		// Deferred inspection: with a count of 2 the inspector is filled on the second Update
		// after the request.
		if(pleaseinspectoneobject!=null)
		{
			pleaseinspectoneobjectcount--;
			if(pleaseinspectoneobjectcount==0)
			{
				List<GameObject> L=new List<GameObject>();
				L.Add(pleaseinspectoneobject);
				pleaseinspectoneobject=null;
				inspector.inspect(L);
			}
		}

		if(pleasecoldstart>0)
		{
			pleasecoldstart--;
			if(pleasecoldstart==0)
			{
				// Every msubsystem cold-starts and then stores its state with saveinitial, the
				// state stop() later restores.
				for (int i = 0; i < mdevices.Count; i++)
				{
					msubsystem mmsi=mdevices[i].o.GetComponent<msubsystem>();
					if(mmsi)
					{
						mmsi.coldstart();
						mmsi.saveinitial();
					}
				}
			}
		}
		if(pleaseinitialize>0)
		{
			pleaseinitialize--;
			if(pleaseinitialize==0)
			{
				for (int i = 0; i < mdevices.Count; i++)
				{
					msubsystem mmsi=mdevices[i].o.GetComponent<msubsystem>();
					if(mmsi)
					{
						mmsi.initialize();
					}
				}
			}
		}


		// After the countdown, a spawned msubsystem whose spawned() returns a negative value has
		// its message shown and is removed from the list and destroyed; initspawned is cleared
		// whether or not the object has an msubsystem.
		if(initspawned)
		{
			initspawnedcount--;
		}
		if(initspawned!=null && initspawnedcount==0)
		{
			msubsystem msi=initspawned.GetComponent<msubsystem>();
			if(msi)
			{
				string why;
				if(msi.spawned(out why)<0)
				{
					Debug.LogError(why);
					
					EasyMessageBox.Show(
						why,
						null, null, null,
						false,
						null,
						"OK", null, null,
						null, null, null,null,null,null,null,
						false, null, null,null,
						XenStudio.UI.Buttons.Button1,
						XenStudio.UI.InAnimationTypes.Popup,
						null, null,
						XenStudio.UI.OutAnimationTypes.None, null,
						XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);

					deletethisobject(initspawned);
					hidegizmos();
					inspector.clearinspector();
				}
			}
			initspawned=null;

		}


		// Refreshes the session every 60000 ms of TickCount.
		if(Environment.TickCount>validatesessiontime)
		{
			validatesessiontime=Environment.TickCount+60000;
			xyz.sessionvalidatexyz();
		}

		// Save answer: a reply starting with "*OKI" counts as success; dosave only reports
		// failures that occur before the request.
		if(xyz.phase18==3)
		{
			xyz.phase18=0;
			if(xyz.answer18!=null && xyz.answer18.Length>=4 && xyz.answer18.Substring(0,4)=="*OKI")
			{
				showmsg(msgs[MSG_SAVEOK],2,"");
			}
			else
			{
				showmsg(msgs[MSG_SAVEERR],2,"");
			}
		}


		// Load answer at phase 4: the data is decompressed and turned back into objects, and only
		// objects with an msubsystem become entries. v stays -1 when decompression returns null,
		// which shows the load error.
		if(xyz.phase19==4)
		{
			xyz.phase19=0;

			if(xyz.data19!=null && xyz.data19.Length!=0)
			{
				int v=-1;

				Debug.Log ("data loaded from sever in "+(Environment.TickCount-startloadtime)+" ms, "+xyz.data19.Length+" bytes");
				startloadtime = Environment.TickCount;
				byte[] ret=CompressString.StringCompressor.Decompress(xyz.data19);
				if(ret!=null)
				{
					Debug.Log ("data decompressed in "+(Environment.TickCount-startloadtime)+" ms");

					List<GameObject> L = lands.bytestoobjects(ret, null);

					v=0;
					// New entries are appended after the existing ones, and a parent is searched
					// only among the entries added by this load, so L must list a parent before
					// its children for them to nest; otherwise they stay top-level.
					int nmdevices=mdevices.Count;
					for (int i = 0; i < L.Count; i++)
					{
						GameObject o=L[i];

						msubsystem mmsi=o.GetComponent<msubsystem>();
						if(mmsi)
						{
							mdevice md;
							md.o=o;
							md.parent=-1;

							if(o.transform.parent!=null)
							{
								for (int j = nmdevices; j < mdevices.Count; j++)
								{
									if(mdevices[j].o==o.transform.parent.gameObject)
									{
										md.parent=j;
										break;
									}
								}
							}
							mdevices.Add(md);
						}
					}


					// The icon is a compressed string of 6 hex digits per pixel, red, green and
					// blue, e.g. "FF8000" becomes Color32(255,128,0,255). It is written into a
					// 100x100 texture, which needs 10000 pixels, i.e. 60000 hex digits.
					if(icon!=null && icon.Length>0)
					{

						string v1=CompressString.StringCompressor.DecompressString(icon);

						int les6bits=v1.Length;
						Color32[] C=new Color32[les6bits/6];
						for (int c = 0; c < les6bits; c+=6)
						{
							byte r=Convert.ToByte(v1.Substring(c,2),16);
							byte g=Convert.ToByte(v1.Substring(c+2,2),16);
							byte b=Convert.ToByte(v1.Substring(c+4,2),16);
							C[c/6]=new Color32(r,g,b,255);
						}
						subbasicbody.vignette=new Texture2D(100,100);

						subbasicbody.vignette.SetPixels32(C);
						subbasicbody.vignette.Apply();
					}
					else
					{
						subbasicbody.vignette=null;
					}

					refreshtree();
					// Cold start and initialize run in the next Update, after the new objects and
					// the tree exist.
					pleasecoldstart=1;
					pleaseinitialize=1;
				}

				if(v<0)
				{
					showmsg(msgs[MSG_LOADERR],2,"");
				}
				else
				{
					showmsg(msgs[MSG_LOADOK],1,"");
				}
			}
			else
			{
				showmsg(msgs[MSG_LOADERR],2,"");
			}
		}

		// Exponential smoothing with factor 0.1 for the fps label: deltaTime 0.020 and a 0.030
		// frame give 0.021.
		float a = Time.unscaledDeltaTime;
		deltaTime += (a - deltaTime) * 0.1f;

	}

	/// <summary>
	/// Blocks camera input and click selection and hides the side panels while a dialog or panel is
	/// active.
	/// </summary>
	public void disablesceneinteract()
	{
		if(!interactdisabled)
		{
			interactdisabled=true;
			MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput=false;
			inspect.SetActive(false);
			toolbox.SetActive(false);
			toolbox2.SetActive(false);
			library.SetActive(false);
			MonoSingleton<RTObjectSelection>.Get.Settings.CanClickSelect=false;
		}
	}

	/// <summary>
	/// Restores what disablesceneinteract hid; toolbox2 returns only for a single selection.
	/// </summary>
	public void enablesceneinteract()
	{
		if(interactdisabled)
		{
			interactdisabled=false;
			MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput=true;
			inspect.SetActive(true);
			toolbox.SetActive(true);
			if(MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count==1)
			{
				toolbox2.SetActive(true);
			}
			library.SetActive(true);
			MonoSingleton<RTObjectSelection>.Get.Settings.CanClickSelect=true;
		}
	}

	public GameObject playing;
	public GameObject stopped;
	/// <summary>
	/// Runs only while simulation is off; saveinitial comes before play so that stop() can restore
	/// the state from before play.
	/// </summary>
	public void play()
	{
		if(!Physics.autoSimulation)
		{
			for (int i = 0; i < mdevices.Count; i++)
			{
				msubsystem mmsi=mdevices[i].o.GetComponent<msubsystem>();
				if(mmsi)
				{
					mmsi.saveinitial();
					mmsi.play();
				}
			}

			Physics.autoSimulation=true;
			playing.SetActive(true);
			stopped.SetActive(false);
		}
	}

	/// <summary>
	/// Turns simulation off before restoring, so physics no longer moves objects once their saved
	/// state is restored.
	/// </summary>
	public void stop()
	{
		if(Physics.autoSimulation)
		{
			Physics.autoSimulation=false;
			for (int i = 0; i < mdevices.Count; i++)
			{
				msubsystem mmsi=mdevices[i].o.GetComponent<msubsystem>();
				if(mmsi)
				{
					mmsi.restore();
					mmsi.stop();
				}
			}

			playing.SetActive(false);
			stopped.SetActive(true);
		}
	}

	/// <summary>
	/// Precondition: selectedObjects holds at least one object, as deleteitem ensures. Whatever the
	/// recursion reaches, mdevices ends up empty and is rebuilt from the scene ten Updates later
	/// through pleasecreatedevicelist.
	/// </summary>
	static void removeonesubdevice(GameObject o)
	{
		for (int i = 0; i < mdevices.Count; i++)
		{
			if (mdevices[i].o == selectedObjects[0])
			{
				mdevices.RemoveAt(i);
				break;
			}
		}
		for (int i = o.transform.childCount-1; i >= 0; i--)
		{
			removeonesubdevice(o.transform.GetChild(i).gameObject);
		}
		Destroy(selectedObjects[0]);
		pleasecreatedevicelist=10;
		mdevices = new List<mdevice>();
	}

	/// <summary>
	/// Works only on a single selection; an object with a midevice also drops the current icon.
	/// refreshtree runs on the emptied list, so the tree shows only an empty "Main" series until
	/// the delayed rebuild.
	/// </summary>
	public void deleteitem()
	{

		selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
		if (selectedObjects.Count == 1)
		{
			if (selectedObjects[0].GetComponent<midevice>())
			{
				subbasicbody.vignette = null;
			}

			removeonesubdevice(selectedObjects[0]);
			refreshtree();
			MonoSingleton<RTObjectSelection>.Get.ClearSelection(false);
		}
	}

	/// <summary>
	/// After normalizing the mesh, saveinitial makes the normalized state the one stop() restores,
	/// and the inspector refreshes two Updates later.
	/// </summary>
	public void normalize()
	{
		selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
		if (selectedObjects.Count == 1)
		{
			meshutils.normalize(selectedObjects[0], false);
			pleaseinspectoneobject = selectedObjects[0];
			pleaseinspectoneobjectcount = 2;
			msubsystem mmsi = selectedObjects[0].GetComponent<msubsystem>();
			if (mmsi)
			{
				mmsi.saveinitial();

			}
		}
	}

	/// <summary>
	/// Loads the scene with build index 2.
	/// </summary>
	public void quit()
	{
		SceneManager.LoadScene(2);
	}

	public GameObject filesavedlg;
	public GameObject filesaveok;
	public GameObject fileloaddlg;
	public GameObject fileloadok;



	/// <summary>
	/// saving=false sends the coming list answer to the load branch of Update; ldd stays disabled
	/// until that answer arrives in dropdown mode. The 120 s message is replaced once the answer is
	/// handled.
	/// </summary>
	public void load()
	{
		saving = false;
		ldd.enabled = false;


		showmsg(msgs[MSG_LOADING], 120, language.gettranslation("Chargement de la liste des systèmes"));
		xyz.getdeviceslist(login.talsarouserid,true);
		startloadlisttime = Environment.TickCount;
		
		if(loaddlgmode==0)
		{
			fileloaddlg.SetActive(true);
		}
		disablesceneinteract();
			
	}



	/// <summary>
	/// Set while the file browser is open, so that the end of a panel slide-out does not re-enable
	/// scene input.
	/// </summary>
	bool inloaddlg=false;
	bool insavedlg=false;

	bool pleasedosave=false;
	/// <summary>
	/// Chooses the save or load branch when the list answer arrives.
	/// </summary>
	bool saving=false;



	void cancelload()
	{
		inloaddlg=false;
		enablesceneinteract();
	}

	/// <summary>
	/// File browser callback: with delete set, a read-only file only gets a warning, while any
	/// other file is deleted by the given id after a yes. Otherwise the scene is cleared and the
	/// chosen path is loaded, with the result picked up at phase19 in Update.
	/// </summary>
	void doload(string path, bool exist,bool delete,bool ro,int id)
	{
		if(delete)
		{
			if(ro)
			{
				EasyMessageBox.Show(
					language.gettranslation("Le fichier est en lecture seule"),
					null, null, null,
					false,
					null,
					"OK", null, null,
					null, null, null,null,null,null,null,
					false, null, null,null,
					XenStudio.UI.Buttons.Button1,
					XenStudio.UI.InAnimationTypes.Popup,
					null, null,
					XenStudio.UI.OutAnimationTypes.None, null,
					XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);
				inloaddlg=false;
				enablesceneinteract();
			}
			else
			{
				string s=language.gettranslation("Supprimer")+" "+talsaromain.tolanguagespecific2(path)+ "?";

				EasyMessageBox.Show(
					s,
					null, null, null,
					false,
					null,
					language.gettranslation("Oui"), () => { inloaddlg=false;enablesceneinteract();showmsg(msgs[MSG_DELETING],120,""); xyz.deletedevice(""+id);}, null,
					language.gettranslation("Non"), () => { inloaddlg=false;enablesceneinteract();}, null, null, null, null, null,
					false, null, null, null,
					XenStudio.UI.Buttons.Button1,
					XenStudio.UI.InAnimationTypes.Popup,
					null, null,
					XenStudio.UI.OutAnimationTypes.None, null,
					XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);
			}

		}
		else
		{
			inloaddlg=false;
			enablesceneinteract();

			clear();
			fileloaddlg.SetActive(false);
			enablesceneinteract();
			showmsg(msgs[MSG_LOADING],120,language.gettranslation("Chargement du système"));
			startloadtime=Environment.TickCount;
			
			xyz.loaddevice(path,-1);
		}
	}


	/// <summary>
	/// Panel-mode load using the typed name; the field is emptied once the request is sent.
	/// </summary>
	public void loading()
	{
		clear();
		fileloaddlg.SetActive(false);
		enablesceneinteract();
		showmsg(msgs[MSG_LOADING],120,language.gettranslation("Chargement du système"));
		startloadtime = Environment.TickCount;

		xyz.loaddevice(filename.text,-1);
		filename.text = "";
	}
	public void loadok()
	{
		loading();
		fileloaddlg.SetActive(false);
		enablesceneinteract();
	}
	public void loadcancel()
	{
		fileloaddlg.SetActive(false);
		enablesceneinteract();
		pleaseopendd = null;
	}

	/// <summary>
	/// Collects root objects that carry an msubsystem, skipping those tagged "forzerialization";
	/// the list comes out in reverse of FindObjectsOfType order.
	/// </summary>
	List<GameObject> gettopdevices()
	{

		List<GameObject> L = new List<GameObject>();
		msubsystem[] akit = UnityEngine.Object.FindObjectsOfType<msubsystem>();
		if (akit.Length > 0)
		{
			for (int i = akit.Length - 1; i >= 0; i--)
			{
				if (akit[i].gameObject.transform.parent == null)
				{
					if(akit[i].gameObject.tag!="forzerialization")
					{
						L.Add(akit[i].gameObject);
					}
				}
			}
		}

		return L;
	}

	/// <summary>
	/// Destroying the roots also removes their children; the list, tree, icon and selection are
	/// reset at once rather than after Destroy completes.
	/// </summary>
	public void clear()
	{
		subbasicbody.vignette = null;
		List<GameObject> L = gettopdevices();
		for (int i = L.Count - 1; i >= 0; i--)
		{
			Destroy(L[i]);
		}
		mdevices = new List<mdevice>();
		refreshtree();
		MonoSingleton<RTObjectSelection>.Get.ClearSelection(false);

	}

	/// <summary>
	/// Depth-first: G is added, then each direct child with an msubsystem, with G's index as
	/// parent; a child without one is skipped along with its subtree. Example: R with A (child C)
	/// and B gives R 0(-1), A 1(0), C 2(1), B 3(0).
	/// </summary>
	static void addtomlist(GameObject G, int parent)
	{
		mdevice md;
		md.o = G;
		md.parent=parent;
		mdevices.Add(md);
		int beg=mdevices.Count-1;
		for (int j = 0; j < G.transform.childCount; j++)
		{
			if (G.transform.GetChild(j).GetComponent<msubsystem>())
			{
				addtomlist(G.transform.GetChild(j).gameObject,beg);
			}
		}
		
	}
	/// <summary>
	/// Scans the scene and rebuilds mdevices from every root msubsystem.
	/// </summary>
	static void createdeviceslist()
	{
		mdevices = new List<mdevice>();
		msubsystem[] akit = UnityEngine.Object.FindObjectsOfType<msubsystem>();
		for (int i = 0; i < akit.Length; i++)
		{
			if (akit[i].gameObject.transform.parent == null)
			{
				addtomlist(akit[i].gameObject,-1);
			}
		}
	}


	public TMP_Dropdown ldd;
	public TMP_Dropdown sdd;



	/// <summary>
	/// Serializes and compresses all root devices and takes the category from the first root's
	/// midevice, if it has one. Only an immediate failure shows an error here; success is reported
	/// when phase18 reaches 3.
	/// </summary>
	public void dosave()
	{
		int v=0;
		List<GameObject> L=gettopdevices();
		if(L.Count>0)
		{
			byte[] d=lands.objectstobytes(L);
			if(d!=null)
			{
				byte[] cs=CompressString.StringCompressor.Compress(d);
				if(cs!=null)
				{
					midevice dd=L[0].GetComponent<midevice>();
					string cat="";
					if(dd)
					{
						cat=dd.catname;
					}


					string iii="";
					if(subbasicbody.vignette)
					{
						Color32[] C=subbasicbody.vignette.GetPixels32();
						// Each pixel becomes 6 hex digits written in place into a builder
						// pre-filled with spaces, with alpha dropped: (255,128,0) gives "FF8000",
						// the format Update decodes when loading.
						iii=new String(' ', C.Length * 6); 
						System.Text.StringBuilder sb=new System.Text.StringBuilder(iii,C.Length * 6);
						iii="";
						for (int c = 0; c < C.Length; c++)
						{
							string cc=C[c].r.ToString("X2");
							sb[c*6]=cc[0];
							sb[c*6+1]=cc[1];
							cc=C[c].g.ToString("X2");
							sb[c*6+2]=cc[0];
							sb[c*6+3]=cc[1];
							cc=C[c].b.ToString("X2");
							sb[c*6+4]=cc[0];
							sb[c*6+5]=cc[1];
						}
						iii=CompressString.StringCompressor.CompressString(sb.ToString());
					}

					if(xyz.savedevice(filename2.text, cat, iii, cs) == 0)
					{
						lastsavedevicefilename = filename2.text;
						v = 1;
					}
				}
			}
		}
		
		if(v!=1)
		{
			showmsg(msgs[MSG_SAVEERR], 2);
		}

	}

	/// <summary>
	/// Panel state machine: phase 0 slides the panel up 10 px per fixed step until posmsg reaches
	/// its height (95 px takes 10 steps, to 100), phase 1 holds until the deadline or until another
	/// panel is queued, and phase 2 slides it back down by the same steps.
	/// </summary>
	void FixedUpdate()
	{
		if(msg)
		{
			RectTransform msgr=msg.GetComponent<RectTransform>();

			if(msgphase==0)
			{
				disablesceneinteract();

				if(posmsg==0)
				{
					msg.SetActive(true);
				}
				if(posmsg< msgr.rect.height)
				{
					posmsg+=10;
					msgr.position=new Vector3(msgr.position.x, msgr.position.y+10);
				}
				else
				{
					msgphase++;
				}
			}
			else
			if(msgphase==1)
			{
				if (msgtime <= Environment.TickCount || pleaseshowmsg!=null)
				{
					msgphase++;
				}
			}
			else
			if(msgphase==2)
			{
				if(posmsg>0)
				{
					posmsg-=10;
					RectTransform rr=msg.GetComponent<RectTransform>();
					rr.position=new Vector3(msgr.position.x, msgr.position.y-10);
					if(posmsg<=0)
					{
						// Input is restored only when no file browser is open, then any waiting
						// panel starts at once with its deadline counted from now.
						if(!insavedlg && !inloaddlg)
						enablesceneinteract();
						posmsg=0;
						msg.SetActive(false);
						msg=null;
						msgphase=0;

						if(pleaseshowmsg!=null)
						{
							msg=pleaseshowmsg;
							msgtime=Environment.TickCount+(int)(pleaseshowmsgduration*1000);
							pleaseshowmsg=null;

						}

					}
				}

			}
		}
	}




	/// <summary>
	/// Draws the fps label; font size h*2/200 is 10 at a height of 1080. Heap is measured in MB:
	/// when it exceeds the last measured value by more than 2 (e.g. 50 to 53), the next 20 OnGUI
	/// calls each force a collection and record the new heap size.
	/// </summary>
	void OnGUI()
	{

		int w = Screen.width, h = Screen.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(0, 0, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 200;
		style.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;

		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

		int hm=(int)(GC.GetTotalMemory(false)/1000000);

		if(hm>maxheap+2)
		{
			collectcount=20;
		}

		if(collectcount>0)
		{
			collectcount--;
			ncollect++;
			GC.Collect();
			maxheap=(int)(GC.GetTotalMemory(false)/1000000);
			hm=maxheap;
		}
		maxheap=hm;


		GUI.Label(rect, text, style);


	}

    int collectcount = 0;
    public static int maxheap = 0;
    int ncollect = 0;

	float deltaTime = 0.0f;


    /// <summary>
    /// Builds one series of the entries whose parent is p, with id "Main" for -1 or the parent
    /// index as text, and item ids set to the entry index. Entries without an msubsystem are left
    /// out, and when none remain no series is added.
    /// </summary>
    void addserie(int p)
    {
        TreeDiagramAndTreeList.Series serie = null;
        for (int i = 0; i < mdevices.Count; i++)
        {
            if (mdevices[i].parent == p)
            {
                msubsystem ss = mdevices[i].o.GetComponent<msubsystem>();
                if (ss)
                {
                    if (serie == null)
                    {
                        serie = new TreeDiagramAndTreeList.Series();
                        if (p == -1)
                        {
                            serie.id = "Main";
                        }
                        else
                        {
                            serie.id = "" + p + "";
                        }


                    }
                    TreeDiagramAndTreeList.Data dt = new TreeDiagramAndTreeList.Data();
                    dt.id = "" + i;
                    dt.name = ss.internalname;
                    dt.status = "";
                    dt.statusColorIndex = 0;
                    dt.check = false;
                    dt.expend = true;
                    serie.dataList.Add(dt);
                }
            }
        }
        if (serie != null)
        {
            DeviceTree.data.series.Add(serie);
        }
    }

    void cancelsave()
    {
        insavedlg = false;
        enablesceneinteract();
    }

    /// <summary>
    /// File browser save callback: a read-only existing file only gets a warning, another existing
    /// file needs an overwrite confirmation, and a new name saves directly. Saving sets the name
    /// field and queues dosave through pleasedosave behind the saving panel.
    /// </summary>
    public void dosave_(string path,bool fileexist,bool delete,bool ro,int id)
    {
        if(fileexist)
        {
        	if(ro)
        	{
        		EasyMessageBox.Show(
					language.gettranslation("Le fichier est en lecture seule"),
					null, null, null,
					false,
					null,
					"OK", null, null,
					null, null, null,null,null,null,null,
					false, null, null,null,
					XenStudio.UI.Buttons.Button1,
					XenStudio.UI.InAnimationTypes.Popup,
					null, null,
					XenStudio.UI.OutAnimationTypes.None, null,
					XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);
				insavedlg=false;
				enablesceneinteract();
				
        	}
        	else
        	EasyMessageBox.Show(
				language.gettranslation("Ecraser") + " " + path + "?",
				null, null, null,
				false,
				null,
				language.gettranslation("Oui"), () => { 
					insavedlg=false;enablesceneinteract();

					filename2.text = path;
					showmsg(msgs[MSG_SAVING],120,language.gettranslation("Enregistrement du système"));
					pleasedosave=true;
					enablesceneinteract();
				}, null,
				language.gettranslation("Non"), () => { insavedlg=false;enablesceneinteract();}, null, null, null, null, null,
				false, null, null, null,
				XenStudio.UI.Buttons.Button1,
				XenStudio.UI.InAnimationTypes.Popup,
				null, null,
				XenStudio.UI.OutAnimationTypes.None, null,
				XenStudio.UI.MessageLayout.Horizontal, XenStudio.UI.MultipleCallBehaviours.ShowNewInstance, XenStudio.UI.DragTypes.TitleOnly, 0);
        }
			else
			{
				insavedlg=false;enablesceneinteract();
				
				filename2.text = path;
				showmsg(msgs[MSG_SAVING],120,language.gettranslation("Enregistrement du système"));
				pleasedosave=true;
				enablesceneinteract();
			}
    }

    /// <summary>
    /// Panel-mode save; the actual save waits in Update until the saving panel has slid in.
    /// </summary>
    public void saveok()
    {

  
        showmsg(msgs[MSG_SAVING], 120, language.gettranslation("Enregistrement du système"));
        pleasedosave = true;



        filesavedlg.SetActive(false);
        enablesceneinteract();
        pleaseopendd = null;
    }

    /// <summary>
    /// saving=true sends the coming list answer to the save branch of Update. In panel mode the
    /// name field is prefilled with the last successful save name.
    /// </summary>
    public void save()
    {
        saving = true;
        sdd.enabled = false;

        //send the filename request
        xyz.getdeviceslist(login.talsarouserid,true);
        
        showmsg(msgs[MSG_LOADING], 120, language.gettranslation("Chargement de la liste des systèmes"));
        startloadlisttime = Environment.TickCount;

        if(savedlgmode==0)
        {
            filesavedlg.SetActive(true);

            filesaveok.SetActive(filename2.text.Length>0?true:false);


            filename2.text = lastsavedevicefilename;
        }
        disablesceneinteract();
    }

    public void savecancel()
    {
        filesavedlg.SetActive(false);
        enablesceneinteract();
        pleaseopendd = null;
    }

    /// <summary>
    /// Copies the chosen name, cut at the first tab, into the save field and rechecks it.
    /// </summary>
    public void sddvaluechange()
    {
        if(sdd.value<0) return;
        string s=sddoptions[sdd.value];

        int t=s.IndexOf("\t");
        if(!(t<0)) s=s.Substring(0,t);
        filename2.text = s;
        savefilenamechange();
        
        pleaseopendd=sdd;

    }
    /// <summary>
    /// The OK button is allowed only for a non-empty name without any of these characters; ';' is
    /// the record separator of the listing answer.
    /// </summary>
    public void savefilenamechange()
    {
        char[] fff = new char[]{'*','{','}','\'','\"',';'};
        if(filename2.text.IndexOfAny(fff)>=0)
        {
            filesaveok.SetActive(false);
            return;
        }

        if(filename2.text.Length==0)
            filesaveok.SetActive(false);
        else
            filesaveok.SetActive(true);

    }


    private void endchange(Gizmo gizmo, int handleId)
    {
        if (!Physics.autoSimulation)
        {
        }
    }
    
    /// <summary>
    /// Called on every drag update so that the inspector follows the single selected object.
    /// </summary>
    private void change(Gizmo gizmo, int handleId)
    {
        List<GameObject> selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        if (selectedObjects.Count == 1)
        {
            inspector.inspect(selectedObjects);
        }    
    }
    
    /// <summary>
    /// Switches to the universal gizmo; box scale and extrude gizmos are left as they are.
    /// </summary>
    private void universal()
    {
        activeGizmo = universalGizmo;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(true);
        rotationGizmo.SetEnabled(false);
    }

    private void hidegizmos()
    {
        activeGizmo = null;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(false);
        rotationGizmo.SetEnabled(false);
    }

    /// <summary>
    /// Read by prefabspawned to decide whether to turn the move gizmo off.
    /// </summary>
    private Gizmo activeGizmo;
    private Gizmo moveGizmo;
    private Gizmo rotationGizmo;
    private Gizmo scaleGizmo;
    private Gizmo boxScaleGizmo;
    private Gizmo universalGizmo;
    private Gizmo extrudeGizmo;



	/// <summary>
	/// Only a non-root selection found in mdevices is duplicated, under the same parent, and the
	/// copy includes the children. mdevices is then reset and rebuilt from the scene ten Updates
	/// later, which picks up the copy.
	/// </summary>
	public void duplicate()
	{
        if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count == 1 && MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0].transform.parent!=null)
        {
			for (int i = 0;i < mdevices.Count;i++)
			{
				if (mdevices[i].o == MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0])
				{
					GameObject newone = Instantiate(MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0],MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0].transform.parent);

					mdevice ang = mdevices[i];
					ang.o = newone;
					mdevices.Add(ang);

					pleasecreatedevicelist = 10;
					mdevices = new List<mdevice>();

					break;
				}
			}
        }
	}

	/// <summary>
	/// Frames the camera on the world bounding box of the current selection.
	/// </summary>
	public void fittoview()
	{
		MonoSingleton<RTFocusCamera>.Get.Focus(MonoSingleton<RTObjectSelection>.Get.GetWorldAABB());
	}

	/// <summary>
	/// With a single selection that has a subgeometrycustom, merges it with its child objects.
	/// </summary>
	public void mergewithsubobjects()
	{
		if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count == 1)
		{
			subgeometrycustom mmci = MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0].GetComponent<subgeometrycustom>();
			if (mmci)
			{
				mmci.mergewithchild(MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0]);
			}
		}
	}


}
