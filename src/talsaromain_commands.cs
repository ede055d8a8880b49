/*
 * Editor commands for the main scene: switching the transform gizmo, clearing and cloning scene
 * objects, and the dialog-driven loading, saving and deleting of scenes and per-object programs
 * through `xyz`. Several public entry points only set a request flag (`pleasedonewscene`,
 * `pleaseduplicate`, `pleasedeleteselectedobject`, `pleasedosave`, `pleaseopenscratch`) and
 * return, leaving the work to the matching `do...` code. Saving runs `save()`/`saveprog()`, which
 * request a file list and open `filesavedlg`, then `saveok()`, then either `pleasedosave` directly
 * or the overwrite warning and `overwriteok()`. Loading runs `load()`/`loadprog()`, then
 * `loadok()`, which dispatches on `filemode` (0 scene, 1 program) to `doload()`/`doprogload()`.
 * The underscore methods share a `(path, exist, delete, ro, id)` signature and confirm overwrites
 * and deletions with `EasyMessageBox`, re-enabling scene interaction on every button.
 */
using System;
using System.Collections.Generic;
using RLD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XenStudio.UI;

public partial class talsaromain : MonoBehaviour
{
    /// <summary>
    /// Cycles the active tool: universal goes to move, move to rotation, rotation to scale, and
    /// scale or no gizmo (after `hidegizmos`) to universal. Because `scale()` and `universal()`
    /// fall back to `translate()` when the selection cannot be scaled, the cycle can land on the
    /// move gizmo early. For example, from rotation with an object lacking `msystem`, it goes
    /// straight to move.
    /// </summary>
    public void gizmoselect()
    {
        if (activeGizmo == universalGizmo)
        {
            translate();
            return;
        }
        if (activeGizmo == moveGizmo)
        {
            rotate();
            return;
        }
        if (activeGizmo == rotationGizmo)
        {
            scale();
            return;
        }
        universal();
    }

    /// <summary>
    /// Returns true only if every selected object has an `msystem` whose `cansetscale` is set. A
    /// missing component counts as not scalable. An empty selection returns true.
    /// </summary>
    private bool canscaleselected()
    {
        for (int i = 0; i < selectedObjects.Count; i++)
        {
            msystem component = selectedObjects[i].GetComponent<msystem>();
            if (component == null || !component.cansetscale)
            {
                return false;
            }
        }
        return true;
    }

    private void hidegizmos()
    {
        // Clearing `activeGizmo` makes the next `gizmoselect()` fall through to `universal()`.
        activeGizmo = null;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(false);
        rotationGizmo.SetEnabled(false);
        ogselect.SetActive(false);
    }

    /// <summary>
    /// Each of the four tool methods enables exactly one gizmo, stores it in `activeGizmo` for
    /// `gizmoselect()` to compare against, shows `ogselect`, and sets the matching sprite on
    /// `gselect`. This one applies the same scale check as `scale()`.
    /// </summary>
    private void universal()
    {
        if (!canscaleselected())
        {
            translate();
            return;
        }
        ogselect.SetActive(true);
        gselect.image.sprite = ug;
        activeGizmo = universalGizmo;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(true);
        rotationGizmo.SetEnabled(false);
    }

    /// <summary>
    /// Move has no precondition, so it is the fallback target of `universal()` and `scale()`.
    /// </summary>
    private void translate()
    {
        ogselect.SetActive(true);
        gselect.image.sprite = tg;
        activeGizmo = moveGizmo;
        moveGizmo.SetEnabled(true);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(false);
        rotationGizmo.SetEnabled(false);
    }

    private void rotate()
    {
        ogselect.SetActive(true);
        gselect.image.sprite = rg;
        activeGizmo = rotationGizmo;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(false);
        rotationGizmo.SetEnabled(true);
    }

    private void scale()
    {
        if (!canscaleselected())
        {
            translate();
            return;
        }
        ogselect.SetActive(true);
        gselect.image.sprite = sg;
        activeGizmo = scaleGizmo;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(true);
        universalGizmo.SetEnabled(false);
        rotationGizmo.SetEnabled(false);
    }

