// Stand-in for Mono.Android's Android.Content: starting and stopping services as the system
// does, intents, and shared preferences kept in a file per name beside the running program.
using System.Text.Json;
using Android.App;

namespace Android.Content;

public class Context
{
    static readonly Dictionary<Type, Service> services = new();
    static int lastStartId;

    public Context ApplicationContext => Application.Instance;

    /// <summary>Creates the intent's service when none runs, then hands it the start command.</summary>
    public void StartService(Intent service)
    {
        // Android starts services later on its main thread; here OnCreate and OnStartCommand run
        // before StartService returns.
        if (!services.TryGetValue(service.Component, out var running))
        {
            running = services[service.Component] = (Service)Activator.CreateInstance(service.Component)!;
            running.OnCreate();
        }
        running.OnStartCommand(service, 0, ++lastStartId);
    }

    public bool StopService(Intent service)
    {
        if (!services.Remove(service.Component, out var running))
            return false;
        running.OnDestroy();
        return true;
    }

    /// <summary>
    /// Android shares one preferences object per name; this stub reads the file into a new one on
    /// each call.
    /// </summary>
    public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
        new SharedPreferences(Path.Combine(AppContext.BaseDirectory, "shared_prefs", name));
}

public enum FileCreationMode
{
    Private = 0,
}

public class Intent(Context packageContext, Type type)
{
    readonly Dictionary<string, string?> extras = new();

    public Type Component { get; } = type;

    public Intent PutExtra(string name, string? value)
    {
        extras[name] = value;
        return this;
    }

    public string? GetStringExtra(string name) => extras.GetValueOrDefault(name);
}

public interface ISharedPreferences
{
    string? GetString(string key, string? defValue);
    ISharedPreferencesEditor Edit();
}

public interface ISharedPreferencesEditor
{
    ISharedPreferencesEditor PutString(string key, string? value);
    bool Commit();
}

class SharedPreferences(string path) : ISharedPreferences
{
    readonly Dictionary<string, string?> values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string?>>(File.ReadAllText(path))!
        : new();

    public string? GetString(string key, string? defValue) => values.TryGetValue(key, out var value) ? value : defValue;

    public ISharedPreferencesEditor Edit() => new Editor(this);

    void Write()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonSerializer.Serialize(values));
    }

    class Editor(SharedPreferences preferences) : ISharedPreferencesEditor
    {
        readonly Dictionary<string, string?> changes = new();

        public ISharedPreferencesEditor PutString(string key, string? value)
        {
            // Android removes the key for a null value; this stub stores null.
            changes[key] = value;
            return this;
        }

        public bool Commit()
        {
            foreach (var change in changes)
                preferences.values[change.Key] = change.Value;
            preferences.Write();
            return true;
        }
    }
}
