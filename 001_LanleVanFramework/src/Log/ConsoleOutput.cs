using System;

namespace LanleVan.Framework.Log
{
	/// <summary>
	/// LogConsole sends a text message to the console using default .NET methods
	/// </summary>
	public class ConsoleOutput : ILogHandler
	{
		public ConsoleOutput()
		{
		}

		public void Log(string msg)
		{
			Console.WriteLine(msg);
		}
	}
}
