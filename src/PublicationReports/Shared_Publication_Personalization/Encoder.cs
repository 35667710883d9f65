/*
 * Escapes strings for HTML text, JavaScript string literals, quoted property values, cookies and
 * URL query strings, and decodes the cookie form. The static constructor fills the shared
 * dontNeedEncoding table once, before any method runs. The cookie and URL encoders all go through
 * EncodeWeb or EncodeWebNew, which read that table. The URL variants first turn the text into
 * UTF-8 bytes, so non-ASCII text becomes a run of %XX escapes.
 */
using System;
using System.Text;
using System.Collections;

using BusinessObjects.Enterprise.Exception;


namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Publication_Personalization
{
	public class Encoder
	{
		/// <summary>
		/// One bit per char code from 0 to 255; a set bit means the char is copied as is (a space
		/// becomes '+') rather than percent-escaped.
		/// </summary>
		public static BitArray dontNeedEncoding;
		public static int caseDiff;
		static Encoder()
		{
			dontNeedEncoding = new BitArray(256);

			caseDiff = ('a'-'A');

			// a-z
			for (int i = 'a'; i <= 'z'; i++)
				dontNeedEncoding.Set(i, true);

			// A-Z
			for (int i = 'A'; i <= 'Z'; i++)
				dontNeedEncoding.Set(i, true);

			// 0-9
			for (int i = '0'; i <= '9'; i++)
				dontNeedEncoding.Set(i, true);

			dontNeedEncoding.Set(' ', true);
			dontNeedEncoding.Set('-', true);
			dontNeedEncoding.Set('_', true);
			dontNeedEncoding.Set('.', true);
			dontNeedEncoding.Set('*', true);
		}

		public static string EncodeHTML(string val)
		{
			if (val == null)
				return null;

			char[] inSymbols = new char[val.Length];
			val.CopyTo(0,inSymbols,0, val.Length);

			StringBuilder retVal = new StringBuilder(inSymbols.Length + 50);

			for (int i = 0; i < inSymbols.Length; i ++)
			{
				// Only <, >, & and the double quote become entities; every other char, the
				// apostrophe included, passes through.
				switch (inSymbols[i])
				{
					case '<' :
						retVal.Append("&lt;");
						break;
					case '>' :
						retVal.Append("&gt;");
						break;
					case '&' :
						retVal.Append("&amp;");
						break;
					case '"' :
						retVal.Append("&quot;");
						break;
					default:
						retVal.Append(inSymbols[i]);
						break;
				}
			}
			return retVal.ToString();
		}



		public static string EncodeJS(string val)
		{
			if (val == null)
				return null;

			char[] inSymbols = new char[val.Length];
			val.CopyTo(0,inSymbols,0, val.Length);

			StringBuilder retVal = new StringBuilder(inSymbols.Length + 50);

			for (int i = 0; i < inSymbols.Length; i ++)
			{
				switch (inSymbols[i])
				{
					// A lone CR or a CRLF pair becomes a single \n escape; skipping the LF keeps
					// Windows line breaks from doubling.
					case '\r':
						retVal.Append("\\n");
						if (i < inSymbols.Length - 1 && inSymbols[i+1] == '\n')
							i ++;
						break;
					case '\n':
						retVal.Append("\\n");
						break;
					// Backslashes and apostrophes are left out of the output, while a double quote
					// gets a backslash in front.
					case '\\':
						break;
					case '\'':
						break;
					case '"':
						retVal.Append('\\');
						retVal.Append(inSymbols[i]);
						break;
					default:
						retVal.Append(inSymbols[i]);
						break;
				}
			}
			return retVal.ToString();
		}

		public static string QuoteObjectProp(string val)
		{

			string retVal = val;
			// The text is split on apostrophes and rejoined with doubled apostrophes, then wrapped
			// in single quotes: it's gives it''s, returned as 'it''s'. There is no null check, so
			// null input throws.
			string[] st = val.Split('\'');

			bool first = true;
			for (int i = 0; i < st.Length; i++)
			{
				if (!first)
					retVal = retVal+"''"+st[i];
				else
				{
					first = false;
					retVal = st[i];
				}
			}
			retVal = "'"+retVal+"'";

			return retVal;
		}

		/// <summary>
		/// Encodes the string to be used in cookie
		/// </summary>
		public static string EncodeCookie(string s)
		{
			if (s == null)
				return null;
			// Chars go to EncodeWeb without a UTF-8 step, so a char above 255 becomes a %uXXXX
			// escape.
			return EncodeWeb(s.ToCharArray());
		}

		/// <summary>
		/// Encodes the string to be used in query string of the URL. Spaces are replaced with '+'.
		/// </summary>
		public static string EncodeURL(string s)
		{
			if (s == null)
				return null;

			char[] chars;
			try
			{
				// Each UTF-8 byte becomes one char from 0 to 255, so é (C3 A9) is written as
				// %C3%A9. If encoding throws, the raw chars are used instead.
				byte[] encoded = Encoding.UTF8.GetBytes(s);
				chars = new char[encoded.Length];

				for (int i = encoded.Length - 1; i >= 0; i--)
					chars[i] = (char)(encoded[i] & 0xFF);
			}
			catch (System.Exception /*e*/)
			{
				chars = s.ToCharArray();
			}
			return EncodeWeb(chars);
		}

		private static string EncodeWeb(char[] s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				int c = s[i];
				if (c < 256 && dontNeedEncoding.Get(c))
				{
					if (c == ' ')
						c = '+';
					sb.Append((char)c);
				}
				else
				{
					sb.Append('%');
					int width = 1;
					// width is the index of the top nibble: 1 gives two hex digits (%XX), 3 gives
					// four (%uXXXX).
					if (c > 255)
					{
						width = 3;
						sb.Append('u');
					}
					for (int shift = width; shift >= 0; shift--)
					{
						// The nibble plus '0' (48) is a digit; values 10–15 land above '9' (57),
						// and adding 7 moves them to 'A'–'F'. For '/' (0x2F) this gives 2, then
						// 63+7=70 'F', so %2F.
						int digit = ((c & (15 << (shift * 4))) >> (shift * 4)) + 0x30;
						if (digit > 57)
							digit += 7;
						sb.Append((char)digit);
					}
				}
			}
			return sb.ToString();
		}

		public static string EncodeURLNew(string s)
		{
			if (s == null)
				return null;

			char[] chars;
			try
			{
				byte[] encoded = Encoding.UTF8.GetBytes(s);
				chars = new char[encoded.Length];

				for(int i = encoded.Length - 1; i >= 0; i--)
					chars[i] = (char) (encoded[i] & 0xFF);
			}
			catch (System.Exception /*e*/)
			{
				chars = s.ToCharArray();
			}

			return EncodeWebNew(chars);
		}

		private static string EncodeWebNew(char[] s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for(int i = 0 ; i < s.Length; i++)
			{
				int c = s[i];
				if(dontNeedEncoding.Get(c))
				{
					if (c == ' ')
						c = '+';
					sb.Append((char)c);
				}
				else
				{
					sb.Append('%');
					int width = 1;
					if (c > 255)
					{
						width = 3;
						sb.Append('u');
					}
					for (int shift = width; shift >= 0; shift--)
					{
						int digit = ((c & (15 << (shift * 4))) >> (shift * 4)) + 0x30;
						if (digit > 57)
							digit += 7;
						sb.Append((char)digit);
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Given an URL of a Cookie encoded with EncodeCookie (instide a Cookie), returns the plain text.
		/// </summary>
		public static string DecodeCookie(string s)
		{
			if (s == null)
				return null;

			StringBuilder retVal = new StringBuilder();
			for (int i = 0; i < s.Length; i ++)
			{
				char c = s[i];
				switch (c)
				{
					case '+' :
					{
						retVal.Append(" ");
						break;
					}
					case '%':
					{
						// %u takes four hex digits and %XX takes two, and i skips the digits it
						// read: %41 yields 'A' and i moves on by 2.
						try
						{
							// have unicode
							if (s[i+1] == 'u')
							{
								retVal.Append((char)(int.Parse(s.Substring(i+2, 4), System.Globalization.NumberStyles.HexNumber)));
								i += 5;
							}
							else
							{
								retVal.Append((char)(int.Parse(s.Substring(i+1, 2), System.Globalization.NumberStyles.HexNumber)));
								i += 2;
							}
						}
						catch (System.Exception /*e*/)
						{
							// A cut-off escape or non-hex digits make Substring or int.Parse fail,
							// and that failure comes out as InvalidArgumentException.
							throw new SDKException.InvalidArgumentException();
						}
						break;
					}
					default :
					{
						retVal.Append(c);
						break;
					}
				}
			}
			return retVal.ToString();
		}
	}
}
