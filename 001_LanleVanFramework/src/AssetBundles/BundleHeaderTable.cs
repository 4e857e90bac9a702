/*
 * Defines the header table stored inside an asset bundle, which lists each asset's GUID, exported
 * name hint and type name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVan.Framework.AssetBundles
{
	[Serializable]
	public class AssetTableEntry
	{
		public string AssetGuid;
		public string AssetHint;
		public string AssetType;
	}

	public class BundleHeaderTable : ScriptableObject
	{
		public List<AssetTableEntry> Assets = new List<AssetTableEntry>();
	}
}
