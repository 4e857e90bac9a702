using UnityEngine;
using System.Text;

namespace LanleVan.Framework.Extensions
{
    /// <summary>
    /// Global extensions for Vector4.
    /// </summary>
    public static class Vector4Extention
    {
        /// <summary>
        /// Returns a formatted string of the current vector.
        /// </summary>
        /// <param name="instance">The Vector4 instance object.</param>
        /// <param name="format">The format string to use.</param>
        /// <returns>A formatted string of the current vector using the specified format.</returns>
        public static string ToFormatString(this Vector4 instance, string format = "N3")
        {
            // With the default format this gives, for example, "0.500, 1.000, 1,234.000, 0.000"
            // for (0.5, 1, 1234, 0) under a culture that uses commas for thousands. N3 adds group
            // separators for large values.
            var sbFormat = new StringBuilder("{0:")
                .Append(format)
                .Append("}, {1:")
                .Append(format)
                .Append("}, {2:")
                .Append(format)
                .Append("}, {3:")
                .Append(format)
                .Append("}");
            var sb = new StringBuilder();
     
            sb.AppendFormat(sbFormat.ToString(), instance.x, instance.y, instance.z, instance.w);
            return sb.ToString();
        }
    }
}
