/*
 * End-to-end checks of the SignalR path. Each test builds a Run, starts the colour server as a
 * child process when it needs one, and drives the activity, service or client. It then reads the
 * server's console lines and the LED report file to see which colours arrived. A connection shows
 * as the server printing "door screen <id> connected", and colours are typed into its console with
 * Run.Send.
 */
using Android.App;
using Gardatix.Tablet.Service;
using Gardatix.Tablet.Service.Application;

namespace Tablet.Service.Tests;

public class HubTests
{
    [Fact]
    public void ServiceFollowsTheColoursOfItsDoorScreenOnly()
    {
        using var run = new Run();
        run.StartHub();
        run.Launch("7");
        Run.WaitFor(() => run.HubSaid("door screen 7 connected"));
        var before = run.Device.Length;

        // Only red, green and blue for door screen 7 should light. Purple, the capitalised "Red"
        // and the line for door screen 8 must leave no trace, so 3 colours of 4 report lines each
        // give before + 12.
        foreach (var line in new[] { "7 red", "7 purple", "7 Red", "8 red", "7 green", "7 blue" })
            run.Send(line);

        Run.WaitFor(() => run.Device.Length == before + 12);
        Assert.Equal(Run.Seek("0xb1", "0xa1").Concat(Run.Seek("0xb2", "0xa2")).Concat(Run.Seek("0xb3", "0xa3")), run.Device.Skip(before));
    }

    [Fact]
    public async Task SendSetColorReachesEveryClientOfItsDoorScreenWhenConnected()
    {
        using var run = new Run();
        run.StartHub();
        var lights = new TabletLightsLibrary();
        var sender = new GardatixSignalRClient(lights, "7");
        var other = new GardatixSignalRClient(lights, "7");
        await sender.StartAsync();
        await other.StartAsync();

        // A client that was never started is expected to send nothing, so no green (0xb2) line may
        // appear. The started sender's red must reach both connected clients, and each writes 0xb1
        // once, for a count of 2.
        new GardatixSignalRClient(lights, "7").SendSetColor("green");
        sender.SendSetColor("red");

        Run.WaitFor(() => run.Device.Count(l => l == "jnielc: ledseek 0xb1 15") == 2);
        Assert.DoesNotContain("jnielc: ledseek 0xb2 15", run.Device);
        sender.Stop();
        other.Stop();
    }

    [Fact]
    public async Task StartAsyncLogsSuccessOnceConnectedAndAnErrorWithNoServer()
    {
        using var run = new Run();
        var client = new GardatixSignalRClient(new TabletLightsLibrary(), "7");

        // With no server on BASE_ADDRESS's port, the start is expected to log a failure rather
        // than throw, and the same client object must then succeed once the server is up.
        await client.StartAsync();
        Assert.Contains("SignalR start error", run.Log);
        Assert.DoesNotContain("SignalR start success", run.Log);

        run.StartHub();
        await client.StartAsync();
        Assert.Contains("SignalR start success", run.Log);
        Run.WaitFor(() => run.HubSaid("door screen 7 connected"));
        client.Stop();
    }

    [Fact]
    public async Task ClientReconnectsByItselfAfterTheServerComesBack()
    {
        using var run = new Run();
        run.StartHub();
        var client = new GardatixSignalRClient(new TabletLightsLibrary(), "7");
        await client.StartAsync();

        // StopHub clears the recorded server lines, so the wait below passes only on a connection
        // made by itself to the new server process on the same port.
        run.StopHub();
        run.StartHub();
        Run.WaitFor(() => run.HubSaid("door screen 7 connected"));
        run.Send("7 red");

        Run.WaitFor(() => run.Device.Contains("jnielc: ledseek 0xa1 15"));
        client.Stop();
    }

    [Fact]
    public void StopEndsTheHubConnectionForGood()
    {
        using var run = new Run();
        run.StartHub();
        var activity = run.Launch("7");
        Run.WaitFor(() => run.HubSaid("door screen 7 connected"));
        activity.PerformPause();
        activity.PerformStart();
        // Pausing and restarting the activity is expected to give a second connection line, and
        // the stop below must end that one too.
        Run.WaitFor(() => run.HubCount("door screen 7 connected") == 2);

        Run.StopButton(activity).PerformClick();
        // The long sleeps give any connection left behind by the stop time to come back before a
        // colour is sent, so a missing 0xb1 line shows that none did.
        Thread.Sleep(5500);
        run.Send("7 red");
        Thread.Sleep(1500);

        Assert.DoesNotContain("jnielc: ledseek 0xb1 15", run.Device);

        // Stopped while still connecting, then while reconnecting to a server that went away.
        Run.StartButton(activity).PerformClick();
        Run.StopButton(activity).PerformClick();
        Thread.Sleep(1000);
        // The line list is only cleared by StopHub, so counting before this start lets the wait
        // below tell its connection from the earlier ones.
        var connects = run.HubCount("door screen 7 connected");
        Run.StartButton(activity).PerformClick();
        Run.WaitFor(() => run.HubCount("door screen 7 connected") == connects + 1);
        run.StopHub();
        Thread.Sleep(1000);
        // The stop comes while the server is down and the client is reconnecting, and after the
        // server returns nothing may rejoin door screen 7.
        Run.StopButton(activity).PerformClick();
        run.StartHub();
        Thread.Sleep(6000);
        run.Send("7 red");
        Thread.Sleep(1500);

        Assert.DoesNotContain("jnielc: ledseek 0xb1 15", run.Device);
    }

    [Fact]
    public void ServiceStartedBeforeTheServerConnectsOnceItIsUp()
    {
        using var run = new Run();
        run.Launch("7");
        // The service is expected to log a failed start yet keep trying, and to connect with no
        // further action once the server comes up.
        Run.WaitFor(() => run.Log.Contains("SignalR start error"));
        Assert.DoesNotContain("SignalR start success", run.Log);

        run.StartHub();

        Run.WaitFor(() => run.HubSaid("door screen 7 connected"));
    }

    [Fact]
    public void ServiceRecreatedWithoutAnIntentConnectsForTheSavedId()
    {
        using var run = new Run();
        // Launching with 9 saves that id, and stopping at once leaves the saved preferences behind
        // with no running service.
        Run.StopButton(run.Launch("9")).PerformClick();
        run.StartHub();
        var service = new TabletColorService();

        service.OnCreate();
        // Android passes a null intent when it recreates a sticky service, so the id must come
        // from the preferences saved above.
        Assert.Equal(StartCommandResult.Sticky, service.OnStartCommand(null!, 0, 1));

        Run.WaitFor(() => run.HubSaid("door screen 9 connected"));
        service.OnDestroy();
    }
}
