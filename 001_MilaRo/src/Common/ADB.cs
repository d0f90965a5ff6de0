/*
 * Wraps the adb command-line tool in static helpers. Every public call ends in Call, which first
 * makes sure a process named adb is running and then passes the argument string to Shell.Call with
 * the resolved executable. DeviceCall adds a device selector in front of the arguments, and the
 * per-device helpers (property dump, package check, install, uninstall, port forwarding) build on
 * it and turn the text adb returns into a bool by inspecting its lines. The static constructor
 * restarts the server once, before the first use of any member.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using MilaRo.Common.Diagnostics;

namespace MilaRo.Common
{
    public static class ADB
    {
        private const string TAG = "ADB";

        /// <summary>
        /// Resolved once, at type initialisation; every command below runs this path.
        /// </summary>
        private static readonly string CMD = Shell.ResolveFile("adb.exe");
        /// <summary>
        /// Given without an extension because Process.GetProcessesByName matches on the bare
        /// process name.
        /// </summary>
        private static readonly string ADBPROCESSNAME = "adb";
        /// <summary>
        /// Package names are appended unquoted to shell commands, so only letters, digits,
        /// underscore and dot are accepted.
        /// </summary>
        private static readonly Regex PACKAGE_NAME_PATTERN = new Regex(@"^[A-Za-z0-9_.]+$");
        private static string[] ADB_OUTPUT_NOISES = new string[]
        {
            "* daemon not running. starting it now *",
            "* daemon started successfully *",
            "adb server is out of date.  killing...",
            "* failed to start daemon *",
            "** daemon still not running",
        };

        /// <summary>
        /// Runs once, before the first member access: it kills any running server and then starts a
        /// fresh one from this executable.
        /// </summary>
        static ADB()
        {
            KillServer();
            Shell.Call(CMD, "start-server", true, false);
        }

        public static void StartServer()
        {
            // Starts the server only when no process named adb exists at all; it does not check
            // which executable that process came from.
            Process[] allprocesses = Process.GetProcessesByName(ADBPROCESSNAME);
            if (allprocesses == null || allprocesses.Length == 0)
            {
                Shell.Call(CMD, "start-server", true, false);
            }
        }
        private static void KillServer()
        {
            Shell.Call(CMD, "kill-server", true, false);
        }

        private static bool IsValidPackageName(string packageName)
        {
            return !string.IsNullOrEmpty(packageName) && PACKAGE_NAME_PATTERN.IsMatch(packageName);
        }

        public static string Call(string arguments, bool ignoreReturns = false)
        {
            // Every command goes through here, so each call pays for a process lookup before adb
            // runs.
            StartServer();
            return Shell.Call(CMD, arguments, ignoreReturns, false);
        }

        public static string DeviceCall(string adbSerialNumber, string arguments, bool ignoreReturns = false)
        {
            // A missing serial only logs a warning; the command still runs without -s.
            if (string.IsNullOrEmpty(adbSerialNumber))
            {
                Logger.W(TAG, "you should provide serial number for all adb commands");
            }

            if (!string.IsNullOrEmpty(adbSerialNumber))
            {
                // Example: serial "abc" with "shell getprop" gives " -s abc shell getprop".
                arguments = " -s " + adbSerialNumber + " " + arguments;
            }

            return Call(arguments, ignoreReturns);
        }

        public static string DeviceShellGetProp(string adbSerialNumber)
        {
            return ADB.DeviceCall(adbSerialNumber, "shell getprop ");
        }

        public static bool DeviceIsAppInstalled(string adbSerialNumber, string packageName)
        {
            if (!IsValidPackageName(packageName))
            {
                return false;
            }

            string output = ADB.DeviceCall(adbSerialNumber, "shell pm path " + packageName);
            if (!string.IsNullOrEmpty(output))
            {
                string[] lines = Helper.Split(output);
                // Reports installed only when the output splits into exactly one line that
                // contains the package name; empty output or several lines give false.
                if (lines.Length == 1 && lines[0].IndexOf(packageName) > -1)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool DeviceInstallApp(string adbSerialNumber, string apkFileName)
        {
            var extFileName = System.IO.Path.GetExtension(apkFileName);
            // The extension comparison ignores case, so "app.APK" passes; any other file returns
            // false without calling adb.
            if (string.Compare(extFileName, ".apk", true) != 0)
            {
                return false;
            }

            // The path is wrapped in quotes so that a path with spaces reaches adb as one
            // argument.
            string output = ADB.DeviceCall(adbSerialNumber, "install \"" + apkFileName + "\"");
            string[] lines = Helper.Split(output);
            // Success requires exactly two output lines, the second being "Success"; any other
            // shape counts as failure.
            return lines.Length == 2 && lines[1] == "Success";
        }

        public static void DeviceUninstallApp(string adbSerialNumber, string packageName)
        {
            if (!IsValidPackageName(packageName))
            {
                Logger.W(TAG, "invalid package name for uninstall");
                return;
            }

            // The string adb returns is discarded, so the caller gets no result for the uninstall.
            ADB.DeviceCall(adbSerialNumber, "uninstall " + packageName, true);
        }
        public static bool DeviceForwardTcpPort(string adbSerialNumber, int pcPort, int devicePort)
        {
            string output = ADB.DeviceCall(adbSerialNumber, string.Format("forward tcp:{0} tcp:{1}", pcPort, devicePort));

            // The forward counts as successful only when adb printed nothing.
            return string.IsNullOrEmpty(output);
        }
    }
}
