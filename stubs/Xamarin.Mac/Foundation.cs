// Stand-in for Xamarin.Mac's Foundation (macOS only): just the types and members that the wizard
// calls, on Mono. Not Xamarin's code; written from the wizard's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    public class NSObject : IDisposable
    {
        // A control made on the UI thread by NSApplication.Init, to run actions on that thread.
        internal static Control MainThread;

        public NSObject() { }

        public NSObject(IntPtr handle) { }

        public virtual void AwakeFromNib() { }

        // Runs the action on the UI thread and returns when it is done.
        public void InvokeOnMainThread(Action action)
        {
            if (MainThread == null || !MainThread.InvokeRequired)
                action();
            else
                MainThread.Invoke(action);
        }

        public void Dispose() { }
    }

    // Carries the XIB element that an object is created from.
    public class NSCoder : NSObject
    {
        internal NSCoder(XElement element) { Element = element; }

        internal XElement Element { get; }
    }

    public class NSNotification : NSObject
    {
    }

    // The bundle's Contents folder is the parent of the exe's folder (MonoBundle).
    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle();

        internal string ContentsPath => new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;

        internal string ResourcePath => Path.Combine(ContentsPath, "Resources");
    }

    // Values given on the command line as "-Key value" (macOS's argument domain); values set
    // while the program runs are kept until it ends.
    public class NSUserDefaults : NSObject
    {
        public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        NSUserDefaults()
        {
            var args = Environment.GetCommandLineArgs();
            for (int i = 1; i + 1 < args.Length; i++)
            {
                if (args[i].StartsWith("-"))
                {
                    _values[args[i].Substring(1)] = args[++i];
                }
            }
        }

        public string StringForKey(string defaultName)
        {
            return _values.TryGetValue(defaultName, out var value) ? value : null;
        }

        public bool BoolForKey(string defaultName)
        {
            var value = StringForKey(defaultName)?.ToLowerInvariant();
            return value == "yes" || value == "true" || value == "1";
        }

        public void SetString(string value, string defaultName)
        {
            _values[defaultName] = value;
        }

        public void SetBool(bool value, string defaultName)
        {
            _values[defaultName] = value ? "YES" : "NO";
        }

        public bool Synchronize()
        {
            return true;
        }
    }

    public class NSLocale : NSObject
    {
        // From LANG: "de_DE.UTF-8" gives "de-DE".
        public static string[] PreferredLanguages
        {
            get
            {
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").Split('.')[0].Replace('_', '-');
                return new[] { lang.Length == 0 ? "en" : lang };
            }
        }
    }
}
