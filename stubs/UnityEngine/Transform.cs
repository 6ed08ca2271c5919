// Stand-in for the Unity engine (not the real engine): Transform — the hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentField; } set { SetParent(value, true); } }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentField) if (t == p) return true; return false; }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentField || p == this) return;
			Vector3 pos = position, sc = lossyScale; Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			parentField?.children.Remove(this);
			parentField = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				if (p != null) { Vector3 ps = p.lossyScale; localScale = new Vector3(D(sc.x, ps.x), D(sc.y, ps.y), D(sc.z, ps.z)); } else localScale = sc;
			}
			if (p != null && go.dontDestroy) go.dontDestroy = false;
			Engine.ActivationChanged(go, was);
		}
		static float D(float a, float b) => b == 0 ? a : a / b;

		public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
		public int childCount => children.Count;
		public int GetChildCount() => children.Count;
		public Transform GetChild(int i) => children[i];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		// Find / FindChild: a direct child by name, or a "a/b/c" path below this transform (inactive children included).
		public Transform Find(string path)
		{
			if (path == null) return null;
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				if (part == "") continue;
				Transform next = null;
				foreach (var c in t.children) if (c.go.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null; t = next;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public Vector3 position
		{
			get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Matrix4x4 localToWorldMatrix => parentField == null ? Matrix4x4.TRS(localPosition, localRotation, localScale) : parentField.localToWorldMatrix * Matrix4x4.TRS(localPosition, localRotation, localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 r = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentField == null ? r : parentField.TransformPoint(r);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = parentField == null ? p : parentField.InverseTransformPoint(p);
			Vector3 r = Quaternion.Inverse(localRotation) * (l - localPosition);
			return new Vector3(D(r.x, localScale.x), D(r.y, localScale.y), D(r.z, localScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 t) => Translate(t, Space.Self);
		public void Translate(Vector3 t, Space s) { position += s == Space.World ? t : TransformDirection(t); }
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
		public void Rotate(Vector3 euler, Space s)
		{
			var q = Quaternion.Euler(euler);
			if (s == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
		public void Rotate(float x, float y, float z, Space s) => Rotate(new Vector3(x, y, z), s);
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space s)
		{
			if (s == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		// Old form: rotate about an axis through the own position (world axis).
		public void RotateAround(Vector3 axis, float angle) => Rotate(axis, angle, Space.World);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 p, Vector3 up) { var d = p - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, up); }
	}
}
