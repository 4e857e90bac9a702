using System;

namespace LanleVan.Framework.Extensions
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// Rejects negative indices as well as those at or past Length.
		/// </summary>
		public static bool IsIndexInBounds(this Array array, int index)
		{
			return (index >= 0 && index < array.Length);
		}

		/// <summary>
		/// Slice the specified array based on start and end values, can also use negative idexing
		/// as usual. 
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		public static T[] Slice<T>( this T[] source, int start, int end )
		{
		     // Handles negative ends.
		     if ( end < 0 )
		     {
		         // End is exclusive. Example: with 10 elements, end -2 becomes 8, so Slice(2, -2)
		         // copies indices 2 to 7.
		         end = source.Length + end;
		     }

		     int len = end - start;

		     // Return new array.
		     T[] res = new T[ len ];
		     for ( int i = 0; i < len; i++ )
		     {
		         res[ i ] = source[ i + start ];
		     }
		     return res;
		}
	}
}
