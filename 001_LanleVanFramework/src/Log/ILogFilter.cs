/*
 * Log filter contract; all four arguments are passed by ref, so a filter may rewrite them.
 */
namespace LanleVan.Framework.Log
{
    public interface ILogFilter
    {
        bool FilterMessage(ref string msg, ref string className,
                ref MessageTypes severity, ref bool generateTrace);
    }
}
