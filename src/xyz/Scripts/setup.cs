/*
 * Scene menu with scene sharing. Sharing out needs user status "2": xyz lists the user's cloud
 * scenes, the phase9 reply fills the file browser, and picking a file shows an encrypted share
 * code that can be mailed. Sharing in asks for a code, decrypts it and imports the scene, and the
 * phase26 reply reports the result. Update polls both replies and resets each phase to 0 once it
 * is handled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Security.Cryptography;
using SimpleFileBrowser;
using UnityEngine.Networking;
using System;

public class setup : MonoBehaviour
{
    public xyz xyz;
    public void home()
    {
        SceneManager.LoadScene(2);
    }

    public void setusers()
    {
        SceneManager.LoadScene(6);
    }

    public void setgroups()
    {
        SceneManager.LoadScene(7);
    }


    /// <summary>
    /// After a connection-code login, login maps the status to 5 or to a value starting with 6, so
    /// this check fails for such users.
    /// </summary>
    public void sharout()
    {

        if (login.talsarouserstatus == "2")
            xyz.getscenelist(login.talsarouserid, false);
        else
        {
            EasyMessageBox.Show(language.gettranslation("Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes"), null,null,null,false,null,"Ok", null, null,language.gettranslation("En savoir plus sur les versions"), delegate
            {
                if (language.newlang == "fr")
                {
                    Application.OpenURL("http://vendor.example?lang=fr");
                }
                else
                {
                    Application.OpenURL("http://vendor.example");
                }
            });
        }
    }
    /// <summary>
    /// The entered code is decrypted with xyz.DecryptString; a code that does not decrypt shows an
    /// error and imports nothing.
    /// </summary>
    public void sharin()
    {
        EasyMessageBox.Show(language.gettranslation("Entrez le code de partage"), null, null, null,false, null, "OK", null, null, "Annuler",null, null, null, null, null, null, false, "Code", null, delegate (string x1, string x2)
        {

            string datadescrypted = "";
            if (xyz.DecryptString(x1, ref datadescrypted))
            {

                        xyz.importsharedscene(login.talsarouserid, datadescrypted);
                    
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Le code est erronné"));
            }


            return;
        });
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Scene ids parallel to FileBrowserHelpers.cloudfiles, filled from the phase9 reply.
    /// </summary>
    List<string> ids;
    /// <summary>
    /// Finds the chosen path in cloudfiles and encrypts the id at the same index with key 0 to form
    /// the share code. An unmatched path shows nothing.
    /// </summary>
    private void dosharout(string path, bool exist, bool delete, bool ro, int id)
    {
        for(int i=0;i< ids.Count;i++)
        {
            if (FileBrowserHelpers.cloudfiles[i] == path)
            {
                string code="";
                xyz.CryptString(ids[i], ref code, 0);
                EasyMessageBox.Show(language.gettranslation("Code de partage :") + " " + code, null, null, null, false, null, language.gettranslation("Envoyer par email"), delegate
                {
                    string MailtoURL = "mailto:?subject=talsaro sharing code (" + path + ")&body=" + code;
                    Application.OpenURL(MailtoURL);
                }, null, "Cancel", delegate
                {
                });

                return;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only an answer starting with *OKI* counts as a successful import.
        if (xyz.phase26 == 3)
        {
            xyz.phase26 = 0;
            if (xyz.answer26 != null && xyz.answer26.Length >= 5 && xyz.answer26.Substring(0, 5) == "*OKI*")
            {
                EasyMessageBox.Show(language.gettranslation("Scène importée"));

            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("L'import a échoué"));
            }

        }


        if (xyz.phase9 == 3)
        {
            xyz.phase9 = 0;

            if (xyz.answer9 != null && xyz.answer9.Length >= 5)
                if (xyz.answer9.Substring(0, 5) == "*OKI*")
                {
                    // Entries are ';'-separated, and each one holds name, date, owner and id
                    // joined by '%'. For example *OKI*s1%d%o%17; gives one entry with id 17.
                    string[] cloudfiles = xyz.answer9.Substring(5).Split(';');
                    string[] filters = new string[] { "." };
                    FileBrowserHelpers.cloudfiles = new List<string>();
                    FileBrowserHelpers.cloudfilesdates = new List<string>();
                    FileBrowserHelpers.cloudfilesid = new List<string>();
                    FileBrowserHelpers.cloudfilesowner = new List<string>();
                    ids = new List<string>();
                    for (int i = 0; i < cloudfiles.Length; i++)
                    {
                        string[] cloudfile = cloudfiles[i].Split('%');
                        // Names of 3 characters or fewer are skipped, including the empty entry
                        // after a trailing ';'.
                        if (cloudfile[0].Length > 3)
                        {
                            FileBrowserHelpers.cloudfiles.Add(cloudfile[0]);
                            FileBrowserHelpers.cloudfilesdates.Add(cloudfile[1]);
                            FileBrowserHelpers.cloudfilesid.Add(cloudfile[3]);
                            FileBrowserHelpers.cloudfilesowner.Add(cloudfile[2]);
                            ids.Add(cloudfile[3]);
                        }
                    }
                    // The browser is reset and switched to mode 1 before it shows the cloud list;
                    // dosharout receives the selection.
                    FileBrowser.reset();
                    FileBrowserHelpers.Mode = 1;
                    FileBrowser.Mode = 1;
                    FileBrowser.SetFilters(true, filters);
                    FileBrowser.lang = language.newlang;
                    FileBrowser.ShowLoadDialog(dosharout, null, false, "", language.gettranslation("Sélection d'une scène à partager"), language.gettranslation("Sélectionner"), language.gettranslation("Annuler"), "");

                }

        }
    }


}
