/*
 * A string-keyed event bus that invokes listeners synchronously. Each event name maps to a
 * three-slot delegate array indexed by argument count (0, 1 or 2). Accept combines a handler into
 * a slot, Ignore removes it, and Send casts the slot to the matching Action type and invokes it.
 * Accept and Send must use the same type arguments for an event and argument count, or the cast
 * fails and is rethrown wrapped in a general Exception. Slots are created lazily on any access,
 * including Send, and Print lists every live listener.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanleVan.Framework.Extensions;
using LanleVan.Framework.Log;

namespace LanleVan.Framework.Messenger
{
	public static class Messenger 
	{
		/// <summary>
		/// These constants double as slot indices, and CallbackTypeSize is the array length.
		/// </summary>
		private const int NoArguments = 0;
		private const int OneArgument = 1;
		private const int TwoArguments = 2;
		private const int CallbackTypeSize = 3;
		
		/// <summary>
		/// Used only by Print, to warn about listeners whose MonoBehaviour has been destroyed.
		/// </summary>
		private static Notify Log = Notify.GetInstance(typeof(Messenger));
		
		/// <summary>
		/// Keys are never removed. Ignoring an event nulls its slots but keeps its entry.
		/// </summary>
		static Dictionary<string, System.Delegate[]> _eventDictionary = new Dictionary<string,Delegate[]>();
		
		// No Arguments
		//  Accept
		public static void Accept(string eventStr, Action handler)
		{
			try
			{
				System.Delegate d;
				GetDelegate(eventStr, NoArguments, out d);
				// Combine with an empty (null) slot returns the handler alone. Adding the same
				// handler twice makes it run twice per Send.
				SetDelegate(eventStr, NoArguments, (Action)Delegate.Combine((Action)d, handler));
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		// One Argument
		//  Accept
		public static void Accept<T>(string eventStr, Action<T> handler)
		{
			try
			{
				Delegate d;
				GetDelegate(eventStr, OneArgument, out d);
				// Fails the cast when the slot already holds another T; for example,
				// Accept<int>("Hit") followed by Accept<float>("Hit") throws.
				SetDelegate(eventStr, OneArgument, (Action<T>)Delegate.Combine((Action<T>)d, handler));
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		// Two Arguments
		//  Accept
		public static void Accept<T, U>(string eventStr, Action<T,U> handler)
		{
			try
			{
				Delegate d;
				GetDelegate(eventStr, TwoArguments, out d);
				SetDelegate(eventStr, TwoArguments, (Action<T,U>)Delegate.Combine((Action<T,U>)d, handler));
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		// No Arguments
		//  Ignore
		public static void Ignore(string eventStr, Action handler)
		{
			try
			{
				System.Delegate d;
				GetDelegate(eventStr, NoArguments, out d);
	
				// Null doesn't support the += or -= operators
				if (d != null)
				{
					// Delegate.Remove drops the last matching entry and leaves the slot unchanged
					// if the handler is absent. Removing the only handler leaves null.
					SetDelegate(eventStr, NoArguments, (Action)Delegate.Remove((Action)d, handler));
				}
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		// One Argument
		//  Ignore
		public static void Ignore<T>(string eventStr, Action<T> handler)
		{
			try
			{
				System.Delegate d;
				GetDelegate(eventStr, OneArgument, out d);
	
				// Null doesn't support the += or -= operators
				if (d != null)
				{
					SetDelegate(eventStr, OneArgument, (Action<T>)Delegate.Remove((Action<T>)d, handler));
				}
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		// Two Arguments
		//  Ignore
		public static void Ignore<T, U>(string eventStr, Action<T,U> handler)
		{
			try
			{
				System.Delegate d;
				GetDelegate(eventStr, TwoArguments, out d);
	
				// Null doesn't support the += or -= operators
				if (d != null)
				{
					SetDelegate(eventStr, TwoArguments, (Action<T, U>)Delegate.Remove((Action<T,U>)d, handler));
				}
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		/// <summary>
		/// Clears all three argument-count slots for the event, while its key stays in the
		/// dictionary.
		/// </summary>
		public static void Ignore(string eventStr)
		{
			try
			{
				for (int i=0; i<CallbackTypeSize; i++)
				{
					SetDelegate(eventStr, i, null);
				}
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
		}
		
		/// <summary>
		/// Only array elements change, not dictionary keys, so enumerating while clearing is
		/// allowed.
		/// </summary>
		public static void IgnoreAll()
		{
			foreach (KeyValuePair<string, Delegate[]> keyValuePair in _eventDictionary)
			{
				Ignore(keyValuePair.Key);
			}
		}
		
		// No Arguments
		//  Send
		public static void Send(string eventStr)
		{
			// Sending an unknown event creates an empty slot array for it and then does nothing.
			Action handler = null;
			
			try
			{
				System.Delegate d;
				GetDelegate(eventStr, NoArguments, out d);
				handler = (Action)d;
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
			
			if (handler != null) 
			{ 
				// Invoked outside the try, so a listener's exception propagates unwrapped and
				// skips the listeners after it in the chain.
				handler();
			}
		}
		
		// One Argument
		//  Send
		public static void Send<T>(string eventStr, T arg1)
		{
			Action<T> handler = null;
			
			try
			{
				Delegate d;
				GetDelegate(eventStr, OneArgument, out d);
				// Casting a null slot gives a null handler. A slot holding another T throws
				// InvalidCastException.
				handler = (Action<T>)d;
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
			
			if (handler != null) 
			{ 
				handler(arg1);
			}
		}
		
		// Two Arguments
		//  Send
		public static void Send<T, U>(string eventStr, T arg1, U arg2)
		{
			Action<T,U> handler = null;
			
			try
			{
				Delegate d;
				GetDelegate(eventStr, TwoArguments, out d);
				handler = (Action<T,U>)d;
			}
			catch(InvalidCastException e)
			{
				throw new Exception("Make sure your messenger accepts, sends and callback methods have matching argument types:", e);
			}
			catch(NullReferenceException e)
			{
				throw new Exception("There's a null delegate in messenger:", e);
			}
			
			if (handler != null) 
			{ 
				// Arguments are passed unchanged, in the order given.
				handler(arg1,arg2);
			}
		}
		
		/// <summary>
		/// Each non-empty slot gives one line such as "Hit (Args: 1, Listeners:2)", followed by one
		/// indented line per listener.
		/// </summary>
		public static string Print()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.AppendLine("");
			sb.AppendLine("------------------------------------------------------------------------------------------------------------------");
			sb.AppendLine("Messenger listener table");
			sb.AppendLine("------------------------------------------------------------------------------------------------------------------");
			
			bool isEmpty = true;
			// Loop through each event in messenger
			foreach(KeyValuePair<string, Delegate[]> delPair in _eventDictionary)
			{
				Delegate[] allDelegates = delPair.Value;
				for (int j=0; j<allDelegates.Length; j++)
				{
					Delegate del = allDelegates[j];
					if (del != null)
					{
						isEmpty = false;
						MulticastDelegate multiDel = (MulticastDelegate)del;
						// Expands a multicast chain so each subscribed method is listed
						// separately.
						Delegate[] all = multiDel.GetInvocationList();
						
						string userCalls = "";
						foreach(Delegate d in all)
						{
							try
							{
								// A destroyed MonoBehaviour still passes this test, and reading
								// its gameObject then throws MissingReferenceException, which the
								// catch handles.
								if (d.Target is MonoBehaviour)
								{
									MonoBehaviour monoBehaviour = (MonoBehaviour)d.Target;
									userCalls += string.Format("\n   - {0}.{1}(), GO: {2}", d.Target.GetType().Name, d.Method.Name, monoBehaviour.gameObject.GetNodePath());
								}
								else
								{
									// A static method has a null Target, so its declaring type is named.
									userCalls += string.Format("\n   - {0}.{1}()", (d.Target != null ? d.Target.GetType() : d.Method.DeclaringType).Name, d.Method.Name);
								}
							}
							catch(UnityEngine.MissingReferenceException)
							{
								userCalls += string.Format("\n   - {0}.{1}(), GO: NULL", d.Target.GetType().Name, d.Method.Name);
								Log.Warning("{0}.{1}() is still listening for the {2} event and it's been destroyed.", d.Target.GetType().Name, d.Method.Name, delPair.Key);
							}
							catch(InvalidCastException)
							{
								userCalls += string.Format("\n   - {0}.{1}()", d.Target.GetType().Name, d.Method.Name);
							}
						}
						
						// j is both the slot index and the argument count.
						string line = string.Format("{0} (Args: {1}, Listeners:{2}){3}  ", delPair.Key, j, all.Length, userCalls);
						sb.AppendLine(line);
					}
				}
			}
			
			if (isEmpty)
				sb.AppendLine("   - Empty");
						
			sb.AppendLine("------------------------------------------------------------------------------------------------------------------");
			return sb.ToString();
		}
		
		/// <summary>
		/// Even reads add the key, through GenerateDelegateArray.
		/// </summary>
		private static void GetDelegate(string eventStr, int argumentIndex, out System.Delegate d)
		{
			if (!_eventDictionary.ContainsKey(eventStr))
				GenerateDelegateArray(eventStr);
			
			d = _eventDictionary[eventStr][argumentIndex];
		}
		
		private static void GenerateDelegateArray(string eventStr)
		{
			Delegate[] callbackArray = new Delegate[CallbackTypeSize];
			for (int i=0; i<callbackArray.Length; i++)
				callbackArray[i] = null;
			
			_eventDictionary[eventStr] = callbackArray;
		}
		
		private static void SetDelegate(string eventStr, int argumentIndex, Delegate d)
		{
			if (!_eventDictionary.ContainsKey(eventStr))
				GenerateDelegateArray(eventStr);
			
			// Overwrites the whole chain in the slot, and null clears it.
			_eventDictionary[eventStr][argumentIndex] = d;
		}
	}
}
