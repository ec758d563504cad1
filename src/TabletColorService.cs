/*
 * Runs as a started, unbound service that keeps a GardatixSignalRClient connected and sets the LED
 * colors. Every OnStartCommand resolves the door screen id, stops the previous client and starts a
 * new one. Only the first call after creation also starts a logging timer and switches the LEDs
 * off and then to blue. OnDestroy stops the client and the timer.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gardatix.Tablet.Service.Application;

namespace Gardatix.Tablet.Service;

[Service]
public class TabletColorService : Android.App.Service
{
    static readonly string TAG = "X:" + typeof(TabletColorService).Name;
    /// <summary>
    /// The period is in milliseconds. With a due time of 0 the callback runs at once and then every
    /// 4 seconds.
    /// </summary>
    static readonly int TimerWait = 4000;
    Timer timer;
    DateTime startTime;
    bool isStarted = false;

    TabletLightsLibrary? _lightsLibrary;

    GardatixSignalRClient? _gardatixSignalRClient;

    public override void OnCreate()
    {
        base.OnCreate();
        _lightsLibrary = new TabletLightsLibrary();
    }

    public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
    {
        _lightsLibrary = new TabletLightsLibrary();

        // Under Sticky restart the system may redeliver a null intent; the id the screen saved is
        // used then.
        var doorScreenId = intent?.GetStringExtra("doorScreenId") ?? ApplicationContext.GetSharedPreferences("local", FileCreationMode.Private).GetString("doorScreenId", string.Empty);

        // Each start command builds another client; the earlier one is stopped first.
        _gardatixSignalRClient?.Stop();
        _gardatixSignalRClient = new GardatixSignalRClient(_lightsLibrary, doorScreenId);

        _gardatixSignalRClient.Start();

        Log.Debug(TAG, $"OnStartCommand called at {DateTime.UtcNow}, flags={flags}, startid={startId}");
        if (isStarted)
        {
            TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
            Log.Debug(TAG, $"This service was already started, it's been running for {runtime:c}.");
        }
        else
        {
            startTime = DateTime.UtcNow;
            Log.Debug(TAG, $"Starting the service, at {startTime}.");
            timer = new Timer(HandleTimerCallback, startTime, 0, TimerWait);
            isStarted = true;
            // The LEDs are switched off inside their own SeekStart/SeekStop pair before SeekBlue
            // sets blue as the starting color.
            _lightsLibrary.SeekStart();
            _lightsLibrary.LedOff();
            _lightsLibrary.SeekStop();
            _lightsLibrary.SeekBlue();
        }
        // Sticky asks the system to recreate the service after it is killed, possibly with a null
        // intent, which the preference fallback above handles.
        return StartCommandResult.Sticky;
    }

    public override IBinder OnBind(Intent intent)
    {
        // Null means no client can bind, so the service is controlled only through start and stop
        // intents.
        return null;
    }

    public override void OnDestroy()
    {
        _gardatixSignalRClient.Stop();

        timer.Dispose();
        timer = null;
        isStarted = false;

        TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
        Log.Debug(TAG, $"Service destroyed at {DateTime.UtcNow} after running for {runtime:c}.");
        base.OnDestroy();
    }

    void HandleTimerCallback(object state)
    {
        TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
        Log.Debug(TAG, $"This service has been running for {runtime:c} (since ${state}).");
    }

    void HandleSetColorCallback(object state)
    {
        // Sends a fixed "red", and SendSetColor drops it unless the connection is Connected.
        var color = "red";

        _gardatixSignalRClient.SendSetColor(color);

        Log.Debug(TAG, "Sending color " + color);
    }
}
