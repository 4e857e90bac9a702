/*
 * Turns a byte count into text in bytes, KB, MB or GB, choosing the largest 1024-based unit the
 * value reaches.
 */
namespace LanleVan.Framework.Utility
{
    /// <summary>
    /// Formats byte sizes on to a human readable string.
    /// </summary>
    public static class DataSizeFormatter 
    {
        public const int Gigabyte = 1073741824;
        public const int Megabyte = 1048576;
        public const short Kilobyte = 1024;

        public static string FormatBytes(long bytes)
        {
            if (bytes < Kilobyte)            
                return string.Format("{0} bytes", bytes);
            
            if (bytes >= Kilobyte && bytes < Megabyte)
            {
                double kb = bytes / (double)Kilobyte;
                // The format 0.0# always keeps one decimal and adds a second only if it is
                // nonzero: 1536 bytes gives 1.5 KB, and 1100 gives 1.07 KB.
                return string.Format("{0:0.0#} KB", kb);
            }

            if (bytes >= Megabyte && bytes < Gigabyte)
            {
                double mb = bytes / (double)Megabyte;
                return string.Format("{0:0.0#} MB", mb);
            }

            // There is no larger unit, so 2 TB comes out as 2048.0 GB.
            double gb = bytes / (double)Gigabyte;
            return string.Format("{0:0.0#} GB", gb);
        }
    }
}
