using System.Diagnostics;
using UnityEngine;
using Xunit;

// Scenes 0 and 1: language, start, login refused by the licence check, login options
public class starttests
{
    [Fact]
    public void choosing_a_language_translates_the_scene_and_sets_the_endpoint()
    {
        app.load(0);
        app.run("choose Canvas/languageselect 1");
        Assert.Contains("Click or touch the screen", app.run("show"));
        Assert.Equal("http://www.publisher.example/xyz/xyz2.php", xyz.endpoint);
        app.run("choose Canvas/languageselect 2");
        Assert.Equal("http://203.0.113.10/xyz/xyz2.php", xyz.endpoint);
        app.run("choose Canvas/languageselect 0");
        Assert.Contains("Cliquez ou touchez l'écran", app.run("show"));
    }

    [Fact]
    public void start_opens_the_login_scene()
    {
        app.load(0);
        app.run("click onpointerdown");
        Assert.Equal("login", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Contains("_login", app.run("show"));
    }

    [Fact]
    public void a_login_is_refused_by_the_server_and_the_failed_panel_shows()
    {
        app.load(1);
        app.run("type Canvas/name prof");
        app.run("type Canvas/password secret");
        app.run("click _login");
        Assert.True(app.until(() => GameObject.Find("Canvas/failedpanel") != null));
        Assert.Contains("La connexion a échouée", app.run("show"));
        app.run("click failedok");
        Assert.Null(GameObject.Find("Canvas/failedpanel"));
        Assert.Equal("1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex.ToString());
    }

    [Fact]
    public void a_connection_code_hides_the_name_and_is_refused_too()
    {
        app.load(1);
        string code = "";
        string pw = "";
        xyz x = Object.FindObjectOfType<xyz>();
        x.CryptString("pw1", ref pw);
        x.CryptString("eleve§" + pw, ref code);
        app.run("type Canvas/connectioncode " + code);
        Assert.DoesNotContain("Canvas/name", app.run("show"));
        app.run("click _login");
        Assert.Equal(code, login.lastconnectioncode);
        Assert.True(app.until(() => GameObject.Find("Canvas/failedpanel") != null));
    }

    [Fact]
    public void the_wait_panel_shows_while_the_server_is_slow_and_logincancel_cancels_the_wait()
    {
        app.load(1);
        serverhost.Delay = 3000;
        try
        {
            app.run("type Canvas/name prof");
            app.run("click _login");
            Assert.Contains("Canvas/waitpanel/logincancel button", app.run("show"));
            app.run("click logincancel");
            Assert.Equal(10, xyz.phase13);
            Assert.DoesNotContain("waitpanel", app.run("show"));
        }
        finally { serverhost.Delay = 0; }
    }

    [Fact]
    public void the_login_options_act()
    {
        app.load(1);
        app.run("choose Canvas/maxfps 1");
        Assert.Equal(20, Application.targetFrameRate);
        bool full = Screen.fullScreen;
        app.run("click onfullscreenmode");
        Assert.NotEqual(full, Screen.fullScreen);
        app.run("type Canvas/name a*b;c");
        Assert.Contains("Canvas/name input \"abc\"", app.run("show"));
        Assert.Contains("https://www.vendor.example/contact", app.run("click onfreelicenserequest"));
        app.run("click quit");
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void the_program_started_with_a_code_on_its_command_line_puts_it_in_the_login()
    {
        ProcessStartInfo si = new ProcessStartInfo("dotnet", "\"" + typeof(start).Assembly.Location + "\" CODE=ABC123")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using (Process p = Process.Start(si))
        {
            p.StandardInput.WriteLine("click onpointerdown");
            p.StandardInput.WriteLine("show");
            p.StandardInput.WriteLine("quit");
            string o = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Contains("Canvas/connectioncode input \"ABC123\"", o);
            Assert.DoesNotContain("Canvas/name input", o);
        }
    }
}
