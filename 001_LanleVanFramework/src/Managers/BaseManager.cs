using LanleVan.Framework.Log;
using System;
using UnityEngine;

namespace LanleVan.Framework.Managers
{
	/// <summary>
	/// Shared ready and error state for the game's managers; subclasses set IsReady once set up.
	/// </summary>
	public abstract class BaseManager : MonoBehaviour, IBaseManager
	{
		private static Notify Log = Notify.GetInstance(typeof(BaseManager));

		/// Base constructor.
		protected BaseManager()
		{
			IsReady = false;
			ErrorDetected = false;
			ErrorDescription = string.Empty;
		}

		/// <inheritdoc />
		public virtual void Initialize()
		{
			// Resets state for a restart; ErrorDescription keeps its previous text.
			IsReady = false;
			ErrorDetected = false;
		}

		/// <inheritdoc />
		public virtual void Shutdown()
		{
			Log.Debug("Destroying the {0} GameObject", new object[] { ObjectName });

			StopAllCoroutines();
			// Destroyed at once rather than at the end of the frame, so the object is gone when
			// Shutdown returns.
			UnityEngine.Object.DestroyImmediate(gameObject);

			IsReady = false;
		}

		/// <inheritdoc />
		public bool IsReady
		{
			get;
			protected set;
		}
		
		/// <inheritdoc />
		public bool ErrorDetected
		{
			get;
			private set;
		}

		/// <inheritdoc />
		public string ErrorDescription
		{
			get;
			private set;
		}

		/// <summary>
		/// Error description specified by the manager.
		/// </summary>
		/// <param name="msg">Error message to use.</param>
		/// <param name="args">Arguments to use for the specified format message.</param>
		public void SetError(string msg, params object[] args)
		{
			ErrorDetected = true;

			// Without arguments the message is used as is, so braces in it do not cause a format
			// error.
			if (args != null &&
				args.Length > 0)
				ErrorDescription = string.Format(msg, args);
			else
				ErrorDescription = msg;
		}

		public virtual void OnLevelUnloadComplete()
		{
		}

		public virtual void OnLevelLoadComplete()
		{
		}

		/// The name used to locate the object using Unity3D APIs
		public virtual string ObjectName
		{
			get
			{
				// For example, a class named AudioManager gives "_AudioManager".
				return string.Format("_{0}", GetType().Name);
			}
		}
	}
}
