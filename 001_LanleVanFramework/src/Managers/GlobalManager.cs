/*
 * Keeps one manager component per type in a static registry. Register builds a GameObject, keeps
 * its root alive across scene loads, adds and initialises the component, names the object, and
 * records it under typeof(T). Callers poll CheckStatus until every manager reports ready or any
 * reports an error. Level-load events and shutdown are forwarded to every registered manager, in
 * the registry's enumeration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleVan.Framework.Extensions;

namespace LanleVan.Framework.Managers
{
    public static class GlobalManager
    {
        #region Fields

        #region Static

        private static IDictionary<Type, IBaseManager> _managers;
        private static String _errorDesc;

        #endregion

        #endregion

        #region Constructor

        static GlobalManager()
        {
            _managers = new Dictionary<Type, IBaseManager>();
            _errorDesc = string.Empty;

            IsReady = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only CheckStatus sets this, when it returns Ready.
        /// </summary>
        public static bool IsReady { get; private set; }

        #endregion

        #region Methods

        #region Static

        /// <summary>
        /// Throws if T is already registered. The GameObject's root is marked DontDestroyOnLoad
        /// after reparenting, so a parent from an ordinary scene persists with it. The manager is
        /// initialised before its ObjectName is read, so the name may depend on Initialize.
        /// </summary>
        public static T Register<T>(GameObject parentGO) where T : Component, IBaseManager
        {
            T manager = default(T);

            if (_managers.ContainsKey(typeof(T)))
            {
                string errorStr = string.Format("Type '{0}' already registed with global manager!", typeof(T));
                throw new InvalidOperationException(errorStr);
            }
            else
            {
                GameObject newManager = new GameObject("_newManager");
                
                if(parentGO != null)
                {
                    newManager.ReparentTo(parentGO);
                }
                GameObject.DontDestroyOnLoad(newManager.transform.root.gameObject);
                
                manager = newManager.AddComponent<T>();
                manager.Initialize();
                newManager.name = manager.ObjectName;

                // The type is recorded only after Initialize returns. If Initialize throws, the
                // type stays unregistered but the GameObject remains.
                _managers.Add(typeof(T), manager);
            }

            return manager;
        }

        public static T Register<T>() where T : Component, IBaseManager
        {
            return Register<T>(null);
        }

        public static bool IsRegistered<T>() where T : Component, IBaseManager
        {
            return _managers.ContainsKey(typeof(T));
        }

        public static T GetInstance<T>() where T : Component, IBaseManager
        {
            // Throws KeyNotFoundException for an unregistered type, so check IsRegistered first
            // when that is possible.
            return _managers[typeof(T)] as T;
        }

        /// <summary>
        /// Stops at the first manager that reports an error or is not ready, so which status wins
        /// depends on enumeration order. An empty registry returns Ready.
        /// </summary>
        public static ManagerStatus CheckStatus()
        {
            bool tmpReadyState = true;

            foreach (KeyValuePair<Type, IBaseManager> manObj in _managers)
            {
                if (manObj.Value.ErrorDetected)
                {
                    _errorDesc = manObj.Value.ErrorDescription;
                    return ManagerStatus.Failure;
                }

                tmpReadyState = tmpReadyState && manObj.Value.IsReady;

                if (!tmpReadyState)
                {
                    return ManagerStatus.NotReady;
                }
            }

            // The error text is cleared only on Ready. A NotReady result leaves any earlier
            // description in place.
            _errorDesc = string.Empty;
            IsReady = true;

            return ManagerStatus.Ready;
        }

        public static string GetErrorDescription()
        {
            return _errorDesc;
        }

        /// <summary>
        /// After each manager's Shutdown, the registry is emptied so the types can be registered
        /// again. The GameObjects are not destroyed here.
        /// </summary>
        public static void ShutdownAll()
        {
            foreach (KeyValuePair<Type, IBaseManager> manObj in _managers)
            {
                manObj.Value.Shutdown();
            }

            _managers.Clear();
        }

        public static void OnLevelUnloadComplete()
        {
            foreach (KeyValuePair<Type, IBaseManager> manObj in _managers)
            {
                manObj.Value.OnLevelUnloadComplete();
            }
        }

        public static void OnLevelLoadComplete()
        {
            foreach (KeyValuePair<Type, IBaseManager> manObj in _managers)
            {
                manObj.Value.OnLevelLoadComplete();
            }
        }

        #endregion

        #endregion
    }
}
