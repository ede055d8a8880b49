/*
 * Saves a tree of Unity GameObjects to a byte array and rebuilds it from one, using reflection
 * over a list of component types and a table of named members. objectstobytes writes a magic
 * string, a version and a root count, then oneobjecttobytes walks each object depth-first, writing
 * its parent id, prefab key, listed GameObject properties, listed components through
 * onecomponenttobytes, and its children. Values go through varserialize, which writes primitives
 * and primitive arrays with serialize and writes other types as a type name followed by their
 * fields or properties. bytestoobjects, bytestooneobject, bytestoonecomponent and vardeserialize
 * read the same layout back in the same order. Both directions keep their buffer and cursor in
 * static fields, so only one save or load can run at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using UnityEngine;
using Unity.Collections.LowLevel.Unsafe;




/// <summary>
/// Holds only static save and load logic and state; Start and Update are empty, so the component
/// does no per-frame work.
/// </summary>
public class lands : MonoBehaviour {



    /// <summary>
    /// Default component types saved for an object that has no landsdef; an object with a landsdef
    /// uses that component's own list instead, and this choice is made again for every child.
    /// Components are written grouped by these types in this order, and each group's type name is
    /// what the loader resolves through typefromstring.
    /// </summary>
    static System.Type [] componentstobesaved=new System.Type[] { typeof(midevice),
  typeof(misubdevice),
  typeof(Transform),
  typeof(Rigidbody),
  typeof(HingeJoint),
  typeof(MeshFilter),
  typeof(MeshRenderer),
  typeof(FixedJoint)};


    /// <summary>
    /// One entry of the member table: a member is saved only if its name equals fieldname ignoring
    /// case and type is exactly the runtime type being reflected, so a subclass of a listed type
    /// does not match.
    /// </summary>
    private struct fieldtobesaved
 {
  public Type type;
  public string fieldname;
  public string fieldname2;
 };
    /// <summary>
    /// Whitelist of types the loader may name, kept parallel to sclass: the name at index i
    /// resolves to the type at index i, so an entry added here needs its name at the same position
    /// there. A Type.GetType result that is not in this array is rejected.
    /// </summary>
    static Type[] tclass = new Type[]{  typeof(midevice),
  typeof(msubsystem),
  typeof(misubdevice),
  typeof(Transform),
  typeof(Rigidbody),
  typeof(HingeJoint),
  typeof(MeshFilter),
  typeof(MeshRenderer),
  typeof(Vector3),
  typeof(Quaternion),
  typeof(Mesh),
  typeof(UnityEngine.Rendering.IndexFormat),
  typeof(Matrix4x4[]),
  typeof(Bounds),
  typeof(Vector3[]),
  typeof(Vector2[]),
  typeof(Vector4[]),
  typeof(Color[]),
  typeof(Color32[]),
  typeof(BoneWeight[]),
  typeof(HideFlags),
  typeof(Material[]),
  typeof(Material),
  typeof(Color),
  typeof(Color32),
  typeof(Vector2),
  typeof(MaterialGlobalIlluminationFlags),
  typeof(MeshCollider),
  typeof(FixedJoint),
  typeof(JointMotor),
  typeof(JointSpring),
  typeof(Matrix4x4),
  typeof(BoneWeight),
  typeof(subledonecolor)

 };
    /// <summary>
    /// Names in the form Type.ToString gives, such as "UnityEngine.Transform", which is how
    /// component groups are written; the assembly-qualified names that varserialize writes for
    /// values do not match these and fall through to Type.GetType in typefromstring.
    /// </summary>
    static string[] sclass = new string[] { "midevice",
  "msubsystem",
  "misubdevice",
  "UnityEngine.Transform",
  "UnityEngine.Rigidbody",
  "UnityEngine.HingeJoint",
  "UnityEngine.MeshFilter",
  "UnityEngine.MeshRenderer",
  "UnityEngine.Vector3",
  "UnityEngine.Quaternion",
  "UnityEngine.Mesh",
  "UnityEngine.Rendering.IndexFormat",
  "UnityEngine.Matrix4x4[]",
  "UnityEngine.Bounds",
   "UnityEngine.Vector3[]",
   "UnityEngine.Vector2[]",
   "UnityEngine.Vector4[]",
   "UnityEngine.Color[]",
   "UnityEngine.Color32[]",
   "UnityEngine.BoneWeight[]",
   "UnityEngine.HideFlags",
   "UnityEngine.Material[]",
   "UnityEngine.Material",
   "UnityEngine.Color",
   "UnityEngine.Color32",
   "UnityEngine.Vector2",
   "UnityEngine.MaterialGlobalIlluminationFlags",
   "UnityEngine.MeshCollider",
   "UnityEngine.FixedJoint",
   "UnityEngine.JointMotor",
   "UnityEngine.JointSpring",
   "UnityEngine.Matrix4x4",
   "UnityEngine.BoneWeight",
   "subledonecolor"
 };

    /// <summary>
    /// Member table shared by save and load. The file stores a member as its index into this array,
    /// not its name, so appending entries keeps old files readable while reordering or removing
    /// entries makes stored indices point at other members. Matching ignores case, so "Mesh" picks
    /// MeshFilter.mesh and "UseMotor" picks HingeJoint.useMotor.
    /// </summary>
    static lands.fieldtobesaved[] fieldstobesaved = new lands.fieldtobesaved[]{
  new lands.fieldtobesaved(){ type=typeof(GameObject),fieldname="name" },
  new lands.fieldtobesaved(){type=typeof(Transform),fieldname="localPosition"},
  new lands.fieldtobesaved(){type=typeof(Transform),fieldname="localRotation"},
  new lands.fieldtobesaved(){type=typeof(Transform),fieldname="localScale"},
  new lands.fieldtobesaved(){type=typeof(Rigidbody),fieldname="mass"},
  new lands.fieldtobesaved(){type=typeof(Rigidbody),fieldname="isKinematic"},
  new lands.fieldtobesaved(){type=typeof(HingeJoint),fieldname="UseMotor"},
  new lands.fieldtobesaved(){type=typeof(HingeJoint),fieldname="Motor"},
  new lands.fieldtobesaved(){type=typeof(midevice),fieldname="devicename"},
  new lands.fieldtobesaved(){type=typeof(misubdevice),fieldname="subdevicename"},
  new lands.fieldtobesaved(){type=typeof(MeshRenderer),fieldname="materials"},
  new lands.fieldtobesaved(){type=typeof(MeshFilter),fieldname="Mesh"},
  new lands.fieldtobesaved(){type=typeof(msubsystem),fieldname="Visibility"},
  new lands.fieldtobesaved(){type=typeof(subledonecolor),fieldname="ledcolor"},
  new lands.fieldtobesaved(){type=typeof(midevice),fieldname="catname"},
  new lands.fieldtobesaved(){type=typeof(HingeJoint),fieldname="UseSpring"},
  new lands.fieldtobesaved(){type=typeof(HingeJoint),fieldname="Spring"}
  };

    /// <summary>
    /// Members whose declared type is listed here are skipped both when writing and when reading.
    /// </summary>
    static Type[] nottobesaved = new Type[] {
  typeof(Shader)
  };

    /// <summary>
    /// Read buffer: holds the loaded bytes only while bytestoobjects runs, and every reader
    /// advances rpos through it.
    /// </summary>
    static byte[] RBUFF;
    /// <summary>
    /// Write buffer: grown by resizebuff while saving and trimmed to wpos at the end, when it
    /// becomes the returned array.
    /// </summary>
    static byte[] BUFF;
    static int wpos = 0;
    static int rpos = 0;
    /// <summary>
    /// Next preorder id handed out while saving; a child stores its parent's id, and the loader
    /// rebuilds the same numbering through lobjs.
    /// </summary>
    static int osavepos;
    static int oloadpos;
    /// <summary>
    /// A value's tag is its index here (0 string, 1 int, 2 bool, 3 float, 4 Color32), and an array
    /// of one of these is tagged 128 plus that index, so float[] is 131. byte at index 5 is used
    /// only as byte[] (133); a lone byte has no tag.
    /// </summary>
    static Type[] serializabletypes = new Type[]{
             typeof(string),
             typeof(int),
             typeof(bool),
             typeof(float),
             typeof(Color32),
             typeof(byte)
    }; //position in this array is id

    /// <summary>
    /// When nonzero, varserialize logs the write position and declared type of each value.
    /// </summary>
    static int verbose = 0;
    /// <summary>
    /// Objects created during the current load, in preorder; a stored parent id is an index into
    /// this list. It spans all roots of one file, because save ids are not reset between roots.
    /// </summary>
    static List<GameObject> lobjs = new List<GameObject>();
    /// <summary>
    /// Written right after the magic string in every saved file.
    /// </summary>
    static int fileversion = 100;



    /// <summary>
    /// Resolves a stored type name: first by exact match in sclass, giving the tclass entry at the
    /// same index, then through Type.GetType, keeping the result only if it is in tclass. Any other
    /// name logs an error and returns null.
    /// </summary>
    private static Type typefromstring(string s) {

        for(int a = 0; a < sclass.Length; a++)
         if(sclass[a] == s) {
             return tclass[a];
            }
        Type T = Type.GetType(s);
        if(Array.IndexOf(tclass, T) < 0) T = null;
        if(T == null) Debug.LogError("typefromstring error "+s);
        return T;
    }
    /// <summary>
    /// Read-side filter: rejects hideFlags, uv1 and any member of a type in nottobesaved. Every
    /// name the writer emits has already passed canbeserializedw, whose exclusions include all of
    /// these, so names coming from a saved file pass here.
    /// </summary>
    static bool canbeserializedr(Type T, string Name) {
        if(Name=="hideFlags"||Name=="uv1")return false;
        for(int a = 0; a < nottobesaved.Length; a++)
         if(nottobesaved[a] == T) return false;
        return true;
    }
    /// <summary>
    /// Write-side filter, also applied to declared fields on load. A name listed here is never
    /// written, and for types stored through their declared fields it is not read back either, so
    /// both sides skip the same members.
    /// </summary>
    static bool canbeserializedw(Type T, string Name) {
        if((Name == "whiteTexture")||
            (Name == "blackTexture")||
            (Name == "enableInstancing")||
            (Name == "renderQueue")||
            (Name == "indexFormat")||
            (Name == "hideFlags")||
            (Name == "colors")||
            (Name == "colors32")||
            (Name == "uv1")||
            (Name=="uv3")||
            (Name=="uv4")||
            (Name=="uv5")||
            (Name=="uv6")||
            (Name=="uv7")||
            (Name=="uv8")||

            (Name=="mainTextureOffset")||
            (Name=="mainTextureScale")||
            (Name=="doubleSidedGI")) return false;
        for(int a = 0; a < nottobesaved.Length; a++)
         if(nottobesaved[a] == T) return false;
        return true;
    }
    /// <summary>
    /// Entry point for reading one value written by varserialize; gettype receives the type found
    /// in the stream.
    /// </summary>
    static object vardeserialize(ref Type gettype) {
        object ot= _vardeserialize(ref gettype);
        return ot;

    }

    /// <summary>
    /// Reads one value. A 0xfe marker means a type name follows, then either an array length and
    /// its elements or a member count and name/value pairs; any other first byte starts a plain
    /// value read by deserialize. gettype is set to the stored type so callers can compare it with
    /// the member they assign to.
    /// </summary>
    static unsafe object _vardeserialize(ref Type gettype) {

        // 254 is the 0xfe marker varserialize writes before every non-primitive value.
        if(RBUFF[rpos] == 254) {
            rpos++;
            string s = (string) deserialize();
            Type typeOfT = typefromstring(s);


            gettype = typeOfT;
            // BaseType is System.Array for one-dimensional arrays such as Vector3[], so this
            // branch mirrors the array branch of varserialize.
            if(typeOfT.BaseType == typeof(System.Array)) {
                object lll = deserialize();
                // The length can itself be stored as null (0xff), in which case no array is built.
                if(lll == null) return null;
                int size = (int) lll;
                Type elementTpe = typeOfT.GetElementType();
                System.Array arr = System.Array.CreateInstance(elementTpe, size);
                if(arr.Length > 0) {
                    // Vector arrays arrive as one flat float[]: for two Vector3 elements the
                    // floats are x0,y0,z0,x1,y1,z1, so element 1's y is xl[4].
                    if(elementTpe == typeof(Vector3)) {
                        fixed(Vector3* aa = (Vector3[]) arr) {
                            // The preallocated array is replaced by the one deserialize returns;
                            // the loop reads only arr.Length elements from it.
                            float[] xl = new float[arr.Length * 3];
                            xl = (float[]) deserialize();
                            for(int abb = 0; abb < arr.Length; abb++) {
                                aa[abb].x = xl[abb * 3];
                                aa[abb].y = xl[abb * 3 + 1];
                                aa[abb].z = xl[abb * 3 + 2];

                            }
                        }
                    } else if(elementTpe == typeof(Vector2)) {
                        fixed(Vector2* aa = (Vector2[]) arr) {
                            float[] xl = new float[arr.Length * 2];
                            xl = (float[]) deserialize();
                            for(int abb = 0; abb < arr.Length; abb++) {
                                aa[abb].x = xl[abb * 2];
                                aa[abb].y = xl[abb * 2 + 1];

                            }
                        }
                    } else if(elementTpe == typeof(Vector4)) {
                        fixed(Vector4* aa = (Vector4[]) arr) {
                            float[] xl = new float[arr.Length * 4];
                            xl = (float[]) deserialize();
                            for(int abb = 0; abb < arr.Length; abb++) {
                                aa[abb].x = xl[abb * 4];
                                aa[abb].y = xl[abb * 4 + 1];
                                aa[abb].z = xl[abb * 4 + 2];
                                aa[abb].w = xl[abb * 4 + 3];

                            }
                        }
                    } else if(elementTpe == typeof(Color)) {
                        // Color arrays use the same flat layout, four floats per element in r, g,
                        // b, a order.
                        fixed(Color* aa = (Color[]) arr) {
                            float[] xl = new float[arr.Length * 4];
                            xl = (float[]) deserialize();
                            for(int abb = 0; abb < arr.Length; abb++) {
                                aa[abb].r = xl[abb * 4];
                                aa[abb].g = xl[abb * 4 + 1];
                                aa[abb].b = xl[abb * 4 + 2];
                                aa[abb].a = xl[abb * 4 + 3];

                            }
                        }
                    } else if(elementTpe == typeof(Color32)) {
                        return null;
                    } else {
                        // Other element types were written with one varserialize call per element,
                        // so each is read back with its own tag or type name.
                        for(int a = 0; a < size; a++) {
                            System.Type sttype = null;
                            object aa = vardeserialize(ref sttype);
                            arr.SetValue(aa, a);
                        }
                    }
                }
                return arr;
            } else {
                object par = null;
                if(typeOfT == typeof(Material)) {
                    // Materials are built with the Standard shader instead of through Activator;
                    // the transparency setup further down uses Standard shader property names.
                    par = new Material(Shader.Find("Standard"));

                } else {
                    try {

                        // If construction throws, par stays null; property values are then still
                        // read but not applied.
                        par = Activator.CreateInstance(typeOfT);



                        // Meshes start with 32-bit indices so that triangle indices above 65535
                        // can be set later.
                        if(typeOfT == typeof(UnityEngine.Mesh)) {

                            ((UnityEngine.Mesh) par).indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                        }

                    } catch(Exception) {
                    }

                }



                // Number of name/value pairs the writer stored for this object.
                int size = (int)deserialize();
                for(int xx = 0; xx < size; xx++) {
                    string varname = (string) deserialize();
                    // Only instance fields declared on the type itself are matched, the same set
                    // the writer enumerates; when there are none, the object's data travel as
                    // properties.
                    FieldInfo[] fields = typeOfT.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
                     
                    if(fields.Length == 0) {
                        bool found = false;
                        PropertyInfo[] m2b = typeOfT.GetProperties();
                        // A Texture entry carries width, height and a Color32[] of pixels, which
                        // become a new Texture2D that replaces par.
                        if(typeOfT == typeof(UnityEngine.Texture))
                        {
                            int w = (int)deserialize();
                            int h = (int)deserialize();
                            par = new UnityEngine.Texture2D(w, h);
                            UnityEngine.Color32[] ccc = (UnityEngine.Color32[]) deserialize();
                            ((UnityEngine.Texture2D) par).SetPixels32(ccc);
                            ((UnityEngine.Texture2D) par).Apply();

                        } else {
                           
                            for(int i = 0; i < m2b.Length; i++) {
                               
                                if(varname == m2b[i].Name) {
                                    found = true;
                                    // Mesh int[] properties are stored as per-submesh triangle
                                    // lists rather than as one array.
                                    Type T2 = m2b[i].PropertyType.BaseType;
                                    Type T3= par.GetType(); 
                                    Type T4 = m2b[i].PropertyType.GetElementType();
                                    if(T2 == typeof(System.Array) && T4 == typeof(int) &&  T3 == typeof(UnityEngine.Mesh)) {
                                        // The number of submesh blocks comes from the mesh as it
                                        // stands now, so subMeshCount must already have been
                                        // restored from an earlier pair; the writer walks the same
                                        // type's GetProperties list, giving the same order.
                                        int num = ((UnityEngine.Mesh) par).subMeshCount;
                                        for(int sm = 0; sm < num; sm++) {
                                            object nmstr = deserialize();
                                            int nm = (int) nmstr;
                                            // A zero count means the writer stored no array for
                                            // this submesh, so nothing more is read for it.
                                            if(nm > 0) {
                                                int[] d = new int[nm];
                                                d = (int[]) deserialize();
                                                // More than 65535 vertices need 32-bit indices
                                                // before SetTriangles is called.
                                                if(((UnityEngine.Mesh) par).vertexCount > 65535) {
                                                    ((UnityEngine.Mesh) par).indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                                                }
                                                ((UnityEngine.Mesh) par).SetTriangles(d, sm);
                                            }
                                        }
                                    } else if(m2b[i].CanRead && m2b[i].CanWrite) {
                                        if(canbeserializedr(m2b[i].PropertyType, m2b[i].Name)) {
                                            Type sttype = null;
                                            object aa = vardeserialize(ref sttype);
                                            // A value whose stored type differs from the property
                                            // type is consumed but not applied.
                                            if(m2b[i].PropertyType != sttype) {
                                        } else {
                                                try {
                                                    // Setter exceptions are swallowed so that one
                                                    // failing property does not stop the load.
                                                    if(aa != null &&par!=null) m2b[i].SetValue(par, aa);
                                                } catch(Exception) {
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                             
                            if(!found) {
                                Debug.LogError("PROPERTY NOT FOUND:" + varname);
                            }
                        }

                        // A material whose colour alpha is not 1 is switched to the Standard
                        // shader's transparent mode: premultiplied blending One/OneMinusSrcAlpha,
                        // no depth writes and render queue 3000.
                        if(typeOfT == typeof(UnityEngine.Material)) {
                            if(((UnityEngine.Material) par).color.a != 1.0f) {

                                ((UnityEngine.Material) par).SetFloat("_Mode", 3);
                                ((UnityEngine.Material) par).SetInt("_SrcBlend", (int) UnityEngine.Rendering.BlendMode.One);
                                ((UnityEngine.Material) par).SetInt("_DstBlend", (int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                                ((UnityEngine.Material) par).SetInt("_ZWrite", 0);
                                ((UnityEngine.Material) par).DisableKeyword("_ALPHATEST_ON");
                                ((UnityEngine.Material) par).DisableKeyword("_ALPHABLEND_ON");
                                ((UnityEngine.Material) par).EnableKeyword("_ALPHAPREMULTIPLY_ON");
                                ((UnityEngine.Material) par).renderQueue = 3000;
                            }

                        }
                    }

                    // For field-based types such as structs, each stored name is matched to a
                    // declared field; for a value type par is a boxed copy, so FieldInfo.SetValue
                    // changes the very object that is returned.
                    for(int a = 0; a < fields.Length; a++) {
                        if(varname == fields[a].Name) {
                            if(canbeserializedw(fields[a].FieldType, fields[a].Name)) {
                                Type sttype = null;
                                object aa = vardeserialize(ref sttype);
                                if(fields[a].FieldType != sttype) {
                                    // A mismatched value has already been read, so the position
                                    // stays on the next pair and only the assignment is dropped.
                                    Debug.LogError("deserialize error: field type mismatch");
                                } else {

                                    fields[a].SetValue(par, aa);
                                }
                            }
                        }
                    }
                }
                return par;
            }
        } else {
            // Plain values set gettype from the result; a stored null leaves it null, which
            // callers then treat as a type mismatch.
            object oo = deserialize();
            if(oo != null) {
                gettype = oo.GetType();}
            return oo;
        }
    }

    /// <summary>
    /// Reads a native-order 32-bit int and advances startIndex by 4; the index moves first, so the
    /// pointer is taken at startIndex - 4. Example: startIndex 10 reads bytes 10 to 13 and leaves
    /// 14.
    /// </summary>
    public static unsafe int toint32(byte[] numRef, ref int startIndex) {
        startIndex = startIndex + 4;
        fixed(byte* numPtr = &numRef[startIndex - 4])
        {
            return *(int*) numPtr;
        }
    }
    /// <summary>
    /// Same as toint32 for a 32-bit float.
    /// </summary>
    public static unsafe System.Single tosingle(byte[] numRef, ref int startIndex) {
        startIndex = startIndex + 4;
        fixed(byte* numPtr = &numRef[startIndex - 4])
        {
            return *(float*) numPtr;
        }
    }
    /// <summary>
    /// Reads four bytes as r, g, b, a in that order and advances by 4, matching fromcolor32.
    /// </summary>
    public static unsafe Color32 tocolor32(byte[] numRef, ref int startIndex) {
        Color32 col32 = default(Color32);

        startIndex = startIndex + 4;
        fixed(byte* numPtr = &numRef[startIndex - 4])
        {
            col32.r=*numPtr;
        }
        fixed(byte* numPtr = &numRef[startIndex - 3])
        {
            col32.g=*numPtr;
        }
        fixed(byte* numPtr = &numRef[startIndex - 2])
        {
            col32.b=*numPtr;
        }
        fixed(byte* numPtr = &numRef[startIndex - 1])
        {
            col32.a=*numPtr;
        }
        return col32;
    }


    /// <summary>
    /// Writes val in native byte order at startIndex and advances by 4; the caller must already
    /// have room for 4 bytes.
    /// </summary>
    public static unsafe void fromint32(ref byte[] numRef, ref int startIndex, int val) {
        fixed(byte* numPtr = &numRef[startIndex])
        {
            *(int*) numPtr = val;
        }
        startIndex = startIndex + 4;
    }

    /// <summary>
    /// Block-copies vals into the buffer, 4 bytes per int, and advances by that byte count; room
    /// must be reserved beforehand, and vals needs at least one element because its first element
    /// is pinned.
    /// </summary>
    public static unsafe void fromint32s(ref byte[] numRef, ref int startIndex, int[] vals) {
        int l = vals.Length;
        fixed(byte* numPtr = &numRef[startIndex])
        {
            fixed(int* vn = &vals[0])
            {
                UnsafeUtility.MemCpy(numPtr, vn, l * 4);
            }
        }

        startIndex = startIndex + l * 4;
    }

    /// <summary>
    /// Reverse of fromint32s: the length of vals decides how many ints are copied out of the
    /// buffer.
    /// </summary>
    public static unsafe void toint32s(ref byte[] numRef, ref int startIndex, int[] vals) {
        int l = vals.Length;
        fixed(byte* numPtr = &numRef[startIndex])
        {
            fixed(int* vn = &vals[0])
            {
                UnsafeUtility.MemCpy(vn, numPtr, l * 4);
            }
        }

        startIndex = startIndex + l * 4;
    }

    /// <summary>
    /// Fills vals from the buffer, 4 bytes per Color32.
    /// </summary>
    public static unsafe void tocolor32s(ref byte[] numRef, ref int startIndex, Color32[] vals) {
        int l = vals.Length;
        fixed(byte* numPtr = &numRef[startIndex])
        {
            fixed(Color32* vn = &vals[0])
            {
                UnsafeUtility.MemCpy(vn, numPtr, l * 4);
            }
        }

        startIndex = startIndex + l * 4;
    }

    /// <summary>
    /// Fills vals from the buffer, 4 bytes per float.
    /// </summary>
    public static unsafe void tosingles(ref byte[] numRef, ref int startIndex, float[] vals) {
        int l = vals.Length;
        fixed(byte* numPtr = &numRef[startIndex])
        {
            fixed(float* vn = &vals[0])
            {
                UnsafeUtility.MemCpy(vn, numPtr, l * 4);
            }
        }

        startIndex = startIndex + l * 4;
    }




    /// <summary>
    /// Block-copies floats into the buffer; the same room and non-empty rules as fromint32s apply.
    /// </summary>
    public static unsafe void fromsingles(ref byte[] numRef, ref int startIndex, float[] vals) {
        int l = vals.Length;
        fixed(byte* numPtr = &numRef[startIndex])
        {
            fixed(float* vn = &vals[0])
            {
                UnsafeUtility.MemCpy(numPtr, vn, l * 4);
            }
        }

        startIndex = startIndex + l * 4;
    }

    /// <summary>
    /// Block-copies Color32 values into the buffer, 4 bytes each.
    /// </summary>
    public static unsafe void fromcolor32s(ref byte[] numRef, ref int startIndex, Color32[] vals) {
        int l = vals.Length;
        fixed(byte* numPtr = &numRef[startIndex])
        {
            fixed(Color32* vn = &vals[0])
            {
                UnsafeUtility.MemCpy(numPtr, vn, l * 4);
            }
        }

        startIndex = startIndex + l * 4;
    }


    /// <summary>
    /// Writes a float in native byte order and advances by 4.
    /// </summary>
    public static unsafe void fromsingle(ref byte[] numRef, ref int startIndex, float val) {
        fixed(byte* numPtr = &numRef[startIndex])
        {
            *(float*) numPtr = val;
        }
        startIndex = startIndex + 4;
    }

    /// <summary>
    /// Writes r, g, b, a as four consecutive bytes and advances by 4.
    /// </summary>
    public static unsafe void fromcolor32(ref byte[] numRef, ref int startIndex, Color32 val) {
        fixed(byte* numPtr = &numRef[startIndex])
        {
            *numPtr = val.r;
        }
        fixed(byte* numPtr = &numRef[startIndex + 1])
        {
            *numPtr = val.g;
        }
        fixed(byte* numPtr = &numRef[startIndex + 2])
        {
            *numPtr = val.b;
        }
        fixed(byte* numPtr = &numRef[startIndex + 3])
        {
            *numPtr = val.a;
        }

        startIndex = startIndex + 4;
    }


    /// <summary>
    /// Makes room for size more bytes after wpos: doubles the buffer, or grows it to exactly wpos +
    /// size when doubling is not enough. Example: length 8192, wpos 8000 and size 500 need 8500, so
    /// the buffer grows to 16384.
    /// </summary>
    private static void resizebuff(int size) {

        if(BUFF.Length < wpos + size) {
            int b = BUFF.Length * 2;
            if(b < wpos + size) b = wpos + size;
            Array.Resize(ref BUFF, b);
        }
    }
    /// <summary>
    /// Maps a type to its tag from serializabletypes: an array gives 128 | its element index, any
    /// other type gives its own index, with byte excluded as a scalar.
    /// </summary>
    private static int serializetype(Type T) { //returns -1 if not found
        if(T.BaseType == typeof(System.Array)) {
            Type et = T.GetElementType();
            for(int i = 0; i < serializabletypes.Length; i++)
             if(et == serializabletypes[i]) return 128 | i;
            return -1;
        }
        for(int i = 0; i < serializabletypes.Length; i++)
         if(T == serializabletypes[i] && i != 5)
             return i;
        return -1;
    }

    /// <summary>
    /// Reads one tagged plain value at rpos. 0xff is null, tags of 128 and above are arrays
    /// preceded by a 32-bit byte length, and lower tags are scalars.
    /// </summary>
    private static object deserialize() {
        byte m = RBUFF[rpos++];
        if(m == 0xff) return null;
        if(m >= 128) { //is array
            // For numeric arrays this byte length fixes the element count: lentot 12 for int[]
            // gives 3 ints.
            int lentot = toint32(RBUFF, ref rpos);
            switch(m) {
                case 128: //array of strings
                    // String arrays carry their own element count and per-string lengths; lentot
                    // plays no part here.
                    int size = toint32(RBUFF, ref rpos);
                    Array aac = Array.CreateInstance(typeof(string), size);
                    for(int i = 0; i < size; i++) {
                        int ss = toint32(RBUFF, ref rpos);
                        string sout = "";
                        for(int j = 0; j < ss; j++) {
                            // Each char is stored as 2 bytes.
                            sout += BitConverter.ToChar(RBUFF, rpos).ToString();
                            rpos += 2;
                        }
                        aac.SetValue(sout, i);
                    }
                 
                    return aac;
                case 129: //array of int
                    Array aac2 = Array.CreateInstance(typeof(int), lentot / 4);
                    toint32s(ref RBUFF, ref rpos, (int[]) aac2);
                    return aac2;
                case 131: //array of floats
                    Array aac3 = Array.CreateInstance(typeof(float), lentot / 4);
                    tosingles(ref RBUFF, ref rpos, (float[]) aac3);
                    return aac3;
                case 132: //array of Color32
                    Array aac4 = Array.CreateInstance(typeof(Color32), lentot / 4);
                    tocolor32s(ref RBUFF, ref rpos, (Color32[]) aac4);
                    return aac4;
                case 133: //array bytes 
                    Array aac5 = Array.CreateInstance(typeof(byte), lentot);
                    Array.Copy(RBUFF, rpos, aac5, 0, lentot);
                    rpos += lentot;
                    return aac5;
            }

        }
        // Scalar tags; an unknown tag logs an error and returns null without reading further.
        switch(m) {
            case 0: //string
                // A string is a 32-bit char count then 2 bytes per char, so "ab" takes 1 + 4 + 4 =
                // 9 bytes including its tag.
                int lens = toint32(RBUFF, ref rpos);
                string s = "";
                for(int i = 0; i < lens; i++) {
                    s += BitConverter.ToChar(RBUFF, rpos).ToString();
                    rpos += 2;
                }
                return s;
            case 1: //int
                return toint32(RBUFF, ref rpos);
            case 2: //bool
                // A bool is one byte, zero meaning false.
                if(RBUFF[rpos++] == 0) return false;
                return true;
            case 3: //float
                return tosingle(RBUFF, ref rpos);
            case 4: //Color32
                return tocolor32(RBUFF, ref rpos);
        }
        Debug.LogError("undeseriualizable type found: " + m.ToString());
        return null;
    }
    /// <summary>
    /// Writes one plain value with its tag at wpos, growing BUFF as needed; null writes the single
    /// byte 0xff. A type without a tag logs an error and writes nothing.
    /// </summary>
    private static void serialize(object O) {
        if(O == null) {
            resizebuff(1);
            BUFF[wpos++] = 0xff;
            return;
        }
        Type T = O.GetType();
        int m = serializetype(T);
        if(m == -1) {
            Debug.LogError("unserializable type found");
            return;
        }
        int lentot = 0;
        // For a string the reserve is its 4-byte length plus 2 bytes per char.
        if(m == 0) lentot = ((string) O).Length * 2 + 4;
        else {
            if(m >= 128) { //array
                Type et = T.GetElementType();
                try {
                    // Byte length of the array's data; it stays 0 if Marshal.SizeOf throws for the
                    // element type.
                    lentot = Marshal.SizeOf(et) * ((System.Array) O).Length;
                } catch(Exception) {
                }
                // Reserves the data plus the tag byte and the 4-byte length: an int[] of 3 writes
                // 129, then 12, then 12 data bytes, 17 in all.
                resizebuff(lentot + 5);
                BUFF[wpos++] = (byte) m;
                fromint32(ref BUFF, ref wpos, lentot); //space to embed length
                switch(m) {
                    case 128:
                        // String arrays add a count and per-string lengths, so each part reserves
                        // its own room.
                        int size = ((System.Array) O).Length;
                        resizebuff(4);
                        fromint32(ref BUFF, ref wpos, size);
                        for(int i = 0; i < size; i++) {
                            int ss = ((string[]) O)[i].Length;
                            resizebuff(4);
                            fromint32(ref BUFF, ref wpos, ss);
                            resizebuff(ss * 2);
                            for(int j = 0; j < ss; j++) {

                                Array.Copy(BitConverter.GetBytes(((string[]) O)[i][j]), 0, BUFF, wpos, 2);
                                wpos += 2;
                            }
                        }
                        break;
                    case 129:
                        fromint32s(ref BUFF, ref wpos, (int[]) O);
                        break;
                    case 131:
                        fromsingles(ref BUFF, ref wpos, (float[]) O);
                        break;
                    case 132:
                        fromcolor32s(ref BUFF, ref wpos, (Color32[]) O);
                        break;
                    case 133:
                        Array.Copy((byte[]) O, 0, BUFF, wpos, lentot);
                        wpos += lentot;
                        break;
                    default:
                        Debug.LogError("unsupported array of type");
                        break;


                }
                return;
            } else {
                try {
                    // Scalars reserve their marshalled size.
                    lentot = Marshal.SizeOf(O);
                } catch(Exception) {
                }
            }
        }

        // Grows the buffer for the scalar and its tag before anything is written.
        if(BUFF.Length < wpos + lentot + 1) {
            int b = BUFF.Length * 2;
            if(b < wpos + lentot) b = wpos + lentot;
            Array.Resize(ref BUFF, b);
        }
        resizebuff(1);
        BUFF[wpos++] = (byte) m;
        switch(m) {
            case 0: //string
                int len = ((string) O).Length;
                fromint32(ref BUFF, ref wpos, len);
                resizebuff(len * 2);
                for(int i = 0; i < len; i++) {
                    Array.Copy(BitConverter.GetBytes(((string) O)[i]), 0, BUFF, wpos, 2);
                    wpos += 2;
                }
                break;
            case 1: //int
                fromint32(ref BUFF, ref wpos, (int) O);
                break;
            case 2: //bool
                // A bool is written as one byte, whatever size was reserved for it.
                BUFF[wpos++] = (bool) O ? (byte)1 : (byte)0;
                break;
            case 3: //float
                fromsingle(ref BUFF, ref wpos, (float) O);
                break;
            case 4: //Color32
                fromcolor32(ref BUFF, ref wpos, (Color32) O);
                break;
            default:
                Debug.LogError("unsupported type");
                break;
        }
    }


    /// <summary>
    /// Writes one value with its declared type T. Nulls and tagged types go straight to serialize;
    /// anything else gets the 0xfe marker and its assembly-qualified type name, then either an
    /// array body or a member count and name/value pairs, recursing for each member.
    /// _vardeserialize reads back the same layout.
    /// </summary>
    private static unsafe int varserialize(object VAL, Type T) {
        if(verbose != 0) Debug.Log("save (wpos=" + wpos.ToString() + ") (Type=" + T + ")");
        Type TTT = T;
        if(VAL == null) {serialize(null);
            return 0;
        }

        if(serializetype(TTT) >= 0) {
            serialize(VAL);
            return 0;
        }
        resizebuff(1);
        BUFF[wpos++] = 0xfe;
        string s = TTT.AssemblyQualifiedName;
        serialize(s);

        // Arrays: the element count, then the elements; vector and colour arrays are flattened
        // into one float[], and Color32 arrays into one byte[] of 4 bytes per element.
        if(TTT.BaseType == typeof(System.Array)) {
            System.Array vv = (System.Array) VAL;

            // The count is written even for an empty array, and the body only when the array is
            // non-empty, matching the reader's arr.Length check.
            serialize((object) vv.Length);
            if(vv.Length > 0) {
                Type et = TTT.GetElementType();
                if(et == typeof(Vector3)) {
                    fixed(Vector3* vals = (UnityEngine.Vector3[]) vv) {
                        float[] bufferfloats = new float[vv.Length * 3];
                        for(int uu = 0; uu < vv.Length; uu++) {
                            bufferfloats[uu * 3] = vals[uu].x;
                            bufferfloats[uu * 3 + 1] = vals[uu].y;
                            bufferfloats[uu * 3 + 2] = vals[uu].z;
                        }
                        serialize(bufferfloats);
                    }
                } else if(et == typeof(Vector2)) {
                    fixed(Vector2* vals = (UnityEngine.Vector2[]) vv) {
                        float[] bufferfloats = new float[vv.Length * 2];
                        for(int uu = 0; uu < vv.Length; uu++) {
                            bufferfloats[uu * 2] = vals[uu].x;
                            bufferfloats[uu * 2 + 1] = vals[uu].y;

                        }
                        serialize(bufferfloats);
                    }
                } else if(et == typeof(Vector4)) {
                    fixed(Vector4* vals = (UnityEngine.Vector4[]) vv) {
                        float[] bufferfloats = new float[vv.Length * 4];
                        for(int uu = 0; uu < vv.Length; uu++) {
                            bufferfloats[uu * 4] = vals[uu].x;
                            bufferfloats[uu * 4 + 1] = vals[uu].y;
                            bufferfloats[uu * 4 + 2] = vals[uu].z;
                            bufferfloats[uu * 4 + 3] = vals[uu].w;
                        }
                        serialize(bufferfloats);
                    }
                } else if(et == typeof(Color)) {
                    fixed(Color* vals = (UnityEngine.Color[]) vv) {
                        float[] bufferfloats = new float[vv.Length * 4];
                        for(int uu = 0; uu < vv.Length; uu++) {
                            bufferfloats[uu * 4] = vals[uu].r;
                            bufferfloats[uu * 4 + 1] = vals[uu].g;
                            bufferfloats[uu * 4 + 2] = vals[uu].b;
                            bufferfloats[uu * 4 + 3] = vals[uu].a;
                        }
                        serialize(bufferfloats);
                    }
                } else if(et == typeof(Color32)) {
                    fixed(Color32* vals = (UnityEngine.Color32[]) vv) {
                        byte[] bufferbytes = new byte[vv.Length * 4];
                        for(int uu = 0; uu < vv.Length; uu++) {
                            bufferbytes[uu * 4] = vals[uu].r;
                            bufferbytes[uu * 4 + 1] = vals[uu].g;
                            bufferbytes[uu * 4 + 2] = vals[uu].b;
                            bufferbytes[uu * 4 + 3] = vals[uu].a;
                        }
                        serialize(bufferbytes);
                    }
                } else {
                    // Other element types are written one by one, each with its own marker or tag.
                    Type et2 = TTT.GetElementType();
                    for(int s2 = 0; s2 < vv.Length; s2++) {
                        object aa = vv.GetValue(s2);
                        varserialize(aa, et2);
                    }
                }
            }
            return 1;
        }

        // This count must equal the pairs written below, since the reader loops exactly that many
        // times; the counting and writing passes therefore apply the same tests.
        int numvarssave = 0;
        // Declared instance fields, public or not, are used when the type has any; otherwise
        // public properties are used.
        FieldInfo[] fi = VAL.GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
        for(int xx2 = 0; xx2 < fi.Length; xx2++) {
            if(canbeserializedw(fi[xx2].FieldType, fi[xx2].Name)) {
                numvarssave++;
            }
        }
        if(fi.Length == 0) {
            PropertyInfo[] pi = VAL.GetType().GetProperties();
            for(int xx2 = 0; xx2 < pi.Length; xx2++) {
                Type T2 = pi[xx2].PropertyType.BaseType;
                Type T3 = VAL.GetType();
                Type T4 = pi[xx2].PropertyType.GetElementType();
                // A property whose type derives directly from Texture counts as one pair.
                if(T2 == typeof(UnityEngine.Texture)) {
                    if(canbeserializedw(pi[xx2].PropertyType, pi[xx2].Name)) {
                        numvarssave++;
                    }
                } else if(T2 == typeof(System.Array) && T4 == typeof(int) && T3 == typeof(UnityEngine.Mesh)) {
                    numvarssave++;
                } else if(pi[xx2].CanRead && pi[xx2].CanWrite) {

                    // Read/write properties are saved unless filtered by name or type; when the
                    // value is a Texture2D these properties are skipped.
                    if(canbeserializedw(pi[xx2].PropertyType, pi[xx2].Name) && T3 != typeof(UnityEngine.Texture2D)) {
                        numvarssave++;
                    }
                }
            }
        }
        serialize((object) numvarssave);
        for(int xx2 = 0; xx2 < fi.Length; xx2++) {
            if(canbeserializedw(fi[xx2].FieldType, fi[xx2].Name)) {
                serialize(fi[xx2].Name);
                 varserialize(fi[xx2].GetValue(VAL), fi[xx2].FieldType);
            }
        }

        if(fi.Length == 0) {
                
            PropertyInfo[] pi = VAL.GetType().GetProperties();
            for(int xx2 = 0; xx2 < pi.Length; xx2++) {
                Type T2 = pi[xx2].PropertyType.BaseType;
                Type T3 = VAL.GetType();
                Type T4 = pi[xx2].PropertyType.GetElementType();
                if(T2 == typeof(UnityEngine.Texture)) {

                    if(canbeserializedw(pi[xx2].PropertyType, pi[xx2].Name)) {
                        // The texture entry stores the value's own width, height and pixels; the
                        // cast needs the value to be a Texture2D.
                        int texsizew = ((UnityEngine.Texture) VAL).width;
                        int texsizeh = ((UnityEngine.Texture) VAL).height;
                        serialize(pi[xx2].Name);
                        serialize((object) texsizew);
                        serialize((object) texsizeh);
                        Color32[] ccc = ((UnityEngine.Texture2D) (object) ((UnityEngine.Texture) VAL)).GetPixels32();
                        serialize(ccc);

                    }
                } else if(T2 == typeof(System.Array) && T4 == typeof(int) && T3 == typeof(UnityEngine.Mesh)) {
                    serialize(pi[xx2].Name);

                    // One block per submesh: the triangle index count, then the int[] only when
                    // that count is nonzero.
                    int submeshnum = ((UnityEngine.Mesh) VAL).subMeshCount;
                    for(int sm = 0; sm < submeshnum; sm++) {
                        int[] nm = ((UnityEngine.Mesh) VAL).GetTriangles(sm);
                        serialize((object) nm.Length);
                        if(nm.Length != 0) serialize(nm);
                    }
                } else if(pi[xx2].CanRead && pi[xx2].CanWrite) {
                    if(canbeserializedw(pi[xx2].PropertyType, pi[xx2].Name) && T3 != typeof(UnityEngine.Texture2D)) {
                        serialize(pi[xx2].Name);
                        varserialize(pi[xx2].GetValue(VAL), pi[xx2].PropertyType);
                    }

                }
            }

        }
        return 1;
    }

    /// <summary>
    /// Writes one component: the number of listed members it has, then for each an index into
    /// _fieldstobesaved and its value. The counting and writing passes match members the same way,
    /// so the count equals the pairs written; properties come before fields, but the reader looks
    /// each member up by index, so that order does not matter to it.
    /// </summary>
    private static int onecomponenttobytes(Component C, lands.fieldtobesaved[] _fieldstobesaved) {
        // GetProperties and GetFields return public members only, and ReflectedType is the
        // component's runtime type, so a table entry must name that exact type.
        PropertyInfo[] pi = C.GetType().GetProperties();
        FieldInfo[] fi = C.GetType().GetFields();
        int numprops = 0;
        for(int d = 0; d < fi.Length; d++) {
            string s = fi[d].Name;
            for(int dd = 0; dd < _fieldstobesaved.Length; dd++)
             if(_fieldstobesaved[dd].fieldname.Equals(s, StringComparison.OrdinalIgnoreCase) && _fieldstobesaved[dd].type == fi[d].ReflectedType) {
                    // Null values and filtered names are neither counted nor written.
                    if(fi[d].GetValue(C) != null && canbeserializedw(fi[d].FieldType, fi[d].Name)) {
                        numprops++;
                    }
                    // Only the first matching table entry counts for a member.
                    break;
                }
        }
        for(int d = 0; d < pi.Length; d++) {
            string s = pi[d].Name;
            for(int dd = 0; dd < _fieldstobesaved.Length; dd++)
             if(_fieldstobesaved[dd].fieldname.Equals(s, StringComparison.OrdinalIgnoreCase) && _fieldstobesaved[dd].type == pi[d].ReflectedType) {
                    if(canbeserializedw(pi[d].PropertyType, pi[d].Name) && pi[d].GetValue(C) != null) {
                        numprops++;
                    }
                    break;
                }
        }

        serialize((object) numprops);

        for(int d = 0; d < pi.Length; d++) {
            string s = pi[d].Name;
            int selected = 0;
            for(; selected < _fieldstobesaved.Length; selected++) {

                if(_fieldstobesaved[selected].fieldname.Equals(s, StringComparison.OrdinalIgnoreCase) && _fieldstobesaved[selected].type == pi[d].ReflectedType)
                    break;
            }
            if(selected < _fieldstobesaved.Length) {
                object xx = pi[d].GetValue(C);
                if(xx != null) {
                    if(canbeserializedw(pi[d].PropertyType, pi[d].Name)) {
                        // The stored key is the table index, for example 1 for
                        // Transform.localPosition.
                        serialize(selected);
                        varserialize(xx, pi[d].PropertyType);
                    }
                }
            }
        }
        for(int d = 0; d < fi.Length; d++) {
            string s = fi[d].Name;
            int selected = 0;
            for(; selected < _fieldstobesaved.Length; selected++) {

                if(_fieldstobesaved[selected].fieldname.Equals(s, StringComparison.OrdinalIgnoreCase) && _fieldstobesaved[selected].type == fi[d].ReflectedType)
                    break;
            }
            if(selected < _fieldstobesaved.Length) {
                object xx = fi[d].GetValue(C);
                if(xx != null) {

                    if(canbeserializedw(fi[d].FieldType, fi[d].Name)) {
                        serialize(selected);

                        varserialize(xx, fi[d].FieldType);
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Writes one GameObject and, depth-first, its children: parent id (-1 for a root), the
    /// internalname of its msubsystem or "", listed GameObject properties, components grouped by
    /// type, then the child count followed by each child.
    /// </summary>
    private static int oneobjecttobytes(
  int parent,
  GameObject o,
  lands.fieldtobesaved[] _fieldstobesaved,
  Type[] _componentstobesaved
 ) {
        msubsystem mm = o.GetComponent<msubsystem>();

        serialize(parent);
        string s = "";
        // The internal name is the key the loader uses to pick a prefab to instantiate.
        if(mm) {
            s = mm.internalname;
        }
        serialize(s);
        // Properties of the GameObject itself; in the table only "name" has type GameObject.
        PropertyInfo[] pi = o.GetType().GetProperties();
        int numprops = 0;
        for(int d = 0; d < pi.Length; d++) {
            string s3 = pi[d].Name;

            for(int dd = 0; dd < _fieldstobesaved.Length; dd++)
             if(_fieldstobesaved[dd].fieldname.Equals(s3, StringComparison.OrdinalIgnoreCase) && _fieldstobesaved[dd].type == pi[d].ReflectedType) {
                    if(canbeserializedw(pi[d].PropertyType, pi[d].Name)) {
                        numprops++;
                    }
                    break;
                }
        }

        serialize(numprops);

        for(int d = 0; d < pi.Length; d++) {
            string s3 = pi[d].Name;
            int selected = 0;
            for(; selected < _fieldstobesaved.Length; selected++) {

                if(_fieldstobesaved[selected].fieldname.Equals(s3, StringComparison.OrdinalIgnoreCase) && _fieldstobesaved[selected].type == pi[d].ReflectedType)
                    break;
            }
            if(selected < fieldstobesaved.Length) {
                object xx = pi[d].GetValue(o);
                if(xx != null) {
                    if(canbeserializedw(pi[d].PropertyType, pi[d].Name)) {
                        serialize(selected);
                        varserialize(xx, pi[d].PropertyType);
                    }

                } else {
                    Debug.LogError("can't serialize propery: " + s3);
                }
            }
        }
        int numcomp = 0;
        for(int i = 0; i < _componentstobesaved.Length; i++) {
            Component[] cc = o.GetComponents(_componentstobesaved[i]);
            numcomp += cc.Length;
        }
        serialize(numcomp);

        for(int i = 0; i < _componentstobesaved.Length; i++) {

            Component[] cc = o.GetComponents(_componentstobesaved[i]);
            if(cc.Length != 0) {
                // Each non-empty group is its type name as Type.ToString gives it, which
                // typefromstring finds in sclass, then the component count and each component.
                serialize(_componentstobesaved[i].ToString());
                serialize(cc.Length);
                for(int xx = 0; xx < cc.Length; xx++) {
                    onecomponenttobytes(cc[xx], _fieldstobesaved);
                }
            }

        }
        // This object's preorder id is taken after its own data and before its children, so each
        // child stores the index its parent will have in lobjs on load. Example: root A gets 0;
        // its children B and C get 1 and 2 and both store parent 0.
        int oid = osavepos++;
        int numchild = o.transform.childCount;
        serialize(numchild);

        for(int i = 0; i < numchild; i++) {
            GameObject q = o.transform.GetChild(i).gameObject;
            // A child's landsdef, if present, replaces the default component list for that child
            // only; the member table stays the same.
            landsdef lands = q.GetComponent<landsdef>();
            Type[] cps;
            if(lands == null)
                cps = componentstobesaved;
            else
                cps = lands.componentstobesaved;
            
            oneobjecttobytes(oid, q, _fieldstobesaved, cps);
        }
        return 0;
    }
    /// <summary>
    /// Fills one component from the stream: for each stored table index it finds the matching
    /// public property, or failing that the public field, and assigns the value if its stored type
    /// equals the member type. The index is looked up in the static fieldstobesaved, so the file
    /// must have been written with that same table.
    /// </summary>
    private static int bytestoonecomponent(ref Component COMP) {
        PropertyInfo[] pi = COMP.GetType().GetProperties();
        int numpropertiesthiscomp = (int) deserialize();
        for(int dj = 0; dj < numpropertiesthiscomp; dj++) {
            object opp = deserialize();
            int index = (int) opp;
            int ddj = 0;
            for(; ddj < pi.Length; ddj++) {
                if(fieldstobesaved[index].fieldname.Equals(pi[ddj].Name, StringComparison.OrdinalIgnoreCase) && fieldstobesaved[index].type == pi[ddj].ReflectedType)
                    break;
            }
            if(ddj == pi.Length) {

                FieldInfo[] pi2 = COMP.GetType().GetFields();
                int dj2 = 0;
                for(; dj2 < pi2.Length; dj2++) {
                    if(fieldstobesaved[index].fieldname.Equals(pi2[dj2].Name, StringComparison.OrdinalIgnoreCase) && fieldstobesaved[index].type == pi2[dj2].ReflectedType)
                        break;
                }
                // With no matching member the value is still read, keeping the position on the
                // next pair.
                if(dj2 == pi2.Length) {
                    Debug.LogError("deserialize error, can't find property: " + fieldstobesaved[index].fieldname);
                    Type skiptype = null;
                    vardeserialize(ref skiptype);
                    continue;
                }

                Type sttype = null;
                object aa = vardeserialize(ref sttype);
                if(sttype != pi2[dj2].FieldType) {
                    Debug.LogError("deserialize error, property type mismatch: " + fieldstobesaved[index].fieldname);

                } else {

                    pi2[dj2].SetValue(COMP, aa);
                }
                continue;

            }


            Type sttype2 = null;
            object aa2 = vardeserialize(ref sttype2);
            if(sttype2 != pi[ddj].PropertyType) {
                Debug.LogError("deserialize error, property type mismatch: " + fieldstobesaved[index].fieldname);
            } else {

                pi[ddj].SetValue(COMP, aa2);
            }

        }
        return 0;

    }

    /// <summary>
    /// Reads one GameObject written by oneobjecttobytes and, recursively, its children. Every
    /// object read, children included, is appended to objs in preorder, so objs is a flat list
    /// rather than only roots.
    /// </summary>
    private static GameObject bytestooneobject(ref List<GameObject> objs, talsaromain MM = null) {
        GameObject ret = null;

        // Read in the order oneobjecttobytes wrote them: parent id, then prefab key.
        int parent = (int) deserialize();
        string s = (string) deserialize();
        // With MM given, a non-empty internal name is looked up among MM.msubprefabs, and the
        // first prefab whose msubsystem has that internalname is instantiated.
        if(MM != null) {
            if(s != "")
                for(int i = 0; i < MM.msubprefabs.Length; i++) {
                    msubsystem m = MM.msubprefabs[i].GetComponent<msubsystem>();
                    if(m) {
                        if(m.internalname == s) {
                            ret = GameObject.Instantiate(MM.msubprefabs[i]);
                            break;
                        }
                    }
                }
        } else {
            if(s != "") {
                // Without MM, each prefab library is searched in turn by setting _LibIndex before
                // reading Lib; a match instantiates the prefab and sets i to NumLibs so the outer
                // loop ends as well.
                for(int i = 0; i < RLD.MonoSingleton<RLD.RTPrefabLibDb>.Get.NumLibs; i++) {
                    RLD.MonoSingleton<RLD.RTPrefabLibDb>.Get._LibIndex = i;
                    for(int j = 0; j < RLD.MonoSingleton<RLD.RTPrefabLibDb>.Get.Lib.NumPrefabs; j++) {
                        RLD.RTPrefab p = RLD.MonoSingleton<RLD.RTPrefabLibDb>.Get.Lib.GetPrefab(j);
                        msubsystem m = p.UnityPrefab.GetComponent<msubsystem>();
                        if(m) {
                            if(m.internalname == s) {
                                i = RLD.MonoSingleton<RLD.RTPrefabLibDb>.Get.NumLibs;
                                ret = GameObject.Instantiate(p.UnityPrefab);
                                break;
                            }
                        }
                    }
                }
            }
        }


        // An empty name or no matching prefab gives a new empty GameObject.
        if(ret == null) {
            ret = new GameObject();
        }
        objs.Add(ret);

        // Parent ids index lobjs, which by now holds every earlier object of this load in
        // preorder; a root stored -1 and is left unparented.
        if(parent != -1) {
            if(parent >= lobjs.Count) {
                Debug.LogError("deserialize: invalid GameObject parent id");
            } else {
                ret.transform.SetParent(lobjs[parent].transform);
            }

        }
        // Added before its properties and children are read, so the children read next find this
        // object at the id they stored.
        lobjs.Add(ret);
        PropertyInfo[] pi = ret.GetType().GetProperties();
        int numproperties = (int) deserialize();
        for(int d = 0; d < numproperties; d++) {
            int index = (int) deserialize();
            int dj = 0;
            for(; dj < pi.Length; dj++) {
                if(fieldstobesaved[index].fieldname.Equals(pi[dj].Name, StringComparison.OrdinalIgnoreCase) && fieldstobesaved[index].type == pi[dj].ReflectedType)
                    break;
            }
            if(dj == pi.Length) {
                Debug.LogError("deserialize error, can't find property: " + fieldstobesaved[index].fieldname);
                continue;
            }

            Type sttype = null;
            object aa = vardeserialize(ref sttype);
            if(sttype != pi[dj].PropertyType) {
                Debug.LogError("deserialize error, property type mismatch: " + fieldstobesaved[index].fieldname);
                continue;
            }
            pi[dj].SetValue(ret, aa);
        }
        int numcomps = (int) deserialize();
        for(int dd = 0; dd < numcomps; dd++) {
            string componentname = (string) deserialize();
            Type typec = typefromstring(componentname);
            int numcomp = (int) deserialize();
            // Components already on the object, such as the Transform every GameObject has or ones
            // that came with the prefab, are reused in order; only extra ones are added.
            Component[] existing = ret.GetComponents(typec);
            for(int x = 0; x < numcomp; x++) {
                Component COMP = x < existing.Length ? existing[x] : null;

                if(COMP == null) {
                    COMP = ret.AddComponent(typec);

                    if(COMP == null) {
                        Debug.LogError("Deserialize unknown class");
                    }
                }
                bytestoonecomponent(ref COMP);
            }
        }
        object oo = deserialize();
        int numChilds = (int) oo;
        for(int asd = 0; asd < numChilds; asd++)
         bytestooneobject(ref objs, MM);


        oloadpos++;
        return ret;

    }

    /// <summary>
    /// Loads objects from a saved byte array. The stream must start with the string "*Quatato",
    /// otherwise null is returned; a version and the root count follow, and each root is read with
    /// bytestooneobject. The returned list holds every loaded object in preorder, with the first
    /// root at index 0.
    /// </summary>
    public static List<GameObject> bytestoobjects(byte[] b, talsaromain MM = null) {
        int timestart = Environment.TickCount;
        // lobjs and the read state are reset per load, since parent ids restart at 0 in every
        // file.
        lobjs = new List<GameObject>();
        oloadpos = 0;
        List<GameObject> results = new List<GameObject>();



        rpos = 0;
        RBUFF = b;
        object oo = deserialize();
        // A different first string, or a first value that is not a string, stops the load here.
        if(oo as string != "*Quatato") return null;
        oo = deserialize();
        int version = (int) oo;
        int num = (int) deserialize();
        for(int i = 0; i < num; i++) {
            bytestooneobject(ref results, MM);
        }
        RBUFF = null;
        Debug.Log("Load: " + rpos + " bytes read in " + (Environment.TickCount - timestart).ToString() + " ms");
        if(results.Count > 0) {



            // Among the first object's direct children only the first one named "miniconsolepanel"
            // is kept. Destroy takes effect at the end of the frame, so childCount and the child
            // indices stay stable during this loop.
            bool found = false;
            for(int i = 0; i < results[0].transform.childCount; i++) {
                if(results[0].transform.GetChild(i).gameObject.name == "miniconsolepanel") {
                    if(found) {
                        GameObject.Destroy(results[0].transform.GetChild(i).gameObject);
                    } else
                        found = true;
                }
            }

        }
        return results;
    }
    /// <summary>
    /// Saves each object in objs as a root with parent -1, after the magic string, fileversion and
    /// the root count, and returns the buffer trimmed to the bytes written.
    /// </summary>
    public static byte[] objectstobytes(List<GameObject> objs) {
        int timestart = Environment.TickCount;
        wpos = 0;
        // A fresh buffer for every save, starting at 8192 bytes and grown by resizebuff.
        BUFF = new byte[8192];


        osavepos = 0;
        serialize("*Quatato");
        serialize((object) fileversion);
        serialize((object) objs.Count);
        for(int i = 0; i < objs.Count; i++) {
            // Each root takes its component list from its own landsdef when it has one.
            landsdef lands = objs[i].GetComponent<landsdef>();
            Type[] cps;
            if(lands == null)
                cps = componentstobesaved;
            else
                cps = lands.componentstobesaved;
            oneobjecttobytes(-1, objs[i], fieldstobesaved, cps);
        }
        // Trimming allocates a new array of exactly wpos bytes, which becomes both BUFF and the
        // result.
        Array.Resize(ref BUFF, wpos);
        Debug.Log("Save: " + wpos + " bytes generated in " + (Environment.TickCount - timestart).ToString() + " ms");
        return BUFF;
    }

     

    private void Start() {
        
    }


    private void Update() {
        
    }
}
