// Stand-in for Windows, the host: window and exception handles, the service control manager, the
// session (lock, log off, shut down: says what would happen), UAC (elevated = effective root),
// shell folders and shell links (on this platform a link is a small executable launcher script).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace APMMgr
{
    public struct HWND__ { }

    public struct _EXCEPTION_POINTERS { }

    public static unsafe partial class Module1
    {
        public const uint EWX_LOGOFF = 0u;
        public const uint EWX_SHUTDOWN = 1u;
        private static bool g_bServiceInstalled;
        private static bool g_bServiceRunning;

        [DllImport("libc")]
        private static extern uint geteuid();

        [DllImport("libc")]
        private static extern int chmod(string pPath, uint dwMode);

        private static void InstallService() { g_bServiceInstalled = true; }

        public static bool IsServiceInstalled(TLSOwner* pLSOwner) { return g_bServiceInstalled; }

        public static bool IsServiceRunning(TLSOwner* pLSOwner) { return g_bServiceRunning; }

        public static bool StartService(TLSOwner* pLSOwner)
        {
            g_bServiceRunning = g_bServiceInstalled;
            return g_bServiceRunning;
        }

        public static bool StopService(TLSOwner* pLSOwner)
        {
            g_bServiceRunning = false;
            return true;
        }

        /// <summary>
        /// This only prints a message and returns true, while the Windows LockWorkStation call
        /// actually locks the session.
        /// </summary>
        public static bool LockWorkStation()
        {
            Console.WriteLine("session: the workstation would be locked now");
            return true;
        }

        /// <summary>
        /// This only prints a message; the Windows ExitWindowsEx call really logs off or shuts
        /// down.
        /// </summary>
        public static bool ExitWindowsEx(uint uFlags)
        {
            Console.WriteLine(uFlags == EWX_SHUTDOWN ? "session: the computer would shut down now" : "session: the user would be logged off now");
            return true;
        }

        public static bool IsUserAnAdmin() { return geteuid() == 0; }

        public static bool ShellExecute(string sVerb, string sFile, string sParameters)
        {
            if (sVerb == "runas" && !IsUserAnAdmin())
            {
                Console.WriteLine("UAC: no elevation on this platform, " + sFile + " starts as this user");
            }
            return Process.Start(new ProcessStartInfo(sFile, sParameters) { UseShellExecute = true }) != null;
        }

        /// <summary>
        /// The start menu maps to a folder under application data, and each folder is created when
        /// it is missing, which SHGetFolderPath does not do without its create flag.
        /// </summary>
        public static string SHGetFolderPath(Environment.SpecialFolder csidl)
        {
            string result = Environment.GetFolderPath(csidl);
            if (csidl == Environment.SpecialFolder.StartMenu)
            {
                result = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "APMMgr", "Start Menu");
            }
            Directory.CreateDirectory(result);
            return result;
        }

        public static bool CreateShellLink(string sLinkFile, params string[] aCommand)
        {
            File.WriteAllText(sLinkFile, "#!/bin/sh\nexec " + string.Join(" ", aCommand.Select(s => "'" + s.Replace("'", "'\\''") + "'")) + " \"$@\"\n");
            return chmod(sLinkFile, 493u) == 0;
        }
    }
}
