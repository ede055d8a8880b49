/*
 * Shows an editable table of groups fetched from a server, with one row per group plus a blank row
 * for adding a new one. It sends list, add, update and delete requests as encoded GET queries to
 * xyz.endpoint. Each request method encodes a '*'-joined command with CryptString and starts a
 * coroutine; the coroutine stores the decoded reply in an answerNNNN field and sets the matching
 * phaseNNNN to 3. Update polls those flags every frame to build rows, report results or refresh. A
 * text or CSV file picked through onimport fills a static name queue that Update drains one add
 * request at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XenStudio.UI;

public class mainscriptgrps : MonoBehaviour {
	/// <summary>
	/// Column definition for the header and row cells: a translated title and a pixel width, used
	/// both to place the header and to size each cell's LayoutElement.
	/// </summary>
	public struct data {
		public String title;
		public int cx;
	}

	public GameObject content;
	public GameObject colcontent;
	public GameObject colnamemodel;
	public GameObject linemodel;
	public GameObject ifmodel;
	public GameObject togglemodel;
	public InputField subuserscode;

	public xyz xyz;
	public GameObject loading;

	public GameObject licensemodel;

	/// <summary>
	/// Widget grid indexed [row, column]: columns 0 and 1 hold InputFields, 2 and 3 Toggles, and 4
	/// the button set; the last row is the blank entry row. It is null between reset and the next
	/// list reply, and the edit handlers check for that.
	/// </summary>
	public GameObject[,] GOS;
	/// <summary>
	/// Server id of each listed group, at the same index as its GOS row; the blank last row has no
	/// entry.
	/// </summary>
	string[] ids;
	/// <summary>
	/// Frames left before the listed values are written into the built rows; zero means nothing is
	/// pending.
	/// </summary>
	int pleasefill;

	public static string pleaseopensubusername;
	public static string pleaseopensubuserid;
	public static string pleaseopensceneid;
	public static string pleaseopensubusedchallenge;


	public GameObject buttonsemodel;
	public GameObject buttonsemodel2;

	bool inlogin;

	public Text Immporting;

	/// <summary>
	/// Import queue of names and passwords, filled by the static doimport and drained head-first by
	/// Update; both lists are created, cleared and trimmed together so their indexes match.
	/// </summary>
	static List<string> addids;
	static List<string> addpasswords;

	/// <summary>
	/// Four visible columns, each 200 pixels wide, in the same order as GOS columns 0 to 3 and
	/// fields 1 to 4 of each server line.
	/// </summary>
	data[] datas=new data[]{
		new data(){title=language.gettranslation("Nom"),cx=200},
		new data(){title=language.gettranslation("Nom(s) des scènes"),cx=200},
		new data(){title=language.gettranslation("Editeur de scènes"),cx=200},
		new data(){title=language.gettranslation("Editeur de systèmes"),cx=200},
};

	/// <summary>
	/// Empties the table: clears GOS and ids first so edit handlers arriving now find no row, then
	/// destroys every row object under content.
	/// </summary>
	void reset()
	{
		GOS=null;
		ids=null;
		for(int i=content.transform.childCount-1;i>=0;i--)
			Destroy(content.transform.GetChild(i).gameObject);
	}

	/// <summary>
	/// Places one header cell per datas entry, left to right with bottom-left pivots; x grows by
	/// each width, so four 200-wide columns start at 0, 200, 400 and 600.
	/// </summary>
	void createcols()
	{
		float x;
		int i;
		x=0;
		for(i=0;i<datas.Length;i++)
		{
			GameObject n=Instantiate(colnamemodel,colcontent.transform);
			InputField ift;
			ift=n.GetComponent<InputField>();
			n.SetActive(true);
			RectTransform rt;
			rt=n.GetComponent<RectTransform>();
			rt.pivot=new Vector2(0,0);
			rt.anchoredPosition=new Vector3(x,-15);
			rt.sizeDelta=new Vector2(datas[i].cx,rt.sizeDelta.y);
			ift.text=talsaromain.tolanguagespecific2(datas[i].title);

			x+=(float)datas[i].cx;
		}
	}

	/// <summary>
	/// Shows an encoded form of the current login (username and password joined by '§') in
	/// subuserscode, then builds the header row; the group list is requested by the first Update,
	/// not here.
	/// </summary>
	void Start () {
		string t,s;
		t=login.talsarousername+"§"+login.lastpassword;
		s="";
		xyz.CryptString(t,ref s,12345);
		subuserscode.text=s;
		createcols();
	}

	/// <summary>
	/// Moves each of the four header cells horizontally to the world x of the matching cell in the
	/// first row, so the headers follow the row layout; does nothing with no rows or with fewer
	/// than four cells in the first row.
	/// </summary>
	void updatecoltitlepos()
	{
		if(content.transform.childCount==0)
			return;
		int i;
		int colm;
		colm=content.transform.GetChild(0).childCount;
		if(colm<4)
			return;
		for(i=0;i<4;i++)
		{
			float x;
			x=content.transform.GetChild(0).GetChild(i).position.x;
			colcontent.transform.GetChild(i).position=new Vector3(x,colcontent.transform.GetChild(i).position.y);
		}
	}

	/// <summary>
	/// Any edit in a row reveals that row's validate button (GOS column 4); the row comes from the
	/// dataref on the currently selected object, so a change not made through UI selection does
	/// nothing.
	/// </summary>
	void TGonValueChanged(Boolean val)
	{
		GameObject g;
		g=EventSystem.current.currentSelectedGameObject;
		if(g)
		{
			dataref dr;
			dr=g.GetComponent<dataref>();
			if(dr)
			{
				buts b;
				b=GOS!=null && GOS[dr.line,4]?GOS[dr.line,4].GetComponent<buts>():null;
				if(b)
				{
					b.val.SetActive(true);
				}
			}
		}
	}

	void IFonValueChanged(String s)
	{
		GameObject g;
		g=EventSystem.current.currentSelectedGameObject;
		if(g)
		{
			dataref dr;
			dr=g.GetComponent<dataref>();
			if(dr)
			{
				buts b;
				b=GOS!=null && GOS[dr.line,4]?GOS[dr.line,4].GetComponent<buts>():null;
				if(b)
				{
					b.val.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Reaches the dataref four parents above the selected object, which depends on that exact
	/// nesting depth, then reveals that row's validate button like the other handlers.
	/// </summary>
	void DDChanged(Int32 v)
	{
		GameObject g;
		g=EventSystem.current.currentSelectedGameObject;
		if(g)
		{
			GameObject s1,s2,s3,s4;
			s1=g.transform.parent.gameObject;
			s2=s1.transform.parent.gameObject;
			s3=s2.transform.parent.gameObject;
			s4=s3.transform.parent.gameObject;

			dataref dr;
			dr=s4.GetComponent<dataref>();
			if(dr)
			{
				buts b;
				b=GOS!=null && GOS[dr.line,4]?GOS[dr.line,4].GetComponent<buts>():null;
				if(b)
				{
					b.val.SetActive(true);
				}
			}
		}

	}

	/// <summary>
	/// Clears the table and requests the list again; rows are rebuilt only when the reply arrives
	/// in Update.
	/// </summary>
	public void refresh()
	{
		reset();
		getgrplist(login.talsarouserid);
	}

	/// <summary>
	/// Reads the row from the dataref on the button set (the parent of the clicked button) and
	/// checks that the name is non-empty and not used by another listed row. It then adds when the
	/// row is the blank last row, or updates using the row's id.
	/// </summary>
	void onvalclick()
	{
		GameObject g;
		g=EventSystem.current.currentSelectedGameObject;
		if(g)
		{
			dataref dr;
			dr=g.transform.parent.GetComponent<dataref>();
			if(dr)
			{
				String s0,s1;
				bool b0,b1;

				s0=GOS[dr.line,0].GetComponent<InputField>().text;
				s1=GOS[dr.line,1].GetComponent<InputField>().text;
				b0=GOS[dr.line,2].GetComponent<Toggle>().isOn;
				b1=GOS[dr.line,3].GetComponent<Toggle>().isOn;

				if(s0.Length<1)
				{
					EasyMessageBox.Show(
						language.gettranslation("La zone Nom ne peut pas être vide"),(Sprite)null,null,null,
						false, (Sprite)null,
						"OK", (UnityEngine.Events.UnityAction)null,
						(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
						(Sprite)null,null,null,
						(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
						Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
						MessageLayout.Horizontal,
						MultipleCallBehaviours.ShowNewInstance,
						DragTypes.TitleOnly
						);
					return;
				}

				int i;
				// The bound stops before the last row, so the blank entry row is never compared;
				// the edited row is skipped, which allows saving an unchanged name.
				for(i=0;i<(GOS.GetLength(0)-1);i++)
				{
					if(i==dr.line)
						continue;
					if(GOS[i,0] && GOS[i,0].GetComponent<InputField>() && GOS[i,0].GetComponent<InputField>().text==s0)
					{
						EasyMessageBox.Show(
							language.gettranslation("Ce nom existe déjà"),(Sprite)null,null,null,
							false, (Sprite)null,
							"OK", (UnityEngine.Events.UnityAction)null,
							(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
							(Sprite)null,null,null,
							(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
							Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
							MessageLayout.Horizontal,
							MultipleCallBehaviours.ShowNewInstance,
							DragTypes.TitleOnly
							);
						return;
					}
				}

				if(dr.line==( GOS.GetLength(0)-1))
					addgrp(s0,s1,b0,b1);
				else
					updategrp(ids[dr.line],s0,s1,b0,b1);
			}
		}
	}

	/// <summary>
	/// Asks for confirmation naming the group, and only the Yes button deletes; the lambda reads
	/// ids[dr.line] at click time, so it uses whatever ids holds then.
	/// </summary>
	void ondelclick()
	{
		GameObject g;
		g=EventSystem.current.currentSelectedGameObject;
		if(g)
		{
			dataref dr;
			dr=g.transform.parent.GetComponent<dataref>();
			if(dr)
			{
				EasyMessageBox.Show(
					language.gettranslation("Effacer définitivement le groupe")+" "+GOS[dr.line,0].GetComponent<InputField>().text+" ?",(Sprite)null,null,null,
					false, (Sprite)null,
					language.gettranslation("Oui"), ()=>{deletegrp(ids[dr.line]);},
					(Sprite)null,language.gettranslation("Non"), (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null,null,
					null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
					Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
					MessageLayout.Horizontal,
					MultipleCallBehaviours.ShowNewInstance,
					DragTypes.TitleOnly
					);
			}
		}
	}


	/// <summary>
	/// Reorders yyyy-mm-dd into dd/mm/yyyy by fixed positions; input shorter than 10 characters
	/// gives null.
	/// </summary>
	string fromsqldate(String s)
	{
		if(s.Length<10)
			return null;
		String t;
		t="";
		t+=s.Substring(8, 2);
		t+='/';
		t+=s.Substring(5,2);
		t+='/';
		t+=s.Substring(0,4);
		return t;
	}

	/// <summary>
	/// Same reordering as fromsqldate, then appends everything after the tenth character unchanged,
	/// such as a time part.
	/// </summary>
	string fromsqldatetime(String s)
	{
		if(s.Length<10)
			return null;
		String t;
		t="";
		t+=s.Substring(8, 2);
		t+='/';
		t+=s.Substring(5,2);
		t+='/';
		t+=s.Substring(0,4);
		t+=s.Substring(10);
		return t;
	}

	/// <summary>
	/// Reverse of fromsqldate: dd/mm/yyyy becomes yyyy-mm-dd; returns null when shorter than 10
	/// characters or when positions 2 and 5 are not '/'.
	/// </summary>
	String tosqldate(String s)
	{
		if(s.Length<10)
			return null;
		if(s.Substring(2,1)!="/")
			return null;
		if(s.Substring(5,1)!="/")
			return null;
		String t;
		t="";
		t+=s.Substring(6, 4);
		t+='-';
		t+=s.Substring(3,2);
		t+='-';
		t+=s.Substring(0,2);
		return t;
	}

	/// <summary>
	/// Each request kind has a phase flag and an answer. The request method sets the phase to 0 and
	/// clears the answer, the coroutine fills the answer and sets the phase to 3, and Update
	/// handles it once and sets it back to 0. Code 1004 is list, 1005 add, 1006 update and 1007
	/// delete.
	/// </summary>
	int phase1004;
	String answer1004;

	int phase1005;
	String answer1005;

	int phase1006;
	String answer1006;

	int phase1007;
	String answer1007;

	bool logged=false;
	/// <summary>
	/// The first call only triggers the initial list request. Later calls, in order: start the next
	/// queued import, finish the delayed fill, then handle the add, update, delete and list
	/// replies.
	/// </summary>
	void Update()
	{
		if(inlogin)
			return;
		if(!logged)
		{
			logged=true;
			refresh();
		}
		else
		{
			// An import add is sent only when none is in flight; addinprogress stays 1 until its
			// reply is handled. Only the name is passed, with an empty scene list and both flags
			// false.
			if(addids!=null && addids.Count>0 && addpasswords.Count>0 && addinprogress==0)
			{
				addinprogress=1;
				Immporting.gameObject.SetActive(true);
				Immporting.text=addids[0];
				addgrp(addids[0],"",false,false);
			}

			// The countdown reaches 0 ten frames after the rows were built; then fields 1 to 4 of
			// each line are written into that row's cells (field 0 is the id).
			if(pleasefill>0)
			{
				pleasefill--;
				if(pleasefill==0)
				{
					String[] lines;
					lines=answer1004.Substring(5).Split('§');
					int i;
					for(i=0;i<lines.Length;i++)
					{
						// Disabling the row's layout group keeps the cell positions already
						// computed, which updatecoltitlepos below copies to the headers.
						if(GOS[i,0] && GOS[i,0].transform.parent.GetComponent<HorizontalLayoutGroup>())
							GOS[i,0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled=false;
						String[] words;
						words=lines[i].Split('^');
						int j;
						for(j=0;j<4;j++)
						{
							if(words.Length==1+4)
							{
								String word;
								word=words[j+1];
								switch(j)
								{
								case 0:
									GOS[i,j].GetComponent<InputField>().text=word;
									break;
								case 1:
									GOS[i,j].GetComponent<InputField>().text=word;
									break;
								case 2:
								case 3:
									// Only "0" turns a toggle off; any other text, including an
									// empty field, turns it on.
									GOS[i,j].GetComponent<Toggle>().isOn=word=="0"?false:true;
									break;
								}
							}
						}
					}
					loading.SetActive(false);
					updatecoltitlepos();
				}
			}

			if(phase1005==3)
			{
				phase1005=0;
				String all;
				all="";
				if(answer1005.Length>=4)
					all=answer1005.Substring(0,4);
				// A reply counts as success only when it starts with "*OKI"; the "err" left by a
				// failed or malformed response falls into the failure branch.
				if(all=="*OKI")
				{
					// During an import, addinprogress is 1 and each success stays silent; the list
					// is refreshed once, when the queue empties below.
					if(addinprogress<=0)
					{
						EasyMessageBox.Show(
						language.gettranslation("Opération réalisée avec succès"),(Sprite)null,null,null,
						false, (Sprite)null,
						"OK", (UnityEngine.Events.UnityAction)null,
						(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
						(Sprite)null,null,null,
						(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
						Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
						MessageLayout.Horizontal,
						MultipleCallBehaviours.ShowNewInstance,
						DragTypes.TitleOnly
							);
						refresh();
					}
				}
				else
				{
					EasyMessageBox.Show(
					language.gettranslation("Echec :")+" "+answer1005,(Sprite)null,null,null,
					false, (Sprite)null,
					"OK", (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null,null,
					(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
					Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
					MessageLayout.Horizontal,
					MultipleCallBehaviours.ShowNewInstance,
					DragTypes.TitleOnly
						);
					refresh();
					// A failed add during an import abandons the rest of the queue, so the
					// trimming block below finds an empty list and does nothing.
					if(addids!=null && addids.Count>0)
					{
						addinprogress=0; 
						addids=new List<string>();
						addpasswords=new List<string>();
						Immporting.gameObject.SetActive(false);
					}
				}

				// Drops the handled head of the queue and resets addinprogress so the next Update
				// sends the following name; with three names queued, three add replies empty the
				// queue and the third refreshes the list.
				if(addids!=null && addids.Count>0)
				{
					addids.RemoveAt(0);
					addpasswords.RemoveAt(0);
					if(addids.Count==0)
					{
						Immporting.gameObject.SetActive(false);
						refresh();
					}
					addinprogress=0;
				}

			}

			if(phase1006==3)
			{
				phase1006=0;
				String all;
				all="";
				if(answer1006.Length>=4)
					all=answer1006.Substring(0,4);
				if(all=="*OKI")
				{
					EasyMessageBox.Show(
					language.gettranslation("Opération réalisée avec succès"),(Sprite)null,null,null,
					false, (Sprite)null,
					"OK", (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null,null,
					(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
					Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
					MessageLayout.Horizontal,
					MultipleCallBehaviours.ShowNewInstance,
					DragTypes.TitleOnly
						);
					refresh();
				}
				else
				{
					EasyMessageBox.Show(
					language.gettranslation("Echec :")+" "+answer1006,(Sprite)null,null,null,
					false, (Sprite)null,
					"OK", (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null,null,
					(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
					Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
					MessageLayout.Horizontal,
					MultipleCallBehaviours.ShowNewInstance,
					DragTypes.TitleOnly
						);
					refresh();
				}
			}

			if(phase1007==3)
			{
				phase1007=0;
				String all;
				all="";
				if(answer1007.Length>=4)
					all=answer1007.Substring(0,4);
				if(all=="*OKI")
				{
					EasyMessageBox.Show(
					language.gettranslation("Opération réalisée avec succès"),(Sprite)null,null,null,
					false, (Sprite)null,
					"OK", (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null,null,
					(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
					Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
					MessageLayout.Horizontal,
					MultipleCallBehaviours.ShowNewInstance,
					DragTypes.TitleOnly
						);
					refresh();
				}
				else
				{
					EasyMessageBox.Show(
					language.gettranslation("Echec :")+" "+answer1007,(Sprite)null,null,null,
					false, (Sprite)null,
					"OK", (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
					(Sprite)null,null,null,
					(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
					Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
					MessageLayout.Horizontal,
					MultipleCallBehaviours.ShowNewInstance,
					DragTypes.TitleOnly
						);
					refresh();
				}
			}

			// The list reply is handled last, so the rows built here are filled ten frames later
			// by the pleasefill block above; the table is cleared before parsing, whatever the
			// outcome.
			if(phase1004==3)
			{
				reset();
				phase1004=0;
				String all;
				all="";
				if(answer1004.Length>=4)
					all=answer1004.Substring(0,4);
				pleasefill=all=="*OKI"?10:0;
				if(pleasefill==0)
					loading.SetActive(false);
				if(all=="*OKI")
				{
					String[] lines;
					// After the "*OKI" prefix, one more character is skipped; then '§' separates
					// groups and '^' separates the id, name, scene list and two flags.
					lines=answer1004.Substring(5).Split('§');


					RectTransform r=content.GetComponent<RectTransform>();
					// Content height is 32 pixels per listed group; the extra blank row is not
					// counted.
					r.sizeDelta=new Vector2(r.sizeDelta.x,32*lines.Length);

					// One extra row for adding; seven columns are allocated, of which 0 to 4 are
					// filled.
					GOS=new GameObject[lines.Length+1,7];
					ids=new string[lines.Length];

					int i;
					// The loop runs one past the last line to build the blank entry row from
					// "^^^^", which splits into five empty fields.
					for(i=0;i<=lines.Length;i++)
					{
						GameObject k;
						k=Instantiate(linemodel,content.transform);
						k.SetActive(true);

						String[] words;
						if(i==lines.Length)
							words="^^^^".Split('^');
						else
							words=lines[i].Split('^');

						// A line without exactly five fields gets an empty row object, with no
						// cells and no GOS entries.
						if(words.Length==1+4)
						{
							if(i<ids.Length)
								ids[i]=words[0];
							int j;
							for(j=0;j<words.Length;j++)
							{
								switch(j)
								{
								case 0:
								case 1:
								{
									GameObject o;
									o=Instantiate(ifmodel,k.transform);
									dataref dr=o.GetComponent<dataref>();
									dr.line=i;
									dr.col=j;

									GOS[i,j]=o;
									InputField ift;
									ift=o.GetComponent<InputField>();
									o.SetActive(true);

									ift.onValueChanged.AddListener(IFonValueChanged);

									LayoutElement le;

									le=o.GetComponent<LayoutElement>();
									le.minWidth=datas[j].cx;
									le.preferredWidth=datas[j].cx;
								}
								break;

								case 2:
								case 3:
								{
									GameObject o;
									o=Instantiate(togglemodel,k.transform);
									dataref dr=o.GetComponent<dataref>();
									dr.line=i;
									dr.col=j;

									GOS[i,j]=o;
									Toggle tg;
									tg=o.GetComponent<Toggle>();
									o.SetActive(true);

									tg.onValueChanged.AddListener(TGonValueChanged);

									LayoutElement le;

									le=o.GetComponent<LayoutElement>();
									le.minWidth=datas[j].cx;
									le.preferredWidth=datas[j].cx;
								}
								break;
								}
							}
							Boolean b;
							b=true;
							// A listed group with an empty name gets the second button model and
							// no handlers or labels; the blank entry row always gets the first
							// model.
							if(words[1].Length==0 && i<lines.Length)
								b=false;
							GameObject g;
							if(!b)
							{
								g=Instantiate(buttonsemodel2,k.transform);
							}
							else
							{
								g=Instantiate(buttonsemodel,k.transform);
							}
							dataref dr2=g.GetComponent<dataref>();
							buts b2=g.GetComponent<buts>();
							if(b2)
							{
								// In the entry row both buttons start hidden; an edit in the row
								// reveals the validate button through the change handlers.
								if(i>=lines.Length)
								{
									if(b2!=null && b2.del!=null)
										b2.del.SetActive(false);
									if(b2!=null && b2.val!=null)
										b2.val.SetActive(false);
								}
								if(b)
								{
									b2.val.GetComponent<Button>().onClick.AddListener(onvalclick);
									b2.del.GetComponent<Button>().onClick.AddListener(ondelclick);

									b2.val.GetComponentInChildren<Text>(true).text=language.gettranslation("Valider");
									b2.del.GetComponentInChildren<Text>(true).text=language.gettranslation("Supprimer");
								}
							}

							dr2.line=i;
							dr2.col=4;

							GOS[i,4]=g;
							g.SetActive(true);

							LayoutElement le2;

							le2=g.GetComponent<LayoutElement>();
							// The button set takes a fixed 160 pixels.
							le2.minWidth=160;
							le2.preferredWidth=160;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reflected CRC-16 with polynomial 0xA001 and initial value 0xFFFF over the first len
	/// characters; each full 16-bit char value is XORed into the register, then eight shift steps
	/// run per character.
	/// </summary>
	UInt16 _crc16(string buff,uint len)
	{
		UInt16 init_value = 0xffff;
		UInt16 crc_poly = 0xa001;
		UInt32 i,j;
		UInt16 crc = init_value;
		int bitmask;

		for (i = 0; i < len; i++) 
		{
			crc ^= buff[(int)i];

			for (j = 0; j < 8; j++) 
			{
				bitmask = 0;
				if((crc&1)!=0)
					bitmask=1;
				UInt32 r=(System.UInt32)bitmask;
				crc >>= 1;  
				if (r!=0) 
					crc ^= crc_poly;
			}
		}

		return crc;
	}

	/// <summary>
	/// Writes a non-negative value in the base given by the digit array length, most significant
	/// digit first; zero gives the first digit because the loop body runs once. With the 36 digits
	/// used below, 31 becomes "V" and 36 becomes "10".
	/// </summary>
	public static string IntToString(int value, char[] baseChars)
	{
		string result = string.Empty;
		int targetBase = baseChars.Length;

		do
		{
			result = baseChars[value % targetBase] + result;
			value = value / targetBase;
		}
		while (value > 0);

		return result;
	}

	/// <summary>
	/// Encodes ToCrypt for the server. Each character is XORed with the low six bits of one
	/// character of the two-character key a, alternating by index. The key and a four-hex-digit
	/// _crc16 of everything so far are appended. The low eight bits of every character are then
	/// read least significant first, five at a time, each group written as one digit 0-9 or A-V.
	/// </summary>
	void CryptString(string ToCrypt, ref string Crypted)
	{
		UInt32 p,ptrt;
		UInt32 c;
		p=0;
		ptrt=0;
		string s;
		s="";
		UnityEngine.Random.InitState(Environment.TickCount);
		UInt32 al;
		string a;
		string ss;
		a="";
		a+="A";
		a+="A";
		UInt32 len;
		len=(uint)ToCrypt.Length;
		string t;
		t="";
		for(al=0;al<len;al++)
		{
			t+=(char)(ToCrypt[(int)al]^a[(int)al&1]&63);
		}
		ToCrypt=t;
		ToCrypt+=a;
		// The checksum covers the XORed text plus the key but not itself; DecryptString recomputes
		// it over the same span.
		ss=_crc16(ToCrypt,(uint)ToCrypt.Length).ToString("x4");
		ToCrypt+=ss;
		// Bits run across character boundaries: ptrt is the bit inside character p and wraps to
		// the next character after bit 7. The last group is padded with zero bits, so n characters
		// give ceil(8n/5) digits; 8 characters give 64 bits and 13 digits.
		while(p<ToCrypt.Length)
		{
			int r;
			c=0;
			r=1;
			r<<=(int)ptrt;
			if(p<ToCrypt.Length && (ToCrypt[(int)p] & r)!=0)
				c|=1;
			ptrt++;
			if(ptrt==8)
			{
				p++;
				ptrt=0;
			}
			r=1;
			r<<=(int)ptrt;
			if(p<ToCrypt.Length && (ToCrypt[(int)p] & r)!=0)
				c|=2;
			ptrt++;
			if(ptrt==8)
			{
				p++;
				ptrt=0;
			}
			r=1;
			r<<=(int)ptrt;
			if(p<ToCrypt.Length && (ToCrypt[(int)p] & r)!=0)
				c|=4;
			ptrt++;
			if(ptrt==8)
			{
				p++;
				ptrt=0;
			}
			r=1;
			r<<=(int)ptrt;
			if(p<ToCrypt.Length && (ToCrypt[(int)p] & r)!=0)
				c|=8;
			ptrt++;
			if(ptrt==8)
			{
				p++;
				ptrt=0;
			}
			r=1;
			r<<=(int)ptrt;
			if(p<ToCrypt.Length && (ToCrypt[(int)p] & r)!=0)
				c|=16;
			ptrt++;
			if(ptrt==8)
			{
				p++;
				ptrt=0;
			}
			s+=IntToString((int)c,new char[]{'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V','W','X','Y','Z'});
		}
		s.ToUpper();
		Crypted=s;
	}

	/// <summary>
	/// Decodes a reply made of chunks separated by '$', appending each chunk's text in order; a
	/// failing chunk before a '$' returns false at once. Otherwise the result is that of the
	/// trailing chunk, or of the last '$'-terminated chunk when nothing follows; an empty input
	/// gives false.
	/// </summary>
	bool DecryptString2(string Crypted, ref string DeCrypted)
	{
		DeCrypted="";
		bool b;
		b=false;
		for(;;)
		{
			int pp;
			pp= Crypted.IndexOf('$');
			if(pp>=0)
			{
				String Parts;
				String Part;
				Part="";
				Parts=Crypted.Substring(0,pp);
				Crypted=Crypted.Substring(pp+1);
				b=DecryptString(Parts,ref Part);
				if(!b)
				{
					return false;
				}
				DeCrypted+=Part;
			}
			else
			{
				break;
			}
		}
		if(Crypted.Length>0)
		{
			String u;
			u="";
			b=DecryptString(Crypted,ref u);
			if(b)
			{
				DeCrypted+=u;
			}
		}
		return b;
	}

	/// <summary>
	/// Reverses CryptString: each digit becomes five bits that are set one by one into s, which
	/// starts as zero characters and is rebuilt for every set bit; a set bit beyond the end of s
	/// fails.
	/// </summary>
	bool DecryptString(string Crypted, ref string DeCrypted)
	{
		String a;
		a="";
		String s;
		uint p,ptr,o;
		s=new string((char)0,Crypted.Length);
		p=0;
		ptr=0;
		o=0;
		while(Crypted.Length>p)
		{
			byte c;
			c=(byte)Crypted[(int)p];
			// Digits map back to values by character code: '0' to '9' subtract 48 and letters
			// subtract 55, so 'A' is 10 and 'V' is 31.
			if(!(c>57))
				c-=48;
				else
				c-=55;
			if((c&(1<<0))!=0)
			{
				String tts;
				tts="";
				if(o!=0)
				{
					tts+=s.Substring(0,(int)o);
				}
				if(s.Length<=o)
				{
					return false;
				}
				byte dt;
				dt=(byte)s[(int)o];
				dt|=(byte)(1<<(int)ptr);
				tts+=((char)dt);
				tts+=s.Substring((int)o+1);
				s=tts;
			}
			ptr++;
			if(ptr==8)
			{
				o++;
				ptr=0;
			}
			if((c&(1<<1))!=0)
			{
				String tts;
				tts="";
				if(o!=0)
				{
					tts+=s.Substring(0,(int)o);
				}
				if(s.Length<=o)
				{
					return false;
				}
				byte dt;
				dt=(byte)s[(int)o];
				dt|=(byte)(1<<(int)ptr);
				tts+=((char)dt);
				tts+=s.Substring((int)o+1);
				s=tts;
			}
			ptr++;
			if(ptr==8)
			{
				o++;
				ptr=0;
			}
			if((c&(1<<2))!=0)
			{
				String tts;
				tts="";
				if(o!=0)
				{
					tts+=s.Substring(0,(int)o);
				}
				if(s.Length<=o)
				{
					return false;
				}
				byte dt;
				dt=(byte)s[(int)o];
				dt|=(byte)(1<<(int)ptr);
				tts+=((char)dt);
				tts+=s.Substring((int)o+1);
				s=tts;
			}
			ptr++;
			if(ptr==8)
			{
				o++;
				ptr=0;
			}
			if((c&(1<<3))!=0)
			{
				String tts;
				tts="";
				if(o!=0)
				{
					tts+=s.Substring(0,(int)o);
				}
				if(s.Length<=o)
				{
					return false;
				}
				byte dt;
				dt=(byte)s[(int)o];
				dt|=(byte)(1<<(int)ptr);
				tts+=((char)dt);
				tts+=s.Substring((int)o+1);
				s=tts;
			}
			ptr++;
			if(ptr==8)
			{
				o++;
				ptr=0;
			}
			if((c&(1<<4))!=0)
			{
				String tts;
				tts="";
				if(o!=0)
				{
					tts+=s.Substring(0,(int)o);
				}
				if(s.Length<=o)
				{
					return false;
				}
				byte dt;
				dt=(byte)s[(int)o];
				dt|=(byte)(1<<(int)ptr);
				tts+=((char)dt);
				tts+=s.Substring((int)o+1);
				s=tts;
			}
			ptr++;
			if(ptr==8)
			{
				o++;
				ptr=0;
			}
			p++;
		}
		// For n decoded characters the loop stops with o at n, because the padding bits never
		// complete another byte. After this increment, o-5 is the start of the four checksum
		// digits and o-7, o-6 are the key.
		o++;
		if(o<5)
			return false;
		string i;
		i=s.Substring((int)o-5,4);
		uint h;
		h=Convert.ToUInt16(i,16);
		s=s.Substring(0,(int)o-5);
		// A mismatched checksum rejects the chunk and leaves DeCrypted unchanged.
		if( _crc16(s,o-5)!=h)
		{
			return false;
		}
		a+=s[(int)o-7];
		a+=s[(int)o-6];
		s=s.Substring(0,(int)o-7);

		uint al;
		uint len;
		string t;
		len=(uint)s.Length;
		t="";
		for(al=0;al<len;al++)
		{
			byte yy;
			yy=(byte)s[(int)al];
			// Same XOR as in CryptString, undone with the key read from the chunk itself.
			yy^=(byte)(a[(int)al&1]&63);
			t+=((char)yy);
		}
		DeCrypted=t;
		return true;
	}

	/// <summary>
	/// Request code 6 asks for the groups of userid. It shows the loading indicator, which Update
	/// hides on failure or after filling the rows.
	/// </summary>
	public int getgrplist(String userid)
	{
		loading.SetActive(true);
		phase1004=0;
		String t;
		t="6*"+userid;
		string s;
		s="";
		CryptString(t,ref s);
		answer1004="";
		StartCoroutine(GetRequest1004(xyz.endpoint+"?r="+s));
		return 0;
	}

	/// <summary>
	/// Decomposes to Unicode form D, drops non-spacing marks and recomposes, so "é" becomes "e" and
	/// letters without marks stay unchanged.
	/// </summary>
	static string RemoveDiacritics(string text) 
	{
		var normalizedString = text.Normalize(NormalizationForm.FormD);
		var stringBuilder = new StringBuilder();

		foreach (var c in normalizedString)
		{
			var unicodeCategory = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
			if (unicodeCategory != System.Globalization.UnicodeCategory.NonSpacingMark)
			{
				stringBuilder.Append(c);
			}
		}

		return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
	}


	/// <summary>
	/// Request code 7 joins, with '*', the current user id, the name stripped of accents, the scene
	/// list and both flags as '1' or '0'; the reply is handled in Update under phase1005.
	/// </summary>
	public int addgrp(string name,string scenelist,bool usesceneeditor,bool usedeviceeditor)
	{
		name=RemoveDiacritics(name);

		phase1005=0;
		String t;
		t="7*"+login.talsarouserid+"*"+name+"*"+scenelist+"*"+(usesceneeditor?'1':'0')+"*"+(usedeviceeditor?'1':'0');
		string s;
		s="";
		CryptString(t,ref s);
		answer1005="";
		StartCoroutine(GetRequest1005(xyz.endpoint+"?r="+s));
		return 0;
	}

	/// <summary>
	/// Request code 8 carries the group id instead of the user id, with otherwise the same fields
	/// as addgrp; handled under phase1006.
	/// </summary>
	public int updategrp(string id,string name,string scenelist,bool usesceneeditor,bool usedeviceeditor)
	{
		name=RemoveDiacritics(name);

		phase1006=0;
		String t;
		t="8*"+id+"*"+name+"*"+scenelist+"*"+(usesceneeditor?'1':'0')+"*"+(usedeviceeditor?'1':'0');
		string s;
		s="";
		CryptString(t,ref s);
		answer1006="";
		StartCoroutine(GetRequest1006(xyz.endpoint+"?r="+s));
		return 0;
	}

	/// <summary>
	/// Request code 9 carries the group id; the loading indicator stays up through the refresh that
	/// follows the reply.
	/// </summary>
	public int deletegrp(String id)
	{
		loading.SetActive(true);
		phase1007=0;
		String t;
		t="9*"+id;
		string s;
		s="";
		CryptString(t,ref s);
		answer1007="";
		StartCoroutine(GetRequest1007(xyz.endpoint+"?r="+s));
		return 0;
	}

	/// <summary>
	/// Sends the GET and stores the reply: "err" by default, replaced by the decoded text when the
	/// body is longer than two characters and wrapped in '!' and '?'. phase1004 is set to 3 in
	/// every case, so Update always gets an answer. The decode result itself is not checked; Update
	/// looks only at the "*OKI" prefix.
	/// </summary>
	IEnumerator GetRequest1004(string uri)
	{
		using (UnityWebRequest webRequest=UnityWebRequest.Get(uri))
		{
			yield return webRequest.SendWebRequest();

			answer1004="err";
			int L;
			L=webRequest.downloadHandler.text.Length;
			String T=webRequest.downloadHandler.text;
			if(L>2)
			{
				if(T[0]=='!')
				{
					if(T[L-1]=='?')
					{
						DecryptString2(T.Substring(1,T.Length-2),ref answer1004);
					}
				}
			}
			phase1004=3;
		}
	}

	/// <summary>
	/// Same wrapping and decoding as GetRequest1004, for add replies.
	/// </summary>
	IEnumerator GetRequest1005(string uri)
	{
		using (UnityWebRequest webRequest=UnityWebRequest.Get(uri))
		{
			yield return webRequest.SendWebRequest();

			answer1005="err";
			int L;
			L=webRequest.downloadHandler.text.Length;
			String T=webRequest.downloadHandler.text;
			if(L>2)
			{
				if(T[0]=='!')
				{
					if(T[L-1]=='?')
					{
						DecryptString2(T.Substring(1,T.Length-2),ref answer1005);
					}
				}
			}
			phase1005=3;
		}
	}

	/// <summary>
	/// Same wrapping and decoding as GetRequest1004, for update replies.
	/// </summary>
	IEnumerator GetRequest1006(string uri)
	{
		using (UnityWebRequest webRequest=UnityWebRequest.Get(uri))
		{
			yield return webRequest.SendWebRequest();

			answer1006="err";
			int L;
			L=webRequest.downloadHandler.text.Length;
			String T=webRequest.downloadHandler.text;
			if(L>2)
			{
				if(T[0]=='!')
				{
					if(T[L-1]=='?')
					{
						DecryptString2(T.Substring(1,T.Length-2),ref answer1006);
					}
				}
			}
			phase1006=3;
		}
	}

		/// <summary>
		/// Same wrapping and decoding as GetRequest1004, for delete replies.
		/// </summary>
		IEnumerator GetRequest1007(string uri)
	{
		using (UnityWebRequest webRequest=UnityWebRequest.Get(uri))
		{
			yield return webRequest.SendWebRequest();

			answer1007="err";
			int L;
			L=webRequest.downloadHandler.text.Length;
			String T=webRequest.downloadHandler.text;
			if(L>2)
			{
				if(T[0]=='!')
				{
					if(T[L-1]=='?')
					{
						DecryptString2(T.Substring(1,T.Length-2),ref answer1007);
					}
				}
			}
			phase1007=3;
		}
	}

	/// <summary>
	/// Leaves this screen for the scene indexed by scenes.scenetalsaroaccounts.
	/// </summary>
	public void quit()
	{
		SceneManager.LoadScene((int)scenes.scenetalsaroaccounts);
	}

	/// <summary>
	/// Returns eight characters drawn from 62 digits and letters, each from a fresh four-byte
	/// random number taken modulo 62; it is used for import lines without a password.
	/// </summary>
	public static string randomstring()
	{
		string chars;
		string rt;
		chars="0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
		rt="";
		using(RNGCryptoServiceProvider rng=new RNGCryptoServiceProvider())
		{
			byte[] buf=new byte[4];
			for(int i=0;i<8;i++)
			{
				rng.GetBytes(buf);
				rt+=chars[(int)(BitConverter.ToUInt32(buf,0)%(uint)chars.Length)];
			}
		}
		return rt;
	}

	/// <summary>
	/// 0 while no import add is in flight and 1 after Update has sent one; shared by the static
	/// import code and the instance Update.
	/// </summary>
	static int addinprogress=0;
	/// <summary>
	/// File dialog callback that replaces the import queue with the names and passwords read from
	/// the file, which Update then sends. Each line is split on ';' if present, else on ',', else
	/// kept whole; surrounding double quotes are removed from the first two fields.
	/// </summary>
	public static void doimport(String path,bool exist,bool delete,bool ro,int _id)
	{
		addinprogress=0;
		addids=new List<string>();
		addpasswords=new List<string>();
		try
		{
			String[] lines;

			lines=System.IO.File.ReadAllLines(path);

			int i;
			for(i=0;i<lines.Length;i++)
			{
				String[] words;

				if(lines[i].IndexOf(';')>=0)
					words=lines[i].Split(';');
				else
				{
					if(lines[i].IndexOf(',')>=0)
						words=lines[i].Split(',');
					else
					{
						words=new String[1];
						words[0]=lines[i];
					}
				}

				if(words[0].Length>=2 && words[0][0]=='"' && words[0][words[0].Length-1]=='"')
				{
					words[0]=words[0].Substring(1,words[0].Length-2);
				}

				// A line with no separator gets an empty password field; a line holding only
				// "Sales" in quotes becomes the name Sales, and its empty password is replaced by
				// randomstring.
				if(words.Length<2)
				{
					Array.Resize(ref words,2);
					words[1]="";
				}

				if(words[1].Length>=2 && words[1][0]=='"' && words[1][words[1].Length-1]=='"')
				{
					words[1]=words[1].Substring(1,words[1].Length-2);
				}

				String _name;
				String _password;

				_name=words[0];
				_password=words[1];

				// Lines with an empty name, including blank lines, are skipped.
				if(_name.Length>0)
				{
					if(_password.Length==0)
						_password=randomstring();

					addids.Add(_name);
					addpasswords.Add(_password);
				}
			}
		}
		catch(Exception e)
		{
			// A read failure empties the queue and shows the exception message, so nothing is
			// imported.
			addids=new List<string>();
			addpasswords=new List<string>();

			EasyMessageBox.Show(
				e.Message,(Sprite)null,null,null,
				false, (Sprite)null,
				"OK", (UnityEngine.Events.UnityAction)null,
				(Sprite)null,null, (UnityEngine.Events.UnityAction)null,
				(Sprite)null,null,null,
				(UnityEngine.Events.UnityAction)null,(UnityEngine.Events.UnityAction<bool>)null,false,null,null,null,
				Buttons.Button1,InAnimationTypes.Popup,null,null, OutAnimationTypes.None, null,
				MessageLayout.Horizontal,
				MultipleCallBehaviours.ShowNewInstance,
				DragTypes.TitleOnly
				);
		}
	}

	/// <summary>
	/// Opens a file picker for .txt and .csv files, with labels in the current language; a picked
	/// file is passed to doimport.
	/// </summary>
	public void onimport()
	{
		string[] exts;

		exts=new String[2];
		exts[0]=".txt";
		exts[1]=".csv";

		SimpleFileBrowser.FileBrowser.reset();
		SimpleFileBrowser.FileBrowserHelpers.Mode=SimpleFileBrowser.FileBrowser.PickMode.Files;
		SimpleFileBrowser.FileBrowser.Mode=SimpleFileBrowser.FileBrowser.PickMode.Files;
		SimpleFileBrowser.FileBrowser.SetFilters(false, exts);
		SimpleFileBrowser.FileBrowser.lang=language.newlang;
		SimpleFileBrowser.FileBrowser.ShowLoadDialog(doimport, null, false, null,language.gettranslation("Chargement d'un fichier texte"), language.gettranslation("Sélectionner"),language.gettranslation("Annuler"),  "");
	}
}
