/*
 * Loads every TextAsset under a Resources folder, strips comments from each, and parses it as a
 * JSON object of string keys to string values. All files are merged into one Data dictionary.
 * StartDownload stores the callback and starts Load by name; Load does all its work in that call
 * and returns null instead of yielding. Errors from any file are logged and recorded in
 * ErrorDetected and ErrorMessage, but loading continues. In every case IsReady ends true and the
 * callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace LanleVan.Framework.Localization
{
	internal class LocalizationLoader : MonoBehaviour
	{

		#region Declarations

		private static LanleVan.Framework.Log.Notify Log = LanleVan.Framework.Log.Notify.GetInstance(typeof(LocalizationLoader));

		/// <summary>
		/// Invoked once by Load after every file has been processed, whether or not errors
		/// occurred.
		/// </summary>
		System.Action _downloadCompleteCallback;

		bool _errorDetected;
		public bool ErrorDetected
		{
			get { return _errorDetected; }
			protected set { _errorDetected = value; }
		}

		string _errorMessage;
		public string ErrorMessage
		{
			get { return _errorMessage; }
			protected set { _errorMessage = value; }
		}

		bool _isReady;
		public bool IsReady
		{
			get { return _isReady; }
			protected set { _isReady = value; }
		}

		IDictionary<string, object> _data;
		public IDictionary<string, object> Data
		{
			get { return _data; }
			protected set { _data = value; }
		}

		#endregion

		#region Main Methods

		void Awake()
		{
			IsReady = false;
			ErrorDetected = false;
			ErrorMessage = string.Empty;
		}

		#endregion

		#region Methods

		public void StartDownload(string folderName, System.Action downloadCompleteCallback)
		{
			_downloadCompleteCallback = downloadCompleteCallback;
			StartCoroutine("Load", folderName);
		}

		IEnumerator Load(string folderPath)
		{
			// A fresh dictionary per call, so a second StartDownload replaces rather than extends
			// earlier data.
			Data = new Dictionary<string, object>();

			UnityEngine.Object[] jsonFiles = Resources.LoadAll(folderPath, typeof(TextAsset));
			// An empty folder only flags an error; execution still reaches IsReady and the
			// callback.
			if (jsonFiles.Length == 0)
			{
				ErrorDetected = true;
				ErrorMessage = "Could not locate any files! (files.Length == 0)";
			}

			foreach (var jsonFile in jsonFiles)
			{
				var textAsset = jsonFile as TextAsset;
				var jsonText = textAsset.text;
				string jsonString = null;

				try
				{
					jsonString = StripOutComments(jsonText);

					var reader = new JsonReader(jsonString);

					var result = reader.Deserialize<Dictionary<string, string>>();
					foreach (var localizationKvp in result)
					{
						var key = localizationKvp.Key;
						var value = localizationKvp.Value;

						// A new key is stored; a repeat with an equal value is skipped; a
						// differing value keeps the first one and is reported. E.g. "ok" mapped to
						// "OK" in two files is silent, but "OK" then "Okay" warns and keeps "OK".
						if (!Data.ContainsKey(key))
						{
							Data[key] = value;
							continue;
						}

						// Compare values
						if (string.Equals((string)Data[key], value))
							continue;

						ErrorMessage = string.Format("Duplicate localization keys don't have the same value - Current: ({0},{1}), Existing: ({2},{3})",
															key, value, key, Data[key]);
						ErrorDetected = true;
						Log.Warning(ErrorMessage);
					}
				}
				catch (JsonDeserializationException ex)
				{
					int line, column;
					// Line and column come from the stripped text the reader saw, where the index
					// was taken; removed comments make the column approximate.
					ex.GetLineAndColumn(jsonString, out line, out column);
					Log.Warning("Error with Json deserialization (line {0}, column ~{1}) of file {2}", line, column, textAsset.name);
					Log.Warning(ex.Message);
					Log.Warning(ex.StackTrace);
					ErrorMessage = ex.ToString();
					ErrorDetected = true;
				}
				catch (Exception ex)
				{
					Log.Warning("Error loading Localization file {0}", textAsset.name);
					Log.Warning(ex.Message);
					Log.Warning(ex.StackTrace);
					ErrorMessage = ex.ToString();
					ErrorDetected = true;
				}
			}

			// Set before the callback so the callback can already read Data and the error state.
			IsReady = true;
			_downloadCompleteCallback();
			return null;
		}

		/// <summary>
		/// Same as Utility.StripOutComments, which does the work.
		/// </summary>
		public static string StripOutComments(string input)
		{
			return Utility.Utility.StripOutComments(input);
		}

		#endregion

	}
}
