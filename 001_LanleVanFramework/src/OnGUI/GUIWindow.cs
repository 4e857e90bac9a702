using System;
using UnityEngine;

namespace LanleVan.Framework.OnGUI
{
    /// <summary>
    /// A draggable GUI window with a collapse button and a close button. The owner draws the
    /// content through the draw callback, which is told whether the window is expanded and the
    /// area inside the frame.
    /// </summary>
    public class GUIWindow : MonoBehaviour
    {
        private const float COLLAPSED_HEIGHT = 64;
        private const float BUTTON_SIZE = 21;

        /// <summary>
        /// Scroll position kept for the owner's scroll view between frames.
        /// </summary>
        public Vector2 Scroll;

        private string _title;
        private Rect _windowRect;
        private float _expandedHeight;
        private bool _expanded = true;
        private Action<bool, Rect> _draw;
        private Action<bool> _onExpandChanged;
        private Action _onClose;

        public bool Expanded { get { return _expanded; } }

        /// <summary>
        /// onExpandChanged and onClose may be null; without onClose the close button does nothing.
        /// </summary>
        public void Init(string title, Rect windowRect, Action<bool, Rect> draw, Action<bool> onExpandChanged, Action onClose)
        {
            _title = title;
            _windowRect = windowRect;
            _expandedHeight = windowRect.height;
            _draw = draw;
            _onExpandChanged = onExpandChanged;
            _onClose = onClose;
        }

        private void OnGUI()
        {
            if (_draw == null)
                return;

            _windowRect = GUI.Window(GetInstanceID(), _windowRect, DrawWindow, _title);
        }

        private void DrawWindow(int id)
        {
            if (GUI.Button(new Rect(4, 2, BUTTON_SIZE, BUTTON_SIZE), _expanded ? "-" : "+"))
            {
                _expanded = !_expanded;
                _windowRect.height = _expanded ? _expandedHeight : COLLAPSED_HEIGHT;
                if (_onExpandChanged != null)
                    _onExpandChanged(_expanded);
            }

            if (GUI.Button(new Rect(_windowRect.width - 4 - BUTTON_SIZE, 2, BUTTON_SIZE, BUTTON_SIZE), "x") && _onClose != null)
                _onClose();

            _draw(_expanded, new Rect(4, BUTTON_SIZE + 4, _windowRect.width - 8, _windowRect.height - BUTTON_SIZE - 8));

            // Called last so the buttons above take clicks before dragging does.
            GUI.DragWindow();
        }
    }
}
