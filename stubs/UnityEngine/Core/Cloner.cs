// Stand-in for Unity's Instantiate (Unity engine): clones a GameObject hierarchy (or a ScriptableObject) with the
// serialized fields of its components, remapping references that point inside the clone, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly FieldInfo enabledField = typeof(Behaviour).GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// The copy gets no Awake or OnEnable here, unlike Unity, which sends both to an
				// instantiated ScriptableObject.
				var copy = (Object)CreateInstance(original.GetType());
				CopySerialized(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Engine.BeginDefer();
			try
			{
				var clone = CloneObject(source, map);
				clone.name = source.name + "(Clone)";
				if (parent != null) clone.transform.SetParent(parent, worldSpace && !position.HasValue);
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
				foreach (var pair in map.ToArray())
				{
					if (pair.Key is Component c && !(c is Transform)) CopySerialized(c, pair.Value, map, 0);
				}
				return map[original];
			}
			finally
			{
				Engine.EndDefer();
			}
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.SetActive(source.activeSelf);
			var st = source.transform;
			var ct = clone.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			if (st is RectTransform sr && ct is RectTransform cr)
			{
				cr.anchorMin = sr.anchorMin;
				cr.anchorMax = sr.anchorMax;
				cr.pivot = sr.pivot;
				cr.sizeDelta = sr.sizeDelta;
			}
			foreach (var c in source.LiveComponents().ToArray())
			{
				if (c is Transform) continue;
				var copy = (Component)CreateInstance(c.GetType());
				copy.gameObject = clone;
				if (c is Behaviour b) enabledField.SetValue(copy, b.enabled);
				clone.components.Add(copy);
				map[c] = copy;
				Engine.ComponentAdded(copy);
			}
			foreach (var child in st.children.ToArray())
			{
				var childClone = CloneObject(child.gameObject, map);
				childClone.transform.SetParent(ct, false);
			}
			return clone;
		}

		static object CreateInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		/// <summary>The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializable(f.FieldType)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Nested arrays and lists, such as int[][] or List<List<int>>, pass this check and are
			// copied by Instantiate here, unlike Unity, which does not serialize nested
			// collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		/// <summary>Unity's serializer never leaves a serialized string, array, list or serializable class null.</summary>
		internal static void FillSerializedDefaults(object target, int depth = 0)
		{
			if (depth > 7) return;
			foreach (var f in SerializedFields(target.GetType()))
			{
				var t = f.FieldType;
				if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum) continue;
				var value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (!t.IsValueType) value = CreateInstance(t);
					else continue;
					f.SetValue(target, value);
				}
				if (!t.IsValueType && !t.IsArray && !(value is string) && !(value is IList)) FillSerializedDefaults(value, depth + 1);
			}
		}

		static void CopySerialized(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CloneValue(f.GetValue(source), f.FieldType, map, depth + 1));
			}
		}

		static object CloneValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			var t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
			if (value is Array array)
			{
				var elementType = t.GetElementType();
				var copy = Array.CreateInstance(elementType, array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), elementType, map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = t.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(t);
				foreach (var item in (IList)value) copy.Add(CloneValue(item, elementType, map, depth + 1));
				return copy;
			}
			var result = t.IsValueType ? value : CreateInstance(t);
			CopySerialized(value, result, map, depth);
			return result;
		}
	}
}
