/*
 * Provides the launcher screen that edits the door screen id and starts or stops
 * TabletColorService. The id is loaded from the private "local" preferences in OnCreate and
 * written back after every edit. StartService sends the current text to the service as an intent
 * extra.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Timers;

namespace Gardatix.Tablet.Service;

[Activity(Label = "Gardatix Tablet Service", MainLauncher = true)]
public class TabletColorActivity : Activity
{
    Button startButton;
    Button stopButton;
    EditText doorScreenIdEditText;
    bool isServiceRunning = false;

    /// <summary>
    /// Serves as both the preferences key and the intent extra name. TabletColorService reads both
    /// under this same literal, so they must stay equal.
    /// </summary>
    string localDoorScreenIdKey = "doorScreenId";

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
       
        // Set our view from the "main" layout resource
        SetContentView(Resource.Layout.Main);

        doorScreenIdEditText = FindViewById<EditText>(Resource.Id.edit);
        doorScreenIdEditText.Text = GetLocalValue(localDoorScreenIdKey);
        doorScreenIdEditText.AfterTextChanged += SaveDoorScreenId_AfterTextChanged;

        // Get our button from the layout resource,
        // and attach an event to it
        startButton = FindViewById<Button>(Resource.Id.startService);
        startButton.Click += Start_Click;

        stopButton = FindViewById<Button>(Resource.Id.stopService);
        stopButton.Click += Stop_Click;
        // OnStart runs next and calls StartService, so after launch Start is disabled and Stop is
        // enabled.
        stopButton.Enabled = false;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // The service is started each time the activity becomes visible, and each start command
        // replaces the service's SignalR client.
        StartService();
    }

    protected override void OnPause()
    {
        base.OnPause();
    }

    private void Start_Click(object sender, System.EventArgs e)
    {
        StartService();
    }

    private void StartService()
    {
        var intent = new Intent(this, typeof(TabletColorService));
        intent.PutExtra(localDoorScreenIdKey, doorScreenIdEditText.Text);
        StartService(intent);
        isServiceRunning = true;
        startButton.Enabled = false;
        stopButton.Enabled = true;
    }

    private void Stop_Click(object sender, System.EventArgs e)
    {
        // Stopping the service leads to its OnDestroy, which stops its client and timer.
        StopService(new Intent(this, typeof(TabletColorService)));
        isServiceRunning = false;
        startButton.Enabled = true;
        stopButton.Enabled = false;
    }

    private void SaveDoorScreenId_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
    {
        var doorScreenId = e.Editable.ToString();
        SetLocalValue(localDoorScreenIdKey, doorScreenId);
    }

    private string GetLocalValue(string key)
    {
        // Reads and writes share the "local" file.
        var sharedPref = Application.ApplicationContext.GetSharedPreferences("local", FileCreationMode.Private);

        // A missing key returns an empty string, which the text box then shows.
        return sharedPref.GetString(key, string.Empty);
    }

    private void SetLocalValue(string key, string value)
    {
        var sharedPref = Application.ApplicationContext.GetSharedPreferences("local", FileCreationMode.Private);

        var editor = sharedPref.Edit();

        editor.PutString(key, value);

        // Commit writes synchronously, once for every text change.
        editor.Commit();
    }
}
