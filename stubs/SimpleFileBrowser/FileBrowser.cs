// Stand-in for the modified SimpleFileBrowser fork: a file dialog of plain UI components over a local folder (Mode 0) or FileBrowserHelpers.cloudfiles (Mode 1), written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SimpleFileBrowser
{
    public static class FileBrowserHelpers
    {
        // Mode 1: the cloud lists below (name, date, owner: "0" for a global, read-only entry, id); Mode 0: local files.
        public static int Mode;
        public static List<string> cloudfiles = new List<string>(), cloudfilesdates = new List<string>(), cloudfilesid = new List<string>(), cloudfilesowner = new List<string>();
    }

    public class FileBrowser : MonoBehaviour
    {
        public delegate void OnSuccess(string path, bool exist, bool delete, bool ro, int id);
        public delegate void OnCancel();
        // The callers assign these to the same int Mode as 0 and 1 (0 local).
        public static class BrowserMode { public const int Load = 0; }
        public static class PickMode { public const int Files = 0; }

        public static int Mode;
        public static string lang = "fr";
        public static string folder;
        static string[] filters;
        static GameObject panel;

        public static void reset() { Close(); filters = null; }
        static void Close() { if (panel != null) Destroy(panel); panel = null; }
        /// <summary>
        /// showAllFilesFilter is ignored in this stub. SimpleFileBrowser adds an all-files choice
        /// when it is true and applies one chosen filter at a time, while Fill here accepts a file
        /// that matches any of them.
        /// </summary>
        public static void SetFilters(bool showAllFilesFilter, string[] f) { filters = f; }

        /// <summary>
        /// folderMode is ignored in this stub, so only files can be picked, whereas in
        /// SimpleFileBrowser it makes the dialog pick folders.
        /// </summary>
        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Save", string saveButtonText = "Save", string cancelButtonText = "Cancel", string deleteButtonText = "")
        { return Show(true, onSuccess, onCancel, initialPath, title, saveButtonText, cancelButtonText, deleteButtonText); }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode = false, string initialPath = null, string title = "Load", string loadButtonText = "Select", string cancelButtonText = "Cancel", string deleteButtonText = "")
        { return Show(false, onSuccess, onCancel, initialPath, title, loadButtonText, cancelButtonText, deleteButtonText); }

        static bool Show(bool save, OnSuccess onSuccess, OnCancel onCancel, string initialPath, string title, string okText, string cancelText, string deleteText)
        {
            // An open dialog is closed and replaced here, and true comes back every time, whereas
            // SimpleFileBrowser refuses a second dialog while one is open and returns false.
            Close();
            bool cloud = FileBrowserHelpers.Mode == 1;
            if (!string.IsNullOrEmpty(initialPath)) folder = initialPath;
            if (folder == null) folder = Directory.GetCurrentDirectory();
            Canvas canvas = FindObjectOfType<Canvas>();
            if (canvas == null) canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            panel = Make("FileBrowser", canvas.transform);
            Label("title", panel.transform, title);
            Transform list = Make("entries", panel.transform).transform;
            InputField name = Make("filename", panel.transform).AddComponent<InputField>();
            if (cloud) Fill(list, name, null); else Fill(list, name, folder);
            UnityAction<bool> pick = delete =>
            {
                string n = name.text;
                if (string.IsNullOrEmpty(n)) return;
                bool exist, ro = false;
                int id = -1;
                if (cloud)
                {
                    int i = FileBrowserHelpers.cloudfiles.IndexOf(n);
                    exist = i >= 0;
                    if (exist)
                    {
                        string owner = i < FileBrowserHelpers.cloudfilesowner.Count ? FileBrowserHelpers.cloudfilesowner[i] : "";
                        ro = owner == "0"; // a global entry (owner 0) is read-only; the user's own ones are not
                        if (i < FileBrowserHelpers.cloudfilesid.Count) int.TryParse(FileBrowserHelpers.cloudfilesid[i], out id);
                    }
                }
                else
                {
                    n = Path.GetFullPath(Path.Combine(folder, n));
                    if (Directory.Exists(n)) { folder = n; name.text = ""; Fill(list, name, folder); return; }
                    exist = File.Exists(n);
                    ro = exist && (File.GetAttributes(n) & FileAttributes.ReadOnly) != 0;
                }
                if (!exist && (!save || delete)) return;
                Close();
                onSuccess?.Invoke(n, exist, delete, ro, id);
            };
            Btn(panel.transform, "ok", okText, () => pick(false));
            Btn(panel.transform, "cancel", cancelText, () => { Close(); onCancel?.Invoke(); });
            if (!string.IsNullOrEmpty(deleteText)) Btn(panel.transform, "delete", deleteText, () => pick(true));
            return true;
        }

        // One Button per entry, named after it: a click puts a file's name in the field, or opens a folder.
        static void Fill(Transform list, InputField name, string dir)
        {
            for (int i = list.childCount - 1; i >= 0; i--) Destroy(list.GetChild(i).gameObject);
            if (dir == null)
            {
                for (int i = 0; i < FileBrowserHelpers.cloudfiles.Count; i++)
                {
                    string f = FileBrowserHelpers.cloudfiles[i];
                    Btn(list, f, f + (i < FileBrowserHelpers.cloudfilesdates.Count ? "  " + FileBrowserHelpers.cloudfilesdates[i] : ""), () => name.text = f);
                }
                return;
            }
            string parent = Path.GetDirectoryName(dir);
            if (parent != null) Btn(list, "..", "..", () => { folder = parent; Fill(list, name, parent); });
            foreach (string d in Directory.GetDirectories(dir))
            {
                string dd = d;
                Btn(list, Path.GetFileName(d), Path.GetFileName(d) + "/", () => { folder = dd; Fill(list, name, dd); });
            }
            foreach (string p in Directory.GetFiles(dir))
            {
                string f = Path.GetFileName(p);
                if (filters == null || Array.Exists(filters, x => x == "." || f.EndsWith(x, StringComparison.OrdinalIgnoreCase)))
                    Btn(list, f, f, () => name.text = f);
            }
        }

        static GameObject Make(string name, Transform parent)
        {
            GameObject g = new GameObject(name, typeof(RectTransform));
            g.transform.SetParent(parent, false);
            return g;
        }

        static void Label(string name, Transform parent, string text) { Make(name, parent).AddComponent<Text>().text = text; }

        static void Btn(Transform parent, string name, string label, UnityAction action)
        {
            GameObject g = Make(name, parent);
            Label("Text", g.transform, label);
            g.AddComponent<Button>().onClick.AddListener(action);
        }
    }
}
