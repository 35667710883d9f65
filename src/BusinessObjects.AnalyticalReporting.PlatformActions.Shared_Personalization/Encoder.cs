using System;
using System.Text;
using System.Collections;
using System.Web;
using System.Globalization;
using System.Resources;
namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
    {
	    public  class Encoder
	   {


		public static BitArray dontNeedEncoding;

		public static int caseDiff = ('a' - 'A');
		/// <summary>
		/// Marks the characters that EncodeWeb copies through unescaped: letters, digits, space and
		/// - _ . *
		/// </summary>
		static Encoder()
		{
			dontNeedEncoding = new BitArray(256);
			// a-z
			for (int i = 'a'; i <= 'z'; i++)
				dontNeedEncoding.Set(i, true);
			// A-Z
			for (int i = 'A'; i <= 'Z'; i++)
				dontNeedEncoding.Set(i, true);
			// 0-9
			for (int i = '0'; i <= '9'; i++)
				dontNeedEncoding.Set(i, true);
			dontNeedEncoding.Set(' ', true); /* encoding a space to a + is done
					 * in the encode() method */
			dontNeedEncoding.Set('-', true);
			dontNeedEncoding.Set('_', true);
			dontNeedEncoding.Set('.', true);
			dontNeedEncoding.Set('*', true);
		}

		/// <summary>
		/// Encode for well formed XML context.
		/// Characters like &lt; and &gt; get turned into &amp;lt; and &amp;gt; etc.
		/// </summary>
		/// <param name="val">
		/// The string to be encoded to prevent injection.
		/// </param>
		public static string EncodeHTML(string val)
		{
			if (val == null)
				return null;

			char[] chars = new char[val.Length];
			val.CopyTo(0, chars, 0, val.Length);
			StringBuilder strbuf = new StringBuilder(chars.Length + 50);
			for (int i = 0; i < chars.Length; i++) 
			{
				switch (chars[i]) 
				{
					case '<' : strbuf.Append("&lt;");
						break;
					case '>' : strbuf.Append("&gt;");
						break;
					case '&' : strbuf.Append("&amp;");
						break;
					case '"' : strbuf.Append("&quot;");
						break;
					default :  strbuf.Append(chars[i]);
						break;
				}
			}
			return strbuf.ToString();
		}
		/// <summary>
		/// Encode for well formed Javascript expressions in-line within an HTML page.
		/// This method turns carriage returns and newlines into escape sequences, escapes double quotes
		/// and leaves out backslashes and single quotes.
		/// </summary>
		///
		/// <param name="val">
		/// The string (which is a Javascript string) to be encoded to prevent injection before it is embedded in a Javascript.
		///</param>
		public static string EncodeJS(string val)
		{
			if (val == null)
				return null;
			char[] charsval = new char[val.Length];
			val.CopyTo(0, charsval, 0, val.Length);
			StringBuilder strbuf = new StringBuilder(charsval.Length + 50);
			for (int i = 0; i < charsval.Length; i++)
			{
				switch (charsval[i])
				{
					case '\r' :
						strbuf.Append("\\n");
						// A "\r\n" pair yields one "\n" escape, and a lone '\r' also becomes "\n".
						if (i < charsval.Length-1 && charsval[i+1] == '\n')
							 i++; // Handle '\r\n' characters in the
						break;    //  same manner as '\n' characters
					case '\n' :
						strbuf.Append("\\n");
						break;
					// Backslashes and single quotes are dropped from the output, not escaped.
					case '\\' :
						break;
					case '\'' :
						break;
					case '"' :
						strbuf.Append('\\');
						strbuf.Append(charsval[i]);
						break;
					default :
						strbuf.Append(charsval[i]);
						break;
				}
			}
			return strbuf.ToString();
		}
		/// <summary>
		/// Quote the given string so that it can be used as a quoted string literal argument.
		/// Embedded single quotes are doubled and the result is wrapped in single quotes.
		/// </summary>
		/// <param name="val">
		/// This is the string that will become part of the string literal.
		/// </param>
		public static string QuoteObjectProp(string val)
		{
			string result = val;
			
			// Split yields one token more than the number of quotes, and a null val throws here.
			// For example, it's becomes 'it''s', and an empty string becomes ''.
			string[] token = val.Split('\'');
			bool first = true;
			for (int i = 0; i < token.Length; i++)
			{
				if( !first )
					result += "\'"+"'"+token[i];
				else
				{
					// move iter to the 2nd token
					first = false;
					result = token[i];
				}
			}
			// Prepend and append quotes and return
			result = "\'"+result+"\'";

			return result;

		}
		/// <summary>
		/// Encoder cookies has all UTF-8 chars should encoded to %XX format.
		/// Since the UTF-8 is a subset of ASCII bytes, the encode performs
		/// encoding of each byte value to %XX where XX is the hex value of the byte. 
		/// </summary>
		/// <param name="s"> 
		/// raw string that to be encoded.
		/// </param>       
		public static  string EncodeCookie(string s)
		{
			if ( s == null)
				 return null;

			// The chars are passed unconverted, so characters above 0xFF come out as %uXXXX rather
			// than as UTF-8 bytes.
			return EncodeWeb(s.ToCharArray() );
		}
		/// <summary>
		/// Encoder URL has all UTF-8 chars should encoded to %XX format.
		/// Since the UTF-8 is a subset of ASCII bytes, the encode performs
		/// encoding of each byte value to %XX where XX is the hex value of the byte.
		/// plus, the 0x20 char is encoded to '+'. 
		/// </summary>
		/// <param name="s"> 
		/// raw string that to be encoded.
		/// </param>                 
		public static string EncodeURL( string s)
		{
		
			if ( s == null)
				 return null;

			char[] bytearray;
			try
			{
				// Each UTF-8 byte is widened to its own char, so EncodeWeb only ever sees values
				// up to 0xFF and emits %XX per byte. For example, 'é' becomes "%C3%A9".
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);

				bytearray = new char[ bytes.Length];
				for( int i =bytes.Length - 1; i >= 0; i--)
					bytearray[i] = ((char)(bytes[i] & 0xFF));
			}
			catch( System.Exception)
			{
				// On an encoding failure the raw chars are used instead, so characters above 0xFF
				// come out as %uXXXX.
				bytearray = s.ToCharArray();			
			}

			return EncodeWeb(bytearray);
		
		}
				
		private static string  EncodeWeb(char[] s)
		{
			
			StringBuilder strbuf = new StringBuilder( s.Length ); 

			for(int i = 0; i < s.Length; i++)
			{
				int c = s[i];
				// Only code points up to 0xFF can be looked up in the 256-entry table. Anything
				// above that always goes to the escape branch.
				if(c <= 0x00ff && dontNeedEncoding.Get(c ))
				{
					if(c == ' ')
						c = '+';
					strbuf.Append((char)c);
				}
				else
				{
					strbuf.Append('%');
					// Byte-range values get two hex digits (%XX). Code points above 0xFF get "%u"
					// plus four digits (%uXXXX).
					int width = 1;
					if (c > 0x00ff) 
					{ // add Unicode Indicator	
					  strbuf.Append('u');
					  width = 3;
					}
					for (int j = width; j >= 0; j--) 
					{
						// Hex digits are emitted high nibble first. The 0x30 offset applies to
						// every digit, and values 10 to 15 first add 7, so 10 becomes 0x41 ('A').
						// For example, '/' (0x2F) becomes "%2F".
						int val =( 0xF & (c >> (j * 4)) );
						if (val > 9)
							val += 0x07; // to support 'A' to 'Z'
							val += 0x30; // to support '0'
							strbuf.Append((char)val); // append the hex byte
					}						
				}

			}
			return strbuf.ToString();
		}

		/// <summary>
		/// Reverse the encoded set of UTF-8 chars.  This maps from %XX to a native char.
		/// </summary>
		public static string DecodeCookie(string s)
		{
			if(s == null)
				return null;

			StringBuilder strbuf = new StringBuilder(); 

			for( int i =0; i < s.Length; i++)
			{
				char c = s[i];
				
				switch(c)
				{
				
					case '+' :
						// '+' is turned back into a space, matching the space-to-'+' mapping in
						// EncodeWeb.
						strbuf.Append(' ');
						break;
					case '%' :
						try	
						{
							// is it an Unicode?
							if( s[i + 1] == 'u')
							{
								//assume the next 5 chars are %uXXYY, where XXYY is a 4 digits hex number
								strbuf.Append( (char)int.Parse(s.Substring(i + 2, 4) , System.Globalization.NumberStyles.AllowHexSpecifier | 
									System.Globalization.NumberStyles.AllowLeadingWhite |
									System.Globalization.NumberStyles.AllowTrailingWhite));
							
								// Skips "%uXXXX" (six chars); the loop's own increment supplies
								// the last step.
								i += 6 - 1;
							}
							else
							{
								// assume the next 3 chars are %XX, where XX is a 2 digits hex number
								strbuf.Append( (char)int.Parse(s.Substring(i + 1, 2) , System.Globalization.NumberStyles.AllowHexSpecifier | 
									System.Globalization.NumberStyles.AllowLeadingWhite |
									System.Globalization.NumberStyles.AllowTrailingWhite));
							
								// Skips "%XX" (three chars); the loop's own increment supplies the
								// last step.
								i += 3 - 1;
							}		
							
						}					
						catch(System.Exception)
						{
							// Bad hex digits and input cut short after '%' (index or substring out
							// of range) both surface as this exception.
							throw new BusinessObjects.Enterprise.Exception.SDKException.InvalidArgumentException();
						}
						break;
					default :
						/*
							* if it is all apha char, keep as it is
							*/
						strbuf.Append(c );				
						break;

				}


			}
			return strbuf.ToString();
		}
	}
}
