/*
 * Sets up what the tests share: a temporary config root, a separate server process on a free
 * loopback port, and a helper that runs host calls on one STA thread while the test thread works
 * the forms those calls open. The StandIn constructor comes first. It points XDG_CONFIG_HOME at
 * the temporary root and returns only once the port accepts connections. UseSettings then writes
 * settings.txt and resets the service, and Dispose kills the server. Ui.Run queues a host call,
 * waits for a form of the given type, hands it to the steps, and waits for the call to end before
 * returning its result or rethrowing its failure.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalraVan.Tests
{
    /// <summary>
    /// Starts the API stand-in on a free loopback port and keeps settings.txt in a temporary
    /// folder (XDG_CONFIG_HOME), never the user's.
    /// </summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Passed to the server on its command line; UseSettings uses UserId unless given another
        /// user ID.
        /// </summary>
        internal const string UserId = "demo-user", ApiId = "demo-api";
        internal readonly string Folder, Endpoint;
        private readonly Process process;

        public StandIn()
        {
            // A new GUID per fixture keeps each run's settings and received files apart from other
            // runs.
            var root = Path.Combine(Path.GetTempPath(), "talravan-tests-" + Guid.NewGuid().ToString("N"));
            // SettingsPath reads this variable on every access, so it must be set before anything
            // is saved.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
            Folder = Path.Combine(root, "received");

            int port = FreePort();
            Endpoint = "http://127.0.0.1:" + port + "/";

            // The server DLL path comes from an assembly metadata attribute keyed "ApiStandIn";
            // First throws if no such attribute exists.
            var dll = typeof(StandIn).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ApiStandIn").Value;
            process = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{dll}\" --urls {Endpoint} --user {UserId} --api {ApiId} --folder \"{Folder}\" --Logging:LogLevel:Default=Warning")
            { UseShellExecute = false });
            // A refused connect returns false, which WaitFor treats as not ready. It retries every
            // 50 ms for up to 20 seconds, then throws TimeoutException.
            Ui.WaitFor(() =>
            {
                try { using (new TcpClient("127.0.0.1", port)) return true; }
                catch (SocketException) { return false; }
            });
        }

        /// <summary>
        /// Port 0 makes the OS assign an unused port. The listener is stopped before returning, so
        /// the port is free when read but held by nobody afterwards.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// For example, &lt;temp&gt;/talravan-tests-&lt;guid&gt;/config/TalraVan/settings.txt.
        /// </summary>
        internal string SettingsPath => Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "TalraVan", "settings.txt");

        internal void UseSettings(string apiId, string userId = UserId)
        {
            Settings.Save(new SettingsData { ApiID = apiId, UserID = userId, Endpoint = Endpoint });
            // Resetting right after the save means callers need not reset the service themselves.
            BoostApiService.Reset();
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandIn> { }

    /// <summary>
    /// Runs the host's calls on one UI thread, as the host does (Mono's forms post every await
    /// back to the first UI thread), while the test thread drives the modal dialog each call
    /// opens through the dialog's own controls.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Feeds the single UI thread; calls run one at a time in the order Run adds them.
        /// </summary>
        private static readonly BlockingCollection<Action> hostCalls = new BlockingCollection<Action>();

        static Ui()
        {
            // Background, so the endless consuming loop does not keep the test process alive. STA
            // is the apartment Windows Forms requires.
            var ui = new Thread(() => { foreach (var call in hostCalls.GetConsumingEnumerable()) call(); }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        internal static string Run<T>(Func<string> hostCall, Action<T> steps) where T : Form
        {
            string result = null;
            Exception failure = null;
            var done = new ManualResetEventSlim();
            // done is set whether the host call returns or throws, so the wait below ends once the
            // call finishes.
            hostCalls.Add(() =>
            {
                try { result = hostCall(); }
                catch (Exception x) { failure = x; }
                finally { done.Set(); }
            });
            try
            {
                // Waits up to 20 seconds for the first open form of type T, then runs the steps on
                // the test thread.
                steps(WaitFor(() => Application.OpenForms.OfType<T>().FirstOrDefault()));
            }
            catch
            {
                // ToList snapshots OpenForms because closing a form changes it. Each form closes
                // on its own thread, so a modal dialog ends, the host call can finish, and
                // done.Wait returns before the step's exception is rethrown.
                foreach (Form open in Application.OpenForms.OfType<Form>().ToList())
                    open.Invoke(new MethodInvoker(open.Close));
                throw;
            }
            finally
            {
                done.Wait();
            }
            // The host's failure surfaces only when the steps succeeded; if a step threw, that
            // exception is the one rethrown.
            if (failure != null)
                throw failure;
            return result;
        }

        internal static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; Single throws unless exactly one control has that
            // name.
            return (T)form.Controls.Find(name, true).Single();
        }

        internal static TResult On<TResult>(Form form, Func<TResult> read)
        {
            // Invoke runs read on the form's UI thread and blocks until it returns.
            return (TResult)form.Invoke(read);
        }

        internal static void Do(Form form, Action act)
        {
            form.Invoke(act);
        }

        internal static T WaitFor<T>(Func<T> probe)
        {
            var until = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < until)
            {
                T value = probe();
                // default(T) means "not yet": null, false or 0. A probe therefore cannot succeed
                // by returning one of those values.
                if (!Equals(value, default(T)))
                    return value;
                Thread.Sleep(50);
            }
            throw new TimeoutException("The awaited state never came.");
        }
    }
}
