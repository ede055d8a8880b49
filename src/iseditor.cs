/*
 * Runs a Unity block-programming editor. Each Update frame it hit-tests the pointer against the
 * palette items (piPis) and the placed program items (iPisP). It lets the user drag template
 * blocks from iscratch.iSis into INTER.myiS._iSis, or move and delete placed blocks, and on
 * release it rewires the before/after/after2/after3 and valueof/valuesblock links. Value edits go
 * through a floating InputField or Dropdown. When the static changed counter is non-zero, the
 * block graph is rebuilt as tab-indented text in pythonprog. Static iS_save/iS_load convert a
 * program to and from a hex string, and init (called from Start) fills the static UI copies used
 * by the static methods.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RendaVel.Runtime.Drawing;
using Color = UnityEngine.Color;

public class iseditor : MonoBehaviour {
	/// <summary>
	/// Counter of edits to the block program; Update regenerates the script text whenever it is
	/// above zero and then resets it to 0.
	/// </summary>
	public static int changed;

	/// <summary>
	/// Work list filled by recursivedelete with indices of a block subtree, consumed and cleared
	/// when a moved block is dropped at negative x.
	/// </summary>
	List<int> tobedeleted = new List<int>();
	public static int donteraseprog;

	/// <summary>
	/// 1 while the pointer is inside the scaled palette rectangle or a palette item is still
	/// selected; decides whether a press scrolls the palette or the program area.
	/// </summary>
	public static int overpalette;
	public static int forcepaletteupdate;
	public static int canscrollpalettey;
	public static int offsetscrollpalettey;
	public static int maxpalettey;
	public static int scrollingpalette;
	public static int scrolly;

	/// <summary>
	/// Set elsewhere to allow program scrolling; a press on empty program space starts scrolling
	/// only on the axes flagged here.
	/// </summary>
	public static int canscrollprogx;
	public static int canscrollprogy;
	public static int offsetscrollprogx;
	public static int maxprogx;
	public static int offsetscrollprogy;
	public static int maxprogy;

	/// <summary>
	/// Non-zero while a scroll gesture is in progress; scrollprogx/y hold pointer position plus
	/// offset at press time, so offset = scrollprog - current pointer.
	/// </summary>
	public static int scrollingprogx;
	public static int scrollingprogy;
	public static int scrollprogx;
	public static int scrollprogy;

	/// <summary>
	/// Palette drag state in palette-scaled units: start position of the dragged template, current
	/// position, and pointer position at press (all divided by palettescale).
	/// </summary>
	public static int dragxstart;
	public static int dragystart;
	public static int dragx;
	public static int dragy;
	public static int dragmousex;
	public static int dragmousey;
	/// <summary>
	/// Same as the drag fields but for a placed block being moved, in units divided by progscale.
	/// </summary>
	public static int movexstart;
	public static int moveystart;
	public static int movex;
	public static int movey;
	public static int movemousex;
	public static int movemousey;

	/// <summary>
	/// Drop target found this frame for a palette drag: the block to attach under, which link (1
	/// after, 2 after2, 3 after3), and where to draw the marker.
	/// </summary>
	public static int possiblelandingbeforeitem;
	public static int possiblelandingitemarea;
	public static int possiblelandingx;
	public static int possiblelandingy;

	/// <summary>
	/// Drop target for a moved program block; the marker position for link area 1 and for value
	/// slots is kept in possiblelandingxprog/yprog.
	/// </summary>
	public static int possiblelandingbeforeitemprog;
	public static int possiblelandingxprog;
	public static int possiblelandingyprog;
	/// <summary>
	/// 0 none, 1 hovering a value slot of a palette item, 2 hovering an empty value slot of a
	/// placed block; editableitem and editableitemvaluepos name that slot, editablex..cy give its
	/// scaled rectangle.
	/// </summary>
	public static int editable;
	public static int editablex;
	public static int editabley;
	public static int editablecx;
	public static int editablecy;
	public static int editableitem;
	public static int editableitemvaluepos;
	/// <summary>
	/// Value of the slot at the time an input field was opened on a placed block.
	/// </summary>
	public static string editsavevalue;

	public interpretor INTER;

	public Button blockandscript;
	public Button blocks;
	public Button script;

	/// <summary>
	/// Static copies of the inspector references, filled by init so that static methods like
	/// setmode and switchtopurescriptmode can reach the buttons.
	/// </summary>
	static Button sblockandscript;
	static Button sblocks;
	static Button sscript;

	public GameObject[] toshowinblockmode;
	public GameObject[] toshowinscriptmode;

	/// <summary>
	/// Set to 1 just before Update writes generated text into pythonprog, so onmodifyscript takes
	/// its else branch for that change and then resets it to 0.
	/// </summary>
	public static int disablescriptwarning;
	public static bool scriptwarningdisplayed;
	public static bool purescript;

	public GameObject blockbutton;
	public GameObject blockandscriptbutton;

	static GameObject sblockbutton;
	static GameObject sblockandscriptbutton;

	/// <summary>
	/// 1 between the left-button press and release seen by Update; scrolling only follows the
	/// pointer while it is set.
	/// </summary>
	int lbuttondown=0;

	/// <summary>
	/// Current palette category, 1-based: a click on category index i sets it to i+1.
	/// </summary>
	public static int curcat=1;

	/// <summary>
	/// Zoom factor shared by palette and program; Update keeps it within 0.1..2 and copies it into
	/// progscale.
	/// </summary>
	public static float palettescale=0.5f;
	public static float progscale=0.5f;

	/// <summary>
	/// Block index under the pointer in the palette (an index into iscratch.iSis) or in the program
	/// (an index into INTER.myiS._iSis), -1 when none.
	/// </summary>
	public static int curselectedpaletteitem=-1;
	public static int curselectedprogitem=-1;

	/// <summary>
	/// Laid-out palette items; each index field refers to a template in iscratch.iSis and x/y/cx/cy
	/// give its hit rectangle in palette-scaled units.
	/// </summary>
	public static List<iscratch._iPi> piPis=new List<iscratch._iPi>();
	/// <summary>
	/// Index into iscratch.iSis of the template being dragged from the palette, -1 when no drag is
	/// active.
	/// </summary>
	public static int dragingitem=-1;

	public static int curselectedui=-1;
	public static int curselectedpalettecat=-1;

	/// <summary>
	/// Index into INTER.myiS._iSis of the placed block being moved, -1 when none; that block has
	/// dontdraw=1 during the move.
	/// </summary>
	public static int movingitem=-1;

	public static int possiblelandingvalueitem=-1;
	public static int possiblelandingvaluepositem=-1;
	public static int possiblelandingitem=-1;
	public static int possiblelandingitemprog=-1;
	public static int possiblelandingvalueprogitem=-1;

	public static List<iscratch._iUi> iUis=new List<iscratch._iUi>();
	/// <summary>
	/// 0 blocks and script, 1 script only, 2 blocks only; set through setmode.
	/// </summary>
	public static int progmode=1;

	public static List<iscratch._iPi> iPis=new List<iscratch._iPi>();
	/// <summary>
	/// Laid-out program items; index refers to INTER.myiS._iSis, x/y/cx/cy and area2y/area3y are
	/// used to find drop points.
	/// </summary>
	public static List<iscratch._iPi> iPisP=new List<iscratch._iPi>();
	/// <summary>
	/// Format version written by iS_save; 101 and above write only the id for blocks found in
	/// iscratch.iSis, 102 and above also write the name for ids at or above 268435456.
	/// </summary>
	static uint FILEVERSION=102;

	/// <summary>
	/// 0 no editor open, 1 text input shown, 4 dropdown shown.
	/// </summary>
	int editing=0;
	int lastoverpalette=0;

	public GameObject uservalinput;
	public GameObject userdropdown;

	/// <summary>
	/// Deferred re-layout of the open input (1 palette slot, 2 program slot); Update applies it
	/// after pleaseupdateeditcount frames so the slot sizes reflect the new text.
	/// </summary>
	public static int pleaseupdateedit;
	public static int pleaseupdateeditcount;
	public static int pleaseupdatedropdown;
	public static int pleaseupdatedropdowncount;

	public GameObject keys;
	public GameObject helpaddblock;
	public GameObject helpzoom;
	public GameObject helpmoveblock;

	int G;

/// <summary>
/// Pushes nesting depth down from item: blocks reached through after keep its enclosedlevel, blocks
/// reached through after2 or after3 get one more, and value blocks keep enclosedlevel but get
/// valueoflevel+1. Recursion follows every link, so the structure must be a tree or it never ends.
/// </summary>
private void updatedeeplevel(int item){
	int a;
	a=INTER.myiS._iSis[item].after;
	if(a!=-1){
		iscratch._iSi p;
		p=INTER.myiS._iSis[a];
		// _iSis holds structs, so each change is made on a copy and written back to the list.
		p.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel;
		INTER.myiS._iSis[a]=p;
		updatedeeplevel(a);
	}
	a=INTER.myiS._iSis[item].after2;
	if(a!=-1){
		iscratch._iSi p;
		p=INTER.myiS._iSis[a];
		p.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel+1;
		INTER.myiS._iSis[a]=p;
		updatedeeplevel(a);
	}
	a=INTER.myiS._iSis[item].after3;
	if(a!=-1){
		iscratch._iSi p;
		p=INTER.myiS._iSis[a];
		p.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel+1;
		INTER.myiS._iSis[a]=p;
		updatedeeplevel(a);
	}
	int k=INTER.myiS._iSis[item].valuesblock.Count;
	int i;
	for(i=0;i<k;i++){
		a=INTER.myiS._iSis[item].valuesblock[i];
		if(a!=-1){
			iscratch._iSi p;
			p=INTER.myiS._iSis[a];
			p.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel;
			p.valueoflevel=INTER.myiS._iSis[item].valueoflevel+1;
			INTER.myiS._iSis[a]=p;
			updatedeeplevel(a);
		}
	}
}

/// <summary>
/// Recomputes levels for the whole program: a block is a root when no block refers to it through
/// any link or value slot; roots are reset to -1/-1 and updatedeeplevel propagates from each. This
/// costs about n² comparisons per call.
/// </summary>
private void updatealldeeplevels(){
	int i,j,k,l,m;
	k=INTER.myiS._iSis.Count;
	List<int> tobeupdated=new List<int>();
	for(i=0;i<k;i++){
		for(j=0;j<k;j++){
			if(INTER.myiS._iSis[j].after==i)
				break;
			if(INTER.myiS._iSis[j].after2==i)
				break;
			if(INTER.myiS._iSis[j].after3==i)
				break;
			l=INTER.myiS._iSis[j].valuesblock.Count;
			for(m=0;m<l;m++){
				if(INTER.myiS._iSis[j].valuesblock[m]==i)
					break;
			}
			// m stops short of l only when the inner loop broke on a match, so this break ends the
			// search for parents of i.
			if(m!=l)
				break;
		}
		// j reaching k means no block points at i, so i is the top of a stack.
		if(j==k)
			tobeupdated.Add(i);
	}
	k=tobeupdated.Count;
	for(i=0;i<k;i++){
		{
			iscratch._iSi p;
			p=INTER.myiS._iSis[tobeupdated[i]];
			p.enclosedlevel=-1;
			p.valueoflevel=-1;
			INTER.myiS._iSis[tobeupdated[i]]=p;
		}
		updatedeeplevel(tobeupdated[i]);
	}
}

/// <summary>
/// Collects item and, in preorder, its value blocks, then the after, after2 and after3 subtrees;
/// since after is followed, everything stacked below item is included.
/// </summary>
private void recursivedelete(int item){
	tobedeleted.Add(item);
	int i,j;
	j=INTER.myiS._iSis[item].valuesblock.Count;
	for(i=0;i<j;i++){
		if(INTER.myiS._iSis[item].valuesblock[i]!=-1)
			recursivedelete(INTER.myiS._iSis[item].valuesblock[i]);
	}
	j=INTER.myiS._iSis[item].after;
	if(j!=-1){
		recursivedelete(j);
	}
	j=INTER.myiS._iSis[item].after2;
	if(j!=-1){
		recursivedelete(j);
	}
	j=INTER.myiS._iSis[item].after3;
	if(j!=-1){
		recursivedelete(j);
	}
}

	/// <summary>
	/// Blocks-only view: shows the block objects and hides the script objects.
	/// </summary>
	public void onblock(){
	setmode(2);
	int i,j;
	j=toshowinblockmode.Length;
	for(i=0;i<j;i++){
		toshowinblockmode[i].SetActive(true);
	}
	j=toshowinscriptmode.Length;
	for(i=0;i<j;i++){
		toshowinscriptmode[i].SetActive(false);
	}
}
/// <summary>
/// Shows both the block and the script objects.
/// </summary>
public void onblockandscript(){
	setmode(0);
	int i,j;
	j=toshowinblockmode.Length;
	for(i=0;i<j;i++){
		toshowinblockmode[i].SetActive(true);
	}
	j=toshowinscriptmode.Length;
	for(i=0;i<j;i++){
		toshowinscriptmode[i].SetActive(true);
	}
}
/// <summary>
/// Script-only view; setmode(1) also stops display drawing.
/// </summary>
public void onscript(){
	setmode(1);
	int i,j;
	j=toshowinblockmode.Length;
	for(i=0;i<j;i++){
		toshowinblockmode[i].SetActive(false);
	}
	j=toshowinscriptmode.Length;
	for(i=0;i<j;i++){
		toshowinscriptmode[i].SetActive(true);
	}
}
	
/// <summary>
/// Static route into pure-script mode: script view, warning marked as shown, and both buttons that
/// return to block views hidden when they exist.
/// </summary>
public static void switchtopurescriptmode(){
	iseditor.setmode(1);
	iseditor.purescript=true;
	iseditor.scriptwarningdisplayed=true;
	if(sblockbutton) sblockbutton.SetActive(false);
	if(sblockandscriptbutton) sblockandscriptbutton.SetActive(false);
}
	
/// <summary>
/// Called when the script text changes. completion.progchanged gets 2 added. In script-only mode
/// the user is committed to pure script. The first change with warnings enabled only marks the
/// warning as displayed; later changes, or the generated-text change flagged by Update, reset the
/// flag and restore block mode when the text is empty.
/// </summary>
public void onmodifyscript(){
	completion.progchanged+=2;
	if(iseditor.progmode==1){
		iseditor.scriptwarningdisplayed=true;
		if(blockbutton) blockbutton.SetActive(false);
		if(blockandscriptbutton) blockandscriptbutton.SetActive(false);
		iseditor.purescript=true;
	}
	if(disablescriptwarning==0 && !scriptwarningdisplayed){
		scriptwarningdisplayed=true;
	}
	else{
		if(pythonprog.text.Length==0){
			purescript=false;
			scriptwarningdisplayed=false;
			if(blockbutton) blockbutton.SetActive(true);
			if(blockandscriptbutton) blockandscriptbutton.SetActive(true);
		}
		disablescriptwarning=0;
	}
}
/// <summary>
/// Confirms the switch to pure script: script view, block buttons hidden, focus back in the text.
/// </summary>
public void onok(){
	onscript();
	if(blockbutton) blockbutton.SetActive(false);
	if(blockandscriptbutton) blockandscriptbutton.SetActive(false);
	purescript=true;
	pythonprog.ActivateInputField();
}
/// <summary>
/// Rejects the direct edit by restoring the last generated text and clearing the warning flag.
/// </summary>
public void oncancel(){
	pythonprog.text=lastprog;
	scriptwarningdisplayed=false;
	pythonprog.ActivateInputField();
}
/// <summary>
/// Stores the mode and, once init has filled the static buttons, paints the button for the active
/// mode cyan and the other two white; mode 1 also sets display.dontdraw.
/// </summary>
static void setmode(int m){
	if(m==1)
		display.dontdraw=true;
	else
		display.dontdraw=false;
	progmode=m;
	if(sblockandscript){
		ColorBlock c;
		c=sblockandscript.GetComponent<Button>().colors;
		c.selectedColor=c.normalColor=m==0?Color.cyan:Color.white;
		sblockandscript.GetComponent<Button>().colors=c;
		c=sscript.GetComponent<Button>().colors;
		c.selectedColor=c.normalColor=m==1?Color.cyan:Color.white;
		sscript.GetComponent<Button>().colors=c;
		c=sblocks.GetComponent<Button>().colors;
		c.selectedColor=c.normalColor=m==2?Color.cyan:Color.white;
		sblocks.GetComponent<Button>().colors=c;
	}
}

	/// <summary>
	/// Resets zoom, scroll and category state, publishes inspector references to the statics and
	/// starts in mode 0; Start calls it.
	/// </summary>
	public void init(){
	palettescale=0.5f;
	progscale=0.5f;
	scrollingprogx=0;
	scrollingprogy=0;
	scrollingpalette=0;
	lbuttondown=0;
	curcat=1;
	sblockandscript=blockandscript;
	sblocks=blocks;
	sscript=script;
	sblockbutton=blockbutton;
	sblockandscriptbutton=blockandscriptbutton;
	sconsole=console;
	scriptwarningdisplayed=false;
	purescript=false;
	setmode(0);
	if(helpmoveblock)
		helpmoveblock.SetActive(false);
}

	void Start () {
		init();
	}
	
	/// <summary>
	/// Splits str on sep and drops empty pieces, e.g. "a;;b;" gives ["a","b"]. Looping to i==j
	/// flushes the last piece.
	/// </summary>
	List<string>parse(string str,char sep){
		List<string>l=new List<string>();
		string s="";
		int i=0;
		int j=str.Length;
		while(i<=j){
			if(i==j || str[i]==sep){
				if(s.Length>0){
					l.Add(s);
				}
				s="";
			}
			else{
				s+=str[i];
			}
			i++;
		}
		return l;
	}

	/// <summary>
	/// Replaces every "$SHARP$" with "#"; the 7 skips the marker length, e.g. "x$SHARP$y" becomes
	/// "x#y".
	/// </summary>
	string replacesharp2(string s){
		while(true){
			int i;
			i=s.IndexOf("$SHARP$");
			if(i<0)
				break;
			s=s.Substring(0,i)+"#"+s.Substring(i+7);
		}
		return s;
	}
	/// <summary>
	/// Opens an editor for the slot in editable. For a placed-block slot with options (unless
	/// forceinputtext) it shows the dropdown and sets editing=4; otherwise it shows the text input
	/// with the current value and sets editing=1. Nothing opens while an editor is active and the
	/// pointer is held on the script editor.
	/// </summary>
	void createedit(bool forceinputtext){
		if(editing!=0 && onpeditor!=0)
			return;
		string stext="";
		// Palette value slots are not opened here; the state is just cleared.
		if(editable==1){
			editable=0;
		}
		else{
			if(editable==2){
				int j,i;
				j=iPisP.Count;
				for(i=0;i<j;i++){
					if(iPisP[i].index==editableitem)
						break;
				}
				// The hovered block must still be laid out; otherwise nothing opens.
				if(i==j)
					return;
				for(i=0;i<j;i++){
					if(iPisP[i].index==editableitem)
						break;
				}
				if(i==j)
					return;
				if(!forceinputtext && iPisP[i].iSus[editableitemvaluepos].options.Length!=0){
					// Options come from the slot's ';'-separated list after "$SHARP$" markers
					// become "#".
					List<string>params_=parse(replacesharp2(iPisP[i].iSus[editableitemvaluepos].options),';');
					Rectangle screenrect=display.screenrect;
					RectTransform userdropdowntransform=userdropdown.GetComponent<RectTransform>();
					if(talsaromain.playermode){
						Vector3 scale=userdropdown.transform.parent.lossyScale;
						// Unity screen y grows upward while editabley grows downward, hence Height
						// minus the slot top; player mode also multiplies by the parent's lossy
						// scale.
						userdropdowntransform.transform.position=
							new Vector3((editablex+editablecx/2)*scale.x,(screenrect.Height-30*progscale-editabley+6)*scale.y,0);
					}
					else{
						userdropdowntransform.transform.position=
							new Vector3((editablex+editablecx/2),screenrect.Height-30*progscale-editabley+6,0);
					}
					userdropdowntransform.sizeDelta=new Vector2(200,(float)(editablecy-6));
					Dropdown dropdown=userdropdown.GetComponent<Dropdown>();
					dropdown.ClearOptions();
					dropdown.AddOptions(params_);
					//if a value exists then use it
					int k;
					for(k=0;k<params_.Count;k++){
						// The current value is selected when it matches an option, but never the
						// edit placeholder, which switches to free text in optionvaluechange.
						if(params_[k]==INTER.myiS._iSis[editableitem].values[editableitemvaluepos] && params_[k]!=(language.newlang=="fr"?"(edition...)":"(edit...)")){
							dropdown.SetValueWithoutNotify(k);
							break;
						}
					}
					//otherwise add one
					if(k==params_.Count){
						List<string>tmp2=new List<string>();
						tmp2.Add(INTER.myiS._iSis[editableitem].values[editableitemvaluepos]);
						dropdown.AddOptions(tmp2);
						dropdown.SetValueWithoutNotify(k);
					}
					userdropdown.SetActive(true);
					dropdown.Show();
					editing=4;
					return;
				}
				if(INTER.myiS._iSis[editableitem].values.Count>editableitemvaluepos){
					stext=INTER.myiS._iSis[editableitem].values[editableitemvaluepos];
					iseditor.editsavevalue=stext;
				}
			}
			Rectangle r=display.screenrect;
			RectTransform tr=uservalinput.GetComponent<RectTransform>();
			// Input is kept at least 50x20; font size is two thirds of the height, e.g. height 30
			// gives 20.
			int cx=editablecx-10;
			int cy=editablecy-6;
			if(cx<50)
				cx=50;
			if(cy<20)
				cy=20;
			if(talsaromain.playermode){
				Vector3 scale=uservalinput.transform.parent.lossyScale;
				uservalinput.transform.position=new Vector3((editablex+editablecx/2)*scale.x,(r.Height-30*progscale-editabley+6)*scale.y,0);
				tr.sizeDelta=new Vector2(cx,cy);
			}
			else{
				uservalinput.transform.position=new Vector3((editablex+editablecx/2),r.Height-30*progscale-editabley+6,0);
				tr.sizeDelta=new Vector2(cx,cy);
			}
			uservalinput.SetActive(true);
			InputField I=uservalinput.GetComponentInChildren<InputField>();
			I.textComponent.fontSize=cy*2/3;
			I.text=stext;
			I.ActivateInputField();
			editing=1;
			// Re-layout after 3 frames using the program item widths.
			pleaseupdateedit=2;
			pleaseupdateeditcount=3;
		}
	}
	
	/// <summary>
	/// Clears editable; with validate 0 after a palette slot edit it writes editsavevalue back into
	/// the template value, bounds permitting, and asks for a redraw.
	/// </summary>
	void closeedit(int validate){
		int wasedit=editable;
		editable=0;
		if(validate==0 && wasedit==1){
			if(editableitem<iscratch.iSis.Count && iscratch.iSis[editableitem].values.Count>editableitemvaluepos){
				iscratch.iSis[editableitem].values[editableitemvaluepos]=iseditor.editsavevalue;
				display.pleaseinvalidate++;
			}
		}
	}
	
	/// <summary>
	/// Dropdown callback. Picking the translated edit placeholder closes the dropdown and reopens
	/// the same slot as free text; picking any other entry while editing==4 stores it as the slot
	/// value and marks the program changed.
	/// </summary>
	public void optionvaluechange(){
		Dropdown D=userdropdown.GetComponentInChildren<Dropdown>();
		if(!D)
			return;
		Text T=D.GetComponentInChildren<Text>();
		if(!T)
			return;
		if(T.text==language.gettranslation("(édition...)")){
			closeedit(0);
			userdropdown.SetActive(false);
			editing=0;
			editable=2;
			createedit(true);
		}
		else{
			if(editing==4){
				iseditor.changed++;
				INTER.myiS._iSis[editableitem].values[editableitemvaluepos]=T.text;
				display.pleaseinvalidate++;
				closeedit(0);
				userdropdown.SetActive(false);
			}
			userdropdown.SetActive(false);
			editing=0;
		}
	}

	/// <summary>
	/// Input-field callback: writes the text into the palette template (editable 1) or the placed
	/// block (editable 2), redraws, and schedules a re-layout 3 frames later since the slot width
	/// depends on the text.
	/// </summary>
	public void editvaluechange(){
		InputField I=uservalinput.GetComponentInChildren<InputField>();
		if(!I)
			return;
		if(editable==1){
			iscratch.iSis[editableitem].values[editableitemvaluepos]=I.text;
			display.pleaseinvalidate++;
			pleaseupdateedit=1;
			pleaseupdateeditcount=3;
		}
		
		if(editable==2){
			iseditor.changed++;
			INTER.myiS._iSis[editableitem].values[editableitemvaluepos]=I.text;
			display.pleaseinvalidate++;
			pleaseupdateedit=2;
			pleaseupdateeditcount=3;
		}
	}
	
	/// <summary>
	/// End-of-edit callback; ignored while the pointer is over the on-screen keys or any touch is
	/// down, so pressing a key does not close the input.
	/// </summary>
	public void editvalueenter(){
		if(over==1
			||(Input.touchCount>0))
			return;
		uservalinput.SetActive(false);
		editing=0;
		editable=0;
	}
	
	/// <summary>
	/// True when o2 is o1 or reachable from it through after, after2 or after3; value slots are not
	/// followed. Used to stop a block being dropped under its own stack.
	/// </summary>
	bool issamefamily(int o1,int o2){
		if(o1==-1 || o2==-1)
			return false;
		if(o1==o2)
			return true;
		if(INTER.myiS._iSis[o1].after!=-1){
			if(issamefamily(INTER.myiS._iSis[o1].after,o2))
				return true;
		}
		if(INTER.myiS._iSis[o1].after2!=-1){
			if(issamefamily(INTER.myiS._iSis[o1].after2,o2))
				return true;
		}
		if(INTER.myiS._iSis[o1].after3!=-1){
			if(issamefamily(INTER.myiS._iSis[o1].after3,o2))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Appends a copy of template iscratch.iSis[dragingitem] to the program. A struct copy still
	/// shares List objects, so every list field is replaced with display.clonelist output first;
	/// the new block's index is then Count-1.
	/// </summary>
	void addblocktoprog(int block){
		display.pleaseinvalidate++;
		iseditor.changed++;
		if(helpaddblock) helpaddblock.SetActive(false);
		if(helpmoveblock) helpmoveblock.SetActive(true);
		iscratch._iSi pb=iscratch.iSis[dragingitem];
		pb.valuesblock=display.clonelist(pb.valuesblock);
		pb.values=display.clonelist(pb.values);
		pb.pcvalues=display.clonelist(pb.pcvalues);
		pb.isnum=display.clonelist(pb.isnum);
		pb.pccvalues=display.clonelist(pb.pccvalues);
		pb.varindex=display.clonelist(pb.varindex);
		INTER.myiS._iSis.Add(pb);
	}

	/// <summary>
	/// Slides the key panel 50 units per step up to 201 while a text input is open and down to -401
	/// then hides it otherwise. After an on-screen key press, for two steps it restores the saved
	/// caret and selection, then on the last step either closes the edit for "Enter" or sends the
	/// string as a keyboard event.
	/// </summary>
	void FixedUpdate(){
		Vector3 p;
		if(editing==1){
			if(keys){
				keys.SetActive(true);
				p=keys.transform.position;
				if(p.y<200)
					keys.transform.position=new Vector3(p.x,p.y+50,p.z);
				else
					keys.transform.position=new Vector3(p.x,201,p.z);
			}
		}
		else{
			if(keys){
				p=keys.transform.position;
				if(p.y>-400)
					keys.transform.position=new Vector3(p.x,p.y-50,p.z);
				else{
					keys.transform.position=new Vector3(p.x,-401,p.z);
					keys.SetActive(false);
				}
			}
		}
	
	
	
		InputField I=null;
		if(uservalinput)
			I=uservalinput.GetComponentInChildren<InputField>();
		if(pleaseset>0 && I){
			I.caretPosition=caretpos;
			I.selectionAnchorPosition=ap;
			I.selectionFocusPosition=fp;
			pleaseset--;
			if(pleaseset==0){
				if(pleaseaddstring!=""){
					if(pleaseaddstring=="Enter"){
						uservalinput.SetActive(false);
						editing=0;
						editable=0;
						over=0;
						closeedit(1);
					}
					else{		
						I.ProcessEvent(Event.KeyboardEvent(pleaseaddstring));
					}
				}
				I.ForceLabelUpdate();
			}
		}
		else{
			// Caret and selection are only captured while the pointer is off the keys, or right
			// after a key press, so clicks on the key panel do not overwrite them.
			if(over==0 || clicked ==1){
				clicked=0;
				if(I && (caretpos!=I.caretPosition || ap!=I.selectionAnchorPosition || fp!=I.selectionFocusPosition)){
					caretpos=I.caretPosition;
					ap=I.selectionAnchorPosition;
					fp=I.selectionFocusPosition;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a block's text from its parsed name: part type 1 is literal text, type 3 is the
	/// nested block's text or the stored value, type 4 is the nested block's text or nothing. Parts
	/// and values share the same index i.
	/// </summary>
	string blocktotext(int blk){
		string s="";
		List<iscratch._iSu>l=new List<iscratch._iSu>();
		iscratch.iS_parseblockname(INTER.myiS._iSis[blk].name,ref l);
		int i,j;
		j=l.Count;
		for(i=0;i<j;i++){
			switch(l[i].type){
			case 1:
				s+=l[i].str;
				break;
			case 3:
				int t=INTER.myiS._iSis[blk].valuesblock[i];
				if(t==-1){
					s+=INTER.myiS._iSis[blk].values[i];
				}
				else{
					s+=blocktotext(t);
				}
				break;
			case 4:
				int v=INTER.myiS._iSis[blk].valuesblock[i];
				if(v!=-1){
					s+=blocktotext(v);
				}
				break;
			}
		}
		return s;
	}
	
	/// <summary>
	/// At level 0 scans all blocks and emits each chain that starts at a root starter block; at
	/// level&gt;0 emits only the chain from start. Each line is indented by level tabs, after2
	/// bodies go one level deeper, and an ifelse adds "else:" before its after3 body. Example:
	/// starter A with after B, and B.after2 C gives "A\nB\n\tC".
	/// </summary>
	string topython(int level,int start){
		string s="";
		int i=0;
		int j=INTER.myiS._iSis.Count;
		if(level>0){
			i=start;
			j=start+1;
		}
		for(;i<j;i++){
			if(level>0 || (INTER.myiS._iSis[i].before==-1 && INTER.myiS._iSis[i].valueof==-1 && INTER.myiS._iSis[i].type==iscratch.bt.starter)){
				int u=i;
				do{
					if(s.Length>0){
						s+="\n";
					}
					int v;
					for(v=0;v<level;v++){
						s+="\t";
					}
					s+=blocktotext(u);
					if(INTER.myiS._iSis[u].after2!=-1){
						s+="\n";
						s+=topython(level+1,INTER.myiS._iSis[u].after2);
					}
					if(INTER.myiS._iSis[u].type==iscratch.bt.ifelse){
						s+="\n";
						for(v=0;v<level;v++){
							s+="\t";
						}
						s+="else:";
					}
					if(INTER.myiS._iSis[u].after3!=-1){
						s+="\n";
						s+=topython(level+1,INTER.myiS._iSis[u].after3);
					}
					u=INTER.myiS._iSis[u].after;
				}while(u!=-1);
			}
		}
		return s;
	}
	
	public GameObject addavariable;
	public GameObject addavariableokbutton;
	public InputField variablename;
	/// <summary>
	/// The OK button is enabled only for a non-empty name that does not start with a digit and is
	/// not already a variable name.
	/// </summary>
	public void addavariablechanged(){
		if(variablename.text.Length==0 || (variablename.text[0]>='0' && variablename.text[0]<='9')){
			addavariableokbutton.SetActive(false);
		}
		else{
			int j=INTER.myiS._iVis.Count;
			int k;
			for(k=0;k<j;k++){
				if(INTER.myiS._iVis[k].name==variablename.text)
					break;
			}
			if(k==j){
				addavariableokbutton.SetActive(true);
			}
			else{
				addavariableokbutton.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Appends a numeric variable with value 0 and empty string value.
	/// </summary>
	public void addaviableok(){
		addavariable.SetActive(false);
		iscratch._iVi v;
		v.name=variablename.text;
		v.svalue="";
		v.isnum=1;
		v.value=0;
		INTER.myiS._iVis.Add(v);
	}
	public void addaviablecancel(){
		//cancel
		addavariable.SetActive(false);
	}
	
	public GameObject editavariable;
	public GameObject editavariableokbutton;
	public InputField editvariablename;
	public Text oldvariablename;
	public static int postloadprocessrequired;

	/// <summary>
	/// Caret and selection of the input field, saved by FixedUpdate and restored after key presses.
	/// </summary>
	int caretpos;
	int ap;
	int fp;
	/// <summary>
	/// Number of FixedUpdate steps left to restore the caret; pleaseaddstring is applied when it
	/// reaches 0.
	/// </summary>
	int pleaseset;
	string pleaseaddstring;
	/// <summary>
	/// 1 while the pointer is over the on-screen keys.
	/// </summary>
	int over;
	int clicked;
	
	/// <summary>
	/// Same name rules as addavariablechanged, applied to the rename field; an unchanged name also
	/// disables OK.
	/// </summary>
	public void editavariablechanged(){
		if(editvariablename.text.Length==0 || (editvariablename.text[0]>='0' && editvariablename.text[0]<='9')){
			editavariableokbutton.SetActive(false);
		}
		else{
			int j=INTER.myiS._iVis.Count;
			int k;
			for(k=0;k<j;k++){
				if(INTER.myiS._iVis[k].name==editvariablename.text)
					break;
			}
			if(k==j){
				editavariableokbutton.SetActive(true);
			}
			else{
				editavariableokbutton.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Renames the variable, then updates blocks: id equal to 268435456 holds the name in
	/// values[1], larger ids hold it as the block name. If no variable matches, no block is
	/// touched; the palette is flagged for a rebuild.
	/// </summary>
	void iS_renamevariable(ref iscratch._iS iS,string oldname,string newname){
		int i,j;
		j=iS._iVis.Count;
		for(i=0;i<j;i++){
			if(iS._iVis[i].name==oldname){
				iscratch._iVi v=iS._iVis[i];
				v.name=newname;
				iS._iVis[i]=v;
				break;
			}
		}
		if(i==j)
			return;
		j=iS._iSis.Count;
		for(i=0;i<j;i++){
			int id=(int)iS._iSis[i].id;
			if(id==268435456){
				if(iS._iSis[i].values[1]==oldname){
					iS._iSis[i].values[1]=newname;
				}
			}
			if(id>268435456){
				if(iS._iSis[i].name==oldname){
					iscratch._iSi b=iS._iSis[i];
					b.name=newname;
					iS._iSis[i]=b;
				}
			}
		}
		forcepaletteupdate=1;
	}		
	/// <summary>
	/// Removes the variable and deletes every block that refers to it by the same rules as
	/// renaming.
	/// </summary>
	void iS_deletevariable(ref iscratch._iS iS,string name){
		int i,j;
		j=iS._iVis.Count;
		for(i=0;i<j;i++){
			if(iS._iVis[i].name==name){
				iS._iVis.RemoveAt(i);
				break;
			}
		}
		if(i==j)
			return;
		List<uint>tobedeleted=new List<uint>();
		j=iS._iSis.Count;
		for(i=0;i<j;i++){
			int id=(int)iS._iSis[i].id;
			if(id==268435456){
				if(iS._iSis[i].values[1]==name){
					tobedeleted.Add((uint)i);
				}
			}
			if(id>268435456){
				if(iS._iSis[i].name==name){
					tobedeleted.Add((uint)i);
				}
			}
		}
		// Indices were collected in ascending order and are deleted from the last down, so each
		// remaining index is still valid if a deletion shifts later entries.
		j=tobedeleted.Count;
		for(i=j;i>0;i--){
			iscratch.is_deleteblock(ref iS,(int)tobedeleted[i-1]);
		}
	}		
	public void editaviabledelete(){
		editavariable.SetActive(false);
		iS_deletevariable(ref INTER.myiS,oldvariablename.text);
		forcepaletteupdate=1;
	}
	public void editaviableok(){
		editavariable.SetActive(false);
		iS_renamevariable(ref INTER.myiS,oldvariablename.text,editvariablename.text);
	}
	public void editaviablecancel(){
		//cancel
		editavariable.SetActive(false);
	}
	
	public static bool disable;
	
	public GameObject running;
	public GameObject notrunning;
	public GameObject progrunning;
	public GameObject prognotrunning;
	public TMP_InputField pythonprog;
	string lastprog;

	/// <summary>
	/// Runs the per-frame editor logic in this order: run-state indicators, script regeneration,
	/// zoom, deferred editor re-layout, then hover and drag tracking, press handling and release
	/// handling.
	/// </summary>
	void Update () {
		if(talsaromain.globalrun){
			running.SetActive(true);
			notrunning.SetActive(false);
			if(talsaromain.selectedObjects.Count==1){
				progrunning.transform.parent.gameObject.SetActive(true);
				prognotrunning.transform.parent.gameObject.SetActive(true);
				// With one selected object the script is read-only only while that object has a
				// running program; with none or several it is read-only during a global run.
				if(talsaromain.hasruningprogram(talsaromain.selectedObjects[0])>0){
					if(pythonprog)
						pythonprog.readOnly=true;
					progrunning.SetActive(true);
					prognotrunning.SetActive(false);
				}
				else{
					if(pythonprog)
						pythonprog.readOnly=false;
					progrunning.SetActive(false);
					prognotrunning.SetActive(true);
				}
			}
			else{
				if(pythonprog)
					pythonprog.readOnly=true;
				progrunning.transform.parent.gameObject.SetActive(false);
				prognotrunning.transform.parent.gameObject.SetActive(false);
			}
		}
		else{
			if(pythonprog)
				pythonprog.readOnly=false;
			running.SetActive(false);
			notrunning.SetActive(true);
			progrunning.transform.parent.gameObject.SetActive(false);
			prognotrunning.transform.parent.gameObject.SetActive(false);
		}
		
		if(INTER==null)
			return;
		if(changed>0){
			if(pythonprog){
				disablescriptwarning=1;
				// Regenerated text is also kept in lastprog so oncancel can restore it.
				pythonprog.text=topython(0,-1);
				lastprog=pythonprog.text;
			}
			changed=0;
		}
		
		float mouseScroll=disable?0:Input.GetAxis ("Mouse ScrollWheel");

		// Zoom is frozen while an editor is open or the script editor is held.
		if(editing==0 && onpeditor==0){
			float sc=0;
			if(mouseScroll!=0){
				sc+=mouseScroll;
				display.pleaseinvalidate++;
				if(helpzoom) helpzoom.SetActive(false);
			}
			if(!disable && Input.touchCount==2){
				Touch T0;
				Touch T1;
				T0=Input.GetTouch(0);
				T1=Input.GetTouch(1);
				Vector2 T0Start=T0.position - T0.deltaPosition;
				Vector2 T1Start=T1.position - T1.deltaPosition;
				float dstart=(T0Start - T1Start).magnitude;
				float dprev=(T0.position - T1.position).magnitude;
				// Step is the distance between the previous-frame touch positions minus the
				// current distance, /100 and clamped to ±0.1; e.g. 200 to 210 gives -0.1 and a
				// scale change of -0.01.
				float scSpeed=(dstart - dprev) / 100.0f;
				if(scSpeed>0.1)
					scSpeed=0.1f;
				if(scSpeed<-0.1)
					scSpeed=-0.1f;
				sc+=scSpeed;
				display.pleaseinvalidate++;
				if(helpzoom) helpzoom.SetActive(false);
			}
			
			palettescale+=sc/10.0f;
			if(palettescale<0.1)
				palettescale=0.1f;
			if(palettescale>2)
				palettescale=2;
			progscale=palettescale;
		}
		// Counts frames down first; the re-layout runs on the first frame the count is 0.
		if(pleaseupdateeditcount>0)
			pleaseupdateeditcount--;
		else{
			if(pleaseupdateedit==1){
				pleaseupdateedit=0;
				int j=piPis.Count;
				for(int i=0;i<j;i++){
					if(piPis[i].index==editableitem){
						if(piPis[i].iSus.Count>editableitemvaluepos){
							editablecx=(int)((float)piPis[i].iSus[editableitemvaluepos].editcx*palettescale);
							RectTransform tr=uservalinput.GetComponent<RectTransform>();
							tr.sizeDelta=new Vector2(editablecx-10,editablecy-6);
							Rectangle rect=display.screenrect;
							tr.transform.position=new Vector3((float)(editablex+editablecx/2),rect.Height-30*progscale-editabley+6*progscale,0);
						}
					}
				}
			}
			if(pleaseupdateedit==2){
				pleaseupdateedit=0;
				int j=iPisP.Count;
				for(int i=0;i<j;i++){
					if(iPisP[i].index==editableitem){
						if(iPisP[i].iSus.Count>editableitemvaluepos){
							editablecx=(int)((float)iPisP[i].iSus[editableitemvaluepos].editcx*progscale);
							RectTransform tr=uservalinput.GetComponent<RectTransform>();
							int ecx=editablecx-6;
							int ecy=editablecy-10;
							// Program-slot input keeps the same 50x20 minimum as createedit.
							if(ecx<50)
								ecx=50;
							if(ecy<20)
								ecy=20;
							tr.sizeDelta=new Vector2(ecx,ecy);
							Rectangle rect=display.screenrect;
							tr.transform.position=new Vector3((float)(editablex+editablecx/2),rect.Height-30*progscale-editabley+6*progscale,0);
						}
					}
				}
			}
		}
		if(pleaseupdatedropdowncount>0)
			pleaseupdatedropdowncount--;
		else{
			if(pleaseupdatedropdown==1){
				pleaseupdatedropdown=0;
				int j=piPis.Count;
				for(int i=0;i<j;i++){
					if(piPis[i].index==editableitem){
						if(piPis[i].iSus.Count>editableitemvaluepos){
							editablecx=(int)((float)piPis[i].iSus[editableitemvaluepos].editcx*palettescale);
							RectTransform tr=userdropdown.GetComponent<RectTransform>();
							tr.sizeDelta=new Vector2(editablecx-10,editablecy-6);
							Rectangle rect=display.screenrect;
							tr.transform.position=new Vector3((float)(editablex+editablecx/2),rect.Height - 30f * progscale-editabley+6,0);
						}
					}
				}
			}
			if(pleaseupdatedropdown==2){
				pleaseupdatedropdown=0;
				int j=iPisP.Count;
				for(int i=0;i<j;i++){
					if(iPisP[i].index==editableitem){
						if(iPisP[i].iSus.Count>editableitemvaluepos){
							editablecx=(int)((float)iPisP[i].iSus[editableitemvaluepos].editcx*progscale);
							RectTransform tr=userdropdown.GetComponent<RectTransform>();
							tr.sizeDelta=new Vector2(editablecx-10,editablecy-6);
							Rectangle rect=display.screenrect;
							tr.transform.position=new Vector3((float)(editablex+editablecx/2),rect.Height - 30f * progscale-editabley+6,0);
						}
					}
				}
			}
		}
		int mx=(int)(Input.mousePosition.x);
		// Flips y so 0 is the top of the screen, matching the layout coordinates.
		int my=(int)(display.screenrect.Height-Input.mousePosition.y);
		if(disable){
			mx=0;
			my=0;
		}
		if(scrollingpalette!=0 && lbuttondown!=0){
			Rectangle r=display.screenrect;
			// Clamped to 0 and then to maxpalettey minus the screen bottom, in that order.
			offsetscrollpalettey=scrolly-my;
			if(offsetscrollpalettey<0){
				offsetscrollpalettey=0;
			}
			if(offsetscrollpalettey+r.Bottom> maxpalettey){
				offsetscrollpalettey=maxpalettey-r.Bottom;
			}
			display.pleaseinvalidate++;
		}
		else if((scrollingprogx!=0 || scrollingprogy!=0) && lbuttondown!=0){
			Rectangle r=display.screenrect;
			if(scrollingprogy!=0){
				offsetscrollprogy=scrollprogy-my;
				if(offsetscrollprogy<0){
					offsetscrollprogy=0;
				}
				if(offsetscrollprogy+r.Bottom>maxprogy){
					offsetscrollprogy=maxprogy-r.Bottom;
				}
			}
			if(scrollingprogx!=0){
				// Width of the program area, used to keep horizontal scroll within maxprogx.
				int palw=r.Right-display.palw(r.Right);
				offsetscrollprogx=scrollprogx-mx;
				if(offsetscrollprogx<0){
					offsetscrollprogx=0;
				}
				if(offsetscrollprogx+palw>maxprogx){
					offsetscrollprogx=maxprogx-palw;
				}
			}
			display.pleaseinvalidate++;
		}
		else{
		Rectangle paletterect=display.screenrect;
		// Palette width grows with zoom and height shrinks with it before display.palw gives the
		// final width.
		paletterect.Right=(int)(paletterect.Right*palettescale);
		paletterect.Bottom=(int)(paletterect.Bottom/palettescale);
		paletterect.Right=display.palw(paletterect.Right);
		if((mx!=0 || my!=0) && (paletterect.IsPointInRect(new Point(mx,my)) ||curselectedpaletteitem!=-1))
			overpalette=1;
		else
			overpalette=0;
		if(lastoverpalette!=overpalette){
			display.pleaseinvalidate++;
			lastoverpalette=overpalette;
		}
		
		if(INTER.myiS.runing!=0){
		}
		else{
			// Hover and landing results are recomputed every frame; they are left unchanged while
			// the program runs.
			possiblelandingvalueprogitem=-1;
			possiblelandingvalueitem=-1;
			possiblelandingitem=-1;
			possiblelandingitemprog=-1;
			curselectedpalettecat=-1;
			curselectedui=-1;
			if(dragingitem!=-1){
				if(iscratch.iSis[dragingitem].type==iscratch.bt.value){
					int j=iPisP.Count;
					for(int i=0;i<j;i++){
						uint index=iPisP[i].index;
						int k=iPisP[i].iSus.Count;
						for(int l=0;l<k;l++){
							// A dragged value can land only in a free Value slot with no option
							// list whose valuesblock entry is -1, within 100 units either way of
							// the slot.
							if(iPisP[i].iSus[l].type==iscratch.su.Value && iPisP[i].iSus[l].options.Length==0
							&& INTER.myiS._iSis[(int)index].valuesblock.Count>l
							&& INTER.myiS._iSis[(int)index].valuesblock[l]==-1
							){
								int ix=(int)iPisP[i].iSus[l].x;
								int iy=(int)iPisP[i].iSus[l].y;
								if(	 dragx>=ix-100 && dragx<=ix+100
								  && dragy>=iy-100 && dragy<=iy+100){
									possiblelandingvalueitem=(int)index;
									possiblelandingvaluepositem=l;
									possiblelandingitem=dragingitem;
									possiblelandingx=ix-14;
									possiblelandingy=iy;
									// Setting i to j ends the outer loop too, so the first
									// matching slot wins.
									i=j;
									break;
								}
							}
						}
					}
				}
				if(iscratch.iSis[dragingitem].type==iscratch.bt.bvalue){
					int j=iPisP.Count;
					for(int i=0;i<j;i++){
						uint index=iPisP[i].index;
						int k=iPisP[i].iSus.Count;
						for(int l=0;l<k;l++){
							if(iPisP[i].iSus[l].type==iscratch.su.Bvalue 
							&& INTER.myiS._iSis[(int)index].valuesblock.Count>l
							&& INTER.myiS._iSis[(int)index].valuesblock[l]==-1
							){
								int ix=(int)iPisP[i].iSus[l].x;
								int iy=(int)iPisP[i].iSus[l].y;
								if(	 dragx>=ix-100 && dragx<=ix+100
								  && dragy>=iy-100 && dragy<=iy+100){
									possiblelandingvalueitem=(int)index;
									possiblelandingvaluepositem=l;
									possiblelandingitem=dragingitem;
									possiblelandingx=ix-14;
									possiblelandingy=iy;
									i=j;
									break;
								}
							}
						}
					}
				}
				if(   iscratch.iSis[dragingitem].type==iscratch.bt.regular 
				   || iscratch.iSis[dragingitem].type==iscratch.bt.If 
				   || iscratch.iSis[dragingitem].type==iscratch.bt.ifelse
				   || iscratch.iSis[dragingitem].type==iscratch.bt.forever
				   || iscratch.iSis[dragingitem].type==iscratch.bt.loop
				){
					Rectangle rect=display.screenrect;
					int j=iPisP.Count;
					for(int i=0;i<j;i++){
						uint index=iPisP[i].index;
						// For an ifelse with an empty else branch, area 3 is tested before areas 1
						// and 2, and each break stops the whole scan at the first hit.
						if(INTER.myiS._iSis[(int)index].type==iscratch.bt.ifelse){
							if(INTER.myiS._iSis[(int)index].after3==-1){
								{
									int ix=iPisP[i].x;
									int iy=iPisP[i].area3y;
									// Program items are laid out relative to the palette edge, so
									// the palette width is removed from the drag x here.
									if(	 dragx-display.palw(rect.Right)>=ix-100 && dragx-display.palw(rect.Right)<=ix+100
									     && dragy>=iy-100 && dragy<=iy+100){
										possiblelandingbeforeitem=(int)index;
										possiblelandingitem=dragingitem;
										possiblelandingitemarea=3;
										possiblelandingx=ix;
										possiblelandingy=iy;
										break;
									}
								}
							}
						}
						if(   INTER.myiS._iSis[(int)index].type==iscratch.bt.starter
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.regular
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.loop
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.If
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.ifelse){
							if(INTER.myiS._iSis[(int)index].after==-1){
								int ix=iPisP[i].x;
								// Area 1 sits 17 units above the bottom of the target block.
								int iy=iPisP[i].y + iPisP[i].cy - 17;
								if(	 dragx-display.palw(rect.Right)>=ix-100 && dragx-display.palw(rect.Right)<=ix+100
								  && dragy>=iy-100 && dragy<=iy+100){
									possiblelandingbeforeitem=(int)index;
									possiblelandingitem=dragingitem;
									possiblelandingitemarea=1;
									possiblelandingx=ix;
									possiblelandingy=iy;
									break;
								}
							}
						}
						if(   INTER.myiS._iSis[(int)index].type==iscratch.bt.If
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.ifelse
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.forever
							|| INTER.myiS._iSis[(int)index].type==iscratch.bt.loop){
							if(INTER.myiS._iSis[(int)index].after2==-1){
								int ix=iPisP[i].x;
								int iy=iPisP[i].area2y;
								if(	 dragx-display.palw(rect.Right)>=ix-100 && dragx-display.palw(rect.Right)<=ix+100
								  && dragy>=iy-100 && dragy<=iy+100){
									possiblelandingbeforeitem=(int)index;
									possiblelandingitem=dragingitem;
									possiblelandingitemarea=2;
									possiblelandingx=ix;
									possiblelandingy=iy;
									break;
								}
							}
						}
					}
				}
				int vx=(int)(mx/palettescale);
				int vy=(int)(my/palettescale);
				// New position = start + pointer travel since the press, in palette-scaled units;
				// redraw only when it changes.
				if(dragx!=dragxstart+(vx-dragmousex) || dragy!=dragystart+(vy-dragmousey)){
					dragx=dragxstart+(vx-dragmousex);
					dragy=dragystart+(vy-dragmousey);
					display.pleaseinvalidate++;
				}
			}
			else if(movingitem!=-1){
				
				if(INTER.myiS._iSis[movingitem].type==iscratch.bt.value){
					Rectangle rect=display.screenrect;
					int j=iPisP.Count;
					for(int i=0;i<j;i++){
						uint index=iPisP[i].index;
						// A value block cannot land in its own slots.
						if(movingitem!=index){
						int k=iPisP[i].iSus.Count;
						for(int l=0;l<k;l++){
							if(iPisP[i].iSus[l].type==iscratch.su.Value && iPisP[i].iSus[l].options.Length==0
							&& INTER.myiS._iSis[(int)index].valuesblock.Count>l
							&& INTER.myiS._iSis[(int)index].valuesblock[l]==-1
							){
								// Slot positions are shifted by the scroll offset divided by
								// progscale to match movex/movey.
								int ix=(int)(iPisP[i].iSus[l].x + (int)(offsetscrollprogx/progscale));
								int iy=(int)(iPisP[i].iSus[l].y + (int)(offsetscrollprogy/progscale));
								if(	 movex+display.palw(rect.Right)>=ix-100 && movex+display.palw(rect.Right)<=ix+100
								  && movey>=iy-100 && movey<=iy+100){
									possiblelandingvalueprogitem=(int)index;
									possiblelandingvaluepositem=l;
									possiblelandingitem=movingitem;
									possiblelandingxprog=ix-14;
									possiblelandingyprog=iy;
									i=j;
									break;
								}
							}
						}
						}
					}
				}
				if(INTER.myiS._iSis[movingitem].type==iscratch.bt.bvalue){
					Rectangle rect=display.screenrect;
					int j=iPisP.Count;
					for(int i=0;i<j;i++){
						uint index=iPisP[i].index;
						if(movingitem!=index){
						int k=iPisP[i].iSus.Count;
						for(int l=0;l<k;l++){
							if(iPisP[i].iSus[l].type==iscratch.su.Bvalue 
							&& INTER.myiS._iSis[(int)index].valuesblock.Count>l
							&& INTER.myiS._iSis[(int)index].valuesblock[l]==-1
							){
								int ix=(int)(iPisP[i].iSus[l].x + (int)(offsetscrollprogx/progscale));
								int iy=(int)(iPisP[i].iSus[l].y + (int)(offsetscrollprogy/progscale));
								if(	 movex+display.palw(rect.Right)>=ix-100 && movex+display.palw(rect.Right)<=ix+100
								  && movey>=iy-100 && movey<=iy+100){
									possiblelandingvalueprogitem=(int)index;
									possiblelandingvaluepositem=l;
									possiblelandingitem=movingitem;
									possiblelandingxprog=ix-14;
									possiblelandingyprog=iy;
									i=j;
									break;
								}
							}
						}
						}
					}
				}
				if(   INTER.myiS._iSis[movingitem].type==iscratch.bt.regular 
					   || INTER.myiS._iSis[movingitem].type==iscratch.bt.If 
					   || INTER.myiS._iSis[movingitem].type==iscratch.bt.ifelse
					   || INTER.myiS._iSis[movingitem].type==iscratch.bt.forever
					   || INTER.myiS._iSis[movingitem].type==iscratch.bt.loop
				){
					int j=iPisP.Count;
					for(int i=0;i<j;i++){
						uint index=iPisP[i].index;
						// A statement block cannot land anywhere in its own stack, but it may land
						// back in the link it already occupies.
						if(!issamefamily(movingitem,(int)index)){
						if(		 INTER.myiS._iSis[(int)index].type==iscratch.bt.starter
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.regular
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.loop
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.If
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.ifelse){
							if(INTER.myiS._iSis[(int)index].after==-1 || INTER.myiS._iSis[(int)index].after==movingitem){
								int ix=iPisP[i].x + (int)(offsetscrollprogx/progscale);
								int iy=iPisP[i].y + iPisP[i].cy - 17 + (int)(offsetscrollprogy/progscale);
								if(	 movex>=ix-100 && movex<=ix+100
								  && movey>=iy-100 && movey<=iy+100){
									possiblelandingitemarea=1;
									possiblelandingbeforeitemprog=(int)index;
									possiblelandingitemprog=movingitem;
									possiblelandingxprog=ix;
									possiblelandingyprog=iy;
									break;
								}
							}
						}
						if(		 INTER.myiS._iSis[(int)index].type==iscratch.bt.If
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.ifelse
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.forever
							  || INTER.myiS._iSis[(int)index].type==iscratch.bt.loop){
							if(INTER.myiS._iSis[(int)index].after2==-1 || INTER.myiS._iSis[(int)index].after2==movingitem){
								int ix=iPisP[i].x + (int)(offsetscrollprogx/progscale);
								int iy=iPisP[i].area2y + (int)(offsetscrollprogy/progscale);
								if(	 movex>=ix-100 && movex<=ix+100
								  && movey>=iy-100 && movey<=iy+100){
									possiblelandingbeforeitemprog=(int)index;
									possiblelandingitemprog=movingitem;
									possiblelandingitemarea=2;
									possiblelandingx=ix;
									possiblelandingy=iy;
									break;
								}
							}
						}
						if(INTER.myiS._iSis[(int)index].type==iscratch.bt.ifelse){
							if(INTER.myiS._iSis[(int)index].after3==-1 || INTER.myiS._iSis[(int)index].after3==movingitem){
								int ix=iPisP[i].x + (int)(offsetscrollprogx/progscale);
								int iy=iPisP[i].area3y + (int)(offsetscrollprogy/progscale);
								if(	 movex>=ix-100 && movex<=ix+100
								  && movey>=iy-100 && movey<=iy+100){
									possiblelandingbeforeitemprog=(int)index;
									possiblelandingitemprog=movingitem;
									possiblelandingitemarea=3;
									possiblelandingx=ix;
									possiblelandingy=iy;
									break;
								}
							}
						}
						}
					}
				}
				int vx=(int)(mx/progscale);
				int vy=(int)(my/progscale);
				if(movex!=movexstart+(vx-movemousex) || movey!=moveystart+(vy-movemousey)){
					movex=movexstart+(vx-movemousex);
					movey=moveystart+(vy-movemousey);
					display.pleaseinvalidate++;
				}
			}
			else{
			
			Rectangle r=display.screenrect;
			float x=mx;
			float y=my;
			x/=palettescale;
			y/=palettescale;
		
	
			int i=0;
			int j=iscratch._iScs.Count;
			
			// Categories are hit-tested around their centre (±cx/2, ±cy); categories and UI items
			// are only tested while the pointer is over the palette.
			if((int)x<display.palw(r.Right)){
				for(i=0;i<j;i++){
					if(x>=iscratch._iScs[i].x-iscratch._iScs[i].cx/2 && x<=iscratch._iScs[i].x+iscratch._iScs[i].cx/2
					   && (y>=iscratch._iScs[i].y-(int)iscratch._iScs[i].cy && y<=iscratch._iScs[i].y+(int)iscratch._iScs[i].cy)){
						curselectedpalettecat=i;
						break;
					}
				}
				j=iUis.Count;
				for(i=0;i<j;i++){
					if(x>=iUis[i].x && x<=iUis[i].x+iUis[i].cx && y>=iUis[i].y && y<=iUis[i].y+iUis[i].cy){
						curselectedui=i;
						break;
					}
				}
			}
			j=piPis.Count;
			int old=curselectedpaletteitem;
			curselectedpaletteitem=-1;
			G++;
			// A palette item stays selectable outside the palette if one was selected last frame.
			if((int)x<display.palw(r.Right) || old!=-1){
				for(i=0;i<j;i++){
					if(x>=piPis[i].x && x<=piPis[i].x+piPis[i].cx
					   && (y>=piPis[i].y && y<=piPis[i].y+piPis[i].cy)){
						curselectedpaletteitem=(int)piPis[i].index;
						G++;
						break;
					}
				}
			}
			if(lbuttondown!=0){
				
			}
			else{
			if(curselectedpaletteitem!=old){
				display.pleaseinvalidate++;
			}
			
			if(curselectedpaletteitem!=-1){
				editable=0;
				// i is still the index where the loop above stopped, i.e. the hovered palette
				// item.
				for(int k=0;k<piPis[i].iSus.Count;k++){
					int ex=piPis[i].iSus[k].editx;
					int ey=piPis[i].iSus[k].edity;
					int ecx=(int)piPis[i].iSus[k].editcx;
					int ecy=(int)piPis[i].iSus[k].editcy;
					if(piPis[i].iSus[k].type==iscratch.su.Value){
						if(x>=ex && x<=ex+ecx && y>=ey && y<=ey+ecy){
							iseditor.editablex=(int)(ex*palettescale);
							iseditor.editabley=(int)(ey*palettescale);
							iseditor.editablecx=(int)(ecx*palettescale);
							iseditor.editablecy=(int)(ecy*palettescale);
							iseditor.editableitem=(int)piPis[i].index;
							iseditor.editableitemvaluepos=k;
							iseditor.editable=1;
						}
					}
				}
			}
			else{
				if(editing==0){
					int oldprog=curselectedprogitem;
					curselectedprogitem=-1;
					j=iPisP.Count;
					x-=display.palw(r.Right);
					int tmplevel=-2;
					int tmpvalue=-2;
					int tmpi=-1;
					for(i=0;i<j;i++){
						// Overlapping items resolve to the deepest enclosedlevel, then the highest
						// valueoflevel; e.g. a value block inside a statement at the same
						// enclosedlevel wins because its valueoflevel is higher.
						if(x>=iPisP[i].x && x<=iPisP[i].x+iPisP[i].cx
							&& (y>=iPisP[i].y && y<=iPisP[i].y+iPisP[i].cy)){
							int index=(int)iPisP[i].index;
							if(index>=0 && index<INTER.myiS._iSis.Count){
							if(INTER.myiS._iSis[index].enclosedlevel>tmplevel){
								tmplevel=INTER.myiS._iSis[index].enclosedlevel;
								curselectedprogitem=index;
								tmpi=i;
							}
							else if(INTER.myiS._iSis[index].enclosedlevel==tmplevel){
								if(INTER.myiS._iSis[index].valueoflevel>tmpvalue){
									tmpvalue=INTER.myiS._iSis[index].valueoflevel;
									curselectedprogitem=index;
									tmpi=i;
								}
							}
							}
						}
					}
					i=tmpi;
					if(curselectedprogitem!=oldprog){
						display.pleaseinvalidate++;
					}
					if(curselectedprogitem!=-1){
						editable=0;
						for(int k=0;k<iPisP[i].iSus.Count;k++){
							int idx=(int)iPisP[i].index;
							int ex=iPisP[i].iSus[k].editx;
							int ey=iPisP[i].iSus[k].edity;
							int ecx=(int)iPisP[i].iSus[k].editcx;
							int ecy=(int)iPisP[i].iSus[k].editcy;
							// Only Value slots with no block plugged in can be edited.
							if(iPisP[i].iSus[k].type==iscratch.su.Value && INTER.myiS._iSis[idx].valuesblock.Count>k && INTER.myiS._iSis[idx].valuesblock[k]==-1){
								if(x+display.palw(r.Right)>=ex && x+display.palw(r.Right)<=ex+ecx && (y>=ey && y<=ey+ecy)){
									editablex=(int)(ex*progscale);
									editabley=(int)(ey*progscale);
									editablecx=(int)(ecx*progscale);
									editablecy=(int)(ecy*progscale);
									editableitem=idx;
									editableitemvaluepos=k;
									editable=2;
								}
							}
						}
					}
				}
				if(curselectedpaletteitem!=old){
					display.pleaseinvalidate++;
				}
			}
			}
			}
		}//runing
		}//if mousein application
		// A press with nothing hovered starts scrolling; otherwise it starts a palette drag or a
		// program move.
		if(!disable && Input.GetMouseButtonDown(0)){
			lbuttondown=1;
			if(curselectedui==-1 && curselectedpaletteitem==-1 && curselectedprogitem==-1 && curselectedpalettecat==-1 && movingitem==-1 && dragingitem==-1 && editing==0 && onpeditor==0){
					Rectangle r=display.screenrect;
					if(overpalette!=0){
						// The leftmost seventh of the palette does not start palette scrolling.
						if(mx>=display.palw(r.Right)/7){
							scrolly=my+offsetscrollpalettey;
							scrollingpalette=1;
							goto painting;
						}
					}
					else{
						if(canscrollprogx!=0){
							scrollprogx=mx+offsetscrollprogx;
							scrollingprogx=1;
						}
						if(canscrollprogy!=0){
							scrollprogy=my+offsetscrollprogy;
							scrollingprogy=1;
						}
						if(canscrollprogx!=0 || canscrollprogy!=0){
							goto painting;
						}
						
					}
			}
			if(INTER.myiS.runing!=0) goto painting;
			if(editing!=0 && over==0){
				if(editing!=4 && editing!=1)
					closeedit(1);
			}
			else{
				if(curselectedpaletteitem!=-1){
					editable=0;
				}
				if(editable==0){
					if(curselectedpaletteitem!=-1){
						int j=piPis.Count;
						int i;
						for(i=0;i<j;i++){
							if(piPis[i].index==curselectedpaletteitem)
								break;
						}
						if(i<j){
							dragingitem=curselectedpaletteitem;
							curselectedpaletteitem=-1;
							dragxstart=piPis[i].x;
							dragystart=piPis[i].y;
							dragmousex=(int)(mx/palettescale);
							dragmousey=(int)(my/palettescale);
							dragx=dragxstart;
							dragy=dragystart;
						}
					}
					else if(curselectedprogitem!=-1){
						if(helpmoveblock) helpmoveblock.SetActive(false);
						Rectangle r=display.screenrect;
						movingitem=curselectedprogitem;
						iscratch._iSi I=INTER.myiS._iSis[movingitem];
						// The moved block is hidden in its stored place while it follows the
						// pointer.
						I.dontdraw=1;
						INTER.myiS._iSis[movingitem]=I;
						movexstart=INTER.myiS._iSis[curselectedprogitem].x;
						// Value blocks store x without the palette offset, so it is subtracted to
						// match the move coordinates.
						if(INTER.myiS._iSis[curselectedprogitem].valueof!=-1){
							movexstart-=display.palw(r.Right);
						}
						moveystart=INTER.myiS._iSis[curselectedprogitem].y;
						movemousex=(int)(mx/progscale);
						movemousey=(int)(my/progscale);
						movex=movexstart;
						movey=moveystart;
					}
				}
			}
		}
painting:			
		if(!disable && Input.GetMouseButtonUp(0)){
			display.pleaseinvalidate++;
			
			lbuttondown=0;
			if(scrollingpalette!=0){
				scrollingpalette=0;
			}
			else if(scrollingprogx!=0 || scrollingprogy!=0){
				scrollingprogx=0;
				scrollingprogy=0;
			}
			else{
			
			if(INTER.myiS.runing!=0) goto done;
			// A release over an editable slot opens its editor rather than acting as a drop.
			if(editable!=0 && editing==0 && onpeditor==0){
				createedit(false);
			}
			else{
				if(editing==4){
					// The dropdown stays open while the pointer is on its scrollbar.
					if(!uservalinput.transform.parent.GetComponent<userinput>().overdropdownscrollbar){
						userdropdown.SetActive(false);
						editing=0;
					}
				}
				if(curselectedpalettecat!=-1){
					iseditor.offsetscrollpalettey=0;
					iseditor.curcat=curselectedpalettecat+1;
					display.pleaseinvalidate++;
				}
				else if(curselectedui!=-1){
					if(iUis[curselectedui].id==4096){
						variablename.text="";
						addavariableokbutton.SetActive(false);
						addavariable.SetActive(true);
					}
					// Ids above 4096 map to variables starting at 0: id 4097 edits _iVis[0], 4098
					// edits _iVis[1].
					if(iUis[curselectedui].id>4096){
						editvariablename.text=INTER.myiS._iVis[iUis[curselectedui].id-4096-1].name;
						oldvariablename.text=editvariablename.text;
						editavariableokbutton.SetActive(false);
						editavariable.SetActive(true);
					}
				}
				else{
				
					if(dragingitem!=-1){
						INTER.myiS.modified=1;
						Rectangle r=display.screenrect;
						// A palette drag creates a block only when released to the right of the
						// palette and below the top edge; otherwise it is dropped.
						if(dragx>=display.palw(r.Right) && dragy>=0){
						//add the block
							addblocktoprog(dragingitem);
							int i=INTER.myiS._iSis.Count - 1;
						
							//update the parent
							if(possiblelandingvalueitem!=-1){	
								iscratch._iSi I=INTER.myiS._iSis[i];
								I.valueof=possiblelandingvalueitem;
								I.posvalueof=possiblelandingvaluepositem;
								I.valueoflevel=INTER.myiS._iSis[possiblelandingvalueitem].valueoflevel+1;
								INTER.myiS._iSis[i]=I;
								// Both sides of a link are written: the child's valueof/posvalueof
								// and the parent's slot entry.
								INTER.myiS._iSis[possiblelandingvalueitem].valuesblock[possiblelandingvaluepositem]=i;
							}
							else
							if(possiblelandingitem!=-1){
								if(possiblelandingitemarea==1){
									iscratch._iSi I=INTER.myiS._iSis[i];
									I.before=possiblelandingbeforeitem;
									I.enclosedlevel=INTER.myiS._iSis[possiblelandingbeforeitem].enclosedlevel;
									I.beforearea=1;
									INTER.myiS._iSis[i]=I;
									iscratch._iSi p=INTER.myiS._iSis[possiblelandingbeforeitem];
									p.after=i;
									INTER.myiS._iSis[possiblelandingbeforeitem]=p;
								}
								else if(possiblelandingitemarea==2){
									iscratch._iSi I=INTER.myiS._iSis[i];
									I.before=possiblelandingbeforeitem;
									I.beforearea=2;
									I.enclosedlevel=INTER.myiS._iSis[possiblelandingbeforeitem].enclosedlevel + 1;
									INTER.myiS._iSis[i]=I;
									iscratch._iSi p=INTER.myiS._iSis[possiblelandingbeforeitem];
									p.after2=i;
									INTER.myiS._iSis[possiblelandingbeforeitem]=p;
								}
								else if(possiblelandingitemarea==3){
									iscratch._iSi I=INTER.myiS._iSis[i];
									I.before=possiblelandingbeforeitem;
									I.beforearea=3;
									I.enclosedlevel=INTER.myiS._iSis[possiblelandingbeforeitem].enclosedlevel + 1;
									INTER.myiS._iSis[i]=I;
									iscratch._iSi p=INTER.myiS._iSis[possiblelandingbeforeitem];
									p.after3=i;
									INTER.myiS._iSis[possiblelandingbeforeitem]=p;
								}
							}
							iscratch._iSi pc=INTER.myiS._iSis[i];
							// Converts the drop point to program coordinates by adding scroll (in
							// unscaled units) and removing the palette width.
							pc.x=dragx+(int)(offsetscrollprogx/progscale)-display.palw(r.Right);
							pc.y=dragy+(int)(offsetscrollprogy/progscale);
							INTER.myiS._iSis[i]=pc;
							// Levels are rebuilt for the whole program after every add.
							updatealldeeplevels();
						}
						dragingitem=-1;
					}
					if(movingitem!=-1){
						INTER.myiS.modified=1;
						Rectangle r=display.screenrect;
						// Dragging a block left of the program area deletes its subtree.
						if(movex<0){//delete
							recursivedelete(movingitem);
							int i,j;
							j=tobedeleted.Count;
							for(i=0;i<j;i++){
								int movingitem=tobedeleted[i];
								// After each deletion, later entries greater than the deleted
								// index are lowered by one, which keeps them valid if
								// is_deleteblock removes that entry from the list. E.g. [5,2,7]:
								// deleting 5 makes it [5,2,6], deleting 2 makes it [5,2,5].
								for(int k=i+1;k<j;k++){
									if(tobedeleted[k]>movingitem)
										tobedeleted[k]--;
								}
	
								iscratch.is_deleteblock(ref INTER.myiS,movingitem);
								changed++;
							}
							tobedeleted.Clear();
							movingitem=-1;
						}
						else{
						if(movex>=0 && movey>=0){
							changed++;
							int valueof;
							valueof=INTER.myiS._iSis[movingitem].valueof;
							if(valueof!=-1){
								int posvalueof=INTER.myiS._iSis[movingitem].posvalueof;
								// A moved value block first frees the slot it was plugged into.
								INTER.myiS._iSis[valueof].valuesblock[posvalueof]=-1;
							}
							iscratch._iSi moved=INTER.myiS._iSis[movingitem];
							moved.valueoflevel=-1;
							INTER.myiS._iSis[movingitem]=moved;
							updatealldeeplevels();
							moved.valueof=-1;
							INTER.myiS._iSis[movingitem]=moved;
							if(possiblelandingvalueprogitem!=-1){
								moved.valueof=possiblelandingvalueprogitem;
								moved.posvalueof=possiblelandingvaluepositem;
								moved.valueoflevel=INTER.myiS._iSis[possiblelandingvalueprogitem].valueoflevel+1;
								INTER.myiS._iSis[movingitem]=moved;
								INTER.myiS._iSis[possiblelandingvalueprogitem].valuesblock[possiblelandingvaluepositem]=movingitem;
							}
							else
							if(possiblelandingitemprog!=-1){
								//if block before bind to something procceed to unbind
								if(INTER.myiS._iSis[movingitem].before!=-1){
									// beforearea says which of the old parent's links held the
									// block, so only that link is cleared.
									if(INTER.myiS._iSis[movingitem].beforearea==1){
										iscratch._iSi B=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
										B.after=-1;
										INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=B;
									}
									else if(INTER.myiS._iSis[movingitem].beforearea==2){
										iscratch._iSi B=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
										B.after2=-1;
										INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=B;
									}
									else{
										iscratch._iSi B=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
										B.after3=-1;
										INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=B;
									}
								}
								
								// Attaches under the target; area 1 is the following block, 2 the
								// first body, 3 the else body.
								if(possiblelandingitemarea==1){
									iscratch._iSi B=INTER.myiS._iSis[movingitem];
									B.before=possiblelandingbeforeitemprog;
									B.enclosedlevel=INTER.myiS._iSis[possiblelandingbeforeitemprog].enclosedlevel;
									B.beforearea=1;
									INTER.myiS._iSis[movingitem]=B;
									iscratch._iSi P=INTER.myiS._iSis[possiblelandingbeforeitemprog];
									P.after=movingitem;
									INTER.myiS._iSis[possiblelandingbeforeitemprog]=P;
								}
								else if(possiblelandingitemarea==2){
									iscratch._iSi B=INTER.myiS._iSis[movingitem];
									B.before=possiblelandingbeforeitemprog;
									B.enclosedlevel=INTER.myiS._iSis[possiblelandingbeforeitemprog].enclosedlevel;
									B.beforearea=2;
									INTER.myiS._iSis[movingitem]=B;
									iscratch._iSi P=INTER.myiS._iSis[possiblelandingbeforeitemprog];
									P.after2=movingitem;
									INTER.myiS._iSis[possiblelandingbeforeitemprog]=P;
								}
								else{
									iscratch._iSi B=INTER.myiS._iSis[movingitem];
									B.before=possiblelandingbeforeitemprog;
									B.enclosedlevel=INTER.myiS._iSis[possiblelandingbeforeitemprog].enclosedlevel;
									B.beforearea=3;
									INTER.myiS._iSis[movingitem]=B;
									iscratch._iSi P=INTER.myiS._iSis[possiblelandingbeforeitemprog];
									P.after3=movingitem;
									INTER.myiS._iSis[possiblelandingbeforeitemprog]=P;
								}
							}
							else{
								//if block before bind to something procceed to unbind
								if(INTER.myiS._iSis[movingitem].before!=-1){
									if(INTER.myiS._iSis[movingitem].beforearea==1){
										iscratch._iSi B=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
										B.after=-1;
										INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=B;
									}
									else if(INTER.myiS._iSis[movingitem].beforearea==2){
										iscratch._iSi B=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
										B.after2=-1;
										INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=B;
									}
									else{
										iscratch._iSi B=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
										B.after3=-1;
										INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=B;
									}
									iscratch._iSi M=INTER.myiS._iSis[movingitem];
									M.before=-1;
									M.beforearea=0;
									M.enclosedlevel=-1;
									INTER.myiS._iSis[movingitem]=M;
								}								
							}
							{
							iscratch._iSi B=INTER.myiS._iSis[movingitem];
							B.x=movex;
							B.y=movey;
							INTER.myiS._iSis[movingitem]=B;
							// Levels are recomputed after the new position and links are stored.
							updatealldeeplevels();
							}
						}
						{
						iscratch._iSi B=INTER.myiS._iSis[movingitem];
						B.dontdraw=0;
						INTER.myiS._iSis[movingitem]=B;
						movingitem=-1;
						}
						}
					}
				}
			}
			}
			done:;
		}
		// If the button was released without Update seeing it, any drag or move is abandoned.
		if(dragingitem!=-1||movingitem!=-1){
			if(!(Input.GetMouseButton (0))){
			dragingitem=-1;
			movingitem=-1;
			}
		}
	}
	
	/// <summary>
	/// Clears the console and starts the block program unless in script-only mode.
	/// </summary>
	public void run(){
		if(sconsole)
			sconsole.text="";
		if(completion.complistison){
			completion.hidew();
		}
		if(progmode!=1){
			if(INTER.myiS.runing!=1){
				INTER.myiS.runing=1;
			}
		}
	}
	
	public void stop(){
		INTER.myiS.runing=0;
	}
	
	public TMP_InputField console;
	static TMP_InputField sconsole;
	/// <summary>
	/// 1 while the pointer is held on the script editor; blocks zoom and new value editors.
	/// </summary>
	int onpeditor;
	
	/// <summary>
	/// Writes len1*len2/2 characters of s as two bytes each, low byte first, e.g. 'I' (0x0049)
	/// becomes 49 00. Returns len2, which callers pass as 1 and check for 1.
	/// </summary>
	static int fwrite(string s,int len1,int len2,ref List<byte> f){
		for(int a=0;a<len1*len2/2;a++){
			ushort b=s[a];
			f.Add((byte)(b&0xff));
			f.Add((byte)(b>>8));
		}
		return len2;
	}
	/// <summary>
	/// Reverse of the string fwrite: reads len1*len2/2 characters as byte pairs from f at pos and
	/// advances pos. Reading past the end of f throws rather than returning an error.
	/// </summary>
	static int fread(ref string s,int len1,int len2,List<byte> f,ref int pos){
		s="";
		for(int a=0;a<len1*len2/2;a++){
			ushort b=f[pos++];
			b|=(ushort)(f[pos++]<<8);
			s+=((char)b).ToString();
		}
		return len2;
	}
	/// <summary>
	/// Length-prefixed string: a 4-byte count of characters, then two bytes per character.
	/// </summary>
	static int writestring(ref List<byte> f,string s){
		uint i=(uint)s.Length;
		int j=fwrite(i,4,1,ref f);
		if(j<0)
			return j;
		if(i!=0){
			j=fwrite(s,s.Length*2,1,ref f);
			if(j<0)
				return j;
		}
		return 0;
	}
	static int readstring(List<byte> f,ref int pos,ref string s){
		uint i=0;
		int j=fread(ref i,4,1,f,ref pos);
		if(j<0)
			return j;
		if(i!=0){
			j=fread(ref s,(int)i*2,1,f,ref pos);
			if(j<0)
				return j;
		}
		return 0;
	}
	/// <summary>
	/// Four bytes of u in BitConverter's machine byte order; the int overloads do the same.
	/// </summary>
	static int fwrite(uint u,int len1,int len2,ref List<byte>f){
		byte[]b=new byte[4];
		b=BitConverter.GetBytes(u);
		for(int i=0;i<4;i++){
			f.Add(b[i]);
		}
		return len2;
	}

	static int fread(ref uint u,int len1,int len2,List<byte>f,ref int pos){
		byte[]b=new byte[4];
		for(int i=0;i<4;i++){
			b[i]=f[pos++];
		}
		u=BitConverter.ToUInt32(b,0);
		return len2;
	}
	static int fread(ref int u,int len1,int len2,List<byte>f,ref int pos){
		byte[]b=new byte[4];
		for(int i=0;i<4;i++){
			b[i]=f[pos++];
		}
		u=BitConverter.ToInt32(b,0);
		return len2;
	}
	static int fwrite(int u,int len1,int len2,ref List<byte>f){
		byte[]b=new byte[4];
		b=BitConverter.GetBytes(u);
		for(int i=0;i<4;i++){
			f.Add(b[i]);
		}
		return len2;
	}
	/// <summary>
	/// Serialises the program as header "ISCRATCH" (16 bytes), version, variable count, block
	/// count, variable names, then per block its id, optional name and appearance fields, links,
	/// position and values with their block slots. The bytes are returned as lowercase hex, two
	/// digits per byte. Returns 0, or a negative code for the step that failed.
	/// </summary>
	public static int iS_save(ref iscratch._iS iS,ref string sout){
		List<byte>f=new List<byte>();
		if(fwrite("ISCRATCH",16,1,ref f)!=1){
			return -2;
		}
		uint iversion=FILEVERSION;
		if(fwrite(iversion,4,1,ref f)!=1){
			return -3;
		}
		int ivs=iS._iVis==null?0:iS._iVis.Count;
		int iss=iS._iSis==null?0:iS._iSis.Count;
		if(fwrite(ivs,4,1,ref f)!=1){
			return -4;
		}
		if(fwrite(iss,4,1,ref f)!=1){
			return -5;
		}
		int i;
		for(i=0;i<ivs;i++){
			if(writestring(ref f,iS._iVis[i].name)<0){
				return -6;
			}
		}
		for(i=0;i<iss;i++){
			List<iscratch._iSu>l=new List<iscratch._iSu>();
			iscratch.iS_parseblockname(iS._iSis[i].name,ref l);
			if(FILEVERSION<101){
				if(writestring(ref f,iS._iSis[i].name)<0){
					return -7;
				}
			}
			if(fwrite(iS._iSis[i].id,4,1,ref f)!=1){
				return -8;
			}
			int isstockedindatabase=1;
			if(FILEVERSION>=102){
				// Blocks with ids at or above 268435456 also store their name and appearance
				// fields, since iS_load only looks up lower ids in iscratch.iSis.
				if(iS._iSis[i].id>=268435456){
					if(writestring(ref f,iS._iSis[i].name)<0){
						return -108;
					}
					isstockedindatabase=0;
				}
			}
			if(FILEVERSION<101 || isstockedindatabase==0){
				if(fwrite(iS._iSis[i].pcolor,4,1,ref f)!=1){
					return -9;
				}
				if(fwrite(iS._iSis[i].fcolor,4,1,ref f)!=1){
					return -10;
				}
				if(fwrite(iS._iSis[i].type,4,1,ref f)!=1){
					return -11;
				}
				if(fwrite(iS._iSis[i].cat,4,1,ref f)!=1){
					return -12;
				}				
			}
			if(fwrite(iS._iSis[i].before,4,1,ref f)!=1){
				return -13;
			}
			if(fwrite(iS._iSis[i].beforearea,4,1,ref f)!=1){
				return -14;
			}
			if(fwrite(iS._iSis[i].after,4,1,ref f)!=1){
				return -15;
			}
			if(fwrite(iS._iSis[i].after2,4,1,ref f)!=1){
				return -16;
			}
			if(fwrite(iS._iSis[i].after3,4,1,ref f)!=1){
				return -17;
			}
			if(fwrite(iS._iSis[i].valueof,4,1,ref f)!=1){
				return -18;
			}
			if(fwrite(iS._iSis[i].posvalueof,4,1,ref f)!=1){
				return -19;
			}
			if(fwrite(iS._iSis[i].x,4,1,ref f)!=1){
				return -20;
			}
			if(fwrite(iS._iSis[i].y,4,1,ref f)!=1){
				return -21;
			}
			
			int j=iS._iSis[i].values.Count;
			if(fwrite(j,4,1,ref f)!=1){
				return -22;
			}
			for(int k=0;k<j;k++){
				if(writestring(ref f,iS._iSis[i].values[k])<0){
					return -23;
				}
				if(fwrite(iS._iSis[i].valuesblock[k],4,1,ref f)!=1){
					return -24;
				}
			}
		}
		
		// Each byte becomes two hex digits, e.g. 10 gives "0a", so the string is twice the byte
		// count.
		sout="";
		for(i=0;(i<f.Count);i++){
			sout+=f[i].ToString("x2");
		}
		return 0;
	}
	
	/// <summary>
	/// For each option slot whose value is not among the current options, flips language.newlang
	/// between "fr" and "en", rebuilds the blocks through talsaromain.initblockandcats(o), and maps
	/// the value from the other language's option list to the same position in the current list.
	/// The language and blocks are restored afterwards. Nothing is done when o is null.
	/// </summary>
	public static void iS_fixoptions(ref iscratch._iS iS,GameObject o){
		for(int i=0;i<iS._iSis.Count;i++){
			List<iscratch._iSu>l=new List<iscratch._iSu>();
			iscratch.iS_parseblockname(iS._iSis[i].name,ref l);
			for(int j=0;j<l.Count;j++){
				if(l[j].options!=null && l[j].options.Length>0){
					if(iS._iSis[i].values.Count>j && iS._iSis[i].values[j]!=null && iS._iSis[i].values[j].Length>0){
						string[]options=l[j].options.Split(new char[]{';'});
						int k;
						for(k=0;k<options.Length;k++){
							if(options[k]==iS._iSis[i].values[j])
								break;
						}
						if(k==options.Length){
							//search the name of the block the ask translation to the other langage
							if(o){
								int idt=-1;
								for(int m=0;m<iscratch.iSis.Count;m++){
									if(iscratch.iSis[m].id==iS._iSis[i].id){
										idt=m;
										break;
									}
								}
								if(idt>=0){
									string iblockname=iscratch.iSis[idt].name;
									string oldlangage=language.newlang;
									if(language.newlang=="fr"){
										language.newlang="en";
									}
									else{
										language.newlang="fr";
									}
									talsaromain.initblockandcats(o);
									string currentname=iscratch.iSis[idt].name;
									List<iscratch._iSu>l2=new List<iscratch._iSu>();
									iscratch.iS_parseblockname(currentname,ref l2);
									List<iscratch._iSu>l1=new List<iscratch._iSu>();
									iscratch.iS_parseblockname(iblockname,ref l1);
									// Both parsed names must have the same part count before
									// option positions are compared.
									if(l2.Count==l1.Count && l2.Count>j && l2[j].options!=null && l2[j].options.Length>0){
										string[]options2=l2[j].options.Split(new char[]{';'});
										string[]options1=l1[j].options.Split(new char[]{';'});
										for(int n=0;n<options2.Length;n++){
											if(options2[n]==iS._iSis[i].values[j]){
												iS._iSis[i].values[j]=options1[n];
											}
										}
									}
									//put back the langage back
									language.newlang=oldlangage;
									talsaromain.initblockandcats(o);
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Parses a hex string from iS_save and appends variables and blocks to iS; its lists are not
	/// cleared here, and blocks already read stay appended when a later step returns a negative
	/// code. Increments changed so Update regenerates the script text.
	/// </summary>
	public static int iS_load(GameObject o,ref iscratch._iS iS,string sin){
		if(o){
			talsaromain.initblockandcats(o);
		}
		iseditor.changed++;
		int pos=0;
		List<byte>f=new List<byte>();
		int i;
		// Two hex characters per byte; an odd last character is ignored.
		for(i=0;i<sin.Length/2;i++){
			Byte b=System.Convert.ToByte(sin.Substring(i*2,2),16);
			f.Add(b);
		}
		string s="";
		iscratch._iVi v=default;
		iscratch._iSi bl=default;
		if(fread(ref s,16,1,f,ref pos)!=1)
			return -2;
		if(s!="ISCRATCH")
			return -3;
		uint iversion=0;
		if(fread(ref iversion,4,1,f,ref pos)!=1)
			return -4;
		uint ivs=0;
		uint iss=0;
		if(fread(ref ivs,4,1,f,ref pos)!=1)
			return -5;
		if(fread(ref iss,4,1,f,ref pos)!=1)
			return -6;
		// Loaded variables start numeric with value 0.
		for(uint j=0;j<ivs;j++){
			v.name="";
			if(readstring(f,ref pos,ref v.name)<0){
				return -7;
			}
			v.svalue="";
			v.isnum=1;
			v.value=0;
			iS._iVis.Add(v);
		}
		// Every field gets a default before reading, so fields not in the file get the same values
		// on each block.
		for(uint j=0;j<iss;j++){
			bl.id=0;
			bl.name="";
			bl.pcolor=0;
			bl.fcolor=0;
			bl.type=0;
			bl.cat=-1;
			bl.before=-1;
			bl.beforearea=0;
			bl.after=-1;
			bl.after2=-1;
			bl.after3=-1;
			bl.valueof=-1;
			bl.posvalueof=-1;
			bl.x=0;
			bl.y=0;
			bl.values=new List<string>();
			bl.valuesblock=new List<int>();
			bl.valueoflevel=-1;
			bl.enclosedlevel=-1;
			bl.cx=0;
			bl.cy=0;
			bl.area2x=0;
			bl.area2y=0;
			bl.area3x=0;
			bl.area3y=0;
			bl.dontdraw=0;
			bl.preview=0;
			bl.stat=0;
			bl.next=0;
			bl.time=bl.curtime=0;
			bl.pcvalues=new List<double>();
			bl.isnum=new List<int>();
			bl.pccvalues=new List<int>();
			bl.varindex=new List<int>();
			bl.obj=null;
			bl.extradata=0;
			bl.extrastatus=0;
			// Version 100 and below store the full name; newer files rely on the id.
			if(iversion>=101){}else{
				if(readstring(f,ref pos,ref bl.name)<0){
					return -8;
				}
			}
			if(fread(ref bl.id,4,1,f,ref pos)!=1){
				return -9;
			}
			int isstockedindatabase=1;
			if(iversion>=102){
				if(bl.id>=268435456){
					isstockedindatabase=0;
					if(readstring(f,ref pos,ref bl.name)<0){
						return -108;
					}
				}
			}
			// Known ids take name, colours, type and category from iscratch.iSis; an unknown id
			// leaves defaults and sets postloadprocessrequired to 10.
			if(iversion>=101 && isstockedindatabase==1){
				int k=0;
				for(;k<iscratch.iSis.Count;k++){
					if(iscratch.iSis[k].id==bl.id)
						break;
				}
				if(k!=iscratch.iSis.Count){
					bl.name=iscratch.iSis[k].name;
					bl.pcolor=iscratch.iSis[k].pcolor;
					bl.fcolor=iscratch.iSis[k].fcolor;
					bl.type=iscratch.iSis[k].type;
					bl.cat=iscratch.iSis[k].cat;
				}
				else{
					postloadprocessrequired=10;
				}
			}
			else{
				if(fread(ref bl.pcolor,4,1,f,ref pos)!=1){
					return -10;
				}
				if(fread(ref bl.fcolor,4,1,f,ref pos)!=1){
					return -11;
				}
				if(fread(ref bl.type,4,1,f,ref pos)!=1){
					return -12;
				}
				if(fread(ref bl.cat,4,1,f,ref pos)!=1){
					return -13;
				}
			}
			if(fread(ref bl.before,4,1,f,ref pos)!=1){
				return -14;
			}
			if(fread(ref bl.beforearea,4,1,f,ref pos)!=1){
				return -15;
			}
			if(fread(ref bl.after,4,1,f,ref pos)!=1){
				return -16;
			}
			if(fread(ref bl.after2,4,1,f,ref pos)!=1){
				return -17;
			}
			if(fread(ref bl.after3,4,1,f,ref pos)!=1){
				return -18;
			}
			if(fread(ref bl.valueof,4,1,f,ref pos)!=1){
				return -19;
			}
			if(fread(ref bl.posvalueof,4,1,f,ref pos)!=1){
				return -20;
			}
			if(fread(ref bl.x,4,1,f,ref pos)!=1){
				return -21;
			}
			if(fread(ref bl.y,4,1,f,ref pos)!=1){
				return -22;
			}
			int l0=0;
			if(fread(ref l0,4,1,f,ref pos)!=1){
				return -23;
			}
			// Each value is read with its plugged block index, so values and valuesblock stay the
			// same length.
			for(int l=0;l<l0;l++){
				string go="";
				if(readstring(f,ref pos,ref go)<0){
					return -24;
				}
				bl.values.Add(go);
				int toadd=0;
				if(fread(ref toadd,4,1,f,ref pos)!=1){
					return -25;
				}
				bl.valuesblock.Add(toadd);
			}
			bl.lastdebuginfos="";
			iS._iSis.Add(bl);
		}
		return 0;
	}
	
	/// <summary>
	/// On-screen key press: refocuses the input and queues T; FixedUpdate restores the caret for
	/// two steps and then applies T.
	/// </summary>
	public void OnB(string T){
		uservalinput.GetComponentInChildren<InputField>().ActivateInputField();
		pleaseaddstring=T;
		pleaseset=2;
		clicked=1;
	}
	public void OnOver(){
		over=1;
	}
	public void OnEndOver(){
		over=0;
	}
	/// <summary>
	/// Line count is newlines plus one, so "" counts as 1 and "a\nb\n" counts as 3.
	/// </summary>
	static int howmanylines(string s){
		int i=1;
		int j=0;
		do{
			j=s.IndexOf('\n');
			if(j>=0){
				i++;
				s=s.Substring(j+1);
			}
		}while(j>=0);
		return i;
	}
	
	/// <summary>
	/// Drops everything up to and including the first newline; a string without one is unchanged.
	/// </summary>
	static void supfirstline(ref string s){
		int j=s.IndexOf('\n');
		if(j>=0)
			s=s.Substring(j+1);
	}
	
	/// <summary>
	/// Most lines cout leaves in the console.
	/// </summary>
	static int maxline=4;
	
	/// <summary>
	/// Appends s and then removes leading lines until maxline remain, e.g. 6 lines lose the first
	/// 2; does nothing before init has stored the console.
	/// </summary>
	public static void cout(string s){
		if(!sconsole)
			return;
		sconsole.text+=s;
		int maxl=howmanylines(sconsole.text);
		for(int m=maxline;m<maxl;m++){
			s=sconsole.text;
			supfirstline(ref s);
			sconsole.text=s;
		}
	}
	public void ondownpeditor(){
		onpeditor=1;
	}
	public void onuppeditor(){
		onpeditor=0;
	}
}
