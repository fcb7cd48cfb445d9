/*
 * Looks up a time zone asynchronously. startRequest sends a POST with BeginGetResponse.
 * ResponseReceivedHandler reads and parses the reply into a new geonamesTZfields and then raises
 * geonamesEventHandler through onDataReceived. Its finally block raises the event once per
 * callback on both success and failure, with DataIsValid and strLastError giving the outcome.
 * Handlers run on the request's callback thread, so subscribers that touch UI must marshal. The
 * constructor that takes lat and lng starts a request before a caller can subscribe.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using xml_helper;
using System.Diagnostics;

namespace geonames
{
	public class geonamesTZfields: EventArgs
	{
		public string strCountryCode;
		public string strTimezoneID;
		public string strCountryName;
		public decimal dstOffset;
		public decimal gmtOffset;
		public decimal rawOffset;
		
		public DateTime tzTime;
		/// <summary>
		/// Set true whenever the response was read, even if the body was empty and the fields kept
		/// their defaults.
		/// </summary>
		public bool DataIsValid;
		public string strLastError;

		public geonamesTZfields()
		{
			this.strCountryCode="";
			this.strCountryName="";
			this.strTimezoneID="";
			this.dstOffset = 0;
			this.gmtOffset = 0;
			this.rawOffset=0;
			// Default time used when the reply has no usable time tag.
			this.tzTime = DateTime.Parse("1-1-1961");
			this.DataIsValid=false;
			this.strLastError="no error";
		}

	}


	public class geonamesEventArgs : EventArgs
	{
		public geonamesTZfields m_myEventArgumentdata;
		public geonamesEventArgs ()
		{
		}
	}

	public delegate void geonamesEvent(object sender, geonamesEventArgs e);


	public class geonamesTZ
	{

		public event geonamesEvent geonamesEventHandler;
		public geonamesEventArgs mArgs;

		private System.Net.HttpWebRequest _httpRequest;
		private geonamesTZfields _tzFields;
		/// <summary>
		/// Last successfully read result; it is replaced only on the success path of
		/// ResponseReceivedHandler.
		/// </summary>
		public geonamesTZfields tzFields 
		{
			get 
			{
				return _tzFields;
			}
		}

		/// <summary>
		/// Replaced in startRequest by a URI built from _webMethodName.
		/// </summary>
		private string _webServiceURI = "http://ws.geonames.org/timezone";
		private string _webMethodName = "timezone";

		public geonamesTZ ()
		{
			this._tzFields = new geonamesTZfields();
		}

		/// <summary>
		/// The request starts before any handler can be attached, so a response that arrives first
		/// is not delivered to anyone.
		/// </summary>
		public geonamesTZ (string lat, string lng)
		{
			this._tzFields = new geonamesTZfields();
			startRequest(lat, lng);
		}
		
		private void onDataReceived(geonamesEventArgs eventArgs)
		{ 
			
			// With no subscribers, the result is discarded.
			if ( geonamesEventHandler != null )
			{ 
				// Calls each subscriber separately, so an exception in one is logged and the rest
				// still run.
				Delegate[] subscribers = geonamesEventHandler.GetInvocationList();
				foreach ( Delegate d in subscribers )
				{ 
					try 
					{ 
						((geonamesEvent)d)(this, eventArgs);
					}
					catch ( Exception excep ) 
					{ 
						Debug.WriteLine("Exception in OnDataReceived: " + excep.Message);
					}
				} 
			}
		}

		/// <summary>
		/// Each request is handed to its own callback, so starting another before the first
		/// completes leaves the earlier one to end on its own.
		/// </summary>
		public void startRequest(string lat, string lng)
		{

			this._webServiceURI = "http://ws.geonames.org/" + this._webMethodName;
			
			// Failures here are only logged and no event is raised, so subscribers get no result
			// for this call.
			try 
			{
				// Coordinates are appended to the query string unescaped.
				_httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create (_webServiceURI + "?lat=" + lat + "&lng=" + lng);
				_httpRequest.Method = "POST";
				_httpRequest.KeepAlive = false;
				_httpRequest.ContentType = "application/x-www-form-urlencoded";
				_httpRequest.Timeout = 30000;

				// Passes the request itself as state, so each callback ends its own request even
				// if _httpRequest has since been replaced.
				_httpRequest.BeginGetResponse( new AsyncCallback(ResponseReceivedHandler), _httpRequest);

			}
			catch(System.Net.WebException webEx)
			{
				Debug.WriteLine("Exception: " + webEx.Message);
			}
			catch(System.Exception ex)
			{
				Debug.WriteLine("Exception: " + ex.Message);
			}

		}


		private void ResponseReceivedHandler(IAsyncResult result)
		{	 
			string responseFromServer ="";
			// The args are built before the try so that the catch blocks can record the error on
			// them.
			geonamesTZfields myTZfields = new geonamesTZfields();
			geonamesEventArgs e = new geonamesEventArgs();
			e.m_myEventArgumentdata = myTZfields;
			try
			{
				// EndGetResponse throws a WebException for HTTP errors and timeouts, which sends
				// control to the first catch.
				System.Net.HttpWebResponse objResponse = (System.Net.HttpWebResponse)((System.Net.HttpWebRequest)result.AsyncState).EndGetResponse(result);
				Stream s = objResponse.GetResponseStream();
				StreamReader streamInput = new StreamReader(s);
				responseFromServer = streamInput.ReadToEnd();

				Debug.WriteLine("Response: " + responseFromServer);

				s.Close();
				streamInput.Close();
				objResponse.Close();

				// An empty body keeps the defaults yet is still marked valid below.
				if(responseFromServer.Length > 0)
				{
					StringBuilder sb = new StringBuilder(responseFromServer);
					myTZfields.strCountryCode = xml_helper.xml_helper.getStrSetting(sb, "countryCode");
					myTZfields.strCountryName = xml_helper.xml_helper.getStrSetting(sb, "countryName");
					myTZfields.strTimezoneID = xml_helper.xml_helper.getStrSetting(sb, "timezoneId");
					myTZfields.gmtOffset = xml_helper.xml_helper.getDecimalSetting(sb, "gmtOffset");
					myTZfields.rawOffset = xml_helper.xml_helper.getDecimalSetting(sb, "rawOffset");
					myTZfields.dstOffset = xml_helper.xml_helper.getDecimalSetting(sb, "dstOffset");
					myTZfields.tzTime = xml_helper.xml_helper.getDateTimeSetting(sb, "time");
					
				}
				
				this._tzFields = myTZfields;

				e.m_myEventArgumentdata=myTZfields;
				e.m_myEventArgumentdata.DataIsValid=true;
				e.m_myEventArgumentdata.strLastError="no error";
			}
			catch(System.Net.WebException webEx)
			{
				e.m_myEventArgumentdata.DataIsValid=false;
				e.m_myEventArgumentdata.strLastError=webEx.Message;
			}
			catch(System.Exception ex)
			{
				// Also catches exceptions thrown while parsing the body.
				e.m_myEventArgumentdata.DataIsValid=false;
				e.m_myEventArgumentdata.strLastError=ex.Message;
			}
			finally
			{
				//raise the event
				onDataReceived(e);
			}
		}
		
	}
}
