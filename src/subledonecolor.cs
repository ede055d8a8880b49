/*
 * Drives an LED that Scratch blocks, Python calls or a UI toggle can switch, showing ledcolor or
 * black on its renderer and on an optional volumetric beam. Start subscribes the msubsystem
 * lifecycle callbacks and finds the hierarchy's root. A later Update subscribes the block,
 * program, Python and UI hooks to the substub on that root. Two consecutive block ids (on, off)
 * are reserved and matched in externcycle. Python calls arrive through Apply under a
 * device-qualified name, and the stat flag carries the on/off state to sim and touis2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VLB;
using RLD;
using PythonSharp;
using PythonSharp.Exceptions;
using PythonSharp.Language;

public class subledonecolor : MonoBehaviour, IFunction
{
    public msubsystem mbs=null;
    public GameObject root=null;
    public Color32 ledcolor;
    public bool stat=false;
    /// <summary>
    /// First of the two ids reserved in getscratchblockandcats: this id turns the LED on and the
    /// next one turns it off.
    /// </summary>
    private int scratchblockid;
    private PythonSharp.Machine machine;
    private string fname;
    private string fname2;
    /// <summary>
    /// Index 0 is set to 1 by importloaded; until then Apply throws, so Python calls fail until the
    /// module is imported.
    /// </summary>
    private int[] _importloaded=new int[1];
    /// <summary>
    /// Set to 1 in Start and decremented in Update, so the substub hooks are subscribed on the
    /// first Update that finds a substub.
    /// </summary>
    private int pleaselinktostub;
    public Renderer led;
    public VolumetricLightBeam vl;
    public Toggle TG;

    props.prop[] props = new props.prop[]
    {
		new props.prop{ type=typeof(misubdevice), propertyname="subdevicename",  name_fr = "Nom", name_en = "Name", prefabindex=3, linkedpropindex=-1},
		new props.prop{ type=typeof(msubsystem), propertyname="visibility",  name_fr = "Visible", name_en = "Visible", prefabindex=2, special=0, linkedpropindex=0},
		new props.prop{ type=typeof(Transform) , propertyname="localPosition",  name_fr = "Position (m)", name_en = "Position (m)", prefabindex=0, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform), propertyname="localRotation",  name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex=0, linkedpropindex=-1},
		new props.prop{ type=typeof(Transform), propertyname="localScale",  name_fr = "Echelle", name_en = "Scale", prefabindex=0, special=1, linkedpropindex=3},
		new props.prop{ type=typeof(Transform), propertyname="localScale",  name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex=0, special=3, linkedpropindex=2},
		new props.prop{ type=typeof(subledonecolor), propertyname="ledcolor",  name_fr = "Couleur", name_en = "Color", prefabindex=6, special=0, linkedpropindex=0},
    };

    private static System.Type[] componentstobesaved = new System.Type[]
    {
        typeof(midevice),typeof(misubdevice),typeof(msubsystem),typeof(Transform), typeof(MeshFilter), typeof(MeshCollider), typeof(subledonecolor)
    };

    private props.prop[] getprops()
    {
        return props;
    }

    void initialize()
    {
        // Forces ledcolor to full opacity, so any alpha below 255 is displayed as 255.
        if(ledcolor.a!=255) ledcolor.a=255;
        if(vl) vl.color=Color.black;
        led.material.SetColor("_EmissionColor", Color.black);
        led.material.SetColor("_Color",Color.black);
        // With exactly two children, the second one is destroyed; other child counts leave the
        // hierarchy as it is.
        if(gameObject.transform.childCount==2)
        {
            GameObject.Destroy(gameObject.transform.GetChild(1).gameObject);
        }
    }

    void refresh()
    {
        if(vl) vl.color=ledcolor;

        led.material.SetColor("_Color",ledcolor);
        led.material.SetColor("_EmissionColor", ledcolor);
    }

    void play()
    {
        stat=false;
        refresh();
    }

    void stop()
    {
        stat=false;
        if(vl) vl.color=Color.black;

        led.material.SetColor("_EmissionColor", Color.black);
        led.material.SetColor("_Color",Color.black);
    }

    void coldstart()
    {
    }

    int spawned(out string error)
    {
        // The parent must carry a Rigidbody, so an LED can only be spawned onto a physical body.
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>()==null)
        {
            error = language.gettranslation("Une led doit avoir un objet parent"); 
            return -1;
        }
        coldstart();
        error="";
        return 0;
    }

    void externcycle(interpretor INTER,uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
    {
        // Both branches accept the block and hand control to next unless next is -1. The entry at
        // count is read into a local, passed by ref to INTER.setstat with 0, then stored back.
        if(id==scratchblockid)
        {
            if(next!=-1) tobeactivated=next;
            stat=true;
            iscratch._iSi _iSi=piS._iSis[count];
            INTER.setstat(ref _iSi.stat,0);
            piS._iSis[count]=_iSi;
        }
        if(id==(scratchblockid+1))
        {
            if(next!=-1) tobeactivated=next;
            stat=false;
            iscratch._iSi _iSi=piS._iSis[count];
            INTER.setstat(ref _iSi.stat,0);
            piS._iSis[count]=_iSi;
        }
    }


    void getscratchblockandcats(ref int blkids,ref string cats,ref string blks)
    {
        misubdevice mis=GetComponent<misubdevice>();
        // Each block is one line starting with regular#2#, then the hex id, the label and two
        // colors, with lines joined by CRLF. Example: with blkids 26 the on block gets id 1a and
        // the off block 1b.
        if(blks.Length>0) blks=blks+"\r\n";
        blks=blks+"regular#2#"+blkids.ToString("x")+"#";
        blks=blks+language.gettranslation("Allume")+" ";
        // The label is the translated verb plus the subdevice name when one is set; otherwise it
        // ends with a trailing space.
        if(mis!=null && mis.subdevicename!=null && mis.subdevicename.Length>0)
        {
            if(mis.subdevicename!="") 
            {
                blks=blks+talsaromain.tolanguagespecific2(mis.subdevicename);
            }
        }
        blks=blks+"#f06080#f0bfff";

        if(blks.Length>0) blks=blks+"\r\n";
        blks=blks+"regular#2#"+(blkids+1).ToString("x")+"#";
        blks=blks+language.gettranslation("Eteint")+" ";
        if(mis!=null && mis.subdevicename!=null && mis.subdevicename.Length>0)
        {
            if(mis.subdevicename!="") 
            {
                blks=blks+talsaromain.tolanguagespecific2(mis.subdevicename);
            }
        }
        blks=blks+"#f06080#f0bfff";

        // Stores the first id and advances the shared counter by two, so the next device starts
        // after this pair.
        scratchblockid=blkids;
        blkids=blkids+2;
    }

    

    void getstartprog(ref string startprog,string devicename)
    {
        // Appends a commented example call of the form device.subname.turnlight(...), leaving out
        // the subname part when no subdevice name is set.
        startprog=startprog+"# " + devicename+".";

        misubdevice mis=GetComponent<misubdevice>();
        if(mis!=null && mis.subdevicename!=null && mis.subdevicename.Length>0)
        {
            // language.newlang is switched to en around the class-name conversion and restored
            // afterwards.
            string savelang=language.newlang;
            language.newlang="en";
            startprog=startprog+substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
            language.newlang=savelang;
            startprog=startprog+".";
        }
        
        startprog=startprog+"turnlight"+"(<stat (true or false)>)\n";
    }

    void addpfunctions(ref PythonSharp.Machine _machine ,string devicename)
    {
        // fname is the underscore form (device_sub_turnlight) and fname2 the dotted form
        // (device.sub.turnlight). getrkeywords pairs the two, and Apply matches calls against
        // fname.
        fname="";
        fname2="";
        machine=_machine;
        misubdevice mis=GetComponent<misubdevice>();
        if(mis!=null && mis.subdevicename!=null && mis.subdevicename.Length>0)
        {
            string savelang=language.newlang;
            language.newlang="en";
            fname=fname+substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
            language.newlang=savelang;
            fname2=fname;
            fname=fname+"_";
            fname2=fname2+".";
        }
        
        fname=fname+"turnlight";
        fname2=fname2+"turnlight";

        fname=devicename+"_"+fname;
        fname2=devicename+"."+fname2;

        // Stores this object, an IFunction, in the machine environment under fname.
        machine.environment.SetValue(fname, this);
    }

    void importloaded(int pos)
    {
        _importloaded[pos]=1;
    }

    void getpwords(ref string[] pwords,string devicename)
    {
        string fname="";
        fname=fname+devicename; 
        fname=fname+".";
        misubdevice mis=GetComponent<misubdevice>();
        if(mis!=null && mis.subdevicename!=null && mis.subdevicename.Length>0)
        {
            string savelang=language.newlang;
            language.newlang="en";
            fname=fname+substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
            language.newlang=savelang;
            fname=fname+".";
        }
        fname=fname+"turnlight";
        // Grows pwords by two entries: an example call with true, and a usage line with help text
        // in French or English.
        System.Array.Resize(ref pwords,pwords.Length+2);
        pwords[pwords.Length-2]=fname+"(true)";
        if(language.newlang=="fr")
        {
            pwords[pwords.Length-1]=pwords[pwords.Length-1]+fname+"(<état (true ou false)>)"+"\nParamètre: défini l'état allumé ou éteint";
        }
        else
        {
            pwords[pwords.Length-1]=fname+"(<stat (true or false)>)"+"\nArgument: set light on or off";
        }
    }

    void getrkeywords(ref ipython.keyword[] rkeywords,string devicename)
    {
        // Adds one keyword pairing the dotted name (o) with the underscore name (n), using the
        // values addpfunctions set.
        System.Array.Resize(ref rkeywords,rkeywords.Length+1);
        rkeywords[rkeywords.Length-1].o=fname2;
        rkeywords[rkeywords.Length-1].n=fname;
    }

    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        // Any call made before importloaded has run throws TypeError, whatever the name.
        if(_importloaded[0]==0)
        {
            throw new TypeError("no module imported for "+fname);
        }

        if(name==fname)
        {
            if(arguments==null || arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0))
            {
                throw new TypeError(fname + " expect 1 argument");
            }

            bool stat2=false;
            // The argument is parsed from its string form, case-insensitively. Anything
            // bool.TryParse rejects, such as 1 or on, leaves stat2 false and turns the LED off;
            // True and true both give true.
            bool.TryParse(arguments[0].ToString(),out stat2);
            stat=stat2;
            
        }

        return null;
    }

    // Start is called before the first frame update
    void Start()
    {
        landsdef lscript=GetComponent<landsdef>();
        if(lscript) lscript.componentstobesaved=componentstobesaved;
        // Walks up to the topmost ancestor, where Update later looks for the substub.
        root=gameObject;
        while(root.transform.parent!=null)
        {
           root=root.transform.parent.gameObject;
        }
        for(int i=0;i<props.Length;i++) props[i].go = this.gameObject;
        if (mbs)
        {
            mbs._externspawned += spawned;
            mbs._externcoldstart += coldstart;
            mbs._externgetprops += getprops;
            mbs._externplay += play;
            mbs._externstop += stop;
            mbs._externrefresh+=refresh;
            mbs._externinitialize+=initialize;
        }
        pleaselinktostub=1;
    }

    void simnoprog()
    {
        stat=false;
    }

    /// <summary>
    /// Applies stat to the visuals: black when off, ledcolor when on, set on the beam if present
    /// and on both color and emission of the material.
    /// </summary>
    void sim()
    {
        if(!stat)
        {
            if(vl) vl.color=Color.black;
            led.material.SetColor("_Color",Color.black);
            led.material.SetColor("_EmissionColor", Color.black);
        }
        else
        {
            if(vl) vl.color=ledcolor;
            led.material.SetColor("_Color",ledcolor);
            led.material.SetColor("_EmissionColor", ledcolor);
        }
    }

    /// <summary>
    /// Renders the same way as sim but follows the toggle instead of stat; stat itself is left
    /// unchanged.
    /// </summary>
    void fromuis()
    {
        if(!TG.isOn)
        {
            if(vl) vl.color=Color.black;
            led.material.SetColor("_Color",Color.black);
            led.material.SetColor("_EmissionColor", Color.black);
        }
        else
        {
            if(vl) vl.color=ledcolor;
            led.material.SetColor("_Color",ledcolor);
            led.material.SetColor("_EmissionColor", ledcolor);
        }
    }

    void touis()
    {
    }

    void touis2()
    {
        TG.isOn=stat;
    }


    void setmanu()
    {
        // setmanu and setauto enable or disable the toggle component, so only manual mode lets the
        // user flip it.
        TG.enabled=true;
    }

    void setauto()
    {
        TG.enabled=false;
    }

    // Update is called once per frame
    void Update()
    {
        if(pleaselinktostub>0)
        {
            substub s=root.GetComponent<substub>();
            // The decrement runs only once a substub is found, so subscription waits for one to
            // exist and then happens once.
            if(s && --pleaselinktostub==0)
            {
                s.sgetscratchblockandcats+=getscratchblockandcats;
                s.sexterncycle+=externcycle;
                s.sexternsimnoprog+=simnoprog;
                s.sexternsim+=sim;
                s.sgetstartprog+=getstartprog;
                s.saddpfunctions+=addpfunctions;
                s.simportloaded+=importloaded;
                s.sgetpwords+=getpwords;
                s.sgetrkeywords+=getrkeywords;
                s.sexterntouis+=touis;
                s.sexterntouis2+=touis2;
                s.sexternfromuis+=fromuis;
                s.ssetauto+=setauto;
                s.ssetmanu+=setmanu;
            } 
        }
    }
}
