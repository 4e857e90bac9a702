using UnityEngine;

namespace LanleVan.Framework.DebugConsole
{
    /// <summary>
    /// Stores message-text and color in a <see cref="ConsoleMessage"/> instance.
    /// </summary>
    public class ConsoleMessage
    {
        /// <summary>
        /// message-text.
        /// </summary>
        public string Text { get; protected set; }
        /// <summary>
        /// Color of the message-text in the console.
        /// </summary>
        public Color Color { get; protected set; }
        /// <summary>
        /// Creates a new <see cref="ConsoleMessage"/>.
        /// </summary>
        public ConsoleMessage(string txt, Color color)
        {
            Text = txt;
            Color = color;
        }
    }
}
