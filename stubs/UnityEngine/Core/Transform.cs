// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the parent/child hierarchy with sibling order,
// local and world position, rotation and scale, point and direction transforms, Find by path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		internal virtual void CopyFrom(Transform other)
		{
			parentTransform = other.parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
			children.AddRange(other.children);
			foreach (var c in children) c.parentTransform = this;
			other.children.Clear();
			_localPosition = other._localPosition;
			_localRotation = other._localRotation;
			_localScale = other._localScale;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public bool hasChanged { get; set; }

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			for (var t = p; t != null; t = t.parentTransform)
			{
				if (t == this) throw new InvalidOperationException("Cannot parent a transform under itself");
			}
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p != null ? p.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			hasChanged = true;
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive != nowActive) Engine.HierarchyActiveChanged(gameObject, nowActive);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
			// where Unity throws a UnityException for a child out of bounds.
			return children[index];
		}

		public int GetSiblingIndex()
		{
			return parentTransform != null ? parentTransform.children.IndexOf(this) : Engine.RootIndex(gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub, so SetAsFirstSibling and
			// SetAsLastSibling do nothing on it; Unity reorders it among the scene's root objects.
			if (parentTransform == null) return;
			var list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.parentTransform)
			{
				if (t == p) return true;
			}
			return false;
		}

		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				t = part == ".." ? t.parentTransform : t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		Vector3 LocalToParent(Vector3 p)
		{
			return _localPosition + _localRotation * new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
		}

		Vector3 ParentToLocal(Vector3 p)
		{
			var q = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
		}

		public Vector3 position
		{
			get { return parentTransform != null ? parentTransform.TransformPoint(_localPosition) : _localPosition; }
			set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform != null ? parentTransform.rotation * _localRotation : _localRotation; }
			set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				var s = _localScale;
				for (var t = parentTransform; t != null; t = t.parentTransform)
				{
					s = new Vector3(s.x * t._localScale.x, s.y * t._localScale.y, s.z * t._localScale.z);
				}
				return s;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = LocalToParent(p);
			return parentTransform != null ? parentTransform.TransformPoint(v) : v;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return ParentToLocal(parentTransform != null ? parentTransform.InverseTransformPoint(p) : p);
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = _localRotation * q;
			else rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d);
		}
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			// anchoredPosition is just the x and y of localPosition in this stub; in Unity it is
			// measured from the anchors' reference point, so the two match only when the anchors
			// sit at the parent's pivot.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				var size = sizeDelta;
				if (parent is RectTransform p)
				{
					var pr = p.rect;
					size += new Vector2((anchorMax.x - anchorMin.x) * pr.width, (anchorMax.y - anchorMin.y) * pr.height);
				}
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
		}
	}
}
