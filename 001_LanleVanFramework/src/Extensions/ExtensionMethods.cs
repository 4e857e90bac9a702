using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace LanleVan.Framework.Extensions
{
    /// <summary>
    /// Global serialization extensions.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Creates a duplicate instance of a serializable object by using serialization.
        /// </summary>
        /// <typeparam name="T">The type the object to duplicate.</typeparam>
        /// <param name="source">The object to duplicate.</param>
        /// <returns>A new instance of an object that is a duplicate copy of the original.</returns>
        public static T DeepClone<T>(this T source)
        {
            // Every object in the graph must be marked Serializable, or Serialize throws. Unity
            // objects such as MonoBehaviour cannot be cloned this way.
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // The stream is rewound so that Deserialize reads from the start.
                stream.Position = 0;
                return (T) formatter.Deserialize(stream);
            }
        }
    }
}
