/*
 * Two IIgnoreRegion shapes that report whether a screen point lies inside them: an axis-aligned
 * rectangle and a circle.
 */
using UnityEngine;

namespace LanleVan.Framework.InputManagement.InputListeners
{
    public class IgnoreRect : IIgnoreRegion
    {
        private Rect _rect;

        public IgnoreRect(Rect rect)
        {
            _rect = rect;
        }

        public bool PointIgnored(Vector2 point)
        {
            return _rect.Contains(point);
        }
    }

    public class IgnoreCircle : IIgnoreRegion
    {
        private Vector2 _center;
        private float _radius;

        public IgnoreCircle(Vector2 center, float radius)
        {
            _center = center;
            _radius = radius;
        }

        public bool PointIgnored(Vector2 point)
        {
            // Compares squared distance with squared radius, so no square root is needed; a point
            // exactly on the edge is not ignored, e.g. radius 2 at distance 2 gives 4 < 4, false.
            return (point - _center).sqrMagnitude < _radius * _radius;
        }
    }
}
