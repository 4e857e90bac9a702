/*
 * Draws a row of tick images showing the ship, crew and empty shares of a fixed capacity.
 * Initialize builds CapBarCount child ticks, and UpdateBar gives each tick a sprite from the
 * counts, building the ticks first if needed. In the editor outside play mode, setting DoUpdate
 * rebuilds and repaints the bar once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleVan.OrionTrail.Inventory;
using LanleVan.OrionTrail.Game;
using LanleVan.Framework.Managers;
using LanleVan.Framework.Messenger;

namespace LanleVan.OrionTrail.UI
{
    [ExecuteInEditMode]
    public class StatBar : MonoBehaviour
    {
        public int ShipBarCount;
        public int CrewBarCount;
        public int CapBarCount;
        public float HorizontalOffset;
        public Vector3 StartPosition;
        public Sprite ShipBarTick;
        public Sprite CrewBarTick;
        public Sprite EmptyBarTick;
        public Vector2 tickSize = new Vector2(80, 80);
        List<Image> _barList;
        private bool _initialized = false;
        public bool DoUpdate = false;

        public void UpdateBar()
        {
            if (!_initialized)
                Initialize();

            // Ship and crew ticks together must fit the capacity. Otherwise the method logs and
            // returns, leaving the previous sprites.
            if(ShipBarCount + CrewBarCount > CapBarCount)
            {
                Debug.Log(string.Format("WHAT ARE YOU DOING!!! SHIP BAR COUNT {0} AND CREW BAR COUNT {1} ARE HIGHER THAN CAPBARCOUNT {2}", ShipBarCount, CrewBarCount, CapBarCount));
                return;
            }

            // Ship ticks come first, then crew, then empty. With CapBarCount 10, ShipBarCount 3
            // and CrewBarCount 4, ticks 0-2 get the ship sprite, 3-6 the crew sprite and 7-9 the
            // empty one.
            for (int i = 0; i < ShipBarCount; i++)
            {
                _barList[i].sprite = ShipBarTick;
            }
            for (int i = ShipBarCount; i < CrewBarCount + ShipBarCount; i++)
            {
                _barList[i].sprite = CrewBarTick;
            }
            for (int i = CrewBarCount + ShipBarCount; i < _barList.Count; i++)
            {
                _barList[i].sprite = EmptyBarTick;
            }
        }

        /// <summary>
        /// Builds CapBarCount ticks spaced HorizontalOffset apart, so tick i sits at x = i *
        /// HorizontalOffset; calling it again first destroys the ticks it built before.
        /// </summary>
        public void Initialize() {
            // DestroyImmediate is used because Destroy cannot be called in edit mode, where this
            // component also runs.
            if (_barList != null)
                foreach (Image old in _barList)
                    if (old != null)
                        DestroyImmediate(old.gameObject);
            _barList = new List<Image>();

            for (int i = 0; i < CapBarCount; i++)
            {
                GameObject tick = new GameObject("Tick_" + i);
                RectTransform tickRect = tick.AddComponent<RectTransform>();
                CanvasRenderer _renderer = tick.AddComponent<CanvasRenderer>();
                Image img = tick.AddComponent<Image>();
                img.sprite = EmptyBarTick;

                tickRect.sizeDelta = tickSize;
                tick.transform.SetParent(this.transform);
                tick.transform.position = this.transform.position;
                tick.transform.localPosition = Vector3.zero;
                Vector3 offSet = Vector3.zero;
                offSet.x = offSet.x + i * HorizontalOffset;
                tick.transform.localPosition = offSet;

                _barList.Add(img);
                // Set after localPosition, this decides the tick's final place. With
                // HorizontalOffset 90, tick 2 sits 180 units right of the anchor.
                tickRect.anchoredPosition = new Vector2(i * HorizontalOffset, 0);
            }

            _initialized = true;
        }


        public void Update()
        {
            if (Application.isEditor && !Application.isPlaying && DoUpdate)
            {
                // Clearing _initialized makes UpdateBar rebuild the ticks so changed counts or
                // sprites take effect. Resetting DoUpdate makes this run once per toggle.
                _initialized = false;
                UpdateBar();
                DoUpdate = false;

            }
        }
    }
}
