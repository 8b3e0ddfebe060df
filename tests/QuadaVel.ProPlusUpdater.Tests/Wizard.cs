using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using AppKit;
using QuadaVel.ProPlusUpdater;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadaVel.ProPlusUpdater.Tests
{
    // The wizard keeps its state in statics and runs NSApplication.Main once, so each wizard test runs
    // again in a process of its own: there the program starts as Main joins it, with the settings on its
    // command line, and the test's steps run against it.
    public class Wizard
    {
        const string ChildVariable = "QUADAVEL_WIZARD_TEST";

        // The wizard's UI thread keeps the process alive: it ends through exit().
        public static void Main(string[] args)
        {
            // args[0] is "Namespace.Class/Method" as built in Run; the settings follow it.
            var name = args[0].Split('/');
            var test = typeof(Wizard).Assembly.GetType(name[0]);
            try
            {
                test.GetMethod(name[1]).Invoke(Activator.CreateInstance(test), null);
                // exit() instead of a return, because the UI thread would keep the process alive.
                // Exit code 0 is a pass. On failure the inner exception goes to stdout, which the
                // parent shows.
                exit(0);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                exit(1);
            }
        }

        // As NSApplication.Terminate does (see stubs/Xamarin.Mac).
        [DllImport("libc")]
        static extern void exit(int status);

        public static void Run(string language, Action<Wizard> steps, [CallerMemberName] string test = null)
        {
            // The child's command line carries these after the test name, and the child compares
            // them to pick its start.
            var settings = new[] { "-QuadaVel_RemoteUSBService_DefaultIpAddr", "127.0.0.1", "-QuadaVel_RemoteUSBService_Language", language };
            if (Environment.GetEnvironmentVariable(ChildVariable) != null)
            {
                // A test that starts the wizard more than once runs the start that its process is for.
                if (!Environment.GetCommandLineArgs().Skip(2).SequenceEqual(settings))
                    return;
                // The program runs on its own thread, so this thread stays free to drive it.
                new Thread(() => typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { settings })).Start();
                var wizard = new Wizard();
                // The UI thread runs the first call once the program has finished launching.
                wizard.WaitFor(() => AppDelegate.mainWindowController != null && wizard.OnMain(() => true));
                steps(wizard);
                return;
            }
            // Frame 1 is the test method, which gives the class name; CallerMemberName gives the
            // method.
            var caller = new StackFrame(1).GetMethod().DeclaringType.FullName;
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, typeof(Wizard).Assembly.GetName().Name)}.exe\" {caller}/{test} " + string.Join(" ", settings))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables[ChildVariable] = "1";
            using (var process = Process.Start(start))
            {
                // Both streams are read asynchronously so that a full pipe cannot stall the child
                // before it exits.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // A child still running after 90 s is killed and counts as a failure, with its
                // output as the message.
                var exited = process.WaitForExit(90000);
                if (!exited)
                    process.Kill();
                Assert.True(exited && process.ExitCode == 0, output.Result + error.Result);
            }
        }

        // The object at a path of properties (public or not) from the main window controller.
        public object Get(string path)
        {
            object value = AppDelegate.mainWindowController;
            foreach (var name in path.Split('.'))
            {
                var type = value.GetType();
                PropertyInfo property;
                // DeclaredOnly needs the walk up the base types. An unknown name runs past object
                // and fails with a NullReferenceException.
                while ((property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) == null)
                    type = type.BaseType;
                value = property.GetValue(value);
            }
            return value;
        }

        public T OnMain<T>(Func<T> func)
        {
            T result = default(T);
            // The result is read after the call returns, so this relies on func having run by
            // then.
            AppDelegate.mainWindowController.InvokeOnMainThread(() => result = func());
            return result;
        }

        public string Text(string path) => OnMain(() => ((NSTextField)Get(path)).StringValue);

        public bool Hidden(string path) => OnMain(() => ((NSView)Get(path)).Hidden);

        public bool Enabled(string button) => OnMain(() => ((NSButton)Get(button)).Enabled);

        public void Click(string button) => OnMain(() => { ((NSButton)Get(button)).PerformClick(null); return 0; });

        public void WaitFor(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // The condition is checked at least once before the deadline applies, and is
                // polled every 100 ms.
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(100);
            }
        }
    }

    // The device stand-in (stubs/device) on 127.0.0.1, with the facts of one device.
    public sealed class Device : IDisposable
    {
        readonly Process _process;

        public Device(params string[] facts)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test output folder. A tree without stubs/device fails with a
            // NullReferenceException at the root.
            while (!File.Exists(Path.Combine(dir.FullName, "stubs/device/server.js")))
                dir = dir.Parent;
            _process = Process.Start(new ProcessStartInfo("node", "server.js " + string.Join(" ", facts.Select(f => $"\"{f}\"")))
            {
                WorkingDirectory = Path.Combine(dir.FullName, "stubs/device"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            Assert.StartsWith("QuadaVel device stand-in", _process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            _process.Kill();
            // Waits so that the process is gone before the next step starts.
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
