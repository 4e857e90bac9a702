using System;
using System.IO;
using UnityEngine;

namespace LanleVan.Framework.AssetBundles
{
	public abstract class URL
	{
		public URL(string uri)
		{
			Parse(uri);
		}

		public string ResolvedAddress { get; protected set; }

		public string BaseAddress { get; protected set; }

		public string FileNameWithoutExtension { get; protected set; }

		protected virtual void Parse(string uri)
		{
			BaseAddress = uri;
			// Everything after the last separator and before the extension, e.g.
			// "maps/level1.unity3d" gives "level1".
			FileNameWithoutExtension = Path.GetFileNameWithoutExtension(uri);
		}
	}

	public class AssetURL : URL
	{
		public const string BUNDLE_EXT = ".unity3d";
		private static string _basePath;

		static AssetURL()
		{
			_basePath = Application.dataPath;
		}

		public AssetURL(string uri)
			: base(uri)
		{
		}

		//! Returns true if the Uri is not part of the build.
		public static bool IsRooted(string uri)
		{
			// Only these two schemes count as absolute; other addresses are resolved against the
			// data root.
			return uri.StartsWith("http://") || uri.StartsWith("file://");
		}

		public static void SetBasePath(string basePath)
		{
			_basePath = basePath;
		}

		public static string DataRoot
		{
			get
			{
				if (Application.isEditor)
					return GetEditorBasePath();
				else
					return _basePath;
			}
		}

		public static string GetEditorBasePath()
		{
			string buildType = LanleVan.Framework.Editor.AssemblyAttributes.GetBuildTypeName();
			string target = LanleVan.Framework.Editor.EditorHelpers.GetCurrentBuildTargetName();
			// Relative to the working directory; a relative base path is then combined under it
			// (an absolute one, such as the default data path, would replace it).
			string basePath = string.Format(@"..\..\build\{0}\{1}\", target, buildType);

			if (!string.IsNullOrEmpty(_basePath) && !Path.IsPathRooted(_basePath))
				basePath = Path.Combine(basePath, _basePath);

			var info = new DirectoryInfo(basePath);
			return info.FullName;
		}

		protected override void Parse(string uri)
		{
			base.Parse(uri);

			if (IsRooted(uri))
			{
				ResolvedAddress = uri;
			}
			else
			{
				// In the editor the full build path is used.
				string path;
				if (Application.isEditor)
				{
					path = GetEditorBasePath();
				}
				else
				{
					path = _basePath;
				}

				// Backslashes become forward slashes so the result is a valid file URL on every
				// platform.
				ResolvedAddress = "file://" + Path.Combine(path, uri).Replace('\\', '/');
			}
		}
	}
}
