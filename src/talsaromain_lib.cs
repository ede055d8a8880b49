/*
 * Helpers for the talsaromain MonoBehaviour: they fill the load and save dropdowns from delimited
 * strings, switch scene interaction (camera input, click selection, tool panels) off and on, pick
 * language-tagged text, and destroy loaded custom devices. disablesceneinteract and
 * enablesceneinteract share the interactdisabled flag, so a repeated call does nothing, and the
 * mouse-over and dialog-cancel handlers go through them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RLD;

public partial class talsaromain : MonoBehaviour
{
    private void toddfilelist(ref TMP_Dropdown dd, string s)

    // Based on a semicolon-separated list of values in the format "%text%icon%info%;%text2%icon2%info2%;.."
    // populate a dropdown of type dd.
    {
        // The load dropdown ldd keeps four parallel lists and admits only entries that pass
        // canbeaddedtosceneslist; any other dropdown keeps three lists, so a fourth field is
        // parsed but dropped.
        if (dd == ldd) {
            lddoptions = new List<string>();
            lddoptions2 = new List<string>();
            lddoptions3 = new List<string>();
            lddoptions4 = new List<string>();
        } else {
            sddoptions = new List<string>();
            sddoptions2 = new List<string>();
            sddoptions3 = new List<string>();
        }
        // Options are cleared and rebuilt from the new lists, so option index i matches index i of
        // each parallel list.
        dd.ClearOptions();
        string s1 = "";
        string s2 = "";
        string s3 = "";
        string s4 = "";
        int ps;
        int delim = 0;
        int delimcount = 1;
        for (ps=0; ps<s.Length; ps++)
            if (s[ps] == ';') {
                delimcount++;
                if (dd == ldd) {
                    if (canbeaddedtosceneslist(s1)) {
                        lddoptions.Add(s1);
                        lddoptions2.Add(s2);
                        lddoptions3.Add(s3);
                        lddoptions4.Add(s4);
                    }
                } else {
                    sddoptions.Add(s1);
                    sddoptions2.Add(s2);
                    sddoptions3.Add(s3);
                }
                s1 = "";
                s2 = "";
                s3 = "";
                s4 = "";
                delim = 0;
            } else {
                // Each '%' moves to the next field; fields after the fourth match no case and are
                // discarded. Example: "a%b%c;d" yields entries (a,b,c) and (d,"","").
                if (s[ps] == '%')
                    delim++;
                else {
                    switch (delim) {
						case 0:
							s1 = s1 + s[ps];
                            break;

                        case 1:
                            s2 = s2 + s[ps];
                            break;

                        case 2:
                            s3 = s3 + s[ps];
                            break;
                        
                        case 3:
                            s4 = s4 + s[ps];
                            break;
                    }
                }
            }
        if (dd == ldd) {
            // The text after the last ';' is added only when its first field is non-empty, so a
            // trailing ';' adds no blank entry, while an empty segment between two ';' still
            // reaches the save lists.
            if (s1.Length > 0)
                if (canbeaddedtosceneslist(s1)) {
                    lddoptions.Add(s1);
                    lddoptions2.Add(s2);
                    lddoptions3.Add(s3);
                    lddoptions4.Add(s4);
                }
            dd.AddOptions(lddoptions);
            pleaseopendd = dd;
        } else {
            if (s1.Length > 0) {
                sddoptions.Add(s1);
                sddoptions2.Add(s2);
                sddoptions3.Add(s3);
            }
            dd.AddOptions(sddoptions);
            pleaseopendd = dd;
        }
        // The confirm object is shown only when at least one option exists; for the load dropdown
        // lddvaluechange then runs once for the current selection.
        fileloadok.SetActive((dd.options.Count > 0) ? true : false);
        if (dd.options.Count > 0) {
            if (dd == ldd) {
                lddvaluechange();
            }
        }
    }
    /// <summary>
    /// Replaces every ';' with a newline, e.g. "a;b" becomes "a\nb".
    /// </summary>
    private string tofilelist(string s)
    {
        string ll = "";
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == ';') ll = ll + "\n"; else ll = ll + s[i];
        }
        return ll;
    }

    public void disablesceneinteract()
    {
        if (interactdisabled) return;
        interactdisabled = true;
        MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput = false;
        // The panel's prior active state is stored before hiding it; enablesceneinteract does not
        // reactivate panelobject or objecttoolbox but calls OnSelectionChanged(null) instead.
        savepanelactivated = panelobject.activeInHierarchy;
        panelobject.SetActive(false);
        // Toolbox and library are toggled only outside player mode.
        if (!playermode)
        {
            toolbox.SetActive(false);
            library.SetActive(false);
        }

        objecttoolbox.SetActive(false);
        RTObjectSelection.Get.Settings.CanClickSelect = false;
    }
    public void enablesceneinteract()
    {
        if (!interactdisabled) return;
        interactdisabled = false;
        MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput = true;
        if (!playermode)
        {
            toolbox.SetActive(true);
            library.SetActive(true);
        }
        RTObjectSelection.Get.Settings.CanClickSelect = true;
        OnSelectionChanged(null);
    }
    /// <summary>
    /// Returns the text after "[FR]" from the first such '|' segment when language.newlang is "fr",
    /// else from the first "[EN]" segment, else the input unchanged. Example: "[EN]Door|[FR]Porte"
    /// in French gives "Porte".
    /// </summary>
    public static string tolanguagespecific(string s)
    {
        if (s.IndexOf('|') < 0) return s;

        string[] ss = s.Split('|');
        for (int i = 0; i < ss.Length; i++)
        {
            if (ss[i].Length < 4) continue;
            if ((ss[i].Substring(0, 4) == "[FR]") && (language.newlang == "fr"))
                return ss[i].Substring(4);
        }
        for (int i = 0; i < ss.Length; i++)
        {
            if (ss[i].Length < 4) continue;
            if ((ss[i].Substring(0, 4) == "[EN]"))
                return ss[i].Substring(4);
        }
        return s;
    }

    public static string tolanguagespecific2(string s)
    {
        // Puts '|' before the last '[' when it is not at the start, so "[EN]Door[FR]Porte" becomes
        // "[EN]Door|[FR]Porte"; earlier tags stay joined.
        int i = s.LastIndexOf("[");
        if (i > 0)
        {
            if (s[i] != '|')
            {
                string s1 = s.Substring(0, i);
                string s2 = s.Substring(i);
                s = s1 + "|" + s2;
            }
        }
        return tolanguagespecific(s);
    }

    private void mouseover3drender()
    {
        // playermodemouseoverrender keeps these two handlers from repeating; entering the render
        // enables interaction, leaving disables it, and iseditor.disable is set the opposite way.
        if (!playermodemouseoverrender) {
            enablesceneinteract();
            playermodemouseoverrender = true;
            iseditor.disable = true;
        }
    }
    private void mousenotover3drender()
    {
        if (playermodemouseoverrender) {
            disablesceneinteract();
            playermodemouseoverrender = false;
            iseditor.disable = false;
        }
    }

    private void freeloadedcustomdevices()
    {
        // Each device is destroyed, then the list and customdevicesidspos are reset so new devices
        // start from position zero.
        for (int idpos = loadedcustomdevices.Count - 1; idpos >= 0; idpos--)
        {
            UnityEngine.Object.Destroy(loadedcustomdevices[idpos]);
        }
        loadedcustomdevices = new List<GameObject>();
        customdevicesidspos = 0;
    }

    private void cancelload()
	{
		// Clears the dialog flag and restores scene interaction.
		inloaddlg = false;
		enablesceneinteract();
	}
	private void cancelsave()
	{
		insavedlg = false;
		enablesceneinteract();
	}
}
