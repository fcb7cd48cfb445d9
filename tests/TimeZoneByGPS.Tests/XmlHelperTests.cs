/*
 * Checks that xml_helper's getters read a tag's text from a StringBuilder and fall back to a fixed
 * default per type when the tag is missing or its value fails to parse: an empty string, 0m, -1,
 * false, or the fallback date.
 */
using System;
using System.Text;
using Xunit;
using Xml = xml_helper.xml_helper;

namespace TimeZoneByGPS.Tests
{
	public class XmlHelperTests
	{
		[Fact]
		public void MissingTagGivesTheStatedDefaults()
		{
			var sb = new StringBuilder("<timezone><countryCode>AT</countryCode></timezone>");

			Assert.Equal("", Xml.getStrSetting(sb, "timezoneId"));
			Assert.Equal(0m, Xml.getDecimalSetting(sb, "gmtOffset"));
			Assert.Equal(-1, Xml.getIntSetting(sb, "count"));
			Assert.False(Xml.getBoolSetting(sb, "valid"));
			Assert.Equal(new DateTime(1961, 1, 1).ToString(), Xml.getDateTimeSetting(sb, "time").ToString());
		}

		[Fact]
		public void UnparsableOrOutOfRangeValuesGiveTheStatedDefaults()
		{
			var sb = new StringBuilder("<a>abc</a><small>123</small><big>3000000000</big><one>1</one><word>true</word>"
				+ "<time>no date</time>");

			Assert.Equal(0m, Xml.getDecimalSetting(sb, "a"));
			Assert.Equal(123, Xml.getIntSetting(sb, "small"));
			// 3000000000 exceeds int.MaxValue, so the value does not fit an int and gives -1.
			Assert.Equal(-1, Xml.getIntSetting(sb, "big"));
			Assert.True(Xml.getBoolSetting(sb, "one"));
			// Text "1" reads as true but the word "true" reads as false.
			Assert.False(Xml.getBoolSetting(sb, "word"));
			Assert.Equal(new DateTime(1961, 1, 1).ToString(), Xml.getDateTimeSetting(sb, "time").ToString());
		}
	}
}
