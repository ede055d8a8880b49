/*
 * Connects a simulated Codey Rocky robot to two programming front ends, a Python interpreter and a
 * block interpreter, and turns their commands into wheel speeds, an LED colour and display text.
 * Python calls arrive through Apply after ip_addpfunctions has registered this object under each
 * underscored command name. Block programs reach is_externcycleonactivation, is_externcycle,
 * is_externvalue and is_debuginfos through events subscribed in Start. Both paths write shared
 * fields such as displaystr, ledr, ledg, ledb, motor1 and motor2, and FixedUpdate copies them into
 * val, led and ledmat while run is true, or uses the manual controls instead. is_externwarmup must
 * run before a program so module flags and outputs start cleared, and is_externterminate stops the
 * output loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;

using VolumetricLines;

using UnityEngine.Networking;
using UnityEngine.UI;
using KreliStudio;
using TMPro;

/// <summary>
/// Implements IFunction so the Python machine can call Apply for every command name bound to this
/// instance.
/// </summary>
public class codeyrocky : MonoBehaviour,IFunction
{
    /// <summary>
    /// Sibling msystem found in Start; its events feed warm-up, terminate, reset, save, load and
    /// clone here, and FixedUpdate reads its monitoredios flag without a null check.
    /// </summary>
    [System.NonSerialized]
    msystem M;


    /// <summary>
    /// Child LED matrix that shows displaystr; FixedUpdate calls settext only when its curstring
    /// differs from the wanted text.
    /// </summary>
    [System.NonSerialized]
    public ledmatrix ledmat;
    /// <summary>
    /// Child sensor read by the rocky getters, the value blocks and the monitoring read-outs;
    /// colour channels are shown out of 255 and IR out of 100.
    /// </summary>
    [System.NonSerialized]
    public processsensor psensor;

    /// <summary>
    /// Child whose lspeed and rspeed FixedUpdate sets, from motor2 and motor1 in auto mode or from
    /// the scrollbars in manual mode.
    /// </summary>
    [System.NonSerialized]
    public values val;

    
    /// <summary>
    /// True after setmanual; FixedUpdate then takes speeds, LED colour and text from the UI
    /// controls instead of from the program fields.
    /// </summary>
    bool manual = false;
    /// <summary>
    /// Set by is_externwarmup and cleared by is_externterminate; FixedUpdate does nothing while it
    /// is false.
    /// </summary>
    bool run=false;

    public GameObject manualimage;
    public GameObject autoimage;

    /// <summary>
    /// Shown during a run; anytime is shown too unless talsaromain.playermode is set.
    /// </summary>
    public GameObject whenrun;
    public GameObject anytime;

    /// <summary>
    /// Block interpreter on the same GameObject, used to evaluate block inputs and to reset a
    /// finished block's stat.
    /// </summary>
    interpretor INTER;

    /// <summary>
    /// French autocomplete pairs: each even entry is the text to insert and the following odd entry
    /// its help text; ip_getpwords hands this array to ipython.
    /// </summary>
    private string[] pwordsfr = new string[]{"codey", "Bibilothèque pour Codey", 
                                    "codey.show(\"Hello\")", "codey.show(<valeur>)\nParamètre: chaîne ou valeur entière à afficher",
                                    "codey.clear()", "codey.clear()\nEfface l'afficheur",
                                    "codey.setred(255)", "codey.setred(<valeur entre 0 et 255>)\nParamètre: défini la valeur pour la couleur rouge de la led de l'afficheur",
                                    "codey.setfreen(255)", "codey.setgreen(<valeur entre 0 et 255>)\nParamètre: défini la valeur pour la couleur verte de la led de l'afficheur",
                                    "codey.setblue(255)", "codey.setvlue(<valeur entre 0 et 255>)\nParamètre: défini la valeur pour la couleur bleue de la led de l'afficheur",
                                    "codey.led.show(255,0,0)", "codey.led.show(<valeur rouge>,<valeur vert>,<valeur bleu>)\nParamètres: défini la valeur pour chaque couleur de la led de l'afficheur entre 0 et 255",
                                    "rocky", "Bibilothèque pour Rocky",                                  
                                    "rocky.drive(100,-100)", "rocky.drive(<puissance moteur gauche>,<puissance moteur droit>)\nParamètres: défini la puissance pour chacun des 2 moteurs entre -100 et 100",
                                    "rocky.color_ir_sensor.get_reflected_light()", "rocky.color_ir_sensor.get_reflected_light()\nRetourne la lumière réfléchie entre 0 et 100", 
                                    "rocky.color_ir_sensor.get_reflected_infrared()", "rocky.color_ir_sensor.get_reflected_infrared()\nRetourne la lumière infrarouge réfléchie entre 0 et 100",
                                    "rocky.color_ir_sensor.get_red()", "rocky.color_ir_sensor.get_red()\nRetourne la valeur de la composante rouge de lumière réfléchie entre 0 et 100", 
                                    "rocky.color_ir_sensor.get_green()", "rocky.color_ir_sensor.get_green()\nRetourne la valeur de la composante verte de lumière réfléchie entre 0 et 100", 
                                    "rocky.color_ir_sensor.get_blue()", "rocky.color_ir_sensor.get_blue()\nRetourne la valeur de la composante bleue de lumière réfléchie entre 0 et 100" };

    /// <summary>
    /// English version of the same pairs, returned for any language other than fr.
    /// </summary>
    private string[] pwordsen = new string[]{"codey", "Library for Codey", 
                                    "codey.show(\"Hello\")", "codey.show(<value>)\nArgument: string or integer to display",
                                    "codey.clear()", "codey.clear()\nClear display",
                                    "codey.setred(255)", "codey.setred(<value between 0 and 255>)\nArgument: set the red value for display led",
                                    "codey.setgreen(255)", "codey.setgreen(<value between 0 and 255>)\nArgument: set the green value for display led",
                                    "codey.setblue(255)", "codey.setblue(<value between 0 and 255>)\nArgument: set the blue value for display led",
                                    "codey.led.show(255,0,0)", "codey.led.show(<red value>,<freen value>,<blue value>)\nArguments: set the value for each color of the display led between 0 and 255",
                                    "rocky", "Library for Rocky",                                  
                                    "rocky.drive(100,-100)", "rocky.drive(<left motor power>,<right motor power>)\nArguments: set the power for each motor between -100 and 100",
                                    "rocky.color_ir_sensor.get_reflected_light()", "rocky.color_ir_sensor.get_reflected_light()\nReturn reflected light between 0 and 100", 
                                    "rocky.color_ir_sensor.get_reflected_infrared()", "rocky.color_ir_sensor.get_reflected_infrared()\nReturn reflected infrared light between 0 and 100",
                                    "rocky.color_ir_sensor.get_red()", "rocky.color_ir_sensor.get_red()\nReturn red component of the reflected light between 0 and 100", 
                                    "rocky.color_ir_sensor.get_green()", "rocky.color_ir_sensor.get_green()\nReturn green component of the reflected light between 0 and 100", 
                                    "rocky.color_ir_sensor.get_blue()", "rocky.color_ir_sensor.get_blue()\nReturn blue component of the reflected light between 0 and 100" };
    /// <summary>
    /// Starting script for a new French program; it lists the commands as comments and ends by
    /// importing both modules named in _imports.
    /// </summary>
    private string startpythonfr = "#Script Python associé au robot Codey Rocky\n\n" +
                                   "# codey.show(<valeur>)\n# codey.clear()\n# codey.setred(<valeur>)\n# codey.setgreen(<valeur>)\n# codey.setblue(<valeur>)\n# codey.led.show(<red value>,<freen value>,<blue value>)\n# rocky.drive(<valeur>,<valeur>)\n# rocky.color_ir_sensor.get_reflected_light()\n# rocky.color_ir_sensor.get_reflected_infrared()\n# rocky.color_ir_sensor.get_red()\n# rocky.color_ir_sensor.get_green()\n# rocky.color_ir_sensor.get_blue()\n\n\nimport codey\nimport rocky\n\n"; 
    
    private string startpythonen = "#Python script for the Codey Rocky robot\n\n" +
                                   "# codey.show(<value>)\n# codey.clear()\n# codey.setred(<value>)\n# codey.setgreen(<value>)\n# codey.setblue(<value>)\n# codey.led.show(<red value>,<freen value>,<blue value>)\n# rocky.drive(<valeur>,<valeur>)\n# rocky.color_ir_sensor.get_reflected_light()\n# rocky.color_ir_sensor.get_reflected_infrared()\n# rocky.color_ir_sensor.get_red()\n# rocky.color_ir_sensor.get_green()\n# rocky.color_ir_sensor.get_blue()\n\n\nimport codey\nimport rocky\n\n";
                                     
    /// <summary>
    /// Import flags indexed like _imports, 0 for codey and 1 for rocky. ip_importloaded sets an
    /// entry to 1, is_externwarmup clears all, and every Apply case throws while its module's flag
    /// is 0.
    /// </summary>
    private int[] _importloaded = new int[2]; 
    private string[] _imports = new string[] { "codey", "rocky" };

    /// <summary>
    /// Text for the LED matrix, written by codey.show, codey.clear and the display blocks.
    /// </summary>
    private string displaystr;
    /// <summary>
    /// LED colour channels, each clamped to 0..255 before storage and divided by 255 in
    /// FixedUpdate.
    /// </summary>
    private int ledr;
    private int ledb;
    private int ledg;
    /// <summary>
    /// Wheel speeds on a -1000..1000 scale (power percent times 10); motor1 is the right wheel and
    /// motor2 the left, as FixedUpdate assigns them to rspeed and lspeed.
    /// </summary>
    private int motor1;
    private int motor2;
    private Machine machine;
    /// <summary>
    /// Set by Start and clone and cleared in FixedUpdate without further effect.
    /// </summary>
    private bool uidirty;
    /// <summary>
    /// Program running state reported by msystem; while false in auto mode FixedUpdate zeroes every
    /// output each step.
    /// </summary>
    private bool progrunning;

    ipython IPY;
    /// <summary>
    /// Its Value is the only state that save, load and clone handle.
    /// </summary>
    public UIRadialSlider radialsliderrotatesensors;



    /// <summary>
    /// Left and right motor scrollbars on 0..1 where 0.5 means stop; editable only in manual mode.
    /// </summary>
    public Scrollbar sclm;
    public Scrollbar scrm;
    public Text tlm;
    public Text trm;
    /// <summary>
    /// LED colour sliders whose values are used directly as 0..1 colour channels.
    /// </summary>
    public Slider sledr;
    public Slider sledg;
    public Slider sledb;
    public InputField matrixtext;

    /// <summary>
    /// Monitoring sliders: sir shows 40 minus the IR distance, sl the averaged reflected light, sr,
    /// sg and sb the raw channels.
    /// </summary>
    public Slider sir;
    public Slider sl;
    public Slider sr;
    public Slider sg;
    public Slider sb;

    public Text tir;
    public Text tl;
    public Text tr;
    public Text tg;
    public Text tb;

     /// <summary>
     /// Two indicator objects kept mutually exclusive; link being active in the hierarchy is what
     /// makes the motor scrollbars mirror each other.
     /// </summary>
     public GameObject link;
     public GameObject unlink;
     
     /// <summary>
     /// LED drawn as a volumetric line; both its LineColor and its material colour are set to the
     /// current colour.
     /// </summary>
     public VolumetricLines.VolumetricLineBehavior led;


    /// <summary>
    /// Display handshake flag: 0 lets a waiting display block move on in is_externcycle, 1 keeps it
    /// waiting. codey.show, codey.clear and the display blocks reset it.
    /// </summary>
    public int waitdisplaystrdone=1;


    

    /// <summary>
    /// Dispatches one Python command by its registered name. Each case first checks that its module
    /// was imported and that the positional count matches with no named arguments, throwing
    /// TypeError otherwise. Getters return a uint; setters store into fields that FixedUpdate
    /// applies and then return null, as do unknown names.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, System.Collections.Generic.IList<object> arguments, System.Collections.Generic.IDictionary<string, object> namedArguments)
    {
        switch(name)
        {
            case "rocky_color_ir_sensor_get_reflected_light":
                if (_importloaded[1]==0) throw new TypeError("no rocky module imported");
                if ((arguments != null && arguments.Count != 0) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("rocky.color_ir_sensor.get_reflected_light expect no argument");
                // Mean of the three 0..255 channels rescaled to 0..100 with integer division:
                // r=255, g=128, b=0 gives 383/3 = 127, then 12700/255 = 49.
                uint valgrey = ((psensor.valcolr+psensor.valcolg+psensor.valcolb)/3)*100/255;
                return valgrey;

            case "rocky_color_ir_sensor_get_reflected_infrared":
                if (_importloaded[1]==0) throw new TypeError("no rocky module imported");
                if ((arguments != null && arguments.Count != 0) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("rocky.color_ir_sensor.get_reflected_infrared expect no argument");
                // Returned unscaled; the help text and monitoring read-out treat it as already
                // 0..100.
                uint valir = psensor.valir;
                return valir;

            case "rocky_color_ir_sensor_get_red":
                if (_importloaded[1]==0) throw new TypeError("no rocky module imported");
                if ((arguments != null && arguments.Count != 0) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("rocky.color_ir_sensor.get_red expect no argument");
                // Integer rescale of one channel to 0..100: 200 becomes 20000/255 = 78.
                uint valr = psensor.valcolr*100/255;
                return valr;

            case "rocky_color_ir_sensor_get_green":
                if (_importloaded[1]==0) throw new TypeError("no rocky module imported");
                if ((arguments != null && arguments.Count != 0) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("rocky.color_ir_sensor.get_green expect no argument");
                uint valg = psensor.valcolg*100/255;
                return valg;

            case "rocky_color_ir_sensor_get_blue":
                if (_importloaded[1]==0) throw new TypeError("no rocky module imported");
                if ((arguments != null && arguments.Count != 0) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("rocky.color_ir_sensor.get_blue expect no argument");
                uint valb = psensor.valcolb*100/255;
                return valb;


            case "rocky_drive":
                if (_importloaded[1]==0) throw new TypeError("no rocky module imported");
                if ((arguments == null || arguments.Count != 2) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("rocky.drive expect 2 argument");
                float cvl = 0;
                // Arguments are converted through their string form, so ints, floats and numeric
                // strings all work; a failed parse leaves 0, which stops that wheel.
                float.TryParse(arguments[0].ToString(),out cvl);
                if(cvl<-100) cvl=-100;
                if(cvl>100) cvl=100;
                
                float cvr = 0;
                float.TryParse(arguments[1].ToString(),out cvr);
                if(cvr<-100) cvr= -100;
                if(cvr>100) cvr=100; 
                
                // Left power goes to motor2 and right to motor1 after truncation and scaling:
                // drive(55.7, -120) gives motor2 = 550 and motor1 = -1000.
                motor2=10*(int)cvl;
                motor1=10*(int)cvr;

                break;


            case "codey_led_show":
                if (_importloaded[0]==0) throw new TypeError("no codey module imported");
                if ((arguments == null || arguments.Count != 3) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("codey.led.show expect 3 arguments");
                
                float cr = 0;
                // Each channel is parsed, clamped to 0..255 and truncated: led.show(300, -5, 12.9)
                // stores 255, 0 and 12.
                float.TryParse(arguments[0].ToString(),out cr);
	            if (cr < 0) cr = 0;
	            if (cr > 255) cr = 255;
	            ledr = (int)cr;

                float cg = 0;
                float.TryParse(arguments[1].ToString(),out cg);
	            if (cg < 0) cg = 0;
	            if (cg > 255) cg = 255;
	            ledg = (int)cg;
                
                float cb = 0;
                float.TryParse(arguments[2].ToString(),out cb);
	            if (cb < 0) cb = 0;
	            if (cb > 255) cb = 255;
	            ledb = (int)cb;

                break;

            // setred, setgreen and setblue use the same parse and clamp but change one channel and
            // leave the other two as they were.
            case "codey_setred":
                if (_importloaded[0]==0) throw new TypeError("no codey module imported");
                if ((arguments == null || arguments.Count != 1) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("codey.setred expect 1 argument");
                
                float crr = 0;
                float.TryParse(arguments[0].ToString(),out crr);
	            if (crr < 0) crr = 0;
	            if (crr > 255) crr = 255;
	            ledr = (int)crr;

                break;

           

             case "codey_setgreen":
                if (_importloaded[0]==0) throw new TypeError("no codey module imported");
                if ((arguments == null || arguments.Count != 1) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("codey.setgreen expect 1 argument");
                
                float crg = 0;
                float.TryParse(arguments[0].ToString(),out crg);
	            if (crg < 0) crg = 0;
	            if (crg > 255) crg = 255;
	            ledg = (int)crg;

                break;

              case "codey_setblue":
                if (_importloaded[0]==0) throw new TypeError("no codey module imported");
                if ((arguments == null || arguments.Count != 1) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("codey.setblue expect 1 argument");
                
                float crb = 0;
                float.TryParse(arguments[0].ToString(),out crb);
	            if (crb < 0) crb = 0;
	            if (crb > 255) crb = 255;
	            ledb = (int)crb;

                break;


            case "codey_clear":
                if (_importloaded[0]==0) throw new TypeError("no codey module imported");
                if ((arguments != null && arguments.Count != 0) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("codey.clear expect no argument");
                // An empty string blanks the matrix on the next FixedUpdate; the handshake flag is
                // cleared as for show.
                displaystr="";
                waitdisplaystrdone=0;
                break;

            case "codey_show":
                if (_importloaded[0]==0) throw new TypeError("no codey module imported");
                if ((arguments == null || arguments.Count != 1) || (namedArguments!=null && namedArguments.Count!=0)) throw new TypeError("codey.show expect 1 argument");
                // Ints are formatted with int.ToString; any other value, strings and floats
                // included, uses its own ToString.
                if (arguments[0].GetType()==typeof(int))
                {
                    displaystr = ((int)arguments[0]).ToString();
                }
                else displaystr = arguments[0].ToString();

                // Clearing the handshake flag lets a display block waiting in is_externcycle
                // continue.
                waitdisplaystrdone=0;
                break;
        }
        return null;
    }

    /// <summary>
    /// Called by ipython with its Machine; binds each underscored command name to this object so
    /// calls reach Apply under that name. These names must match the Apply cases and the n fields
    /// of keywords.
    /// </summary>
    private void ip_addpfunctions(ref Machine _machine)
    {
       machine=_machine;
        machine.environment.SetValue("codey_show", this);
        machine.environment.SetValue("codey_clear", this);
        machine.environment.SetValue("codey_setred", this);
        machine.environment.SetValue("codey_setgreen", this);
        machine.environment.SetValue("codey_setblue", this);
        machine.environment.SetValue("codey_led_show", this);

        machine.environment.SetValue("rocky_drive", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_reflected_light", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_reflected_infrared", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_red", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_green", this);
        machine.environment.SetValue("rocky_color_ir_sensor_get_blue", this);
    }

    /// <summary>
    /// Pairs each dotted Python command with the underscored name bound in ip_addpfunctions and
    /// matched in Apply; ip_getrkeywords hands this table to ipython.
    /// </summary>
    static public ipython.keyword[] keywords = new ipython.keyword[]
    {
        new ipython.keyword(){o="codey.show",n="codey_show"},
        new ipython.keyword(){o="codey.clear",n="codey_clear"},
        new ipython.keyword(){o="codey.setred",n="codey_setred"},
        new ipython.keyword(){o="codey.setgreen",n="codey_setgreen"},
        new ipython.keyword(){o="codey.setblue",n="codey_setblue"},
        new ipython.keyword(){o="codey.led.show",n="codey_led_show"},
        new ipython.keyword(){o="rocky.drive",n="rocky_drive"},
        new ipython.keyword(){o="rocky.color_ir_sensor.get_reflected_light",n="rocky_color_ir_sensor_get_reflected_light"},
        new ipython.keyword(){o="rocky.color_ir_sensor.get_reflected_infrared",n="rocky_color_ir_sensor_get_reflected_infrared"},
        new ipython.keyword(){o="rocky.color_ir_sensor.get_red",n="rocky_color_ir_sensor_get_red"},
        new ipython.keyword(){o="rocky.color_ir_sensor.get_green",n="rocky_color_ir_sensor_get_green"},
        new ipython.keyword(){o="rocky.color_ir_sensor.get_blue",n="rocky_color_ir_sensor_get_blue"}
    };

    private void ip_getrkeywords(ref ipython.keyword[] rkeywords)
    {
        rkeywords= keywords;
    }
    
    /// <summary>
    /// The order of _imports defines the positions later passed back to ip_importloaded.
    /// </summary>
    private void ip_getimports(ref string[]imports)
    {
        imports=_imports;
    }

    /// <summary>
    /// pos indexes _importloaded: 0 marks codey and 1 marks rocky as imported.
    /// </summary>
    private void ip_importloaded(int pos)
    {
        _importloaded[pos]=1;
    }


    /// <summary>
    /// Any language other than fr falls back to English.
    /// </summary>
    void ip_getpwords(ref string[] pwords)
    {
        if (language.newlang=="fr") pwords =pwordsfr;
        else pwords=pwordsen;
    }
    
    void ip_getstartprog(ref string startprog)
    {
        if (language.newlang=="fr") startprog=startpythonfr;
        else startprog=startpythonen;
    }

    /// <summary>
    /// Switches to manual control and enables the motor, LED and text inputs that FixedUpdate then
    /// reads.
    /// </summary>
    public void setmanual()
    {
        manual=true;
        autoimage.SetActive(false);
        manualimage.SetActive(true);
        sclm.enabled=true;
        scrm.enabled=true;
        sledr.enabled=true;
        sledg.enabled=true;
        sledb.enabled=true;
        matrixtext.enabled=true;
    }

    /// <summary>
    /// Returns control to the program and disables those inputs; FixedUpdate writes program values
    /// back into them while monitoring.
    /// </summary>
    public void setauto()
    {
        manual=false;
        autoimage.SetActive(true);
        manualimage.SetActive(false);
        sclm.enabled=false;
        scrm.enabled=false;
        sledr.enabled=false;
        sledg.enabled=false;
        sledb.enabled=false;
        matrixtext.enabled=false;
    }



    /// <summary>
    /// Runs before a program starts: forgets imports so a script must import again, clears the text
    /// and motors, forces auto mode and sets run. LED channels are not reset here; FixedUpdate
    /// zeroes them while no program runs.
    /// </summary>
    private void is_externwarmup()
    {
        for(int i=0;i<_importloaded.Length;i++)
            _importloaded[i]=0;

        displaystr="";
        ledmat.settext("");
        motor1=0;
        motor2=0;

        setauto();
        whenrun.SetActive(true);
        anytime.SetActive(!talsaromain.playermode);

        run=true;
    }

    /// <summary>
    /// Stops FixedUpdate's output loop and hides the mode and run panels; Start calls it so the
    /// robot begins idle.
    /// </summary>
    private void is_externterminate()
    {
        run=false;
        autoimage.SetActive(false);
        manualimage.SetActive(false);
        whenrun.SetActive(false);
    }

    /// <summary>
    /// Returns the block category and block definitions after passing the French text through
    /// language.gettranslation.
    /// </summary>
    private  void ip_getscratchblocksandcats(ref string cats,ref string blks)
    {
        cats=language.gettranslation(frcatdef);
        blks=language.gettranslation(frblockdef);
    }



    //-------------------------------------------------
    // data flow callbacks
    //-------------------------------------------------
    void is_debuginfos(uint id, ref System.Collections.Generic.List<iscratch._iSi> piS,uint pos,ref string result)
    {
        // Supplies debug text for the three value blocks. Grey is the 0..100 mean computed as in
        // Apply, IR is raw, and the colour block reports a raw 0..255 channel picked by its second
        // choice value; any other choice leaves result unchanged.
        switch(id)
        {
            case 234881030:
                uint valgrey = ((psensor.valcolr+psensor.valcolg+psensor.valcolb)/3)*100/255;
                result=valgrey.ToString();
            break;

            case 234881031:
                result=psensor.valir.ToString();
             break;

             case 234881032:
                switch(piS[(int)pos].pccvalues[1])
                {
                    case 0:result=psensor.valcolr.ToString();break;
                    case 1:result=psensor.valcolg.ToString();break;
                    case 2:result=psensor.valcolb.ToString();break;
                }
            break;

        }    
    }
    void is_externvalue(uint id, ref iscratch._iS piS, ref double v,uint pos,uint poscvalue)
    {
        // Numeric counterpart of is_debuginfos, used when a block needs the value: same formulas,
        // but an unknown colour choice yields 0, and the block is reached through piS._iSis.
        switch(id)
        {
            case 234881030:
                // Integer division happens before the conversion to double, so the result is
                // always a whole number.
                v= ((psensor.valcolr+psensor.valcolg+psensor.valcolb)/3)*100/255;
            break;

            case 234881031:
                v=psensor.valir;
                break;

            case 234881032:
                switch(piS._iSis[(int)pos].pccvalues[1])
                {
                    case 0:v=psensor.valcolr;break;
                    case 1:v=psensor.valcolg;break;
                    case 2:v=psensor.valcolb;break;
                    default:v=0;break;
                }
            break;
        }
    }


    void is_externcycleonactivation(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
	{
		// Called when a command block becomes active: evaluates its inputs with INTER and stores
		// them in the shared output fields. is_externcycle later decides when the interpreter
		// moves on.
		switch(id)
        {
            case 234881024 :
                // Input 1 of the display block becomes the text.
                displaystr=INTER.computestrvalue(ref piS,(uint)tobeactivated,1);
                // Text shorter than 3 characters lets the block finish on the next cycle; longer
                // text sets the flag to 1 so the block waits until the flag reads 0 again.
                if (displaystr.Length<3) waitdisplaystrdone =0;
                else waitdisplaystrdone=1;
                break;
                
            case 234881025: 
                displaystr="";
                waitdisplaystrdone=0;
                break;
            
            case 234881026:
                // Input 3 is the colour value, clamped to 0..255 and truncated; the second choice
                // value selects the channel, so choice 1 with 300 sets ledg to 255.
                double cv = INTER.computevalue(ref piS,(uint)tobeactivated,3);
                if(cv<0) cv=0;
                if(cv>255) cv=255;

                switch(piS._iSis[tobeactivated].pccvalues[1])
                {
                    case 0:ledr = (int)cv;break;
                    case 1:ledg = (int)cv;break;
                    case 2:ledb = (int)cv;break;
                }
           break;

            case 234881027:
                // Input 2 is the power percent, clamped to -100..100 and scaled by 10. Choice 0
                // gives both wheels +power, 1 both -power, 2 the right wheel negative and the left
                // positive, 3 the reverse; power 50 with choice 2 gives motor1 = -500 and motor2 =
                // 500.
                double cv1 = INTER.computevalue(ref piS,(uint)tobeactivated,2);
                
                if(cv1<-100) cv1=-100;
                if(cv1>100) cv1=100;
                switch(piS._iSis[tobeactivated].pccvalues[0])
                {
                    case 0:motor1=10*(int)cv1;motor2=10*(int)cv1;break;
                    case 1:motor1=10*(int)(-cv1);motor2=10*(int)(-cv1);break;
                    case 2:motor1=10*(int)(-cv1);motor2=10*(int)cv1;break;
                    case 3:motor1=10*(int)cv1;motor2=10*(int)(-cv1);break;
                }

            break;

             case 234881028:
                // Stops both wheels at once.
                motor1=0;
                motor2=0;
                break;

            case 234881029:
                // Input 1 sets the left wheel (motor2) and input 3 the right (motor1), each
                // clamped to -100..100 then multiplied by 10.
                double cv2 = INTER.computevalue(ref piS,(uint)tobeactivated,1);
                double cv3 = INTER.computevalue(ref piS,(uint)tobeactivated,3);
                
                if(cv3<-100) cv3=-100;
                if(cv3>100) cv3=100;
                 if(cv2<-100) cv2=-100;
                if(cv2>100) cv2=100;
                
                motor2=10*(int)cv2;
                motor1=10*(int)cv3;

            break;
        }
	}


	void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
	{
		// Called each interpreter cycle for an active command block; once the block is done it
		// advances to next and resets the block's stat. Blocks other than display finish at once,
		// and the display block finishes only when waitdisplaystrdone is 0.
		switch(id)
        {
		    case 234881024 :
                if (waitdisplaystrdone==0)
		        {
			        // Restoring the flag to 1 before advancing means this zero is consumed by this
			        // block alone.
			        waitdisplaystrdone=1;
			        // A next of -1 leaves tobeactivated as it is.
			        if (next!=-1) tobeactivated=next;
			        // The element is copied, its stat changed through INTER.setstat, and the copy
			        // stored back at index count.
			        var cccg=piS._iSis[count];
			        INTER.setstat(ref cccg.stat,0);
			        piS._iSis[count]=cccg;

		        } 
                break;
                
            case 234881025 : 
            case 234881026 : 
            case 234881027 : 
            case 234881028 :
            case 234881029 :
            if (next!=-1) tobeactivated=next;
		        var cccg1=piS._iSis[count];
		        INTER.setstat(ref cccg1.stat,0);
		        piS._iSis[count]=cccg1;
                     break;
        }
    }

    public void ip_externprogmodechanged(bool running)
    {
        // Subscribed to msystem; only records whether a program is running, which FixedUpdate
        // checks in auto mode.
        progrunning=running;
    }

    public bool save(ref byte[]buff)
    {
        // Appends 4 and then the sensor rotation value to buff with talsaromain.push, and always
        // reports success.
        talsaromain.push(ref buff,4);
        talsaromain.push(ref buff,radialsliderrotatesensors.Value);

        return true;
    }

    public bool load(ref byte[]buff,ref int pos)
    {
        // Reads one float at pos with talsaromain.pop and applies it to the rotation slider only
        // when pop succeeds; the return value reports that success.
        float v=0;
        if(talsaromain.pop(ref buff,ref pos,ref v))
        {
            radialsliderrotatesensors.Value=v;
            return true;
        }
        else return false;
    }

    public void clone(msystem m)
    {
        // Copies the rotation of another robot's codeyrocky component; m must carry one, since
        // GetComponent returns null otherwise and the member access throws.
        radialsliderrotatesensors.Value=m.gameObject.GetComponent<codeyrocky>().radialsliderrotatesensors.Value;
        uidirty=true;
    }

    /// <summary>
    /// Finds the sibling and child components, subscribes the handlers to whichever of msystem,
    /// interpretor and ipython are present, and ends idle through is_externterminate. psensor,
    /// ledmat and val stay null if those children are missing.
    /// </summary>
    void Start()
    {
        // 3000 is the start of Unity's transparent render queue, so the volumetric LED draws after
        // opaque geometry.
        led.GetComponent<Renderer>().material.renderQueue = 3000;
        uidirty=true;
        

        IPY=gameObject.GetComponent<ipython>();

        INTER=gameObject.GetComponent<interpretor>();
        M=gameObject.GetComponent<msystem>();
        ledmat=GetComponentInChildren<ledmatrix>();
        psensor=GetComponentInChildren<processsensor>();
        val=GetComponentInChildren<values>();
        if(M)
        {
            M.externprogmodechanged+=new msystem.is_externprogmodechanged(ip_externprogmodechanged);
            M.getscratchblockandcats+= new msystem.ip_getscratchblocksandcats(ip_getscratchblocksandcats);
            M.externwarmupeevent+= new msystem.is_externwarmup(is_externwarmup);
            M.externterminateevent+= new msystem.is_externterminate(is_externterminate);
            M.externreset+=new msystem.is_externreset(is_externreset);
            M.externload+=new msystem.is_externload(load);
            M.externsave+=new msystem.is_externsave(save);
            M.externclone+=new msystem.is_externclone(clone);
        }
         if(INTER)
        {
            INTER.externcycleeventonactivation+=new interpretor.is_externcycleonactivation(is_externcycleonactivation);
            INTER.externcycleevent+=new interpretor.is_externcycle(is_externcycle);
            INTER.externvalueevent+=new interpretor.is_externvalue(is_externvalue);
            INTER.externdebuginfosevent+=new interpretor.is_externdebuginfos(is_debuginfos);
        }
        if (IPY)
        {
            IPY.externgetpwords+=new ipython.ip_getpwords(ip_getpwords);
            IPY.externgetstartprog+= new ipython.ip_getstartprog(ip_getstartprog);
            IPY.externgetimports+=new ipython.ip_getimports(ip_getimports);
            IPY.externimportloaded+=new ipython.ip_importloaded(ip_importloaded);
            IPY.externaddpfunctions+=new ipython.ip_addpfunctions(ip_addpfunctions);
            IPY.externgetrkeywords+=new ipython.ip_getrkeywords(ip_getrkeywords);
        }

        is_externterminate();

    }

    public void onlink()
    {
        // link and unlink are kept mutually exclusive; an active link turns on scrollbar
        // mirroring.
        link.SetActive(true);
        unlink.SetActive(false);
    }

    public void onunlink()
    {
        link.SetActive(false);
        unlink.SetActive(true);
    }

    public void onscrmchange()
    {
        // While linked, copies the right scrollbar to the left. Assigning only when the values
        // differ means that, if setting one scrollbar fires the other handler, mirroring stops
        // after one round.
        if (link.activeInHierarchy)
        {
            if (sclm.value!=scrm.value)
            {
                
                sclm.value=scrm.value;
            }
        }
    }

     public void onsclmchange()
     {
        if (link.activeInHierarchy)
        {
            if (sclm.value!=scrm.value)
            {
                scrm.value=sclm.value;
            }
        }
     }

    private void is_externreset()
    {
        // Zeroes linear and angular velocity on this body and on every child body so the robot
        // comes to rest after a reset; GetComponentsInChildren also returns the root's own
        // Rigidbody.
        Rigidbody _rb=GetComponent<Rigidbody>();
        if (_rb)
        {
            _rb.velocity=new Vector3(0,0,0);
            _rb.angularVelocity=new Vector3(0,0,0);
        }
        Rigidbody[] _rbc=GetComponentsInChildren<Rigidbody>();
        for(int i=0;i<_rbc.Length;i++)
        {
            _rbc[i].velocity=new Vector3(0,0,0);
            _rbc[i].angularVelocity=new Vector3(0,0,0);
        }
    }


    private void FixedUpdate()
    {
        // Physics-step loop that applies outputs while run is true. With monitoring on it first
        // refreshes the read-outs, then takes values either from the UI (manual) or from the
        // program fields (auto), and in auto mode writes them back into the disabled controls.
        if(uidirty)
        {
            uidirty=false;
        }

        if(run)
        {
           if(M.monitoredios)
            {
                //Show current selected values
                    tlm.text=(val.lspeed/10).ToString()+"%";
                    // lspeed and rspeed use the -1000..1000 scale, so dividing by 10 gives a whole
                    // percent: 550 shows 55%.
                    trm.text=(val.rspeed/10).ToString()+"%";

                  
                    // The distance slider grows as the measured distance shrinks.
                    sir.value = 40-psensor.distance;
                    tir.text=psensor.valir.ToString()+"/100 : "+psensor.distance.ToString("0.00")+" cm";

                    sr.value=(float)psensor.valcolr;
                    tr.text=psensor.valcolr.ToString()+"/255";
                    sg.value=(float)psensor.valcolg;
                    tg.text=psensor.valcolg.ToString()+"/255";
                    sb.value=(float)psensor.valcolb;
                    tb.text=psensor.valcolb.ToString()+"/255";
                    // Averages the three channels rescaled to 0..100 in floating point: 255, 128
                    // and 0 give about 50.07, not the integer 49 returned by Apply.
                    sl.value= (sr.value*100/255+sg.value*100/255+sb.value*100/255)/3;
                    tl.text=sl.value.ToString()+"/100";

             }

           if(manual)
           { 
             if (M.monitoredios) 
             {
                // Maps a scrollbar value from 0..1 to -1000..1000: 0.75 gives (0.25 × 200) × 10 =
                // 500, and 0.5 stops the wheel.
                val.lspeed=(int)(10*((sclm.value-0.5f)*200));
                val.rspeed=(int)(10*((scrm.value-0.5f)*200));

                Color c = new Color(sledr.value,sledg.value,sledb.value);
                 led.LineColor=c;
                 led.GetComponent<Renderer>().material.color=c;
                led.gameObject.SetActive(true);

               // settext runs only when the typed text differs from what the matrix shows.
               if(ledmat.curstring!=matrixtext.text) ledmat.settext(matrixtext.text);
             }
           }
           else
           {
                  // With no program running every program output is zeroed each step, so the robot
                  // stops, the LED goes dark and the matrix clears.
                  if(!progrunning)
                  {
                    ledr=0;
                    ledg=0;
                    ledb=0;
                    displaystr="";
                    motor1=0;
                    motor2=0;
                  }

                  // motor2 drives the left wheel and motor1 the right.
                  val.lspeed=motor2;
                  val.rspeed=motor1;

                  // Channels stored as 0..255 are divided by 255 for Unity's 0..1 Color.
                  Color c = new Color(ledr/255.0f,ledg/255.0f,ledb/255.0f);
                 led.LineColor=c;
                 led.GetComponent<Renderer>().material.color=c;
                
                led.gameObject.SetActive(true);

               if(ledmat.curstring!=displaystr) ledmat.settext(displaystr);
                if(M.monitoredios)
                {
                    // Each scrollbar is enabled only around the assignment and disabled again, so
                    // it stays non-interactive in auto mode while it shows the program's speed.
                    sclm.enabled=true;
                    sclm.value=1-(0.5f-motor2/200.0f);
                    sclm.enabled=false;
                    scrm.enabled=true;
                    scrm.value=1-(0.5f-motor1/200.0f);
                    scrm.enabled=false;
                    // The LED sliders take back the applied 0..1 colour, matching how manual mode
                    // reads them.
                    sledr.value=led.LineColor.r;
                    sledg.value=led.LineColor.g;
                    sledb.value=led.LineColor.b;
                    matrixtext.text=displaystr;
                }
           }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// French block definitions passed through language.gettranslation: each line ending in \r\n is
    /// one block with #-separated fields, {V:x} marks an input with default x and {V[a;b]:x} a menu
    /// with default x.
    /// </summary>
    [System.NonSerialized]
    private string frblockdef="regular#2#e000000#Afficher {V:hello} jusqu'à fait#803350#ff6699\r\nregular#2#e000001"+
    "#Effacer l'écran#803350#ff6699\r\nregular#2#e000002#Mettre l'indicateur {V[rouge;vert;bleu]:rouge}"+
    " à la valeur de couleur {V:255}#803350#ff6699\r\nregular#2#e000003#{V[Avancer;Reculer;Tourner à droite;Tourner à gauche]:Avancer} à "+
    "la puissance {V:50} %#805020#ff974c\r\nregular#2#e000004#Stopper le mouvement#805020#ff974c\r\nregular#2#e00"+
    "0005#Roue gauche à la puissance {V:50} % et roue droite à la puissance {V:50} %#805020#ff974c\r\nvalue#2#e000006"+
    "#intensité lumière réfléchie#706025#e6bf4c\r\nvalue#2#e000007#intensité lumière IR réfléchie#706025#e6bf4c\r\nva"+
    "lue#2#e000008#valeur de la couleur {V[rouge;verte;bleue]:rouge} détectée#706025#e6bf4c";
    /// <summary>
    /// Category definition for the block palette, also translated before use.
    /// </summary>
    [System.NonSerialized]
     private string frcatdef="Codey Rocky#2#ff6699";




}
