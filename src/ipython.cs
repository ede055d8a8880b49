/*
 * Runs Python source from the prog string through PythonSharp and writes output to a TMP console
 * field. run() only raises a request flag. The next FixedUpdate builds a fresh machine, lets
 * externaddpfunctions subscribers add functions, strips '#' comments, rewrites names from the
 * keyword tables, compiles the text and starts the Corun coroutine that executes it. stop() clears
 * the request, stops all coroutines and unlocks the editor field. The extern events are hooks
 * through which other components supply values by filling ref arguments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PythonSharp.Compiler;
using PythonSharp.Commands;
using System;
using TMPro;

public class ipython : MonoBehaviour
{
	public string prog = "";
    /// <summary>
    /// 0 means idle, 1 means run() has requested a run, and 2 means FixedUpdate has taken the
    /// request, so each request is compiled once.
    /// </summary>
    int pleaserunpython;
    ICommand command = null;
    PythonSharp.Machine machine = null;
    public bool pythonruning;
    public bool pythonhasrun;
    
    int maxline = 4;
    public TMP_InputField pythonprog;
    IEnumerator coroutine;
    
    /// <summary>
    /// Each wrapper below raises its event only when something is subscribed. Through the ref
    /// argument a subscriber can fill or replace the value passed in; with no subscriber the value
    /// stays as given.
    /// </summary>
    public delegate void ip_addpfunctions(ref PythonSharp.Machine machine);
    public event ip_addpfunctions externaddpfunctions;
    
    public void addpfunctions(ref PythonSharp.Machine machine)
    {
        if (externaddpfunctions != null)
            externaddpfunctions(ref machine);
    }
    
    public delegate void ip_importloaded(int pos);
    public event ip_importloaded externimportloaded;
    
    public void importloaded(int pos)
    {
        if (externimportloaded != null)
            externimportloaded(pos);
    }
    
    public delegate void ip_getimports(ref string[] imports);
    public event ip_getimports externgetimports;
    
    public void getimports(ref string[] imports)
    {
        if (externgetimports != null)
            externgetimports(ref imports);
    }

    public delegate void ip_getpwords( ref string[] pwords);
	public event ip_getpwords externgetpwords;
	
	public void getpwords(ref string[] pwords)
	{
	    if (externgetpwords != null)
	        externgetpwords(ref pwords);
	}
	
    public struct keyword
    {
		public string o;
 		public string n;
    }
	/// <summary>
	/// Built-in rewrites applied before parsing: each name in o is replaced with the name in n.
	/// </summary>
	public static keyword[] keywords =
	{
		new keyword(){o="time.sleep", n="time_sleep"},
		new keyword(){o="time.clock", n="time_clock"},
	};

    public delegate void ip_getrkeywords( ref keyword[] prwords);
    public event ip_getrkeywords externgetrkeywords;
        
    public void getrkeywords( ref keyword[] rwords)
	{
	    if (externgetrkeywords != null)
	        externgetrkeywords(ref rwords);
	}

    public delegate void ip_getstartprog( ref string startprog);
    
    public event ip_getstartprog externgetstartprog;
    
    public void getstartprog( ref string startprog)
	{
	    if (externgetstartprog != null)
	        externgetstartprog(ref startprog);
	}
    
    /// <summary>
    /// Removes text from a '#' outside double quotes up to the end of the line and keeps the
    /// newline. Example: "a=1 # x\nb" becomes "a=1 \nb".
    /// </summary>
    void replacecomments(ref string s)
    {
        string s2="";
        int i;
        bool b1=false;
        bool b2=false;
        for (i=0; i<s.Length; i++)
        {
            if (s[i]=='"') b1=!b1;
            if (!b1 && s[i]=='#') b2=true;
            if (b2 && s[i]=='\n') b2=false;
            if(!b2)
            {
                s2+=s[i];
            }
        }
        s=s2;
    }

    /// <summary>
    /// Replaces every occurrence of each o with its n, searching again from the start after each
    /// change. The built-in table is applied first, then any pairs returned by getrkeywords;
    /// entries with a null o are skipped.
    /// </summary>
    void replacekeywords(ref string s)
    {
        for (int i = 0; i < keywords.Length; i++)
        {
            while (true)
            {
                int j = s.IndexOf(keywords[i].o);
                if (j < 0)
                {
                    break;
                }
                s = s.Substring(0, j) + keywords[i].n + s.Substring(j + keywords[i].o.Length);
            }
        }
        // The extra pairs come through the event of the first ipython component on this
        // GameObject.
        var x = gameObject.GetComponent<ipython>();
        if (x)
        {
            keyword[] r = null;
            x.getrkeywords(ref r);
            if (r != null)
            {
                for (int i = 0; i < r.Length; i++)
                {
                    while (true)
                    {
                        var o = r[i].o;
                        if (o == null)
                            break;
                        int j = s.IndexOf(o);
                        if (j < 0)
                        {
                            break;
                        }
                        s = s.Substring(0, j) + r[i].n + s.Substring(j + o.Length);
                    }
                }
            }
        }
    }
    
    void FixedUpdate()
    {
        if(pleaserunpython==1)
        {            
            // Setting 2 at once keeps later FixedUpdate calls from compiling again.
            pleaserunpython=2;
            if (pythonprog) pythonprog.readOnly=true;
            // Ends any program still running before the new machine replaces the old one.
            StopAllCoroutines();
            machine = new PythonSharp.Machine();
            addpfunctions(ref machine);
            if(prog.Length>=0)
            {
                string s0 = prog;
                replacecomments(ref s0);
                replacekeywords(ref s0);
                PythonSharp.Compiler.Parser parser = new PythonSharp.Compiler.Parser(s0);
                try
                {
                    this.command = parser.CompileCommandList();
                    if (command != null)
                        StartCoroutine("Corun");
                }
                catch (Exception ex)
                {
                    // Compile errors print the text between the first ':' of the exception string
                    // and the parser's stack frame. If those markers are not found, the
                    // preprocessed source is printed instead.
                    string s=ex.ToString();
                    int startpos=s.IndexOf(':');
                    int endpos=s.IndexOf("at PythonSharp.Compiler.Parser");
                    if(startpos>0 && endpos>0)
                    {
                        cout(s.Substring(startpos+1,endpos-startpos-1));
                    }
                    else
                    cout(s0);
                }
                
            
                
            }
            
        }
    }
    
    public bool hasprogram()
    {
        return prog!=null && prog.Length>0;
    }
    /// <summary>
    /// pythonhasrun is set when Corun starts and cleared only by stop, so this stays true after the
    /// program ends.
    /// </summary>
    public bool isrunning()
    {
        return hasprogram() && pythonhasrun;
    }
    
    bool checkonly;
    
    public void run()
    {
        talsaromain.pleaserefreshpanelobject = 10;
        pleaserunpython = 1;
    }
    public void stop()
    {
        if (pleaserunpython != 0)
            pleaserunpython = 0;
        talsaromain.pleaserefreshpanelobject = 10;
        {
            var z = gameObject.GetComponent<msystem>();
            if (z)
            {
                z.progmondechange(false);
            }
        }
        pythonhasrun=false;
        if (pythonprog) pythonprog.readOnly=false;
        StopAllCoroutines();
    }


	public TMP_InputField sconsole;

    /// <summary>
    /// Clears the console, marks the program as running and notifies an msystem component on the
    /// same object, then yields until the CoroutineWithData built from command.Execute is done.
    /// </summary>
    IEnumerator Corun()
    {
        if(sconsole) sconsole.text="";
		pythonruning=true;
        pythonhasrun=true;
        {
            var z = gameObject.GetComponent<msystem>();
            if (z)
            {
                z.progmondechange(true);
            }
        }
        CoroutineWithData cd=null;
        try
        {
            cd = new CoroutineWithData(this, command.Execute(this, machine.Environment));
        }
        catch(Exception ex)
        {
            string s=ex.ToString();
            int startpos=s.IndexOf(':');
            int endpos=s.IndexOf("at PythonSharp.Compiler.Parser");
            if(startpos>0 && endpos>0)
            {
                cout(s.Substring(startpos+1,endpos-startpos-1));
            }
            else
            cout(s);
        }
        // When checkonly is set, execution is dropped after setup and the flag is cleared.
        if (checkonly)
        {
            pythonruning = false;
            checkonly = false;
            StopAllCoroutines();
            yield break;
        }
        // If starting execution threw, cd stays null and the coroutine ends at once.
        if (cd!=null) yield return cd.coroutine;
		pythonruning=false;
    }
    
    /// <summary>
    /// Counts newlines plus one, so an empty string counts as one line.
    /// </summary>
    int howmanylines(string s)
    {
        int r = 1;
        int i;
        do
        {
			i=s.IndexOf('\n');
			if(i>=0)
			{
				r++;
				s=s.Substring(i+1);
			}
		}
		while(i>=0);
		return (r);
	}
	
	void supfirstline( ref string s)
	{
		int i = s.IndexOf('\n');
		if (i >= 0) s = s.Substring(i + 1);
	}

		
    /// <summary>
    /// Appends s as given, without adding a newline, then drops leading lines until at most maxline
    /// remain. Example: with maxline 4, the console "a\nb\nc\nd" plus "\ne" becomes "b\nc\nd\ne".
    /// </summary>
    public void cout(string s)
	{
        if (sconsole == null) return;
		sconsole.text+=s;
        int hl;
        for(hl=howmanylines(sconsole.text); hl>maxline; hl--)
		{
			string s1=sconsole.text;
			supfirstline(ref s1);
			sconsole.text=s1;
		}
		
	}

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
