/*
 * Hands out trader instances, launching a new trader client only when no returned instance is
 * waiting for reuse. A new client is started, polled until it has a main window, placed in a job
 * object and attached to through a WindowsDriver session; it is then moved to the next of four
 * screen corners and checked for the login button. The active set holds instances handed out, and
 * the reuse list holds returned ones, the latest handed out first. A desktop-wide session is
 * opened during construction, which throws if that session gets no SessionId.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using C9Automation.ConfigurationManagement;
using C9Automation.Instances.Extensions;
using C9Automation.Services.ActivityRecordMonitor;
using Microsoft.Extensions.Configuration;
using OpenQA.Selenium;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Appium.Windows;
using OpenQA.Selenium.Remote;
using IConfiguration = Microsoft.Extensions.Configuration.IConfiguration;

using CredIdentifier = C9Automation.Sessions.CredIdentifiers.CredIdentifier;

namespace C9Automation.Instances
{
    public class TraderInstancePool : ITraderInstancePool
    {
        /// <summary>
        /// Extra launches LaunchTraderClient may make when a started process has no main window;
        /// with 3 the client is started at most four times.
        /// </summary>
        private static int TRADER_PROCESS_CREATION_RETRY_LIMIT = 3;
        /// <summary>
        /// Instances returned as reusable; the last element is the next one
        /// GetLoggedOutTraderInstance hands out, so reuse is last in, first out.
        /// </summary>
        private readonly List<ITraderInstance> _pool = new List<ITraderInstance>();
        private readonly HashSet<ITraderInstance> _activePool = new HashSet<ITraderInstance>();
        private readonly IActivityRecordManager _activityRecordManager;

        protected const string WindowsApplicationDriverUrl = "http://127.0.0.1:4723";
        public readonly List<ITraderCredentials> _credentials;
        /// <summary>
        /// Top-left corners of the four desktop quarters; each launch takes the front one and puts
        /// it back at the end, so successive launches cycle through the corners.
        /// </summary>
        private readonly Queue<Point> _positions;
        private readonly Size _size;
        private readonly TraderConfig _traderConfig;
        public IAutomationConfiguration Configuration { get; }

        public TraderInstancePool(
            IAutomationConfiguration configuration,
            IActivityRecordManager activityRecordManager)
        {
            _activityRecordManager = activityRecordManager;
            Configuration = configuration;
            _traderConfig = configuration.TraderConfig;

            _credentials = _traderConfig.Credentials;

            var desktopSize = WindowSizes.GetDesktopSize();
            var minWindowSize = WindowSizes.GetMinimumTraderWindowSize();

            // Each quarter is half the desktop but never smaller than the minimum trader window.
            // For example, 1920x1080 with an 800x600 minimum gives 960x600, so the corners are
            // (0,0), (960,0), (0,480) and (960,480).
            var width = (int)Math.Max(desktopSize.Width / 2.0, minWindowSize.Width);
            var height = (int)Math.Max(desktopSize.Height / 2.0, minWindowSize.Height);

            _positions = new Queue<Point>(new Point[]
            {
                new Point(0, 0),
                new Point(desktopSize.Width-width, 0),
                new Point(0, desktopSize.Height-height),
                new Point(desktopSize.Width-width, desktopSize.Height-height)
            });

            _size = new Size(minWindowSize.Width, minWindowSize.Height);

            DesktopSession = ConnectDesktopSession();
        }

        public WindowsDriver DesktopSession { get; }

        public ITraderInstance GetLoggedOutTraderInstance()
        {
            // Return last in pool
            ITraderInstance instance;

            if (_pool.Count > 0)
            {
                instance = _pool.Last();
                _pool.Remove(instance);
            }
            else
            {
                var proc = LaunchTraderClient(Configuration.TraderConfig.StartupArgs);
                var session = ConnectWindowsDriver(proc);
                instance = new TraderInstance(proc, session, this);
                var position = _positions.Dequeue();
                instance.Session.Manage().Window.Position = position;
                instance.Session.Manage().Window.Position = position;

                // A client showing no login button within 10 seconds is returned as not reusable,
                // which quits its process and session; the finally still puts the corner back.
                try
                {
                    instance.Session.WaitForElementByAccessibilityId("AuthLoginBtn", TimeSpan.FromSeconds(10));
                }
                catch (Exception)
                {
                    ReturnTraderInstances(false, instance);
                    throw new Exception("Failed to load login page");
                }
                finally
                {
                    _positions.Enqueue(position);
                }
            }

            _activePool.Add(instance);

            return instance;
        }

        private ITraderCredentials GetTraderCredentials()
        {
            if (this._credentials.Count == 0)
            {
                throw new InvalidOperationException("No credentials available");
            }

            // Credentials are handed out in list order and removed, so each goes out once until
            // AddCredential puts it back.
            var credential = this._credentials[0];
            this._credentials.RemoveAt(0);
            return credential;
        }

        private ITraderCredentials GetTraderCredentials(CredIdentifier identifier)
        {
            if (this._credentials.Count == 0)
            {
                throw new InvalidOperationException("No credentials available");
            }

            // If no credential has this identifier, nothing is removed and null is returned; the
            // empty check above only covers an empty list.
            var credential = _credentials.FirstOrDefault(i => i.InstanceIdentifier == identifier);
            _credentials.Remove(credential);
            return credential;
        }

        public Point DequeuePosition()
        {
            return _positions.Dequeue();
        }

        public void EnqueuePosition(Point position)
        {
            _positions.Enqueue(position);
        }

        /// <summary>
        /// Returns a copy, so callers such as TraderInstance.ShowWindow can iterate it while
        /// instances are returned.
        /// </summary>
        public List<ITraderInstance> GetActivePool()
        {
            return _activePool.ToList();
        }

        private string AppendCredentialsToBuildArgs(ITraderCredentials credential)
        {
            var sb = new StringBuilder();
            var appendage = " -u " + credential.Username + " -p " + credential.Password;


            // When the startup args contain --process-start-args, the user and password switches
            // are inserted before the last character; for args ending in a closing quote they land
            // just inside it. Otherwise they are appended at the end.
            if (_traderConfig.StartupArgs?.IndexOf("--process-start-args") != -1)
            {
                sb.Append(_traderConfig.StartupArgs?.Insert((_traderConfig.StartupArgs.Length-1), appendage));
            }
            else
            {
                sb.Append(_traderConfig.StartupArgs);
                sb.Append(appendage);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Instances whose process has already exited are skipped entirely and reach neither
        /// ReturnTraderInstance nor Quit.
        /// </summary>
        public void ReturnTraderInstances(bool canBeReused, params ITraderInstance[] instances)
        {
            foreach (var instance in instances)
            {
                if (instance.Process.HasExited)
                    continue;

                ReturnTraderInstance(canBeReused, instance);
            }
        }

        public void ReturnTraderInstance(bool canBeReused, ITraderInstance instance, bool quitSession = true)
        {
            if (instance == null)
            {
                return;
            }

            _activePool.Remove(instance);

            if (canBeReused)
            {
                // Remove-then-add keeps a single entry and moves it to the end, making it the next
                // one handed out.
                _pool.Remove(instance);
                _pool.Add(instance);
            }
            else
            {
                _pool.Remove(instance);
                // Drops the id from the job object list, so AddProcessToJobObject no longer treats
                // that process as claimed when picking a DrameNix process.
                JobObjects.RemoveProcessIdFromJobInObject(instance.Process.Id);
                
                if (quitSession)
                    instance.Quit();
            }
        }

        /// <summary>
        /// Each pass disposes a process still lacking a main window and starts another; a null
        /// process ends the loop. The job object call takes the process by ref and, for args
        /// containing " --processStart ", may swap in a DrameNix process, so the returned process
        /// can differ from the one started.
        /// </summary>
        private Process LaunchTraderClient(string args = null)
        {
            int retryCounter = 0;
            Process newProcess = CreateTraderProcess(args);
            while (retryCounter < TRADER_PROCESS_CREATION_RETRY_LIMIT)
            {
                retryCounter++;
                if (newProcess != null && newProcess.MainWindowHandle == IntPtr.Zero)
                {
                    newProcess.Dispose();
                    newProcess = CreateTraderProcess(args);
                }
                else
                {
                    break;
                }
            }

            if (newProcess?.MainWindowHandle == IntPtr.Zero)
            {
                throw new Exception("Trader process did not start properly");
            }

            JobObjects.AddProcessToJobObject(ref newProcess);

            return newProcess;
        }

        /// <summary>
        /// Null args become -a. Refresh is needed each pass because Process caches
        /// MainWindowHandle; after 30 seconds a process without a window is returned as is, leaving
        /// the retry to LaunchTraderClient.
        /// </summary>
        private Process CreateTraderProcess(string args)
        {
            var pathToTrader = GetPathToDrameNix();

            if (!System.IO.File.Exists(pathToTrader))
                throw new ArgumentNullException(_traderConfig.TraderExePath, "Incomplete path to trader's exe");

            var absPath = System.IO.Path.GetFullPath(pathToTrader);

            var startInfo = new ProcessStartInfo(absPath)
            {
                Arguments = $"{args ?? "-a"}",
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Normal
            };

            Process newProcess = Process.Start(startInfo);
            DateTime start = DateTime.Now;
            // Kept looping for 30 seconds or 30000 milliseconds
            // Kept looping until window hwnd is returned
            // Created a buffer in case trader windows takes a long time to create
            while (DateTime.Now - start < TimeSpan.FromSeconds(30))
            {
                // Process has been created to host MainWindowTitle
                // Look for window until window initializes      
                newProcess?.Refresh();

                if (newProcess != null && newProcess.MainWindowHandle != IntPtr.Zero)
                {
                    break;
                }
                
                // Continue looping if additional time is needed
                Thread.Sleep(500);
            }

            return newProcess;
        }

        /// <summary>
        /// Each existing candidate overwrites the previous choice, so precedence runs backwards:
        /// the configured TraderExePath wins, then the build output four levels up, then
        /// build\bin\Debug, then the working directory. If none exists the empty initial value is
        /// returned.
        /// </summary>
        private string GetPathToDrameNix()
        {
            var shellPath = string.Empty;
            var shellName = "DrameNix.exe";

            var path1 = System.IO.Path.Combine(Environment.CurrentDirectory, shellName);

            if (System.IO.File.Exists(path1))
            {
                shellPath = path1;
            }

            var path2 = System.IO.Path.Combine(Environment.CurrentDirectory, "build", "bin", "Debug", shellName);

            if (System.IO.File.Exists(path2))
            {
                shellPath = path2;
            }

            var path3 = System.IO.Path.Combine(Environment.CurrentDirectory, @"..\..\..\..", "build", "bin", "Debug", shellName);

            if (System.IO.File.Exists(path3))
            {
                shellPath = path3;
            }

            var path4 = _traderConfig.TraderExePath;

            if (System.IO.File.Exists(path4))
            {
                shellPath = path4;
            }

            return shellPath;
        }

        /// <summary>
        /// Attaches to the already running window rather than launching an app, passing its handle
        /// as hex. The session is rejected without an id or when the title lacks the expected
        /// prefix.
        /// </summary>
        private WindowsDriver ConnectWindowsDriver(Process process)
        {
            var options = new AppiumOptions();
            options.AddAdditionalAppiumOption("appTopLevelWindow", process.MainWindowHandle.ToString("X"));
            var driver = new WindowsDriver(new Uri(WindowsApplicationDriverUrl), options);

            if (driver?.SessionId == null)
                throw new Exception("Can't find Trader SessionId");

            if (!driver.Title.StartsWith("Dalmemex Trader"))
                throw new Exception("Cant find Trader window");

            driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(5);

            return driver;
        }

        private WindowsDriver ConnectDesktopSession()
        {
            var options = new AppiumOptions();
            options.AddAdditionalAppiumOption("app", "Root");
            var driver = new WindowsDriver(new Uri(WindowsApplicationDriverUrl), options);

            if (driver?.SessionId == null)
                throw new Exception("Can't find the desktop SessionId");

            driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(120);

            return driver;
        }

        public void TerminateActiveInstances()
        {
            // TraderInstance.Quit leaves the active set unchanged, so the loop can enumerate it
            // directly before clearing.
            foreach (var item in _activePool)
            {
                item.Quit();
            }

            _activePool.Clear();
        }

        private void AddCredential(ITraderCredentials credential)
        {
            // Remove-then-add keeps one copy of the credential and puts it after those still
            // waiting.
            _credentials.Remove(credential);
            _credentials.Add(credential);
        }

        public void TerminatePoolInstances()
        {
            foreach (var item in _pool)
            {
                item.Quit();
            }

            _pool.Clear();
        }
    }
}
