/*
 * Pulls values from a reply by plain string search instead of an XML parser. Each getter finds the
 * first "<name>" tag, takes the text up to the next "</" and converts it, returning a fallback
 * when the tag is absent or the conversion fails. A tag with attributes or spaces inside the
 * brackets does not match, and only the first occurrence is used.
 */
using System;
using System.Text;

namespace xml_helper
{
	public static class xml_helper
	{
		public static string getStrSetting (StringBuilder sb, string sField)
		{
			string str = sb.ToString();
			string sStart = "<" + sField + ">";
			int startpos = str.IndexOf(sStart);
			string ret="";

			if(startpos >= 0)
			{
				string tmpString1 = str.Substring(startpos);
				string tmpString2 =tmpString1.Remove(0, sStart.Length);
				// Takes the text before the next closing tag of any name; for example,
				// "<timezoneId>Europe/Vienna</timezoneId>" gives "Europe/Vienna". If no "</"
				// follows, startpos is -1 and Substring throws to the caller.
				startpos = tmpString2.IndexOf("</");
				ret = tmpString2.Substring(0, startpos);
			}

			return ret;
		}

		public static decimal getDecimalSetting (StringBuilder sb, string sField)
		{
			string str = sb.ToString();
			string sStart = "<" + sField + ">";
			int startpos = str.IndexOf(sStart);
			string strField="";
			decimal returnValue ;

			if(startpos >= 0)
			{
				string tmpString1 = str.Substring(startpos);
				string tmpString2 =tmpString1.Remove(0, sStart.Length);
				startpos = tmpString2.IndexOf("</");
				strField = tmpString2.Substring(0, startpos);
				try
				{
					// The answer always uses a decimal point, whatever the current culture;
					// any failure gives 0.
					returnValue = Convert.ToDecimal(strField, System.Globalization.CultureInfo.InvariantCulture);
				}
				catch(Exception)
				{
					returnValue = 0;
				}
			}
			else
			{
				// A missing tag gives 0, the same as an unparsable value, so the caller cannot
				// tell a missing value from a real zero.
				returnValue = 0;
			}
			return returnValue;
		}

		
		/// <summary>
		/// Returns -1 when the tag is missing or the value is not a valid int, for example "abc".
		/// </summary>
		public static int getIntSetting (StringBuilder sb, string sField)
		{
			string str = sb.ToString();
			string sStart = "<" + sField + ">";
			int startpos = str.IndexOf(sStart);

			int retIntValue=-1;

			if(startpos >= 0)
			{
				string tmpString1 = str.Substring(startpos);
				string tmpString2 =tmpString1.Remove(0, sStart.Length);
				startpos = tmpString2.IndexOf("</");
				string strField = tmpString2.Substring(0, startpos);
				try
				{
					// Uses the current culture; "12" gives 12, while "1.5" or an empty element
					// throws, which leaves -1.
					retIntValue = Convert.ToInt32(strField);
				}
				catch(Exception)
				{
				}
			}

			return retIntValue;
		}
		
		/// <summary>
		/// returns valid values only if the value in the xml string is 1 or 0
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="sField"></param>
		/// <returns></returns>
		public static bool getBoolSetting(StringBuilder sb, string sField)
		{
			string str = sb.ToString();
			string sStart = "<" + sField + ">";
			int startpos = str.IndexOf(sStart);

			if(startpos >= 0)
			{
				string tmpString1 = str.Substring(startpos);
				string tmpString2 =tmpString1.Remove(0, sStart.Length);
				startpos = tmpString2.IndexOf("</");
				string strField = tmpString2.Substring(0, startpos);
				// Only the exact text "1" gives true; "0", "true", " 1" or a missing tag all give
				// false.
				if(strField.Equals("1"))
					return true;
			}

			return false;
		}

		public static DateTime getDateTimeSetting (StringBuilder sb, string sField)
		{
			string str = sb.ToString();
			string sStart = "<" + sField + ">";
			int startpos = str.IndexOf(sStart);
			// Fallback returned when the tag is missing or the text cannot be parsed.
			DateTime ret = new DateTime(1961, 1, 1);

			if(startpos >= 0)
			{
				string tmpString1 = str.Substring(startpos);
				string tmpString2 =tmpString1.Remove(0, sStart.Length);
				startpos = tmpString2.IndexOf("</");
				string strField = tmpString2.Substring(0, startpos);
				try
				{
					// Parses with the current culture; on failure the 1961-01-01 fallback stays.
					ret = DateTime.Parse(strField);
				}
				catch(Exception)
				{
				}

			}

			return ret;
		}

	}

}
