/*
 * Drives the tablet's LEDs through P/Invoke calls into the native jnielc library. The public
 * methods pass IntPtr.Zero for the JNI environment and object arguments. Each color method places
 * a left and then a right LedSeek call between SeekStart and SeekStop.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardatix.Tablet.Service.Application;

public class TabletLightsLibrary
{
    //https://github.com/xamarin/Java.Interop/blob/main/tools/generator/Tests/Xamarin.Android.Bindings-PInvoke.cs

    private static int seek_red_right = 0xA1;
    private static int seek_red_left = 0xB1;
    private static int seek_green_right = 0xA2;
    private static int seek_green_left = 0xB2;
    private static int seek_blue_right = 0xA3;
    private static int seek_blue_left = 0xB3;


    public int LedOff()
    {
        return TabletLightsLibraryWrapper.ledoff(IntPtr.Zero);
    }

    public int LedSeek(int i, int i2)
    {
        return TabletLightsLibraryWrapper.ledseek(IntPtr.Zero, IntPtr.Zero, i, i2);
    }

    public int SeekStart()
    {
        return TabletLightsLibraryWrapper.seekstart(IntPtr.Zero);
    }

    public int SeekStop()
    {
        return TabletLightsLibraryWrapper.seekstop(IntPtr.Zero);
    }

    /// <summary>
    /// The return codes of all four native calls are ignored, so one failed step does not prevent
    /// the others.
    /// </summary>
    public void SeekBlue()
    {
        SeekStart();
        LedSeek(seek_blue_left, 15);
        LedSeek(seek_blue_right, 15);
        SeekStop();
    }

    public void SeekRed()
    {
        SeekStart();
        LedSeek(seek_red_left, 15);
        LedSeek(seek_red_right, 15);
        SeekStop();
    }

    public void SeekGreen()
    {
        SeekStart();
        LedSeek(seek_green_left, 15);
        LedSeek(seek_green_right, 15);
        SeekStop();
    }
}

/// <summary>
/// The entry points follow JNI symbol naming, so they are bound by name and called directly, not
/// through Java.
/// </summary>
internal class TabletLightsLibraryWrapper : Java.Lang.Object
{
    const string DllName = "jnielc";

    [DllImport(DllName, EntryPoint = "Java_com_example_elcapi_jnielc_ledoff")]
    internal extern static int ledoff(IntPtr jnienv);

    /// <summary>
    /// Only ledseek names Cdecl; the other imports use the default calling convention.
    /// </summary>
    [DllImport(DllName, EntryPoint = "Java_com_example_elcapi_jnielc_ledseek",CallingConvention = CallingConvention.Cdecl)]
    internal extern static int ledseek(IntPtr jnienv, IntPtr thiz, int i, int i2);

    [DllImport(DllName, EntryPoint = "Java_com_example_elcapi_jnielc_seekstart")]
    internal extern static int seekstart(IntPtr jnienv);

    [DllImport(DllName, EntryPoint = "Java_com_example_elcapi_jnielc_seekstop")]
    internal extern static int seekstop(IntPtr jnienv);
}
