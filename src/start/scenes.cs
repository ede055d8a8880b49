/*
 * Registers the eight scenes with Host, each under its index, its name and its builder. The
 * language and login scenes are built here in code: a canvas, the behaviours it carries, the
 * widgets wired to their handlers, and then build.fill.
 */
using UnityEngine;
using UnityEngine.UI;

// The scenes by index, as the LoadScene calls name them (shared/DESIGN.md, The start)
public static partial class scenebuilders
{
    public static void register()
    {
        // Each scene is given both an index and a name, from 0 to 7.
        Host.RegisterScene(0, "startwebgl", scene0);
        Host.RegisterScene(1, "login", scene1);
        Host.RegisterScene(2, "talsaromainmenu", scene2);
        Host.RegisterScene(3, "talsaromain", scene3);
        Host.RegisterScene(4, "talsarodeviceeditor", scene4);
        Host.RegisterScene(5, "setup", scene5);
        Host.RegisterScene(6, "mainscript", scene6);
        Host.RegisterScene(7, "mainscriptgrps", scene7);
    }

    // Language choice
    static void scene0()
    {
        GameObject c = build.canvas("Canvas");
        language l = c.AddComponent<language>();
        startwebgl s = c.AddComponent<startwebgl>();
        // startwebgl is linked to the language component on the same canvas.
        s.L = l;
        // The options keep this order, so index 0 is "Français" and index 5 is "Hrvatski". The
        // handler does not receive the index.
        s.languageselect = build.dropdown(c, "languageselect", "Français", "English", "中文", "Español", "Català", "Hrvatski");
        s.languageselect.onValueChanged.AddListener(v => s.onchangelanguage());
        // Only the button's Text child is kept, found through GetComponentInChildren.
        s.buttontext = build.button(c, "onpointerdown", s.onpointerdown, "Cliquez ou touchez l'écran").GetComponentInChildren<Text>();
        // build.fill runs after every explicit assignment.
        build.fill(s);
    }

    // Login
    static void scene1()
    {
        GameObject c = build.canvas("Canvas");
        xyz x = c.AddComponent<xyz>();
        login g = c.AddComponent<login>();
        // The language component is added, but login keeps no reference to it.
        c.AddComponent<language>();
        g.xyz = x;
        g.name = build.input(c, "name", "Saisissez votre identifiant...");
        g.name.onValueChanged.AddListener(v => g.usernamechanged());
        g.password = build.input(c, "password", "Saisissez votre mot de passe...");
        g.connectioncode = build.input(c, "connectioncode", "ou saisissez un code de connexion...");
        g.loginbutton = build.button(c, "_login", g._login, "Connexion");
        // The sign-in button is given a null action.
        g.signinbutton = build.button(c, "signin", null, "Créer un compte");
        g.dropdownquality = build.dropdown(c, "quality", "Très basse", "Basse", "Moyenne", "Haute", "Très haute", "Ultra");
        g.qualityddfr = g.dropdownquality.gameObject;
        // The options are unsorted: index 0 is "50", index 4 is "100" and index 5 is "1000". Both
        // dropdowns call setquality without passing it their value.
        g.maxfps = build.dropdown(c, "maxfps", "50", "20", "10", "5", "100", "1000");
        g.dropdownquality.onValueChanged.AddListener(v => g.setquality());
        g.maxfps.onValueChanged.AddListener(v => g.setquality());
        // These three buttons get no label argument.
        build.button(c, "onfullscreenmode", g.onfullscreenmode);
        build.button(c, "onfreelicenserequest", g.onfreelicenserequest);
        build.button(c, "quit", g.quit);
        g.waitpanel = build.panel(c, "waitpanel", "Connexion en cours...");
        build.button(g.waitpanel, "logincancel", g.logincancel, "Annuler");
        g.failedpanel = build.panel(c, "failedpanel", "La connexion a échouée, vérifiez svp vos informations de connexion.");
        build.button(g.failedpanel, "failedok", g.failedok, "OK");
        g.failedpaneltoomuchusers = build.panel(c, "failedpaneltoomuchusers", "La connexion a échouée, il y a trop d'utilisateurs connectés par rapport à ce qu'autorise la licence.");
        build.button(g.failedpaneltoomuchusers, "failedok2", g.failedok2, "OK");
        g.failedpanellicenseoutofdate = build.panel(c, "failedpanellicenseoutofdate", "La connexion a échouée, la licence est périmée.");
        build.button(g.failedpanellicenseoutofdate, "failedok3", g.failedok3, "OK");
        g.loggedpanel = build.panel(c, "loggedpanel", null);
        // xyz is filled before login.
        build.fill(x);
        build.fill(g);
    }
}
