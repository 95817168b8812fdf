/*
 * Shows a network settings panel behind a password prompt, then edits and saves DHCP or static IP
 * and proxy values held in Global.SysParam. Each time the control becomes visible it resets to the
 * login panel. A correct password swaps to the settings panel, and the saved values fill the
 * fields through the combo and checkbox change handlers. Those handlers also show or hide the
 * static IP and proxy panels and restack the layout. Save validates the fields, writes only
 * changed parameters to a change log, persists the file and reconfigures the network only if
 * something changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SolvoRix
{
	public class UC_NetworkSetting : UserControl
	{
		private Panel GB_InternetSetting;

		private Panel Pnl_Button;

		private Button BTN_Save;

		private Label label1;

		private Label label2;

		private CheckBox CB_Proxy;

		private ComboBox CMB_NetworkType;

		private Panel PNL_Proxy;

		private Panel PNL_StaticIP;

		private Label label5;

		private Label label3;

		private TextBox TB_ProxyPassword;

		private TextBox TB_ProxyUserName;

		private TextBox TB_ProxyPort;

		private TextBox TB_ProxyIP;

		private Label label11;

		private Label label10;

		private Label label9;

		private Label label8;

		private TextBox TB_SecondaryDNSIP;

		private TextBox TB_Gateway;

		private TextBox TB_DNSIP;

		private TextBox TB_PlayerSubNetMask;

		private TextBox TB_PlayerStaticIP;

		private Label label7;

		private Label label6;

		private Panel GB_Login;

		private TextBox TB_Password;

		private Panel panel1;

		private Button BTN_Login;

		private Label LBL_Pswd;

		private Label label4;

		/// <summary>
		/// Designer-time height of GB_InternetSetting when both optional panels are shown. It is
		/// the baseline that setPanelHeightWidth subtracts hidden panel heights from.
		/// </summary>
		private int GrpBoxHeight = 0;

		/// <summary>
		/// Original Top values captured once in the constructor. setPanelHeightWidth moves the
		/// panels back onto these slots, so they must be read before any layout change.
		/// </summary>
		private int PNL_StaticIPY = 0;

		private int PNL_ProxyY = 0;

		private int PNL_ButtonY = 0;

		private IContainer components = null;

		public UC_NetworkSetting()
		{
			this.InitializeComponent();
			// Theme colouring is applied only to the direct children of the two outer panels, then
			// the two buttons get the theme as background.
			foreach (Control control in this.GB_Login.Controls)
			{
				control.ForeColor = Global.Theme;
			}
			foreach (Control control in this.GB_InternetSetting.Controls)
			{
				control.ForeColor = Global.Theme;
			}
			this.BTN_Login.BackColor = Global.Theme;
			this.BTN_Save.BackColor = Global.Theme;
			// These captures must stay after InitializeComponent. The designer values are 388, 75,
			// 235 and 342.
			this.GrpBoxHeight = this.GB_InternetSetting.Height;
			this.PNL_StaticIPY = this.PNL_StaticIP.Top;
			this.PNL_ProxyY = this.PNL_Proxy.Top;
			this.PNL_ButtonY = this.Pnl_Button.Top;
		}

		private void UC_NetworkSetting_Load(object sender, EventArgs e)
		{
		}

		private void UC_NetworkSetting_VisibleChanged(object sender, EventArgs e)
		{
			// Skipped entirely while Global.IsOpenFormLayout is set. Any exception from resetting
			// the view is swallowed.
			if (!Global.IsOpenFormLayout)
			{
				try
				{
					if (!this.Visible)
					{
						return;
					}
					this.OnVisible();
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Returns the control to its locked state on every show: the password is cleared and only
		/// the login panel is visible.
		/// </summary>
		private void OnVisible()
		{
			Global.WriteLine("TabChanged|Network");
			this.TB_Password.Focus();
			this.TB_Password.Text = "";
			this.GB_Login.Visible = true;
			this.GB_InternetSetting.Visible = false;
			this.Pnl_Button.Visible = true;
		}

		private void CMB_NetworkType_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.DisplayPanels();
			// Index 1 is "Static IP". Choosing it reloads the stored addresses, overwriting
			// whatever was typed before.
			if (this.CMB_NetworkType.SelectedIndex == 1)
			{
				this.TB_PlayerStaticIP.Text = Global.SysParam["PlayerStaticIP"];
				this.TB_Gateway.Text = Global.SysParam["Gateway"];
				this.TB_PlayerSubNetMask.Text = Global.SysParam["PlayerSubNetMask"];
				this.TB_DNSIP.Text = Global.SysParam["DNSIP"];
				this.TB_SecondaryDNSIP.Text = Global.SysParam["SecondaryDNSIP"];
			}
		}

		private void CB_Proxy_CheckedChanged(object sender, EventArgs e)
		{
			this.DisplayPanels();
			if (this.CB_Proxy.Checked)
			{
				this.TB_ProxyIP.Text = Global.SysParam["ProxyIP"];
				this.TB_ProxyPort.Text = this.ProxyPortNumber();
				this.TB_ProxyUserName.Text = Global.SysParam["ProxyUserName"];
				this.TB_ProxyPassword.Text = Global.SysParam["ProxyPassword"];
			}
		}

		private string ProxyPortNumber()
		{
			// Returns 3128 when no usable port is stored, whether empty or "0".
			if (Global.SysParam["ProxyPort"] == "" || Global.SysParam["ProxyPort"] == "0")
			{
				return "3128";
			}
			return Global.SysParam["ProxyPort"];
		}

		private void DisplayPanels()
		{
			// Any selected item other than the literal "DHCP" shows the static panel. A null
			// selection counts as DHCP.
			string NetworkType = "DHCP";
			if (this.CMB_NetworkType.SelectedItem != null)
			{
				NetworkType = this.CMB_NetworkType.SelectedItem.ToString();
			}
			this.PNL_StaticIP.Visible = NetworkType != "DHCP";
			this.PNL_Proxy.Visible = this.CB_Proxy.Checked;
			this.setPanelHeightWidth(this.PNL_StaticIP.Visible, this.PNL_Proxy.Visible);
		}

		/// <summary>
		/// Restacks the optional panels so no gap is left. With heights 154 and 96: neither shown
		/// puts the button at 75 with height 388-250=138; static only puts the button at 235 with
		/// height 292; proxy only moves the proxy panel up to 75, the button to 171, with height
		/// 234. Only the last case puts PNL_Proxy back at 235.
		/// </summary>
		private void setPanelHeightWidth(bool IsStaticIP, bool IsProxy)
		{
			if (!IsStaticIP && !IsProxy)
			{
				this.Pnl_Button.Top = this.PNL_StaticIPY;
				this.GB_InternetSetting.Height = this.GrpBoxHeight - (this.PNL_StaticIP.Height + this.PNL_Proxy.Height);
			}
			else if (IsStaticIP && !IsProxy)
			{
				this.Pnl_Button.Top = this.PNL_ProxyY;
				this.GB_InternetSetting.Height = this.GrpBoxHeight - this.PNL_Proxy.Height;
			}
			else if (!IsStaticIP && IsProxy)
			{
				this.PNL_Proxy.Top = this.PNL_StaticIPY;
				this.Pnl_Button.Top = this.PNL_StaticIPY + this.PNL_Proxy.Height;
				this.GB_InternetSetting.Height = this.GrpBoxHeight - this.PNL_StaticIP.Height;
			}
			else if (IsStaticIP && IsProxy)
			{
				this.GB_InternetSetting.Height = this.GrpBoxHeight;
				this.PNL_StaticIP.Top = this.PNL_StaticIPY;
				this.PNL_Proxy.Top = this.PNL_ProxyY;
				this.Pnl_Button.Top = this.PNL_ButtonY;
			}
		}

		private void BTN_Save_Click(object sender, EventArgs e)
		{
			Global.WriteLine("TabButton|NetworkSave");
			// Validation runs before any field is changed. An error message stops the save with
			// nothing written.
			string ErrorMessage = this.CheckNetworkSettings();
			if (ErrorMessage != "")
			{
				Global.Alert(ErrorMessage);
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			// Blanks the fields of the unused mode so the empty values are what get saved and
			// compared below.
			this.SetFieldsOnSave();
			StringBuilder ChangeLog = new StringBuilder();
			string NetworkType = "DHCP";
			if (this.CMB_NetworkType.SelectedIndex == 1)
			{
				NetworkType = "STATICIP";
			}
			this.SaveParamValue("NetworkType", NetworkType, ChangeLog);
			this.SaveParamValue("ProxyIP", this.TB_ProxyIP.Text, ChangeLog);
			this.SaveParamValue("ProxyPort", this.TB_ProxyPort.Text, ChangeLog);
			this.SaveParamValue("ProxyUserName", this.TB_ProxyUserName.Text, ChangeLog);
			this.SaveParamValue("ProxyPassword", this.TB_ProxyPassword.Text, ChangeLog);
			this.SaveParamValue("PlayerStaticIP", this.TB_PlayerStaticIP.Text, ChangeLog);
			this.SaveParamValue("PlayerSubNetMask", this.TB_PlayerSubNetMask.Text, ChangeLog);
			this.SaveParamValue("Gateway", this.TB_Gateway.Text, ChangeLog);
			// Static mode with an empty primary DNS saves the default. In DHCP mode the field was
			// just blanked, so if a non-empty DNS was stored, the default is saved instead of the
			// blank.
			if (this.CMB_NetworkType.SelectedIndex == 1 && this.TB_DNSIP.Text == "")
			{
				this.TB_DNSIP.Text = Global.SysParam["DefaultPrimaryDNSIP"];
			}
			else if (Global.SysParam["DNSIP"] != this.TB_DNSIP.Text && this.TB_DNSIP.Text == "")
			{
				this.TB_DNSIP.Text = Global.SysParam["DefaultPrimaryDNSIP"];
			}
			this.SaveParamValue("DNSIP", this.TB_DNSIP.Text, ChangeLog);
			if (this.CMB_NetworkType.SelectedIndex == 1 && this.TB_SecondaryDNSIP.Text == "")
			{
				this.TB_SecondaryDNSIP.Text = Global.SysParam["DefaultSecondaryDNSIP"];
			}
			else if (Global.SysParam["SecondaryDNSIP"] != this.TB_SecondaryDNSIP.Text && this.TB_SecondaryDNSIP.Text == "")
			{
				this.TB_SecondaryDNSIP.Text = Global.SysParam["DefaultSecondaryDNSIP"];
			}
			this.SaveParamValue("SecondaryDNSIP", this.TB_SecondaryDNSIP.Text, ChangeLog);
			// The parameter file is written only when SystemParam reports it exists, but the
			// in-memory values were already updated above.
			if (SystemParam.IsParamExist())
			{
				SystemParam.SaveParamFile();
			}
			// The network is reconfigured only when at least one parameter actually differed from
			// its stored value.
			if (ChangeLog.Length > 0)
			{
				SystemLogs.WriteSyncParamLogs(ChangeLog.ToString());
				if (this.CMB_NetworkType.SelectedIndex == 1)
				{
					NetworkSettings.ConfigureStatic();
				}
				else
				{
					NetworkSettings.ConfigureDHCP();
				}
			}
			ChangeLog = null;
			this.Cursor = Cursors.Default;
			Global.Alert("Internet connection configuration has been saved successfully.");
		}

		/// <summary>
		/// Compares against the stored value, and on a difference appends a log line and updates
		/// Global.SysParam. Unchanged values leave both untouched.
		/// </summary>
		private void SaveParamValue(string ParamName, string Value, StringBuilder objlogfile)
		{
			if (Global.SysParam[ParamName] != Value)
			{
				objlogfile.AppendLine(SystemLogs.Syncpara_LogString(ParamName, Value));
				Global.SysParam[ParamName] = Value;
			}
		}

		private void SetFieldsOnSave()
		{
			if (!this.CB_Proxy.Checked)
			{
				this.TB_ProxyIP.Text = "";
				this.TB_ProxyPassword.Text = "";
				this.TB_ProxyPort.Text = "3128";
				this.TB_ProxyUserName.Text = "";
			}
			if (this.CMB_NetworkType.SelectedIndex == 0)
			{
				this.TB_PlayerStaticIP.Text = "";
				this.TB_Gateway.Text = "";
				this.TB_PlayerSubNetMask.Text = "";
				this.TB_DNSIP.Text = "";
				this.TB_SecondaryDNSIP.Text = "";
			}
		}

		/// <summary>
		/// Returns the first error found, or an empty string. Static fields are checked only in
		/// Static IP mode and proxy fields only when the proxy box is checked. DNS, proxy IP and
		/// port may be left blank.
		/// </summary>
		private string CheckNetworkSettings()
		{
			if (this.CMB_NetworkType.SelectedIndex == 1)
			{
				if (!this.ValidateIPAddress(this.TB_PlayerStaticIP))
				{
					return "Error: Invalid IP address";
				}
				if (!this.ValidateIPAddress(this.TB_PlayerSubNetMask))
				{
					return "Error: Invalid Subnet Mask";
				}
				if (!this.ValidateIPAddress(this.TB_Gateway))
				{
					return "Error: Invalid Gateway";
				}
				if (this.TB_DNSIP.Text.Trim() != "" && !this.ValidateIPAddress(this.TB_DNSIP))
				{
					return "Error: Invalid Primary DNS IP address";
				}
				if (this.TB_SecondaryDNSIP.Text.Trim() != "" && !this.ValidateIPAddress(this.TB_SecondaryDNSIP))
				{
					return "Error: Invalid Secondary DNS IP address";
				}
			}
			if (this.CB_Proxy.Checked)
			{
				if (this.TB_ProxyIP.Text.Trim() != "" && !this.ValidateIPAddress(this.TB_ProxyIP))
				{
					return "Error: Invalid Proxy IP address";
				}
				if (this.TB_ProxyPort.Text.Trim() != "" && !this.ValidatePort(this.TB_ProxyPort.Text.Trim()))
				{
					return "Error: Invalid IP port";
				}
			}
			return "";
		}

		private bool ValidateIPAddress(TextBox TB_IPAddress)
		{
			bool IsValid = true;
			string IPAddress = TB_IPAddress.Text.Trim();
			if (IPAddress.IndexOf("+") > -1 || IPAddress.IndexOf("-") > -1)
			{
				IsValid = false;
			}
			string[] Octets = IPAddress.Split(new char[] { '.' });
			if (Octets.Length != 4)
			{
				IsValid = false;
			}
			for (int i = 0; i < Octets.Length; i++)
			{
				if (Octets[i] == "")
				{
					IsValid = false;
				}
				int Octet = -1;
				if (!int.TryParse(Octets[i], out Octet))
				{
					IsValid = false;
				}
				if (Octet < 0 || Octet > 255)
				{
					IsValid = false;
				}
			}
			if (!IsValid)
			{
				// The failing box gets focus so the user lands on it after the alert.
				TB_IPAddress.Focus();
			}
			return IsValid;
		}

		private bool ValidatePort(string Port)
		{
			bool IsValid = true;
			if (Port.IndexOf("+") > -1 || Port.IndexOf("-") > -1)
			{
				IsValid = false;
			}
			int PortNumber = 0;
			// A failed parse leaves 0, which the range check rejects. The 9999 ceiling matches the
			// four-character limit on TB_ProxyPort. Focus always goes to TB_ProxyPort whatever
			// string was passed.
			int.TryParse(Port, out PortNumber);
			if (PortNumber <= 0 || PortNumber > 9999)
			{
				IsValid = false;
			}
			if (!IsValid)
			{
				TB_ProxyPort.Focus();
			}
			return IsValid;
		}

		private void BTN_Login_Click(object sender, EventArgs e)
		{
			this.SaveCalled();
		}

		/// <summary>
		/// Decodes Base64 into ASCII text. Empty or null input gives an empty string, and input
		/// that is not valid Base64 is returned unchanged.
		/// </summary>
		private string Decrypt(string Data)
		{
			if (Data == "" || Data == null)
			{
				return "";
			}
			try
			{
				byte[] bytes = Convert.FromBase64String(Data);
				return Encoding.ASCII.GetString(bytes, 0, bytes.Length);
			}
			catch
			{
				return Data;
			}
		}

		/// <summary>
		/// Handles the login step for both the button and the Enter key. The decoded stored
		/// AdminPassword is compared with the trimmed input.
		/// </summary>
		private void SaveCalled()
		{
			if (this.TB_Password.Text.Trim() == "")
			{
				this.TB_Password.Focus();
				Global.Alert("Please enter password");
			}
			else
			{
				string AdminPassword = "";
				if (Global.SysParam["AdminPassword"] != null)
				{
					AdminPassword = this.Decrypt(Global.SysParam["AdminPassword"]);
				}
				if (AdminPassword == this.TB_Password.Text.Trim())
				{
					this.GB_Login.Visible = false;
					this.GB_InternetSetting.Visible = true;
					// Setting SelectedIndex and Checked fires the handlers that show the panels
					// and fill the fields. WinForms raises these only when the value actually
					// changes. An unrecognised NetworkType leaves the combo as it was.
					if (Global.SysParam["NetworkType"] == "DHCP")
					{
						this.CMB_NetworkType.SelectedIndex = 0;
					}
					if (Global.SysParam["NetworkType"] == "STATICIP")
					{
						this.CMB_NetworkType.SelectedIndex = 1;
					}
					if (Global.SysParam["ProxyIP"] != "" && Global.SysParam["ProxyPort"] != "")
					{
						this.CB_Proxy.Checked = true;
					}
					else
					{
						this.CB_Proxy.Checked = false;
					}
				}
				else
				{
					Global.Alert("Error: Invalid password.");
				}
				// The password box is cleared after both success and failure.
				this.TB_Password.Text = "";
			}
		}

		private void TB_Password_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter arrives as a carriage return in KeyPress and triggers the same login check as
			// the button.
			if (e.KeyChar == '\r')
			{
				this.SaveCalled();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The positions and sizes set here are the baseline the constructor
		/// records for restacking. Both optional panels and the button panel start hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.GB_InternetSetting = new System.Windows.Forms.Panel();
			this.CB_Proxy = new System.Windows.Forms.CheckBox();
			this.CMB_NetworkType = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.Pnl_Button = new System.Windows.Forms.Panel();
			this.BTN_Save = new System.Windows.Forms.Button();
			this.PNL_Proxy = new System.Windows.Forms.Panel();
			this.TB_ProxyPassword = new System.Windows.Forms.TextBox();
			this.TB_ProxyUserName = new System.Windows.Forms.TextBox();
			this.TB_ProxyPort = new System.Windows.Forms.TextBox();
			this.TB_ProxyIP = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.PNL_StaticIP = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.TB_PlayerSubNetMask = new System.Windows.Forms.TextBox();
			this.TB_SecondaryDNSIP = new System.Windows.Forms.TextBox();
			this.TB_Gateway = new System.Windows.Forms.TextBox();
			this.TB_DNSIP = new System.Windows.Forms.TextBox();
			this.TB_PlayerStaticIP = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.GB_Login = new System.Windows.Forms.Panel();
			this.TB_Password = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.BTN_Login = new System.Windows.Forms.Button();
			this.LBL_Pswd = new System.Windows.Forms.Label();
			this.GB_InternetSetting.SuspendLayout();
			this.Pnl_Button.SuspendLayout();
			this.PNL_Proxy.SuspendLayout();
			this.PNL_StaticIP.SuspendLayout();
			this.GB_Login.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			this.GB_InternetSetting.BackColor = System.Drawing.Color.Transparent;
			this.GB_InternetSetting.Controls.Add(this.CB_Proxy);
			this.GB_InternetSetting.Controls.Add(this.CMB_NetworkType);
			this.GB_InternetSetting.Controls.Add(this.label2);
			this.GB_InternetSetting.Controls.Add(this.label1);
			this.GB_InternetSetting.Controls.Add(this.Pnl_Button);
			this.GB_InternetSetting.Controls.Add(this.PNL_Proxy);
			this.GB_InternetSetting.Controls.Add(this.PNL_StaticIP);
			this.GB_InternetSetting.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.GB_InternetSetting.ForeColor = System.Drawing.Color.White;
			this.GB_InternetSetting.Location = new System.Drawing.Point(0, 0);
			this.GB_InternetSetting.Margin = new System.Windows.Forms.Padding(0);
			this.GB_InternetSetting.Name = "GB_InternetSetting";
			this.GB_InternetSetting.Size = new System.Drawing.Size(685, 388);
			this.GB_InternetSetting.TabIndex = 10;
			this.GB_InternetSetting.Text = "Update Network Settings";
			this.CB_Proxy.AutoSize = true;
			this.CB_Proxy.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.CB_Proxy.Location = new System.Drawing.Point(539, 53);
			this.CB_Proxy.Name = "CB_Proxy";
			this.CB_Proxy.Size = new System.Drawing.Size(15, 14);
			this.CB_Proxy.TabIndex = 18;
			this.CB_Proxy.UseVisualStyleBackColor = true;
			this.CB_Proxy.CheckedChanged += new System.EventHandler(CB_Proxy_CheckedChanged);
			this.CMB_NetworkType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CMB_NetworkType.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.CMB_NetworkType.FormattingEnabled = true;
			this.CMB_NetworkType.Items.AddRange(new object[] { "DHCP", "Static IP" });
			this.CMB_NetworkType.Location = new System.Drawing.Point(207, 47);
			this.CMB_NetworkType.Name = "CMB_NetworkType";
			this.CMB_NetworkType.Size = new System.Drawing.Size(191, 21);
			this.CMB_NetworkType.TabIndex = 17;
			this.CMB_NetworkType.SelectedIndexChanged += new System.EventHandler(CMB_NetworkType_SelectedIndexChanged);
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label2.Location = new System.Drawing.Point(495, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 16;
			this.label2.Text = "Proxy";
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label1.Location = new System.Drawing.Point(110, 50);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(97, 13);
			this.label1.TabIndex = 15;
			this.label1.Text = "Network Type";
			this.Pnl_Button.BackColor = System.Drawing.Color.Transparent;
			this.Pnl_Button.Controls.Add(this.BTN_Save);
			this.Pnl_Button.ForeColor = System.Drawing.Color.White;
			this.Pnl_Button.Location = new System.Drawing.Point(0, 342);
			this.Pnl_Button.Margin = new System.Windows.Forms.Padding(0);
			this.Pnl_Button.Name = "Pnl_Button";
			this.Pnl_Button.Size = new System.Drawing.Size(685, 30);
			this.Pnl_Button.TabIndex = 14;
			this.Pnl_Button.Visible = false;
			this.BTN_Save.BackColor = System.Drawing.Color.White;
			this.BTN_Save.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
			this.BTN_Save.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BTN_Save.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.BTN_Save.ForeColor = System.Drawing.Color.White;
			this.BTN_Save.Location = new System.Drawing.Point(299, 1);
			this.BTN_Save.Name = "BTN_Save";
			this.BTN_Save.Size = new System.Drawing.Size(87, 28);
			this.BTN_Save.TabIndex = 0;
			this.BTN_Save.Text = "Save";
			this.BTN_Save.UseVisualStyleBackColor = false;
			this.BTN_Save.Click += new System.EventHandler(BTN_Save_Click);
			this.PNL_Proxy.Controls.Add(this.TB_ProxyPassword);
			this.PNL_Proxy.Controls.Add(this.TB_ProxyUserName);
			this.PNL_Proxy.Controls.Add(this.TB_ProxyPort);
			this.PNL_Proxy.Controls.Add(this.TB_ProxyIP);
			this.PNL_Proxy.Controls.Add(this.label11);
			this.PNL_Proxy.Controls.Add(this.label10);
			this.PNL_Proxy.Controls.Add(this.label9);
			this.PNL_Proxy.Controls.Add(this.label8);
			this.PNL_Proxy.Location = new System.Drawing.Point(90, 235);
			this.PNL_Proxy.Name = "PNL_Proxy";
			this.PNL_Proxy.Size = new System.Drawing.Size(501, 96);
			this.PNL_Proxy.TabIndex = 20;
			this.PNL_Proxy.Visible = false;
			this.TB_ProxyPassword.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_ProxyPassword.Location = new System.Drawing.Point(258, 60);
			this.TB_ProxyPassword.Name = "TB_ProxyPassword";
			this.TB_ProxyPassword.Size = new System.Drawing.Size(206, 21);
			this.TB_ProxyPassword.TabIndex = 27;
			this.TB_ProxyUserName.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_ProxyUserName.Location = new System.Drawing.Point(23, 60);
			this.TB_ProxyUserName.Name = "TB_ProxyUserName";
			this.TB_ProxyUserName.Size = new System.Drawing.Size(187, 21);
			this.TB_ProxyUserName.TabIndex = 26;
			this.TB_ProxyPort.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_ProxyPort.Location = new System.Drawing.Point(258, 18);
			this.TB_ProxyPort.MaxLength = 4;
			this.TB_ProxyPort.Name = "TB_ProxyPort";
			this.TB_ProxyPort.Size = new System.Drawing.Size(125, 21);
			this.TB_ProxyPort.TabIndex = 25;
			this.TB_ProxyIP.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_ProxyIP.Location = new System.Drawing.Point(23, 17);
			this.TB_ProxyIP.Name = "TB_ProxyIP";
			this.TB_ProxyIP.Size = new System.Drawing.Size(187, 21);
			this.TB_ProxyIP.TabIndex = 21;
			this.label11.AutoSize = true;
			this.label11.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label11.Location = new System.Drawing.Point(254, 43);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(111, 13);
			this.label11.TabIndex = 24;
			this.label11.Text = "Proxy Password";
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label10.Location = new System.Drawing.Point(20, 43);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(115, 13);
			this.label10.TabIndex = 23;
			this.label10.Text = "Proxy Username";
			this.label9.AutoSize = true;
			this.label9.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label9.Location = new System.Drawing.Point(254, 0);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(76, 13);
			this.label9.TabIndex = 22;
			this.label9.Text = "Proxy Port";
			this.label8.AutoSize = true;
			this.label8.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label8.Location = new System.Drawing.Point(20, 0);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(120, 13);
			this.label8.TabIndex = 21;
			this.label8.Text = "Proxy IP Address";
			this.PNL_StaticIP.Controls.Add(this.label4);
			this.PNL_StaticIP.Controls.Add(this.TB_PlayerSubNetMask);
			this.PNL_StaticIP.Controls.Add(this.TB_SecondaryDNSIP);
			this.PNL_StaticIP.Controls.Add(this.TB_Gateway);
			this.PNL_StaticIP.Controls.Add(this.TB_DNSIP);
			this.PNL_StaticIP.Controls.Add(this.TB_PlayerStaticIP);
			this.PNL_StaticIP.Controls.Add(this.label7);
			this.PNL_StaticIP.Controls.Add(this.label6);
			this.PNL_StaticIP.Controls.Add(this.label5);
			this.PNL_StaticIP.Controls.Add(this.label3);
			this.PNL_StaticIP.Location = new System.Drawing.Point(90, 75);
			this.PNL_StaticIP.Name = "PNL_StaticIP";
			this.PNL_StaticIP.Size = new System.Drawing.Size(501, 154);
			this.PNL_StaticIP.TabIndex = 19;
			this.PNL_StaticIP.Visible = false;
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label4.Location = new System.Drawing.Point(254, 13);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(155, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Primary DNS Server IP";
			this.TB_PlayerSubNetMask.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_PlayerSubNetMask.Location = new System.Drawing.Point(23, 129);
			this.TB_PlayerSubNetMask.Name = "TB_PlayerSubNetMask";
			this.TB_PlayerSubNetMask.Size = new System.Drawing.Size(187, 21);
			this.TB_PlayerSubNetMask.TabIndex = 7;
			this.TB_SecondaryDNSIP.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_SecondaryDNSIP.Location = new System.Drawing.Point(258, 81);
			this.TB_SecondaryDNSIP.Name = "TB_SecondaryDNSIP";
			this.TB_SecondaryDNSIP.Size = new System.Drawing.Size(206, 21);
			this.TB_SecondaryDNSIP.TabIndex = 9;
			this.TB_Gateway.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_Gateway.Location = new System.Drawing.Point(23, 81);
			this.TB_Gateway.Name = "TB_Gateway";
			this.TB_Gateway.Size = new System.Drawing.Size(187, 21);
			this.TB_Gateway.TabIndex = 6;
			this.TB_DNSIP.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_DNSIP.Location = new System.Drawing.Point(258, 31);
			this.TB_DNSIP.Name = "TB_DNSIP";
			this.TB_DNSIP.Size = new System.Drawing.Size(206, 21);
			this.TB_DNSIP.TabIndex = 8;
			this.TB_PlayerStaticIP.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_PlayerStaticIP.Location = new System.Drawing.Point(23, 31);
			this.TB_PlayerStaticIP.Name = "TB_PlayerStaticIP";
			this.TB_PlayerStaticIP.Size = new System.Drawing.Size(187, 21);
			this.TB_PlayerStaticIP.TabIndex = 5;
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label7.Location = new System.Drawing.Point(20, 112);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(89, 13);
			this.label7.TabIndex = 4;
			this.label7.Text = "Subnet Mask";
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label6.Location = new System.Drawing.Point(254, 64);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(172, 13);
			this.label6.TabIndex = 3;
			this.label6.Text = "Secondary DNS Server IP";
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label5.Location = new System.Drawing.Point(20, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(63, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Gateway";
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.label3.Location = new System.Drawing.Point(20, 13);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(78, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "IP Address";
			this.GB_Login.BackColor = System.Drawing.Color.Transparent;
			this.GB_Login.Controls.Add(this.TB_Password);
			this.GB_Login.Controls.Add(this.panel1);
			this.GB_Login.Controls.Add(this.LBL_Pswd);
			this.GB_Login.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.GB_Login.ForeColor = System.Drawing.Color.White;
			this.GB_Login.Location = new System.Drawing.Point(0, 0);
			this.GB_Login.Margin = new System.Windows.Forms.Padding(0);
			this.GB_Login.Name = "GB_Login";
			this.GB_Login.Size = new System.Drawing.Size(685, 187);
			this.GB_Login.TabIndex = 21;
			this.GB_Login.Text = "Update Network Settings";
			this.TB_Password.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.TB_Password.Location = new System.Drawing.Point(263, 44);
			this.TB_Password.Name = "TB_Password";
			this.TB_Password.PasswordChar = '*';
			this.TB_Password.Size = new System.Drawing.Size(194, 21);
			this.TB_Password.TabIndex = 11;
			this.TB_Password.KeyPress += new System.Windows.Forms.KeyPressEventHandler(TB_Password_KeyPress);
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Controls.Add(this.BTN_Login);
			this.panel1.Location = new System.Drawing.Point(91, 79);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(502, 42);
			this.panel1.TabIndex = 10;
			this.BTN_Login.BackColor = System.Drawing.Color.White;
			this.BTN_Login.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
			this.BTN_Login.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BTN_Login.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.BTN_Login.ForeColor = System.Drawing.Color.White;
			this.BTN_Login.Location = new System.Drawing.Point(203, 7);
			this.BTN_Login.Name = "BTN_Login";
			this.BTN_Login.Size = new System.Drawing.Size(87, 28);
			this.BTN_Login.TabIndex = 0;
			this.BTN_Login.Text = "Login";
			this.BTN_Login.UseVisualStyleBackColor = false;
			this.BTN_Login.Click += new System.EventHandler(BTN_Login_Click);
			this.LBL_Pswd.AutoSize = true;
			this.LBL_Pswd.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
			this.LBL_Pswd.Location = new System.Drawing.Point(194, 47);
			this.LBL_Pswd.Name = "LBL_Pswd";
			this.LBL_Pswd.Size = new System.Drawing.Size(69, 13);
			this.LBL_Pswd.TabIndex = 2;
			this.LBL_Pswd.Text = "Password";
			this.AutoScaleDimensions = new System.Drawing.SizeF(7f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.GB_Login);
			this.Controls.Add(this.GB_InternetSetting);
			this.Font = new System.Drawing.Font("Verdana", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ForeColor = System.Drawing.Color.White;
			this.Name = "UC_NetworkSetting";
			this.Size = new System.Drawing.Size(685, 400);
			this.Load += new System.EventHandler(UC_NetworkSetting_Load);
			this.VisibleChanged += new System.EventHandler(UC_NetworkSetting_VisibleChanged);
			this.GB_InternetSetting.ResumeLayout(false);
			this.GB_InternetSetting.PerformLayout();
			this.Pnl_Button.ResumeLayout(false);
			this.PNL_Proxy.ResumeLayout(false);
			this.PNL_Proxy.PerformLayout();
			this.PNL_StaticIP.ResumeLayout(false);
			this.PNL_StaticIP.PerformLayout();
			this.GB_Login.ResumeLayout(false);
			this.GB_Login.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
