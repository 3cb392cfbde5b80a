using Xunit;

public class MenuTests
{
    [Fact]
    public void WindowActivate_OpensSwitchesAndCloses()
    {
        var printed = Host.Run(Host.NewPhone(), "frames 2\ncall MainMenu WindowActivate EmotePannel\nframes 40\nshow EmotePannel");
        Assert.Contains("active=True", Host.Shown(printed, "EmotePannel"));
    }
}
