using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

// Scene 3, the scene editor (issue 4): behind the licence check, a Standard status
public class editortests
{
    readonly ITestOutputHelper o;
    public editortests(ITestOutputHelper o) { this.o = o; }

    static string open()
    {
        app.signedin("3");
        talsaromainmenu.mode = 0;
        return app.load(3);
    }

    [Fact]
    public void the_editor_opens()
    {
        string log = open();
        o.WriteLine(log);
        o.WriteLine(app.run("show"));
        var lib = GameObject.Find("Canvas/edittoolbox/library"); o.WriteLine("lib " + (lib == null ? "null" : lib.transform.childCount.ToString()));
    }
}
