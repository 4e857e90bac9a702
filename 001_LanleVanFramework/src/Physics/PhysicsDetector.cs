/*
 * Base component that filters GameObjects by layer and by attached script type before a subclass
 * reacts to a physics event. Init or the individual setters store the filters and the callback,
 * and the check methods read them. A null filter array lets every object through.
 */
using System;
using UnityEngine;

namespace LanleVan.Framework.Physics
{
    public abstract class PhysicsDetector : MonoBehaviour
    {

        #region Properties
        /// <summary>
        /// Null accepts any layer; an empty array accepts none.
        /// </summary>
        protected int[] legalLayers = null;
        protected Type[] legalComponentTypes = null;

        protected Action onPhysicsEventCallback;
        #endregion

        #region Public Methods
        public void SetLegalLayers(int[] layers)
        {
            legalLayers = layers;
        }
        public void SetLegalComponents(Type[] typeArray)
        {
            legalComponentTypes = typeArray;
        }


        public void SetCallback(Action callback)
        {
            onPhysicsEventCallback = callback;
        }

        /// <summary>
        /// Sets the callback, layers and component types in one call; passing null for either array
        /// disables that filter.
        /// </summary>
        public void Init(Action callback, int[] layers, Type[] typeArray)
        {
            SetCallback(callback);
            SetLegalLayers(layers);
            SetLegalComponents(typeArray);
        }

        public bool IsOnLegalLayer(GameObject go)
        {
            //No array? Pass Back True
            if (legalLayers == null)
                return true;

            foreach (int i in legalLayers)
            {
                if (go.layer == i)
                    return true;
            }
            return false;
        }

        public bool HasLegalComponent(GameObject go)
        {
            //No array? Pass Back True
            if (legalComponentTypes == null)
                return true;

            return HasAnyLegalComponent(go, legalComponentTypes);
        }

        /// <summary>
        /// Only MonoBehaviour-derived components are scanned, and types must match exactly. A
        /// subclass of a listed type, or a built-in component such as a Collider, never matches,
        /// and an empty types array returns false.
        /// </summary>
        public bool HasAnyLegalComponent(GameObject go, Type[] types)
        {
            //Get All Attached Components
            MonoBehaviour[] foundComponents = go.GetComponents<MonoBehaviour>();

            //Check All Attached Components
            for (int i = 0; i < foundComponents.Length; i++)
            {
                for (int n = 0; n < types.Length; n++)
                    if (foundComponents[i].GetType() == types[n])
                        return true;
            }
            return false;
        }

        #endregion
    }
}
