/*
 * Keeps one copy of Prefab as a child of this object, placed at its origin. It also runs in edit
 * mode: Awake replaces any saved child with a fresh copy. Update creates a preview copy in the
 * editor while Preview is on, and destroys it when Preview is off outside play. GetInstance
 * creates the copy on demand before returning a component from it.
 */
using UnityEngine;

namespace LanleVan.OrionTrail.UI {
    [ExecuteInEditMode]
    public class UILocator : MonoBehaviour
    {
        private static LanleVan.Framework.Log.Notify Log = LanleVan.Framework.Log.Notify.GetInstance(typeof(UILocator));
        public GameObject Prefab;
        public bool Preview = false;

        private GameObject _instance = null;
        /// <summary>
        /// Set only by CreateInstance and cleared by DestroyInstance; together with the null check
        /// on _instance, it decides whether a new copy is needed.
        /// </summary>
        private bool _instantiated = false;

        public void Awake()
        {
            _instantiated = false;
            Instantiate();
        }

        public void Update()
        {
            //If we are in editor and not playing, check for preview updates and instantiate
            if ((Application.isEditor && !Application.isPlaying) && Preview)
            {
                if (_instance == null)
                {
                    Instantiate();
                }
            }

            //If preview is off and we are not playing, destroy the preview instance
            if (!Preview)
            {
                if (_instance != null && !Application.isPlaying)
                {
                    DestroyInstance();
                }
            }
        }

        public T GetInstance<T>() where T : MonoBehaviour
        {
            // Returns null when the copy has no T component.
            if (!_instantiated || _instance == null)
            {
                Instantiate();
            }

            return _instance.GetComponent<T>();
        }

        private void Instantiate()
        {
            // An instance destroyed by other code counts as missing, so it is made again.
            if (Prefab != null && (!_instantiated || _instance == null))
            {
                //Look if Instance already exists near this, maybe from saved Scene
                if (this.transform.childCount != 0)
                {
                    RectTransform[] rts = this.GetComponentsInChildren<RectTransform>();
                    foreach (RectTransform rt in rts)
                    {
                        if (rt != null)
                        {
                            // GetComponentsInChildren also returns this object's own
                            // RectTransform. The parent test keeps only direct children, which are
                            // destroyed one by one.
                            if (rt.transform.parent == gameObject.GetComponent<RectTransform>())
                            {
                                _instance = rt.gameObject;
                                DestroyInstance();
                            }
                        }
                    }
                }
                CreateInstance();
            }
        }

        private void DestroyInstance()
        {
            if (_instance != null)
            {
                // DestroyImmediate is used because Destroy is deferred and not allowed in edit
                // mode.
                DestroyImmediate(_instance);
                _instance = null;
                _instantiated = false;
            }
        }

        private void CreateInstance()
        {
            // This call takes an argument, so it resolves to Unity's Object.Instantiate, not the
            // private method of the same name.
            _instance = (GameObject)Instantiate(Prefab);
            _instance.transform.SetParent(this.transform);
            // SetParent keeps the world position by default, so both positions are reset to put
            // the copy at this object's origin.
            _instance.transform.localPosition = Vector2.zero;
            _instance.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            _instantiated = true;
        }
    }
}
