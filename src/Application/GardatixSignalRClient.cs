/*
 * Keeps a SignalR hub connection for one door screen and turns received color names into LED
 * changes through TabletLightsLibrary. The constructor builds the URL, registers the handlers in
 * Configure and leaves the connection idle until Start. Start keeps retrying a failed first
 * connect, the retry policy spaces automatic reconnects, and Closed restarts after an error. All
 * restart paths go through Start, which checks the shared _stopped flag.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Microsoft.AspNetCore.SignalR.Client;

namespace Gardatix.Tablet.Service.Application;

public class GardatixSignalRClient
{
    private static readonly string TAG = "X:" + typeof(GardatixSignalRClient).Name;

    private const string BASE_ADDRESS = "http://192.168.0.11:60/";

    private string _doorScreenId;
    private HubConnection _hubConnection;
    private TabletLightsLibrary _lightsLibrary;
    /// <summary>
    /// Set by Stop and never cleared, so a stopped instance cannot run again; a new client must be
    /// built.
    /// </summary>
    private bool _stopped;

    public GardatixSignalRClient(TabletLightsLibrary lightsLibrary, string doorScreenId)
    {
        _lightsLibrary = lightsLibrary;

        _doorScreenId = doorScreenId;

        // The base must end with a slash, since the hub path is appended directly; with id "7" the
        // default gives the base followed by "doorScreenColor?doorScreenId=7". When the
        // environment variable is set, it replaces the whole base.
        var url = (Environment.GetEnvironmentVariable("BASE_ADDRESS") ?? BASE_ADDRESS) + "doorScreenColor" + "?doorScreenId=" + _doorScreenId;
        
        _hubConnection = new HubConnectionBuilder()
            .WithUrl(url)
            .WithAutomaticReconnect(new SignalRRetryPolicy())
            .Build();

        Configure();
    }

    /// <summary>
    /// Async void, so callers cannot await it; it reschedules itself every 5 seconds while the
    /// connection stays Disconnected and _stopped is false.
    /// </summary>
    public async void Start()
    {
        // A stopped client does not start again.
        if (_stopped) return;

        await StartAsync();

        // Closed does not fire after a failed start, so a start that left the connection idle is
        // tried again until Stop.
        if (_hubConnection.State == HubConnectionState.Disconnected)
        {
            await Task.Delay(5000);
            Start();
        }
    }

    public async Task StartAsync()
    {
        // Only an idle connection may start, since starting a connection that is Connecting or
        // Connected throws. Failures are logged and swallowed, which leaves the state Disconnected
        // for Start to see.
        if (_hubConnection.State == HubConnectionState.Disconnected)
        {
            try
            {
                await _hubConnection.StartAsync();

                Log.Debug(TAG, $"SignalR start success, at {DateTime.UtcNow}");
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, $"SignalR start error, at {DateTime.UtcNow}. {ex.Message}");
            }
        }
    }

    public void Stop()
    {
        _stopped = true;
        // A connection still Connecting or Reconnecting is stopped too.
        if (_hubConnection.State != HubConnectionState.Disconnected)
        {
            try
            {
                // Not awaited; the log records the request, not completion. Disposing stops the
                // connection and frees it.
                _hubConnection.DisposeAsync();

                Log.Debug(TAG, $"SignalR stop success, at {DateTime.UtcNow}");
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, $"SignalR stop error, at {DateTime.UtcNow}. {ex.Message}");
            }
        }
    }

    public void SendSetColor(string color)
    {
        // Colors are dropped without a log entry unless the state is Connected. The send is not
        // awaited, so a failure after it begins is not caught here.
        if (_hubConnection.State == HubConnectionState.Connected)
        {
            try
            {
                _hubConnection.SendAsync("SetNewColor", _doorScreenId, color);

                Log.Debug(TAG, $"Send request to set new color to {color}, at {DateTime.UtcNow}");
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, $"Send request to set new color failed, at {DateTime.UtcNow}. {ex.Message}");
            }
        }
    }

    #region Private methods

    private void Configure()
    {
        _hubConnection.On<string>("ReceiveNewColor", (color) =>
        {
            Log.Debug(TAG, $"Received response to set new color to {color}, at {DateTime.UtcNow}");

            // Matching is exact and case-sensitive: "red", "blue" and "green" each run one seek
            // sequence, and any other value leaves the lights unchanged.
            switch (color)
            {
                case "red":
                    _lightsLibrary.SeekRed();
                    break;
                case "blue":
                    _lightsLibrary.SeekBlue();
                    break;
                case "green":
                    _lightsLibrary.SeekGreen();
                    break;
                default:
                    break;
            }
           
        });

        // Closed fires after automatic reconnect gives up (with an error) or after a stop (without
        // one); only the first restarts here.
        _hubConnection.Closed += async (error) =>
        {
            if (error == null) return;
            // Waits a random whole number of 0 to 4 seconds, because the upper bound of Next is
            // exclusive.
            await Task.Delay(new Random().Next(0, 5) * 1000);
            Start();
        };
    }

    #endregion
}

public class SignalRRetryPolicy : IRetryPolicy
{

    /// <summary>
    /// Returns 5 seconds for every attempt and never null, so the library keeps scheduling
    /// reconnect attempts with no limit.
    /// </summary>
    public TimeSpan? NextRetryDelay(RetryContext retryContext)
    {
        return TimeSpan.FromSeconds(5);
    }

}
