// Stand-in for UnityEngine.GameObject (Unity engine): name, tag, layer, active state, the Transform hierarchy,
// components (AddComponent honours RequireComponent) and the Find calls; lifecycle messages go through Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		internal string sceneName = Engine.buildingScene ?? Engine.activeSceneName;
		bool active = true;
		Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, null)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = Engine.buildingAssets > 0;
			bool rect = components != null && components.Contains(typeof(RectTransform));
			_transform = rect ? new RectTransform() : new Transform();
			_transform.gameObject = this;
			this.components.Add(_transform);
			Engine.Register(this);
			if (components != null)
			{
				foreach (var t in components)
				{
					if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
				}
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (var t = _transform; t != null; t = t.parent)
				{
					if (!t.gameObject.active) return false;
				}
				return true;
			}
		}

		public Scene scene
		{
			get { return new Scene(transform.root.gameObject.dontDestroyOnLoad ? "DontDestroyOnLoad" : transform.root.gameObject.sceneName); }
		}

		internal bool IsAsset
		{
			get { return transform.root.gameObject.isAsset; }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			bool nowActive = activeInHierarchy;
			if (wasActive != nowActive) Engine.HierarchyActiveChanged(this, nowActive);
		}

		internal void ReplaceTransform(Transform replacement)
		{
			var old = _transform;
			replacement.gameObject = this;
			replacement.CopyFrom(old);
			components[components.IndexOf(old)] = replacement;
			_transform = replacement;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				if (!(_transform is RectTransform)) ReplaceTransform(new RectTransform());
				return _transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (t != null && GetComponent(t) == null) AddComponent(t);
				}
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			Cloner.FillSerializedDefaults(component);
			component.gameObject = this;
			components.Add(component);
			Engine.ComponentAdded(component);
			return component;
		}

		internal IEnumerable<Component> LiveComponents()
		{
			return components.Where(c => !c.destroyed);
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (!c.destroyed && c is T t) return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return LiveComponents().FirstOrDefault(type.IsInstanceOfType);
		}

		public T[] GetComponents<T>()
		{
			return LiveComponents().OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(g => g.LiveComponents()).OfType<T>().ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentsInParent<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			for (var t = transform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.LiveComponents().OfType<T>());
			}
			return list.ToArray();
		}

		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in transform.children.ToArray())
			{
				foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				var parts = name.Trim('/').Split('/');
				foreach (var root in Engine.SceneRoots())
				{
					if (!root.activeInHierarchy || root.name != parts[0]) continue;
					var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				if (rooted) return null;
				foreach (var go in Engine.SceneObjects())
				{
					if (!go.activeInHierarchy || go.name != parts[0]) continue;
					var t = go.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, while Unity throws.
			// FindGameObjectsWithTag below likewise gives an empty array where Unity throws.
			return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
