// Stand-in for NamedPipeClientLib, the client of the privileged helper service, which is not part
// of this source. It does the service's work in this process: the embedded controller's WMI2
// version comes from the FEATURE_MANAGER_WMI_MAJOR_VERSION environment variable, registry values
// are written with Microsoft.Win32.Registry, and programs are started elevated through "runas".
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace NamedPipeClientLib
{
    public static class NativeNamedPipeClient
    {
        public enum RegistryRoot
        {
            HKEY_LOCAL_MACHINE = RegistryHive.LocalMachine
        }

        public static class WMI2
        {
            // 1 where the variable is unset or not a number.
            public static int WmiMajorVersion
            {
                get
                {
                    int version;
                    return int.TryParse(Environment.GetEnvironmentVariable("FEATURE_MANAGER_WMI_MAJOR_VERSION"), out version) ? version : 1;
                }
            }
        }

        // The service runs in this process, so it is always there to reach.
        public static bool ConnectNamedPipeServer(IntPtr handle)
        {
            return true;
        }

        public static void WriteRegistry(RegistryRoot root, string subKey, string name, string value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey((RegistryHive)root, RegistryView.Default))
            using (RegistryKey key = baseKey.CreateSubKey(subKey))
            {
                key.SetValue(name, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Starts the program elevated and waits for it at most five seconds. exitCode is -1 where it
        /// could not be started or had not ended. Returns the error's message where it could not be
        /// started, else an empty string.
        /// </summary>
        public static string RunExecutableByService(ProcessStartInfo startInfo, out int exitCode, out bool timeOut)
        {
            exitCode = -1;
            timeOut = false;
            startInfo.UseShellExecute = true;
            startInfo.Verb = "runas";
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    timeOut = !process.WaitForExit(5000);
                    if (!timeOut)
                        exitCode = process.ExitCode;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
