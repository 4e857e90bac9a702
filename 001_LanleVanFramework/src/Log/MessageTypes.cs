/*
 * Log severities stored in a byte, ordered Debug, Info, Warning, Error.
 */
namespace LanleVan.Framework.Log
{
    public enum MessageTypes : byte
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
