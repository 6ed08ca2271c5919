// Stand-in for the Unity engine (not the real engine): Instantiate as a deep copy of a GameObject tree, remapping references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Assembly engineAsm = typeof(Object).Assembly;

		public static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				// Any object that is not a GameObject or component is a shallow MemberwiseClone,
				// so its lists, arrays and other reference fields are shared with the original;
				// Unity's Instantiate copies the serialized data of such an object instead.
				var o = (Object)memberwise.Invoke(original, null);
				o.id = new Object().GetInstanceID(); o.name = original.name + "(Clone)";
				if (o is ScriptableObject s) ScriptableObject.all.Add(s);
				return o;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.suspend++;
			try
			{
				root = Copy(src, map);
				root.name = src.name + "(Clone)";
				if (parent != null) root.tr.SetParent(parent, false);
				if (pos.HasValue) root.tr.position = pos.Value;
				if (rot.HasValue) root.tr.rotation = rot.Value;
			}
			finally { Engine.suspend--; }
			if (root.activeInHierarchy) Engine.Activate(root);
			return map[original];
		}

		// Copies the tree under src (not activated, no "(Clone)" suffix); map receives old → new objects and components.
		public static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
		{
			var pairs = new List<(Component, Component)>();
			var root = CopyGo(src, null, map, pairs);
			foreach (var (a, b) in pairs) CopyFields(a, b, map);
			return root;
		}
		static GameObject CopyGo(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name, true) { tag = s.tag, layer = s.layer, isStatic = s.isStatic };
			g.activeSelfField = s.activeSelfField;
			g.tr.localPosition = s.tr.localPosition; g.tr.localRotation = s.tr.localRotation; g.tr.localScale = s.tr.localScale;
			if (parent != null) { g.tr.parentField = parent; parent.children.Add(g.tr); }
			map[s] = g; map[s.tr] = g.tr;
			foreach (var c in s.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				Engine.Attach(g, n);
				map[c] = n; pairs.Add((c, n));
			}
			foreach (var ch in s.tr.children.ToArray()) if (!ch.destroyed) CopyGo(ch.go, g.tr, map, pairs);
			return g;
		}
		static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
		{
			if (a is Behaviour ba) ((Behaviour)b).enabledField = ba.enabledField;
			for (var t = a.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				CopyDeclared(t, a, b, map, 0);
		}
		static void CopyDeclared(Type t, object a, object b, Dictionary<Object, Object> map, int depth)
		{
			bool all = t.Assembly == engineAsm; // stand-in components keep all their state; game scripts copy what Unity serializes
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (!all && !Serialized(f)) continue;
				f.SetValue(b, CopyValue(f.GetValue(a), map, depth, all));
			}
		}
		// Like Unity, the serialized strings, arrays, lists and serializable classes of a game script (or of a class nested in one) are never null.
		internal static void FillSerializedDefaults(object c)
		{
			if (c.GetType().Assembly == engineAsm) return;
			for (Type t = c.GetType(); t != null && t.Assembly != engineAsm; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !Serialized(f) || f.GetValue(c) != null || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
				}
		}
		static bool Serialized(FieldInfo f) =>
			(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && SerializableType(f.FieldType);
		static bool SerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engineAsm && t.IsValueType) return true;
			return !t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool all)
		{
			switch (v)
			{
				case null: return null;
				case Object u: return map.TryGetValue(u, out var m) ? m : u;
				case string _: return v;
				case Array arr:
					if (arr.Rank != 1) return arr;
					var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
					for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, all), i);
					return na;
			}
			var t = v.GetType();
			if (t.IsValueType) return v;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth + 1, all));
				return nl;
			}
			if (!all && depth < 7 && SerializableType(t) && !(v is Delegate))
			{
				// Like the engine's serializer, a class without a parameterless constructor is made without one.
				var n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				for (var x = t; x != null && x != typeof(object); x = x.BaseType) CopyDeclared(x, v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
