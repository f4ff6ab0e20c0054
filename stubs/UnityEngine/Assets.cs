// Stand-in for the Unity engine: assets and where they come from — TextAsset, ScriptableObject,
// Resources (a "Resources" folder beside the program), AssetBundle (a downloaded bundle file, in the
// format below) and Caching (the folder WWW.LoadFromCacheOrDownload keeps).
//
// Asset bundle file format (JSON, UTF-8):
//   { "assets": [ { "name": "MyPromo", "type": "GameObject", "components": ["Promo"] },
//                 { "name": "bg", "type": "Sprite", "width": 512, "height": 256 },
//                 { "name": "tuning", "type": "TextAsset", "text": "..." } ] }
// "type" is one of GameObject, Texture2D, Sprite, TextAsset, AudioClip, Material. Art is blank:
// Texture2D and Sprite have only a size ("width"/"height", 64 each if left out). A GameObject is a
// template (a child of an inactive holder, so it never runs) carrying the components named in
// "components" (a type's full name, or { "type": name, "<field>": value ... } with the values of
// its serialized fields; a field of an engine object type takes the name of a GameObject of the
// prefab or of another asset in the bundle) and the child objects in "children" (entries like this
// one); Instantiate makes live copies of it.
//
// Resources.Load(path): <folder>/<path>.txt, .json or .bytes gives a TextAsset; <path>.prefab (a
// JSON object like one entry above, "{}" at least) gives a GameObject; <path>.asset (JSON of its
// public fields) gives the ScriptableObject asked for; Sprite, Texture2D, Texture, Material and
// AudioClip always come back as blank placeholders named after the path. <folder> is "Resources"
// beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (_loaded.TryGetValue(key, out Object asset) && asset != null) return asset;
            asset = Find(path, systemTypeInstance);
            if (asset != null) _loaded[key] = asset;
            return asset;
        }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(Folder, path), name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".prefab"))
                return AssetBundle.MakeAsset("GameObject", name, JObject.Parse(File.ReadAllText(file + ".prefab")));
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".asset"))
            {
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                JsonConvert.PopulateObject(File.ReadAllText(file + ".asset"), so);
                so.name = name;
                return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".txt", ".json", ".bytes" })
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = name };
            if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Material) || type == typeof(AudioClip))
                return AssetBundle.MakeAsset(type == typeof(Texture) ? "Texture2D" : type.Name, name, new JObject());
            return null;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in new List<KeyValuePair<string, Object>>(_loaded))
                if (ReferenceEquals(pair.Value, assetToUnload)) _loaded.Remove(pair.Key);
        }

        /// <summary>Memory is the garbage collector's here: the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public class AssetBundle : Object
    {
        static GameObject _templates;
        readonly List<Object> _assets = new List<Object>();

        public Object[] LoadAllAssets() { return _assets.ToArray(); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in _assets) DestroyImmediate(o);
            _assets.Clear();
        }

        /// <summary>Reads a bundle file; null (and an error logged, as Unity does) when it is not one.</summary>
        internal static AssetBundle FromBytes(byte[] data, string bundleName)
        {
            JObject root;
            try { root = JObject.Parse(Encoding.UTF8.GetString(data ?? new byte[0])); }
            catch (JsonException)
            {
                Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because it is not a valid AssetBundle.");
                return null;
            }
            var bundle = new AssetBundle { name = bundleName };
            var links = new List<Action<List<Object>>>();
            if (root["assets"] is JArray assets)
                foreach (JObject entry in assets)
                {
                    Object asset = MakeAsset((string)entry["type"], (string)entry["name"], entry, links);
                    if (asset != null) bundle._assets.Add(asset);
                }
            foreach (var link in links) link(bundle._assets);
            return bundle;
        }

        // links: field values naming other objects, set once every asset of the bundle is made
        internal static Object MakeAsset(string type, string name, JObject entry, List<Action<List<Object>>> links = null)
        {
            int width = (int?)entry["width"] ?? 64, height = (int?)entry["height"] ?? 64;
            switch (type)
            {
                case "Texture2D": return new Texture2D(width, height, TextureFormat.ARGB32, false) { name = name };
                case "Sprite": return new Sprite { name = name, rect = new Rect(0, 0, width, height) };
                case "TextAsset": return new TextAsset((string)entry["text"]) { name = name };
                case "AudioClip": return new AudioClip { name = name };
                case "Material": return new Material((Shader)null) { name = name };
                case "GameObject":
                {
                    var own = links ?? new List<Action<List<Object>>>();
                    if (_templates == null)
                    {
                        _templates = new GameObject("(asset templates)");
                        _templates.SetActive(false);
                    }
                    GameObject go = MakeTemplate(name, entry, _templates.transform, null, own);
                    if (links == null) foreach (var link in own) link(new List<Object>());
                    return go;
                }
            }
            Debug.LogWarning("AssetBundle: unknown asset type '" + type + "' for '" + name + "'");
            return null;
        }

        static GameObject MakeTemplate(string name, JObject entry, Transform parent, GameObject root, List<Action<List<Object>>> links)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            root = root ?? go;
            foreach (JToken c in entry["components"] as JArray ?? new JArray())
            {
                JObject fields = c as JObject;
                Type t = FindType((string)(fields != null ? fields["type"] : c));
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                {
                    Debug.LogWarning("AssetBundle: no component type '" + c + "' for '" + name + "'");
                    continue;
                }
                Component added = go.AddComponent(t);
                if (fields != null) links.Add(bundleAssets => SetFields(added, fields, root, bundleAssets));
            }
            foreach (JObject child in entry["children"] as JArray ?? new JArray())
                MakeTemplate((string)child["name"], child, go.transform, root, links);
            return go;
        }

        static void SetFields(Component component, JObject fields, GameObject root, List<Object> bundleAssets)
        {
            foreach (var pair in fields)
            {
                if (pair.Key == "type") continue;
                System.Reflection.FieldInfo f = component.GetType().GetField(pair.Key);
                if (f == null) { Debug.LogWarning("AssetBundle: no field '" + pair.Key + "' in " + component.GetType().Name); continue; }
                if (!typeof(Object).IsAssignableFrom(f.FieldType)) { f.SetValue(component, pair.Value.ToObject(f.FieldType)); continue; }
                string wanted = (string)pair.Value;
                Object named = Array.Find(root.GetComponentsInChildren<Transform>(true), t => t.name == wanted)?.gameObject;
                named = named ?? bundleAssets.Find(a => a.name == wanted);
                if (named is GameObject go && typeof(Component).IsAssignableFrom(f.FieldType)) named = go.GetComponent(f.FieldType);
                f.SetValue(component, named);
            }
        }

        static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(fullName);
                if (t != null) return t;
            }
            return null;
        }
    }

    public static class Caching
    {
        internal static string Folder { get { return Path.Combine(Application.persistentDataPath, "wwwcache"); } }

        /// <summary>Deletes every file WWW.LoadFromCacheOrDownload has kept.</summary>
        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
