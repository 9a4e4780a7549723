using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JavaBytecodeEditor.ClassFileNS {
  /// <summary>
  /// Contains various extension helpers
  /// </summary>
  public static class Helpers {
    /// <summary>
    /// Reads bytes as much as requested from BinaryReader
    /// </summary>
    /// <param name="str">Reader</param>
    /// <param name="buf">Buffer for reading data</param>
    /// <param name="start">Position in buffer</param>
    /// <param name="count">Number of bytes required</param>
    /// <exception cref="System.IO.EndOfStreamException"></exception>
    public static void ReadFull(this BinaryReader str, byte[] buf, int start, int count) {
      // BinaryReader.Read may return fewer bytes than asked for, so the loop keeps reading until
      // count bytes have arrived; a zero return means the stream ended first.
      var tmp = 0;
      while (tmp < count) {
        // if previous Read is unsuccessful
        var i = str.Read(buf, start + tmp, count - tmp);

        // then its stream end
        if (i == 0) throw new EndOfStreamException();
        tmp += i;
      }
    }

    /// <summary>
    /// Reads bytes until the buffer is full
    /// </summary>
    /// <param name="str">Reader</param>
    /// <param name="buf">Buffer for reading data</param>
    public static void ReadFull(this BinaryReader str, byte[] buf) {
      // Fills the whole buffer from index zero; an empty buffer returns at once without reading.
      ReadFull(str, buf, 0, buf.Length);
    }

    /// <summary>
    /// Reads fixed amount of bytes from reader
    /// </summary>
    /// <param name="str">Reader</param>
    /// <param name="count">Number of bytes required</param>
    /// <exception cref="System.IO.EndOfStreamException"></exception>
    public static byte[] ReadFull(this BinaryReader str, int count) {
      // A count of zero gives an empty array and reads nothing; a negative count throws from the
      // array allocation.
      var ret = new byte[count];
      ReadFull(str, ret, 0, count);
      return ret;
    }

    /// <summary>
    /// Swaps endian of 64-bit unsigned integer 
    /// </summary>
    /// <param name="v">Value whose endian is to be swapped</param>
    /// <returns>value with endian swapped</returns>
    public static ulong SwapEndian(this ulong v) {
      // Each byte is moved to its mirror position, e.g. 0x0102030405060708 becomes
      // 0x0807060504030201.
      return ((v >> 56) & 0x00000000000000FFUL)
             | ((v >> 40) & 0x000000000000FF00UL)
             | ((v >> 24) & 0x0000000000FF0000UL)
             | ((v >> 8) & 0x00000000FF000000UL)
             | ((v << 8) & 0x000000FF00000000UL)
             | ((v << 24) & 0x0000FF0000000000UL)
             | ((v << 40) & 0x00FF000000000000UL)
             | ((v << 56) & 0xFF00000000000000UL);
    }

    /// <summary>
    /// Swaps endian of 32-bit unsigned integer
    /// </summary>
    /// <param name="v">Value whose endian is to be swapped</param>
    /// <returns>value with endian swapped</returns>
    public static uint SwapEndian(this uint v) {
      // Example: 0x11223344 becomes 0x44332211.
      return ((v >> 24) & 0x000000FF)
             | ((v >> 8) & 0x0000FF00)
             | ((v << 8) & 0x00FF0000)
             | ((v << 24) & 0xFF000000);
    }

    /// <summary>
    /// Swaps endian of 16-bit unsigned integer
    /// </summary>
    /// <param name="v">Value whose endian is to be swapped</param>
    /// <returns>value with endian swapped</returns>
    public static ushort SwapEndian(this ushort v) {
      // The shifts are done in int, so the result is masked and cast back to 16 bits; 0x1234
      // becomes 0x3412.
      return unchecked((ushort)(((v >> 8) & 0x00FF)
             | ((v << 8) & 0xFF00)));
    }

    /// <summary>
    /// Reverses an array
    /// </summary>
    /// <typeparam name="T">Type of elements of the array</typeparam>
    /// <param name="v">Array to be reversed</param>
    /// <param name="start">start index</param>
    /// <param name="length">Number of elements to be reversed</param>
    /// <returns>Reversed array</returns>
    public static T[] Reverse<T>(this T[] v, int start, int length) {
      // Only the first half is walked, swapping each element with its mirror; for an odd length
      // the middle element stays in place.
      for (var i = 0; i < (length / 2); ++i) {
        var t = v[start + i];
        // neglecting middle element if length is odd, as it doesn't needs to be swaped
        v[start + i] = v[start + length - i - 1];
        // The array is changed in place and the same instance is returned, so callers may ignore
        // the return value.
        v[start + length - i - 1] = t;
      }
      return v;
    }

    /// <summary>
    /// Reverse an array completely
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="v">Array to be reversed</param>
    /// <returns>Reversed array</returns>
    public static T[] Reverse<T>(this T[] v) {
      // Extension call with explicit arguments; this overload is chosen over Enumerable.Reverse,
      // which would not touch the array.
      return Reverse<T>(v, 0, v.Length);
    }

    /// <summary>
    /// Clone and reverse the array 
    /// </summary>
    /// <typeparam name="T">Type of elements of array</typeparam>
    /// <param name="v">Array to be copied and reversed</param>
    /// <returns>Reversed Array</returns>
    public static T[] ReverseClone<T>(this T[] v) {
      // Leaves the input untouched, unlike Reverse, which swaps in place.
      var t = new T[v.Length];
      for (var i = 0; i < v.Length; ++i) {
        t[i] = v[v.Length - 1 - i];
      }
      return t;
    }

    /// <summary>
    /// Reads BigEndian encoded int16 from reader
    /// </summary>
    /// <param name="rdr">Reader stream</param>
    /// <returns>Decoded int16</returns>
    public static ushort ReadU16BE(this BinaryReader rdr) {
      // BinaryReader reads little-endian, so the value is swapped to get the big-endian number;
      // this assumes a little-endian host.
      return SwapEndian(rdr.ReadUInt16());
    }

    /// <summary>
    /// Read BigEndian encoded int32 from reader
    /// </summary>
    /// <param name="rdr">reader stream</param>
    /// <returns>Decoded int32</returns>
    public static int ReadS32BE(this BinaryReader rdr) {
      // The bits are swapped as unsigned and then reinterpreted, so 0xFFFFFFFF in the file gives
      // -1.
      return Signed(SwapEndian(rdr.ReadUInt32()));
    }

    /// <summary>
    /// Read BigEndian encoded int64 from reader
    /// </summary>
    /// <param name="rdr">reader stream</param>
    /// <returns>Decoded int64</returns>
    public static long ReadS64BE(this BinaryReader rdr) {
      // Same as ReadS32BE, widened to 64 bits.
      return Signed(SwapEndian(rdr.ReadUInt64()));
    }

    /// <summary>
    /// Read BigEndian encoded uint32 from reader
    /// </summary>
    /// <param name="rdr">reader stream</param>
    /// <returns>Decoded uint32</returns>
    public static uint ReadU32BE(this BinaryReader rdr) {
      // Like ReadU16BE, this swaps unconditionally after a little-endian read.
      return SwapEndian(rdr.ReadUInt32());
    }

    /// <summary>
    /// Read BigEndian encoded uint64 from reader
    /// </summary>
    /// <param name="rdr">reader stream</param>
    /// <returns>Decoded uint64</returns>
    public static ulong ReadU64BE(this BinaryReader rdr) {
      return SwapEndian(rdr.ReadUInt64());
    }

    /// <summary>
    /// Read BigEndian encoded float from reader
    /// </summary>
    /// <param name="rdr">reader stream</param>
    /// <returns>Decoded float</returns>
    public static float ReadSingleBE(this BinaryReader rdr) {
      // Floats go through raw bytes because there is no integer swap path for them; the bytes are
      // reversed only on little-endian hosts.
      var t = rdr.ReadFull(4);
      // Reverse works in place on t, so the unused return value is fine.
      if (BitConverter.IsLittleEndian) t.Reverse();
      return BitConverter.ToSingle(t, 0);
    }

    /// <summary>
    /// Read BigEndian encoded double from reader
    /// </summary>
    /// <param name="rdr">reader stream</param>
    /// <returns>Decoded double</returns>
    public static double ReadDoubleBE(this BinaryReader rdr) {
      var t = rdr.ReadFull(8);
      if (BitConverter.IsLittleEndian) t.Reverse();
      return BitConverter.ToDouble(t, 0);
    }

    /// <summary>
    /// Reads JavaString encoded data from reader
    /// </summary>
    /// <param name="rdr">reader</param>
    /// <returns>Decoded string</returns>
    public static string ReadJString(this BinaryReader rdr) {
      // The two-byte big-endian length counts bytes, not characters; the bytes are then decoded as
      // Java's modified UTF-8, where one, two or three bytes give one UTF-16 unit (so C0 80 is a
      // null character, and a supplementary character is two three-byte surrogates).
      var tmp = rdr.ReadFull(ReadU16BE(rdr));
      var ret = new System.Text.StringBuilder(tmp.Length);
      for (int i = 0; i < tmp.Length; i++) {
        int c = tmp[i];
        if (c >= 0xE0) c = (c & 0x0F) << 12 | (tmp[++i] & 0x3F) << 6 | tmp[++i] & 0x3F;
        else if (c >= 0xC0) c = (c & 0x1F) << 6 | tmp[++i] & 0x3F;
        ret.Append((char)c);
      }
      return ret.ToString();
    }

    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, long v) {
      // Goes through the unsigned conversion, so negative values are written in two's complement.
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, int v) {
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, ulong v) {
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, uint v) {
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, ushort v) {
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, float v) {
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes BE encoded value to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    public static void WriteBE(this BinaryWriter wr, double v) {
      wr.Write(ToBytesBE(v));
    }
    /// <summary>
    /// Writes Java Encoded string to stream
    /// </summary>
    /// <param name="wr">Stream</param>
    /// <param name="v">Value to be written</param>
    /// <exception cref="System.IO.InvalidDataException"></exception>
    public static void WriteJ(this BinaryWriter wr, string v) {
      // Writes the two-byte length prefix followed by the bytes; throws before writing anything if
      // the encoded string is too long.
      wr.Write(ToJBytes(v));
    }

    /// <summary>
    /// Converts uint16 to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this ushort v) {
      // Byte order is checked here, unlike the read helpers, so the output is big-endian on any
      // host.
      return BitConverter.GetBytes(BitConverter.IsLittleEndian ? SwapEndian(v) : v);
    }

    /// <summary>
    /// Converts uint32 to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this uint v) {
      return BitConverter.GetBytes(BitConverter.IsLittleEndian ? SwapEndian(v) : v);
    }

    /// <summary>
    /// Converts uint64 to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this ulong v) {
      return BitConverter.GetBytes(BitConverter.IsLittleEndian ? SwapEndian(v) : v);
    }

    /// <summary>
    /// Converts float to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this float v) {
      // BitConverter gives bytes in host order; reversing on little-endian hosts makes them
      // big-endian.
      var tmp = BitConverter.GetBytes(v);
      if (BitConverter.IsLittleEndian) tmp.Reverse();
      return tmp;
    }

    /// <summary>
    /// Converts double to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this double v) {
      var tmp = BitConverter.GetBytes(v);
      if (BitConverter.IsLittleEndian) tmp.Reverse();
      return tmp;
    }

    /// <summary>
    /// Converts string to java Encoded Byte Array
    /// </summary>
    /// <param name="v">String</param>
    /// <returns>Java Encoded Byte Array</returns>
    /// <exception cref="System.IO.InvalidDataException"></exception>
    public static byte[] ToJBytes(this string v) {
      // The length limit applies to the encoded byte count, which can be larger than the character
      // count for non-ASCII text. Each UTF-16 unit is written in Java's modified UTF-8: a null
      // character takes two bytes and each surrogate three.
      var tmp = v.SelectMany(c => c != 0 && c < 0x80 ? new[] { (byte)c }
        : c < 0x800 ? new[] { (byte)(0xC0 | c >> 6), (byte)(0x80 | c & 0x3F) }
        : new[] { (byte)(0xE0 | c >> 12), (byte)(0x80 | c >> 6 & 0x3F), (byte)(0x80 | c & 0x3F) }).ToArray();
      // The prefix is only 16 bits, so anything over 65535 bytes cannot be stored.
      if (tmp.Length > ushort.MaxValue) throw new InvalidDataException();
      // Two extra bytes hold the big-endian length, e.g. "abc" becomes 00 03 61 62 63.
      var ret = new byte[tmp.Length + 2];
      Array.Copy(((ushort)tmp.Length).ToBytesBE(), ret, 2);
      Array.Copy(tmp, 0, ret, 2, tmp.Length);
      return ret;
    }

    /// <summary>
    /// Converts int32 to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this int v) {
      // Reinterprets the sign bits, so -1 is written as FF FF FF FF.
      return ToBytesBE(UnSigned(v));
    }

    /// <summary>
    /// Converts int64 to big endian encoded byte array
    /// </summary>
    /// <param name="v">Value to be converted</param>
    /// <returns>big endian encoded byte array</returns>
    public static byte[] ToBytesBE(this long v) {
      return ToBytesBE(UnSigned(v));
    }

    /// <summary>
    /// Converts Value To Big Endian, and Put it into array
    /// </summary>
    /// <param name="buff">Value to be converted</param>
    public static void PutBE(this byte[] buff, int off, uint val) {
      // Most significant byte first; 0x01020304 goes to off..off+3 as 01 02 03 04. Requires off+3
      // to be inside the buffer.
      buff[off] = unchecked((byte)((val >> 24) & 0xFF));
      buff[off + 1] = unchecked((byte)((val >> 16) & 0xFF));
      buff[off + 2] = unchecked((byte)((val >> 8) & 0xFF));
      buff[off + 3] = unchecked((byte)(val & 0xFF));
    }

    /// <summary>
    /// Converts Value To Big Endian, and Put it into array
    /// </summary>
    /// <param name="buff">Value to be converted</param>
    public static void PutBE(this byte[] buff, int off, ushort val) {
      // Writes two bytes at off and off+1, high byte first.
      buff[off] = unchecked((byte)((val >> 8) & 0xFF));
      buff[off + 1] = unchecked((byte)((val) & 0xFF));
    }

    /// <summary>
    /// Get unsigned value in Big Endian Order
    /// </summary>
    /// <param name="arr">array containing the value</param>
    /// <param name="i">starting position in array</param>
    /// <returns>decoded value</returns>
    public static ushort GetU16BE(this byte[] arr, int i) {
      // Bytes are promoted to int before shifting, so the result always fits in 16 bits and the
      // checked cast never throws.
      return checked((ushort)((arr[i] << 8) | (arr[i + 1])));
    }

    /// <summary>
    /// Get unsigned value in Big Endian Order
    /// </summary>
    /// <param name="arr">array containing the value</param>
    /// <param name="i">starting position in array</param>
    /// <returns>decoded value</returns>
    public static uint GetU32BE(this byte[] arr, int i) {
      // The first byte shifted by 24 can set the int sign bit; UnSigned turns it back into the
      // full unsigned value, e.g. 80 00 00 01 gives 0x80000001.
      return UnSigned(checked((arr[i] << 24) | (arr[i + 1] << 16) | (arr[i + 2] << 8) | (arr[i + 3])));
    }

    /// <summary>
    /// Casts to Signed Value
    /// </summary>
    /// <param name="v">unsigned value</param>
    /// <returns>signed value</returns>
    public static sbyte Signed(this byte v) {
      // Pure bit reinterpretation: 0xFF becomes -1 and no overflow check is done.
      return unchecked((sbyte)v);
    }

    /// <summary>
    /// Casts to Signed Value
    /// </summary>
    /// <param name="v">unsigned value</param>
    /// <returns>signed value</returns>
    public static short Signed(this ushort v) {
      return unchecked((short)v);
    }

    /// <summary>
    /// Casts to Signed Value
    /// </summary>
    /// <param name="v">unsigned value</param>
    /// <returns>signed value</returns>
    public static int Signed(this uint v) {
      return unchecked((int)v);
    }

    /// <summary>
    /// Casts to Signed Value
    /// </summary>
    /// <param name="v">unsigned value</param>
    /// <returns>signed value</returns>
    public static long Signed(this ulong v) {
      return unchecked((long)v);
    }

    /// <summary>
    /// Casts to UnSigned Value
    /// </summary>
    /// <param name="v">signed value</param>
    /// <returns>unsigned value</returns>
    public static byte UnSigned(this sbyte v) {
      return unchecked((byte)v);
    }

    /// <summary>
    /// Casts to UnSigned Value
    /// </summary>
    /// <param name="v">signed value</param>
    /// <returns>unsigned value</returns>
    public static ushort UnSigned(this short v) {
      return unchecked((ushort)v);
    }

    /// <summary>
    /// Casts to UnSigned Value
    /// </summary>
    /// <param name="v">signed value</param>
    /// <returns>unsigned value</returns>
    public static uint UnSigned(this int v) {
      // Bit reinterpretation: -1 becomes 0xFFFFFFFF.
      return unchecked((uint)v);
    }

    /// <summary>
    /// Casts to UnSigned Value
    /// </summary>
    /// <param name="v">signed value</param>
    /// <returns>unsigned value</returns>
    public static ulong UnSigned(this long v) {
      return unchecked((ulong)v);
    }

    /// <summary>
    /// Concatenate two or more arrays
    /// Silly Hack : http://stackoverflow.com/questions/415291/best-way-to-combine-two-or-more-byte-arrays-in-c-sharp
    /// </summary>
    /// <param name="first">first array</param>
    /// <param name="more">more arrays</param>
    /// <returns>the concatenated array</returns>
    public static T[] Concat<T>(this T[] first, params T[][] more) {
      // Throws if first, more or any element of more is null; a checked add guards the total
      // length against overflow.
      int len = more.Sum(arr => arr.Length);
      len = checked(len + first.Length);
      T[] res = new T[len];
      Array.Copy(first, res, first.Length);
      // i tracks the write position, starting right after the copy of first.
      for (int i = first.Length, j = 0; j < more.Length; ++j) {
        Array.Copy(more[j], 0, res, i, more[j].Length);
        i = checked(i + more[j].Length);
      }
      return res;
    }

    /// <summary>
    /// Collapses Sequences of Sequences into one.
    /// </summary>
    /// <typeparam name="T">Type of elements</typeparam>
    /// <param name="input">input sequence</param>
    /// <returns>collapsed sequence</returns>
    public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> input) {
      // Lazy: inner sequences are enumerated only as the result is consumed.
      foreach (var i in input)
        foreach (var j in i)
          yield return j;
      yield break;
    }
  }
}
