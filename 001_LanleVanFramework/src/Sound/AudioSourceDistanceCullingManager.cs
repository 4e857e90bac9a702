/*
 * Keeps looping audio sources stopped while the listener is out of their range and starts them
 * again once it comes back. OnSceneLoaded gathers the scene's enabled looping sources that have
 * clips and finds the listener. The add and remove methods edit that list between rebuilds. Every
 * frame, Update compares each source's squared distance from the listener with the square of its
 * maxDistance.
 */
using UnityEngine;
using System.Collections.Generic;
using LanleVan.Framework.Managers;
using System;

namespace LanleVan.Framework.Sound
{
    using Log = LanleVan.Framework.Log.Notify;

	public class AudioSourceDistanceCullingManager : BaseSingletonManager<AudioSourceDistanceCullingManager>
	{
        private AudioListener _listener = null;
        private List<AudioSource> _audioSourcesToCheck = new List<AudioSource>();
        private const string  _name = "_AudioSourceDistanceCullingManager";
        private static Log Log = Log.GetInstance(typeof(AudioSourceDistanceCullingManager));
        public void Start()
        {
            IsReady = true;
        }
        /// <summary>
        /// Clears and rebuilds the list, so any source added earlier through addLoopingAudioSource
        /// is dropped unless it also passes the filter here.
        /// </summary>
        public void OnSceneLoaded()
        {
            _audioSourcesToCheck.Clear();
            
            AudioSource[] sources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
            foreach(AudioSource source in sources) 
            {
                // ignore the level handle's own source
                // check for clip. if there is not clip in there we do not need it either
                if (source.clip != null ) 
                {
                    if (!source.gameObject.name.Equals("_levelHandle") && source.loop == true && source.enabled) 
                    {
                        _audioSourcesToCheck.Add(source);
                    }
                }
            }

            _listener = (AudioListener)FindObjectOfType(typeof(AudioListener));
            Log.Debug("Entered OnSceneLoaded for Culling Manager. Found " + _audioSourcesToCheck.Count.ToString() + " Objects.");
        }

        public void OnSceneUnloaded()
        {
            _audioSourcesToCheck.Clear();
        }

        /// <summary>
        /// Adds the source without the clip, loop or enabled checks and without a duplicate check.
        /// A source added twice needs two removals, because List.Remove drops only the first match.
        /// </summary>
        public void addLoopingAudioSource(AudioSource newSource)
        {
            _audioSourcesToCheck.Add(newSource);
        }

        public void removeAudioSource(AudioSource oldSource)
        {
            _audioSourcesToCheck.Remove(oldSource);
        }

        public void Update()
        {
            // With no listener nothing is culled, and that holds until OnSceneLoaded finds one.
            if (_listener == null)
                return;

            Vector3 listenerPos = _listener.gameObject.transform.position;

            foreach (AudioSource source in _audioSourcesToCheck) 
            {
                // A source destroyed without being removed is skipped.
                if (source == null)
                    continue;
                Vector3 sourcePos = source.gameObject.transform.position;
                // We don't need exact distance, so leave out the sqrt
                double distance = Math.Pow(listenerPos.x-sourcePos.x,2) + Math.Pow(listenerPos.y-sourcePos.y, 2) + Math.Pow(listenerPos.z-sourcePos.z, 2);
                // Squared values keep the comparison exact: a source at offset (3,4,0) from the
                // listener with maxDistance 5 gives 25, which is not above 25, so it counts as in
                // range.
                if (distance > Math.Pow(source.maxDistance, 2)) 
                {
                    if (source.isPlaying) 
                    {
                        Log.Debug("Turning off audio for " + source.gameObject.name+" clip: "+source.clip.name);
                        source.Stop();
                    }
                } 
                else 
                {
                    if (!source.isPlaying) 
                    {
                        // A stopped source is restarted only while its object is active in the
                        // hierarchy and it still has a clip.
                        if (source.gameObject != null && source.clip != null && source.gameObject.activeInHierarchy) 
                        {
                            Log.Debug("Turning on audio for " + source.gameObject.name + " clip: " + source.clip.name);
                            source.Play();
                            
                        }
                    }
                }
            }
        }
    }
}
