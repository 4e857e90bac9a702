/*
 * Watches an effect object's animation, child particle systems and child audio sources each frame
 * and ends its life when all of them finish, or after a fixed time when a maximum time is set.
 * Update adds frame time and refreshes three completion flags, then calls OnObjectLifetimeOver,
 * which runs the finish callback and either returns the object to the effects manager's pool or
 * destroys it. A pooled object gets InitializePoolVariables, then activation, then ResetAndPlay,
 * which restarts its effects and subscribes to the optional cleanup event.
 */
using UnityEngine;   
using LanleVan.Framework.Managers;

namespace LanleVan.Framework.Effects
{
	public class AutoDestruct : MonoBehaviour
	{
		// Delegate type for lifetime over callback function
		public delegate void OnLifetimeOverCallback(AutoDestruct ad);
		
		private ParticleSystem[] _particleSystems = null;
		private bool[] _particleSystemsStarted = null; // has the particle system ever been played onto the screen...
		private bool[] _particleSystemsPlaying = null; // of the particle systems that have started, are they still playing
		
		private AudioSource[] _audioSources = null;
		
		private Animation cachedAnimation = null;
		
		private float _totalTime = 0.0f;
		
		private bool _animationDone = false;
		private bool _particlesDone = false;
		private bool _audioDone = false;

		public int poolSize = 0;
		public bool dontDestroyOnLoad = false;
		
		public bool useMaxTime = false;
		public float maxTime = 3.0f;
		
		public OnLifetimeOverCallback onFinishedCB = null;
		public string forceCleanupOnEvent = null;
		
		private bool _isInPool = false;
		public bool IsInPool
		{
			get
			{
				return _isInPool;
			}
			set
			{
				_isInPool = value;
			}
		}

		void Awake()
		{
			// Passing true also collects components on inactive children; the two flag arrays are
			// sized to match, so index i refers to the same particle system in all three arrays.
			_particleSystems = transform.GetComponentsInChildren<ParticleSystem>(true);
			_particleSystemsStarted = new bool[_particleSystems.Length];
			_particleSystemsPlaying = new bool[_particleSystems.Length];
			
			_audioSources = transform.GetComponentsInChildren<AudioSource>(true);
			
			cachedAnimation = animation;
		}

		/// <summary>
		/// Returns true only when every non-null system has been seen started and none is playing
		/// now; an inactive system counts as started and stopped. Started flags persist across
		/// calls, so one active system that has not yet played keeps hasAllStarted false and the
		/// result false.
		/// </summary>
		bool AreParticleSystemsDone()
		{
			bool result = true;
			bool hasAllStarted = true;
			
			for(int i = 0; i < _particleSystems.Length; ++i)
			{
				if(_particleSystems[i] == null)
				{
					continue;
				}
				
				_particleSystemsPlaying[i] = _particleSystems[i].isPlaying;
				
				if(!_particleSystems[i].gameObject.activeInHierarchy)
				{
					_particleSystemsStarted[i] = true;
					_particleSystemsPlaying[i] = false;
				}
				else
				{
					if(_particleSystems[i].isPlaying)
					{
						_particleSystemsStarted[i] = true;
						result = false;
					}				
				}
				
				if(!_particleSystemsStarted[i])
				{
					hasAllStarted = false;
				}
			}

			return (hasAllStarted) ? result : false;
		}
		
		/// <summary>
		/// Only sources that are non-looping, play on awake, have a clip and are playing hold the
		/// object; looping sources never delay its end.
		/// </summary>
		bool AreAudioSourcesDone()
		{
			for(int i = 0; i < _audioSources.Length; ++i)
			{
				if(_audioSources[i] == null)
				{
					continue;
				}
				
				AudioSource audioSource = _audioSources[i];
				if(!audioSource.loop && audioSource.playOnAwake && audioSource.clip && audioSource.isPlaying) 
				{
					return false;
				}
			}
			
			return true;
		}
		
		public void OnDestroy()
		{
			if(!string.IsNullOrEmpty(forceCleanupOnEvent))
			{
				Messenger.Messenger.Ignore(forceCleanupOnEvent, OnObjectLifetimeOver);
			}
		}
		
		public void OnObjectLifetimeOver()
		{
			// While IsInPool is true the call does nothing.
			if(!IsInPool)
			{
				if(!string.IsNullOrEmpty(forceCleanupOnEvent))
				{
					Messenger.Messenger.Ignore(forceCleanupOnEvent, OnObjectLifetimeOver);
				}
				
				if(onFinishedCB != null)
				{
					onFinishedCB(this);
					// Clearing the callback makes it fire at most once per assignment, even if
					// this method runs again.
					onFinishedCB = null;
				}
				
				if(poolSize > 0)
				{
					// Put back in pool
					EffectsManager.Instance.ReturnToPool(this);
				}
				else
				{
					// Dynamically created
					Destroy(gameObject);
				}
			}
		}
		
		void Update()
		{			
			_totalTime += Time.deltaTime;

			_animationDone = (cachedAnimation == null || !cachedAnimation.isPlaying) ? true : false;
			_particlesDone = AreParticleSystemsDone();
			_audioDone = AreAudioSourcesDone();

			// With a time limit the completion flags are ignored: with maxTime 3, the object ends
			// on the first frame where total time exceeds 3 seconds, even if effects still play.
			if(useMaxTime)
			{
				if(_totalTime > maxTime)
				{
					OnObjectLifetimeOver();
				}
			}
			else
			{
				// Everything must go first...
				if(_animationDone && _particlesDone && _audioDone)
				{
					OnObjectLifetimeOver();
				}
			}
		}

		// Called when the object is taken out of the effects pool, before it is activated
		public void InitializePoolVariables(int nAutoDestructPoolSize, bool bDontDestroyOnLoad, float fMaxTime, string strGameObjectName)
		{
			name = strGameObjectName;
			poolSize = nAutoDestructPoolSize;
			dontDestroyOnLoad = bDontDestroyOnLoad;
			maxTime = fMaxTime;
			
			// A maxTime of zero or less disables the limit, leaving the end to the animation,
			// particle and audio checks.
			useMaxTime = (fMaxTime > 0.0f);
		}
		
		// Called after the object is activated
		public void ResetAndPlay(string strGameObjectName)
		{	
			name = strGameObjectName;
			
			// Reset time
			_totalTime = 0.0f;
			
			// Move object back to central position...
			transform.position = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			
			// Reset callback event
			if(!string.IsNullOrEmpty(forceCleanupOnEvent))
			{
				// Paired with the Ignore calls in OnObjectLifetimeOver and OnDestroy, so the event
				// can end the object's lifetime early.
				Messenger.Messenger.Accept(forceCleanupOnEvent, OnObjectLifetimeOver);
			}
		
			// Reset
			for(int i = 0; i < _particleSystems.Length; ++i)
			{
				if(_particleSystems[i] != null)
				{
					_particleSystems[i].Stop(true);
					_particleSystems[i].Play(true); // This will reset the systems with default values...
				}
			}
			
			for(int i = 0; i < _audioSources.Length; ++i)
			{
				if(_audioSources[i] != null)
				{
					_audioSources[i].Play();
				}
			}
		}	
	}
}
