/*
 * Reuses instances of a MonoBehaviour prefab across repeated rebuilds. Mark remembers how many
 * objects were in use and resets the count to zero. AddTo hands out pooled objects in index order,
 * reparenting, moving last and activating each one, and instantiates a new object only when the
 * pool runs out. Trim then detaches and hides the objects that were used before Mark but not
 * after. Mark and Trim must alternate, and calling either out of turn throws. Create is an
 * extension shorthand for the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace drataVio.core {
	public static class GOPool {
		public static GOPool<T> Create<T>(this T prefab) where T : MonoBehaviour {
			return new GOPool<T>(prefab);
		}
	}

	public sealed class GOPool<T> where T : MonoBehaviour {
		private readonly T _prefab;

		private readonly List<T> _objects;

		private int _numInUse;

		private int _prevNumInUse;

		private int _prevCount;

		public GOPool(T prefab)
		{
			_prefab = prefab;
			_objects = new List<T>();
			_numInUse = 0;
			// A value of -1 means no Mark is waiting for its Trim.
			_prevNumInUse = -1;
		}

		public T AddTo(GameObject container)
		{
			T child;
			if (_numInUse < _objects.Count)
			{
				child = _objects[_numInUse];
				child.transform.SetParent(container.transform);
				child.transform.SetAsLastSibling();
				child.SetActive(true);
			}
			else
			{
				// Every AddTo increments _numInUse by one and appends at most one object, so it
				// cannot normally exceed Count. This check enforces that invariant.
				if (_numInUse > _objects.Count)
				{
					throw new InvalidOperationException("numInUse = "
					                                    + _numInUse + ", _objects.Count = "
					                                    + _objects.Count);
				}
				child = container.AddInstance(_prefab);
				child.transform.SetAsLastSibling();
				_objects.Add(child);
			}
			_numInUse++;
			return child;
		}

		public T AddTo(Component container)
		{
			return AddTo(container.gameObject);
		}

		public void Mark()
		{
			if (_prevNumInUse != -1)
			{
				throw new InvalidOperationException("Mark() w/o Trim()");
			}
			_prevCount = _objects.Count;
			_prevNumInUse = _numInUse;
			_numInUse = 0;
		}

		public void Trim()
		{
			if (_prevNumInUse == -1)
			{
				throw new InvalidOperationException("Trim() w/o Mark()");
			}
			// For example, with 5 in use before Mark and 3 after, indices 3 and 4 are unparented
			// and hidden but stay in _objects for later reuse.
			for (int i = _numInUse; i < _prevNumInUse; i++)
			{
				_objects[i].transform.SetParent(null);
				_objects[i].SetActive(false);
			}
			Debug.Log("GOPool<" + _prefab.GetType() + "> "
			          + _prevNumInUse + " => " + _numInUse
			          + " (total " + _prevCount + " => " + _objects.Count + ")");
			_prevNumInUse = -1;
		}
	}
}
