/*
 * Tracks a challenge as a fixed number of steps that can end in any order, plus an abort carrying
 * a message. Call initialize first to size the steps. Every change redraws a single message box
 * that lists the steps.
 */
using UnityEngine;

// suivi des étapes d'un défi (mode player), appelé par le manager
public static class challengehandle
{
    public static bool[] steps = new bool[0];
    public static bool aborted = false;
    public static bool finished = false;
    public static string message = "";
    static EasyMessageBox box;

    public static void initialize(int nbsteps)
    {
        if (nbsteps < 0) nbsteps = 0;
        steps = new bool[nbsteps];
        aborted = false;
        finished = false;
        message = "";
        show();
    }
    public static void endstep(int step)
    {
        // Out-of-range, repeated or post-abort steps return early, so the box is not redrawn for
        // them.
        if (aborted || step < 0 || step >= steps.Length || steps[step]) return;
        steps[step] = true;
        int done = 0;
        for (int i = 0; i < steps.Length; i++) if (steps[i]) done++;
        // With zero steps this is never reached, because every index fails the range check.
        if (done == steps.Length) finished = true;
        show();
    }
    public static void abort(string m)
    {
        // Once finished, an abort is ignored.
        if (aborted || finished) return;
        aborted = true;
        message = m;
        show();
    }
    static void show()
    {
        string s = language.gettranslation("Défi") + " :";
        for (int i = 0; i < steps.Length; i++) s += " " + (i + 1) + (steps[i] ? "[x]" : "[ ]");
        if (finished) s += " " + language.gettranslation("Défi terminé !");
        if (aborted) s += " " + language.gettranslation("Perdu") + " : " + message;
        Debug.Log(s);
        // Destroying the previous box keeps a single box on screen.
        if (box) Object.Destroy(box.gameObject);
        box = EasyMessageBox.Show(s);
    }
}
