// Stand-in for the BusinessObjects Enterprise platform: conversions of the CE library that the format beans use.
using System;

namespace BusinessObjects.CELIB.Conversion
{
	/// <summary>Base64 encoding of bytes, for beans written into a string.</summary>
	public class EncodeUtils
	{
		public static string base64Encode(byte[] data) { return Convert.ToBase64String(data ?? new byte[0]); }

		public static byte[] base64Decode(string text) { return Convert.FromBase64String(text ?? ""); }
	}
}
