/*
 * A value type that the synchronous lookup fills and Form1 reads; unlike geonamesTZfields, it has
 * no validity flag or error text.
 */
using System;
using xml_helper;


namespace TimeZoneByGPS
{
	public static class Geonames
	{
		public struct tzInfos
		{
			public string strCountryCode;
			public string strTimezoneID;
			public string strCountryName;
			public decimal dstOffset;
			public decimal gmtOffset;
			public decimal rawOffset;
			public DateTime tzTime;
		}
		
	}
}
