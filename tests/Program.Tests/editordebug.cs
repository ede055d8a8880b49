using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class editordebugtests
{
    readonly ITestOutputHelper o;
    public editordebugtests(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void dbg()
    {
        app.signedin("3");
        talsaromainmenu.mode = 0;
        app.load(3);
        var mf = typeof(talsaromain).GetField("msg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); var w = System.Diagnostics.Stopwatch.StartNew(); do Host.Frame(); while ((talsaromain.interactdisabled || (Object)mf.GetValue(Object.FindObjectOfType<talsaromain>()) != null) && w.ElapsedMilliseconds < 8000);
        Host.RunFrames(5);
        o.WriteLine(app.run("click Canvas/edittoolbox/library/text3d"));
        mf = typeof(talsaromain).GetField("msg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance); w = System.Diagnostics.Stopwatch.StartNew(); do Host.Frame(); while ((talsaromain.interactdisabled || (Object)mf.GetValue(Object.FindObjectOfType<talsaromain>()) != null) && w.ElapsedMilliseconds < 8000);
        Host.RunFrames(5);
        var m = Object.FindObjectsOfType<msystem>()[0];
        RLD.RTObjectSelection.Get.SetSelectedObjects(new System.Collections.Generic.List<GameObject> { m.gameObject });
        o.WriteLine(app.run("wait 0.1"));
        o.WriteLine(app.run("show"));
        o.WriteLine(app.run("type thetext Bonjour"));
        o.WriteLine(app.run("wait 0.1"));
        o.WriteLine("TM=" + m.GetComponent<text3d>().TM.text);
    }
}