    /// <summary>
    /// Confirms discarding unsaved changes. It only requests the new scene, and any
    /// `loadprocessing` set by `load()` is left as it is.
    /// </summary>
    public void erasecurrentok()
    {
        pleasedonewscene = true;
        confirmerasecurrent.SetActive(false);
    }

    /// <summary>
    /// Clearing `loadprocessing` abandons a `load()` that was waiting on this confirmation.
    /// </summary>
    public void erasecurrentcancel()
    {
        loadprocessing = false;
        confirmerasecurrent.SetActive(false);
    }

    /// <summary>
    /// With unsaved changes (`scenechanged`), it only opens the confirmation panel, whose OK button
    /// goes through `erasecurrentok()` to set the same flag.
    /// </summary>
    public void newscene()
    {
        if (scenechanged)
        {
            confirmerasecurrent.SetActive(true);
            return;
        }
        pleasedonewscene = true;
    }

    /// <summary>
    /// Empties the scene. It ends any remote session, clears the selection, leaves the scratch
    /// editor if it is open, destroys every object carrying `msystem`, stops the simulation, clears
    /// the selection again, and marks the scene unchanged.
    /// </summary>
    public void donewscene()
    {
        talsaromain.multiuserclientsessionid = null;
        // Exceptions from closing the remote session are swallowed, so the rest of the scene reset
        // still runs.
        try
        {
            if (isremotesession > 0)
            {
                isremotesession = 0;
                if (Remote.connected)
                {
                    Remote.closesession();
                    webicon.SetActive(false);
                    pleasecloseremote = 100;
                }
            }
        }
        catch (Exception)
        {
        }
        // The selection is cleared before destroying, so it does not keep references to objects
        // about to be removed.
        MonoSingleton<RLD.RTObjectSelection>.Get.ClearSelection(true);
        if (iscratcheditor.INTER)
        {
            exitscratch();
        }
        // `FindObjectsOfType` does not return inactive objects, so only active objects with
        // `msystem` are destroyed here.
        GameObject[] array = GameObject.FindObjectsOfType<GameObject>();
        for (int i = 0; i < array.Length; i++)
        {
            msystem component = array[i].GetComponent<msystem>();
            if (component)
            {
                // `Destroy` takes effect at the end of the frame, so these objects still exist
                // while `stopsim()` runs below.
                GameObject.Destroy(array[i]);
            }
        }
        stopsim();
        MonoSingleton<RLD.RTObjectSelection>.Get.ClearSelection(true);
        scenechanged = false;
    }

    public void deleteobject()
    {
        // Deletion is only requested here, through the flag.
        pleasedeleteselectedobject = true;
    }

    public void fittoview()
    {
        // Frames the camera on the combined world bounding box of the current selection.
        MonoSingleton<RLD.RTFocusCamera>.Get.Focus(MonoSingleton<RLD.RTObjectSelection>.Get.GetWorldAABB());
    }

    /// <summary>
    /// Produces the next name in a numbered series. It increments the run of trailing digits, or
    /// appends "2" when there is none. Examples: "robot" gives "robot2", "robot2" gives "robot3",
    /// "arm09" gives "arm10" (leading zeros are lost), "7" gives "8", and "" gives "2".
    /// </summary>
    private string nextindice(string s)
    {
        string text = "";
        string text2 = "";
        if (s.Length == 0)
        {
            return "2";
        }
        int i;
        // Walks back from the end to the last non-digit character. The loop ends with `i == -1` if
        // the whole string is digits.
        for (i = s.Length - 1; i >= 0; i--)
        {
            if (s[i] < '0' || s[i] > '9')
            {
                break;
            }
        }
        // After the increment, `i` is the start of the trailing digit run, or `s.Length` if there
        // is none. `text2` is the prefix before it.
        i++;
        text2 = s.Substring(0, i);
        // True exactly when a trailing digit run exists.
        if (i < s.Length && s[i] >= '0' && s[i] <= '9')
        {
            uint num;
            // The `TryParse` result is ignored. A run too long for `uint` leaves `num` at 0,
            // giving suffix "1", and "4294967295" wraps to "0" through unchecked addition.
            uint.TryParse(s.Substring(i), out num);
            num += 1U;
            text = num.ToString();
            return text2 + text;
        }
        return text2 + "2";
    }

