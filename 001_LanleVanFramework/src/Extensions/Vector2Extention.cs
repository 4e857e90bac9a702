using UnityEngine;
using System.Text;

namespace LanleVan.Framework.Extensions
{
    /// <summary>
    /// Global extensions for Vector2.
    /// </summary>
    public static class Vector2Extention
    {
        /// <summary>
        /// Returns a formatted string of the current vector.
        /// </summary>
        /// <param name="instance">The Vector2 instance object.</param>
        /// <param name="format">The format string to use.</param>
        /// <returns>A formatted string of the current vector using the specified format.</returns>
        public static string ToFormatString(this Vector2 instance, string format = "N3")
        {
            // With the default format this is "( {0:N3}, {1:N3} )". For example, (1.5, -2) gives
            // "( 1.500, -2.000 )", using the current culture's separators. Unlike the Vector3 and
            // Vector4 versions, the output has parentheses.
            var sbFormat = new StringBuilder("( {0:").Append(format).Append("}, {1:").Append(format).Append("} )");
            var sb = new StringBuilder();
     
            sb.AppendFormat(sbFormat.ToString(), instance.x, instance.y);
            return sb.ToString();
        }
    }
}
