/*
 * Each frame copies the public emission rate and start color onto the particle system on the same
 * object, each only when its flag is set, so field changes apply on the next frame; nothing
 * happens if the object has no particle system.
 */
using UnityEngine;

namespace LanleVan.Framework.Effects
{
    public class ParticleKeyframer : MonoBehaviour
    {
        public bool UpdateEmmisionRate;
        public float EmmisionRate;
         
        public bool UpdateStartColor;
        public Color StartColor;
         
        private ParticleSystem particles = null;
         
        // Use this for initialization
        void Start ()
 	    {
            particles = GetComponent<ParticleSystem>();
        }
             
        // Update is called once per frame
        void Update ()
 	    {
            if (particles == null)
            	return;

 		    if (UpdateEmmisionRate)
                particles.emissionRate = EmmisionRate;
 		    if (UpdateStartColor)
                particles.startColor = StartColor;
        }
    }
}
