/*
 * Shows two playback zones, A and B, each with a song or message name, artist, playlist, album
 * art, remaining time and a progress bar, refreshed every 500 ms from the shared Global.ZoneInfo
 * dictionary. On each tick a zone is either reset to its empty state, when Global.IsZoneAPause or
 * Global.IsZoneBPause is true, or updated from ZoneInfo. Between updates the remaining time is
 * counted down locally in Global.ZoneADuration and Global.ZoneBDuration. The buttons send nothing
 * themselves; they write a command string into Global.ChannelACommandName or
 * Global.ChannelBCommandName for other code to pick up. The play/pause button's Tag, "Pause" or
 * "Play", is the state the tick reads to decide whether to count down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolvoRix
{
    public partial class UC_MainMenu : UserControl
    {
        /// <summary>
        /// Zone A name as last shown, with the "- " prefix removed; ZoneAUIChange compares it with
        /// ZoneInfo["ZoneASong"] to tell whether the track changed since the previous tick.
        /// </summary>
        private string ASongName = "";
        private string BSongName = "";
        /// <summary>
        /// True while zone A is in song mode rather than message mode; it lets the name be read
        /// back from LBL_ASongName even while that label is hidden. It is set false when a "Msg_"
        /// name arrives.
        /// </summary>
        private Boolean ASongShow = false; 
        private Boolean BSongShow = false; 
        /// <summary>
        /// Milliseconds subtracted per tick on top of the timer interval, so each tick removes 505
        /// ms of remaining time by default, or 502 ms once Load finds "Win8" in the OS name.
        /// </summary>
        private int IntervalAdder = 5;

        public UC_MainMenu()
        {
            // Must run first: it creates every label and picture box that the lines below touch.
            InitializeComponent();

            // "- " is the empty placeholder; the button handlers and the tick compare label text
            // against exactly "- ", so a different placeholder would break those checks.
            LBL_ASongName.Text = "- ";
            LBL_AMsgName.Text = "- ";
            LBL_AArtistName.Text = "- ";
            LBL_APlayListName.Text = "- ";
            LBL_ARemainingTime.Text = "";

            LBL_BSongName.Text = "- ";
            LBL_BMsgName.Text = "- ";
            LBL_BArtistName.Text = "- ";
            LBL_BPlayListName.Text = "- ";
            LBL_BRemainingTime.Text = "";
            
            // Both zones start in song mode, with the message name and its caption hidden.
            ASongShow = true;
            LBL_AMsgName.Visible = false;
            LBL_AMsgName_Cap.Visible = false;

            BSongShow = true;
            LBL_BMsgName.Visible = false;
            LBL_BMsgName_Cap.Visible = false;

            PB_AProgressBar.BackColor = Global.Theme;
            PB_BProgressBar.BackColor = Global.Theme;

            //폰트색 설정
            foreach (Control control in this.GB_Home.Controls)
            {
                // Runs after InitializeComponent, so it overrides the black set in the designer
                // for each direct child of GB_Home; nested controls would not be reached.
                control.ForeColor = Global.Theme;
            }
        }

        #region UserControl Event
        private void UC_MainMenu_Load(object sender, EventArgs e)
        {
            // When Global.IsOpenFormLayout is true the timer is never started here, so neither
            // zone updates.
            if (!Global.IsOpenFormLayout) Timer_MainMenu.Start();
            if (Global.GetOSName().IndexOf("Win8") >= 0) IntervalAdder = 2;
        }

        /// <summary>
        /// Acts only when the control becomes visible; any exception from OnVisible is swallowed.
        /// </summary>
        private void UC_MainMenu_VisibleChanged(object sender, EventArgs e)
        {
            if (!Global.IsOpenFormLayout)
            {
                try
                {
                    if (!this.Visible) return;
                    OnVisible();
                }
                catch
                { }
            }
        }
        #endregion

        #region Userdefine Function
        private void OnVisible()
        {
        }
        #endregion

        #region Timer
        private void Timer_MainMenu_Tick(object sender, EventArgs e)
        {
            // Until ZoneInfo exists both zones keep whatever they last showed.
            if (Global.ZoneInfo == null) return;

            //일시정지 상태에 따른 UI 컨트롤
            if (Global.IsZoneAPause) ZoneAControlHideShow();
            else ZoneAUIChange();

            if (Global.IsZoneBPause) ZoneBControlHideShow();
            else ZoneBUIChange();
        }

        /// <summary>
        /// Updates zone A from ZoneInfo. A Tag of "Play" means the button currently offers play, so
        /// playback is paused from the user's side and the countdown is skipped.
        /// </summary>
        private void ZoneAUIChange()
        {
            string tag = btn_play_pause_A.Tag.ToString();

            if (Global.ZoneInfo["ZoneASong"] != null)
            {
                // Recovers the previous name from whichever label is in use, with the message
                // label winning when visible; "- Intro" becomes "Intro".
                if (LBL_ASongName.Visible || ASongShow) ASongName = LBL_ASongName.Text;
                if (LBL_AMsgName.Visible) ASongName = LBL_AMsgName.Text;
                if (ASongName.StartsWith("- "))
                    ASongName = ASongName.Substring(2);

                // The null case was ruled out above, so the indexer value is safe to compare here.
                if (Global.ZoneInfo["ZoneASong"] != "" && Global.ZoneAIsPlayingStart)
                {
                    //곡 정보 변경되면 시간 재할당 (음악)
                    if (ASongName != Global.ZoneInfo["ZoneASong"] || Global.ZoneADuration <= -1)
                    {
                        // Reloads the duration on a new track or after a reset to -1. TryParse
                        // writes 0 when the text does not parse, so "abc" gives 0, which passes
                        // the "> -1" guard; only a negative parsed value leaves
                        // Global.ZoneADuration unchanged.
                        int ZoneADuration = -1;
                        int.TryParse(Global.ZoneInfo["ZoneADuration"], out ZoneADuration);

                        if (ZoneADuration > -1) Global.ZoneADuration = ZoneADuration;

                        // ZoneInfo durations are milliseconds; 200000 is passed to FormatTime as
                        // 200 seconds.
                        LBL_ARemainingTime.Text = Global.FormatTime(Global.ZoneADuration / 1000);

                        // These label checks still see the text from the previous tick, because
                        // the name labels are rewritten further down in this method. If nothing
                        // was shown the bar stays empty; otherwise the bar is drawn full and the
                        // time reads "00:00" until the countdown starts on a later tick.
                        if (Global.ZoneInfo["ZoneASong"].StartsWith("Msg_")) //메시지 음악
                        {
                            if (LBL_AMsgName.Text == "- ") PB_AProgressBar.Width = 0; //없으면 프로그래바 초기화
                            else
                            {
                                LBL_ARemainingTime.Text = "00:00";
                                PB_AProgressBar.Width = 350;
                            }
                        }
                        else //일반 음악
                        {
                            if (LBL_ASongName.Text == "- ") PB_AProgressBar.Width = 0; //없으면 프로그래바 초기화
                            else
                            {
                                LBL_ARemainingTime.Text = "00:00";
                                PB_AProgressBar.Width = 350;
                            }
                        }
                    }
                    //곡 재생 중
                    else
                    {
                        // Counting down happens only while the button shows pause, meaning
                        // playback is running.
                        if (tag != "Play")
                        {
                            if (Global.ZoneADuration < 0)
                            {
                                LBL_ARemainingTime.Text = "00:00";
                            }
                            else
                            {
                                // One tick with the default adder takes 10000 ms down to 9495 ms.
                                Global.ZoneADuration = Global.ZoneADuration - (Timer_MainMenu.Interval + IntervalAdder);
                                LBL_ARemainingTime.Text = Global.FormatTime(Global.ZoneADuration / 1000);

                                // Bar width is the elapsed share of the background width. With a
                                // 350 px background, a total of 200000 ms and 150000 ms left: 350
                                // - 150000*350/200000 = 350 - 262 = 88 px. Integer division
                                // truncates, and a countdown below zero pushes the result past
                                // 350, which the next line clamps. A total of zero or one that
                                // does not parse shows the bar full.
                                int ZoneATotal = 0;
                                int.TryParse(Global.ZoneInfo["ZoneADuration"], out ZoneATotal);
                                int iNewWidth = ZoneATotal > 0 ? (PB_AProgressBarBG.Width - (Global.ZoneADuration * PB_AProgressBarBG.Width / ZoneATotal)) : PB_AProgressBarBG.Width;
                                if (iNewWidth >= PB_AProgressBarBG.Width) iNewWidth = PB_AProgressBarBG.Width;

                                // The bar grows from the left as time runs out, reaching the full
                                // 350 px background width at zero.
                                PB_AProgressBar.Width = iNewWidth;
                            }
                        }
                    }
                }
                //재생 중준비 중 else
                else if (Global.ZoneInfo["ZoneASong"] != "" && !Global.ZoneAIsPlayingStart)
                {
                    // The name is known but playback has not started, so the bar is kept empty.
                    PB_AProgressBar.Width = 0;
                }

                //곡 정보
                if (Global.ZoneInfo["ZoneASong"] != "")
                {
                    // A name starting with "Msg_" switches zone A to message mode: the song label
                    // is cleared and hidden, and the message label shows the full name, prefix
                    // included.
                    if (Global.ZoneInfo["ZoneASong"].StartsWith("Msg_")) //메시지 음악
                    {
                        ASongShow = false;
                        LBL_ASongName_Cap.Visible = false;
                        LBL_ASongName.Visible = false;
                        LBL_ASongName.Text = "- ";

                        LBL_AMsgName_Cap.Visible = true;
                        LBL_AMsgName.Visible = true;
                        LBL_AMsgName.Text = "- " + Global.ZoneInfo["ZoneASong"];
                    }
                    else //일반 음악
                    {
                        LBL_AMsgName.Visible = false;
                        LBL_AMsgName_Cap.Visible = false;
                        LBL_AMsgName.Text = "- ";

                        // "Intro" becomes "- Intro"; the TextChanged handler then resizes the
                        // label to fit.
                        LBL_ASongName.Text = "- " + Global.ZoneInfo["ZoneASong"];
                        ASongShow = true;
                        LBL_ASongName.Visible = true;
                        LBL_ASongName_Cap.Visible = true;
                    }
                }
                else
                    ZoneAControlHideShow();

                // Reached after the reset above as well; an empty song name does not start with
                // "Msg_", so artist and playlist fall back to "- ". A message with no artist hides
                // the caption and empties the text, while a song with no artist keeps the caption
                // visible.
                if (Global.ZoneInfo["ZoneAArtist"] != null && Global.ZoneInfo["ZoneAArtist"] != "")
                {
                    LBL_AArtistName_Cap.Visible = true;
                    LBL_AArtistName.Text = "- " + Global.ZoneInfo["ZoneAArtist"];
                }
                else
                {
                    if (Global.ZoneInfo["ZoneASong"].StartsWith("Msg_"))
                    {
                        LBL_AArtistName_Cap.Visible = false;
                        LBL_AArtistName.Text = "";
                    }
                    else
                        LBL_AArtistName.Text = "- ";
                }

                // Same rule as the artist: the caption is hidden only for a message with no
                // playlist.
                if (Global.ZoneInfo["ZoneAPlaylist"] != null && Global.ZoneInfo["ZoneAPlaylist"] != "")
                {
                    LBL_APlayListName_Cap.Visible = true;
                    LBL_APlayListName.Text = "- " + Global.ZoneInfo["ZoneAPlaylist"];
                }
                else
                {
                    LBL_APlayListName.Text = "- ";

                    if (Global.ZoneInfo["ZoneASong"].StartsWith("Msg_"))
                    {
                        LBL_APlayListName_Cap.Visible = false;
                        LBL_APlayListName.Text = "";
                    }
                    else
                        LBL_APlayListName.Text = "- ";
                }

                // ImageLocation is reassigned only when the path changes, so the same picture is
                // not reloaded on every tick.
                if (Global.ZoneInfo["ZoneAAlbumArt"] != null && Global.ZoneInfo["ZoneAAlbumArt"] != "")
                {
                    PB_ZoneA.Visible = true;
                    if (PB_ZoneA.ImageLocation != Global.ZoneInfo["ZoneAAlbumArt"])
                        PB_ZoneA.ImageLocation = Global.ZoneInfo["ZoneAAlbumArt"];
                }
                else
                    PB_ZoneA.Visible = false;
            }
            else
            {
                // A null song entry resets zone A completely.
                ZoneAControlHideShow();
            }
        }

        /// <summary>
        /// Mirror of ZoneAUIChange for zone B, using the "ZoneB…" keys, the B controls and
        /// Global.ZoneBDuration; a change to one should be made to both.
        /// </summary>
        private void ZoneBUIChange()
        {
            string tag = btn_play_pause_B.Tag.ToString();

            if (Global.ZoneInfo["ZoneBSong"] != null)
            {
                // The message label wins when visible, and the "- " prefix is removed before
                // comparing with ZoneInfo["ZoneBSong"].
                if (LBL_BSongName.Visible || BSongShow) BSongName = LBL_BSongName.Text;
                if (LBL_BMsgName.Visible) BSongName = LBL_BMsgName.Text;
                if (BSongName.StartsWith("- "))
                    BSongName = BSongName.Substring(2);

                if (Global.ZoneInfo["ZoneBSong"] != "" && Global.ZoneBIsPlayingStart)
                {
                    //곡 정보 변경되면 시간 재할당
                    if (BSongName != Global.ZoneInfo["ZoneBSong"] || Global.ZoneBDuration <= -1)
                    {
                        // Text that does not parse yields 0 here too, and 0 replaces
                        // Global.ZoneBDuration.
                        int ZoneBDuration = -1;
                        int.TryParse(Global.ZoneInfo["ZoneBDuration"], out ZoneBDuration);

                        if (ZoneBDuration > -1) Global.ZoneBDuration = ZoneBDuration;

                        LBL_BRemainingTime.Text = Global.FormatTime(Global.ZoneBDuration / 1000);

                        if (Global.ZoneInfo["ZoneBSong"].StartsWith("Msg_")) //메시지 음악
                        {
                            if (LBL_BMsgName.Text == "- ") PB_BProgressBar.Width = 0; //없으면 프로그래바 초기화
                            else
                            {
                                LBL_BRemainingTime.Text = "00:00";
                                PB_BProgressBar.Width = 350;
                            }
                        }
                        else //일반 음악
                        {
                            if (LBL_BSongName.Text == "- ") PB_BProgressBar.Width = 0; //없으면 프로그래바 초기화
                            else
                            {
                                LBL_BRemainingTime.Text = "00:00";
                                PB_BProgressBar.Width = 350;
                            }
                        }
                    }
                    //곡 재생 중
                    else
                    {
                        // Skipped while the B button's Tag is "Play".
                        if (tag != "Play")
                        {
                            if (Global.ZoneBDuration < 0)
                            {
                                LBL_BRemainingTime.Text = "00:00";
                            }
                            else
                            {
                                Global.ZoneBDuration = Global.ZoneBDuration - (Timer_MainMenu.Interval + IntervalAdder);
                                LBL_BRemainingTime.Text = Global.FormatTime(Global.ZoneBDuration / 1000);

                                // The total is parsed again on each tick and used as the divisor;
                                // zero or text that does not parse shows the bar full.
                                int ZoneBTotal = 0;
                                int.TryParse(Global.ZoneInfo["ZoneBDuration"], out ZoneBTotal);
                                int iNewWidth = ZoneBTotal > 0 ? (PB_BProgressBarBG.Width - (Global.ZoneBDuration * PB_BProgressBarBG.Width / ZoneBTotal)) : PB_BProgressBarBG.Width;
                                if (iNewWidth >= PB_BProgressBarBG.Width) iNewWidth = PB_BProgressBarBG.Width;

                                PB_BProgressBar.Width = iNewWidth;
                            }
                        }
                    }
                }
                //재생 중준비 중 else
                else if (Global.ZoneInfo["ZoneBSong"] != "" && !Global.ZoneBIsPlayingStart)
                {
                    PB_BProgressBar.Width = 0;
                }

                //곡 정보
                if (Global.ZoneInfo["ZoneBSong"] != "")
                {

                    // A "Msg_" name moves zone B into message mode.
                    if (Global.ZoneInfo["ZoneBSong"].StartsWith("Msg_")) //메시지 음악
                    {
                        BSongShow = false;
                        LBL_BSongName_Cap.Visible = false;
                        LBL_BSongName.Visible = false;
                        LBL_BSongName.Text = "- ";

                        LBL_BMsgName_Cap.Visible = true;
                        LBL_BMsgName.Visible = true;
                        LBL_BMsgName.Text = "- " + Global.ZoneInfo["ZoneBSong"];
                    }
                    else //일반 음악
                    {
                        LBL_BMsgName_Cap.Visible = false;
                        LBL_BMsgName.Visible = false;
                        LBL_BMsgName.Text = "- ";

                        LBL_BSongName.Text = "- " + Global.ZoneInfo["ZoneBSong"];

                        BSongShow = true;
                        LBL_BSongName.Visible = true;
                        LBL_BSongName_Cap.Visible = true;
                    }
                }
                else
                    ZoneBControlHideShow();

                // A message with no artist hides the caption and empties the text; a song keeps
                // the placeholder.
                if (Global.ZoneInfo["ZoneBArtist"] != null && Global.ZoneInfo["ZoneBArtist"] != "")
                {
                    LBL_BArtistName.Text = "- " + Global.ZoneInfo["ZoneBArtist"];
                    LBL_BArtistName_Cap.Visible = true;
                }
                else
                {
                    if (Global.ZoneInfo["ZoneBSong"].StartsWith("Msg_"))
                    {
                        LBL_BArtistName_Cap.Visible = false;
                        LBL_BArtistName.Text = "";
                    }
                    else
                        LBL_BArtistName.Text = "- ";
                }

                if (Global.ZoneInfo["ZoneBPlaylist"] != null && Global.ZoneInfo["ZoneBPlaylist"] != "")
                {
                    LBL_BPlayListName_Cap.Visible = true;
                    LBL_BPlayListName.Text = "- " + Global.ZoneInfo["ZoneBPlaylist"];
                }
                else
                {
                    if (Global.ZoneInfo["ZoneBSong"].StartsWith("Msg_"))
                    {
                        LBL_BPlayListName_Cap.Visible = false;
                        LBL_BPlayListName.Text = "";
                    }
                    else
                        LBL_BPlayListName.Text = "- ";
                }

                // The album art path is reassigned only when it differs.
                if (Global.ZoneInfo["ZoneBAlbumArt"] != null && Global.ZoneInfo["ZoneBAlbumArt"] != "")
                {
                    PB_ZoneB.Visible = true;
                    if (PB_ZoneB.ImageLocation != Global.ZoneInfo["ZoneBAlbumArt"])
                        PB_ZoneB.ImageLocation = Global.ZoneInfo["ZoneBAlbumArt"];
                }
                else
                    PB_ZoneB.Visible = false;
            }
            else
            {
                // A null song entry resets zone B.
                ZoneBControlHideShow();
            }
        }

        /// <summary>
        /// Puts zone A in its empty song-mode state. It is called on every tick while
        /// Global.IsZoneAPause is true and whenever the song entry is null or empty.
        /// </summary>
        private void ZoneAControlHideShow()
        {
            LBL_AMsgName.Text = "- ";
            LBL_ASongName.Text = "- ";
            LBL_ARemainingTime.Text = "";
            LBL_APlayListName.Text = "- ";
            LBL_AArtistName.Text = "- ";
            // -1 makes the next update of zone A reload the duration from ZoneInfo before counting
            // down.
            Global.ZoneADuration = -1;
            PB_AProgressBar.Width = 0;
            PB_ZoneA.Visible = false;

            LBL_ASongName_Cap.Visible = true;
            LBL_ASongName.Visible = true;
            LBL_AArtistName_Cap.Visible = true;
            LBL_APlayListName_Cap.Visible = true;
            LBL_AMsgName.Visible = false;
            LBL_AMsgName_Cap.Visible = false;
        }

        /// <summary>
        /// Same reset for zone B; the -1 likewise forces a duration reload on B's next update.
        /// </summary>
        private void ZoneBControlHideShow()
        {
            LBL_BMsgName.Text = "- ";
            LBL_BSongName.Text = "- ";
            LBL_BRemainingTime.Text = "";
            LBL_BPlayListName.Text = "- ";
            LBL_BArtistName.Text = "- ";
            Global.ZoneBDuration = -1;
            PB_BProgressBar.Width = 0;
            PB_ZoneB.Visible = false;

            LBL_BSongName_Cap.Visible = true;
            LBL_BSongName.Visible = true;
            LBL_BArtistName_Cap.Visible = true;
            LBL_BPlayListName_Cap.Visible = true;
            LBL_BMsgName.Visible = false;
            LBL_BMsgName_Cap.Visible = false;
        }
        #endregion

        #region Control Event
        //텍스트 변경시 label 높이 확장 처리 이벤트
        private void LBL_TextChanged(object sender, EventArgs e)
        {
            // Wired only to the six name labels. It measures the text at the label's fixed width
            // with unlimited height and word wrap, then sets the label's height to match, so a
            // long name wraps instead of being cut off. Any exception is ignored.
            try
            {
                Label lbl = (Label)sender;
                Size sz = new Size(lbl.Width, Int32.MaxValue);
                sz = TextRenderer.MeasureText(lbl.Text, lbl.Font, sz, TextFormatFlags.WordBreak);
                lbl.Height = sz.Height;
            }
            catch { }
        }

        //play - pause 버튼 이벤트
        private void btn_play_pause_Click(object sender, EventArgs e)
        {
            // Shared by both play/pause buttons.
            PictureBox btn = (PictureBox)sender;
            // The zone letter is the text after the last underscore of the control name:
            // "btn_play_pause_A" gives "A".
            string ChName = btn.Name.Substring(btn.Name.LastIndexOf("_") + 1);
            // Clicks are ignored while the zone shows nothing, meaning both the message and song
            // labels are empty or "- ".
            if (ChName == "A" && (LBL_AMsgName.Text == "" || LBL_AMsgName.Text == "- ") && (LBL_ASongName.Text == "" || LBL_ASongName.Text == "- ")) return;
            if (ChName == "B" && (LBL_BMsgName.Text == "" || LBL_BMsgName.Text == "- ") && (LBL_BSongName.Text == "" || LBL_BSongName.Text == "- ")) return;
            string tag = btn.Tag.ToString();
            // The icon and Tag flip, but the command sent is the Tag from before the flip: "Pause"
            // sends "pause", "Play" sends "resume".
            if (tag == "Pause")
            {
                btn.Image = Properties.Resources.btn_play;
                btn.Tag = "Play";
            }
            else
            {
                btn.Image = Properties.Resources.btn_pause;
                btn.Tag = "Pause";
            }

            string Command = tag.ToLower();
            if (Command == "play") Command = "resume";

            if (ChName == "A") Global.ChannelACommandName = Command;
            if (ChName == "B") Global.ChannelBCommandName = Command;
            btn = null;
        }

        //next 버튼 이벤트
        private void btn_next_Click(object sender, EventArgs e)
        {
            // The zone letter again comes from the control name, "btn_next_B" giving "B", and
            // empty zones are ignored.
            PictureBox btn = (PictureBox)sender;
            string ChName = btn.Name.Substring(btn.Name.LastIndexOf("_") + 1);
            if (ChName == "A" && (LBL_AMsgName.Text == "" || LBL_AMsgName.Text == "- ") && (LBL_ASongName.Text == "" || LBL_ASongName.Text == "- ")) return;
            if (ChName == "B" && (LBL_BMsgName.Text == "" || LBL_BMsgName.Text == "- ") && (LBL_BSongName.Text == "" || LBL_BSongName.Text == "- ")) return;

            if (ChName == "A")
            {
                // The play/pause button is set back to its playing state, so the tick counts down
                // again once "next" is sent.
                btn_play_pause_A.Tag = "Pause";
                btn_play_pause_A.Image = Properties.Resources.btn_pause;

                Global.ChannelACommandName = "next";
            }

            if (ChName == "B")
            {
                btn_play_pause_B.Tag = "Pause";
                btn_play_pause_B.Image = Properties.Resources.btn_pause;

                Global.ChannelBCommandName = "next";
            }
            btn = null;
        }

        //previous 버튼 이벤트
        private void btn_previous_Click(object sender, EventArgs e)
        {
            // Reads the zone letter from the control name as the other handlers do, and ignores
            // empty zones.
            Button btn = (Button)sender;
            string ChName = btn.Name.Substring(btn.Name.LastIndexOf("_") + 1);
            if (ChName == "A" && (LBL_AMsgName.Text == "" || LBL_AMsgName.Text == "- ") && (LBL_ASongName.Text == "" || LBL_ASongName.Text == "- ")) return;
            if (ChName == "B" && (LBL_BMsgName.Text == "" || LBL_BMsgName.Text == "- ") && (LBL_BSongName.Text == "" || LBL_BSongName.Text == "- ")) return;

            if (ChName == "A")
            {
                // Unlike next, this also sets the duration to -1, so the next tick reloads it for
                // the track that follows.
                Global.ZoneADuration = -1;
                btn_play_pause_A.Tag = "Pause";
                btn_play_pause_A.Image = Properties.Resources.btn_pause;

                Global.ChannelACommandName = "prev";
            }

            if (ChName == "B")
            {
                Global.ZoneBDuration = -1;
                btn_play_pause_B.Tag = "Pause";
                btn_play_pause_B.Image = Properties.Resources.btn_pause;

                Global.ChannelBCommandName = "prev";
            }
            btn = null;
        }
        #endregion
    }
}
