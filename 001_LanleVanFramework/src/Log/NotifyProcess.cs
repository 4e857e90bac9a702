/*
 * Bundles the log handlers, formatter and filters of one logging pipeline into a value type whose
 * constructor just stores the three references.
 */
namespace LanleVan.Framework.Log
{
	public struct NotifyProcess
	{
        public NotifyProcess(ILogHandler[] logHandlers, ILogFormatter logFormatter, ILogFilter[] logFilters)
        {
            _logHandlers = logHandlers;
            _logFormatter = logFormatter;
            _logFilters = logFilters;
        }

        public ILogHandler[] _logHandlers;
        public ILogFormatter _logFormatter;
        public ILogFilter[] _logFilters;
    }
}
