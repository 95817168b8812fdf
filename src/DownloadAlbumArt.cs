/*
 * Downloads the image named by AlbumArt into the temp folder and, if the result text contains
 * "success" in any letter case, moves it over any old copy in the mp3 folder.
 */
using System;

namespace SolvoRix
{
class DownloadAlbumArt
{
	public string AlbumArt = "";
	public char Channel = 'A';
	public string Mp3Name = "";

	public void Download()
	{
		string destalbumart = Global.Mp3Path + AlbumArt;

        // AlbumArt needs a dot: "a.b.jpg" gives extension ".jpg" and path "Songs_Images\a.b".
        string imageurl = Global.GenerateHardURL(AlbumArt.Substring(AlbumArt.LastIndexOf('.')), "Songs_Images\\" + AlbumArt.Substring(0, AlbumArt.LastIndexOf('.')));

        string DownloadResult = DownloadManager.WebConnect(imageurl, Global.TempPath + AlbumArt, false);

		if (DownloadResult.ToLower().IndexOf("success") >= 0)
		{
			Global.DeleteFileByCheckingExist(destalbumart);
			Global.MoveFile(Global.TempPath + AlbumArt, destalbumart);
		    // The zone's art is updated only if this channel's zone still shows Mp3Name, so art
		    // for a song that has since changed is not shown.
		    if (Global.ZoneInfo["Zone" + Channel.ToString() + "Song"] == Mp3Name)
		        Global.SetZoneInfo(Channel, null, null, null, destalbumart, null, null, null, null, null, null);
		}
	}
}
}
