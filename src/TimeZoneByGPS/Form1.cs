/*
 * Shows time-zone data for a latitude and longitude typed in as text: country code, time zone ID,
 * GMT and DST offsets and the local time. There are two paths. btnGetTZ calls
 * GeonamesTZ.getTZinfos on the UI thread and fills the fields when the call returns, so the form
 * is blocked until then. button1 calls myGeoTZ.startRequest and returns at once; the result comes
 * back later through geonamesEventHandler, whose handler passes it to updateUI. updateUI checks
 * InvokeRequired because that event can be raised from the web request's callback thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using geonames;

namespace TimeZoneByGPS
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtLat;
		private System.Windows.Forms.TextBox txtLng;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.TextBox txtTZcountryCode;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnGetTZ;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtTimzoneID;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtGMToffset;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtDSToffset;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtTime;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label lblStatus;
		/// <summary>
		/// Created once in the constructor; every async request and its result event go through
		/// this single instance.
		/// </summary>
		private geonames.geonamesTZ myGeoTZ;
		/// <summary>
		/// Holds the last result delivered by the event and is overwritten on each delivery.
		/// </summary>
		private geonames.geonamesTZfields tzFields;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtLat = new System.Windows.Forms.TextBox();
			this.txtLng = new System.Windows.Forms.TextBox();
			this.txtTZcountryCode = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnGetTZ = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.txtTimzoneID = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtGMToffset = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtDSToffset = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtTime = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.lblStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mnuExit);
			// 
			// mnuExit
			// 
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(101, 20);
			this.label1.Text = "Lat.:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 32);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(101, 20);
			this.label2.Text = "Lng.:";
			// 
			// txtLat
			// 
			this.txtLat.Location = new System.Drawing.Point(130, 5);
			this.txtLat.Name = "txtLat";
			this.txtLat.Size = new System.Drawing.Size(100, 21);
			this.txtLat.TabIndex = 2;
			this.txtLat.Text = "47.03";
			// 
			// txtLng
			// 
			this.txtLng.Location = new System.Drawing.Point(130, 32);
			this.txtLng.Name = "txtLng";
			this.txtLng.Size = new System.Drawing.Size(100, 21);
			this.txtLng.TabIndex = 2;
			this.txtLng.Text = "10.1";
			// 
			// txtTZcountryCode
			// 
			this.txtTZcountryCode.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txtTZcountryCode.Location = new System.Drawing.Point(130, 84);
			this.txtTZcountryCode.Name = "txtTZcountryCode";
			this.txtTZcountryCode.ReadOnly = true;
			this.txtTZcountryCode.Size = new System.Drawing.Size(100, 19);
			this.txtTZcountryCode.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(6, 85);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(101, 20);
			this.label3.Text = "TimeZone:";
			// 
			// btnGetTZ
			// 
			this.btnGetTZ.Location = new System.Drawing.Point(6, 55);
			this.btnGetTZ.Name = "btnGetTZ";
			this.btnGetTZ.Size = new System.Drawing.Size(224, 23);
			this.btnGetTZ.TabIndex = 4;
			this.btnGetTZ.Text = "Get Informations (blocks)";
			this.btnGetTZ.Click += new System.EventHandler(this.btnGetTZ_Click);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label4.Location = new System.Drawing.Point(6, 108);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(101, 20);
			this.label4.Text = "TimeZoneID:";
			// 
			// txtTimzoneID
			// 
			this.txtTimzoneID.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txtTimzoneID.Location = new System.Drawing.Point(130, 108);
			this.txtTimzoneID.Name = "txtTimzoneID";
			this.txtTimzoneID.ReadOnly = true;
			this.txtTimzoneID.Size = new System.Drawing.Size(100, 19);
			this.txtTimzoneID.TabIndex = 2;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label5.Location = new System.Drawing.Point(6, 131);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(101, 20);
			this.label5.Text = "GMT Offset:";
			// 
			// txtGMToffset
			// 
			this.txtGMToffset.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txtGMToffset.Location = new System.Drawing.Point(130, 131);
			this.txtGMToffset.Name = "txtGMToffset";
			this.txtGMToffset.ReadOnly = true;
			this.txtGMToffset.Size = new System.Drawing.Size(100, 19);
			this.txtGMToffset.TabIndex = 2;
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label6.Location = new System.Drawing.Point(6, 156);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(101, 20);
			this.label6.Text = "DST offset:";
			// 
			// txtDSToffset
			// 
			this.txtDSToffset.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txtDSToffset.Location = new System.Drawing.Point(130, 155);
			this.txtDSToffset.Name = "txtDSToffset";
			this.txtDSToffset.ReadOnly = true;
			this.txtDSToffset.Size = new System.Drawing.Size(100, 19);
			this.txtDSToffset.TabIndex = 2;
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label7.Location = new System.Drawing.Point(6, 180);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(101, 20);
			this.label7.Text = "Time:";
			// 
			// txtTime
			// 
			this.txtTime.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txtTime.Location = new System.Drawing.Point(130, 179);
			this.txtTime.Name = "txtTime";
			this.txtTime.ReadOnly = true;
			this.txtTime.Size = new System.Drawing.Size(100, 19);
			this.txtTime.TabIndex = 2;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(6, 229);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(223, 23);
			this.button1.TabIndex = 9;
			this.button1.Text = "Get Informations (async)";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblStatus.Location = new System.Drawing.Point(6, 204);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(223, 16);
			this.lblStatus.Text = "status";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.btnGetTZ);
			this.Controls.Add(this.txtTime);
			this.Controls.Add(this.txtDSToffset);
			this.Controls.Add(this.txtGMToffset);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.txtTimzoneID);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.txtTZcountryCode);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.txtLng);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtLat);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Text = "Form1";
			this.ResumeLayout(false);
		}
		#endregion

		public Form1()
		{
			InitializeComponent();

			myGeoTZ = new geonamesTZ();
			// Subscribes before any request can start; onDataReceived drops results that are
			// raised while there are no subscribers.
			myGeoTZ.geonamesEventHandler += new geonames.geonamesEvent (this.myGeoTZ_geonamesEvent);
		}

		private void myGeoTZ_geonamesEvent(object sender, geonamesEventArgs e)
		{
			this.tzFields = e.m_myEventArgumentdata;
			updateUI(tzFields);
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			// Closes the form and then ends the message loop.
			this.Close();
			Application.Exit();
		}

		private void btnGetTZ_Click(object sender, System.EventArgs e)
		{
			// A new client is built on each click; getTZinfos rebuilds the URI from the method
			// name, so only "timezone" matters here.
			GeonamesTZ myGeoT = new GeonamesTZ("http://ws.geonames.org", "timezone");

			// Shows the wait cursor because the call below blocks the UI thread for up to the
			// 30000 ms request timeout.
			Cursor.Current = Cursors.WaitCursor;
			this.txtTime.Text = "";
			this.txtTimzoneID.Text = "";
			this.txtTZcountryCode.Text = "";
			this.txtDSToffset.Text = "";
			this.txtGMToffset.Text = "";
			this.lblStatus.Text = "";

			// On failure this returns defaults rather than throwing (0 offsets, empty strings,
			// 1961-01-01), so those values are shown. The status label stays empty because tzInfos
			// carries no error text.
			Geonames.tzInfos t = myGeoT.getTZinfos(this.txtLat.Text, this.txtLng.Text);

			this.txtDSToffset.Text = t.dstOffset.ToString();
			this.txtGMToffset.Text = t.gmtOffset.ToString();
			this.txtTimzoneID.Text = t.strTimezoneID;
			this.txtTime.Text = t.tzTime.ToString();
			this.txtTZcountryCode.Text = t.strCountryCode;

			Cursor.Current = Cursors.Default;
		}

		public void updateUI (geonamesTZfields myTZinfos)
		{
			// When called from the response thread, the update is marshalled with Invoke, which
			// waits until the delegate has run on the UI thread.
			if (this.InvokeRequired) 
			{
				EventHandler ev = delegate 
				{ 
					this.txtDSToffset.Text = myTZinfos.dstOffset.ToString();
					this.txtGMToffset.Text = myTZinfos.gmtOffset.ToString();
					this.txtTimzoneID.Text = myTZinfos.strTimezoneID;
					this.txtTime.Text = myTZinfos.tzTime.ToString();
					this.txtTZcountryCode.Text = myTZinfos.strCountryCode;
					// After a success this shows "no error"; otherwise it shows the exception
					// message.
					this.lblStatus.Text = myTZinfos.strLastError;
				};
				this.Invoke(ev);
			} 
			else 
			{
				this.txtDSToffset.Text = myTZinfos.dstOffset.ToString();
				this.txtGMToffset.Text = myTZinfos.gmtOffset.ToString();
				this.txtTimzoneID.Text = myTZinfos.strTimezoneID;
				this.txtTime.Text = myTZinfos.tzTime.ToString();
				this.txtTZcountryCode.Text = myTZinfos.strCountryCode;
				this.lblStatus.Text = myTZinfos.strLastError;			
			}

			
		}


		/// <summary>
		/// Clears the fields and returns right away; the fields stay empty until
		/// myGeoTZ_geonamesEvent delivers the result.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			this.txtTime.Text = "";
			this.txtTimzoneID.Text = "";
			this.txtTZcountryCode.Text = "";
			this.txtDSToffset.Text = "";
			this.txtGMToffset.Text = "";
			this.lblStatus.Text = "";

			// do request
			myGeoTZ.startRequest(this.txtLat.Text, this.txtLng.Text);
		}

	}
}
