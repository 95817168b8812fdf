using System;

namespace SolvoRix
{
public class ChannelA : System.Windows.Forms.Form
{

private int ParsedDay = 0;

private EventManager ObjChannelA = new EventManager();          // Class to handle position related to mp3 in channel A

private long Position = 0L;
private int PositionCounter = 0;
private int RemainingFadeTimerInterval = -1;
private bool ChannelATimerStart = false;
private string CommandName = "";

private double TempVolume = 0.0;
private double OriginalVolume = 0.0;
private bool DescreseFlag = false;
		
private System.Windows.Forms.Label label1;
private System.Windows.Forms.Timer Timer_Parser;
private System.Windows.Forms.Timer Timer_Duration;
private System.Windows.Forms.Timer Timer_songvolume;
private System.Windows.Forms.Timer TM_sng_updown;
private System.ComponentModel.IContainer components = null;

public ChannelA()
{
	InitializeComponent();
}

private void ChannelA_Load(object sender, System.EventArgs e)
{
	Global.WriteLine("Startup|Channel A is started");
	Visible = false;				// Make hidden

	ObjChannelA.Channel = 'A';
	ObjChannelA.NotifyForm = this;

	ParsedDay = ObjChannelA.ParseEventList();

	Position = 0L;
	PositionCounter = 0;
	
	Timer_Parser.Start();
	
	if (Global.SysParam["EnableVisual"] == "1" && Global.VideoFadeInDuration >= 0 && Global.VideoFadeOutDuration >= 0)
	    Timer_songvolume.Start();
}

private void Timer_Parser_Tick(object sender, System.EventArgs e)
{
	if (ChannelATimerStart)
		return;		// Block timer resentry

    if (Global.ChannelACommandName != "")
    {
        CommandName = Global.ChannelACommandName;
    }

    if ((RemainingFadeTimerInterval > 0) && (CommandName != "pause") && (CommandName != "resume"))
        // Reduce Timer_Parser.Interval from Timer_Duration if we are not pausing the song. 
        // paused song remains on the paused position
        RemainingFadeTimerInterval -= Timer_Parser.Interval;
		
	// Check command from other
	if (Global.ChannelACommandName == "pause")
	{
		ObjChannelA.PauseSong();
        Timer_Duration.Stop();      // Stop fader
    }
	else
	{
		if (Global.ChannelACommandName == "resume")
		{
			ObjChannelA.ResumeSong();
            if (RemainingFadeTimerInterval > 0)
            {
                Timer_Duration.Interval = RemainingFadeTimerInterval;
                Timer_Duration.Start();     // restart timer for fsder
            }

            CommandName = "";
		}
		else
		{
			if (Global.ChannelACommandName == "next")
			{
                Timer_Duration.Stop();      // Stop fader
                Global.ChannelA_ClickNextSong = true;
                ObjChannelA.MoveToNextSong();
				PositionCounter = 0;
				RemainingFadeTimerInterval = 0;

                CommandName = "";
            }
        }
	}
	Global.ChannelACommandName = "";		// Reset command


	ChannelATimerStart = true;		// ChannelA timer_tick Start...
	
    if (ObjChannelA != null)
	{
		// Real start it from here
		if (!ObjChannelA.IsPlaying)
		{
            StartPlayingSong(false);
        }        
		else
		{
            // Check position here... if not moving for 10 sec stop it..

            long p = Mp3Events.GetSongPosition('A', ObjChannelA.CurrentPlayingSong, CommandName);

            if (p > 0)
            {
                if (Position == p)
                    PositionCounter += 1;
                else
                    PositionCounter = 0;

                Position = p;

                // PositionCounter == 10; Timer_Parser.Interval = 1000 => Position will not change for 10000 milliseconds.
                // So the song hanges!, So FDStop it

                if (PositionCounter == 10)
                {
                    Global.WriteLine("Channel A|" + ObjChannelA.CurrentPlayingSong + " is hang (at " + Position.ToString() + ") - Stop it.");
                    ObjChannelA.StopPlayingAndLogIt(true);

                    PositionCounter = 0;
                }
            }
        }
	}

    ChannelATimerStart = false;		// ChannelA timer_tick Finish...
}

// move next using mp3 template
[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
protected override void WndProc(ref System.Windows.Forms.Message m)
{
	if (m.Msg == 0x3B9)
	if (m.WParam.ToInt32() == 1)
	{
		System.Threading.Thread.Sleep(100);
        
		ObjChannelA.StopPlayingAndLogIt(false);   // Just for manual click next button
        PositionCounter = 0;
    }

	base.WndProc(ref m);
}

private void ChannelA_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
{
	Global.WriteLine("Stop|Channel A - Form is closed");
	ObjChannelA.Dispose();
	ObjChannelA = null;
}

private void Timer_Duration_Tick(object sender, System.EventArgs e)
{
    if (ObjChannelA != null)
    {
        ChannelATimerStart = true;		// ChannelA timer_tick Start...

        StartPlayingSong(true);

        ChannelATimerStart = false;		// ChannelA timer_tick Finish...
    }
}

private void SetFadeTimerDuration()
{
	if (ObjChannelA.FadeTimerInterval > 0)
	{
		Timer_Duration.Interval = ObjChannelA.FadeTimerInterval;
        RemainingFadeTimerInterval = Timer_Duration.Interval;
        Timer_Duration.Start();
        Global.WriteLine("Channel A|Set Fade Timer - " + ObjChannelA.FadeTimerInterval.ToString());
        ObjChannelA.FadeTimerInterval = 0;      // reset here only
    }
	else
        Timer_Duration.Stop();
}

private void StartPlayingSong(bool FromFadeTimer)
{
    // Day transition
    if ((ParsedDay != Global.GetDateTimeInDate().Day) && (ParsedDay > 0))
    {
        Global.WriteLine("Channel A|EventList completed for day " + ParsedDay.ToString());

        ParsedDay = ObjChannelA.ParseEventList();

        if (!FromFadeTimer)
        {
            ChannelATimerStart = false;		// ChannelA timer_tick Finish... because we are calling it 
            return;
        }
    }
    else
    {
        if (Global.RestartChannelA)
        {
            Global.WriteLine("Channel A|New EventList Detected. Parse EventList again.");

            Global.RestartChannelA = false;
            ParsedDay = ObjChannelA.ParseEventList();
        }

    }

    if (FromFadeTimer)
        Global.WriteLine("Channel A|Start Fade Timer - " + ObjChannelA.CurrentPlayingSong);

    if (ParsedDay > 0)   // Parse() function exists
        ObjChannelA.ParseTodayList(FromFadeTimer);

    SetFadeTimerDuration();
}

private void Timer_songvolume_Tick(object sender, EventArgs e)
{
    string PlayingSong = "";
    try
    {
        PlayingSong = ObjChannelA.CurrentPlayingSong;
        if (ObjChannelA.CurrentPlayingSong == "")
        {
            return;
        }
    }
    catch
    {
    }
    if (PlayingSong == "")
    {
        return;
    }

    var TimeFrame = Global.CallVideoTimeFrame();

    var SecondsToFadeIn = TimeFrame[0];
    var SecondsToFadeOut = TimeFrame[1];
    var SecondsToFrameEnd = TimeFrame[2];

    if (SecondsToFrameEnd > 0)
    {
        if (Global.VideoFadeInDuration == 0 || Global.VideoFadeOutDuration == 0)
        {
            // Mute the Volume as user given 0

            if (SecondsToFadeOut <= 0)
            {
                Mp3Events.UnMuteVolume('A', ObjChannelA.CurrentPlayingSong);
            }
            else if (SecondsToFadeIn <= 0)
            {
                Mp3Events.MuteVolume('A', ObjChannelA.CurrentPlayingSong);
            }
        }
        else
        {
            if (SecondsToFadeIn <= 0)
            {
                if (TM_sng_updown.Enabled == false)
                {
                    Global.SetOtherZoneInfo('A', "1");      // Show visual (use of flag in playview)

                    DescreseFlag = true;
                    OriginalVolume = ObjChannelA.CurrentVolume;
                    TempVolume = 0.0;

                    TM_sng_updown.Start();
                }
            }

            if (SecondsToFadeOut <= 0)
            {
                DescreseFlag = false;
            }
        }
    }
    else
    {
        if (TM_sng_updown.Enabled == true)
        {
            if (OriginalVolume > 0)
            {
                try
                {
                    ObjChannelA.CurrentVolume = OriginalVolume;
                    Mp3Events.SetVolume('A', ObjChannelA.CurrentPlayingSong, OriginalVolume);
                }
                catch
                {
                }
            }

            Global.SetOtherZoneInfo('A', "0");      // Remove visual 

            TM_sng_updown.Stop();
        }

        if (Global.VideoFadeInDuration == 0 || Global.VideoFadeOutDuration == 0)
        {
            // Zero frame(no fade.. so clear)
            Mp3Events.UnMuteVolume('A', ObjChannelA.CurrentPlayingSong);
        }
    }
}

private void TM_sng_updown_Tick(object sender, EventArgs e)
{
    string PlayingSong = "";
    try
    {
        PlayingSong = ObjChannelA.CurrentPlayingSong;
        if (ObjChannelA.CurrentPlayingSong == "")
        {
            return;
        }
    }
    catch
    {
    }
    if (PlayingSong == "")
    {
        return;
    }

    if (OriginalVolume != ObjChannelA.CurrentVolume)
    {
        ObjChannelA.CurrentVolume = TempVolume;
    }

    if (DescreseFlag == true)
    {
        if (ObjChannelA.CurrentVolume > 0)
        {
            TempVolume = OriginalVolume / ((Global.VideoFadeInDuration + 1) * 10);
            ObjChannelA.CurrentVolume = Math.Max(0, ObjChannelA.CurrentVolume - TempVolume);
            TempVolume = ObjChannelA.CurrentVolume;

            // Set Volume
            Mp3Events.SetVolume('A', ObjChannelA.CurrentPlayingSong, ObjChannelA.CurrentVolume);
        }
        else
        {
            ObjChannelA.CurrentVolume = 0;
        }
    }
    else
    {
        // Increase Volume
        TempVolume = OriginalVolume / (Global.VideoFadeOutDuration * 10);
        ObjChannelA.CurrentVolume = ObjChannelA.CurrentVolume + TempVolume;

        if (ObjChannelA.CurrentVolume >= OriginalVolume)
        {
            ObjChannelA.CurrentVolume = OriginalVolume;

            // Set Volume
            Mp3Events.SetVolume('A', ObjChannelA.CurrentPlayingSong, OriginalVolume);

            DescreseFlag = false;

            Global.SetOtherZoneInfo('A', "0");      // Visual OFF
            TM_sng_updown.Stop();
        }
        else
        {
            TempVolume = ObjChannelA.CurrentVolume;

            // Set Volume
            Mp3Events.SetVolume('A', ObjChannelA.CurrentPlayingSong, ObjChannelA.CurrentVolume);
        }
    }

}
protected override void Dispose(bool disposing)
{
    if (disposing && (components != null))
    {
        components.Dispose();
    }
    base.Dispose(disposing);
}

private void InitializeComponent()
{
    this.components = new System.ComponentModel.Container();
    this.label1 = new System.Windows.Forms.Label();
    this.Timer_Parser = new System.Windows.Forms.Timer(this.components);
    this.Timer_Duration = new System.Windows.Forms.Timer(this.components);
    this.Timer_songvolume = new System.Windows.Forms.Timer(this.components);
    this.TM_sng_updown = new System.Windows.Forms.Timer(this.components);
    this.SuspendLayout();
    // 
    // label1
    // 
    this.label1.AutoSize = true;
    this.label1.Location = new System.Drawing.Point(62, 21);
    this.label1.Name = "label1";
    this.label1.Size = new System.Drawing.Size(56, 13);
    this.label1.TabIndex = 0;
    this.label1.Text = "Channel A";
    // 
    // Timer_Parser
    // 
    this.Timer_Parser.Interval = 1000;
    this.Timer_Parser.Tick += new System.EventHandler(this.Timer_Parser_Tick);
    // 
    // Timer_Duration
    // 
    this.Timer_Duration.Interval = 250;
    this.Timer_Duration.Tick += new System.EventHandler(this.Timer_Duration_Tick);
    // 
    // Timer_songvolume
    // 
    this.Timer_songvolume.Interval = 200;
    this.Timer_songvolume.Tick += new System.EventHandler(this.Timer_songvolume_Tick);
    // 
    // TM_sng_updown
    // 
    this.TM_sng_updown.Tick += new System.EventHandler(this.TM_sng_updown_Tick);
    // 
    // ChannelA
    // 
    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.ClientSize = new System.Drawing.Size(10, 10);
    this.Controls.Add(this.label1);
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = "ChannelA";
    this.ShowIcon = false;
    this.ShowInTaskbar = false;
    this.Text = "ChannelA";
    this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ChannelA_FormClosed);
    this.Load += new System.EventHandler(this.ChannelA_Load);
    this.ResumeLayout(false);
    this.PerformLayout();

}
}
}
