/*
 * Drives the menu through a real host process and checks where panels and buttons end up, as read
 * from `show` output. Each test starts on a fresh phone folder and types commands with frame
 * counts between them, so those counts decide how far a slide has got when a position is read.
 */
using System.IO;
using Xunit;

public class MenuTests
{
    static float[] Local(string printed, string name) => Host.Numbers(Host.Shown(printed, name), "local");

    /// <summary>
    /// Only the header line of the object's last show is searched for the active flag.
    /// </summary>
    static bool Active(string printed, string name) => Host.Shown(printed, name).Split('\n')[0].Contains(" active=True");

    [Fact]
    public void WindowActivate_OpensSwitchesAndCloses()
    {
        using var host = new Host(Host.NewPhone());
        // Thirteen frames in, the slide is under way, so EditPannel's y is only checked to lie
        // strictly between its open 300 and closed 1500; 16 more frames, 29 in all, must bring it
        // to rest.
        var printed = host.Type("frames 1\ncall MainMenu WindowActivate EmotePannel\nframes 13\nshow EmotePannel\nshow EditPannel");
        Assert.True(Active(printed, "EmotePannel"));
        Assert.InRange(Local(printed, "EditPannel")[1], 301f, 1499f);
        printed = host.Type("frames 16\nshow EditPannel\nshow ThumbnailPannel");
        Assert.Equal(new[] { 0f, 300f, 0f }, Local(printed, "EditPannel"));
        Assert.Equal(new[] { 0f, -700f, 0f }, Local(printed, "ThumbnailPannel"));

        // Switching to another panel runs no frames, yet the old panel must be inactive at once
        // and EditPannel must keep its open position.
        printed = host.Type("call MainMenu WindowActivate EyePannel\nshow EmotePannel\nshow EyePannel\nshow EditPannel");
        Assert.False(Active(printed, "EmotePannel"));
        Assert.True(Active(printed, "EyePannel"));
        Assert.Equal(new[] { 0f, 300f, 0f }, Local(printed, "EditPannel"));

        // Activating the open panel again closes it: it still reports active after 20 frames and
        // is inactive only after 12 more, with both panels back at their closed positions.
        printed = host.Type("call MainMenu WindowActivate EyePannel\nframes 20\nshow EyePannel");
        Assert.True(Active(printed, "EyePannel"));
        printed = host.Type("frames 12\nshow EyePannel\nshow EditPannel\nshow ThumbnailPannel");
        Assert.False(Active(printed, "EyePannel"));
        Assert.Equal(new[] { 0f, 1500f, 0f }, Local(printed, "EditPannel"));
        Assert.Equal(new[] { 0f, -2000f, 0f }, Local(printed, "ThumbnailPannel"));
    }

    [Fact]
    public void HideMenu_ThenAPressBringsTheMenuBack()
    {
        using var host = new Host(Host.NewPhone());
        var printed = host.Type("frames 1\ncall MainMenu WindowActivate PosePannel\nframes 30\ncall MainMenu HideMenu\nframes 30\n"
            + "show ModelButton\nshow HideButton\nshow EditPannel\nshow ThumbnailPannel");
        Assert.Equal(new[] { 0f, 800f, 0f }, Local(printed, "ModelButton"));
        Assert.Equal(new[] { 0f, 800f, 0f }, Local(printed, "HideButton"));
        Assert.Equal(new[] { 0f, 1500f, 0f }, Local(printed, "EditPannel"));
        Assert.Equal(new[] { 0f, -2000f, 0f }, Local(printed, "ThumbnailPannel"));

        // A press brings the menu back: ten frames in, ModelButton lies strictly between 0 and
        // 800, and twenty more restore the buttons at x -480 and 480 and the open layout of
        // PosePannel.
        printed = host.Type("down 100 100\nup\nframes 10\nshow ModelButton");
        Assert.InRange(Local(printed, "ModelButton")[1], 1f, 799f);
        printed = host.Type("frames 20\nshow ModelButton\nshow HideButton\nshow EditPannel\nshow ThumbnailPannel");
        Assert.Equal(new[] { -480f, 0f, 0f }, Local(printed, "ModelButton"));
        Assert.Equal(new[] { 480f, 0f, 0f }, Local(printed, "HideButton"));
        Assert.Equal(new[] { 0f, 300f, 0f }, Local(printed, "EditPannel"));
        Assert.Equal(new[] { 0f, -700f, 0f }, Local(printed, "ThumbnailPannel"));
    }

    [Fact]
    public void Press_WhileTheMenuShows_LeavesTheClosedPanelsAway()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 1\ndown 540 1260\nup\nframes 30\nshow EditPannel\nshow ThumbnailPannel\nshow ModelButton");
        Assert.Equal(new[] { 0f, 1500f, 0f }, Local(printed, "EditPannel"));
        Assert.Equal(new[] { 0f, -2000f, 0f }, Local(printed, "ThumbnailPannel"));
        Assert.Equal(new[] { -480f, 0f, 0f }, Local(printed, "ModelButton"));
    }

    [Fact]
    public void ActivateBG_ShowsOnlyTheChosenBackground()
    {
        using var host = new Host(Host.NewPhone());
        // Returns the digits of the active backgrounds in order, so "5" means only BG5 is active
        // and "" means none is.
        string Shown(string commands)
        {
            var printed = host.Type(commands + "\nshow BG0\nshow BG1\nshow BG2\nshow BG3\nshow BG4\nshow BG5\nshow BG6");
            var active = "";
            for (int i = 0; i < 7; i++)
            {
                if (Active(printed, "BG" + i)) active += i;
            }
            return active;
        }
        Assert.Equal("5", Shown("frames 1"));
        Assert.Equal("2", Shown("call Backgrounds ActivateBG BG2"));
        Assert.Equal("", Shown("call Backgrounds ActivateBG null"));
    }

    [Fact]
    public void Screen_ShowsTheFpsAndNoMessageOnAFreshPhone()
    {
        var printed = Host.Run(Host.NewPhone(), "screen\nframes 58\nscreen");
        // Splitting on the text at (10, 10) gives a leading chunk plus one per screen command; the
        // exact matches also prove that frames and quit print nothing between or after the
        // screens.
        var screens = printed.Split("(10, 10) ");
        Assert.Equal(3, screens.Length);
        Assert.Equal("6\n(10, 500) \n", screens[1]);
        Assert.Equal("60\n(10, 500) \n", screens[2]);
    }

    [Fact]
    public void Screen_ShowsTheErrorWhenTheVPocketFolderCannotBeRead()
    {
        var phone = Host.NewPhone();
        Directory.CreateDirectory(Path.Combine(phone, "storage"));
        // A plain file where the storage/VPocket folder belongs makes the folder unreadable, and
        // the message line at (10, 500) shows the error.
        File.WriteAllText(Path.Combine(phone, "storage", "VPocket"), "not a folder");
        var printed = Host.Run(phone, "frames 59\nscreen\nshow IconRow");
        Assert.Contains("(10, 10) 60\n(10, 500) ERROR:cannot get VRM path\n", printed);
        Assert.Contains("children: VRMIcon0\n", Host.Shown(printed, "IconRow"));
    }
}
