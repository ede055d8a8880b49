/*
 * Drives a motorized hinge-joint wheel attached to a parent rigidbody, and exposes it to the
 * editor, to block programs and to Python scripts. Start registers lifecycle handlers with the
 * msubsystem. The first Update that finds a substub on the root object hooks the programming and
 * UI handlers. Block runs (externcycle) and Python calls (Apply) both store a power from -100 to
 * 100 in gm, which sim turns into the hinge motor's target velocity. Most programming handlers
 * return early when usemotor is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;
public class subbasicwheel : MonoBehaviour, IFunction {
  public bool usemotor;
  public msubsystem mbs;
  public GameObject root;
  public msystem M;
  /// <summary>
  /// Id of the block this wheel registered in getscratchblockandcats; externcycle acts only on this
  /// id.
  /// </summary>
  int scratchblockid;
  /// <summary>
  /// Current power in percent, clamped to -100..100 where it comes from a program, and reset to 0
  /// by play, stop and simnoprog.
  /// </summary>
  int gm;
  Machine machine;
  string fname;
  string fname2;
  /// <summary>
  /// Set to 1 in Start; Update keeps looking up substub on the root until one is found, then counts
  /// this down to 0 and links the handlers once.
  /// </summary>
  int pleaselinktostub;
  substub sbs;

  public Scrollbar scm;
  public Text tm;
  public float maxspeed=360f;
  public float maxtorque=1f;

  /// <summary>
  /// Editable properties for the editor, each naming a component type, a property on it, and French
  /// and English labels.
  /// </summary>
  props.prop[] props=new props.prop[]{
new props.prop(){type=typeof(misubdevice),propertyname="subdevicename",name_fr="Nom",name_en="Name",prefabindex=3,linkedpropindex=-1},
new props.prop(){type=typeof(msubsystem),propertyname="visibility",name_fr="Visible",name_en="Visible",prefabindex=2,special=0,linkedpropindex=0},
new props.prop(){type=typeof(Transform),propertyname="localPosition",name_fr="Position (m)",name_en="Position (m)",prefabindex=0,linkedpropindex=-1},
new props.prop(){type=typeof(Transform),propertyname="localRotation",name_fr="Rotation (degrés)",name_en="Rotation (degrees)",prefabindex=0,linkedpropindex=-1},
new props.prop(){type=typeof(Transform),propertyname="localScale",name_fr="Echelle",name_en="Scale",prefabindex=0,special=1,linkedpropindex=3},
new props.prop(){type=typeof(Transform),propertyname="localScale",name_fr="Dimension (m)",name_en="Size (m)",prefabindex=0,special=3,linkedpropindex=2},
new props.prop(){type=typeof(Rigidbody),propertyname="mass",name_fr="Masse (kg)",name_en="Mass (kg)",prefabindex=1,special=0,linkedpropindex=-1},
new props.prop(){type=typeof(subbasicwheel),propertyname="usemotor",name_fr="Motorisé",name_en="Use motor",prefabindex=2,linkedpropindex=-1},
new props.prop(){type=typeof(subbasicwheel),propertyname="maxspeed",name_fr="Vitesse maximale (degrés/s)",name_en="Maximum speed (degrees/s)",prefabindex=1,linkedpropindex=-1},
new props.prop(){type=typeof(subbasicwheel),propertyname="maxtorque",name_fr="Couple net global (N)",name_en="Torque (N)",prefabindex=1,linkedpropindex=-1},
};

  props.prop[] getprops(){
  return props;
  }

 
/// <summary>
/// Reads the joint's motor settings into the fields; refresh writes them back the other way.
/// </summary>
void initialize(){
HingeJoint rb=GetComponent<HingeJoint>();

  if(rb){
usemotor  =rb.useMotor;
JointMotor mt=rb.motor;
maxtorque=mt.force;
maxspeed=mt.targetVelocity;
}
}

 void refresh() {
HingeJoint rb=GetComponent<HingeJoint>();

  if(rb){
rb.useMotor=usemotor;
// JointMotor is a struct returned by value, so a copy is edited and then assigned back to the
// joint.
JointMotor mt=rb.motor;
mt.force=maxtorque;
mt.targetVelocity=maxspeed;
rb.motor=mt;
}

}


  void play()
  {
  gm=0;
HingeJoint rb=GetComponent<HingeJoint>();

  if(rb){
  Vector3 anchor=rb.anchor;

// The anchor is set to a shifted value and then back to the saved one, so its final value is
// unchanged.
rb.anchor= new Vector3(
 rb.anchor.x,
 rb.anchor.y+10,
 rb.anchor.z
 );
 rb.anchor=anchor;


    JointMotor mt=rb.motor;
    mt.targetVelocity = 0;
    rb.motor = mt;


    // Clears any leftover linear and angular motion of the wheel before the run.
    Rigidbody rb2=GetComponent<Rigidbody>();

    if(rb2)
    {
    rb2.velocity=new Vector3(0,0,0);
    rb2.angularVelocity=new Vector3(0,0,0);
    }

    }

// Re-applies usemotor, force and target velocity from the fields, so the motor target ends at
// maxspeed rather than the 0 written above.
refresh();

  }

  void stop()
  {
HingeJoint rb=GetComponent<HingeJoint>();

  if(rb){
    JointMotor mt=rb.motor;
    rb.motor = mt;
    mt.targetVelocity = maxspeed;
    rb.motor = mt;
}
  gm=0;

  }

  void coldstart()
  {
  MeshFilter MF=GetComponent<MeshFilter>();
  MeshCollider MC=GetComponent<MeshCollider>();
  if(MF && MC)
  {
  MC.sharedMesh=MF.mesh;
  }
  HingeJoint rb=GetComponent<HingeJoint>();

  if(rb){
    // Joins the hinge to the parent's rigidbody; spawned checks that this rigidbody exists before
    // calling here.
    rb.connectedBody=transform.parent.gameObject.GetComponent<Rigidbody>();
    }

  }

  int spawned(out string error)
  {
    // A wheel needs a parent with a Rigidbody to hinge on; without one, spawning fails with -1 and
    // a translated message.
    if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
    {
        error = language.gettranslation("Une roue doit avoir un objet parent");
        return -1;
    }

coldstart();
    error="";
  return 0;
  }

 void externcycle(interpretor INTER,uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
  {
if(!usemotor) return;
    if(id==scratchblockid)
    {
      if(next!=-1) tobeactivated=next;
      // Evaluates the block's input and truncates it to int; for example, 150 becomes 100 and -30
      // stays -30.
      int val=(int)INTER.computevalue(ref piS,(uint)(count),1);
     if(val>100) val=100;
     if(val<-100) val=-100;
      gm=val;
      // The entry is copied out, its status is reset through the interpreter, and it is written
      // back into the array.
      iscratch._iSi ci=piS._iSis[count];
      INTER.setstat(ref ci.stat,0);
 piS._iSis[count]=ci;
    }


  }

  void getscratchblockandcats(ref int blkids,ref string cats,ref string blks)
  {


// Without a motor the wheel offers no block, and the subsystem's ios is cleared.
if(!usemotor) {
  msubsystem E=GetComponent<msubsystem>();
      if (E)
    {
     E.ios=null;
   }
return;
}
misubdevice E2=GetComponent<misubdevice>();

  if(blks.Length>0) blks+="\r\n";
 // The block id is written in hexadecimal; for example, id 10 is written as "a".
 blks+="regular#2#"+blkids.ToString("x")+"#";
 blks+=language.gettranslation("Défini la puissance du moteur");
 if(E2!=null && E2.subdevicename!=null && E2.subdevicename.Length>0)
 {
if(E2.subdevicename!="")
{
blks+=" "+language.gettranslation("pour")+" ";
blks+=talsaromain.tolanguagespecific2(E2.subdevicename);}
}
 blks+=" "+language.gettranslation("à")+" {V:100}%";
 blks+="#f06080#f0bfff";

  // Records the id and advances the shared counter so the next device gets a new id.
  scratchblockid=blkids;
  blkids++;

  }


   void getstartprog(ref string startprog,string devicename)
  {
  if(!usemotor) return;

  startprog+="# "+devicename+".";
misubdevice E=GetComponent<misubdevice>();

 if(E!=null && E.subdevicename!=null && E.subdevicename.Length>0)
 {

// The subdevice name is converted with the language switched to English and then restored, so the
// Python name does not depend on the UI language.
string el=language.newlang;
 // French is not supported
    language.newlang="en";
 startprog+=substub.nametopythonclass(talsaromain.tolanguagespecific2(E.subdevicename));
    language.newlang=el; 
    startprog+=".";
 }

   startprog+="setpower";
    if (language.newlang=="fr")
    {
    startprog+="(<puissance (de -100 à 100)>)\n" ;
  }
  else
  {
    startprog +="(<power (from -100 to 100)>)\n" ;
  }

  }


   void addpfunctions(ref Machine _machine,string devicename)
  {
  if(!usemotor) return;
  // Builds two names for the same call. fname, such as devicename_Name_setpower, is the key this
  // object is registered under in the Python environment. fname2, such as
  // devicename.Name.setpower, is the dotted form. Without a subdevice name, the middle part is
  // left out. Apply and getrkeywords rely on these being set here first.
  fname="";
  fname2="";
  machine=_machine;


misubdevice E=GetComponent<misubdevice>();

 if(E!=null && E.subdevicename!=null && E.subdevicename.Length>0)
 {
string el=language.newlang;
    // French is not supported
    language.newlang="en";
 fname+=substub.nametopythonclass(talsaromain.tolanguagespecific2(E.subdevicename));
    language.newlang=el; 
    fname2=fname;
 fname+="_";
fname2+=".";
}

 fname+="setpower";
 fname2+="setpower";

   fname=devicename+"_"+fname;
    fname2=devicename+"."+fname2;


    machine.environment.SetValue(fname,this);

  }


   void importloaded(int pos)
   {
    // Only slot 0 exists; Apply rejects calls while it is still 0.
    _importloaded[pos]= 1;
   }

  void getpwords(ref string[] pwords,string devicename)
    {

  if(!usemotor) return;
      string s = devicename+".";
misubdevice E=GetComponent<misubdevice>();

 if(E!=null && E.subdevicename!=null && E.subdevicename.Length>0)
 {
string el=language.newlang;
    // French is not supported
    language.newlang="en";
 s+=substub.nametopythonclass(talsaromain.tolanguagespecific2(E.subdevicename));
    language.newlang=el; 
s+=".";
}

s+="setpower"; 

   // Adds two entries: a sample call with 100, and a signature with a help line in the current UI
   // language.
   System.Array.Resize<string>(ref pwords, pwords.Length + 2);
     pwords[pwords.Length-2] = s+"(100)";
    if (language.newlang=="fr")
    {
     pwords[pwords.Length-1] += s+"(<puissance (de -100 à 100)>)"+"\n"+"Paramètre: défini la puissance du moteur entre -100 et 100";
    }
    else
    {
      pwords[pwords.Length-1] = s+"(<power (from -100 to 100)>)\n"+"Argument: set the motor power from -100 to 100";
    }
 }
void getrkeywords(ref ipython.keyword[] rkeywords,string devicename)
    {
  if(!usemotor) return;

      // Pairs the dotted name (o) with the registered underscore name (n), both left by
      // addpfunctions.
      System.Array.Resize<ipython.keyword>(ref rkeywords, rkeywords.Length + 1);
      rkeywords[rkeywords.Length-1].o = fname2;
      rkeywords[rkeywords.Length-1].n = fname;

    }

public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
if(!usemotor) return null;
    if (_importloaded[0]==0 )
    {
       throw new TypeError("no module imported for "+fname);
    }

    if (name == fname)
    {
      if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0))
      {
        throw new TypeError(fname+" expect 1 argument");
      }
      // The argument is parsed from its string form. Text that does not parse leaves 0, and a
      // value such as 55.9 is truncated to 55 before clamping.
      float d=0;
      float.TryParse(arguments[0].ToString(),out d);
         int val=(int)d;
      if(val>100) val=100;
      if(val<-100) val=-100;
      gm=val;
    }
    return null;
  }


  void Start()
  {
    landsdef land=GetComponent<landsdef>();
    if(land) land.componentstobesaved=componentstobesaved;

  // Walks up to the topmost ancestor, where substub and msystem are looked up.
  root=gameObject;
   while(root.transform.parent!=null) root=root.transform.parent.gameObject; 

   for(int i=0;i<props.Length;i++) props[i].go=gameObject;

    if(mbs)
    {
    mbs._externspawned+=spawned;
    mbs._externcoldstart+=coldstart;
    mbs._externgetprops+=getprops;
    mbs._externplay+=play;
    mbs._externstop+=stop;
    mbs._externrefresh+=refresh;
    mbs._externinitialize+=initialize;
   }
  pleaselinktostub=1;
  }


 void simnoprog()
  {
      gm=0; 
  }


 void sim()
  {
    HingeJoint rb=GetComponent<HingeJoint>();

  if(rb){
    rb.useMotor=usemotor;

JointMotor mt=rb.motor;
mt.force=maxtorque;
// Converts percent to degrees per second: gm 50 with maxspeed 360 gives 180.
mt.targetVelocity = gm*maxspeed/100; 
rb.motor=mt;
    }
  }

 void fromuis()
{
 HingeJoint rb=GetComponent<HingeJoint>();
JointMotor mt=rb.motor;
// Maps the slider's 0..1 range linearly to -maxspeed..maxspeed; 0.75 with maxspeed 360 gives 180.
mt.targetVelocity=(scm.value-0.5f)*2*maxspeed;
rb.motor=mt;

}

void touis()
{
 HingeJoint rb=GetComponent<HingeJoint>();
    

  if(rb!=null )
  {

    // Shows the target as a percent of maxspeed, so 180 of 360 shows 50%. A zero maxspeed shows
    // empty text instead of dividing.
    if(maxspeed==0)
    tm.text="";
    else
   tm.text=((int)(100*rb.motor.targetVelocity/maxspeed)).ToString()+"%";
  }

}


void touis2() // Must be called as touis so slider value is changed by code
{
scm.enabled=true;
HingeJoint rb=GetComponent<HingeJoint>();

  if(rb)
  {
    // Simplifies to 0.5 + target/(2*maxspeed), the inverse of fromuis, so 180 of 360 sets 0.75.
    // The slider is enabled only while it is being written.
    if(!(maxspeed==0)) scm.value=1-(0.5f-rb.motor.targetVelocity/(maxspeed*2));
  }
  scm.enabled=false;
}

void setmanu()
{
  scm.enabled=true;
}

void setauto()
{
  scm.enabled=false;
}

  // Update is called once per frame
  void Update()
  {
   if(pleaselinktostub>0) // Avoid Start order setting problem
   {
   // the pleaselinktostub thing is necessary because the substub Start may be called after the current Start
    sbs=root.GetComponent<substub>();
    M=root.GetComponent<msystem>();
    if(sbs &&(--pleaselinktostub==0))
    {
      sbs.sgetscratchblockandcats+=getscratchblockandcats;
      sbs.sexterncycle+=externcycle;
      sbs.sexternsimnoprog+=simnoprog;
      sbs.sexternsim+=sim;
      sbs.sgetstartprog+=getstartprog;
      sbs.saddpfunctions+=addpfunctions;
      sbs.simportloaded+=importloaded;
      sbs.sgetpwords+=getpwords;
      sbs.sgetrkeywords+=getrkeywords;
      sbs.sexterntouis+=touis;
      sbs.sexterntouis2+=touis2;
      sbs.sexternfromuis+=fromuis;
      sbs.ssetauto+=setauto;
      sbs.ssetmanu+=setmanu;
    }
   }
}

/// <summary>
/// Slot 0 flags whether the module has been imported.
/// </summary>
private int[] _importloaded=new int [1]; // This array will receive the global information from the core


 /// <summary>
 /// Components listed for saving; Start hands this list to landsdef.
 /// </summary>
 static System.Type[] componentstobesaved={typeof(midevice),typeof(misubdevice),
 typeof(msubsystem),
 typeof(Transform),typeof(Rigidbody),
  typeof(HingeJoint),
typeof(MeshFilter),typeof(MeshCollider)};


}
