/*
 * Log output contract that takes a single message string per call.
 */
namespace LanleVan.Framework.Log
{
    public interface ILogHandler
    {
        void Log(string msg);
    }
}
