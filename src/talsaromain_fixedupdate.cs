/*
 * Runs once per physics step to drive two multi-user session state machines, apply polled web
 * replies, and animate UI panels. As a client, multiuserclientconnected moves 1→2→4→5 to connect a
 * websocket, open a client session and tag msystem objects by slot, then sends key-state changes
 * and replays timestamped packets from the master after an adaptive delay. As a master,
 * isremotesession moves 1→2→4→5→6→7 to open a session, publish a pin, stream msystem network
 * packets and poll client info. The xyz.phaseNN fields act as handshake flags: a reply is consumed
 * when the flag reaches 3 (4 for phase32), and is then reset to 0.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using System.Diagnostics;
using System.Net.Mail;
using System.Net.Mime;

using System.Xml.Schema;
using System.Xml.Serialization;


using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;

using XenStudio.UI;

public partial class talsaromain : MonoBehaviour
{

	private void FixedUpdate()
	{
		// offsettick is captured on the first step only; notfirst keeps later steps from moving
		// it.
		if (!notfirst)
		{
			offsettick = System.Environment.TickCount;
			notfirst = true;
		}
		// Remote is pumped before any state below reads its connecting/connected/session flags, so
		// those flags reflect this step's network activity.
		if (Remote != null) Remote.Update();
		
		if (multiuserclientconnected > 0)
		{
			// SESSION DE CLIENTS //
			
			switch (multiuserclientconnected)
			{
				// A fresh remote is created and starts connecting to remoteclientserver, which the
				// phase29 reply sets; the next step waits in state 2.
				case 1:
					// client -> demande connexion
					Remote = new remote();
					Remote.connect(remoteclientserver);
					multiuserclientconnected = 2;
					break;
				// Waits until the connection attempt settles; a failure hides the client icon and
				// returns to 0, a success requests the client session with the slot and websocket
				// session strings and jumps to 4.
				case 2:
					// client - connexion en cours
					if (!Remote.connecting)
					{
						if (!Remote.connected)
						{
							webiconclient.SetActive(false);
							EasyMessageBox.Show(language.gettranslation("Echec à la connexion à la session multi utilisateurs: pas de réponse du serveur"));
							multiuserclientconnected = 0;
						}
						else
						{
							Remote.openclientsession(remoteclientslot, remoteclientwssession);
							multiuserclientconnected = 4;
						}
					}
					break;
				case 4:
					// client - openclientsession -> démarrage : attends la réponse de la session
					if (!Remote.clientsessionopening)
					{
						if (Remote.clientsessionopened)
						{
							multiuserclientconnected = 5;
						}
						else
						{
							webiconclient.SetActive(false);
							EasyMessageBox.Show(language.gettranslation("Echec à la connexion à la session multi utilisateurs"));
							multiuserclientconnected = 0;
						}
					}
					// The msystem scan below runs on every step spent in state 4, including the
					// step that moves to 5 or 0. remoteclientnotfirst is cleared so the first
					// packet received afterwards becomes the timestamp base.
					remoteclientms = UnityEngine.Object.FindObjectsOfType<msystem>();
					remoteclientmsdisplayname=new string [remoteclientms.Length];
					remotemsclientstatus = new int [remoteclientms.Length];
					remotemsclientsclient = new int [remoteclientms.Length];
					remoteclientoffsettick = System.Environment.TickCount;
					remoteclientnotfirst = false;
					string x;
					x="(REMOTE:";
					msystem[] ens;
					ens = UnityEngine.Object.FindObjectsOfType<msystem>();
					for (int i=0;i<ens.Length;i++)
					{
						// Objects with no parsable slot keep -1 and match no client entry in the
						// phase31 reply.
						remotemsclientsclient[i]=-1;
						int p;
						p=ens[i].displayname.IndexOf(x);
						if (p>=0)
						{
							string y;
							// The marker is 8 characters long, so p+8 starts right after the
							// colon. Example: "Arm (REMOTE:3)" gives "3)", the digit loop stops at
							// ')' leaving "3", numslot is 3 and the object is stored as slot index
							// 2.
							y=ens[i].displayname.Substring(p+8);
							int j=0;
							while(y[j]>='0')
							{
								if (y[j]>'9') break;
								j++;
							}
							y = y.Substring(0,j);
							
							// A failed parse yields 0, which the numslot>0 test skips.
							int.TryParse(y,out int numslot);

							if (numslot>0)
							{
								if (numslot<=maxremoteclient)
								{
									remotemsclientsclient[i]=numslot-1;
									// Objects owned by another client's slot are locked for this
									// user: no camera attach, selection, Python or Scratch.
									if (numslot!=remoteclientslotnum)
									{
										ens[i].playercanattachcamera=false;
										ens[i].playercanselect=false;
										ens[i].playercanusepython=false;
										ens[i].playercanusescratch=false;
									}
								}
							}
						}
					}
					break;
				case 5:
					// client - attente trame de changement
					
					if (!Remote.connected)
					{
						multiuserclientconnected = 0;
						webiconclient.SetActive(false);
						EasyMessageBox.Show(language.gettranslation("La connexion avec le serveur multi utilisateurs a été interrompue"));
					}
					else
					{
						// send pad update
						
						int ipad;
						// A frame is sent only when at least one of the 41 key states differs from
						// the last one sent.
						for (ipad=0;ipad<41;ipad++)
						{
							if (keystats.keystat[ipad]!=lastsentekeystats[ipad])
							{
								break;
							}
						}
						if (ipad<41)
						{
							// Frame layout, 57 bytes: four 4-byte ints (a constant, websocket
							// session number, slot number, payload length 41), then the 41 key
							// bytes.
							byte [] databrut = new byte[41+16];
							Array.Copy(BitConverter.GetBytes(572671061),0,databrut,0,4);
							Array.Copy(BitConverter.GetBytes(remoteclientwssessionnum),0,databrut,4,4);
							Array.Copy(BitConverter.GetBytes(remoteclientslotnum),0,databrut,8,4);
							Array.Copy(BitConverter.GetBytes(41),0,databrut,12,4);
							Array.Copy(keystats.keystat,0,databrut,16,41);
							try
							{
								Remote.sendtrame(databrut);
								// lastsentekeystats is updated only after a successful send, so a
								// failed send is retried on the next step.
								Array.Copy(keystats.keystat,lastsentekeystats,41);
							}
							catch (Exception et)
							{
							}
						}

						// l is the elapsed milliseconds since state 4 set remoteclientoffsettick.
						// A packet is ready when l reaches its offset from the first received
						// timestamp plus remoteclientdeltatime. Example: base 1000, packet 1300,
						// delay 100 → ready once l ≥ 400.
						int l = System.Environment.TickCount-remoteclientoffsettick;
						int enr;
						for (enr=0;enr<remote.receivepackets.Count;enr++)
						{ 
							if (!remoteclientnotfirst)
							{
								remoteclientfirsttimesttamp = remote.receivepackettimestamps[enr];
								remoteclientnotfirst = true;
							}
							if (l >= (remote.receivepackettimestamps[enr]-remoteclientfirsttimesttamp)+remoteclientdeltatime) // prêt pour celui là
							{
								break;
							}
						}
						if (enr<remote.receivepackets.Count)
						{
							// Only the ready packet at enr is decoded. Its body starts at byte 16
							// and holds records of [int32 index][int32 length][payload]; decoding
							// stops when fewer than 8 bytes remain or a length overruns the
							// packet.
							int jok = 16;
							while(jok < remote.receivepackets[enr].Length)
							{
								int jok2 = -1;
								int jok3 = 0;
								
								if (remote.receivepackets[enr].Length - jok < 8)
								{
									break;
								}
								jok2 = BitConverter.ToInt32(remote.receivepackets[enr],jok);
								jok+=4;
								jok3 = BitConverter.ToInt32(remote.receivepackets[enr],jok);
								jok+=4;
								if (jok3 < 0 || jok3 > remote.receivepackets[enr].Length - jok)
								{
									break;
								}

								if (jok2>=0 && jok2<remoteclientms.Length)
								{
									// Record indexes are applied in reverse order to
									// remoteclientms. Example: with 5 objects, index 0 goes to
									// slot 4.
									int jok2slot = remoteclientms.Length-1-jok2;
									byte [] jokpaquet = new byte [jok3];
									Array.Copy(remote.receivepackets[enr],jok,jokpaquet,0,jok3);
									if (jok3>0)
									{
										remoteclientms[jok2slot]._receivenetworkpacket(jokpaquet);
										jok+=jok3;
									}
								}
							}
							// Removes the applied packet and every one before it, walking downward
							// so the remaining indexes stay valid while removing.
							for (int rp = enr;rp>=0;rp--)
							{
								remote.receivepackets.RemoveAt(rp);
								remote.receivepackettimestamps.RemoveAt(rp);
							}
							Debug.Log("lastTSdelta: "+remote.lastTSdelta+" curpos: "+enr.ToString()+" stock: "+remote.receivepackets.Count.ToString()+" latence"+remoteclientdeltatime.ToString());
							// Adaptive latency: when the last timestamp delta is nonzero and below
							// the current delay, a backlog over 10 packets shrinks the delay by 5
							// ms and one under 10 grows it by 5 ms; exactly 10 leaves it
							// unchanged.
							if (remote.lastTSdelta != 0 && remote.lastTSdelta < remoteclientdeltatime)
							{
								if (remote.receivepackets.Count>10)
								{
									
									remoteclientdeltatime-=5;
								}
								if (remote.receivepackets.Count<10)
								{
									remoteclientdeltatime+=5;
								}
							}
							
						}
					}
					break;
			}
			// Reports the client session status at most once per 1000 ms in any client state;
			// lasttimeremoteclient is first set when joining.
			if (System.Environment.TickCount-lasttimeremoteclient> 1000)
			{
				xyz.updateclientremotesession(multiuserclientsessionid,remoteclientslot,remotesessionstat,null);
				lasttimeremoteclient = System.Environment.TickCount;
			}
		}

		if (xyz.phase31 == 3)
		{
			// maitre -> envoi update vers clients
			xyz.phase31 = 0;
			
			// Expected reply: "*OKI*" then '$'-separated "status*name" entries. The piece after
			// the last '$' is ignored, and entry n is matched to objects whose stored slot index
			// is n.
			if (xyz.answer31.Length < 5 || xyz.answer31.Substring(0,5) != "*OKI*")
			{
				Debug.Log ("remote client update failed");
			}
			else
			{
				string[] v31 = xyz.answer31.Substring(5).Split('$');
			
				int jv31;
				int maxjv32 = Math.Min(remoteclientms.Length,v31.Length-1);
				for (jv31=0;jv31<maxjv32;jv31++)
				{
					string [] v31nom = v31[jv31].Split('*');
					// Entries with no '*' are skipped.
					if (v31nom.Length > 1) // nom non-vide
					{
						int sv32;
						for (sv32=0;sv32<remoteclientms.Length;sv32++)
						{
							if (remotemsclientsclient[sv32] == jv31)
							{
								remoteclientmsdisplayname[sv32] = v31nom[1];
								int.TryParse(v31nom[0], out remotemsclientstatus[sv32]);
							}
						}
					}
				}
			}
		}
		
		if (waitformultiusersessionconnection)
		{
			if (xyz.phase29 == 3)
			{
				// retour connexion à une session multiclient
				
				waitformultiusersessionconnection = false;
				xyz.phase29 = 0;
				
				// Expected reply: "*OKI*slot*server*wssession*hexproject"; fewer than four fields
				// is reported as a join failure.
				if (xyz.answer29.Length >= 5 && xyz.answer29.Substring(0,5) == "*OKI*")
				{
					string [] fields = xyz.answer29.Substring(5).Split('*');
					
					if (fields.Length>=4)
					{
						remoteclientslot = fields[0];
						remoteclientslotnum = 0;
						int.TryParse(remoteclientslot,out remoteclientslotnum);
						remoteclientserver = fields[1];
						remoteclientwssession = fields[2];
						remoteclientwssessionnum = 0;
						int.TryParse(remoteclientwssession,out remoteclientwssessionnum);

						// The project arrives as hex, two characters per byte. Example: "0aFF" →
						// {0x0A, 0xFF}.
						loadbuffer = new byte[fields[3].Length >> 1];
						for (int i = 0; i < fields[3].Length; i +=2)
						{
							byte val = 0;
							
							val = Convert.ToByte(fields[3].Substring(i,2),16);
							
							loadbuffer[i>>1] = val;
						}
						
						// Only the dependencies are read here. On an error the buffer is emptied
						// and a load error is shown, but the client connection still starts at
						// state 1.
						int projecterror = bytestoproject(loadbuffer,ref customdevicesids,ref mediasids,onlygetdependancies:true);
						if (projecterror != 0)
						{
							loadbuffer = new byte[0];

							showmsg(msgs[MSG_LOADERR],2);
						}
						else
						{
							pleaseloaddefered=1; // charger le projet avant de démarrer la session multiclient
						}
						multiuserclientconnected = 1;
						lasttimeremoteclient = System.Environment.TickCount;
						webiconclient.SetActive(true);
						playeronlyloadbutton.SetActive(false);
					}
					else
					{
						webiconclient.SetActive(false);
						EasyMessageBox.Show(language.gettranslation("Impossible de rejoindre la session multi utilisateurs:")+" "+xyz.answer29.Substring(5));
						showmsg(msgs[MSG_LOADERR],2);
					}
				}
				else
				{
					webiconclient.SetActive(false);
					string msgerr;
					// "*NO4*" is shown as the maximum-users message; any other reply is shown as
					// received.
					if (xyz.answer29.Length >= 5 && xyz.answer29.Substring(0,5) == "*NO4*")
						msgerr = language.gettranslation("le nombre maximum d'utilisateurs est déjà atteint");
					else
						msgerr = xyz.answer29;
					EasyMessageBox.Show(language.gettranslation("Impossible de rejoindre la session multi utilisateurs:")+" "+msgerr);
					showmsg(msgs[MSG_LOADERR],2);
				}
			}
		}
		
		if (isremotesession > 0)
		{
			// lance une session multi user :
			// connexion url websession
			// récupère ws_sessionid
			// wait payload "*OKI*"
			// demande ouverture session avec ws_sessionid -> serveur attribue le slot
			// démarre la boucle de requete
			// à chaque boucle :
			//  - timestamp (timespan)
			// envoi : tous les ms qui bougent au cours du tick
			
			switch (isremotesession)
			{
				// The session request is only acted on while physics simulation is running. A
				// reply longer than 5 characters starting "*OKI*" starts the websocket; the rest
				// of that reply is read as the session id in state 5.
				case 1:
					// maitre - demande de session
					if (UnityEngine.Physics.autoSimulation)
					{
						if (xyz.phase28 == 3)
						{
							xyz.phase28 = 0;
							
							if (xyz.answer28.Length>5)
							{
								if (xyz.answer28.Substring(0,5)=="*OKI*")
								{
									Remote = new remote();
									Remote.connect(remoteserver);
									isremotesession = 2;
									// This break leaves the switch, so the failure lines below are
									// reached only when the reply is rejected.
									break;
								}
							}
							webiconclient.SetActive(false);
							EasyMessageBox.Show(language.gettranslation("Echec de l'initialisation de la session multi utilisateurs"));
							isremotesession = 0;
						}
					}					
					break;
				case 2:
					// Same settle-then-check pattern as the client's state 2, here opening a
					// master session with gnremote.
					if (!Remote.connecting)
					{
						if (!Remote.connected)
						{
							EasyMessageBox.Show(language.gettranslation("Echec de l'initialisation de la session multi utilisateurs: pas de réponse du serveur"));
							isremotesession = 0;
						}
						else
						{
							// maitre - websocket ok -> demande l'ouverture de la session multi-user
							Remote.opensession(gnremote);
							isremotesession = 4;
						}
					}
					break;
				case 4:
					// attends la réponse pour ouverture de session multi-user
					if (!Remote.sessionopening)
					{
						if (Remote.sessionopened)
						{
							isremotesession = 5;
						}
						else
						{
							EasyMessageBox.Show(language.gettranslation("Echec de l'initialisation de la session multi utilisateurs: plus de slot disponible sur le serveur"));
							isremotesession = 0;
						}
					}
					break;
				case 5:
					{
						// init session maitre
						webicon.SetActive(true);
						remotesessionid = -1;
						lasttimeremotemaster = System.Environment.TickCount;
						isremotesession=6;
						
						// int.TryParse writes 0 on failure, so the -1 set above does not survive a
						// bad id.
						int.TryParse(xyz.answer28.Substring(5), out remotesessionid);
						xyz.updatemasterremotesession(remotesessionid.ToString(),"1",Remote.wssessionid.ToString());
						
						string pin;
						pin = "";
					
						// The pin shown and put into the input field is derived from "=" plus the
						// session id through CryptString; the message box offers to open the mail
						// panel.
						xyz.CryptString("="+remotesessionid.ToString(),ref pin,0);

						multiusercodeinputtext.text = pin;
						EasyMessageBox.Show(language.gettranslation("Code de session en ligne :")+" "+pin,null,null,null,false,null,language.gettranslation("Envoyer par email"),() => {
							mailpanel.SetActive(true);
						},null,"Cancel",() => {
						});
						break;
					}
				case 6:
					// maitre en attente de connexion client
					try
					{
						// A lost connection, or an exception while checking it, ends the session
						// and hides the web icon.
						if (!Remote.connected)
						{
							isremotesession = 0;
							webicon.SetActive(false);
							EasyMessageBox.Show(language.gettranslation("La connexion avec le serveur multi utilisateurs a été interrompue"));
							break;
						}
					}
					catch (Exception et)
					{
						isremotesession = 0;
						webicon.SetActive(false);
						EasyMessageBox.Show(language.gettranslation("La connexion avec le serveur multi utilisateurs a été interrompue"));
						break;
					}
					

					// Client program data has arrived; curslot32, set when it was requested, gives
					// the 0-based slot, passed on as 1-based.
					if (xyz.phase32 == 4)
					{
						xyz.phase32 = 0;
						if (xyz.data32 != null)
						{
							bytestosolutionmultiuser(xyz.data32,(curslot32+1).ToString());
						}
					}

					if (xyz.phase30 == 3)
					{
						// maitre - update des infos des clients
						xyz.phase30 = 0;
						
						if (xyz.answer30.Length < 5 || xyz.answer30.Substring(0,5) != "*OKI*")
						{
							Debug.Log ("remote master update failed");
						}
						else
						{
							// Entries are "status*progversion*name". A status change to 0, 1 or 3
							// resets the object and restores its game object; any other status is
							// only recorded.
							string[] v30 = xyz.answer30.Substring(5).Split('$');
						
							int jv30;
							int maxjv30 = Math.Min(remotems.Length,v30.Length-1);
							for (jv30=0;jv30<maxjv30;jv30++)
							{
								string [] v30parms = v30[jv30].Split('*');
								
								if (v30parms.Length > 2) // nom non-vide
								{
									int sv30;
									for (sv30=0;sv30<remotems.Length;sv30++)
									{
										if (remotemsclients[sv30] == jv30)
										{
											
											remotemsdisplayname[sv30] = v30parms[2];
											int validstatus=0;
											int.TryParse(v30parms[0],out validstatus);
											if (validstatus != remotemsstatus[sv30])
											{
												// reset on launch, I and En only
												if (validstatus==1 || validstatus==0 || validstatus==3)
												{
													remotems[sv30].reset();
													restoreoneobject(remotems[sv30].gameObject);
												}
												remotemsstatus[sv30] = validstatus;
											}
										}
									}
									
									int vprog=-1;
									int.TryParse(v30parms[1],out vprog);
									// A higher program version for a client triggers a fetch of
									// its program, but only while no fetch is pending (phase32 is
									// 0), so one fetch is in flight at a time.
									if (vprog>remotemsprogchanged[jv30] && xyz.phase32==0)
									{
										curslot32 = jv30;
										remotemsprogchanged[jv30]=vprog;
										xyz.talsaromastergetclientprog(remotesessionid.ToString(),(jv30+1).ToString());
									}
								}
							}
						}
					}

					// Heartbeat with status "1" every 1000 ms.
					if (System.Environment.TickCount - lasttimeremotemaster > 1000)
					{
						lasttimeremotemaster=System.Environment.TickCount;
						xyz.updatemasterremotesession(remotesessionid.ToString(),"1",Remote.wssessionid.ToString());
					}
				
					// Stopping the simulation reports status "2", closes the session and moves to
					// state 7 for cleanup.
					if (!UnityEngine.Physics.autoSimulation)
					{
						xyz.updatemasterremotesession(remotesessionid.ToString(),"2",Remote.wssessionid.ToString());

						multiuserclientsessionid = null;
						Remote.closesession();
						isremotesession = 7;
					}
					else
					{
						// send update tick
						
						if (!remotenotfirst)
						{
							remotenotfirst = true;
							remoteoffsettick = System.Environment.TickCount;
							remotelasttick = System.Environment.TickCount;
						}
						
						// Sends a frame at most once per remoterefresfrate ms. tlen is a size
						// estimate: the sum of packet lengths plus 8 bytes per object once any
						// data has been counted, plus an 8-byte header.
						if (System.Environment.TickCount-remotelasttick>remoterefresfrate)
						{
							remotelasttick = System.Environment.TickCount;
							
							// prépare le packet
							// #ms#binarylen#binarydata#ms#...
							
							byte [] dt;
							int jdt;
							int tlen = 0;
							int [] mslen = new int [remotems.Length];
							
							for (jdt=0;jdt<remotems.Length;jdt++)
							{
								mslen[jdt] = remotems[jdt]._getnetworkpacketlen(true);
								tlen += mslen[jdt];
								if (tlen > 0)
								{
									tlen += 8; // approximation
								}
							}
							dt = new byte [tlen+8];
							
							int remoteticktime;
							remoteticktime = System.Environment.TickCount-remoteoffsettick;
							
							// Header: a constant, then milliseconds since the first send; the
							// records that follow use the same [index][length][payload] layout the
							// client decoder reads.
							Array.Copy(BitConverter.GetBytes(287458389),0,dt,0,4);
							Array.Copy(BitConverter.GetBytes(remoteticktime),0,dt,4,4);
							
							int npos;
							
							npos = 8;
							for (jdt=0;jdt<remotems.Length;jdt++)
							{
								if (mslen[jdt]>0)
								{
									byte [] po = remotems[jdt]._getnetworkpacket();
									if (po != null && po.Length>0)
									{
										Array.Copy(BitConverter.GetBytes(jdt),0,dt,npos,4);
										npos+=4;
										Array.Copy(BitConverter.GetBytes(po.Length),0,dt,npos,4);
										npos+=4;
										Array.Copy(po,0,dt,npos,po.Length);
										npos+=po.Length;
									}
								}
							}
							
							// Nothing is sent when no object produced a packet; a send exception
							// ends the session through state 7.
							if (npos > 8)
							{
								try
								{
									Remote.sendtrame(dt);
								}
								catch (Exception et)
								{
									isremotesession = 7;
								}
							}
						}
					}
					break;
				case 7:
					// Any exception from closing is ignored; the state returns to 0 regardless.
					try
					{
						if (!Remote.sessionopened)
						{
							Remote.close(); // reset pour la prochaine
						}
					}
					catch (Exception et)
					{
					}
					isremotesession = 0;
					webicon.SetActive(false);
					break;
			}
		}
		
		if (playermode)
		{
			// While the mouse button is up, the split slider moves 0.05 per step toward
			// setsplitgoal, clamps at the goal and stops auto mode. splithasbeenchangedmanually is
			// restored around each change so this automatic move leaves that flag as it was.
			if  (autosplit && !Input.GetMouseButton(0))
			{
				if (split.value < setsplitgoal)
				{
					bool oldb=splithasbeenchangedmanually;
					split.value+=0.05f;
					if (split.value>=setsplitgoal)
					{
						split.value=setsplitgoal;
						autosplit=false;
					}
					splithasbeenchangedmanually=oldb;
				}
				if (split.value > setsplitgoal)
				{
					bool oldb=splithasbeenchangedmanually;
					split.value-=0.05f;
					if (split.value<=setsplitgoal)
					{
						split.value=setsplitgoal;
						autosplit=false;
					}
					splithasbeenchangedmanually = oldb;
				}
			}
		}
		if (UnityEngine.Physics.autoSimulation)
		{
			// While running, the display is invalidated at most once every 200 ms.
			if (lasttimerefreshinrun<System.Environment.TickCount)
			{
				lasttimerefreshinrun = System.Environment.TickCount+200;
				display.pleaseinvalidate++;
			}
		}
		
		if (msg)
		{
			RectTransform r = msg.GetComponent<RectTransform>();
			switch (msgphase)
			{
				// Phase 0 blocks scene interaction, shows the panel on its first step and slides
				// it up 10 units per step until it has risen its own height.
				case 0:
					disablesceneinteract();
					
					if (posmsg==0)
					{
						msg.SetActive(true);
					}
					if (posmsg < r.rect.height)
					{
						posmsg+=10;
						r.position = new Vector3(r.position.x,r.position.y+10);
					}
					else
					{
						msgphase++;
					}
					break;
				case 1:
					// Phase 1 holds until msgtime passes or another message is queued, whichever
					// comes first.
					if (msgtime <= System.Environment.TickCount || pleaseshowmsg != null)
					{
						msgphase++;
					}
					break;
				case 2:
					// Phase 2 slides the panel down. Once hidden, interaction is restored unless a
					// save or load dialog is open, and a queued message becomes current with its
					// duration converted from seconds to milliseconds.
					if (posmsg>0)
					{
						posmsg-=10;
						RectTransform rp = msg.GetComponent<RectTransform>();
						rp.position = new Vector3(r.position.x,r.position.y-10);
						if (posmsg <= 0)
						{
							posmsg=0;
						    msg.SetActive(false);
							msg=null;
							msgphase = 0;
							if (!insavedlg && !inloaddlg) enablesceneinteract();
							
							if (pleaseshowmsg != null)
							{
								msg = pleaseshowmsg;
								msgtime = System.Environment.TickCount+(int)(pleaseshowmsgduration*1000);
								pleaseshowmsg = null;
							}
						}
					}
					break;
			}
		}
		
		if (showlib)
		{
			RectTransform r = library.GetComponent<RectTransform>();
			
			// The library rises 10 units per step to its height plus 80. Once it is fully up,
			// endoverlib stamps the hide time and clears showlib.
			if (poslib < r.rect.height+80)
			{
				poslib+=10;
				r.position = new Vector3(r.position.x,r.position.y+10);
			}
			else
			{
				if (endoverlib)
				{
					endoverlib = false;
					pleasehidelib = System.Environment.TickCount;
					showlib = false;
				}
			}
		}
		else
		{
			// After 2000 ms from that stamp, the library slides down 10 units per step until
			// poslib reaches 0.
			if (System.Environment.TickCount - pleasehidelib > 2000)
			{
				if (poslib > 0)
				{
					poslib-=10;
					if (poslib<0) poslib=0;
					RectTransform rp = library.GetComponent<RectTransform>();
					rp.position = new Vector3(rp.position.x,rp.position.y-10);
				}
			}
		}
	}

	/// <summary>
	/// With no sub-user, every scene is allowed. With a visible-scenes list, a name must start with
	/// one of its ';'-separated prefixes, compared ignoring case; for example, "Lab;demo" admits
	/// "DemoCar". Without a list, only names starting with ':' are allowed.
	/// </summary>
	private bool canbeaddedtosceneslist(string o)
	{
		if (talsaromainmenu.subuserid==null || talsaromainmenu.subuserid.Length==0)
			return true;
		else
		if (talsaromainmenu.subuservisiblescenes != null && talsaromainmenu.subuservisiblescenes.Length>0)
		{
			string [] sp = talsaromainmenu.subuservisiblescenes.Split(';');
			for (int j=0;j<sp.Length;j++)
			{
				if (o.Length >= sp[j].Length)
				{
					if (o.Substring(0,sp[j].Length).Equals(sp[j],StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}
		else
		{
			if (o.Substring(0,1) == ":") return true;
			return false;
		}
	}
}
