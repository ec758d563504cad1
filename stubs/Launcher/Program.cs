// Stand-in for Android's launcher: launches the app's MainLauncher activity, then passes on what a
// user does on its screen, a line each: "id <text>", "start", "stop", "resume", "quit".
using System;
using Android.Widget;
using Gardatix.Tablet.Service;

var activity = new TabletColorActivity();
activity.PerformCreate(null);
activity.PerformStart();

string? line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    if (line == "id" || line.StartsWith("id "))
        activity.FindViewById<EditText>(Resource.Id.edit)!.Text = line.Length > 3 ? line[3..] : "";
    else if (line == "start")
        activity.FindViewById<Button>(Resource.Id.startService)!.PerformClick();
    else if (line == "stop")
        activity.FindViewById<Button>(Resource.Id.stopService)!.PerformClick();
    else if (line == "resume")
    {
        activity.PerformPause();
        activity.PerformStart();
    }
}
