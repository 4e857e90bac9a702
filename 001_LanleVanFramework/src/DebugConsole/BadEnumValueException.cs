/*
 * Builds the message for an enum name that the target type does not define, quoting the received
 * text and listing every name of that enum, comma separated, inside brackets.
 */
using System;

namespace LanleVan.Framework.DebugConsole
{
	class BadEnumValueException : Exception
	{
		private string _message;

		public BadEnumValueException(Type targetType, string receivedName)
		{
			string[] enumNames = Enum.GetNames(targetType);

			_message = string.Format("Enum type does not contain an value named \"{0}\". \nAcceptable values are: [", receivedName);

			for (int i = 0; i < enumNames.Length; ++i)
			{
				_message += enumNames[i];

				if ((i + 1) < enumNames.Length)
					_message += ",";
			}

			_message += "]";
		}

		public override sealed string Message { get { return _message; } }
	}
}
