// Stand-in for the Unity engine (UnityEngine): textures, sprites, text assets, asset bundles (a plain text format of the stand-in's own) and the bundle cache, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Only checks that data is non-empty: nothing is decoded and width and height stay as they
        /// were, whereas Unity decodes PNG or JPG data, resizes the texture and returns false for
        /// data it cannot read.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D();
        public Rect rect { get; private set; } = new Rect(0f, 0f, 2f, 2f);

        /// <summary>
        /// The pivot argument is ignored, whereas Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Material : Object
    {
    }

    public class TextAsset : Object
    {
        byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public struct Hash128
    {
        readonly string hex;

        Hash128(string hex) { this.hex = hex; }

        public bool isValid { get { return !string.IsNullOrEmpty(hex) && hex.Trim('0').Length > 0; } }

        /// <summary>
        /// The trimmed, lower-cased text is kept as it stands, so equality compares zero-padded
        /// strings and any character other than '0' makes the hash valid, whereas Unity's Hash128
        /// holds 128 bits parsed from hex digits.
        /// </summary>
        public static Hash128 Parse(string hashString) { return new Hash128((hashString ?? "").Trim().ToLowerInvariant()); }

        public override string ToString() { return (hex ?? "").PadLeft(32, '0'); }
        public override bool Equals(object o) { return o is Hash128 h && h.ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }

    // The bundle cache: each downloaded version is kept as a file under Application.persistentDataPath,
    // keyed by the bundle's file name (the URL's last part) and its hash, so it outlives the run.
    public static class Caching
    {
        static string Folder { get { return Path.Combine(Application.persistentDataPath, "BundleCache"); } }

        internal static string FileOf(string url, Hash128 hash)
        {
            string name = Uri.UnescapeDataString(new Uri(url).Segments.Last());
            return Path.Combine(Folder, name + "." + hash);
        }

        internal static void Add(string url, Hash128 hash, byte[] data)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(FileOf(url, hash), data);
        }

        public static bool IsVersionCached(string url, Hash128 hash) { return hash.isValid && File.Exists(FileOf(url, hash)); }

        /// <summary>
        /// Always returns true, whereas Unity returns false when the cache is in use.
        /// </summary>
        public static bool ClearCache()
        {
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
            return true;
        }
    }

    // Manifest payload: one line per bundle, "<bundleName> <hash> [dep,dep,...]".
    public class AssetBundleManifest : Object
    {
        readonly List<string> bundles = new List<string>();
        readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
        readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string payload)
        {
            foreach (string line in payload.Split('\n'))
            {
                string[] parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2)
                {
                    continue;
                }
                bundles.Add(parts[0]);
                hashes[parts[0]] = Hash128.Parse(parts[1]);
                deps[parts[0]] = parts.Length > 2 ? parts[2].Split(',', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }
        }

        public string[] GetAllAssetBundles() { return bundles.ToArray(); }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return hashes.TryGetValue(assetBundleName, out Hash128 h) ? h : default(Hash128);
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            return deps.TryGetValue(assetBundleName, out string[] d) ? (string[])d.Clone() : new string[0];
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                string d = todo.Dequeue();
                if (d != assetBundleName && !all.Contains(d))
                {
                    all.Add(d);
                    foreach (string next in GetDirectDependencies(d))
                    {
                        todo.Enqueue(next);
                    }
                }
            }
            return all.ToArray();
        }
    }

    // A bundle file is UTF-8 text: "BUNDLE <bundleName>", then one line per asset,
    // "<assetName>\t<TypeName>[\t<base64 payload>]". A TextAsset's payload is its content, the
    // manifest's (asset "AssetBundleManifest") its bundle list. A GameObject is built by
    // Host.Prefabs under its asset name; art types are blank placeholders.
    public class AssetBundle : Object
    {
        sealed class Entry
        {
            internal string name, type;
            internal byte[] payload;
            internal Object loaded;
        }

        readonly List<Entry> entries = new List<Entry>();

        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }

        /// <summary>
        /// The crc argument is ignored, whereas Unity checks the data against a non-zero crc and
        /// fails on a mismatch.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            if (binary == null)
            {
                return null;
            }
            string[] lines = Encoding.UTF8.GetString(binary).Replace("\r", "").Split('\n');
            if (!lines[0].StartsWith("BUNDLE "))
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            var bundle = new AssetBundle { name = lines[0].Substring(7).Trim() };
            foreach (string line in lines.Skip(1))
            {
                string[] parts = line.Split('\t');
                if (parts.Length >= 2)
                {
                    byte[] payload = parts.Length > 2 ? Convert.FromBase64String(parts[2]) : new byte[0];
                    bundle.entries.Add(new Entry { name = parts[0], type = parts[1], payload = payload });
                }
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return LoadFromMemoryAsync(binary, 0); }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc)
        {
            // The request is already finished when it is returned, whereas in Unity it completes
            // over later frames.
            var request = new AssetBundleCreateRequest { assetBundle = LoadFromMemory(binary, crc) };
            request.SetDone();
            return request;
        }

        /// <summary>
        /// Names come back as written in the bundle file, whereas Unity lists lower-case asset
        /// paths.
        /// </summary>
        public string[] GetAllAssetNames() { return entries.Select(e => e.name).ToArray(); }

        public bool Contains(string name) { return Find(name, typeof(Object)) != null; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            Entry e = Find(name, type);
            if (e == null)
            {
                return null;
            }
            if (!Object.Alive(e.loaded) || !type.IsInstanceOfType(e.loaded))
            {
                e.loaded = Make(e, name, type);
            }
            return e.loaded;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        // Done at once; a coroutine yielding it goes on next frame.
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { asset = LoadAsset(name, type) };
            request.SetDone();
            return request;
        }

        /// <summary>
        /// unloadAllLoadedObjects is ignored and objects already loaded stay alive, whereas Unity
        /// destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            entries.Clear();
            m_Destroyed = true;
        }

        static string Short(string path)
        {
            return Path.GetFileNameWithoutExtension(path ?? "").ToLowerInvariant();
        }

        static Type TypeOf(Entry e)
        {
            return typeof(Object).Assembly.GetType("UnityEngine." + e.type) ?? typeof(Object).Assembly.GetType(e.type);
        }

        static bool IsArt(Type t)
        {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Material);
        }

        // Matched by full name or by file name without extension, ignoring case, as Unity does.
        Entry Find(string name, Type type)
        {
            foreach (Entry e in entries)
            {
                Type t = TypeOf(e);
                bool fits = t != null && (type.IsAssignableFrom(t) || (IsArt(t) && IsArt(type)));
                if (fits && (string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase) || Short(e.name) == Short(name)))
                {
                    return e;
                }
            }
            return null;
        }

        static Object Make(Entry e, string requested, Type type)
        {
            Type t = TypeOf(e);
            Type made = type.IsAssignableFrom(t) ? t : type;
            Object o;
            if (made == typeof(GameObject))
            {
                return Host.PrefabTemplate(requested) ?? Host.PrefabTemplate(e.name) ?? new GameObject(Path.GetFileNameWithoutExtension(e.name), false);
            }
            if (made == typeof(TextAsset))
            {
                o = new TextAsset(e.payload);
            }
            else if (made == typeof(AssetBundleManifest))
            {
                o = new AssetBundleManifest(Encoding.UTF8.GetString(e.payload));
            }
            else if (IsArt(made) && !made.IsAbstract)
            {
                o = (Object)Activator.CreateInstance(made);
            }
            else
            {
                return null;
            }
            o.name = Path.GetFileNameWithoutExtension(e.name);
            return o;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }
    }
}
