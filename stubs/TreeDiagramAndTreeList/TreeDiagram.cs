// Stand-in for TreeDiagramAndTreeList's TreeDiagram: the tree as data (series of items by parent id, "Main" for the roots), with a Button and Text per node, written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TreeDiagramAndTreeList
{
    [Serializable] public class Data { public string id = "", name = "", status = ""; public int statusColorIndex; public bool check, expend; }
    [Serializable] public class Series { public string id = ""; public List<Data> dataList = new List<Data>(); }
    [Serializable] public class TreeData { public List<Series> series = new List<Series>(); }
    [Serializable] public class TreeOption { public UnityEvent<string> itemSelectEvent = new UnityEvent<string>(); }
    public class TreeItem { public Data data; }

    public class TreeDiagram : MonoBehaviour
    {
        public TreeData data = new TreeData();
        public TreeOption option = new TreeOption();
        public TreeItem currentItem;
        List<GameObject> nodes = new List<GameObject>();

        public void UnSelectAllItems() { foreach (Series s in data.series) foreach (Data d in s.dataList) d.check = false; }

        public void SelectItem(string id)
        {
            foreach (Series s in data.series) foreach (Data d in s.dataList)
                if (d.id == id) { d.check = true; currentItem = new TreeItem { data = d }; }
        }

        // Rebuilds the nodes: each one a Button named after its item (its text: indented name, its parent, [x] when checked); a click selects it.
        public void Refresh()
        {
            foreach (GameObject g in nodes) Destroy(g);
            nodes.Clear();
            Add("Main", 0, null);
        }

        void Add(string series, int depth, string parent)
        {
            Series s = data.series.Find(x => x.id == series);
            if (s == null) return;
            foreach (Data d in s.dataList)
            {
                string n = nodes.Exists(g => g.name == d.name) ? d.name + "#" + d.id : d.name;
                GameObject g = new GameObject(n, typeof(RectTransform));
                g.transform.SetParent(transform, false);
                nodes.Add(g);
                GameObject t = new GameObject("Text", typeof(RectTransform));
                t.transform.SetParent(g.transform, false);
                t.AddComponent<Text>().text = new string(' ', depth * 2) + d.name + (parent != null ? " < " + parent : "") + (d.check ? " [x]" : "");
                Data item = d;
                g.AddComponent<Button>().onClick.AddListener(() => { currentItem = new TreeItem { data = item }; option.itemSelectEvent.Invoke(item.id); });
                Add(d.id, depth + 1, d.name);
            }
        }
    }
}
