// Stand-in for the Unity engine (UnityEngine): the asset side. Resources reads from the folder
// Resources.Root; an asset bundle is a zip file of named entries. A prefab is a plain JSON description of
// its objects: {"name": "...", "layer": 0, "active": true, "components": ["TypeName", ...], "children": [...]},
// and "clips": ["name", ...] for the AnimationClips of its Animation.
// Images (.png, .jpg) load as Texture2D, text and bytes (.txt, .bytes, .json, .lua) as TextAsset,
// .mat files (a shader name) as Material.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    internal static class AssetReader
    {
        static readonly string[] s_Extensions = { ".prefab", ".png", ".jpg", ".mat", ".txt", ".bytes", ".json", ".lua", ".wav", "" };

        public static string[] Extensions { get { return s_Extensions; } }

        public static Object Read(string name, string extension, byte[] data, Type type)
        {
            Object o;
            switch (extension.ToLowerInvariant())
            {
                case ".prefab":
                    o = ReadPrefab(data);
                    break;
                case ".png":
                case ".jpg":
                    Texture2D t = new Texture2D(2, 2);
                    t.LoadImage(data);
                    o = t;
                    break;
                case ".mat":
                    o = new Material(Shader.Find(Encoding.UTF8.GetString(data).Trim()));
                    break;
                case ".wav":
                    // Only the sample count comes from the file: a 44-byte header and 2 bytes per
                    // sample are assumed, so a 1044-byte file gives 500 samples. The clip is mono
                    // at 16000 Hz with silent samples, while Unity decodes the file's own format
                    // and data.
                    o = AudioClip.Create(name, Math.Max(0, (data.Length - 44) / 2), 1, 16000, false, false);
                    break;
                default:
                    o = new TextAsset(data);
                    break;
            }
            o.name = name;
            if (type != null && !type.IsInstanceOfType(o))
            {
                return null;
            }
            return o;
        }

        static GameObject ReadPrefab(byte[] data)
        {
            using (JsonDocument doc = JsonDocument.Parse(data))
            {
                bool was = Engine.CreatingAsset;
                Engine.CreatingAsset = true;
                try
                {
                    return Build(doc.RootElement, null);
                }
                finally
                {
                    Engine.CreatingAsset = was;
                }
            }
        }

        static GameObject Build(JsonElement e, Transform parent)
        {
            JsonElement v;
            GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject");
            go.transform.SetParent(parent, false);
            if (e.TryGetProperty("layer", out v))
            {
                go.layer = v.GetInt32();
            }
            if (e.TryGetProperty("active", out v))
            {
                go.m_ActiveSelf = v.GetBoolean();
            }
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    go.AddComponent(c.GetString());
                }
            }
            if (e.TryGetProperty("clips", out v))
            {
                Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
                foreach (JsonElement c in v.EnumerateArray())
                {
                    AnimationClip clip = new AnimationClip();
                    clip.name = c.GetString();
                    anim.AddClip(clip, clip.name);
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    Build(c, go.transform);
                }
            }
            return go;
        }
    }

    public static class Resources
    {
        // The folder that holds the project's Resources; the host or a test sets it.
        public static string Root = Path.Combine(Path.GetTempPath(), "unity-resources");

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (string ext in AssetReader.Extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                {
                    Object o = AssetReader.Read(Path.GetFileName(path), ext, File.ReadAllBytes(file), systemTypeInstance);
                    if (o != null)
                    {
                        return o;
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, null);
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            int frame = Time.frameCount;
            ResourceRequest r = new ResourceRequest();
            // Loads at once in this stub, and isDone turns true only after the frame count moves
            // on, while Unity loads in the background.
            r.asset = Load(path, type);
            r.m_IsDone = () => Time.frameCount > frame;
            return r;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing in this stub, while Unity unloads the assets that nothing references.
            return new AsyncOperation();
        }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, KeyValuePair<string, byte[]>> m_Entries = new Dictionary<string, KeyValuePair<string, byte[]>>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        string m_MainName;

        public bool Unloaded { get; private set; }

        static AssetBundle Read(Stream s)
        {
            AssetBundle b = new AssetBundle();
            using (ZipArchive zip = new ZipArchive(s, ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/"))
                    {
                        continue;
                    }
                    MemoryStream ms = new MemoryStream();
                    using (Stream es = e.Open())
                    {
                        es.CopyTo(ms);
                    }
                    string name = e.FullName.Substring(0, e.FullName.Length - Path.GetExtension(e.FullName).Length);
                    b.m_Entries[name] = new KeyValuePair<string, byte[]>(Path.GetExtension(e.FullName), ms.ToArray());
                    if (b.m_MainName == null)
                    {
                        b.m_MainName = name;
                    }
                }
            }
            return b;
        }

        public static AssetBundle CreateFromFile(string path)
        {
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    AssetBundle b = Read(fs);
                    b.name = Path.GetFileName(path);
                    return b;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle.CreateFromFile " + path + ": " + e.Message);
                return null;
            }
        }

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try
            {
                return Read(new MemoryStream(binary));
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle.CreateFromMemory: " + e.Message);
                return null;
            }
        }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            int frame = Time.frameCount;
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            // The bundle is read before this returns, and the request only reports done a frame
            // later, while Unity builds it in the background.
            r.assetBundle = CreateFromMemoryImmediate(binary);
            r.m_IsDone = () => Time.frameCount > frame;
            return r;
        }

        /// <summary>
        /// The main asset is the first entry in zip order, while Unity uses the asset chosen as
        /// main when the bundle was built.
        /// </summary>
        public Object mainAsset { get { return m_MainName == null ? null : Load(m_MainName); } }

        public bool Contains(string name)
        {
            return m_Entries.ContainsKey(name);
        }

        public Object Load(string name)
        {
            return Load(name, null);
        }

        public Object Load(string name, Type type)
        {
            KeyValuePair<string, byte[]> e;
            if (Unloaded || !m_Entries.TryGetValue(name, out e))
            {
                return null;
            }
            Object o;
            if (!m_Loaded.TryGetValue(name, out o) || !o)
            {
                o = AssetReader.Read(Path.GetFileName(name), e.Key, e.Value, null);
                m_Loaded[name] = o;
            }
            return type == null || type.IsInstanceOfType(o) ? o : null;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            int frame = Time.frameCount;
            AssetBundleRequest r = new AssetBundleRequest();
            r.asset = Load(name, type);
            r.m_IsDone = () => Time.frameCount > frame;
            return r;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            Unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Loaded.Values)
                {
                    // GameObjects are left alive here, while Unity destroys every object loaded
                    // from the bundle.
                    if (o && !(o is GameObject))
                    {
                        Object.DestroyImmediate(o);
                    }
                }
            }
            m_Loaded.Clear();
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Always true in this stub, while Unity reports whether its cache is ready.
        /// </summary>
        public static bool ready { get { return true; } }
    }

    // Levels: loading one destroys the scene's objects that are not kept by DontDestroyOnLoad, runs the
    // builder that the host gave for the level (LevelBuilders) and builds the level's prefab from
    // Resources ("Levels/<name>") when there is one, and sends OnLevelWasLoaded.
    public static partial class Application
    {
        public static string loadedLevelName { get; private set; } = "";
        public static int loadedLevel { get; private set; }
        /// <summary>
        /// Only kept as a value in this stub, while in Unity it sets how much time background
        /// loading takes each frame.
        /// </summary>
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static List<string> Levels = new List<string>();
        public static Dictionary<string, Action> LevelBuilders = new Dictionary<string, Action>();

        public static void LoadLevel(string name)
        {
            LoadLevel(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            LoadLevel(name, true);
        }

        static void LoadLevel(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in Engine.AllGameObjects())
                {
                    if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad)
                    {
                        go.DestroyNow();
                    }
                }
                loadedLevelName = name;
                // A name missing from Levels still loads here with index 0, since IndexOf gives
                // -1, while Unity refuses a level that is not in the build.
                loadedLevel = Math.Max(0, Levels.IndexOf(name));
            }
            Action builder;
            if (LevelBuilders.TryGetValue(name, out builder))
            {
                builder();
            }
            GameObject level = Resources.Load("Levels/" + name) as GameObject;
            if (level != null)
            {
                Object.Instantiate(level).name = name;
            }
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.m_Destroyed && go.transform.parent == null)
                {
                    go.BroadcastMessage("OnLevelWasLoaded", loadedLevel, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return LoadLater(name, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return LoadLater(name, true);
        }

        static AsyncOperation LoadLater(string name, bool additive)
        {
            bool loaded = false;
            AsyncOperation op = new AsyncOperation();
            op.m_IsDone = () => loaded;
            Engine.NextFrame(() =>
            {
                LoadLevel(name, additive);
                loaded = true;
            });
            return op;
        }
    }
}
