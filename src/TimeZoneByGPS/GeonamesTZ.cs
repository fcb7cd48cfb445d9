/*
 * Looks up a time zone synchronously. It appends the latitude and longitude strings to the service
 * URI, sends a POST with a 30-second timeout, reads the whole reply, and uses xml_helper tag scans
 * to copy its fields into a Geonames.tzInfos. Network and other errors are only written to debug
 * output, so the caller then receives the default values.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using geonames;

namespace TimeZoneByGPS
{
	internal class GeonamesTZ
	{

		string _webServiceURI;
		string _webMethodName;

		public GeonamesTZ(string webServiceURI, string webMethodName)
		{
			this._webServiceURI = webServiceURI;
			this._webMethodName = webMethodName;
		}

		public Geonames.tzInfos getTZinfos(string lat, string lng)
		{
			Geonames.tzInfos t;
			t.dstOffset =0;
			t.gmtOffset =0;
			t.rawOffset =0;
			t.strCountryCode = "";
			t.strCountryName ="";
			t.strTimezoneID = "";
			// This default time is kept when the reply is empty or has no time tag.
			t.tzTime = DateTime.Parse("01-01-1961");
			string responseFromServer;

			// Overwrites the URI given to the constructor; only the method name is used.
			_webServiceURI = "http://ws.geonames.org/" + this._webMethodName ;

			responseFromServer = "";

			try 
			{
				// lat and lng go into the query string exactly as typed, with no escaping.
				System.Net.HttpWebRequest objRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create (_webServiceURI + "?lat=" + lat + "&lng=" + lng);
				objRequest.Method = "POST";
				objRequest.KeepAlive = false;
				objRequest.ContentType = "application/x-www-form-urlencoded";
				// Timeout is in milliseconds, so 30000 is 30 seconds.
				objRequest.Timeout = 30000;
        
				System.Net.HttpWebResponse objResponse = (System.Net.HttpWebResponse)objRequest.GetResponse();
				Stream s = objResponse.GetResponseStream();
				StreamReader streamInput = new StreamReader(s);
				responseFromServer = streamInput.ReadToEnd();

				Debug.WriteLine("Response: " + responseFromServer);

				streamInput.Close();
			}
			catch(System.Net.WebException webEx){
				Debug.WriteLine("Exception: " + webEx.Message);
			}
			catch(System.Exception ex){
				Debug.WriteLine("Exception: " + ex.Message);
			}
			
			// Stays empty after a failure or an empty body, and in that case every default above
			// is returned unchanged.
			if(responseFromServer.Length > 0)
			{
				StringBuilder sb = new StringBuilder(responseFromServer);
				t.strCountryCode = xml_helper.xml_helper.getStrSetting(sb, "countryCode");
				t.strCountryName = xml_helper.xml_helper.getStrSetting(sb, "countryName");
				t.strTimezoneID = xml_helper.xml_helper.getStrSetting(sb, "timezoneId");
				t.gmtOffset = xml_helper.xml_helper.getDecimalSetting(sb, "gmtOffset");
				t.rawOffset = xml_helper.xml_helper.getDecimalSetting(sb, "rawOffset");
				t.dstOffset = xml_helper.xml_helper.getDecimalSetting(sb, "dstOffset");
				t.tzTime = xml_helper.xml_helper.getDateTimeSetting(sb, "time");
			}
			
			return t;
		}
	}

}
