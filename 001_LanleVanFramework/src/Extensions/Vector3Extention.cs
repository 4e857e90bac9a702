using UnityEngine;
using System.Text;

namespace LanleVan.Framework.Extensions
{
    /// <summary>
    /// Global extensions for Vector3.
    /// </summary>
    public static class Vector3Extention
    {
        /// <summary>
        /// Returns a formatted string of the current vector.
        /// </summary>
        /// <param name="instance">The Vector3 instance object.</param>
        /// <param name="format">The format string to use.</param>
        /// <returns>A formatted string of the current vector using the specified format.</returns>
        public static string ToFormatString(this Vector3 instance, string format = "N3")
        {
            // With the default format this is "{0:N3}, {1:N3}, {2:N3}", with no parentheses. For
            // example, (1, 2, 3) gives "1.000, 2.000, 3.000". A format containing a brace breaks
            // the composite string.
            var sbFormat = new StringBuilder("{0:")
                .Append(format)
                .Append("}, {1:")
                .Append(format)
                .Append("}, {2:")
                .Append(format)
                .Append("}");
            var sb = new StringBuilder();
     
            sb.AppendFormat(sbFormat.ToString(), instance.x, instance.y, instance.z);
            return sb.ToString();
        }
    }
}
