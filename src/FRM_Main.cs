/*
 * Hosts the tray-controlled window and, through a one-second timer, drives the connection schedule
 * kept in Global. Each tick first mirrors Global.MakeConnectionLogString into the Update tab. It
 * then checks the advertisement window and the standard connection against the current time,
 * starting or stopping the single connection thread through Global. Sync Now goes through the same
 * Global.StartConnectionThread, so it is refused while any connection thread is alive. A user
 * close only hides the window, so the timer keeps running until the application exits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolvoRix
{
    /// <summary>
    /// The main window the tray shows and hides: Home (now playing), Network settings and Update
    /// (Sync Now and the connection log). Its timer starts the scheduled connections.
    /// </summary>
    public class FRM_Main : Form
    {
        /// <summary>
        /// Owns Timer_Connection, so Dispose below also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TabControl TC_Main;
        private TabPage TP_Home;
        private TabPage TP_Network;
        private TabPage TP_Update;
        private UC_MainMenu UC_Home;
        private UC_NetworkSetting UC_Network;
        private Button BTN_SyncNow;
        private TextBox TB_ConnectionLog;
        private Timer Timer_Connection;

        public FRM_Main()
        {
            InitializeComponent();
        }

        private void FRM_Main_Load(object sender, EventArgs e)
        {
            Global.WriteLine("Startup|Main window loaded");
            // Load fires the first time the window is shown, so scheduled connections are only
            // checked from then on.
            Timer_Connection.Start();
        }

        private void FRM_Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the window only hides it; the tray shows it again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling and hiding keeps the form and its timer alive; other close reasons,
                // such as Application.Exit from Global.CloseApplication, are let through.
                e.Cancel = true;
                Visible = false;
            }
        }

        private void FRM_Main_Resize(object sender, EventArgs e)
        {
            // Minimized is never recorded, so Global.WindowState keeps the last Normal or
            // Maximized state.
            if (WindowState == FormWindowState.Normal || WindowState == FormWindowState.Maximized)
                Global.WindowState = WindowState.ToString();
        }

        private void BTN_SyncNow_Click(object sender, EventArgs e)
        {
            Global.WriteLine("UpdateTab|Sync Now");
            // IsAppStart is false, so the schedule validation done at application start is skipped
            // here.
            Global.StartConnectionThread("Manually", false);
        }

        private void Timer_Connection_Tick(object sender, EventArgs e)
        {
            // CRLF is first folded to LF and then every LF expanded, so mixed endings all become
            // Environment.NewLine without doubling the carriage return. Assigning only on change
            // avoids rewriting the box every second.
            string ConnectionLog = Global.MakeConnectionLogString.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            if (TB_ConnectionLog.Text != ConnectionLog) TB_ConnectionLog.Text = ConnectionLog;

            DateTime Now = Global.GetDateTimeInDate();

            // Advertisement window
            if (Global.SysParam["ApplyAdvUpdateControl"] == "1")
            {
                if (Now >= Global.AdvIntervalConnectionStartTime)
                {
                    Global.WriteLine("ConnectionTimer|Start advertisement connection");
                    Global.IsAdvConnectionStart = true;
                    // The end time is set before the thread starts. The next start time is set
                    // after it; if that time did not move past Now, this branch would fire again
                    // on the next tick.
                    SystemParam.SetAdvConnectionEndTime();
                    Global.StartConnectionThread("AdvUpdatetime", false);
                    SystemParam.SetAdvConnctionStartTime();
                }
                else if (Global.IsAdvConnectionStart && Now >= Global.AdvAutoConnectionEndTime)
                {
                    Global.WriteLine("ConnectionTimer|Advertisement download window ended");
                    Global.IsAdvConnectionStart = false;
                }
            }

            // Standard connection
            if (Now >= Global.IntervalConnectionStartTime)
            {
                Global.WriteLine("ConnectionTimer|Start standard connection");
                Global.StartConnectionThread("Updatetime", false);
                SystemParam.SetStdConnctionStartTime();
            }
            else if (Global.IsConnectionStart && !Global.IsAdvConnectionStart && Now > Global.ConnectionEndTime)
            {
                Global.WriteLine("ConnectionTimer|Connection time is over");
                Global.StopConnectionThread();
                DownloadManager.ForceConnectionClosed();
            }
        }

        /// <summary>
        /// Runs Windows Forms disposal; components is null only if InitializeComponent never ran.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TC_Main = new System.Windows.Forms.TabControl();
            this.TP_Home = new System.Windows.Forms.TabPage();
            this.TP_Network = new System.Windows.Forms.TabPage();
            this.TP_Update = new System.Windows.Forms.TabPage();
            this.UC_Home = new SolvoRix.UC_MainMenu();
            this.UC_Network = new SolvoRix.UC_NetworkSetting();
            this.BTN_SyncNow = new System.Windows.Forms.Button();
            this.TB_ConnectionLog = new System.Windows.Forms.TextBox();
            this.Timer_Connection = new System.Windows.Forms.Timer(this.components);
            this.TC_Main.SuspendLayout();
            this.TP_Home.SuspendLayout();
            this.TP_Network.SuspendLayout();
            this.TP_Update.SuspendLayout();
            this.SuspendLayout();
            // 
            // TC_Main
            // 
            this.TC_Main.Controls.Add(this.TP_Home);
            this.TC_Main.Controls.Add(this.TP_Network);
            this.TC_Main.Controls.Add(this.TP_Update);
            this.TC_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TC_Main.Name = "TC_Main";
            // 
            // TP_Home
            // 
            this.TP_Home.Controls.Add(this.UC_Home);
            this.TP_Home.Name = "TP_Home";
            this.TP_Home.Text = "Home";
            this.UC_Home.Location = new System.Drawing.Point(3, 3);
            this.UC_Home.Name = "UC_Home";
            // 
            // TP_Network
            // 
            this.TP_Network.Controls.Add(this.UC_Network);
            this.TP_Network.Name = "TP_Network";
            this.TP_Network.Text = "Network";
            this.UC_Network.Location = new System.Drawing.Point(3, 3);
            this.UC_Network.Name = "UC_Network";
            // 
            // TP_Update
            // 
            this.TP_Update.Controls.Add(this.BTN_SyncNow);
            this.TP_Update.Controls.Add(this.TB_ConnectionLog);
            this.TP_Update.Name = "TP_Update";
            this.TP_Update.Text = "Update";
            this.BTN_SyncNow.Location = new System.Drawing.Point(12, 12);
            this.BTN_SyncNow.Name = "BTN_SyncNow";
            this.BTN_SyncNow.Size = new System.Drawing.Size(120, 28);
            this.BTN_SyncNow.Text = "Sync Now";
            this.BTN_SyncNow.Click += new System.EventHandler(this.BTN_SyncNow_Click);
            this.TB_ConnectionLog.Location = new System.Drawing.Point(12, 50);
            this.TB_ConnectionLog.Multiline = true;
            this.TB_ConnectionLog.Name = "TB_ConnectionLog";
            this.TB_ConnectionLog.ReadOnly = true;
            this.TB_ConnectionLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.TB_ConnectionLog.Size = new System.Drawing.Size(660, 340);
            // 
            // Timer_Connection
            // 
            this.Timer_Connection.Interval = 1000;
            this.Timer_Connection.Tick += new System.EventHandler(this.Timer_Connection_Tick);
            // 
            // FRM_Main
            // 
            this.ClientSize = new System.Drawing.Size(700, 440);
            this.Controls.Add(this.TC_Main);
            this.Name = "FRM_Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UMix Music Player";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FRM_Main_FormClosing);
            this.Load += new System.EventHandler(this.FRM_Main_Load);
            this.Resize += new System.EventHandler(this.FRM_Main_Resize);
            this.TC_Main.ResumeLayout(false);
            this.TP_Home.ResumeLayout(false);
            this.TP_Network.ResumeLayout(false);
            this.TP_Update.ResumeLayout(false);
            this.TP_Update.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
