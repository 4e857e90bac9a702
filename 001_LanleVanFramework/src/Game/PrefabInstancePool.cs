/*
 * Keeps a stack of reusable instances of a prefab that carries component T, parked under one
 * holder object made at construction. The constructors chain: the base one checks the prefab,
 * creates the holder and moves it to x = -10000. The start-size overloads pre-fill the stack, and
 * the parent overloads reparent the holder. PopInstance takes from the stack, or instantiates when
 * it is empty, and detaches the object; PushInstance returns it to the stack and the holder. With
 * hideOnPush, pooled objects are inactive and popped ones are reactivated.
 */
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Log;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.Framework.Game;

public class PrefabInstancePool<T> where T : MonoBehaviour
{
    private static Notify Log = Notify.GetInstance(typeof(PrefabInstancePool<T>));
    protected GameObject _itemPoolGO;

    /// <summary>
    /// Counts only instances waiting in the stack, not those handed out by PopInstance.
    /// </summary>
    public int Count => _itemPool.Count;

    protected Stack<T> _itemPool = new Stack<T>();
    protected GameObject _prefab = null;

    /// <summary>
    /// Set once by the base constructor; CreateInstance also applies it to each new instance, so
    /// pooled objects survive scene loads along with their holder.
    /// </summary>
    protected bool _dontDestroyOnLoad = false;

    /// <summary>
    /// Only the start-size constructors set this; pools built with the other two keep every
    /// instance active.
    /// </summary>
    protected bool _hideOnPush = false;

    public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad)
    {
        if (prefab.GetComponent<T>() == null)
            throw new Exception($"The prefab you are using for the pool has no component of type {typeof(T).ToString()}");

        _prefab = prefab;
        _itemPoolGO = new GameObject(name);
        _dontDestroyOnLoad = dontDestroyOnLoad;
        if (_dontDestroyOnLoad)
            GameObject.DontDestroyOnLoad(_itemPoolGO);

        _itemPoolGO.transform.position = new Vector3(-10000, 0, 0);
    }

    public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad, GameObject parent)
        : this(name, prefab, dontDestroyOnLoad)
    {
        _itemPoolGO.ReparentTo(parent);
    }

    public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad, int startSize, bool hideOnPush)
        : this(name, prefab, dontDestroyOnLoad)
    {
        if (startSize < 0)
            throw new Exception($"Start size {startSize} shouldn't be negative");

        // Assigned before the pre-fill loop, so the start instances are already deactivated as
        // they are created and pushed.
        _hideOnPush = hideOnPush;

        for (var i = 0; i < startSize; ++i)
        {
            PushInstance(CreateInstance());
        }
    }

    public PrefabInstancePool(string name, GameObject prefab, bool dontDestroyOnLoad, int startSize, GameObject parent, bool hideOnPush)
        : this(name, prefab, dontDestroyOnLoad, startSize, hideOnPush)
    {
        _itemPoolGO.ReparentTo(parent);
    }

    private T CreateInstance()
    {
        var newGO = GameObject.Instantiate(_prefab);
        T mb = newGO.GetComponent<T>();
        newGO.ReparentTo(_itemPoolGO);

        if (_dontDestroyOnLoad)
            GameObject.DontDestroyOnLoad(newGO);

        if (_hideOnPush)
            newGO.SetActive(false);

        return mb;
    }

    public T PopInstance()
    {
        T ret;
        if (_itemPool.Count > 0)
        {
            ret = _itemPool.Pop();
        }
        else
        {
            ret = CreateInstance();
        }

        // Only the parent is cleared, which moves the object to the scene root; placing it is left
        // to the caller.
        ret.gameObject.transform.parent = null;

        if (_hideOnPush)
        {
            ret.gameObject.SetActive(true);
        }

        return ret;
    }

    public void PushInstance(T mb)
    {
        _itemPool.Push(mb);

        mb.gameObject.ReparentTo(_itemPoolGO);

        if (_hideOnPush)
        {
            mb.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys only the instances currently in the stack; popped instances and the holder object
    /// stay alive.
    /// </summary>
    public void Clear()
    {
        foreach (var item in _itemPool)
        {
            GameObject.Destroy(item.gameObject);
        }

        _itemPool.Clear();
    }
}
