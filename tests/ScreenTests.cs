/*
 * Checks the screen and its service through preferences, buttons, the log and the LED report file,
 * mostly without a server. The tests cover launching with a saved id, typing a new one and the
 * start and stop buttons. FirstStart is the expected report of a first start: LEDs off, then blue.
 */
using Android.Content;
using Gardatix.Tablet.Service;
using Gardatix.Tablet.Service.Application;

namespace Tablet.Service.Tests;

public class ScreenTests
{
    static readonly string[] FirstStart =
        new[] { "jnielc: seekstart", "jnielc: ledoff", "jnielc: seekstop" }.Concat(Run.Seek("0xb3", "0xa3")).ToArray();

    [Fact]
    public void ScreenOpensFromItsLayoutShowingTheSavedId()
    {
        using var run = new Run();

        var activity = run.Launch("12");

        Assert.Equal("12", Run.Edit(activity).Text);
        Assert.NotNull(Run.StartButton(activity));
        Assert.NotNull(Run.StopButton(activity));
    }

    [Fact]
    public void TypedIdIsSavedAndShownOnTheNextLaunch()
    {
        using var run = new Run();
        var activity = run.Launch("1");

        // The Text setter raises AfterTextChanged, and the activity is expected to save the new id
        // there without any button press.
        Run.Edit(activity).Text = "42";

        Assert.Equal("42", activity.GetSharedPreferences("local", FileCreationMode.Private).GetString("doorScreenId", null));
        // Launch with no id writes no preferences, so the field can only show what the typing
        // saved.
        Assert.Equal("42", Run.Edit(run.Launch()).Text);
    }

    [Fact]
    public void StartAndStopRunTheServiceForTheFieldsIdAndFlipTheButtons()
    {
        using var run = new Run();
        run.StartHub();

        var activity = run.Launch("7");
        Run.WaitFor(() => run.HubSaid("door screen 7 connected"));
        Assert.False(Run.StartButton(activity).Enabled);
        Assert.True(Run.StopButton(activity).Enabled);

        Assert.True(Run.StopButton(activity).PerformClick());
        Assert.Contains("Service destroyed", run.Log);
        Assert.True(Run.StartButton(activity).Enabled);
        Assert.False(Run.StopButton(activity).Enabled);
        // A disabled view's PerformClick returns false without raising Click, so this confirms the
        // stop button is really off.
        Assert.False(Run.StopButton(activity).PerformClick());

        Run.Edit(activity).Text = "8";
        Assert.True(Run.StartButton(activity).PerformClick());
        Run.WaitFor(() => run.HubSaid("door screen 8 connected"));
        Assert.False(Run.StartButton(activity).Enabled);
        Assert.True(Run.StopButton(activity).Enabled);
    }

    [Fact]
    public void FirstStartCommandTurnsTheLedsOffThenBlueAndALaterOneLeavesThem()
    {
        using var run = new Run();
        var activity = run.Launch("7");
        // The report file starts empty, so the whole report must equal FirstStart.
        Assert.Equal(FirstStart, run.Device);

        activity.PerformPause();
        activity.PerformStart();

        // Pausing and starting again issues another start command, which is expected only to log
        // and to leave the LEDs untouched.
        Assert.Contains("already started", run.Log);
        Assert.Equal(FirstStart, run.Device);
    }

    [Fact]
    public void RedAndGreenSendLeftThenRightCodes()
    {
        using var run = new Run();
        var lights = new TabletLightsLibrary();

        // The library is used directly, with no activity or service, so no first-start lines come
        // before the two colours.
        lights.SeekRed();
        lights.SeekGreen();

        Assert.Equal(Run.Seek("0xb1", "0xa1").Concat(Run.Seek("0xb2", "0xa2")), run.Device);
    }
}
