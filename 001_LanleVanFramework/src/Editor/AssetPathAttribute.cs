/*
 * A Unity PropertyAttribute that attaches options to a serialized field; the constructors only
 * fill the public fields for the drawer that reads them.
 */
using UnityEngine;


namespace LanleVan.Framework.Editor
{
    public class AssetPathAttribute : PropertyAttribute
    {
        public System.Type assetType;
        public bool resourcesRelative;
        public bool showFullPath;

        public bool saveAsGUID = false;

        /// <summary>
        /// Leaves assetType null and every flag false.
        /// </summary>
        public AssetPathAttribute()
        {
        }

        public AssetPathAttribute(System.Type assetType, bool resourcesRelative)
        {
            this.assetType = assetType;
            this.resourcesRelative = resourcesRelative;
            // Unlike the parameterless form, this one turns showFullPath on.
            showFullPath = true;
        }

        public AssetPathAttribute(System.Type assetType, bool resourcesRelative, bool showFullPath)
        {
            this.assetType = assetType;
            this.resourcesRelative = resourcesRelative;
            this.showFullPath = showFullPath;
        }
    }
}
