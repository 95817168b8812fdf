/*
 * A hidden, fully transparent form that owns the tray icon and starts the application from its
 * Load event. Load sets up logging and system variables, starts the connection thread, sets the
 * master volume, turns off power options, then creates two hidden channel forms and the main form.
 * Tray clicks and the context menu show, restore or hide the main form. Quit closes every form,
 * hides the icon and hands off to Global.CloseApplication. ObjFrm is null before Load finishes and
 * after quitting, and every handler checks it first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Configuration.Install;
using System.ComponentModel;

namespace SolvoRix
{
    public class FRM_Tray : Form
    {
        /// <summary>
        /// Created at load and kept hidden. They are closed only by CloseApplication.
        /// </summary>
        private Form ObjFrmChannelA ;
        private Form ObjFrmChannelB ;

        /// <summary>
        /// The main form that the tray icon and menu act on. A null value means it was never
        /// created or has already been closed.
        /// </summary>
        private Form ObjFrm;

        private System.Windows.Forms.NotifyIcon Notify_App;
        private System.Windows.Forms.ContextMenuStrip CMenu_App;
        private System.Windows.Forms.ToolStripMenuItem CMenu_App_Show;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem CMenu_App_Quit;
        private System.ComponentModel.IContainer components = null;

        public FRM_Tray()
        {
            
            InitializeComponent();
            // The designer also sets Opacity 0 and ShowInTaskbar false. Together these keep this
            // host form from ever being seen.
            this.Visible = false;
            this.TopLevel = true;
        }

        private void FRM_Tray_Load(object sender, EventArgs e)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FRM_Tray));
            // Loads the same "$this.Icon" resource the designer uses for the form, so the tray
            // shows the application's icon.
            this.Notify_App.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));

            SystemParam.SetWriteLogFileFlag(true);
            Global.WriteLine("Startup|Start Application...");

            bool blnResult = Global.InitSystemVariables();
            // On failure no forms are created and ObjFrm stays null. Tray clicks then do nothing,
            // while Quit still works.
            if (!blnResult) return;

            
            Global.WriteLine("Startup|TrayIcon Loaded");

            Global.StartConnectionThread("Startup", true);
            Global.SetMasterVolume();
            
            PowerManagement.TurnOffPowerOptions();

            
            
            this.ObjFrmChannelA = new ChannelA();
            // Show creates the window and runs the form's Load. Hiding it afterwards leaves it
            // running with no visible window.
            ObjFrmChannelA.Show();

            ObjFrmChannelA.Visible = false;


            this.ObjFrmChannelB = new ChannelB();
            ObjFrmChannelB.Show();

            ObjFrmChannelB.Visible = false;


            this.ObjFrm  = new FRM_Main();
            ObjFrm.Show();

            // The main form is hidden only when the value is exactly "1". A missing value or any
            // other value leaves it shown.
            if (Global.SysParam["HideMusicPlayer"] != null)
            {
                if (Global.SysParam["HideMusicPlayer"] == "1")
                {
                    ObjFrm.Visible = false;
                }
            }
        }

        private void CMenu_App_Quit_Click(object sender, EventArgs e)
        {
            Global.WriteLine("TrayMenu|Quit Application");
            CloseApplication();
        }

        private void CMenu_App_Show_Click(object sender, EventArgs e)
        {
            if (ObjFrm == null) return;
            // Acts as a toggle based on the form's current visibility. The tray menu label is
            // refreshed separately by ToggelMenu.
            if (ObjFrm.Visible == false)
            {
                Global.WriteLine("TrayMenu|Show Application");
                ObjFrm.Show();
            }
            else
            {
                Global.WriteLine("TrayMenu|Hide Application");
                ObjFrm.Visible = false;
            }
        }

        private void Notify_App_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if(ObjFrm == null) return;


            // A minimized form is restored to the state named in Global.WindowState. Any value
            // other than "Normal" or "Maximized" leaves it minimized. A form that is visible and
            // not minimized is only brought to the front.
            if (e.Button == MouseButtons.Left) 
            {
                if (ObjFrm.Visible == false)
                {
                    ToggelMenu();
                    ObjFrm.Show();
                }
                else
                {
                    if(ObjFrm.WindowState == FormWindowState.Minimized)
                    {
                        if(Global.WindowState == "Normal") ObjFrm.WindowState = FormWindowState.Normal;
                        else if (Global.WindowState == "Maximized") ObjFrm.WindowState = FormWindowState.Maximized;
                    }
                    else ObjFrm.Activate();
                }
                
            }
            if (e.Button == MouseButtons.Right) 
            {
                // Runs before the context menu opens, so its Show/Hide label matches the main
                // form's visibility.
                ToggelMenu();
            }
        }

        private void CloseApplication()
        {
            if ( ObjFrm != null) 
            {
                ObjFrm.Close();
                ObjFrm.Dispose();
            }
            ObjFrm = null;

            if (ObjFrmChannelA != null)
            {
                ObjFrmChannelA.Close();
                ObjFrmChannelA.Dispose();
            }

            if (ObjFrmChannelB != null)
            {
                ObjFrmChannelB.Close();
                ObjFrmChannelB.Dispose();
            }

            ObjFrmChannelA = null;
            ObjFrmChannelB = null;

            // Hiding the icon before exit stops it from lingering in the notification area until
            // the mouse passes over it.
            Notify_App.Visible = false;
            Global.CloseApplication();
            
        }

        private void ToggelMenu()
        {
            // The item is found by its Name, "CMenu_App_Show". Callers check ObjFrm for null
            // first, because this reads ObjFrm.Visible.
            if (CMenu_App.Items["CMenu_App_Show"] != null) 
            {
                if (ObjFrm.Visible == false) CMenu_App.Items["CMenu_App_Show"].Text = "Show Application";
                else CMenu_App.Items["CMenu_App_Show"].Text = "Hide Application";
            }
        }


        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                // Notify_App is disposed directly and again through the container that owns it.
                this.Notify_App.Dispose();
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FRM_Tray));
            this.Notify_App = new System.Windows.Forms.NotifyIcon(this.components);
            this.CMenu_App = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.CMenu_App_Show = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.CMenu_App_Quit = new System.Windows.Forms.ToolStripMenuItem();
            this.CMenu_App.SuspendLayout();
            this.SuspendLayout();
            // 
            // Notify_App
            // 
            this.Notify_App.BalloonTipText = "UMix Music Player";
            this.Notify_App.BalloonTipTitle = "UMix Music Player";
            this.Notify_App.ContextMenuStrip = this.CMenu_App;
            this.Notify_App.Text = "UMix Music Player";
            this.Notify_App.Visible = true;
            this.Notify_App.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Notify_App_MouseClick);
            // 
            // CMenu_App
            // 
            this.CMenu_App.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CMenu_App_Show,
            this.toolStripSeparator1,
            this.CMenu_App_Quit});
            this.CMenu_App.Name = "CMenu_App";
            this.CMenu_App.Size = new System.Drawing.Size(168, 54);
            // 
            // CMenu_App_Show
            // 
            this.CMenu_App_Show.Image = global::SolvoRix.Properties.Resources.HomeHS;
            this.CMenu_App_Show.Name = "CMenu_App_Show";
            this.CMenu_App_Show.Size = new System.Drawing.Size(167, 22);
            this.CMenu_App_Show.Text = "Show Application";
            this.CMenu_App_Show.Click += new System.EventHandler(this.CMenu_App_Show_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(164, 6);
            // 
            // CMenu_App_Quit
            // 
            this.CMenu_App_Quit.Image = global::SolvoRix.Properties.Resources.DeleteHS;
            this.CMenu_App_Quit.Name = "CMenu_App_Quit";
            this.CMenu_App_Quit.Size = new System.Drawing.Size(167, 22);
            this.CMenu_App_Quit.Text = "Quit";
            this.CMenu_App_Quit.Click += new System.EventHandler(this.CMenu_App_Quit_Click);
            // 
            // FRM_Tray
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(45, 19);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FRM_Tray";
            this.Opacity = 0;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UMix Music Player";
            this.Load += new System.EventHandler(this.FRM_Tray_Load);
            this.CMenu_App.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        

        #endregion

    }
}
