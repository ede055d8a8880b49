/*
 * Builds the two code editors of scene 3 under the given canvas and wires their widgets to
 * handlers on talsaromain and iseditor. programmingui makes each editor through editorcanvas,
 * which also gives it the run, stop and exit buttons; the block editor then gets its mode buttons,
 * drawing canvas, script panel, value overlays and variable dialogs, and the Python editor gets
 * its program field, completion component and console. runstate adds each editor's run-state
 * holders to its toolbox, and tmpinput gives every TMP_InputField the text child it needs. Each
 * editor's root object is deactivated last, so both start hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using RendaVel.Runtime.IGUI;

// Scene 3's programming: the block editor (its drawing canvas, palette and program, value and variable dialogs) and the Python editor
public static partial class scenebuilders
{
    static partial void programmingui(talsaromain t, GameObject canvas)
    {
        // The new index v is not passed on, because progmodechange takes no argument.
        t.progdropdown.onValueChanged.AddListener(v => t.progmodechange());

        // The block editor: its toolbox, the drawing canvas (display) and the script beside it
        iseditor e = editorcanvas(t, canvas, "scratch", t.exitscratch, "iscratcheditor", out t.scratchcanvas, out t.scratchtoolbox);
        t.iscratcheditor = e;
        e.blockandscript = build.button(t.scratchtoolbox, "onblockandscript", e.onblockandscript, "Blocs et script");
        e.blocks = build.button(t.scratchtoolbox, "onblock", e.onblock, "Blocs");
        e.script = build.button(t.scratchtoolbox, "onscript", e.onscript, "Script");
        // blockbutton and blockandscriptbutton hold the GameObjects of the same buttons kept in
        // blocks and blockandscript.
        e.blockbutton = e.blocks.gameObject;
        e.blockandscriptbutton = e.blockandscript.gameObject;
        GameObject blockcanvas = build.ui(e.gameObject, "blockcanvas");
        // The paint component and display go on the same blockcanvas object, and display is the
        // one kept on t.
        blockcanvas.AddComponent<RendaVelDrawingPaint>();
        t.display = blockcanvas.AddComponent<display>();
        GameObject scriptpanel = build.ui(e.gameObject, "scriptpanel");
        e.pythonprog = tmpinput(scriptpanel, "script");
        e.pythonprog.onValueChanged.AddListener(v => e.onmodifyscript());
        build.button(scriptpanel, "onok", e.onok, "Garder le script");
        build.button(scriptpanel, "oncancel", e.oncancel, "Annuler");
        // Each mode gets a one-object list: block mode the drawing canvas, script mode the script
        // panel.
        e.toshowinblockmode = new[] { blockcanvas };
        e.toshowinscriptmode = new[] { scriptpanel };
        // The console sits directly under the editor root, outside both mode lists.
        e.console = tmpinput(e.gameObject, "console");
        // The block editor's run-state holders go into its own toolbox (scratchtoolbox).
        runstate(e, t.scratchtoolbox);

        // A block's value: a text field or a list of choices, placed over the block
        e.uservalinput = build.ui(e.gameObject, "uservalinput");
        // The field is kept in no member, so it can be reached only through uservalinput.
        InputField val = build.input(e.uservalinput, "valfield");
        val.onValueChanged.AddListener(v => e.editvaluechange());
        val.onEndEdit.AddListener(v => e.editvalueenter());
        // Both value overlays start inactive.
        e.uservalinput.SetActive(false);
        e.userdropdown = build.ui(e.gameObject, "userdropdown");
        Dropdown dd = e.userdropdown.AddComponent<Dropdown>();
        // The caption is linked so that the dropdown can show its chosen option, but no options
        // are added here.
        dd.captionText = build.text(e.userdropdown, "Label", "");
        dd.onValueChanged.AddListener(v => e.optionvaluechange());
        e.userdropdown.SetActive(false);

        // Variables: add one, rename or delete one
        e.addavariable = build.panel(e.gameObject, "addavariable", "Nom de la variable");
        e.variablename = build.input(e.addavariable, "variablename");
        e.variablename.onValueChanged.AddListener(v => e.addavariablechanged());
        // Only the OK button is kept, as a GameObject, and the cancel button is not stored.
        e.addavariableokbutton = build.button(e.addavariable, "addaviableok", e.addaviableok, "OK").gameObject;
        build.button(e.addavariable, "addaviablecancel", e.addaviablecancel, "Annuler");
        // The rename panel has no fixed title, and the old name is shown in oldvariablename.
        e.editavariable = build.panel(e.gameObject, "editavariable", null);
        e.oldvariablename = build.text(e.editavariable, "oldvariablename", "");
        e.editvariablename = build.input(e.editavariable, "editvariablename");
        e.editvariablename.onValueChanged.AddListener(v => e.editavariablechanged());
        e.editavariableokbutton = build.button(e.editavariable, "editaviableok", e.editaviableok, "OK").gameObject;
        build.button(e.editavariable, "editaviabledelete", e.editaviabledelete, "Supprimer");
        build.button(e.editavariable, "editaviablecancel", e.editaviablecancel, "Annuler");
        // This runs after every child exists, so the whole block editor starts hidden while its
        // Canvas stays active.
        e.gameObject.SetActive(false);

        // The Python editor: the program with completion and colouring, its toolbox and console
        iseditor p = editorcanvas(t, canvas, "python", t.exitpython, "pythoneditor", out t.pythoncanvas, out t.pythontoolbox);
        t.pythoneditor = p;
        p.pythonprog = tmpinput(p.gameObject, "pythonprog");
        p.pythonprog.onValueChanged.AddListener(v => p.onmodifyscript());
        // The completion component sits on the Python editor root and is given the program field,
        // the highlight field and the window.
        completion c = p.gameObject.AddComponent<completion>();
        c.prog = p.pythonprog;
        c.syntaxhl = tmpinput(p.gameObject, "syntaxhl");
        c.completionwindow = build.panel(p.gameObject, "completionwindow", null);
        c.complist = build.ui<TextMeshProUGUI>(c.completionwindow, "complist");
        c.help = build.ui<TextMeshProUGUI>(c.completionwindow, "help");
        // The same console object is held twice, as t.pconsole and as p.console.
        t.pconsole = tmpinput(p.gameObject, "pconsole");
        p.console = t.pconsole;
        runstate(p, t.pythontoolbox);
        p.gameObject.SetActive(false);
    }

    // An editor's canvas (<kind>canvas) with its iseditor, which holds its toolbox (<kind>toolbox, hidden: run, stop, exit<kind>)
    static iseditor editorcanvas(talsaromain t, GameObject canvas, string kind, UnityAction onexit, string editor, out Canvas c, out GameObject toolbox)
    {
        // With kind "python", the objects are named pythoncanvas and pythontoolbox, and the exit
        // button is exitpython.
        c = build.ui<Canvas>(canvas, kind + "canvas");
        iseditor e = build.ui<iseditor>(c.gameObject, editor);
        toolbox = build.panel(e.gameObject, kind + "toolbox", null);
        build.button(toolbox, "runprog", t.runprog, "Lancer");
        build.button(toolbox, "stopprog", t.stopprog, "Arrêter");
        build.button(toolbox, "exit" + kind, onexit, "Sortir");
        return e;
    }

    static TMP_InputField tmpinput(GameObject parent, string name)
    {
        TMP_InputField f = build.ui<TMP_InputField>(parent, name);
        // The text child is assigned as the field's textComponent.
        f.textComponent = build.ui<TextMeshProUGUI>(f.gameObject, "Text");
        return f;
    }

    // The simulation's state (running or not) and the selected object's program state, each in a holder the editor shows
    static void runstate(iseditor e, GameObject toolbox)
    {
        e.running = build.ui(toolbox, "running");
        e.notrunning = build.ui(toolbox, "notrunning");
        // The program-state holders sit one level deeper than running and notrunning, inside their
        // own row objects.
        e.progrunning = build.ui(build.ui(toolbox, "progrunningrow"), "progrunning");
        e.prognotrunning = build.ui(build.ui(toolbox, "prognotrunningrow"), "prognotrunning");
    }
}
