/*
 * Keeps one type of loaded item, reachable by ID through a dictionary and by position through a
 * list. Construction calls Reload, which empties or creates the dictionary and then lets the
 * subclass's Load fill both collections.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using LanleVan.Framework.Utility;
using LanleVan.Framework.Managers;

namespace LanleVan.OrionTrail.Inventory
{
    public abstract class BaseInventory<T> where T : InventoryItem
    {
        protected Dictionary<SerializableLong, T> _items = null;
        protected List<T> _masterList = null;

        public BaseInventory()
        {
            Reload();
        }

        protected abstract void Load();

        public virtual T GetItem(SerializableLong ID)
        {
            if (_items.ContainsKey(ID))
                return _items[ID];

            return null;
        }

        public virtual T GetItem(int index)
        {
            if(index < _masterList.Count)
            {
                return _masterList[index];
            }

            return null;
        }

        public virtual int MasterListCount()
        {
            return _masterList.Count;

        }

        /// <summary>
        /// Only the dictionary loses the item. The master list keeps it, so GetItem(index) and
        /// MasterListCount still see it until the next Reload.
        /// </summary>
        public virtual void RemoveItem(SerializableLong ID)
        {
            if (_items.ContainsKey(ID))
                _items.Remove(ID);
        }

        public virtual void Reload()
        {
            if (_items != null)
                _items.Clear();
            else
                _items = new Dictionary<SerializableLong, T>();

            Load();
        }
    }
}
