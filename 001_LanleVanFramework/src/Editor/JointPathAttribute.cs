/*
 * A PropertyAttribute with no data whose only role is to mark a field.
 */
using UnityEngine;

namespace LanleVan.Framework.Editor
{
    public class JointPathAttribute : PropertyAttribute
    {
        public JointPathAttribute()
        {
        }
    }
}
