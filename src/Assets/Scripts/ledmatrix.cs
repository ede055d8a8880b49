using UnityEngine;

// Matrice de leds de Codey: affiche un texte court tel quel, fait défiler un texte long
// et signale à codeyrocky la fin d'un défilement complet (bloc "Afficher ... jusqu'à fait")
public class ledmatrix : MonoBehaviour
{
    public string curstring = "";
    public string shown = "";          // partie du texte visible sur la matrice
    public int nbchars = 2;            // caractères affichables sans défilement
    public float scrolldelay = 0.15f;  // secondes par caractère de défilement

    int scrollpos = 0;
    float scrolltime = 0;

    public void settext(string s)
    {
        if (s == null) s = "";
        curstring = s;
        scrollpos = 0;
        scrolltime = 0;
        refresh();
    }

    void refresh()
    {
        if (curstring.Length <= nbchars) shown = curstring;
        else shown = curstring.Substring(scrollpos, Mathf.Min(nbchars, curstring.Length - scrollpos));
        TextMesh tm = GetComponentInChildren<TextMesh>();
        if (tm) tm.text = shown;
    }

    void FixedUpdate()
    {
        if (curstring.Length <= nbchars) return;
        scrolltime += Time.fixedDeltaTime;
        if (scrolltime < scrolldelay) return;
        scrolltime = 0;
        scrollpos++;
        if (scrollpos >= curstring.Length)
        {
            // défilement terminé: on recommence et on prévient Codey
            scrollpos = 0;
            codeyrocky cr = GetComponentInParent<codeyrocky>();
            if (cr) cr.waitdisplaystrdone = 0;
        }
        refresh();
    }
}
