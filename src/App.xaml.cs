/*
 * Starts the application only after a named-pipe connection to a helper service succeeds, then has
 * that service run executables and write registry values. The constructor connects, gives up after
 * ten attempts, and stores whether the WMI major version is above 1 in isNewEC. It derives
 * HookName from a sanitized user name and asks the service to run the companion service executable
 * with "/disable". A non-elevated instance has the service relaunch this executable with HookName
 * and shuts down. An elevated instance detects a second copy with a named mutex, writes "1" or "0"
 * under HookName in the registry, and exits if a copy already runs.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Windows;
using System.Linq;
using System.Windows.Forms;
using System.Security.Principal;
using System.Text.RegularExpressions;
using NamedPipeClientLib;

namespace Feature_Manager
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Keeps only word characters, dots, @ and hyphens, so "j doe!" becomes "jdoe". A match
        /// that runs past 1.5 seconds yields an empty string, which the constructor then replaces
        /// with a default name.
        /// </summary>
        private static string CleanInput(string strIn)
        {
            // Replace invalid characters with empty strings.
            try
            {
                return Regex.Replace(strIn, @"[^\w\.@-]", "",
                                     RegexOptions.None, TimeSpan.FromSeconds(1.5));
            }
            // If we timeout when replacing invalid characters, 
            // we should return Empty.
            catch (RegexMatchTimeoutException)
            {
                return String.Empty;
            }
        }

        #region 防止Process重複啟動&互比檢查        

        /// <summary>
        /// Registry value name under which the running state is written; it is also passed as the
        /// single argument when the app is relaunched.
        /// </summary>
        public static string HookName;
        internal static bool IsAlreadyRunning
        {
            get
            {
                string strLoc = Assembly.GetEntryAssembly().Location;
                FileSystemInfo fileInfo = new System.IO.FileInfo(strLoc);
                string sExeName = fileInfo.Name.Replace(".exe", "");
                bool createdNew;
                // Requests ownership of a mutex named after the executable file name without
                // ".exe". If this call created it, ownership is released at once, but the object
                // stays referenced in the static field so the name remains taken. createdNew false
                // means another process already holds the name, so the property returns true. Each
                // read replaces the stored mutex.
                mutex = new Mutex(true, sExeName, out createdNew);
                if (createdNew)
                    mutex.ReleaseMutex();
                return !createdNew;
            }
        }
        private static Mutex mutex;
        // ~防止Process重複啟動&互比檢查
        #endregion
        public static string __TEMP_FOLDER_PATH__ = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\PELRAVEL\Feature Manager\Component\Base Module\User Scenario";
        /// <summary>
        /// Same key as the field above but without the hive, for calls that pass HKEY_LOCAL_MACHINE
        /// separately.
        /// </summary>
        public static string __TEMP_FOLDER_PATH_Service_ = @"SOFTWARE\Wow6432Node\PELRAVEL\Feature Manager\Component\Base Module\User Scenario";
        public static bool isNewEC = false;

        public App()
        {
            string[] args = Environment.GetCommandLineArgs();
            bool IsConnected = NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            int Retry = 0;
            // Counting the attempt before the loop, ten connections are tried, each failure
            // followed by a one-second wait. On the tenth failure Retry reaches 10 and the app
            // shuts down, about ten seconds after starting.
            while (!IsConnected)
            {
                Retry++;
                SpinWait.SpinUntil(() => false, 1000);
                if (Retry == 10)
                {
                    Shutdown();
                    return;
                }
                IsConnected = NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero);
            }

            isNewEC = NativeNamedPipeClient.WMI2.WmiMajorVersion > 1;

            HookName = App.CleanInput(Environment.UserName);
            if (string.IsNullOrWhiteSpace(HookName))
                HookName = "FW_CH";
            
            #region 啟動Hook Services
            ProcessStartInfo serviceInfo = new ProcessStartInfo();
            
            int inExit = -1;
            bool inServiceTimeOut = false;
            serviceInfo.FileName = System.Windows.Forms.Application.StartupPath + "\\Feature Manager Service.exe";
            serviceInfo.Arguments = "/disable";

            // The exit code and timeout flag returned here are not read.
            NativeNamedPipeClient.RunExecutableByService(serviceInfo, out inExit, out inServiceTimeOut);

            #endregion

            if (!IsElevated)
            {
                int inReturn = -1;
                bool inTimeOut = false;
                ProcessStartInfo startInfo = new ProcessStartInfo();

                // HookName goes through as the argument, so the relaunched instance receives it in
                // args[1] and uses it instead of computing its own.
                startInfo.FileName = args[0];
                startInfo.Arguments = HookName;
                NativeNamedPipeClient.RunExecutableByService(startInfo, out inReturn, out inTimeOut);
                Shutdown();
            }
            else
            {
                // Exactly one argument besides the executable path means this instance was started
                // with a name. Otherwise the name built from the user name is kept. Both branches
                // then write the same flag.
                if (args.Count() == 2)
                {
                    HookName = args[1];
                    if (IsAlreadyRunning)
                    {
                        // "1" records that a copy is already running under this name, and this
                        // instance exits. The else branch records "0".
                        NativeNamedPipeClient.WriteRegistry(NativeNamedPipeClient.RegistryRoot.HKEY_LOCAL_MACHINE, __TEMP_FOLDER_PATH_Service_, HookName, "1");
                        App.Current.Shutdown();
                    }
                    else
                        NativeNamedPipeClient.WriteRegistry(NativeNamedPipeClient.RegistryRoot.HKEY_LOCAL_MACHINE, __TEMP_FOLDER_PATH_Service_, HookName, "0");
                }
                else
                {
                    if (IsAlreadyRunning)
                    {
                        NativeNamedPipeClient.WriteRegistry(NativeNamedPipeClient.RegistryRoot.HKEY_LOCAL_MACHINE, __TEMP_FOLDER_PATH_Service_, HookName, "1");
                        App.Current.Shutdown();
                    }
                    else
                        NativeNamedPipeClient.WriteRegistry(NativeNamedPipeClient.RegistryRoot.HKEY_LOCAL_MACHINE, __TEMP_FOLDER_PATH_Service_, HookName, "0");
                }
            }
        }

        private static bool IsElevated
        {
            get
            {
                // True when the current Windows identity belongs to the built-in Administrators
                // role.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
