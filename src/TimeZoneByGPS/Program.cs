/*
 * Entry point that runs Form1 as the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace TimeZoneByGPS
{
	internal static class Program
	{
		[MTAThread]
		private static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
