namespace SolvoRix
{
    partial class UC_MainMenu
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Timer_MainMenu = new System.Windows.Forms.Timer(this.components);
            this.LBL_ZoneB = new System.Windows.Forms.Label();
            this.LBL_ZoneA = new System.Windows.Forms.Label();
            this.LBL_ASongName = new System.Windows.Forms.Label();
            this.LBL_AArtistName = new System.Windows.Forms.Label();
            this.LBL_APlayListName = new System.Windows.Forms.Label();
            this.LBL_BSongName = new System.Windows.Forms.Label();
            this.LBL_BArtistName = new System.Windows.Forms.Label();
            this.LBL_BPlayListName = new System.Windows.Forms.Label();
            this.GB_Home = new System.Windows.Forms.Panel();
            this.LBL_BMsgName_Cap = new System.Windows.Forms.Label();
            this.LBL_BMsgName = new System.Windows.Forms.Label();
            this.LBL_AMsgName_Cap = new System.Windows.Forms.Label();
            this.LBL_AMsgName = new System.Windows.Forms.Label();
            this.LBL_BPlayListName_Cap = new System.Windows.Forms.Label();
            this.LBL_BArtistName_Cap = new System.Windows.Forms.Label();
            this.LBL_BSongName_Cap = new System.Windows.Forms.Label();
            this.LBL_APlayListName_Cap = new System.Windows.Forms.Label();
            this.LBL_AArtistName_Cap = new System.Windows.Forms.Label();
            this.LBL_ASongName_Cap = new System.Windows.Forms.Label();
            this.PB_BProgressBar = new System.Windows.Forms.PictureBox();
            this.PB_BProgressBarBG = new System.Windows.Forms.PictureBox();
            this.LBL_ARemainingTime = new System.Windows.Forms.Label();
            this.PB_AProgressBar = new System.Windows.Forms.PictureBox();
            this.PB_AProgressBarBG = new System.Windows.Forms.PictureBox();
            this.LBL_BRemainingTime = new System.Windows.Forms.Label();
            this.btn_next_B = new System.Windows.Forms.PictureBox();
            this.btn_play_pause_B = new System.Windows.Forms.PictureBox();
            this.btn_next_A = new System.Windows.Forms.PictureBox();
            this.btn_play_pause_A = new System.Windows.Forms.PictureBox();
            this.PB_ZoneB = new System.Windows.Forms.PictureBox();
            this.PB_ZoneA = new System.Windows.Forms.PictureBox();
            this.GB_Home.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PB_BProgressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_BProgressBarBG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_AProgressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_AProgressBarBG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_next_B)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_play_pause_B)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_next_A)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_play_pause_A)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_ZoneB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_ZoneA)).BeginInit();
            this.SuspendLayout();
            // 
            // Timer_MainMenu
            // 
            this.Timer_MainMenu.Interval = 500;
            this.Timer_MainMenu.Tick += new System.EventHandler(this.Timer_MainMenu_Tick);
            // 
            // LBL_ZoneB
            // 
            this.LBL_ZoneB.AutoSize = true;
            this.LBL_ZoneB.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_ZoneB.ForeColor = System.Drawing.Color.Black;
            this.LBL_ZoneB.Location = new System.Drawing.Point(141, 220);
            this.LBL_ZoneB.Name = "LBL_ZoneB";
            this.LBL_ZoneB.Size = new System.Drawing.Size(51, 13);
            this.LBL_ZoneB.TabIndex = 3;
            this.LBL_ZoneB.Text = "Zone B";
            // 
            // LBL_ZoneA
            // 
            this.LBL_ZoneA.AutoSize = true;
            this.LBL_ZoneA.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_ZoneA.ForeColor = System.Drawing.Color.Black;
            this.LBL_ZoneA.Location = new System.Drawing.Point(140, 63);
            this.LBL_ZoneA.Name = "LBL_ZoneA";
            this.LBL_ZoneA.Size = new System.Drawing.Size(52, 13);
            this.LBL_ZoneA.TabIndex = 2;
            this.LBL_ZoneA.Text = "Zone A";
            // 
            // LBL_ASongName
            // 
            this.LBL_ASongName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_ASongName.ForeColor = System.Drawing.Color.Black;
            this.LBL_ASongName.Location = new System.Drawing.Point(265, 90);
            this.LBL_ASongName.Name = "LBL_ASongName";
            this.LBL_ASongName.Size = new System.Drawing.Size(419, 13);
            this.LBL_ASongName.TabIndex = 10;
            this.LBL_ASongName.UseMnemonic = false;
            this.LBL_ASongName.TextChanged += new System.EventHandler(this.LBL_TextChanged);
            // 
            // LBL_AArtistName
            // 
            this.LBL_AArtistName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_AArtistName.ForeColor = System.Drawing.Color.Black;
            this.LBL_AArtistName.Location = new System.Drawing.Point(265, 112);
            this.LBL_AArtistName.Name = "LBL_AArtistName";
            this.LBL_AArtistName.Size = new System.Drawing.Size(419, 13);
            this.LBL_AArtistName.TabIndex = 11;
            this.LBL_AArtistName.UseMnemonic = false;
            this.LBL_AArtistName.TextChanged += new System.EventHandler(this.LBL_TextChanged);
            // 
            // LBL_APlayListName
            // 
            this.LBL_APlayListName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_APlayListName.ForeColor = System.Drawing.Color.Black;
            this.LBL_APlayListName.Location = new System.Drawing.Point(265, 134);
            this.LBL_APlayListName.Name = "LBL_APlayListName";
            this.LBL_APlayListName.Size = new System.Drawing.Size(419, 13);
            this.LBL_APlayListName.TabIndex = 12;
            this.LBL_APlayListName.UseMnemonic = false;
            this.LBL_APlayListName.TextChanged += new System.EventHandler(this.LBL_TextChanged);
            // 
            // LBL_BSongName
            // 
            this.LBL_BSongName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BSongName.ForeColor = System.Drawing.Color.Black;
            this.LBL_BSongName.Location = new System.Drawing.Point(264, 247);
            this.LBL_BSongName.Name = "LBL_BSongName";
            this.LBL_BSongName.Size = new System.Drawing.Size(419, 13);
            this.LBL_BSongName.TabIndex = 13;
            this.LBL_BSongName.UseMnemonic = false;
            this.LBL_BSongName.TextChanged += new System.EventHandler(this.LBL_TextChanged);
            // 
            // LBL_BArtistName
            // 
            this.LBL_BArtistName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BArtistName.ForeColor = System.Drawing.Color.Black;
            this.LBL_BArtistName.Location = new System.Drawing.Point(264, 269);
            this.LBL_BArtistName.Name = "LBL_BArtistName";
            this.LBL_BArtistName.Size = new System.Drawing.Size(419, 13);
            this.LBL_BArtistName.TabIndex = 14;
            this.LBL_BArtistName.UseMnemonic = false;
            this.LBL_BArtistName.TextChanged += new System.EventHandler(this.LBL_TextChanged);
            // 
            // LBL_BPlayListName
            // 
            this.LBL_BPlayListName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BPlayListName.ForeColor = System.Drawing.Color.Black;
            this.LBL_BPlayListName.Location = new System.Drawing.Point(264, 291);
            this.LBL_BPlayListName.Name = "LBL_BPlayListName";
            this.LBL_BPlayListName.Size = new System.Drawing.Size(419, 13);
            this.LBL_BPlayListName.TabIndex = 15;
            this.LBL_BPlayListName.UseMnemonic = false;
            this.LBL_BPlayListName.TextChanged += new System.EventHandler(this.LBL_TextChanged);
            // 
            // GB_Home
            // 
            this.GB_Home.BackColor = System.Drawing.Color.Transparent;
            this.GB_Home.Controls.Add(this.LBL_BMsgName_Cap);
            this.GB_Home.Controls.Add(this.LBL_BMsgName);
            this.GB_Home.Controls.Add(this.LBL_AMsgName_Cap);
            this.GB_Home.Controls.Add(this.LBL_AMsgName);
            this.GB_Home.Controls.Add(this.LBL_BPlayListName_Cap);
            this.GB_Home.Controls.Add(this.LBL_BArtistName_Cap);
            this.GB_Home.Controls.Add(this.LBL_BSongName_Cap);
            this.GB_Home.Controls.Add(this.LBL_APlayListName_Cap);
            this.GB_Home.Controls.Add(this.LBL_AArtistName_Cap);
            this.GB_Home.Controls.Add(this.LBL_ASongName_Cap);
            this.GB_Home.Controls.Add(this.PB_BProgressBar);
            this.GB_Home.Controls.Add(this.PB_BProgressBarBG);
            this.GB_Home.Controls.Add(this.LBL_ARemainingTime);
            this.GB_Home.Controls.Add(this.PB_AProgressBar);
            this.GB_Home.Controls.Add(this.PB_AProgressBarBG);
            this.GB_Home.Controls.Add(this.LBL_BRemainingTime);
            this.GB_Home.Controls.Add(this.btn_next_B);
            this.GB_Home.Controls.Add(this.btn_play_pause_B);
            this.GB_Home.Controls.Add(this.btn_next_A);
            this.GB_Home.Controls.Add(this.btn_play_pause_A);
            this.GB_Home.Controls.Add(this.PB_ZoneB);
            this.GB_Home.Controls.Add(this.PB_ZoneA);
            this.GB_Home.Controls.Add(this.LBL_BPlayListName);
            this.GB_Home.Controls.Add(this.LBL_BArtistName);
            this.GB_Home.Controls.Add(this.LBL_BSongName);
            this.GB_Home.Controls.Add(this.LBL_APlayListName);
            this.GB_Home.Controls.Add(this.LBL_AArtistName);
            this.GB_Home.Controls.Add(this.LBL_ASongName);
            this.GB_Home.Controls.Add(this.LBL_ZoneA);
            this.GB_Home.Controls.Add(this.LBL_ZoneB);
            this.GB_Home.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.GB_Home.ForeColor = System.Drawing.Color.White;
            this.GB_Home.Location = new System.Drawing.Point(0, 0);
            this.GB_Home.Margin = new System.Windows.Forms.Padding(2);
            this.GB_Home.Name = "GB_Home";
            this.GB_Home.Size = new System.Drawing.Size(685, 363);
            this.GB_Home.TabIndex = 8;
            this.GB_Home.Text = "Main";
            // 
            // LBL_BMsgName_Cap
            // 
            this.LBL_BMsgName_Cap.AutoSize = true;
            this.LBL_BMsgName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BMsgName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_BMsgName_Cap.Location = new System.Drawing.Point(214, 247);
            this.LBL_BMsgName_Cap.Name = "LBL_BMsgName_Cap";
            this.LBL_BMsgName_Cap.Size = new System.Drawing.Size(132, 13);
            this.LBL_BMsgName_Cap.TabIndex = 39;
            this.LBL_BMsgName_Cap.Text = "Message File Name";
            this.LBL_BMsgName_Cap.UseMnemonic = false;
            // 
            // LBL_BMsgName
            // 
            this.LBL_BMsgName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BMsgName.ForeColor = System.Drawing.Color.Black;
            this.LBL_BMsgName.Location = new System.Drawing.Point(337, 247);
            this.LBL_BMsgName.Name = "LBL_BMsgName";
            this.LBL_BMsgName.Size = new System.Drawing.Size(345, 13);
            this.LBL_BMsgName.TabIndex = 38;
            this.LBL_BMsgName.UseMnemonic = false;
            // 
            // LBL_AMsgName_Cap
            // 
            this.LBL_AMsgName_Cap.AutoSize = true;
            this.LBL_AMsgName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_AMsgName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_AMsgName_Cap.Location = new System.Drawing.Point(215, 90);
            this.LBL_AMsgName_Cap.Name = "LBL_AMsgName_Cap";
            this.LBL_AMsgName_Cap.Size = new System.Drawing.Size(132, 13);
            this.LBL_AMsgName_Cap.TabIndex = 37;
            this.LBL_AMsgName_Cap.Text = "Message File Name";
            this.LBL_AMsgName_Cap.UseMnemonic = false;
            // 
            // LBL_AMsgName
            // 
            this.LBL_AMsgName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_AMsgName.ForeColor = System.Drawing.Color.Black;
            this.LBL_AMsgName.Location = new System.Drawing.Point(337, 90);
            this.LBL_AMsgName.Name = "LBL_AMsgName";
            this.LBL_AMsgName.Size = new System.Drawing.Size(345, 13);
            this.LBL_AMsgName.TabIndex = 36;
            this.LBL_AMsgName.UseMnemonic = false;
            // 
            // LBL_BPlayListName_Cap
            // 
            this.LBL_BPlayListName_Cap.AutoSize = true;
            this.LBL_BPlayListName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BPlayListName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_BPlayListName_Cap.Location = new System.Drawing.Point(214, 291);
            this.LBL_BPlayListName_Cap.Name = "LBL_BPlayListName_Cap";
            this.LBL_BPlayListName_Cap.Size = new System.Drawing.Size(55, 13);
            this.LBL_BPlayListName_Cap.TabIndex = 35;
            this.LBL_BPlayListName_Cap.Text = "Playlist";
            this.LBL_BPlayListName_Cap.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.LBL_BPlayListName_Cap.UseMnemonic = false;
            // 
            // LBL_BArtistName_Cap
            // 
            this.LBL_BArtistName_Cap.AutoSize = true;
            this.LBL_BArtistName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BArtistName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_BArtistName_Cap.Location = new System.Drawing.Point(224, 269);
            this.LBL_BArtistName_Cap.Name = "LBL_BArtistName_Cap";
            this.LBL_BArtistName_Cap.Size = new System.Drawing.Size(43, 13);
            this.LBL_BArtistName_Cap.TabIndex = 34;
            this.LBL_BArtistName_Cap.Text = "Artist";
            this.LBL_BArtistName_Cap.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.LBL_BArtistName_Cap.UseMnemonic = false;
            // 
            // LBL_BSongName_Cap
            // 
            this.LBL_BSongName_Cap.AutoSize = true;
            this.LBL_BSongName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_BSongName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_BSongName_Cap.Location = new System.Drawing.Point(230, 247);
            this.LBL_BSongName_Cap.Name = "LBL_BSongName_Cap";
            this.LBL_BSongName_Cap.Size = new System.Drawing.Size(39, 13);
            this.LBL_BSongName_Cap.TabIndex = 33;
            this.LBL_BSongName_Cap.Text = "Song";
            this.LBL_BSongName_Cap.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.LBL_BSongName_Cap.UseMnemonic = false;
            // 
            // LBL_APlayListName_Cap
            // 
            this.LBL_APlayListName_Cap.AutoSize = true;
            this.LBL_APlayListName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_APlayListName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_APlayListName_Cap.Location = new System.Drawing.Point(215, 134);
            this.LBL_APlayListName_Cap.Name = "LBL_APlayListName_Cap";
            this.LBL_APlayListName_Cap.Size = new System.Drawing.Size(55, 13);
            this.LBL_APlayListName_Cap.TabIndex = 32;
            this.LBL_APlayListName_Cap.Text = "Playlist";
            this.LBL_APlayListName_Cap.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.LBL_APlayListName_Cap.UseMnemonic = false;
            // 
            // LBL_AArtistName_Cap
            // 
            this.LBL_AArtistName_Cap.AutoSize = true;
            this.LBL_AArtistName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_AArtistName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_AArtistName_Cap.Location = new System.Drawing.Point(225, 112);
            this.LBL_AArtistName_Cap.Name = "LBL_AArtistName_Cap";
            this.LBL_AArtistName_Cap.Size = new System.Drawing.Size(43, 13);
            this.LBL_AArtistName_Cap.TabIndex = 31;
            this.LBL_AArtistName_Cap.Text = "Artist";
            this.LBL_AArtistName_Cap.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.LBL_AArtistName_Cap.UseMnemonic = false;
            // 
            // LBL_ASongName_Cap
            // 
            this.LBL_ASongName_Cap.AutoSize = true;
            this.LBL_ASongName_Cap.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LBL_ASongName_Cap.ForeColor = System.Drawing.Color.Black;
            this.LBL_ASongName_Cap.Location = new System.Drawing.Point(231, 90);
            this.LBL_ASongName_Cap.Name = "LBL_ASongName_Cap";
            this.LBL_ASongName_Cap.Size = new System.Drawing.Size(39, 13);
            this.LBL_ASongName_Cap.TabIndex = 30;
            this.LBL_ASongName_Cap.Text = "Song";
            this.LBL_ASongName_Cap.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.LBL_ASongName_Cap.UseMnemonic = false;
            // 
            // PB_BProgressBar
            // 
            this.PB_BProgressBar.Location = new System.Drawing.Point(269, 226);
            this.PB_BProgressBar.Name = "PB_BProgressBar";
            this.PB_BProgressBar.Size = new System.Drawing.Size(1, 6);
            this.PB_BProgressBar.TabIndex = 29;
            this.PB_BProgressBar.TabStop = false;
            // 
            // PB_BProgressBarBG
            // 
            this.PB_BProgressBarBG.Image = global::SolvoRix.Properties.Resources.Bar;
            this.PB_BProgressBarBG.Location = new System.Drawing.Point(269, 220);
            this.PB_BProgressBarBG.Name = "PB_BProgressBarBG";
            this.PB_BProgressBarBG.Size = new System.Drawing.Size(350, 18);
            this.PB_BProgressBarBG.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PB_BProgressBarBG.TabIndex = 28;
            this.PB_BProgressBarBG.TabStop = false;
            // 
            // LBL_ARemainingTime
            // 
            this.LBL_ARemainingTime.AutoSize = true;
            this.LBL_ARemainingTime.Location = new System.Drawing.Point(622, 65);
            this.LBL_ARemainingTime.Name = "LBL_ARemainingTime";
            this.LBL_ARemainingTime.Size = new System.Drawing.Size(0, 13);
            this.LBL_ARemainingTime.TabIndex = 24;
            // 
            // PB_AProgressBar
            // 
            this.PB_AProgressBar.Location = new System.Drawing.Point(269, 69);
            this.PB_AProgressBar.Name = "PB_AProgressBar";
            this.PB_AProgressBar.Size = new System.Drawing.Size(1, 6);
            this.PB_AProgressBar.TabIndex = 27;
            this.PB_AProgressBar.TabStop = false;
            // 
            // PB_AProgressBarBG
            // 
            this.PB_AProgressBarBG.Image = global::SolvoRix.Properties.Resources.Bar;
            this.PB_AProgressBarBG.Location = new System.Drawing.Point(269, 63);
            this.PB_AProgressBarBG.Name = "PB_AProgressBarBG";
            this.PB_AProgressBarBG.Size = new System.Drawing.Size(350, 18);
            this.PB_AProgressBarBG.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.PB_AProgressBarBG.TabIndex = 26;
            this.PB_AProgressBarBG.TabStop = false;
            // 
            // LBL_BRemainingTime
            // 
            this.LBL_BRemainingTime.AutoSize = true;
            this.LBL_BRemainingTime.Location = new System.Drawing.Point(622, 223);
            this.LBL_BRemainingTime.Name = "LBL_BRemainingTime";
            this.LBL_BRemainingTime.Size = new System.Drawing.Size(0, 13);
            this.LBL_BRemainingTime.TabIndex = 25;
            // 
            // btn_next_B
            // 
            this.btn_next_B.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_next_B.ForeColor = System.Drawing.Color.Black;
            this.btn_next_B.Image = global::SolvoRix.Properties.Resources.btn_next;
            this.btn_next_B.Location = new System.Drawing.Point(241, 220);
            this.btn_next_B.Name = "btn_next_B";
            this.btn_next_B.Size = new System.Drawing.Size(21, 18);
            this.btn_next_B.TabIndex = 23;
            this.btn_next_B.TabStop = false;
            this.btn_next_B.Click += new System.EventHandler(this.btn_next_Click);
            // 
            // btn_play_pause_B
            // 
            this.btn_play_pause_B.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_play_pause_B.ForeColor = System.Drawing.Color.Black;
            this.btn_play_pause_B.Image = global::SolvoRix.Properties.Resources.btn_pause;
            this.btn_play_pause_B.Location = new System.Drawing.Point(218, 220);
            this.btn_play_pause_B.Name = "btn_play_pause_B";
            this.btn_play_pause_B.Size = new System.Drawing.Size(21, 18);
            this.btn_play_pause_B.TabIndex = 22;
            this.btn_play_pause_B.TabStop = false;
            this.btn_play_pause_B.Tag = "Pause";
            this.btn_play_pause_B.Click += new System.EventHandler(this.btn_play_pause_Click);
            // 
            // btn_next_A
            // 
            this.btn_next_A.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_next_A.ForeColor = System.Drawing.Color.Black;
            this.btn_next_A.Image = global::SolvoRix.Properties.Resources.btn_next;
            this.btn_next_A.Location = new System.Drawing.Point(241, 63);
            this.btn_next_A.Name = "btn_next_A";
            this.btn_next_A.Size = new System.Drawing.Size(21, 18);
            this.btn_next_A.TabIndex = 20;
            this.btn_next_A.TabStop = false;
            this.btn_next_A.Text = "Next";
            this.btn_next_A.Click += new System.EventHandler(this.btn_next_Click);
            // 
            // btn_play_pause_A
            // 
            this.btn_play_pause_A.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_play_pause_A.ForeColor = System.Drawing.Color.Black;
            this.btn_play_pause_A.Image = global::SolvoRix.Properties.Resources.btn_pause;
            this.btn_play_pause_A.Location = new System.Drawing.Point(218, 63);
            this.btn_play_pause_A.Name = "btn_play_pause_A";
            this.btn_play_pause_A.Size = new System.Drawing.Size(21, 18);
            this.btn_play_pause_A.TabIndex = 18;
            this.btn_play_pause_A.TabStop = false;
            this.btn_play_pause_A.Tag = "Pause";
            this.btn_play_pause_A.Click += new System.EventHandler(this.btn_play_pause_Click);
            // 
            // PB_ZoneB
            // 
            this.PB_ZoneB.Location = new System.Drawing.Point(1, 230);
            this.PB_ZoneB.Margin = new System.Windows.Forms.Padding(0);
            this.PB_ZoneB.Name = "PB_ZoneB";
            this.PB_ZoneB.Size = new System.Drawing.Size(117, 100);
            this.PB_ZoneB.TabIndex = 17;
            this.PB_ZoneB.TabStop = false;
            // 
            // PB_ZoneA
            // 
            this.PB_ZoneA.Location = new System.Drawing.Point(1, 73);
            this.PB_ZoneA.Margin = new System.Windows.Forms.Padding(0);
            this.PB_ZoneA.Name = "PB_ZoneA";
            this.PB_ZoneA.Size = new System.Drawing.Size(117, 100);
            this.PB_ZoneA.TabIndex = 16;
            this.PB_ZoneA.TabStop = false;
            // 
            // UC_MainMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.GB_Home);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "UC_MainMenu";
            this.Size = new System.Drawing.Size(685, 363);
            this.Load += new System.EventHandler(this.UC_MainMenu_Load);
            this.VisibleChanged += new System.EventHandler(this.UC_MainMenu_VisibleChanged);
            this.GB_Home.ResumeLayout(false);
            this.GB_Home.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PB_BProgressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_BProgressBarBG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_AProgressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_AProgressBarBG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_next_B)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_play_pause_B)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_next_A)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btn_play_pause_A)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_ZoneB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PB_ZoneA)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Timer Timer_MainMenu;
        private System.Windows.Forms.Label LBL_ZoneB;
        private System.Windows.Forms.Label LBL_ZoneA;
        private System.Windows.Forms.Label LBL_ASongName;
        private System.Windows.Forms.Label LBL_AArtistName;
        private System.Windows.Forms.Label LBL_APlayListName;
        private System.Windows.Forms.Label LBL_BSongName;
        private System.Windows.Forms.Label LBL_BArtistName;
        private System.Windows.Forms.Label LBL_BPlayListName;
        private System.Windows.Forms.PictureBox PB_ZoneA;
        private System.Windows.Forms.PictureBox PB_ZoneB;
        private System.Windows.Forms.PictureBox btn_play_pause_A;
        private System.Windows.Forms.PictureBox btn_next_A;
        private System.Windows.Forms.PictureBox btn_play_pause_B;
        private System.Windows.Forms.PictureBox btn_next_B;
        private System.Windows.Forms.Panel GB_Home;
        private System.Windows.Forms.Label LBL_ARemainingTime;
        private System.Windows.Forms.Label LBL_BRemainingTime;
        private System.Windows.Forms.PictureBox PB_AProgressBarBG;
        private System.Windows.Forms.PictureBox PB_AProgressBar;
        private System.Windows.Forms.PictureBox PB_BProgressBarBG;
        private System.Windows.Forms.PictureBox PB_BProgressBar;
        private System.Windows.Forms.Label LBL_ASongName_Cap;
        private System.Windows.Forms.Label LBL_AArtistName_Cap;
        private System.Windows.Forms.Label LBL_APlayListName_Cap;
        private System.Windows.Forms.Label LBL_BPlayListName_Cap;
        private System.Windows.Forms.Label LBL_BArtistName_Cap;
        private System.Windows.Forms.Label LBL_BSongName_Cap;
        private System.Windows.Forms.Label LBL_AMsgName_Cap;
        private System.Windows.Forms.Label LBL_AMsgName;
        private System.Windows.Forms.Label LBL_BMsgName_Cap;
        private System.Windows.Forms.Label LBL_BMsgName;
    }
}
