// Stand-in for UnityEngine.JsonUtility (Unity engine): fills the serialized fields of an object from JSON (numbers,
// bools, strings, enums by name or number, arrays and lists, nested serializable classes and structs, Unity
// structs as {"x":..}, AnimationCurve as a list of keys, asset references as resource paths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				Fill(doc.RootElement, objectToOverwrite);
			}
		}

		static void Fill(JsonElement e, object target)
		{
			var fields = Cloner.SerializedFields(target.GetType());
			foreach (var p in e.EnumerateObject())
			{
				var f = fields.FirstOrDefault(x => x.Name == p.Name);
				// A JSON key with no matching serialized field throws FormatException here, while
				// Unity's FromJsonOverwrite skips such keys.
				if (f == null) throw new FormatException("No serialized field '" + p.Name + "' in " + target.GetType().Name);
				f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
			}
		}

		static object Read(JsonElement e, Type type, object existing)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return e.GetString();
			if (type == typeof(bool)) return e.GetBoolean();
			if (type.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String) return Enum.Parse(type, e.GetString().Replace("|", ","));
				return Enum.ToObject(type, e.GetInt64());
			}
			if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type == typeof(AnimationCurve)) return ReadCurve(e);
			// Asset references are read as resource paths and loaded through Resources.Load.
			// Unity's JsonUtility does not resolve object references from strings this way.
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(e.GetString(), type);
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var items = e.EnumerateArray().Select(x => Read(x, elementType, null)).ToArray();
				var array = Array.CreateInstance(elementType, items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var elementType = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				foreach (var x in e.EnumerateArray()) list.Add(Read(x, elementType, null));
				return list;
			}
			var target = existing ?? (type.IsValueType || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
			Fill(e, target);
			return target;
		}

		static AnimationCurve ReadCurve(JsonElement e)
		{
			var keys = e.EnumerateArray().Select(k =>
			{
				if (k.ValueKind == JsonValueKind.Array)
				{
					var n = k.EnumerateArray().Select(x => x.GetSingle()).ToArray();
					return n.Length >= 4 ? new Keyframe(n[0], n[1], n[2], n[3]) : new Keyframe(n[0], n[1]);
				}
				float Get(string name) => k.TryGetProperty(name, out var v) ? v.GetSingle() : 0f;
				return new Keyframe(Get("time"), Get("value"), Get("inTangent"), Get("outTangent"));
			}).ToArray();
			return new AnimationCurve(keys);
		}
	}
}
