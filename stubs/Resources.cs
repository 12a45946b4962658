// Stand-in for Unity's Resources folder and prefabs: a prefab is a plain JSON file in Resources/
// beside the program, read by Resources.Load and built by Object.Instantiate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new Prefab { name = path, tree = JObject.Parse(File.ReadAllText(file)) } : null;
        }
    }

    /// <summary>
    /// A prefab file: each object has a name, "components" by type name, "active": false where it
    /// starts inactive, "set" for component members ("Type.member": value), "fields" binding a
    /// component field to a named object's component of the field's type, and "onClick" as
    /// "Component.method" with an optional string "arg"; "children" nest.
    /// </summary>
    internal class Prefab : Object
    {
        internal JObject tree;

        internal GameObject Build()
        {
            var made = new List<(GameObject, JObject)>();
            Engine.building = true;
            GameObject root;
            try
            {
                root = Make(tree, null, made);
                root.name = name + "(Clone)";
                foreach (var (go, spec) in made) Wire(go, spec, made);
            }
            finally { Engine.building = false; }
            Engine.Awake(root);
            return root;
        }

        static GameObject Make(JObject spec, GameObject parent, List<(GameObject, JObject)> made)
        {
            var go = new GameObject((string)spec["name"]);
            if (parent) go.transform.parent = parent.transform;
            made.Add((go, spec));
            foreach (var type in spec["components"] ?? new JArray()) go.AddComponent(Engine.ComponentType((string)type));
            foreach (JObject child in spec["children"] ?? new JArray()) Make(child, go, made);
            if (spec["active"] != null && !(bool)spec["active"]) go.SetActive(false);
            return go;
        }

        static void Wire(GameObject go, JObject spec, List<(GameObject go, JObject)> made)
        {
            foreach (var p in (JObject)spec["set"] ?? new JObject())
            {
                var parts = p.Key.Split('.');
                var c = go.components.First(x => x.GetType().Name == parts[0]);
                var prop = c.GetType().GetProperty(parts[1]);
                if (prop != null) prop.SetValue(c, p.Value.ToObject(prop.PropertyType));
                else { var f = c.GetType().GetField(parts[1]); f.SetValue(c, p.Value.ToObject(f.FieldType)); }
            }
            foreach (var p in (JObject)spec["fields"] ?? new JObject())
            {
                var owner = go.components.First(x => x.GetType().GetField(p.Key) != null);
                var field = owner.GetType().GetField(p.Key);
                var target = made.First(m => m.go.name == (string)p.Value).go;
                field.SetValue(owner, target.components.First(x => field.FieldType.IsInstanceOfType(x)));
            }
            if (spec["onClick"] != null)
            {
                var parts = ((string)spec["onClick"]).Split('.');
                var target = made.SelectMany(m => m.go.components).First(x => x.GetType().Name == parts[0]);
                var method = target.GetType().GetMethod(parts[1]);
                var args = spec["arg"] != null ? new object[] { (string)spec["arg"] } : null;
                go.GetComponent<Button>().onClick.AddListener(() => method.Invoke(target, args));
            }
        }
    }
}
