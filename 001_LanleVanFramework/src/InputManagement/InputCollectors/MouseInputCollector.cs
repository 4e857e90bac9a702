/*
 * Turns Unity mouse state into two touch-like tracked inputs each frame. The primary button drives
 * slot 0, and the middle button drives slot 1, placed 20 pixels right of the cursor. Each button
 * goes through Began, then Moved or Stationary, then Ended, like touch phases.
 */
using UnityEngine;

namespace LanleVan.Framework.InputManagement.InputCollectors
{
    public class MouseInputCollector : IInputCollector
    {
        /// <summary>
        /// Keeps the second input apart from the first, so holding both buttons gives two distinct
        /// positions.
        /// </summary>
        private static readonly Vector2 secondInputOffset = new Vector2(20, 0);

        public void CollectInput(ref TrackedInput[] inputs)
        {
            Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            if (Input.GetMouseButtonDown(0))
            {
                inputs[0].SetInput(0, TouchPhase.Began, pos);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                inputs[0].SetInput(0, TouchPhase.Ended, pos);
            }
            else if (Input.GetMouseButton(0))
            {
                // A squared distance over 1 means more than one pixel of travel; moving from
                // (100,100) to (101,100) gives exactly 1, so the phase stays Stationary.
                if (Vector2.SqrMagnitude(inputs[0].Position - pos) > 1f)
                {
                    inputs[0].SetInput(0, TouchPhase.Moved, pos);
                }
                else
                {
                    inputs[0].SetInput(0, TouchPhase.Stationary, pos);
                }
            }

            if (Input.GetMouseButtonDown(2))
            {
                inputs[1].SetInput(1, TouchPhase.Began, pos + secondInputOffset);
            }
            else if (Input.GetMouseButtonUp(2))
            {
                inputs[1].SetInput(1, TouchPhase.Ended, pos + secondInputOffset);
            }
            else if (Input.GetMouseButton(2))
            {
                if (Vector2.SqrMagnitude(inputs[1].Position - (pos + secondInputOffset)) > 1f)
                {
                    inputs[1].SetInput(1, TouchPhase.Moved, pos + secondInputOffset);
                }
                else
                {
                    inputs[1].SetInput(1, TouchPhase.Stationary, pos + secondInputOffset);
                }
            }
        }
    }
}
