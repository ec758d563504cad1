// Stand-in for Mono.Android's Android.App: activities, services and the application, run the
// way the Android system runs them, with only the members that the app calls.
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Label { get; set; }
    public bool MainLauncher { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceAttribute : Attribute
{
}

public class Application : Context
{
    internal static readonly Application Instance = new();
}

public class Activity : Context
{
    readonly Dictionary<int, View> views = new();

    public Application Application => Application.Instance;

    protected virtual void OnCreate(Bundle? savedInstanceState) { }
    protected virtual void OnStart() { }
    protected virtual void OnPause() { }

    // What the system calls as it launches, shows and leaves the activity.
    public void PerformCreate(Bundle? savedInstanceState) => OnCreate(savedInstanceState);
    public void PerformStart() => OnStart();
    public void PerformPause() => OnPause();

    /// <summary>
    /// Inflates Resources/layout/&lt;name&gt;.xml shipped beside the app: each element with an
    /// android:id becomes the widget of its name, kept under that id's value in the app's R.
    /// </summary>
    public void SetContentView(int layoutResID)
    {
        var resource = GetType().Assembly.GetType(GetType().Namespace + ".Resource")!;
        var name = resource.GetNestedType("Layout")!.GetFields().First(f => (int)f.GetValue(null)! == layoutResID).Name;
        var ids = resource.GetNestedType("Id")!;
        XNamespace android = "http://schemas.android.com/apk/res/android";
        var layout = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml"));
        foreach (var element in layout.Descendants())
        {
            var id = (string?)element.Attribute(android + "id");
            if (id == null)
                continue;
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName)!)!;
            views[(int)ids.GetField(id[(id.IndexOf('/') + 1)..])!.GetValue(null)!] = view;
        }
    }

    public T? FindViewById<T>(int id) where T : View => views.TryGetValue(id, out var view) ? (T)view : null;
}

public abstract class Service : Context
{
    public virtual void OnCreate() { }
    public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
    public virtual void OnDestroy() { }
    public abstract IBinder? OnBind(Intent intent);
}

public enum StartCommandResult
{
    NotSticky = 2,
    Sticky = 1,
    RedeliverIntent = 3,
}

[Flags]
public enum StartCommandFlags
{
    Redelivery = 1,
    Retry = 2,
}
