using System;
using UnityEngine;

namespace LanleVan.Framework.Utility
{
	/// <summary>
	/// Holds a 64-bit id as two 32-bit ints.
	/// </summary>
	[Serializable]
	public class SerializableLong
	{
		public int low; // Lower 32 bits
		public int high; // Upper 32 bits

		public ulong raw
		{
			get
			{
				// Casting low to uint stops its sign from spreading into the upper half: low = -1
				// gives 0xFFFFFFFF, not all ones.
				return (ulong)high << 32 | (uint)low;
			}
		}

		public static implicit operator ulong(SerializableLong id)
		{
			return id.raw;
		}

		public SerializableLong(ulong id)
		{
			low = (int)(id & 0xFFFFFFFF);
			// The upper 32 bits are kept as a signed int, and raw restores them unchanged.
			high = (int)(id >> 32);
		}
		
		public SerializableLong(int low, int high)
		{
			this.low = low;
			this.high = high;
		}
		
		public override string ToString()
		{
			return String.Format("0x{0:X}", raw);
		}
		
		public static SerializableLong None = new SerializableLong(0UL);
		
		/// <summary>
		/// Generates a unique ulong.
		/// </summary>
		/// <returns></returns>
		public static SerializableLong NewId()
		{
			Guid guid = Guid.NewGuid();
			// Only the first 8 of the GUID's 16 bytes are used.
			return new SerializableLong(BitConverter.ToUInt64(guid.ToByteArray(), 0));
		}

		#region Compare operators
		public static bool operator ==(SerializableLong a, SerializableLong b)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(a, b))
			{
				return true;
			}
			
			// If one is null, but not both, return false.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}
			
			// Return true if the fields match:
			return a.low == b.low && a.high == b.high;
		}

		public static bool operator !=(SerializableLong a, SerializableLong b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj as SerializableLong;
		}

		/// <summary>
		/// Hashes the combined value, so objects equal under == hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return raw.GetHashCode();
		}
		#endregion
	}
}
