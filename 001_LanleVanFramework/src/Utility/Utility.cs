using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LanleVan.Framework.Utility
{
	/// <summary>
	/// A class that provides simple utility methods. These methods are not specific
	/// to any engine or platform. These would just be general purpose functions that are missing
	/// from a library someplace.
	/// </summary>
	public class Utility
	{
		/// <summary>
		/// Type.GetType does not accept C# keywords, so they are mapped to framework type names.
		/// </summary>
		private static Dictionary<string, string> builtInNamesToFullyQualifiedNames = new Dictionary<string, string> {
				{"bool", "System.Boolean"}, 
				{"byte" , "System.Byte"},
				{"sbyte" , "System.SByte"},
				{"char" , "System.Char"},
				{"decimal" , "System.Decimal"},
				{"double" , "System.Double"},
				{"float" , "System.Single"},
				{"int" , "System.Int32"},
				{"uint" , "System.UInt32"},
				{"long" , "System.Int64"},
				{"ulong" , "System.UInt64"},
				{"short" , "System.Int16"},
				{"ushort" , "System.UInt16"},
				{"string" , "System.String"}
			};

		public static object ConvertByTypeName(object value, string typeName)
		{
			// An unknown name makes GetType return null, and ChangeType then throws.
			return System.Convert.ChangeType(value, GetType(typeName));
		}

		/// <summary>
		/// Converts an IEnumerable<T> type to a List<T>
		/// </summary>
		/// <param name="collection"></param>
		/// <returns></returns>
		public static List<T> SafeListFromArrayConstructor<T>(IEnumerable<T> collection)
		{
			List<T> list = new List<T>();
			if (collection != null)
			{
				foreach (var item in collection)
				{
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// Gets a type by name, resolving built-in aliases such as "int".
		/// </summary>
		/// <param name="typeName"></param>
		/// <returns></returns>
		public static Type GetType(string typeName)
		{
			if (builtInNamesToFullyQualifiedNames.ContainsKey(typeName))
			{
				typeName = builtInNamesToFullyQualifiedNames[typeName];
			}
			// A name without an assembly qualifier is looked up only in the calling assembly and
			// mscorlib; other names return null.
			return Type.GetType(typeName);
		}

		public static string StripOutComments(string input)
		{
			string blockComments = @"/\*(.*?)\*/";
			string lineComments = @"//(.*?)(\r?\n|$)";
			// String literals are matched in the same pass, so comment markers inside them, as in
			// "a//b", are left alone.
			string strings = @"""((\\[^\n]|[^""\n])*)""";
			// Repeated quoted runs cover doubled quotes inside verbatim strings.
			string verbatimStrings = @"@(""[^""]*"")+";

			string noComments = Regex.Replace(input, blockComments + "|" + lineComments + "|" + strings + "|" + verbatimStrings,delegate(Match me) {
				// The line-comment pattern consumes the line break, so a newline is put back (none
				// for a comment on the last line); block comments are removed outright.
				if (me.Value.StartsWith("/*") || me.Value.StartsWith("//"))
					return me.Value.StartsWith("//") && me.Value.EndsWith("\n") ? System.Environment.NewLine : "";
				// Keep the literal strings
				else
					return me.Value;
			}, RegexOptions.Singleline);

			return noComments;
		}
	} // end Utility
}