    /// <summary>
    /// Before requesting duplication, it undoes the I/O monitoring view. It stops monitoring on
    /// `savemsystem`, puts `saveioschild` back under `saveiosparent` if both exist, hides the
    /// child, and then drops both references. The reparenting must happen before the child
    /// reference is cleared.
    /// </summary>
    public void cloneobject()
    {
        if (savemsystem)
        {
            savemsystem.GetComponent<msystem>().monitoredios = false;
            savemsystem = null;
        }
        if (saveioschild && saveiosparent)
        {
            saveioschild.transform.SetParent(saveiosparent.transform);
        }
        if (saveioschild)
        {
            saveioschild.SetActive(false);
            saveioschild = null;
        }
        pleaseduplicate = true;
    }

    /// <summary>
    /// Duplicates the selection and then copies per-object data in three passes. Each pass pairs
    /// `DuplicateParents[i]` with `selectedObjects[i]` by index, so it relies on both lists being
    /// in the same order and on `selectedObjects` having at least as many entries.
    /// </summary>
    private void docloneobject()
    {
        ObjectSelectionDuplicationResult objectSelectionDuplicationResult = MonoSingleton<RLD.RTObjectSelection>.Get.Duplicate();
        if (objectSelectionDuplicationResult.DuplicateParents.Count > 0)
        {
            int i = 0;
            while (i < objectSelectionDuplicationResult.DuplicateParents.Count)
            {
                interpretor component = objectSelectionDuplicationResult.DuplicateParents[i].GetComponent<interpretor>();
                interpretor component2 = selectedObjects[i].GetComponent<interpretor>();
                if (component && component2)
                {
                    // The interpreter state is copied through `display.duplicate` rather than
                    // assigned.
                    component.myiS = global::display.duplicate(component2.myiS);
                }
                i++;
            }
        }
        if (objectSelectionDuplicationResult.DuplicateParents.Count > 0)
        {
            int j = 0;
            while (j < objectSelectionDuplicationResult.DuplicateParents.Count)
            {
                ipython component3 = selectedObjects[j].GetComponent<ipython>();
                ipython component4 = objectSelectionDuplicationResult.DuplicateParents[j].GetComponent<ipython>();
                if (component4 && component3)
                {
                    // The program is assigned from source to duplicate, not passed through a
                    // duplicate call.
                    component4.prog = component3.prog;
                }
                j++;
            }
        }
        if (objectSelectionDuplicationResult.DuplicateParents.Count > 0)
        {
            int k = 0;
            while (k < objectSelectionDuplicationResult.DuplicateParents.Count)
            {
                msystem component5 = selectedObjects[k].GetComponent<msystem>();
                msystem component6 = objectSelectionDuplicationResult.DuplicateParents[k].GetComponent<msystem>();
                if (component6 && component5)
                {
                    // The display name gets the next index (for example "motor1" becomes "motor2")
                    // before `clone` copies the rest of the state from the source.
                    component6.displayname = nextindice(component5.displayname);
                    component6.clone(component5);
                }
                k++;
            }
        }
        // The duplicates replace the originals as the selection.
        MonoSingleton<RLD.RTObjectSelection>.Get.SetSelectedObjects(objectSelectionDuplicationResult.DuplicateParents, false);
        // Only the first duplicate's `msubsystem`, if it has one, gets a cold start.
        msubsystem component7 = (objectSelectionDuplicationResult.DuplicateParents.Count > 0) ? objectSelectionDuplicationResult.DuplicateParents[0].GetComponent<msubsystem>() : null;
        if (component7)
        {
            component7.coldstart();
        }
        // Called explicitly after the selection has been replaced.
        OnSelectionChanged(null);
        // Shows the clone confirmation for half a second.
        showmsg(msgs[MSG_CLONEOK], 0.5f, "");
    }

    public void snapobject()
    {
        // Sets `Hotkeys.globalactivekey` instead of snapping directly.
        Hotkeys.globalactivekey = KeyCode.LeftBracket;
    }

    /// <summary>
    /// Entering the library area shows it and cancels any pending exit. Leaving it only sets
    /// `endoverlib`.
    /// </summary>
    public void onoverlibrary()
    {
        endoverlib = false;
        showlib = true;
    }

