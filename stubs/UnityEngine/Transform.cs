// Stand-in for UnityEngine (Unity engine core): Transform (hierarchy, local and world placement, scale always one), Space
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;

		internal Transform()
		{
		}

		internal void SetLocal(Vector3 position, Quaternion rotation)
		{
			_localPosition = position;
			_localRotation = rotation;
		}

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
		public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
			set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p)
		{
			// No scale enters this or InverseTransformPoint, so the results agree with Unity's
			// only where every transform in the chain has a scale of one.
			Vector3 local = _localPosition + _localRotation * p;
			return _parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = _parent == null ? p : _parent.InverseTransformPoint(p);
			return Quaternion.Inverse(_localRotation) * (local - _localPosition);
		}

		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) => _localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f)
			{
				rotation = Quaternion.LookRotation(d);
			}
		}

		public Transform parent { get => _parent; set => SetParent(value, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent || (p != null && p.IsChildOf(this)))
			{
				return;
			}
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			bool wasKept = root.gameObject._dontDestroy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
			go._dontDestroy = p == null && wasKept;
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			Engine.HierarchyChanged(go, wasActive);
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null)
				{
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t._parent)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}
	}
}
