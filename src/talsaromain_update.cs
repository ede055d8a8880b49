/*
 * Runs once per frame for the main scene editor and player, and acts as the hub that turns
 * deferred requests into actions. Other code sets "please" flags or countdown counters, and this
 * method carries them out here in a fixed order. It also polls the numbered phase and answer
 * fields on xyz, which hold server request states, and handles each reply once before resetting
 * its phase to 0. Scene loading goes through three stages: a hex-encoded project reply, then one
 * device fetch per frame cycle for each custom device id, then the final project build. Interface
 * state is refreshed as it goes: panel placement, player-mode buttons and the hover split.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using RLD;
using TMPro;
using XenStudio.UI;
using SimpleFileBrowser;
using CompressString;


public partial class talsaromain : MonoBehaviour
{
	private void Update()
	{
		// Countdown counters like this one run their action on the Nth Update after being set to
		// N. Setting 2, for example, closes the remote on the second frame from now, which gives
		// other frame work time to finish first.
		if (pleasecloseremote>0)
		{
			if (--pleasecloseremote == 0)
   			{
				Remote.close();
			}
		}
		
		// Ctrl+Alt+C toggles the main camera object on or off. The key press is read only on the
		// frame C goes down, so holding the keys does not make it flicker.
		if (Input.GetKeyDown(KeyCode.C))
		{	
			if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl))
			{
				if (maincamerao.activeInHierarchy)
					maincamerao.SetActive(false);
				else 
					maincamerao.SetActive(true);
			}
		}
		// Both conditions must hold, no message shown and phase20 idle, before a pending challenge
		// name is loaded.
		if ((!msg)&&(global::xyz.phase20==0))
		if ((mainscript.pleaseopensubusedchallenge!=null)&&(mainscript.pleaseopensubusedchallenge.Length>0))
		{
			filename2.text = mainscript.pleaseopensubusedchallenge;
			doload();
			// Cleared after the load so the challenge opens only once.
			mainscript.pleaseopensubusedchallenge = "";
		}
		if (pleasestartplayer>0)
		{
			if (--pleasestartplayer==0)
   			{
				startplayer();
			}
		}
		// The fit-to-view countdown only advances while no message phase is active and phase19 is
		// 0 or 3. Otherwise the count holds, and fitting waits for those states.
		if ((pleasefittoview > 0)&&(msgphase==0))
		{
			if ((global::xyz.phase19==3)||(global::xyz.phase19==0))
			{
				if (--pleasefittoview==0)
   				{
   					fittoview();
				}
			}
		}
		if (pleasereset)
		{
			pleasereset = false;
			restoreobjstransform();
		}
		// Scratch mode starts only after at least 1000 ms have passed since playerscratchmodetime
		// was stamped.
		if ((pleaseplayerscratchmode)&&(Environment.TickCount>playerscratchmodetime+1000))
		{
			pleaseplayerscratchmode = false;
			playerscratchmode();
		}
		if (pleasereselect)
		{
			pleasereselect = false;
			// Reapplying the selection only happens outside player mode; the flag is cleared
			// either way.
			if (!playermode)
				MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(selectedObjects);
		}
		// In player mode the object panel is hidden every frame. The play and stop buttons follow
		// whether the single selected object has a running program.
		if (playermode)
		{
			panelobject.SetActive(false);
			if (selectedObjects.Count==1)
			{
				if (hasruningprogram(selectedObjects[0])>0)
				{
					playplaymode.SetActive(true);
					stopplaymode.SetActive(false);
				}
				else
				{
					playplaymode.SetActive(false);
					stopplaymode.SetActive(true);
				}
				if (inscratchedit)
				{
					// While the scratch editor is open, a hasprogram result of 1 hides the python
					// mode button's parent, and any other result shows it. The python branch below
					// is the mirror case, using the value 2.
					if (hasprogram(selectedObjects[0])==1)
						ppythonmode.transform.parent.gameObject.SetActive(false);
					else
						ppythonmode.transform.parent.gameObject.SetActive(true);
				}
				if (inpythonedit)
				{
					if (hasprogram(selectedObjects[0])==2)
						pscratchmode.transform.parent.gameObject.SetActive(false);
					else
						pscratchmode.transform.parent.gameObject.SetActive(true);
				}
			}
		}
		if (pleaselaunchplayer)
		{
			pleaselaunchplayer = false;
			setplayermode();
		}
		if (playermode)
		{
			// The guard avoids dividing by a zero screen width. The mouse's horizontal fraction is
			// compared with the split slider. For example, with the split at 0.4 and the mouse at
			// x 1000 on a 1920-wide screen, 0.52 > 0.4, so the pointer counts as over the 3D
			// render.
			if (Screen.width>0)
			{
				float ratio = Input.mousePosition.x / Screen.width;
				if (ratio>split.value)
				{
					mouseover3drender();
				}
				else
				{
					mousenotover3drender();
				}
			}
		}
		// While the requested dropdown is still closed, it is opened and its generated item labels
		// are rewritten. Because Show() expands it, this normally runs in a single frame.
		if (pleaseopendd)
		if (!pleaseopendd.IsExpanded)
		{
			pleaseopendd.Show();
			Transform listt = pleaseopendd.gameObject.transform.Find("Dropdown List");
			if (listt)
			{
				Transform viewportt = listt.Find("Viewport");
				if (viewportt)
				{
					Transform contentt = viewportt.Find("Content");
					if (contentt)
					{
						for (int i = 0; i < pleaseopendd.options.Count; i++) 
						{
							// Items are read from child 1+i, skipping Content's first child, so
							// option i maps to child i+1.
							Transform itemt = contentt.GetChild(1+i);
							if (itemt)
							{
								Transform filenamet = itemt.Find("filename");
								if (filenamet)
								{
									TMP_Text tt = filenamet.GetComponent<TMP_Text>();
									if (tt)
									{
										if (pleaseopendd==ldd)
										{
											// The count check uses the date list, while the text
											// is taken from the options list at the same index.
											if (lddoptions2.Count>i)
											tt.text = tolanguagespecific(lddoptions[i]);
										}
										if (pleaseopendd==sdd)
										{
											if (sddoptions2.Count>i)
											tt.text = tolanguagespecific(sddoptions[i]);
										}
									}
								}
								Transform datet = itemt.Find("date");
								if (datet)
								{
									TMP_Text tt = datet.GetComponent<TMP_Text>();
									if (tt)
									{
										if (pleaseopendd==ldd)
										{
											if (lddoptions2.Count>i)
											tt.text = lddoptions2[i];
										}
										if (pleaseopendd==sdd)
										{
											if (sddoptions2.Count>i)
											tt.text = sddoptions2[i];
										}
									}
								}
							}
						}
					}
				}
			}
		}
		if (pleaserefreshpanelobject > 0)
		{
			if (--pleaserefreshpanelobject == 0)
   			{
   				refreshpanelobject(selectedObjects);
			}
		}
		if (pleasedisableinteract)
		{
			pleasedisableinteract = false;
			disablesceneinteract();
		}
		if (pleaseenableinteract)
		{
			pleaseenableinteract = false;
			enablesceneinteract();
		}
		if (pleaseduplicate)
		{
			pleaseduplicate = false;
			docloneobject();
		}
		// Session validation is throttled to once per 60000 ms of tick count.
		if (Environment.TickCount>validatesessiontime)
		{
			validatesessiontime = Environment.TickCount+60000;
			xyz.sessionvalidatexyz();
		}
		// When the post-load counter reaches zero, scratch blocks with an empty name are filled in
		// from the iscratch catalog by matching id.
		if (iseditor.postloadprocessrequired>0)
			if (--iseditor.postloadprocessrequired==0)
		{
			msystem[] mss = UnityEngine.Object.FindObjectsOfType<msystem>();
			for(int i=0;i <mss.Length;i++)
			{
				interpretor ip = mss[i].gameObject.GetComponent<interpretor>();
				if (ip)
				{
					bool initdone = false;
					for (int j=0;j<ip.myiS._iSis.Count;j++)
					if (ip.myiS._iSis[j].name=="")
					{
						if (!initdone)
						{
							// Block and category setup runs at most once per system, and only if
							// that system has at least one unnamed block.
							initblockandcats(mss[i].gameObject);
							initdone = true;
						}
						int k=0;
						for (;k<iscratch.iSis.Count;k++)
						if (iscratch.iSis[k].id==ip.myiS._iSis[j].id) break;
						// If an id is missing from the catalog, the counter is re-armed to 10 so
						// the whole pass runs again ten frames later.
						if (k<iscratch.iSis.Count)
						{
							iscratch._iSi t = ip.myiS._iSis[j];
							t.name = iscratch.iSis[k].name;
							t.pcolor = iscratch.iSis[k].pcolor;
							t.fcolor = iscratch.iSis[k].fcolor;
							t.type = iscratch.iSis[k].type;
							t.cat = iscratch.iSis[k].cat;
							// The entry is copied to t, changed and written back, which suggests
							// _iSi is a value type, where changing the list element in place would
							// have no effect.
							ip.myiS._iSis[j] = t;
						}
						else iseditor.postloadprocessrequired = 10;
					}
				}
			}
		}
		if (pleasedonewscene)
		{
			pleasedonewscene = false;
			// A new scene starts with an empty undo history and a hidden undo button.
			undos = new List<byte[]>();
			undobutton.SetActive(false);
			donewscene();
			// When the new scene was requested as part of loading, the scene list is requested, a
			// loading message is shown for up to 120 s and interaction is blocked. The built-in
			// load dialog opens only in dialog mode 0.
			if (loadprocessing)
			{
				ldd.enabled = false;
				xyz.getscenelist(login.talsarouserid,true);
				showmsg(msgs[MSG_LOADING],120f,language.gettranslation("Chargement de la liste des scènes"));
				disablesceneinteract();
				loadicon.texture = scenetex;
				saving=false;
				if (loaddlgmode==0)
					fileloaddlg.SetActive(true);
				loadprocessing = false;
			}
		}
		if (pleasedosave)
		{
			pleasedosave = false;
			dosave();
		}
		if (pleaseopenscratch)
		{
			// Opening scratch waits for the left mouse button to be released, unless player mode
			// is on.
			if (playermode||(Input.GetMouseButtonUp(0)))
			{
				pleaseopenscratch = false;
				openscratch();
			}
		}
		// The python countdown only advances on frames where the left button is not held, so the
		// editor opens after a click has ended.
		if (!Input.GetMouseButton(0))
		if (pleaseopenpython>0)
			if (--pleaseopenpython == 0)
   			{
				openpython();
			}
		// A saved selection is restored once restoreseltime has passed, but only while neither
		// editor is open and player mode is off.
		if ((!inpythonedit)&&(!inscratchedit)&&(saveselectedObjects!=null)&&(!playermode))
		{
			// ici pour que plus d'autoselection //
			if (restoreseltime<Environment.TickCount)
			{
				MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(saveselectedObjects);
				saveselectedObjects = null;
			}
		}
		if (pleasedeleteselectedobject)
		{
			setchanged();
			// A reference to the current selection list is kept before the selection is cleared,
			// and each object in it is then destroyed.
			List<GameObject> gsa = selectedObjects;
			pleasedeleteselectedobject = false;
			MonoSingleton<RTObjectSelection>.Get.ClearSelection();
			for(int i=0;i<gsa.Count;i++)
			{
				UnityEngine.Object.Destroy(gsa[i]);
			}
		}
		if ((!playermode)&&(selectedObjects.Count>0))
		{
			// A destroyed first object compares equal to null in Unity, and the selection list is
			// then replaced by an empty one.
			if (selectedObjects[0]==null)
			{
				selectedObjects = new List<GameObject>();
			}
			else
			{
				Vector3 p = Camera.main.WorldToScreenPoint(selectedObjects[0].transform.position);
				RectTransform rt = panelobject.GetComponent<RectTransform>();
				// The panel is placed 200 px right of and 150 px above the object's screen point,
				// then clamped so the whole panel stays on screen. For example, with a 1920-wide
				// screen and a 400-wide panel, x is kept between 200 and 1720, so an object at x
				// 1600 moves the panel to 1720 and not 1800.
				float x = p.x+200;
				float y = p.y+150;
				if (x < rt.rect.width / 2) x = rt.rect.width / 2;
				if (y < rt.rect.height / 2) y = rt.rect.height / 2;
				if (x > Screen.width - rt.rect.width / 2) x = Screen.width - rt.rect.width / 2;
				if (y > Screen.height - rt.rect.height / 2) y = Screen.height - rt.rect.height / 2;
				rt.position = new Vector3(x,y);
			}
		}
		if (Physics.autoSimulation)
		{
			if (selectedObjects.Count==1)
			{
				// While physics runs, the toolbox for a single selected object refreshes at most
				// once every 100 ms.
				if (Environment.TickCount-lastdynamicrefreshtime>100)
				{
					lastdynamicrefreshtime = Environment.TickCount;
					refreshobjecttoolbox(selectedObjects[0]);
				}
			}
		}	
		// The move gizmo is switched off whenever another gizmo is active.
		if (activeGizmo!=moveGizmo)
		{
			if (moveGizmo.IsEnabled)
				moveGizmo.SetEnabled(false);
		}
		// A phase value of 3 is treated as a finished scene-list reply, and resetting it to 0
		// makes sure the reply is handled once. If the answer is null, no message is shown,
		// because the else belongs to the inner if.
		if (xyz.phase9==3)
		{
			xyz.phase9=0;
			if (xyz.answer9!=null)
			if ((xyz.answer9.Length>=5)&&(xyz.answer9.Substring(0,5)=="*OKI*"))
			{
				showmsg(msgs[MSG_LOADOK],1f,"");
				if (saving)
				{
					if (savedlgmode==1)
					{
						// After the 5-character prefix, entries are separated by ';' and their
						// fields by '%': name, date, owner, id. For example, "a%d%o%7" gives name
						// a, date d, owner o and id 7. Entries with an empty name, such as the one
						// after a trailing ';', are skipped.
						string[] files = xyz.answer9.Substring(5).Split(new char[]{';'});
						string [] filters = new string[]{"."};
						FileBrowserHelpers.cloudfiles = new List<string>();
						FileBrowserHelpers.cloudfilesdates = new List<string>();
						FileBrowserHelpers.cloudfilesid = new List<string>();
						FileBrowserHelpers.cloudfilesowner = new List<string>();
						for (int i=0;i<files.Length;i++)
						{
							string[] ss = files[i].Split(new char[]{'%'});
							if (ss[0].Length>0)
							if ((canbeaddedtosceneslist(ss[0])))
							{
								FileBrowserHelpers.cloudfiles.Add(ss[0]);
								FileBrowserHelpers.cloudfilesdates.Add(ss[1]);
								FileBrowserHelpers.cloudfilesid.Add(ss[3]);
								FileBrowserHelpers.cloudfilesowner.Add(ss[2]);
							}
						}
						FileBrowser.reset();
						FileBrowserHelpers.Mode = 1;
						FileBrowser.Mode = 1;
						FileBrowser.SetFilters(true, filters);
						insavedlg = true;
						FileBrowser.lang = language.newlang;
						FileBrowser.ShowSaveDialog(_dosave, cancelsave, false, "", language.gettranslation("Enregistrement de la scène"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
						disablesceneinteract();
					}
					else
					{
						// In the other save dialog mode the list goes into the save dropdown. An
						// empty file name field is then filled with the first option.
						toddfilelist(ref sdd,xyz.answer9.Substring(5));
						if (filename.text.Length == 0)
						if (sddoptions.Count > 0)
							filename.text = sddoptions[0];
						sdd.enabled = true;
					}
				}
				else
				{
					// Loading uses the same parsing as saving. Dialog mode 1 opens the file
					// browser with delete enabled, and any other mode fills the load dropdown.
					if (loaddlgmode==1)
					{
						string [] filters = new string[]{"."};
						string[] files = xyz.answer9.Substring(5).Split(new char[]{';'});
						FileBrowserHelpers.cloudfiles = new List<string>();
						FileBrowserHelpers.cloudfilesdates = new List<string>();
						FileBrowserHelpers.cloudfilesid = new List<string>();
						FileBrowserHelpers.cloudfilesowner = new List<string>();
						for (int i=0;i<files.Length;i++)
						{
							string[] ss = files[i].Split(new char[]{'%'});
							if (ss[0].Length>0)
							if ((canbeaddedtosceneslist(ss[0])))
							{
								FileBrowserHelpers.cloudfiles.Add(ss[0]);
								FileBrowserHelpers.cloudfilesdates.Add(ss[1]);
								FileBrowserHelpers.cloudfilesid.Add(ss[3]);
								FileBrowserHelpers.cloudfilesowner.Add(ss[2]);
							}
						}
						FileBrowser.reset();
						FileBrowserHelpers.Mode = 1;
						FileBrowser.Mode = 1;
						FileBrowser.SetFilters(true, filters);
						inloaddlg = true;
						FileBrowser.lang = language.newlang;
						FileBrowser.ShowLoadDialog(_doload, cancelload, false, "", language.gettranslation("Chargement de la scène"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), language.gettranslation("Supprimer"));
					}
					else
					{
							toddfilelist(ref ldd,xyz.answer9.Substring(5));
							ldd.enabled = true;
					}
				}
			}
			else showmsg(msgs[MSG_LOADERR],2f,"");
		}
		if (xyz.phase20==3)
		{
			xyz.phase20 = 0;
			if (xyz.answer20!=null)
			if ((xyz.answer20.Length>=5)&&(xyz.answer20.Substring(0,5)=="*OKI*"))
			{
				// The reply text after the 5-character prefix is passed straight to MIS.doload.
				MIS.doload(xyz.answer20.Substring(5));
				showmsg(msgs[MSG_LOADOK],1f,"");
			}
			else showmsg(msgs[MSG_LOADERR],2f,"");
		}
		if (xyz.phase12==3)
		{
			xyz.phase12=0;
			if (xyz.answer12!=null)
			if ((xyz.answer12.Length>=5)&&(xyz.answer12.Substring(0,5)=="*OKI*"))
			{
				showmsg(msgs[MSG_LOADOK],1f,"");
				if (saving)
				{
					if (savedlgmode==1)
					{
						// Program lists are parsed like scene lists, but every id is stored as
						// "-1", and no canbeaddedtosceneslist filter is applied.
						string[] files = xyz.answer12.Substring(5).Split(new char[]{';'});
						string [] filters = new string[]{"."};
						FileBrowserHelpers.cloudfiles = new List<string>();
						FileBrowserHelpers.cloudfilesdates = new List<string>();
						FileBrowserHelpers.cloudfilesid = new List<string>();
						FileBrowserHelpers.cloudfilesowner = new List<string>();
						for (int i=0;i<files.Length;i++)
						{
							string[] ss = files[i].Split(new char[]{'%'});
							if (ss[0].Length>0)
							{
								FileBrowserHelpers.cloudfiles.Add(ss[0]);
								FileBrowserHelpers.cloudfilesdates.Add(ss[1]);
								FileBrowserHelpers.cloudfilesid.Add("-1");
								FileBrowserHelpers.cloudfilesowner.Add(ss[2]);
							}
						}
						FileBrowser.reset();
						FileBrowserHelpers.Mode = 1;
						FileBrowser.Mode = 1;
						FileBrowser.SetFilters(true, filters);
						insavedlg = true;
						FileBrowser.lang = language.newlang;
						FileBrowser.ShowSaveDialog(_doprogsave, cancelsave, false, "", language.gettranslation("Enregistrement du programme"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");
						disablesceneinteract();
					}
					else
					{
						toddfilelist(ref sdd,xyz.answer12.Substring(5));
					}
				}
				else
				{
					if (loaddlgmode==1)
					{
						string[] files = xyz.answer12.Substring(5).Split(new char[]{';'});
						string [] filters = new string[]{"."};
						FileBrowserHelpers.cloudfiles = new List<string>();
						FileBrowserHelpers.cloudfilesdates = new List<string>();
						FileBrowserHelpers.cloudfilesid = new List<string>();
						FileBrowserHelpers.cloudfilesowner = new List<string>();
						for (int i=0;i<files.Length;i++)
						{
							string[] ss = files[i].Split(new char[]{'%'});
							if (ss[0].Length>0)
							{
								FileBrowserHelpers.cloudfiles.Add(ss[0]);
								FileBrowserHelpers.cloudfilesdates.Add(ss[1]);
								FileBrowserHelpers.cloudfilesid.Add("-1");
								FileBrowserHelpers.cloudfilesowner.Add(ss[2]);
							}
						}
						FileBrowser.reset();
						FileBrowserHelpers.Mode = 1;
						FileBrowser.Mode = 1;
						FileBrowser.SetFilters(true, filters);
						inloaddlg = true;
						FileBrowser.lang = language.newlang;
						FileBrowser.ShowLoadDialog(_doprogload, cancelload, false, "", language.gettranslation("Chargement du programme"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), language.gettranslation("Supprimer"));
					}
					else
					{
						toddfilelist(ref ldd,xyz.answer12.Substring(5));
					}
				}
			}
			else showmsg(msgs[MSG_LOADERR],2f,"");
		}
		// Delete replies are checked with a 4-character prefix, not the 5-character prefix used by
		// list replies.
		if (xyz.phase16==3)
		{
			xyz.phase16=0;
			if (xyz.answer16!=null)
			if ((xyz.answer16.Length>=4)&&(xyz.answer16.Substring(0,4)=="*OKI"))
			{
				showmsg(msgs[MSG_DELETEOK],2f,"");
			}
			else showmsg(msgs[MSG_DELETEERR],2f,"");
		}
		if (xyz.phase17==3)
		{
			xyz.phase17=0;
			if (xyz.answer17!=null)
			if ((xyz.answer17.Length>=4)&&(xyz.answer17.Substring(0,4)=="*OKI"))
			{
				showmsg(msgs[MSG_DELETEOK],2f,"");
			}
			else showmsg(msgs[MSG_DELETEERR],2f,"");
		}
		if (xyz.phase7==3)
		{
			xyz.phase7=0;
			if (xyz.answer7!=null)
			if ((xyz.answer7.Length>=4)&&(xyz.answer7.Substring(0,4)=="*OKI"))
			{
				showmsg(msgs[MSG_SAVEOK],2f,"");
			}
			else 
			{
				// This specific error answer opens a quota message box with a link button. The
				// generic save error message is then still shown.
				if (xyz.answer7=="*NO1002")
				{
					EasyMessageBox.Show(language.gettranslation("Votre quota de sauvegarde de scènes est dépassé. Vous devez effacer une scène "+
												"sauvegardée ou disposer d'une licence supérieure pour étendre votre quota."),
											null,
											null,
											null,
											false,
											null,
											"Ok",null,
											null,
											language.gettranslation("En savoir plus sur les versions"),
											()=>
											{
												if (language.newlang=="fr")
													Application.OpenURL("http://product.example?lang=fr");
												else
													Application.OpenURL("http://product.example");
											},null,null,null,null,null,
											false,
											null,
											null,
											null,
											Buttons.Button1,
											InAnimationTypes.Popup,
											null,
											null,
											OutAnimationTypes.None,
											null,
											MessageLayout.Horizontal,
											MultipleCallBehaviours.ShowNewInstance,
											DragTypes.TitleOnly,
											0);
				}
				showmsg(msgs[MSG_SAVEERR],2f,"");
			}
		}
		if (xyz.phase11==3)
		{
			xyz.phase11=0;
			if (xyz.answer11!=null)
			if ((xyz.answer11.Length>=4)&&(xyz.answer11.Substring(0,4)=="*OKI"))
			{
				showmsg(msgs[MSG_SAVEOK],2f,"");
			}
			else showmsg(msgs[MSG_SAVEERR],2f,"");
		}
		// Phase24 signals its data with the value 4, not 3. The bytes are handed to
		// bytestosolution only when present.
		if (xyz.phase24==4)
		{
			xyz.phase24=0;
			if (xyz.data24!=null)
			{
				bytestosolution(xyz.data24);
			}
		}
		// Without a deferred project load, a phase19 result of 4 is a single device being added to
		// the scene. The data is decompressed and rebuilt into objects, and the first object
		// becomes a new system.
		if ((pleaseloaddefered==0)&&(xyz.phase19==4))
		{
			xyz.phase19=0;
			if (xyz.data19==null)
			{
				showmsg(msgs[MSG_LOADERR],2f,"");
			}
			else
			{
				byte[] buf = StringCompressor.Decompress(xyz.data19);
				if (buf==null)
				{
					showmsg(msgs[MSG_LOADERR],2f,"");
				}
				else
				{
					List<GameObject> parents = new List<GameObject>();
					if (buf.Length>0)
						parents = lands.bytestoobjects(buf,this);
					if (parents.Count>0)
					{
						substub ss = parents[0].AddComponent<substub>();
						ss.gs = parents;
						msystem ms = parents[0].AddComponent<msystem>();
						midevice mid = parents[0].GetComponent<midevice>();
						if ((ms)&&(mid))
						{
							// When a spawn placeholder exists, its device id is carried over to
							// the new device.
							if (pleasespawn)
							{
								midevice midd = pleasespawn.GetComponent<midevice>();
								if (midd)
									mid.deviceid = midd.deviceid;
							}
							ms.internalname = mid.devicename;
							if (ms.gameObject.transform.childCount>=2)
							{
								if (ms.gameObject.transform.GetChild(1).transform.childCount>=1)
								{
									ms.miniconsole = ms.gameObject.transform.GetChild(1).gameObject;
									ms.console = mid.gameObject.transform.GetChild(1).transform.GetChild(0).gameObject.GetComponentInChildren<TMP_InputField>();
								}
							}
							// The display name appends a count of found systems with the same
							// internal name. For example, if three are found, the name ends with
							// "#3".
							int nsys = 0;
							msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();
							for (int i=0;i<systems.Length;i++)
								if (systems[i].internalname==ms.internalname)
									nsys++;
							ms.displayname = ms.internalname+"#"+nsys.ToString();
							if (globalrun)
							{
								ms.pleaserun = true;
							}
							if (pleasespawn)
							{
								parents[0].transform.position = new Vector3(pleasespawn.transform.position.x,parents[0].transform.position.y,pleasespawn.transform.position.z);
							}
							// A nonzero miny is the lowest height the system may sit at. Otherwise
							// the system is lifted to y 0 if it lies below that.
							if (ms.miny!=0f)
							{
								if (parents[0].transform.position.y<ms.miny)
								{
									parents[0].transform.position = new Vector3(parents[0].transform.position.x,ms.miny,parents[0].transform.position.z);
								}
							}
							else
							{
								if (parents[0].transform.position.y<0f)
								{
									parents[0].transform.position = new Vector3(parents[0].transform.position.x,0f,parents[0].transform.position.z);
								}
							}
							// For user statuses starting with "4" or "6", the group name is taken
							// from the third character on. A non-global system whose internal name
							// does not start with it, ignoring case, is removed and a licence
							// message is shown.
							if ((login.talsarouserstatus.Substring(0,1)=="4")||(login.talsarouserstatus.Substring(0,1)=="6"))
							{
								string mygroupname = login.talsarouserstatus.Substring(2);
								msystem msss = parents[0].GetComponent<msystem>();
								if ((msss)&&(!msss.isglobal))
								{
									if ((msss.internalname.Length<mygroupname.Length)||(String.Compare(mygroupname,msss.internalname.Substring(0,mygroupname.Length),StringComparison.OrdinalIgnoreCase)!=0))
									{
										OnSelectionChanged(null);
										selectedObjects = new List<GameObject>();
										Destroy(parents[0]);
										EasyMessageBox.Show(language.gettranslation("Vous devez disposer d'une licence Standard ou Premium pour accéder à ce système"),
											null,
											null,
											null,
											false,
											null,
											"Ok",null,
											null,
											language.gettranslation("En savoir plus sur les versions"),
											()=>
											{
												if (language.newlang=="fr")
													Application.OpenURL("http://product.example?lang=fr");
												else
													Application.OpenURL("http://product.example");
											},null,null,null,null,null,
											false,
											null,
											null,
											null,
											Buttons.Button1,
											InAnimationTypes.Popup,
											null,
											null,
											OutAnimationTypes.None,
											null,
											MessageLayout.Horizontal,
											MultipleCallBehaviours.ShowNewInstance,
											DragTypes.TitleOnly,
											0);
									}
								}
							}
						}	
						List<GameObject> gsn = new List<GameObject>();
						if (parents[0])
						{
							gsn.Add(parents[0]);
							MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(gsn);
							showmsg(msgs[MSG_LOADOK],1f,"");
						}
						else
						{
							showmsg(msgs[MSG_LOADERR],2f,"");
						}
					}
					else
					{
						showmsg(msgs[MSG_LOADERR],2f,"");
					}
					// The spawn placeholder is destroyed once the device has been handled, whether
					// loading succeeded or not.
					if (pleasespawn)
					{
						UnityEngine.Object.Destroy(pleasespawn);
						showmsg(msgs[MSG_LOADOK],1f,"");
					}
				}
			}
		}

		// Deferred loading fetches custom devices one at a time. Phase 0 sends the request for the
		// current id, and phase 4 processes the reply. The position then advances even after a
		// failure, while failures clear pleaseloaddefered, which stops further fetches.
		if ((pleaseloaddefered!=0)&&(customdevicesidspos<customdevicesids.Count))
		{
			if (xyz.phase19==0)
			{
				xyz.loaddevice("",customdevicesids[customdevicesidspos]);
			}
			else 
			if (xyz.phase19==4)
			{
				xyz.phase19=0;
				if (xyz.data19==null)
				{
					loadbuffer = new byte[0];
					freeloadedcustomdevices();
					pleaseloaddefered = 0;
					showmsg(msgs[MSG_LOADERR],2f,"");
				}
				else
				{
					byte[] buf = StringCompressor.Decompress(xyz.data19);
					if (buf==null)
					{
						freeloadedcustomdevices();
						pleaseloaddefered = 0;
						showmsg(msgs[MSG_LOADERR],2f,"");
					}
					else
					{
						List<GameObject> parents = new List<GameObject>();
						if (buf.Length>0)
							parents = lands.bytestoobjects(buf,this);
						if (parents.Count>0)
						{
							// Loaded devices are kept in loadedcustomdevices until the final
							// project build frees them.
							loadedcustomdevices.Add(parents[0]);
							substub ss = parents[0].AddComponent<substub>();
							midevice md = parents[0].GetComponent<midevice>();
							if (md)
								md.deviceid = customdevicesids[customdevicesidspos];
							ss.gs = parents;
						}
						else
						{
							freeloadedcustomdevices();
							pleaseloaddefered = 0;
							showmsg(msgs[MSG_LOADERR],2f,"");
						}
					}
				}
				customdevicesidspos++;
			}
		}
		else
		if ((pleaseloaddefered!=0)&&(mediasidspos<mediasids.Count))
		{
		}
		else
		if (pleaseloaddefered!=0)
		{
			// The final build runs only once every custom device id and media id position has
			// reached its list's count. A negative result reports a load error; otherwise object
			// transforms are restored on the next frame.
			pleaseloaddefered = 0;
			int rr = bytestoproject(loadbuffer,ref customdevicesids,ref mediasids);
			loadbuffer = new byte[0];
			freeloadedcustomdevices();
			if (rr<0)
			{
				Debug.LogError("bytestoproject return "+rr.ToString());
				showmsg(msgs[MSG_LOADERR],2f,"");
			}
			else
			{
				pleasereset = true;
				showmsg(msgs[MSG_LOADOK],1f,"");
				// In main menu mode 1 with no multi-user client connected, the matching solution
				// is requested and player mode is launched. Otherwise a pending sub-user solution
				// is requested once and its ids cleared.
				if ((talsaromainmenu.mode==1)&&(multiuserclientconnected==0))
				{
					if ((talsaromainmenu.subuserid!=null)&&(talsaromainmenu.subuserid.Length>0))
					{
						xyz.loadsolution(talsaromainmenu.subuserid,lastsceneid);
					}
					pleaselaunchplayer = true;
				}
				else
				{
					if ((mainscript.pleaseopensubuserid!=null)&&(mainscript.pleaseopensubuserid.Length>0))
					{
						xyz.loadsolution(mainscript.pleaseopensubuserid,mainscript.pleaseopensceneid);
						mainscript.pleaseopensubuserid="";
						mainscript.pleaseopensceneid="";
					}
				}
			}
		}
		
		if (xyz.phase8==3)
		{
			xyz.phase8=0;
			// The reply must be non-null, not "err", not empty, and must not start with "*NO1"
			// before it is decoded.
			if ((xyz.answer8!=null)&&(xyz.answer8!="err")&&(xyz.answer8!="")&&(xyz.answer8.Substring(0,4)!="*NO1"))
			{
				// The 5-character prefix is dropped, and each two hex digits become one byte. For
				// example, "*OKI*0AFF" gives the bytes 0x0A and 0xFF.
				xyz.answer8 = xyz.answer8.Substring(5);
				loadbuffer = new byte[xyz.answer8.Length/2];
				for (int i=0;i<xyz.answer8.Length;i+=2)
				{
					byte n=0;
					n = Convert.ToByte(xyz.answer8.Substring(i,2),16);
					loadbuffer[i/2] = n;
				}
				// This first pass with the extra true argument must return 0 for the
				// device-by-device deferred load to start.
				int rr = bytestoproject(loadbuffer,ref customdevicesids,ref mediasids,true);
				if (rr!=0)
				{
					loadbuffer = new byte[0];
					showmsg(msgs[MSG_LOADERR],2f,"");
				}
				else
				{
					pleaseloaddefered = 1;
				}
			}
			else 
			{
				loadbuffer = new byte[0];
				showmsg(msgs[MSG_LOADERR],2f,"");
			}
		}
		if (xyz.phase10==3)
		{
			xyz.phase10=0;
			if ((xyz.answer10!=null)&&(xyz.answer10!="err")&&(xyz.answer10!="")&&(xyz.answer10.Substring(0,4)!="*NO1"))
			{
				xyz.answer10 = xyz.answer10.Substring(5);
				byte[] sup = new byte[xyz.answer10.Length/2];
				for (int i=0;i<xyz.answer10.Length;i+=2)
				{
					byte n=0;
					n = Convert.ToByte(xyz.answer10.Substring(i,2),16);
					sup[i/2] = n;
				}
				int rr=-1;
				// The decoded program goes onto the current selection, or onto the last selection
				// when nothing is selected now.
				if ((selectedObjects.Count==0)&&(lastselectedObjects.Count>0))
		  		{
					rr = bytestoprogram(sup,lastselectedObjects);
				}
				else
				{
					rr = bytestoprogram(sup,selectedObjects);
      			}
				if (rr<0)
				{
					showmsg(msgs[MSG_LOADERR],2f,"");
				}
				else
				{
					showmsg(msgs[MSG_LOADOK],1f,"");
					refreshpanelobject(selectedObjects);
					refreshpanelobject(selectedObjects);
				}
			}
			else
			{showmsg(msgs[MSG_LOADERR],2f,"");}
		}
		// The frame time is smoothed with a factor of 0.1. For example, a stored 0.016 s and a
		// 0.026 s frame give 0.017 s, so single spikes barely move the value.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}
}
