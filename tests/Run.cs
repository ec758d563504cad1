/*
 * Gives each test a fresh setting plus helpers to act on it and observe it. The constructor points
 * the LED report and BASE_ADDRESS at per-run values and captures console output. Launch, StartHub
 * and Send act; Device, Log and HubSaid observe; WaitFor polls until an observation holds. Dispose
 * stops launched activities before the server, then restores the console.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Android.Content;
using Android.Widget;
using Gardatix.Tablet.Service;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tablet.Service.Tests;

/// <summary>
/// One test's world: the LED stand-in's report file, the log, BASE_ADDRESS on a free loopback port,
/// the colour server stand-in when asked for, and the activities launched as the launcher does.
/// </summary>
public sealed class Run : IDisposable
{
    /// <summary>
    /// setenv writes the native process environment, which Environment.SetEnvironmentVariable
    /// leaves untouched on Unix, so native code reading JNIELC_LOG sees this run's file.
    /// </summary>
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    /// <summary>
    /// GetTempFileName creates the file empty, so Device reads no lines until the LED code writes.
    /// </summary>
    readonly string device = Path.GetTempFileName();
    readonly StringWriter log = new();
    readonly TextWriter console = Console.Out;
    readonly List<TabletColorActivity> activities = new();
    readonly List<string> hubLines = new();
    Process? hub;

    public int Port { get; }

    public Run()
    {
        setenv("JNIELC_LOG", device, 1);
        // Binding port 0 lets the system pick a free port, and the listener stops at once so the
        // server process can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("BASE_ADDRESS", $"http://127.0.0.1:{Port}/");
        // Log.Debug writes to Console, so this redirect is what makes Log see the app's messages.
        // Because the change is process-wide, tests don't run in parallel.
        Console.SetOut(log);
    }

    /// <summary>What the LED stand-in reported, a line each.</summary>
    public string[] Device => File.ReadAllLines(device);

    public string Log => log.ToString();

    /// <summary>What the LED stand-in reports for one colour: left code, then right, inside seekstart/seekstop.</summary>
    public static string[] Seek(string left, string right) =>
        new[] { "jnielc: seekstart", $"jnielc: ledseek {left} 15", $"jnielc: ledseek {right} 15", "jnielc: seekstop" };

    public TabletColorActivity Launch(string? savedId = null)
    {
        var activity = new TabletColorActivity();
        if (savedId != null)
            activity.GetSharedPreferences("local", FileCreationMode.Private).Edit().PutString("doorScreenId", savedId).Commit();
        activity.PerformCreate(null);
        activity.PerformStart();
        // The activity is kept so Dispose can press each stop button; a disabled view refuses the
        // click, so activities already stopped are left alone.
        activities.Add(activity);
        return activity;
    }

    public static EditText Edit(TabletColorActivity activity) => activity.FindViewById<EditText>(Resource.Id.edit)!;
    public static Button StartButton(TabletColorActivity activity) => activity.FindViewById<Button>(Resource.Id.startService)!;
    public static Button StopButton(TabletColorActivity activity) => activity.FindViewById<Button>(Resource.Id.stopService)!;

    public void StartHub()
    {
        var start = new ProcessStartInfo("dotnet", $"DoorScreenColorHub.dll --urls http://127.0.0.1:{Port}")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        hub = Process.Start(start)!;
        // Output arrives on another thread, hence the lock. The null line sent when the stream
        // ends is kept as empty.
        hub.OutputDataReceived += (_, e) => { lock (hubLines) hubLines.Add(e.Data ?? ""); };
        hub.BeginOutputReadLine();
        // Waiting for the listening line keeps later clients from connecting before the port is
        // open.
        WaitFor(() => HubSaid("Now listening on"));
    }

    public void StopHub()
    {
        // Waiting for exit frees the port before a restart, and clearing the lines makes HubSaid
        // and HubCount see only the next server's output.
        hub!.Kill();
        hub.WaitForExit();
        lock (hubLines) hubLines.Clear();
    }

    /// <summary>Types a line on the colour server's console: "&lt;doorScreenId&gt; &lt;color&gt;".</summary>
    public void Send(string line)
    {
        hub!.StandardInput.WriteLine(line);
        hub.StandardInput.Flush();
    }

    public int HubCount(string text)
    {
        lock (hubLines) return hubLines.Count(l => l.Contains(text));
    }

    public bool HubSaid(string text) => HubCount(text) > 0;

    public static void WaitFor(Func<bool> condition, int seconds = 20)
    {
        // The condition is checked every 50 ms; with the default 20 seconds, a condition still
        // false after that fails the test with "timed out".
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Thread.Sleep(50);
        }
    }

    public void Dispose()
    {
        // Activities are stopped while the server may still be running, then the server is killed,
        // and the console and temp file are restored last.
        foreach (var activity in activities)
            StopButton(activity).PerformClick();
        if (hub != null && !hub.HasExited)
            StopHub();
        Console.SetOut(console);
        File.Delete(device);
    }
}
