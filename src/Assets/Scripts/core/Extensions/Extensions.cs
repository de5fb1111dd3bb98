/*
 * Extension helpers for Unity objects: typed enumeration of a GameObject's direct children, the
 * last N items of a sequence, prefab instantiation under a parent, hierarchy path strings, and
 * ray–plane intersection. Children wraps the Transform's non-generic enumerator so callers get
 * GameObjects directly. Each AddInstance overload instantiates the prefab and then reparents the
 * copy. Unless an override is passed, worldPositionStays is false for RectTransform objects and
 * true otherwise, so UI elements keep their local values while other objects keep their world
 * placement.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using scene;

namespace drataVio.core
{
	public static class Extensions
	{
		/// <summary>
		/// Maps each Transform yielded by the underlying enumerator to its GameObject. Dispose has
		/// nothing to release.
		/// </summary>
		private class GOEnumerator : IEnumerator<GameObject>
		{
			private readonly IEnumerator _enumerator;

			public GOEnumerator(GameObject go)
			{
				_enumerator = go.transform.GetEnumerator();
			}

			object IEnumerator.Current
			{
				get
				{
					return (_enumerator.Current as Transform).gameObject;
				}
			}

			public bool MoveNext()
			{
				return _enumerator.MoveNext();
			}

			public void Reset()
			{
				_enumerator.Reset();
			}

			public void Dispose()
			{
			}

			public GameObject Current
			{
				get { return (_enumerator.Current as Transform).gameObject; }
			}
		}

		private class GOEnumerable : IEnumerable<GameObject>
		{
			private readonly GameObject _go;

			public GOEnumerable(GameObject go)
			{
				_go = go;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new GOEnumerator(_go);
			}

			public IEnumerator<GameObject> GetEnumerator()
			{
				return new GOEnumerator(_go);
			}
		}

		public static IEnumerable<GameObject> Children(this GameObject go)
		{
			return new GOEnumerable(go);
		}

		/// <summary>
		/// Enumerates the source twice, once for Count and once for Skip. For 5 items, N=3 skips 2;
		/// N=8 skips Math.Max(0, -3) = 0 and returns all 5; a negative N skips everything.
		/// </summary>
		public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int N)
		{
			return source.Skip(Math.Max(0, source.Count() - N));
		}

		public static GameObject AddInstance(this GameObject parent, GameObject prefab)
		{
			GameObject child = UnityEngine.Object.Instantiate(prefab);
			child.transform.SetParent(parent.transform, !(child.transform is RectTransform));
			return child;
		}

		public static T AddInstance<T>(this GameObject parent, GameObject prefab, bool? overrideWorldPositionStays = null) where T : MonoBehaviour
		{
			GameObject child = UnityEngine.Object.Instantiate(prefab);
			T script = child.GetComponent<T>();
			// Unity's bool conversion reads a missing component as false, so a prefab without T
			// throws before anything is parented.
			if (!script) {
				throw new ArgumentException(string.Format("prefab {0} doesn't have a script of type {1}", prefab.name, typeof(T)));
			}
			var worldPositionStays = overrideWorldPositionStays.HasValue ? overrideWorldPositionStays.Value : !(child.transform is RectTransform);
			child.transform.SetParent(parent.transform, worldPositionStays);
			return script;
		}

		/// <summary>
		/// Forwards with no override, so the RectTransform rule decides worldPositionStays.
		/// </summary>
		public static T AddInstance<T>(this Component parent, GameObject prefab) where T : MonoBehaviour
		{
			return AddInstance<T>(parent.gameObject, prefab);
		}

		public static T AddInstance<T>(this GameObject parent, T prefab, bool? overrideWorldPositionStays = null) where T : MonoBehaviour
		{
			T child = UnityEngine.Object.Instantiate(prefab);
			var worldPositionStays = overrideWorldPositionStays.HasValue ? overrideWorldPositionStays.Value : !(child.transform is RectTransform);
			child.transform.SetParent(parent.transform, worldPositionStays);
			return child;
		}

		public static T AddInstance<T>(this Component parent, T prefab) where T : MonoBehaviour
		{
			return AddInstance<T>(parent.gameObject, prefab);
		}

		public static void SetActive(this Component comp, bool active)
		{
			comp.gameObject.SetActive(active);
		}

		public static string GetPath(this GameObject go)
		{
			var stack = new List<string>();
			// Climbs to the root. Unity's bool conversion of a null parent ends the loop, and
			// names are collected leaf first.
			for (var t = go.transform; t; t = t.transform.parent)
			{
				stack.Add(t.name);
			}
			var sb = new StringBuilder();
			// Reverses the collected names, so a root A with child B yields "/A/B".
			for (var i = stack.Count - 1; i >= 0; --i)
			{
				sb.Append('/').Append(stack[i] ?? string.Empty);
			}
			return sb.ToString();
		}

		public static string GetPath(this Component comp)
		{
			return GetPath(comp.gameObject);
		}

		public static Vector3 GetIntersection(this Plane plane, Ray ray)
		{
			float distance;
			// The point is taken at whatever distance Raycast writes out; its returned flag is not
			// consulted.
			plane.Raycast(ray, out distance);
			return ray.GetPoint(distance);
		}
	}
}