    public void onexitoverlibrary()
    {
        endoverlib = true;
    }

    /// <summary>
    /// File-dialog callback for programs. With `delete`, a read-only file gets an OK box; otherwise
    /// Yes deletes the program of the first selected object's `msystem`. Without `delete`, it loads
    /// into the target object. Every branch resets `inloaddlg`, and every deletion branch restores
    /// scene interaction.
    /// </summary>
    private void _doprogload(string path, bool exist, bool delete, bool ro, int id)
    {
        if (delete)
        {
            if (ro)
            {
                EasyMessageBox.Show(language.gettranslation("Le fichier est en lecture seule"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                inloaddlg = false;
                enablesceneinteract();
                return;
            }
            string text = language.gettranslation("Supprimer") + " " + tolanguagespecific2(path) + "?";
            EasyMessageBox.Show(text, null, null, null, false, null, language.gettranslation("Oui"), delegate()
            {
                inloaddlg = false;
                enablesceneinteract();
                showmsg(msgs[MSG_DELETING], 120f, "");
                msystem msystem = (selectedObjects.Count > 0) ? selectedObjects[0].GetComponent<msystem>() : null;
                if (msystem)
                {
                    showmsg(msgs[MSG_DELETING], 120f, "");
                    xyz.deleteprog(path, msystem.internalname);
                }
            }, null, language.gettranslation("Non"), delegate()
            {
                inloaddlg = false;
                enablesceneinteract();
            }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
            return;
        }
        else
        {
            inloaddlg = false;
            showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement du programme"));
            msystem msystem = null;
            GameObject gameObject;
            // The load target is the first selected object, or the first previously selected one
            // when nothing is selected now. With both lists empty, `selectedObjects[0]` throws.
            if (selectedObjects.Count == 0 && lastselectedObjects.Count > 0)
            {
                gameObject = lastselectedObjects[0];
            }
            else
            {
                gameObject = selectedObjects[0];
            }
            if (gameObject != null)
            {
                msystem = gameObject.GetComponent<msystem>();
            }
            if (msystem)
            {
                xyz.loadprog(path, msystem.internalname);
            }
            // Clears the typed load name so a later `doprogload()` does not reuse it.
            filename2.text = "";
            return;
        }
    }

    /// <summary>
    /// File-dialog callback for scenes. Deletion is refused with the read-only box when the file is
    /// read-only or when the first character of `login.talsarouserstatus` is "5" or "6"; that check
    /// needs a non-empty status string. Otherwise Yes deletes through `xyz.deletescene`.
    /// </summary>
    private void _doload(string path, bool exist, bool delete, bool ro, int id)
    {
        if (delete)
        {
            if (ro || (login.talsarouserstatus.Substring(0, 1) == "5") || (login.talsarouserstatus.Substring(0, 1) == "6"))
            {
                EasyMessageBox.Show(language.gettranslation("Le fichier est en lecture seule"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                inloaddlg = false;
                enablesceneinteract();
                return;
            }
            string text = language.gettranslation("Supprimer") + " " + tolanguagespecific2(path) + "?";
            EasyMessageBox.Show(text, null, null, null, false, null, language.gettranslation("Oui"), delegate()
            {
                inloaddlg = false;
                enablesceneinteract();
                showmsg(msgs[MSG_DELETING], 120f, "");
                xyz.deletescene(path);
            }, null, language.gettranslation("Non"), delegate()
            {
                inloaddlg = false;
                enablesceneinteract();
            }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
            return;
        }
        else
        {
            // The load branch remembers the scene id and resets the scene. It then starts the undo
            // history afresh and hides the undo button before asking `xyz` to load the path.
            lastsceneid = id.ToString();
            inloaddlg = false;
            showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement de la scène"));
            newscene();
            undos = new List<byte[]>();
            undobutton.SetActive(false);
            xyz.loadscene(path);
            return;
        }
    }

    /// <summary>
    /// Loads the scene named in `filename2`. While a message is showing (`msg` set), it does
    /// nothing. `loadok()` still closes the dialog in that case, so the load is dropped.
    /// </summary>
    public void doload()
    {
        if (msg)
        {
            return;
        }
        showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement de la scène"));
        newscene();
        undos = new List<byte[]>();
        undobutton.SetActive(false);
        xyz.loadscene(filename2.text);
        filename2.text = "";
    }

    /// <summary>
    /// Same target choice and program load as the load branch of `_doprogload`, but it reads the
    /// name from `filename2` and is blocked while a message is showing.
    /// </summary>
    public void doprogload()
    {
        if (msg)
        {
            return;
        }
        showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement du programme"));
        msystem msystem = null;
        GameObject gameObject;
        if (selectedObjects.Count == 0 && lastselectedObjects.Count > 0)
        {
            gameObject = lastselectedObjects[0];
        }
        else
        {
            gameObject = selectedObjects[0];
        }
        if (gameObject != null)
        {
            msystem = gameObject.GetComponent<msystem>();
        }
        if (msystem)
        {
            xyz.loadprog(filename2.text, msystem.internalname);
        }
        filename2.text = "";
    }

    /// <summary>
    /// File-dialog callback for saving a program. An existing read-only file gets the OK box, and
    /// an existing writable file asks before overwriting. Both paths then serialize the target
    /// object with `programtobytes` and call `xyz.saveprog`.
    /// </summary>
    public void _doprogsave(string path, bool fileexist, bool delete, bool ro, int id)
    {
        if (fileexist)
        {
            if (ro)
            {
                EasyMessageBox.Show(language.gettranslation("Le fichier est en lecture seule"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                insavedlg = false;
                enablesceneinteract();
                return;
            }
            EasyMessageBox.Show(language.gettranslation("Ecraser") + " " + path + "?", null, null, null, false, null, language.gettranslation("Oui"), delegate()
            {
                insavedlg = false;
                enablesceneinteract();
                byte[] array = null;
                GameObject gameObject;
                // Unlike loading, saving prefers the previously selected object and falls back to
                // the current selection. It returns silently when neither exists.
                if (lastselectedObjects.Count > 0)
                {
                    gameObject = lastselectedObjects[0];
                }
                else
                {
                    if (selectedObjects.Count == 0)
                    {
                        return;
                    }
                    gameObject = selectedObjects[0];
                }
                msystem msystem = null;
                if (gameObject != null)
                {
                    msystem = gameObject.GetComponent<msystem>();
                    array = programtobytes(gameObject);
                }
                else
                {
                    return;
                }
                // A null byte array or a missing `msystem` ends the save without showing the
                // saving message.
                if (array != null && msystem != null)
                {
                    xyz.saveprog(path, msystem.internalname, array);
                    // The remembered name prefills the field the next time `saveprog()` opens the
                    // dialog.
                    lastsaveprogfilename = path;
                }
                else
                {
                    return;
                }
                showmsg(msgs[MSG_SAVING], 120f, language.gettranslation("Enregistrement du programme"));
            }, null, language.gettranslation("Non"), delegate()
            {
                insavedlg = false;
                enablesceneinteract();
            }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
            return;
        }
        else
        {
            insavedlg = false;
            enablesceneinteract();
            byte[] array = null;
            GameObject gameObject;
            if (lastselectedObjects.Count > 0)
            {
                gameObject = lastselectedObjects[0];
            }
            else
            {
                if (selectedObjects.Count == 0)
                {
                    return;
                }
                gameObject = selectedObjects[0];
            }
            msystem msystem = null;
            if (gameObject != null)
            {
                msystem = gameObject.GetComponent<msystem>();
                array = programtobytes(gameObject);
            }
            else
            {
                return;
            }
            if (array != null && msystem != null)
            {
                xyz.saveprog(path, msystem.internalname, array);
                lastsaveprogfilename = path;
            }
            else
            {
                return;
            }
            showmsg(msgs[MSG_SAVING], 120f, language.gettranslation("Enregistrement du programme"));
            return;
        }
    }

    /// <summary>
    /// File-dialog callback for saving the whole scene, with the same read-only and overwrite
    /// checks as `_doprogsave`. A successful save clears `scenechanged`, so `newscene()` and
    /// `load()` stop asking for confirmation.
    /// </summary>
    public void _dosave(string path, bool fileexist, bool delete, bool ro, int id)
    {
        if (fileexist)
        {
            if (ro)
            {
                EasyMessageBox.Show(language.gettranslation("Le fichier est en lecture seule"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                insavedlg = false;
                enablesceneinteract();
                return;
            }
            EasyMessageBox.Show(language.gettranslation("Ecraser") + " " + path + "?", null, null, null, false, null, language.gettranslation("Oui"), delegate()
            {
                insavedlg = false;
                enablesceneinteract();
                byte[] array = projecttobytes();
                xyz.savescene(path, array);
                lastsavescenefilename = path;
                scenechanged = false;
                showmsg(msgs[MSG_SAVING], 120f, language.gettranslation("Enregistrement de la scène"));
            }, null, language.gettranslation("Non"), delegate()
            {
                insavedlg = false;
                enablesceneinteract();
            }, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
            return;
        }
        else
        {
            insavedlg = false;
            enablesceneinteract();
            byte[] array = projecttobytes();
            xyz.savescene(path, array);
            lastsavescenefilename = path;
            scenechanged = false;
            showmsg(msgs[MSG_SAVING], 120f, language.gettranslation("Enregistrement de la scène"));
            return;
        }
    }

    /// <summary>
    /// Saves under the name typed in `filename`: the scene when `filemode` is 0, the target
    /// object's program when it is 1. It is skipped while a message is showing or when the name is
    /// empty.
    /// </summary>
    public void dosave()
    {
        if (msg)
        {
            return;
        }
        if (filename.text.Length == 0)
        {
            return;
        }
        if (filemode == 0)
        {
            byte[] array = projecttobytes();
            xyz.savescene(filename.text, array);
            lastsavescenefilename = filename.text;
            scenechanged = false;
        }
        if (filemode == 1)
        {
            byte[] array2 = null;
            GameObject gameObject;
            if (lastselectedObjects.Count > 0)
            {
                gameObject = lastselectedObjects[0];
            }
            else
            {
                if (selectedObjects.Count == 0)
                {
                    return;
                }
                gameObject = selectedObjects[0];
            }
            msystem msystem = null;
            if (gameObject != null)
            {
                msystem = gameObject.GetComponent<msystem>();
                array2 = programtobytes(gameObject);
            }
            else
            {
                return;
            }
            if (array2 != null && msystem != null)
            {
                xyz.saveprog(filename.text, msystem.internalname, array2);
                lastsaveprogfilename = filename.text;
            }
            else
            {
                return;
            }
        }
        // The status text follows `filemode`: any mode other than 0 gets the program wording.
        showmsg(msgs[MSG_SAVING], 120f, language.gettranslation((filemode == 0) ? "Enregistrement de la scène" : "Enregistrement du programme"));
    }

    /// <summary>
    /// Opens program saving for the first selected object, which must have an `msystem`. With
    /// `savedlgmode` 0, it requests the list with `false` and opens the built-in `filesavedlg`.
    /// Other modes request it with `true` and leave the dialog closed.
    /// </summary>
    public void saveprog()
    {
        msystem msystem = (selectedObjects.Count > 0) ? selectedObjects[0].GetComponent<msystem>() : null;
        if (!msystem)
        {
            return;
        }
        filemode = 1;
        showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement de la liste des programmes"));
        if (savedlgmode == 0)
        {
            xyz.getproglist(login.talsarouserid, false, msystem.internalname);
        }
        else
        {
            xyz.getproglist(login.talsarouserid, true, msystem.internalname);
        }
        saveicon.texture = programtex;
        saving = true;
        if (savedlgmode == 0)
        {
            filesavedlg.SetActive(true);
        }
        disablesceneinteract();
        filesaveok.SetActive(filename.text.Length > 0);
        filename.text = lastsaveprogfilename;
    }

    /// <summary>
    /// The program list is always requested with `true` here. `fileloaddlg` is opened only when
    /// `loaddlgmode` is 0, but scene interaction is disabled in every mode.
    /// </summary>
    public void loadprog()
    {
        msystem msystem = (selectedObjects.Count > 0) ? selectedObjects[0].GetComponent<msystem>() : null;
        if (!msystem)
        {
            return;
        }
        filemode = 1;
        xyz.getproglist(login.talsarouserid, true, msystem.internalname);
        showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement de la liste des programmes"));
        loadicon.texture = programtex;
        saving = false;
        if (loaddlgmode == 0)
        {
            fileloaddlg.SetActive(true);
        }
        disablesceneinteract();
    }

    /// <summary>
    /// Scene counterpart of `saveprog()`, with no selection required. It sets `filemode` to 0 and
    /// prefills the last saved scene name.
    /// </summary>
    public void save()
    {
        filemode = 0;
        sdd.enabled = false;
        if (savedlgmode == 0)
        {
            xyz.getscenelist(login.talsarouserid, false);
        }
        else
        {
            xyz.getscenelist(login.talsarouserid, true);
        }
        showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement de la liste des scènes"));
        saveicon.texture = scenetex;
        saving = true;
        if (savedlgmode == 0)
        {
            filesavedlg.SetActive(true);
        }
        disablesceneinteract();
        filesaveok.SetActive(filename.text.Length > 0);
        filename.text = lastsavescenefilename;
    }

    /// <summary>
    /// With unsaved changes, it shows the discard confirmation, marks `loadprocessing`, and returns
    /// without opening the list. `erasecurrentcancel()` clears the mark.
    /// </summary>
    public void load()
    {
        filemode = 0;
        if (scenechanged)
        {
            confirmerasecurrent.SetActive(true);
            loadprocessing = true;
            return;
        }
        ldd.enabled = false;
        xyz.getscenelist(login.talsarouserid, true);
        showmsg(msgs[MSG_LOADING], 120f, language.gettranslation("Chargement de la liste des scènes"));
        loadicon.texture = scenetex;
        saving = false;
        if (loaddlgmode == 0)
        {
            fileloaddlg.SetActive(true);
        }
        disablesceneinteract();
    }

    /// <summary>
    /// The save button is hidden when the name contains any of * { } ' " ; or is empty. For
    /// example, "my;scene" hides it and "myscene" shows it.
    /// </summary>
    public void savefilenamechange()
    {
        char[] anyOf = new char[] { '*', '{', '}', '\'', '"', ';' };
        if (filename.text.IndexOfAny(anyOf) >= 0)
        {
            filesaveok.SetActive(false);
            return;
        }
        if (filename.text.Length == 0)
        {
            filesaveok.SetActive(false);
            return;
        }
        filesaveok.SetActive(true);
    }

    /// <summary>
    /// Looks for an existing entry with the typed name. An entry matches when it equals the name or
    /// begins with the name plus a tab, so "demo" matches "demo\t..." but not "demo2\t...". A match
    /// opens the overwrite warning for the current `filemode`; otherwise the save is requested at
    /// once. The save dialog closes in both cases.
    /// </summary>
    public void saveok()
    {
        int i = 0;
        while (i < sddoptions.Count)
        {
            if (sddoptions[i] == filename.text || sddoptions[i].StartsWith(filename.text + "\t", StringComparison.Ordinal))
            {
                break;
            }
            i++;
        }
        if (i < sddoptions.Count)
        {
            if (filemode == 0)
            {
                TMP_Text componentInChildren = scenefileoverwritewarning.GetComponentInChildren<TMP_Text>();
                if(componentInChildren) componentInChildren.text = filename.text;
                scenefileoverwritewarning.SetActive(true);
            }
            if (filemode == 1)
            {
                TMP_Text componentInChildren2 = progfileoverwritewarning.GetComponentInChildren<TMP_Text>();
                if(componentInChildren2) componentInChildren2.text = filename.text;
                progfileoverwritewarning.SetActive(true);
            }
        }
        else
        {
            pleasedosave = true;
        }
        filesavedlg.SetActive(false);
        enablesceneinteract();
        pleaseopendd = null;
    }

    /// <summary>
    /// Accepting the warning requests the save. Cancelling only hides the warning, and since
    /// `saveok()` already closed the save dialog, nothing is saved.
    /// </summary>
    public void overwriteok()
    {
        pleasedosave = true;
        if (filemode == 0)
        {
            scenefileoverwritewarning.SetActive(false);
        }
        if (filemode == 1)
        {
            progfileoverwritewarning.SetActive(false);
        }
    }

    public void overwritecancel()
    {
        if (filemode == 0)
        {
            scenefileoverwritewarning.SetActive(false);
        }
        if (filemode == 1)
        {
            progfileoverwritewarning.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the save dialog without saving and clears the pending dropdown reference.
    /// </summary>
    public void savecancel()
    {
        filesavedlg.SetActive(false);
        enablesceneinteract();
        pleaseopendd = null;
    }

    /// <summary>
    /// A negative dropdown value is ignored. The entry's text up to the first tab becomes the name,
    /// is re-validated, and the dropdown is recorded in `pleaseopendd`.
    /// </summary>
    public void sddvaluechange()
    {
        if (sdd.value < 0)
        {
            return;
        }
        string text = sddoptions[sdd.value];
        int num = text.IndexOf("\t");
        if (num >= 0)
        {
            text = text.Substring(0, num);
        }
        filename.text = text;
        savefilenamechange();
        pleaseopendd = sdd;
    }

    /// <summary>
    /// `lddoptions`, `lddoptions4` and `lddoptions3` are read in parallel at the dropdown index:
    /// name, scene id and owner id. The delete button appears only when `talsaromainmenu.mode` is
    /// 0, the owner is the current user, and the status does not start with "5" or "6".
    /// </summary>
    public void lddvaluechange()
    {
        if (ldd.value < 0)
        {
            return;
        }
        string text = lddoptions[ldd.value];
        lastsceneid = lddoptions4[ldd.value];
        int num = text.IndexOf("\t");
        if (num >= 0)
        {
            text = text.Substring(0, num);
        }
        filename2.text = text;
        loadfilenamechange();
        pleaseopendd = ldd;
        if (talsaromainmenu.mode == 0 && lddoptions3[ldd.value] == login.talsarouserid)
        {
            if (login.talsarouserstatus.Substring(0, 1) == "5" || login.talsarouserstatus.Substring(0, 1) == "6")
            {
                deletebutton.SetActive(false);
                return;
            }
            deletebutton.SetActive(true);
            return;
        }
        else
        {
            deletebutton.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// The load button is shown only for a non-empty name.
    /// </summary>
    public void loadfilenamechange()
    {
        if (filename2.text.Length == 0)
        {
            fileloadok.SetActive(false);
            return;
        }
        fileloadok.SetActive(true);
    }

    /// <summary>
    /// Dispatches on `filemode` and then closes the dialog and restores interaction, whether or not
    /// the load ran.
    /// </summary>
    public void loadok()
    {
        if (filemode == 0)
        {
            doload();
        }
        if (filemode == 1)
        {
            doprogload();
        }
        fileloaddlg.SetActive(false);
        enablesceneinteract();
        pleaseopendd = null;
    }

    /// <summary>
    /// Closes the load dialog without loading and clears the pending dropdown reference.
    /// </summary>
    public void loadcancel()
    {
        fileloaddlg.SetActive(false);
        enablesceneinteract();
        pleaseopendd = null;
    }

    /// <summary>
    /// Shows one status message at a time. When one is already up, the new message object and
    /// duration are kept in a single pending slot, and a later call overwrites it; `infos` is not
    /// kept for the pending message. The expiry is a tick-count deadline in milliseconds, for
    /// example 120f gives 120000 ms and 0.5f gives 500 ms.
    /// </summary>
    private void showmsg(GameObject themsg, float duration, string infos = "")
    {
        infos = tolanguagespecific2(infos);
        if (msg)
        {
            pleaseshowmsg = themsg;
            pleaseshowmsgduration = duration;
            return;
        }
        msg = themsg;
        Text componentInChildren = msg.GetComponentInChildren<Text>();
        if (componentInChildren)
        {
            componentInChildren.text = infos;
        }
        msgtime = Environment.TickCount + (int)(duration * 1000f);
    }

    /// <summary>
    /// In player mode, the scratch toolbox is hidden and its canvas renders through the camera.
    /// Otherwise the toolbox is shown as a screen overlay. Opening the editor is only requested,
    /// through the flag.
    /// </summary>
    public void scratch()
    {
        if (talsaromain.playermode)
        {
            scratchtoolbox.SetActive(false);
            scratchcanvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
        else
        {
            scratchtoolbox.SetActive(true);
            scratchcanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
        pleaseopenscratch = true;
    }
}
