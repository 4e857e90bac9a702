/*
 * Reuses instances of a prefab whose root carries component T instead of instantiating each time.
 * Idle instances are kept under a container object parked at x = -10000. PopInstance hands one out
 * detached from any parent, creating it when the pool is empty. PushInstance takes it back under
 * the container. With hideOnPush, objects are deactivated while pooled and reactivated when
 * popped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Utility
{
	/// <typeparam name="T">Any type component that will get attached to the instanced gameobject.</typeparam>
	public class PrefabInstancePool<T> where T : MonoBehaviour
	{
		protected GameObject _itemPoolGO;
		protected List<T> _itemPool = new List<T>();
		protected GameObject _prefab = null;
		protected bool _dontDestroyOnLoad = false;
		protected bool _hideOnPush = false;
		
		public bool DontDestroyOnLoad { get { return _dontDestroyOnLoad; } }
		
		public System.Collections.Generic.IEnumerator<T> GetEnumerator()
		{
			return _itemPool.GetEnumerator();
		}
		
		public int Count
		{
			get
			{
				return _itemPool.Count;
			}
		}
		
		public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad)
		{
			// The check fails fast here, because CreateInstance would otherwise return null for
			// every instance.
			if (prefab.GetComponent<T>() == null) throw new System.Exception(string.Format("The prefab you are using for the pool has no component of type {0}",typeof(T).ToString()));
			_prefab = prefab;
			_itemPoolGO = new GameObject(name);
			_dontDestroyOnLoad = dontDestroyOnLoad;
			
			if(_dontDestroyOnLoad)
				GameObject.DontDestroyOnLoad(_itemPoolGO);
			_itemPoolGO.transform.position = new Vector3(-10000, 0, 0);
		}

		public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad, GameObject parent) : this(name, prefab, dontDestroyOnLoad)
		{
			_itemPoolGO.ReparentTo(parent);
		}
		
		public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad, int startSize, bool hideOnPush) : this(name, prefab, dontDestroyOnLoad)
		{
			if (startSize < 0)
				throw new System.Exception("Start size " + startSize + " shouldn't be negative");
			// This is set before the preload loop so the startSize instances are pushed already
			// hidden; the other constructors leave it false.
			_hideOnPush = hideOnPush;
			for (int idx = 0; idx < startSize; idx++)
			{
				PushInstance(CreateInstance());
			}
			
		}
		public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad, int startSize, GameObject parent, bool hideOnPush) : this(name, prefab, dontDestroyOnLoad, startSize, hideOnPush)
		{
			_itemPoolGO.ReparentTo(parent);
		}
		
		private T CreateInstance()
		{
			GameObject item = GameObject.Instantiate(_prefab) as GameObject;
			T mb = item.GetComponent<T>();
			item.ReparentTo(_itemPoolGO);
			if(_dontDestroyOnLoad)
				GameObject.DontDestroyOnLoad(item);
			return mb;
		}
		
		public T PopInstance()
		{
			T mb = default(T);
			// The pool works last-in first-out. Destroyed entries compare equal to null in Unity,
			// so they are discarded with a warning until a live one or an empty pool remains.
			while (mb == null && _itemPool.Count > 0)
			{
				int lastIdx = _itemPool.Count - 1;
				mb = _itemPool[lastIdx];
				_itemPool.RemoveAt(lastIdx);
				if (mb == null)
				{
					Debug.LogWarning(string.Format("Pool: {0} has a null instance. Somehow an item pool instance has been destroyed illegally.", _itemPoolGO.GetNodePath()));
				}
			}
			
			if (mb == null)
			{
				mb = CreateInstance();
			}
			
			// Popped instances are no longer tracked by the pool, so Clear and DestroyAll leave
			// them alone unless they are pushed back.
			mb.gameObject.transform.parent = null;
			if (_hideOnPush)
			{
				mb.gameObject.SetActive(true);
			}
			
			return mb;
		}
		
		public void PushInstance(T mb)
		{
			_itemPool.Add(mb);
			mb.gameObject.ReparentTo(_itemPoolGO);
			if (_hideOnPush)
			{
				mb.gameObject.SetActive(false);
			}
		}
		
		public void Clear()
		{
			// Destroys only the idle instances currently held in the list.
			foreach (T mb in _itemPool)
			{
				GameObject.Destroy(mb.gameObject);
			}
			_itemPool.Clear();
		}
		
		public void DestroyAll()
		{
			Clear();
			GameObject.Destroy(_itemPoolGO);
		}
	}
}
