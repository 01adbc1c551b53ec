/*
 * Wraps a 16-byte array so a Guid can be built or inspected byte by byte. Guid values go in and
 * out through Guid.ToByteArray and the Guid(byte[]) constructor. The indexer and Get read or write
 * single bytes or byte ranges. Combine XORs another Guid into the bytes in place. Every index and
 * length is checked against GuidLength before the array is touched.
 */
using System;
using System.Runtime.InteropServices;
using Torvitec.Core;

namespace Torvitec.App.Core.Models
{
	public class GuidBuilder
	{
		public const int GuidLength = 16;
		/// <summary>
		/// Holds the caller's array itself, not a copy, so changes made through this builder and
		/// through that array are seen by both.
		/// </summary>
		private readonly byte[] _data;

		public GuidBuilder() : this(new byte[GuidLength])
		{
		}

		public GuidBuilder(in Guid value) : this(value.ToByteArray())
		{
		}

		public GuidBuilder(byte[] data)
		{
			Guard.NotNull(data, nameof(data));
			Guard.That<ArgumentException>(data.Length == GuidLength, $"Expected a byte array with exactly {GuidLength} entries", nameof(data));

			_data = data;
		}

		/// <summary>
		/// Builds a new Guid from the current bytes on every read, so it reflects any writes made
		/// since the last read.
		/// </summary>
		public Guid Value => new Guid(_data);

		public override string ToString() => Value.ToString();

		public byte this[in int index]
		{
			get
			{
				GuardIndex(index);
				return _data[index];
			}
			set
			{
				GuardIndex(index);
				_data[index] = value;
			}
		}

		public byte[] Get(in int index, in int length)
		{
			GuardIndex(index);
			Guard.InRange(length, nameof(length), 1, GuidLength, true, true);
			// Keeps the range inside the 16 bytes: Get(12, 4) copies bytes 12 to 15, while Get(13,
			// 4) throws because 13 + 4 > 16.
			Guard.That<ArgumentOutOfRangeException>(index + length <= GuidLength, "index", index, $"Start index exceeds valid range for given value. {index} + {length} > {GuidLength}");

			var result = new byte[length];
			Array.Copy(_data, index, result, 0, length);

			return result;
		}

		public unsafe T Get<T>(in int index) where T : struct
		{
			// Reads as many bytes as the marshalled size of T (4 for an int) starting at index,
			// then copies them into a T from the pinned buffer.
			var count = Marshal.SizeOf<T>();
			var data = Get(index, count);
			fixed (byte* pdata = data)
			{
				return Marshal.PtrToStructure<T>((IntPtr)pdata);
			}
		}

		/// <summary>
		/// Mutates this builder and returns it, so calls can be chained. XOR with the same Guid
		/// twice restores the original bytes.
		/// </summary>
		public GuidBuilder Combine(Guid value)
		{
			var id = value.ToByteArray();
			for (var i = 0; i < GuidLength; ++i)
			{
				_data[i] ^= id[i];
			}

			return this;
		}

		private static void GuardIndex(int index)
		{
			// Checks the index against the bounds 0 and GuidLength.
			Guard.InRange(index, nameof(index), 0, GuidLength, true, false);
		}
	}
}
