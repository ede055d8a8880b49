using CompressString;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using XenStudio.UI;

/// <summary>
/// Builds a static prefab catalogue from a device list answer, one prefab per well-formed record.
/// </summary>
public class misystems : MonoBehaviour
{
    public xyz xyz;

    /// <summary>
    /// prefabs, ids, userids and catnames grow together, so index k in each refers to the same
    /// record.
    /// </summary>
    public static RLD.RTPrefab[] prefabs;

    public static List<string> ids = new List<string>();
    public static List<string> userids = new List<string>();
    public static List<string> catnames = new List<string>();

    public GameObject lastspawned = null;
    public talsaromain MM;
    public int load(string user)
    {
        xyz.getdeviceslist(user,true);
        return 0;
    }

    public int spawn(GameObject o)
    {
        int i;
        string name = o.name;
        // Strips the clone suffix so an instantiated copy matches its prefab, e.g. "Pump(Clone)"
        // becomes "Pump".
        int n = name.IndexOf("(Clone)");
        if (n >= 0) name = name.Substring(0, n);
        for (i = 0; i < prefabs.Length; i++)
        {
            if (prefabs[i].UnityPrefab.name == name)
            {
                xyz.loaddevice(name,-1);
                lastspawned = o;
                return 0;
            }
        }
        // No prefab has this name, so lastspawned is left unchanged.
        return -1;
    }

    public int doload(string answer)
    {
        // Records are separated by ';' and fields by '%'. A record with fewer than six fields is
        // skipped and adds nothing.
        string[] tokens = answer.Split(';');
        for (int i = 0; i < tokens.Length; i++)
        {
            string[] tokens2=tokens[i].Split('%');
            if (tokens2.Length < 6)
            {

            }
            else
            {
                if (prefabs == null)
                {
                    prefabs = new RLD.RTPrefab[1];
                }
                else
                {
                    Array.Resize(ref prefabs, prefabs.Length + 1);
                }

                ids.Add(tokens2[3]);
                userids.Add(tokens2[2]);
                catnames.Add(tokens2[4]);

                string ssimg =tokens2[5];
                int n;
                int noflib = RLD.RTPrefabLibDb.Get.NumLibs;
                // Leaves _LibIndex on the library named by field 4. If no library has that name,
                // one is created.
                for (n = 0; n < noflib; n++)
                {
                    RLD.RTPrefabLibDb.Get._LibIndex = n;
                    if (tokens2[4] == RLD.RTPrefabLibDb.Get.Lib.Name)
                        break;
                }
                if (n == noflib)
                {
                    RLD.RTPrefabLibDb.Get.CreateLib(tokens2[4]);
                }

                prefabs[prefabs.Length - 1] = new RLD.RTPrefab();

                Texture2D t = null;
                if (ssimg.Length>0)
                {
                    ssimg = CompressString.StringCompressor.DecompressString(ssimg);
                    int index;
                    int tlen = ssimg.Length;
                    // Each pixel is six hex characters, RRGGBB; for example "FF8000" becomes
                    // (255,128,0,255). The 100x100 texture takes 10000 pixels, which is 60000
                    // characters.
                    Color32[] tcolor = new Color32[tlen / 6];
                    for (index = 0; index < tlen; index += 6)
                    {
                        byte rad = Convert.ToByte(ssimg.Substring(index, 2), 16);
                        byte vert = Convert.ToByte(ssimg.Substring(index + 2, 2), 16);
                        byte ble = Convert.ToByte(ssimg.Substring(index + 4, 2), 16);
                        tcolor[index / 6] = new Color32(rad, vert, ble, 255);
                    }
                    t = new Texture2D(100, 100);
                    t.SetPixels32(tcolor);
                    t.Apply();
                }
                else
                {
                    // A record without a preview still gets a blank 100x100 texture.
                    t = new Texture2D(100, 100);
                }
                if (t)
                {
                    prefabs[prefabs.Length - 1].PreviewTexture = t;
                    prefabs[prefabs.Length - 1].PreviewSprite = Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(t.width, t.height));
                }
 

                prefabs[prefabs.Length - 1].UnityPrefab = new GameObject(tokens2[0]);
                if (prefabs[prefabs.Length - 1].UnityPrefab)
                {
                    midevice md = prefabs[prefabs.Length - 1].UnityPrefab.AddComponent<midevice>();
                    if (md)
                    {
                        md.devicename = tokens2[0];
                        // int.Parse throws if field 3 is not an integer.
                        md.deviceid = int.Parse(tokens2[3]);
                    }
                }
            }
        }
        return 0;
    }


    // Start is called before the first frame update
    void Start()
    {
        // Resets the static catalogue when this component starts, so anything loaded before Start
        // is discarded.
        prefabs = null;
        ids = new List<string>();
        userids = new List<string>();
        catnames = new List<string>();

    }

    // Update is called once per frame
    void Update()
    {
    }
}
