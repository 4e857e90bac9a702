/*
 * Plain field holders shaped like a JSON logging configuration. A root object holds a Notify
 * section that lists named handler, formatter and filter builders, the processes that join them by
 * name, and a global level.
 */
using System.Collections.Generic;

namespace LanleVan.Framework.Log
{
	internal class NotifyJSONClassBuilder
	{
		public string Name = null;
		public string Class = null;
		public List<string> Parameters = null;
	}
	
	internal class NotifyJSONLogProcess
	{
		public List<string> LogHandlers = null;
		public string LogFormatter = null;
		public List<string> LogFilters = null;
		public string ReportLevel = null;
		/// <summary>
		/// Defaults to true, matching the shorter AddLogProcess overload.
		/// </summary>
		public bool Propigate = true;
	}
	
	internal class NotifyJSONHelper
	{
		public List<NotifyJSONClassBuilder> LogHandlers = null;
		public List<NotifyJSONClassBuilder> LogFormatters = null;
		public List<NotifyJSONClassBuilder> LogFilters = null;
		
		public List<NotifyJSONLogProcess> LogProcesses = null;
		public string GlobalNotifyLevel = null;
	}

	internal class NotifyJSONSuperHelper
	{
		public NotifyJSONHelper Notify = null;
	}
}
