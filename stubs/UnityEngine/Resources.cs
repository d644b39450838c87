// Stand-in for the Unity engine's Resources (UnityEngine): loads the views under the Resources folder
// beside the program. A view is a JSON file: {"name", "active", "pos": [x, y], "size": [w, h],
// "layer", "components": {"TypeName": {"field": value}}, "children": [...]}. A field that holds an
// object takes a path inside the view ("" is the root) or "@Other/View"; an event field takes
// ["path:Method", ...]. Any other file is read as JSON data of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void Clear() => cache.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            // The cache is keyed by path alone, so an asset first loaded as one type comes back
            // for any later type; Unity's Load returns only objects of the asked type.
            if (cache.TryGetValue(path, out var hit)) return hit;
            var file = Path.Combine(Root, path + ".json");
            if (!File.Exists(file)) return null;
            var json = File.ReadAllText(file);
            // Assets are read from JSON files on disk rather than from assets that Unity imported
            // into a build.
            Object asset = type == typeof(GameObject) || type == typeof(Object) ? Build(JObject.Parse(json)) : (Object)JsonConvert.DeserializeObject(json, type);
            asset.name ??= Path.GetFileName(path);
            return cache[path] = asset;
        }

        static GameObject Build(JObject view)
        {
            var fields = new List<(Component, JObject)>();
            var root = Create(view, null, fields);
            foreach (var (c, values) in fields)
                foreach (var p in values.Properties())
                {
                    var f = Object.Fields(c.GetType()).FirstOrDefault(x => x.Name == p.Name)
                        ?? throw new Exception(c.GetType().Name + " has no field " + p.Name);
                    f.SetValue(c, Value(p.Value, f.FieldType, root, f.GetValue(c)));
                }
            return root;
        }

        static GameObject Create(JObject v, GameObject parent, List<(Component, JObject)> fields)
        {
            var go = new GameObject((string)v["name"], false) { active = (bool?)v["active"] ?? true, layer = (int?)v["layer"] ?? 0 };
            var rect = (RectTransform)go.transform;
            if (v["pos"] is JArray pos) rect.localPosition = new Vector3((float)pos[0], (float)pos[1]);
            if (v["size"] is JArray size) rect.sizeDelta = new Vector2((float)size[0], (float)size[1]);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            foreach (var p in ((JObject)v["components"])?.Properties() ?? Enumerable.Empty<JProperty>())
                fields.Add((go.AddComponent(ComponentType(p.Name)), (JObject)p.Value));
            foreach (JObject child in (JArray)v["children"] ?? new JArray()) Create(child, go, fields);
            return go;
        }

        public static Type ComponentType(string name) =>
            Engine.AllTypes()
                .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
            ?? throw new Exception("no component type " + name);

        static object Value(JToken value, Type type, GameObject root, object current)
        {
            if (current is UnityEvent e)
            {
                foreach (string call in value)
                {
                    var at = call.LastIndexOf(':');
                    e.AddPersistent(Ref(call.Substring(0, at), root), call.Substring(at + 1));
                }
                return e;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var go = Ref((string)value, root);
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in value) list.Add(Value(item, type.GetGenericArguments()[0], root, null));
                return list;
            }
            return value.ToObject(type);
        }

        static GameObject Ref(string path, GameObject root)
        {
            if (path.StartsWith("@")) return (GameObject)Load(path.Substring(1), typeof(GameObject));
            return (path == "" ? root.transform : root.transform.Find(path))?.gameObject
                ?? throw new Exception("no object " + path + " in view " + root.name);
        }
    }
}
