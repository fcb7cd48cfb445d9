using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using geonames;
using Xunit;

namespace TimeZoneByGPS.Tests
{
	// The tests of this class run one after another, so each can point the process-wide
	// proxy at its own port.
	public class LookupTests
	{
		/// <summary>
		/// The values here are the ones AssertFilledFromAnswer expects; the offsets use a decimal
		/// point whatever the test culture.
		/// </summary>
		const string Answer = "<geonames><timezone><countryCode>AT</countryCode><countryName>Austria</countryName>"
			+ "<timezoneId>Europe/Vienna</timezoneId><dstOffset>2.0</dstOffset><gmtOffset>1.0</gmtOffset>"
			+ "<rawOffset>1.0</rawOffset><time>2026-12-13 12:24</time></timezone></geonames>";

		// Answers every connection on 127.0.0.1 with one fixed HTTP response carrying Answer.
		static int StartResponder()
		{
			// Port 0 lets the system choose a free port, read back on return, so tests do not
			// collide on a fixed number.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			byte[] body = Encoding.UTF8.GetBytes(Answer);
			// Content-Length counts the UTF-8 bytes of body, not the characters of Answer;
			// Connection: close ends each exchange after one response.
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: "
				+ body.Length + "\r\nConnection: close\r\n\r\n");
			var thread = new Thread(() =>
			{
				// Loops forever and never stops the listener; marking the thread as background
				// keeps it from holding the test process open.
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					{
						NetworkStream stream = client.GetStream();
						var request = new StringBuilder();
						var buffer = new byte[4096];
						int read;
						// Reads until the blank line that ends the request headers, or until the
						// client closes (Read returns 0); the request itself is never checked.
						while (!request.ToString().Contains("\r\n\r\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
							request.Append(Encoding.ASCII.GetString(buffer, 0, read));
						stream.Write(head, 0, head.Length);
						stream.Write(body, 0, body.Length);
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		/// <summary>
		/// Stops the listener right away, so a lookup sent through this port as proxy finds nothing
		/// listening and fails.
		/// </summary>
		static int ClosedPort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static Form1 ShowFormVia(int port)
		{
			// Must be set before the form is created and clicked, so its requests go to the chosen
			// local port.
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
			var form = new Form1();
			form.Show();
			return form;
		}

		static string Box(Form form, string name)
		{
			return form.Controls[name].Text;
		}

		static void ClickAsyncAndWait(Form1 form)
		{
			((Button)form.Controls["button1"]).PerformClick();
			// Waits at most 20 seconds; on timeout it just returns and the caller's assertions
			// fail. DoEvents lets the form handle events during the wait.
			var watch = Stopwatch.StartNew();
			while (Box(form, "lblStatus") == "" && watch.Elapsed < TimeSpan.FromSeconds(20))
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		static void AssertFilledFromAnswer(Form1 form)
		{
			Assert.Equal("AT", Box(form, "txtTZcountryCode"));
			Assert.Equal("Europe/Vienna", Box(form, "txtTimzoneID"));
			// Expected texts are formatted in the current culture, so they match the separator the
			// form shows, including under de-DE below.
			Assert.Equal(1.0m.ToString(), Box(form, "txtGMToffset"));
			Assert.Equal(2.0m.ToString(), Box(form, "txtDSToffset"));
			Assert.Equal(new DateTime(2026, 12, 13, 12, 24, 0).ToString(), Box(form, "txtTime"));
		}

		[Fact]
		public void StartShowsDefaultsAndBlockingLookupFillsTheBoxes()
		{
			using (Form1 form = ShowFormVia(StartResponder()))
			{
				Assert.Equal("47.03", Box(form, "txtLat"));
				Assert.Equal("10.1", Box(form, "txtLng"));

				((Button)form.Controls["btnGetTZ"]).PerformClick();

				AssertFilledFromAnswer(form);

				// The answer's decimal point still reads right where the decimal separator is a comma.
				CultureInfo culture = Thread.CurrentThread.CurrentCulture;
				// de-DE writes a comma as decimal separator; the finally block restores the
				// culture so later tests are unaffected.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				try
				{
					((Button)form.Controls["btnGetTZ"]).PerformClick();

					AssertFilledFromAnswer(form);
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = culture;
				}
			}
		}

		[Fact]
		public void BlockingLookupWithoutServiceShowsZerosAndThe1961Date()
		{
			using (Form1 form = ShowFormVia(ClosedPort()))
			{
				((Button)form.Controls["btnGetTZ"]).PerformClick();

				// With no service the boxes hold the helper's defaults: an empty id, zero offsets
				// and its fallback date.
				Assert.Equal("", Box(form, "txtTimzoneID"));
				Assert.Equal("0", Box(form, "txtGMToffset"));
				Assert.Equal("0", Box(form, "txtDSToffset"));
				Assert.Equal(new DateTime(1961, 1, 1).ToString(), Box(form, "txtTime"));
			}
		}

		[Fact]
		public void AsyncLookupFillsTheBoxesAndReportsNoError()
		{
			using (Form1 form = ShowFormVia(StartResponder()))
			{
				ClickAsyncAndWait(form);

				Assert.Equal("no error", Box(form, "lblStatus"));
				AssertFilledFromAnswer(form);
			}
		}

		[Fact]
		public void AsyncLookupWithoutServiceShowsTheErrorText()
		{
			using (Form1 form = ShowFormVia(ClosedPort()))
			{
				ClickAsyncAndWait(form);

				// The exact error message is not checked, only that it is neither empty nor "no
				// error".
				Assert.NotEqual("", Box(form, "lblStatus"));
				Assert.NotEqual("no error", Box(form, "lblStatus"));
				Assert.Equal("", Box(form, "txtTimzoneID"));
			}
		}

		[Fact]
		public void ExitClosesTheForm()
		{
			Form1 form = ShowFormVia(ClosedPort());

			form.Menu.MenuItems[0].PerformClick();

			// A form opened with Show is disposed when closed, so this shows the first menu item
			// closed it.
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void ThrowingSubscriberDoesNotKeepTheNextFromTheEvent()
		{
			WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + StartResponder());
			var lookup = new geonamesTZ();
			var received = new ManualResetEvent(false);
			geonamesTZfields fields = null;
			// The test passes only if the second handler still gets the fields after the first one
			// throws.
			lookup.geonamesEventHandler += delegate { throw new InvalidOperationException("first subscriber"); };
			lookup.geonamesEventHandler += delegate (object sender, geonamesEventArgs e)
			{
				fields = e.m_myEventArgumentdata;
				received.Set();
			};

			lookup.startRequest("47.03", "10.1");

			Assert.True(received.WaitOne(TimeSpan.FromSeconds(20)));
			Assert.Equal("Europe/Vienna", fields.strTimezoneID);
		}
	}
}
