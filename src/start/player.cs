using UnityEngine;

// Scene 3, the player's own controls: the editor's switch to the player and back, the player's way out, the keyboard states
// that a multi-user client sends to its master
public static partial class scenebuilders
{
    static void playerui(talsaromain t, GameObject canvas)
    {
        build.button(t.edittoolbox, "setplayermode", t.setplayermode, "Joueur");
        build.button(t.playtoolbox, "seteditmode", t.seteditmode, "Editeur");
        build.button(t.onlyplaytoolbox, "quit", t.quit, "Quitter");
        canvas.AddComponent<keystats>();
    }
}
