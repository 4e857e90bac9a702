/*
 * Spawns effect prefabs as GameObjects, reusing instances through AutoDestruct pools keyed by
 * prefab name, and runs one-shot effects that are tracked until they end. OneShot fills a recycled
 * OneOffEffectArgs, and InstantiateEffect wraps the instance in a new parent object and records
 * the args. Each frame, Update finds records whose instance was destroyed or went back into its
 * pool, destroys the wrapper, runs the callback and recycles the args. Initialize must run first,
 * because it creates the EffectsAssets used for name lookups. After each level load, pools without
 * the persist flag are cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Effects;
using LanleVan.Framework.Utility;
using LanleVan.Framework.Managers;

namespace LanleVan.Framework.Managers
{
    /// <summary>
    /// One one-shot request. OneShot overwrites the fields above the generated ones on every reuse,
    /// and InstantiateEffect fills in prefabInstance, autoDestruct and prefabParent.
    /// </summary>
    public class OneOffEffectArgs
    {
        public Vector3 position;
        public Quaternion rotation;
        public GameObject prefab;
        public string effectName;
        public Action callback;
        public bool reparent;
        public Transform transform;
        public bool modifyMaxTimes;
        public AnimationState animationState;

        //generated
        public GameObject prefabInstance;
        public AutoDestruct autoDestruct;
        public GameObject prefabParent;

        /// <summary>
        /// An explicit prefab wins; otherwise the name is looked up in the singleton manager's
        /// EffectsAssets, which gives null and a warning when the name is absent.
        /// </summary>
        public GameObject GetPrefab()
        {
            var ret = this.prefab;
            if (ret == null)
                ret = BaseSingletonManager<EffectsManager>.Instance.EffectsAssets.GetEffect(this.effectName);
            return ret;
        }
    }

    public class EffectsManager : BaseSingletonManager<EffectsManager>
    {
        private const string _name = "_EffectsManager";
		private static Log.Notify Log = LanleVan.Framework.Log.Notify.GetInstance(typeof(EffectsManager));
		/// <summary>
		/// Number of args objects that Initialize creates up front. The pool can grow past this,
		/// because args made while it was empty are also returned to it when they finish.
		/// </summary>
		private const int effectsArgPoolSize = 21;
        /// <summary>
        /// Args of the one-shots currently playing; Update scans this list every frame.
        /// </summary>
        private List<OneOffEffectArgs> activeEffectArgs = new List<OneOffEffectArgs>();
        private List<OneOffEffectArgs> effectArgsPool = new List<OneOffEffectArgs>();
        /// <summary>
        /// Scratch list reused by Update so finished args are removed after the scan rather than
        /// during it.
        /// </summary>
        private List<OneOffEffectArgs> effectArgsToRemoveList = new List<OneOffEffectArgs>();
        /// <summary>
        /// One instance pool per prefab name. ReturnToPool and Update look pools up by GameObject
        /// name, so those names must match these keys.
        /// </summary>
        private Dictionary<string, PrefabInstancePool<AutoDestruct>> effectPool = new Dictionary<string, PrefabInstancePool<AutoDestruct>>();
        private bool bPoolingEnabled = true;
        /// <summary>
        /// Raised only by the single-argument CreatePooledEffect, which OneShot uses; the other
        /// overload and CreateContinuousEffect do not raise it.
        /// </summary>
        private Action<GameObject> onEffectCreated;
		private EffectsAssets effectsAssets;

        public Action<GameObject> OnEffectCreated
        {
            get
            {
                return onEffectCreated;
            }
            set
            {
                onEffectCreated = value;
            }
        }

        /// <summary>
        /// Assigned only by Initialize and null until then, so name-based lookups need Initialize
        /// to have run.
        /// </summary>
        public EffectsAssets EffectsAssets
        {
            get
            {
                return effectsAssets;
            }
            private set
            {
                effectsAssets = value;
            }
        }

        /// <summary>
        /// Prefills the args pool and adds the EffectsAssets component to this manager's GameObject
        /// before marking the manager ready.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            for(int i=0;i<effectsArgPoolSize;i++)
                effectArgsPool.Add(new OneOffEffectArgs());
            
            EffectsAssets = base.gameObject.AddComponent<EffectsAssets>();
            this.IsReady = true;
        }

        /// <summary>
        /// Affects only later creations and returns. Existing pools are kept, but while pooling is
        /// off ReturnToPool destroys instances instead of pooling them.
        /// </summary>
        public void SetPoolingEnabled(bool bIsEnabled)
        {
            bPoolingEnabled = bIsEnabled;
        }

        /// <summary>
        /// Same lookup as EffectsAssets.GetEffect: returns null and logs a warning when the name is
        /// unknown.
        /// </summary>
        public GameObject GetEffect(string effectName)
        {
            return EffectsAssets.GetEffect(effectName);
        }

        /// <summary>
        /// The prefab must carry an AutoDestruct, whose poolSize and dontDestroyOnLoad configure
        /// the pool. A second call for the same name does nothing.
        /// </summary>
        private void AddToPool(GameObject prefab)
        {
            if (effectPool.ContainsKey(prefab.name))
                return;

            AutoDestruct autoDestroyComp = prefab.GetComponent<AutoDestruct>();
            var pool = new PrefabInstancePool<AutoDestruct>(
                "EffectPool_" + prefab.name,
                prefab,
                autoDestroyComp.dontDestroyOnLoad,
                autoDestroyComp.poolSize, base.gameObject,
                true
            );
        
            //Mark them all in the pool
            foreach( AutoDestruct effect in pool )
                effect.IsInPool = true;

            Log.Debug("Creating effect pool: " + prefab.name);
            effectPool.Add(prefab.name, pool);
        }

        /// <summary>
        /// A pool is built lazily, and only for prefabs that have an AutoDestruct with a positive
        /// poolSize; with poolSize 0, every call does a fresh Instantiate. An existing pool with
        /// the prefab's name is used whatever destructData is.
        /// </summary>
        private GameObject InternalCreatePooledEffect(GameObject prefab, AutoDestruct destructData)
        {
            //If the effectPool doesn't have this prefab, create the pool now.
            if (!effectPool.ContainsKey(prefab.name) && destructData != null && destructData.poolSize > 0)
            {
                Log.Debug("Creating pool:"+prefab.name);
                this.AddToPool(prefab);
            }

            if (effectPool.ContainsKey(prefab.name))
            {
                Log.Debug("Creating effect from pool:" + prefab.name);
                var autoDestroy = effectPool[prefab.name].PopInstance();
                autoDestroy.IsInPool = false;
                autoDestroy.ResetAndPlay(prefab.name);
                return autoDestroy.gameObject;
            }
            else
            {
                Log.Debug("NOT POOLING EFFECT: " + prefab.name);
                return (GameObject)GameObject.Instantiate(prefab);
            }
        }

        /// <summary>
        /// Creates a pooled effect. The effect must already have an Auto Destruct Component
        /// defined on it. Otherwise, this function creates a temporary effect gameobject.
        /// </summary>
        public GameObject CreatePooledEffect(GameObject prefab)
        {
            GameObject effect = null;
            if (!bPoolingEnabled)
            {
                effect = (GameObject)GameObject.Instantiate(prefab);
            }
            else
                effect = InternalCreatePooledEffect(prefab,prefab.GetComponent<AutoDestruct>());
            
            // Fires for both pooled and unpooled instances.
            if (OnEffectCreated != null)
                OnEffectCreated(effect);

            return effect;
            
        }
        
        /// <summary>
        /// Creates a pooled effect. Used for effects that do not have an auto destruct component
        /// by default. Ideal for your character effects and effects that don't get term'd automatically
        /// like animated ones.
        /// </summary>
        public GameObject CreatePooledEffect(GameObject prefab, int nAutoDestructPoolSize, bool bDontDestroyOnLoad = false, float fMaxTime = 1.0f)
        {
            if (!bPoolingEnabled)
            {
                return (GameObject)GameObject.Instantiate(prefab);
            }

            AutoDestruct autoComp = prefab.GetComponent<AutoDestruct>();

            // If the prefab has no AutoDestruct, the new copy is given one and becomes the
            // template of a pool sized by nAutoDestructPoolSize. That copy is returned to the
            // caller, and OnEffectCreated is not raised on this path.
            if (!autoComp)
            {
                //At this point, we need to add an autodestruct component, and create it in the pool.
                GameObject newObj = (GameObject)GameObject.Instantiate(prefab);
                autoComp = newObj.AddComponent<AutoDestruct>();
                autoComp.InitializePoolVariables(nAutoDestructPoolSize, bDontDestroyOnLoad, fMaxTime, prefab.name);

                Log.Debug("Creating new effect pool since effect does not have Auto Destruct: " + newObj.name);

                //Add the effect to the pool.
                AddToPool(newObj);

                //Do not clone the effect, we just created it.
                return newObj;
            }

            //We already have an effects pool that's initialized, pool the object.
            return InternalCreatePooledEffect(prefab, autoComp);
        }

        public void ReturnToPool(AutoDestruct autoComp)
        {
            // System.Diagnostics.Debug.Assert is compiled only into builds that define DEBUG.
            System.Diagnostics.Debug.Assert(autoComp != null);

            // Pools are keyed by object name, so an instance whose name has no pool (a copy made
            // with pooling off, or one whose pool was cleared) is destroyed, as is every instance
            // while pooling is off.
            if (!effectPool.ContainsKey(autoComp.name) || !bPoolingEnabled)
            {
                GameObject.Destroy(autoComp.gameObject);
                return;
            }

            Log.Debug("Returning to pool:" + autoComp.name);
            // Flagged before pushing, so Update sees the one-shot that owns this instance as
            // finished and releases its args.
            autoComp.IsInPool = true;
            effectPool[autoComp.name].PushInstance(autoComp);
        }

        public void ClearEffectsPool(bool bForce)
        {
            // Keys are gathered first because removing entries while enumerating the dictionary's
            // Keys would throw.
            List<string> removalKeys = new List<string>();

            //Get list of pools that will be destroyed.
            foreach (string key in effectPool.Keys)
            {
                // With bForce true, persistent pools are removed too; with false, pools whose
                // DontDestroyOnLoad is set are kept.
                if (!effectPool[key].DontDestroyOnLoad || bForce)
                {
                    removalKeys.Add(key);
                }
            }

            //Destroy each listed pool with its pooled instances and remove it from the pool dictionary.
            for (int i = 0; i < removalKeys.Count; ++i)
            {
                effectPool[removalKeys[i]].DestroyAll();
                effectPool.Remove(removalKeys[i]);
            }
        }

        /// <summary>
        /// Unity calls this after a scene loads; only non-persistent pools are dropped.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            ClearEffectsPool(false);
        }

        /// <summary>
        /// Debug aid that logs each pool key with the pool's Count.
        /// </summary>
        public void PrintEffectsPool()
        {
            
            Log.Debug("--Printing all pooled effects.--");
            foreach (var p in this.effectPool.Keys)
            {
                Log.Debug("Pooled effect key: " + p + " current pool size: " + effectPool[p].Count);
            }
            Log.Debug("--Done printing all pooled effects.--");
        }

        private void InstantiateEffect(OneOffEffectArgs args)
        {
            var prefab = args.GetPrefab();
            if (prefab != null)
            {
                // Each one-shot gets its own empty wrapper named after the prefab plus "_parent".
                // The instance goes under it, and Update destroys the wrapper when the effect
                // ends.
                args.prefabParent = new GameObject(prefab.name + "_parent");
                // Placement: with reparent set, the wrapper is passed to ReparentTo with the
                // transform's object. With a transform but no reparent, it copies that pose once.
                // With no transform, it uses position and rotation.
                if (args.transform != null && args.reparent)
                    args.prefabParent.ReparentTo(args.transform.gameObject);
                else if (args.transform != null)
                {
                    args.prefabParent.transform.position = args.transform.position;
                    args.prefabParent.transform.rotation = args.transform.rotation;
                }
                else
                {
                    args.prefabParent.transform.position = args.position;
                    args.prefabParent.transform.rotation = args.rotation;
                }

                var instance = this.CreatePooledEffect(prefab);
                instance.ReparentTo(args.prefabParent);
                args.prefabInstance = instance;
                args.autoDestruct = args.prefabInstance.GetComponent<AutoDestruct>();
                
                //If we're also supposed to modify the max times as well...
                if (args.animationState != null && args.modifyMaxTimes)
                {
                    //Get child effects and set their Auto Destruct Max Times to the time left in the crit anim.
                    AutoDestruct[] critChildEffects = instance.GetComponentsInChildren<AutoDestruct>();

                    AnimationState animState = args.animationState;
                    // Example: a clip of length 2 s at speed 2 gives clipTime 1; normalizedTime
                    // 0.25 gives elapsed 0.25, so children using max time get 0.75 s.
                    float clipTime = (animState.length / animState.speed);
                    float elapsed = animState.normalizedTime * clipTime;
                    float timeLeft = clipTime - elapsed;

                    Log.Debug("Setting effect:" + instance.name + " to live for " + timeLeft);
                    foreach (var child in critChildEffects)
                    {
                        if (child.useMaxTime)
                            child.maxTime = timeLeft;
                    }
                }

                // Recorded so Update can end this one-shot later.
                activeEffectArgs.Add(args);
            }
            else
            {
                // Nothing is spawned: the args go straight back to the pool and prefabInstance
                // stays null, so OneShot returns null.
                effectArgsPool.Add(args);
                Log.Warning("Couldn't find the following effect:" + args.effectName);
            }
        }

        /// <summary>
        /// Works in two passes: the first only collects finished args and the second acts on them,
        /// so activeEffectArgs is never changed while being indexed.
        /// </summary>
        public void Update()
        {
            effectArgsToRemoveList.Clear();
            for (int i = 0; i < activeEffectArgs.Count; i++)
            {
                var args = activeEffectArgs[i];
                //If the game object does not exist or is 'is in pool', remove it.
                if (args.prefabInstance == null)
                {
                    // Unity's null check also matches a destroyed instance, so an effect destroyed
                    // elsewhere ends here.
                    effectArgsToRemoveList.Add(args);
                }
                else if (args.autoDestruct != null)
                {
                    // A pooled instance counts as finished once it is flagged IsInPool again, as
                    // ReturnToPool does. An instance with no pool or no AutoDestruct ends only
                    // when it is destroyed.
                    if (effectPool.ContainsKey(args.GetPrefab().name) && args.autoDestruct.IsInPool)
                    {
                        effectArgsToRemoveList.Add(args);
                    }
                }
            }
            for (int i = 0; i < effectArgsToRemoveList.Count; i++)
            {
                var args = effectArgsToRemoveList[i];
                if (args.prefabParent != null)
                    Destroy(args.prefabParent);

                // The callback runs after the wrapper's destruction is requested, and the args are
                // then recycled for a later OneShot.
                if (args.callback != null)
                    args.callback();

                //return arguments
                effectArgsPool.Add(args);
                activeEffectArgs.Remove(args);
            }
        }

        private void OneShot(OneOffEffectArgs args)
        {
            InstantiateEffect(args);
        }

        public GameObject OneShot(GameObject prefab, string effectName, Vector3 position,
            Quaternion rotation, Action callback, bool reparent, Transform trans)
        {
            return OneShot(prefab, effectName, position, rotation, callback, reparent, trans, false, null);
        }

        /// <summary>
        /// trans must not be null, because its pose is read here.
        /// </summary>
        public GameObject OneShot(GameObject prefab, string effectName, Action callback,
            bool reparent, Transform trans)
        {
            return OneShot(prefab, effectName, trans.position, trans.rotation, callback, reparent, trans, false, null);
        }

        /// <summary>
        /// Takes the first pooled args, or a new one when the pool is empty, and overwrites every
        /// request field. It also clears prefabInstance, so the return value is null when no prefab
        /// was found.
        /// </summary>
        public GameObject OneShot(GameObject prefab, string effectName, Vector3 position,
            Quaternion rotation, Action callback, bool reparent, Transform trans, bool modifyMaxTimes , AnimationState animState)
        {
            
            OneOffEffectArgs args = null;
            if (effectArgsPool.Count > 0)
            {
                args = effectArgsPool[0];
                effectArgsPool.Remove(args);
            }
            else
            {
                args = new OneOffEffectArgs();
            }

            args.prefab = prefab;
            args.prefabInstance = null;
            args.effectName = effectName;
            args.position = position;
            args.rotation = rotation;
            args.callback = callback;
            args.reparent = reparent;
            args.transform = trans;
            args.modifyMaxTimes = modifyMaxTimes;
            args.animationState = animState;

            OneShot(args);
            return args.prefabInstance;
        }

        public GameObject OneShot(string effectName, Transform transform, Action callback)
        {
            // With a transform and reparent false, the effect copies the transform's pose once and
            // is not parented to it.
            return OneShot(null, effectName, transform.position, transform.rotation, callback, false, transform);
        }

        public GameObject OneShot(string effectName, Vector3 position)
        {
            // With no transform, the wrapper is placed at position with identity rotation.
            return OneShot(null, effectName, position, Quaternion.identity, null, false, null);
        }

        public GameObject OneShot(string effectName, Transform transform)
        {
            return OneShot(effectName, transform, null);
        }

        public GameObject OneShot(GameObject effectPrefab, Transform transform, Action callback)
        {
            // Vector3.zero is unused here: with a transform and no reparent, InstantiateEffect
            // copies the transform's pose.
            return OneShot(effectPrefab, string.Empty, Vector3.zero, Quaternion.identity, callback, false, transform);
        }

        public GameObject OneShot(GameObject effectPrefab, Vector3 position)
        {
            return OneShot(effectPrefab, string.Empty, position, Quaternion.identity, null, false, null);
        }

        public GameObject OneShot(GameObject effectPrefab, Transform transform)
        {
            return OneShot(effectPrefab, transform, null);
        }

        /// <summary>
        /// Uses a plain Instantiate at the origin, then passes the effect to ReparentTo with
        /// parent. The effect is not pooled, not tracked by Update and not reported to
        /// OnEffectCreated, so the caller owns its lifetime. Returns null with a warning when no
        /// prefab is found.
        /// </summary>
        public GameObject CreateContinuousEffect(GameObject prefab, string effectName, GameObject parent, bool startEnabled)
        {
            var prefabToUse = prefab;
            if (prefabToUse == null)
                prefabToUse = EffectsAssets.GetEffect(effectName);
            GameObject effect = null;
            if (prefabToUse != null)
            {
                effect = (GameObject)GameObject.Instantiate(prefabToUse, Vector3.zero, Quaternion.identity);
                effect.ReparentTo(parent);
            }
            else
            {
                Log.Warning("Couldn't find the following effect:" + effectName);
            }
            if (effect != null)
                effect.SetActive(startEnabled);
            return effect;
        }
    }
}
