// Modes de talsaromainmenu.mode (0 édition, 1 player, 2 éditeur de systèmes)
public static class EMode
{
    // ouvrir en édition (la solution d'un élève)
    public const int ReadWrite = 0;
}
