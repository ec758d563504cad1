// Stand-in for the rest of Mono.Android that the app names: views and widgets, the text watcher's
// event, logging, and plain Java and OS types.
namespace Android.Views
{
    public class View
    {
        public bool Enabled { get; set; } = true;

        public event EventHandler? Click;

        /// <summary>A user's tap: a disabled view takes none.</summary>
        public bool PerformClick()
        {
            if (!Enabled)
                return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}

namespace Android.Widget
{
    public class Button : Android.Views.View
    {
    }

    public class EditText : Android.Views.View
    {
        string text = "";

        public event EventHandler<Android.Text.AfterTextChangedEventArgs>? AfterTextChanged;

        public string? Text
        {
            get => text;
            set
            {
                text = value ?? "";
                AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs(text));
            }
        }
    }
}

namespace Android.Text
{
    public class AfterTextChangedEventArgs(string editable) : EventArgs
    {
        public string Editable { get; } = editable;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public interface IBinder
    {
    }
}

namespace Java.Lang
{
    public class Object
    {
    }
}
