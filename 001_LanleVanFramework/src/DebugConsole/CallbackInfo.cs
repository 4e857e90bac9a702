using System;
using System.Reflection;

namespace LanleVan.Framework.DebugConsole
{
	/// <summary>
	/// Provides some useful information & methods for the single consol command callbacks.
	/// </summary>
	public class CallbackInfo
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="cbFunc">The callback function.</param>
		/// <exception cref="ArgumentNullException">The specified callback function must not be a NULL value!</exception>
		public CallbackInfo(Delegate cbFunc)
		{
			if (cbFunc == null)
				throw new ArgumentNullException("The specified callback function must not be a NULL value!");

			_callbackFunc = cbFunc;
			// Validity is settled once, here. An out parameter rejects the callback before
			// HasParameterArray and HasReturnValue are set, so both stay false for it.
			_isValidCallBack = ValidateCallback();
		}

		/// <summary>
		/// Invokes the provided callback.
		/// </summary>
		/// <param name="args">The arguments to pass to the command callback.</param>
		/// <returns>The return value specified by the command callback. NULL if callback has no return value.</returns>
		public object Invoke(params object[] args)
		{
			// args must match the parameter list, and a params parameter expects its values
			// already packed into one array. Exceptions thrown by the callback arrive wrapped in
			// TargetInvocationException.
			return _callbackFunc.DynamicInvoke(args);
		}

		/// <summary>
		/// Gets the parameters of the current callback function. (including parameter-array)
		/// </summary>
		/// <returns></returns>
		public ParameterInfo[] GetParameters()
		{
			return _callbackFunc.Method.GetParameters();
		}

		/// <summary>
		/// Returns true if the callback function has a return type.
		/// </summary>
		public bool HasReturnValue
		{
			get { return _hasReturnValue; }
		}

		/// <summary>
		/// Gets the description of the current callback function.
		/// </summary>
		/// <returns></returns>
		public string GetDescription()
		{
			// Reads the attribute from the method behind the delegate.
			CommandDescriptionAttribute cmdDescAttr = Attribute.GetCustomAttribute(_callbackFunc.Method, typeof(CommandDescriptionAttribute)) as CommandDescriptionAttribute;

			if (cmdDescAttr != null)
				return cmdDescAttr.Description;

			return string.Empty;
		}

		/// <summary>
		/// Returns true if the callbacks last parameter is a parameter-array.
		/// </summary>
		public bool HasParameterArray
		{
			get { return _hasParamArray; }
		}

		/// <summary>
		/// Returns true if the callback function is marked as a valid command.
		/// </summary>
		public bool IsValidCommand
		{
			get { return _isValidCallBack; }
		}

		/// <summary>
		/// Gets a string without spaces that represents the parameters of the 
		/// callback method as it would appear in the command line.
		/// </summary>
		/// <returns></returns>
		public override sealed string ToString()
		{
			// For example, Foo(int count, params string[] names) gives "<Int32>count <params
			// String[]>names".
			ParameterInfo[] parameters = GetParameters();

			string ret = string.Empty;

			foreach (ParameterInfo param in parameters)
			{
				bool isParamArray = Attribute.IsDefined(param, typeof(ParamArrayAttribute));

				if (!isParamArray)
					ret += string.Format("<{0}>{1} ", param.ParameterType.Name, param.Name);
				else
					ret += string.Format("<params {0}>{1} ", param.ParameterType.Name, param.Name);
			}

			return ret.Trim();
		}


		private bool ValidateCallback()
		{
			if (_callbackFunc.Method.IsAbstract || _callbackFunc.Method.IsConstructor)
				return false;

			ParameterInfo[] parameters = GetParameters();

			// out parameters are not allowed for command callbacks
			foreach (ParameterInfo p in parameters)
				if (p.IsOut)
					return false;

			if (parameters.Length >= 1)
				_hasParamArray |= Attribute.IsDefined(parameters[parameters.Length - 1], typeof(ParamArrayAttribute));

			_hasReturnValue = !_callbackFunc.Method.ReturnType.Equals(typeof(void));

			return true;
		}

		private Delegate _callbackFunc;
		private bool _isValidCallBack;
		private bool _hasParamArray;
		private bool _hasReturnValue;
	}
}
