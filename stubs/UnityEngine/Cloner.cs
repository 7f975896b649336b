// Instantiate for the engine stand-in: copies a GameObject with its children and components, copies
// the fields that Unity serializes (all state of the engine's own components), and points references
// into the original hierarchy at their copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject go ? go : original is Component c ? c.gameObject : null;
            // Any other Object comes back as a new default instance with none of its fields
            // copied; Unity's Instantiate copies a ScriptableObject's serialized fields.
            if (source == null) return (Object)Activator.CreateInstance(original.GetType(), true);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Skeleton(source, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                parent.children.Add(copy.transform);
                copy.transform.SetParentLink(parent);
            }
            if (setPose) copy.transform.SetPositionAndRotation(position, rotation);
            if (parent == null || !parent.root.gameObject.isAsset) Engine.AddToScene(copy);
            return (Object)map[original];
        }

        static GameObject Skeleton(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf) copy.SetActive(false);
            if (source.transform is RectTransform) copy.ReplaceTransform(new RectTransform());
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component made = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Skeleton(child.gameObject, map);
                copy.transform.children.Add(childCopy.transform);
                childCopy.transform.SetParentLink(copy.transform);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).CopyEnabled(b);
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                CopyDeclaredFields(t, from, to, map);
            }
        }

        static void CopyDeclaredFields(Type t, object from, object to, Dictionary<object, object> map)
        {
            bool engineType = t.Assembly == engineAssembly;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!engineType && !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                if (!engineType && !Serializable(f.FieldType)) continue;
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static bool Serializable(Type type)
        {
            // Every struct passes this check; Unity serializes a struct declared in the project
            // only when it is marked Serializable.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            // Arrays of arrays and lists of lists pass here too, though Unity serializes neither.
            if (type.IsArray) return Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            // Delegates are copied here, with their targets and captured objects pointed into the
            // copy; Unity serializes no delegates, so listeners added at run time are not carried
            // into an instance.
            if (value is Delegate d)
            {
                object target = Captured(d.Target, map);
                return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(Copy(array.GetValue(i), map), i);
                return result;
            }
            Type type = value.GetType();
            if (type.IsDefined(typeof(CompilerGeneratedAttribute), false)) return CopyCaptures(value, map);
            if (value is IList list && type.IsGenericType)
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in list) result.Add(Copy(item, map));
                return result;
            }
            if (value is IDictionary dictionary)
            {
                IDictionary result = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) result[entry.Key] = Copy(entry.Value, map);
                return result;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsSubclassOf(typeof(Exception)))
            {
                object result = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType) CopyDeclaredFields(t, value, result, map);
                return result;
            }
            return value;
        }

        /// <summary>
        /// A listener's captured locals, as the target and argument of a wired call: copied when they
        /// hold an object of the copied hierarchy, so the copy's listener calls into the copy.
        /// </summary>
        static object CopyCaptures(object captures, Dictionary<object, object> map)
        {
            if (map.TryGetValue(captures, out object done)) return done;
            object result = Activator.CreateInstance(captures.GetType(), true);
            map[captures] = result;
            bool changed = false;
            foreach (FieldInfo f in captures.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object from = f.GetValue(captures);
                object to = Captured(from, map);
                changed |= to != from;
                f.SetValue(result, to);
            }
            if (changed) return result;
            map[captures] = captures;
            return captures;
        }

        /// <summary>A listener's target or captured value: its copy if it is an object or captured locals, else itself.</summary>
        static object Captured(object value, Dictionary<object, object> map)
        {
            bool captures = value != null && value.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false);
            return value is Object || captures ? Copy(value, map) : value;
        }
    }
}
