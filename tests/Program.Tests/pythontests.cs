/*
 * Drives the scene editor's Python editor for a selected mBot through app.run commands, stepping
 * frames with Host.RunFrames and polling with app.until. Each test opens the editor with
 * openpython, types a program into pythonprog and, where it runs one, clicks runsim before
 * runprog. It then checks the robot's parts, the ipython running state, or the console text read
 * by console(). Before a new program is typed, the running one is ended with stopprog and stopsim.
 * The saving test round-trips the program text through programtobytes and bytestoprogram.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Python programs written in the editor for the selected mBot and run on it (the PythonSharp adapter over IronPython)
public class pythontests
{
	// The scene editor, an mBot from the library selected, its Python editor opened (Programmer with "Python")
	static GameObject openpython()
	{
		GameObject g = programeditor.open(2);
		Host.RunFrames(12);
		return g;
	}

	/// <summary>
	/// The console text of the scene's talsaromain, which the tests check by substring or, once, in
	/// full.
	/// </summary>
	static string console() => Object.FindObjectOfType<talsaromain>().pconsole.text;

	[Fact]
	public void the_editor_completes_the_mbot_words_and_colours_the_text()
	{
		openpython();
		// The \\n in the C# literal reaches the command as \n, which becomes a newline in the
		// program, as the exact prog compared in the saving test shows.
		app.run("type pythonprog \"import mbot\\nmbot.m\"");
		Host.RunFrames(4);
		string s = app.run("show");
		Assert.Contains("import mbot", s);
		Assert.Contains("<color=#006000ff>import</color>", s);
		Assert.Contains("mbot.mot(", GameObject.Find("complist").GetComponent<TMPro.TMP_Text>().text);
	}

	[Fact]
	public void a_program_drives_the_wheels_lights_the_led_prints_and_loops_until_stopped()
	{
		GameObject g = openpython();
		// mot(50,50) is expected as a target velocity of 100 on each wheel, and usdist() as 400
		// with nothing in front. The closing loop keeps the program running so that isrunning()
		// can be checked.
		app.run("type pythonprog \"import mbot\\nmbot.mot(50,50)\\nmbot.rightled(100,0,0)\\nprint(mbot.usdist())\\nwhile True:\\n    time.sleep(0.1)\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		Host.RunFrames(10);
		mbot r = g.GetComponent<mbot>();
		Assert.Equal(100f, r.lwheel.motor.targetVelocity);
		Assert.Equal(100f, r.rwheel.motor.targetVelocity);
		Assert.Equal(new Color(1, 0, 0), r.ledr.material.GetColor("_Color"));
		Assert.Contains("400", console());
		ipython ip = g.GetComponent<ipython>();
		Assert.True(ip.isrunning());
		app.run("click pythontoolbox/stopprog");
		Host.RunFrames(3);
		Assert.False(ip.isrunning());
	}

	[Fact]
	public void errors_are_reported_in_the_console()
	{
		GameObject g = openpython();
		app.run("type pythonprog \"import mbot\\nmbot.mot(1)\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		// On failure, the current console text is given as the assertion's message.
		Assert.True(app.until(() => console().Contains("mbot.mot expect 2 arguments"), 100), console());
		app.run("click pythontoolbox/stopprog");
		app.run("click stopsim");
		// An unclosed bracket cannot be parsed, so only the word "line" of the report is checked.
		app.run("type pythonprog \"x = (\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		Assert.True(app.until(() => console().Contains("line"), 100), console());
		app.run("click pythontoolbox/stopprog");
		app.run("click stopsim");
		app.run("type pythonprog \"mbot.mot(50,50)\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		Assert.True(app.until(() => console().Contains("no mbot module imported"), 100), console());
	}

	// A runtime error comes once in the console, without the stand-in's stack
	[Fact]
	public void a_runtime_error_is_printed_once()
	{
		openpython();
		app.run("type pythonprog \"import mbot\\nmbot.mot(1)\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		Assert.True(app.until(() => console().Contains("expect"), 100));
		Host.RunFrames(5);
		// The whole console is compared after five more frames, so a repeated report or an added
		// stack would fail the check.
		Assert.Equal(" mbot.mot expect 2 arguments", console());
	}

	[Fact]
	public void the_program_text_is_kept_with_the_object()
	{
		GameObject g = openpython();
		app.run("type pythonprog \"import mbot\\nmbot.mot(10,20)\\n\"");
		app.run("click exitpython");
		Assert.Equal("import mbot\nmbot.mot(10,20)\n", g.GetComponent<ipython>().prog);
		byte[] b = talsaromain.programtobytes(g);
		g.GetComponent<ipython>().prog = "";
		// A result of zero or more is taken as success.
		Assert.True(talsaromain.bytestoprogram(b, new List<GameObject> { g }) >= 0);
		Assert.Equal("import mbot\nmbot.mot(10,20)\n", g.GetComponent<ipython>().prog);
	}

	[Fact]
	public void a_busy_loop_does_not_hold_the_frames_and_stop_ends_it()
	{
		GameObject g = openpython();
		app.run("type pythonprog \"n = 0\\nwhile True:\\n    n += 1\\n\"");
		app.run("click runsim");
		app.run("click pythontoolbox/runprog");
		int f = Time.frameCount, t = System.Environment.TickCount;
		Host.RunFrames(5);
		// Five frames must pass within three seconds even though the program never sleeps.
		Assert.Equal(f + 5, Time.frameCount);
		Assert.True(System.Environment.TickCount - t < 3000);
		ipython ip = g.GetComponent<ipython>();
		Assert.True(ip.isrunning());
		app.run("click pythontoolbox/stopprog");
		// This is checked without running any further frame.
		Assert.False(ip.isrunning());
	}
}
