/*
 * Static helpers that turn objects into JSON text with JsonFx and back, either as strings or
 * through files. Save writes pretty-printed JSON, creating the target directory first. Open reads
 * a file back and can first write a default instance when the file is missing.
 */
using UnityEngine;
using System.IO;
using JsonFx.Json;

namespace LanleVan.Framework.IO
{
	public class JSONSerializationHelper
	{
		public static void Save<T>(string filename, T instance)
		{
			string directoryName = Path.GetDirectoryName(filename);
			// Path.GetDirectoryName returns an empty string for a bare filename, so no directory
			// is created in that case.
			if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
				Directory.CreateDirectory(directoryName);
		
			StringWriter writer = new StringWriter();

			JsonWriterSettings settings = new JsonWriterSettings();
			settings.PrettyPrint = true;
		
			JsonWriter w = new JsonWriter(writer, settings);
			w.Write(instance);
			File.WriteAllText(filename, writer.ToString());
		}
	
		public static string ToJson<T>(T instance)
		{
			return toJson<T>(instance, false);
		}
	
		public static string ToJsonPretty<T>(T instance)
		{
			return toJson<T>(instance, true);
		}
	
		private static string toJson<T>(T instance, bool isPretty)
		{
			JsonWriterSettings settings = new JsonWriterSettings();
			settings.PrettyPrint = isPretty;
		
			using ( StringWriter writer = new StringWriter() )
			using ( JsonWriter w = new JsonWriter(writer, settings) )
			{
				w.Write(instance);
				return writer.ToString();
			}	
		}
	
		public static T Open<T>(string filename) where T : new()
		{
			return Open<T>(filename, false);
		}
		
		public static T Open<T>(string filename, bool createDefault) where T : new()
		{
			if ( createDefault )
			{
				if ( !File.Exists(filename) )
				{
					// For value types default(T) is non-null and is used as is; for reference
					// types it is null, so a new T() is saved instead.
					T t = default(T) != null ? default(T) : new T();
					Save(filename, t);
				}
			}
			
			// Without createDefault, a missing file makes StreamReader throw
			// FileNotFoundException.
			using ( TextReader reader = new StreamReader(filename) )
			{
				JsonReader r = new JsonReader(reader);
				return r.Deserialize<T>();
			}	
		}
	
		public static T Deserialize<T>(string text) where T : new()
		{
			JsonReader r = new JsonReader(text);
			return r.Deserialize<T>();
		}
	}
}
