// Stand-in for the Unity engine: builds a prefab template from a plain text layout (one object a
// line, two spaces a level, `-` for inactive, component types and member=value), then binds null
// public object fields to the first descendant of the same name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class Layout
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string file)
        {
            List<GameObject> levels = new List<GameObject>();
            string[] lines = File.ReadAllLines(file);
            for (int n = 0; n < lines.Length; n++)
            {
                string body = lines[n].Trim();
                int indent = lines[n].Length - lines[n].TrimStart(' ').Length;
                int level = indent / 2;
                if (body.Length == 0 || body.StartsWith("#"))
                {
                    continue;
                }
                if (indent % 2 != 0 || level > levels.Count || (level == 0 && levels.Count > 0))
                {
                    throw Error(file, n, "bad indentation");
                }
                MatchCollection tokens = Regex.Matches(body, "[^\\s\"]*(\"[^\"]*\")?");
                GameObject go = new GameObject(tokens[0].Value.TrimStart('-'), false, typeof(RectTransform));
                go.m_ActiveSelf = !body.StartsWith("-");
                levels.RemoveRange(level, levels.Count - level);
                if (level > 0)
                {
                    go.transform.m_Parent = levels[level - 1].transform;
                    levels[level - 1].transform.children.Add(go.transform);
                }
                levels.Add(go);
                Component current = null;
                for (int i = 1; i < tokens.Count; i++)
                {
                    string token = tokens[i].Value;
                    int eq = token.IndexOf('=');
                    try
                    {
                        if (token.Length > 0 && eq < 0)
                        {
                            current = go.AddComponent(Resolve(token));
                        }
                        else if (token.Length > 0)
                        {
                            Set(current ?? throw new InvalidDataException("no component before it"), token.Substring(0, eq), token.Substring(eq + 1).Trim('"'));
                        }
                    }
                    catch (Exception e)
                    {
                        throw Error(file, n, token + ": " + e.Message);
                    }
                }
            }
            if (levels.Count == 0)
            {
                throw Error(file, 0, "no object");
            }
            StandIn.Walk(levels[0], false, go => go.components.ForEach(Bind));
            return levels[0];
        }

        private static Exception Error(string file, int line, string message)
        {
            return new InvalidDataException(file + ":" + (line + 1) + ": " + message);
        }

        private static Type Resolve(string name)
        {
            if (!types.ContainsKey(name))
            {
                Assembly engine = typeof(Component).Assembly;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    bool usesEngine = assembly == engine || Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == engine.GetName().Name);
                    foreach (Type t in usesEngine ? assembly.GetTypes() : new Type[0])
                    {
                        if (t.IsSubclassOf(typeof(Component)) && !t.IsAbstract)
                        {
                            types[t.FullName] = t;
                            types[t.Name] = types.ContainsKey(t.Name) && types[t.Name] != t ? null : t;
                        }
                    }
                }
            }
            Type type;
            if (!types.TryGetValue(name, out type) || type == null)
            {
                throw new TypeLoadException("unknown or ambiguous component type");
            }
            return type;
        }

        private static void Set(Component component, string member, string value)
        {
            FieldInfo field = component.GetType().GetField(member);
            PropertyInfo property = field == null ? component.GetType().GetProperty(member) ?? throw new MissingMemberException(component.GetType().Name, member) : null;
            Type target = field != null ? field.FieldType : property.PropertyType;
            object converted;
            if (target.IsEnum)
            {
                converted = Enum.Parse(target, value);
            }
            else if (typeof(Object).IsAssignableFrom(target))
            {
                converted = Resources.Load(value, target) ?? throw new FileNotFoundException("no resource " + value);
            }
            else
            {
                converted = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            if (field != null)
            {
                field.SetValue(component, converted);
            }
            else
            {
                property.SetValue(component, converted);
            }
        }

        /// <summary>
        /// Unity fills object fields only from references saved with the prefab or scene; this stub
        /// instead fills each public GameObject or Component field left null with the first
        /// descendant the walk reaches whose name equals the field name (or that descendant's
        /// component of the field type, which may be null), never with the component's own object.
        /// </summary>
        private static void Bind(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if ((field.FieldType == typeof(GameObject) || field.FieldType.IsSubclassOf(typeof(Component))) && field.GetValue(component) == null)
                {
                    object found = null;
                    foreach (Transform child in component.transform.children)
                    {
                        StandIn.Walk(child.gameObject, false, go => found = found ?? (go.name != field.Name ? null
                            : field.FieldType == typeof(GameObject) ? go : (object)go.GetComponent(field.FieldType)));
                    }
                    field.SetValue(component, found);
                }
            }
        }
    }
}
