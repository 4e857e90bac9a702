using System;
using System.Linq;
using System.Text;
namespace LanleVan.Framework.Utility
{
	public static class StringUtil
	{
		/// <summary>
		/// Process a payload string with a search string, possibly with wildcards.
		/// Returns true if there is a match.
		/// </summary>
		/// <param name="pattern"></param>
		/// <param name="input"></param>
		/// <returns></returns>
		public static bool MatchWildcardString(string pattern, string input)
		{
		    if (String.Compare(pattern, input) == 0) return true;
		    else if (String.IsNullOrEmpty(input)) return (String.IsNullOrEmpty(pattern.Trim(new char[] { '*' })));
		    else if (pattern.Length == 0) return false;
		    else if (pattern[0] == '*')
		    {
		        if (MatchWildcardString(pattern.Substring(1), input)) return true;
		        else return MatchWildcardString(pattern, input.Substring(1));
		    }
		    else if (pattern[(pattern.Length - 1)] == '*')
		    {
		        if (MatchWildcardString(pattern.Substring(0, (pattern.Length - 1)), input)) return true;
		        else return MatchWildcardString(pattern, input.Substring(0, (input.Length - 1)));
		    }
		    else if (pattern[0] == input[0]) return MatchWildcardString(pattern.Substring(1), input.Substring(1));
		    else return false;
		} // end MatchWildcardString() method

		/// <summary>
		/// Produces a pretty printed time.
		/// </summary>
		/// <returns>The print.</returns>
		/// <param name="timeSpan">Time span.</param>
		public static string PrettyPrint(TimeSpan timeSpan)
		{
			var sb = new StringBuilder();
			if (timeSpan.TotalSeconds < 1.0)
			{
				sb.Append("less than a second");
			}
			else
			{
				// Zero parts are skipped and milliseconds are dropped: 1 h 0 m 5.7 s prints "1h
				// 5s".
				if (timeSpan.Days > 0)
					sb.AppendFormat("{0}d ", timeSpan.Days);
				if (timeSpan.Hours > 0)
					sb.AppendFormat("{0}h ", timeSpan.Hours);
				if (timeSpan.Minutes > 0)
					sb.AppendFormat("{0}m ", timeSpan.Minutes);
				if (timeSpan.Seconds > 0)
					sb.AppendFormat("{0}s", timeSpan.Seconds);
			}
			
			return sb.ToString();
		} // end PrettyPrint() method
	}
}
