// Stand-in for the maker's LS library, which is not to be had: its native blocks, memory and string
// helpers, message pump, texts, links, About, the licence check (always refused) and the notify thread.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace APMMgr
{
    [StructLayout(LayoutKind.Sequential, Size = 112)]
    public struct TLSOwner { }

    [StructLayout(LayoutKind.Sequential, Size = 728)]
    public struct TLSUserConfig { }

    public struct TLSErrHandler { }

    public struct TLSSkin { }

    public struct TLSFile { }

    public struct tag_TLSLngFil { }

    public struct TLSDragFiles { }

    public struct TLSStringList
    {
        public IntPtr m_hStrings;
    }

    public static unsafe partial class Module1
    {
        private static readonly string[] g_aXLSTexts = new string[]
        {
            "APMMgr",
            "https://apmmgr.example/help",
            "mailto:support@apmmgr.example",
            "https://www.facebook.com/apmmgr.example",
            "https://twitter.com/apmmgr_example",
            "https://apmmgr.example/newsletter",
            "APMMgr - Start menu and admin start",
            "APMMgr keeps running in the tray.",
            "https://apmmgr.example",
            "https://apmmgr.example/update",
            "https://apmmgr.example/privacy"
        };
        private static readonly IntPtr[] g_ahXLSTexts = new IntPtr[g_aXLSTexts.Length];
        private static Thread g_pNotifyThread;
        private static volatile bool g_bNotifyStop;
        private static volatile bool g_bNotifyRequest;

        public static void* AllocMemory(uint dwSize)
        {
            byte* result = (byte*)Marshal.AllocHGlobal((int)dwSize);
            for (uint i = 0; i < dwSize; i++)
            {
                result[i] = 0;
            }
            return result;
        }

        public static void FreeMemory(void* pMemory)
        {
            Marshal.FreeHGlobal((IntPtr)pMemory);
        }

        public static uint strlen(sbyte* pStr)
        {
            uint result = 0;
            while (pStr[result] != 0)
            {
                result++;
            }
            return result;
        }

        public static sbyte* strcpy(sbyte* pDest, sbyte* pSrc)
        {
            uint i = 0;
            do
            {
                pDest[i] = pSrc[i];
            }
            while (pSrc[i++] != 0);
            return pDest;
        }

        public static bool CompareText(sbyte* pText, sbyte* pFind, int iMaxLen, bool bCase, bool bWhole)
        {
            string sText = new string(pText);
            string sFind = new string(pFind);
            if (iMaxLen > 0 && sFind.Length > iMaxLen)
            {
                sFind = sFind.Substring(0, iMaxLen);
            }
            StringComparison comparison = bCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            return bWhole ? string.Equals(sText, sFind, comparison) : sText.StartsWith(sFind, comparison);
        }

        public static bool ProcessMessages(int hWnd, uint dwMsgFilterMin, uint dwMsgFilterMax)
        {
            bool result = !Thread.CurrentThread.IsThreadPoolThread;
            if (result)
            {
                Application.DoEvents();
            }
            return result;
        }

        public static void Delay(uint dwMilliSeconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(dwMilliSeconds);
            do
            {
                ProcessMessages(0, 0u, 0u);
                Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        public static bool OpenLink(TLSOwner* pLSOwner, sbyte* pLink, bool bHomepage)
        {
            bool result = true;
            string sLink = new string(pLink != null ? pLink : XLS(8));
            try
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + sLink + "\"") { UseShellExecute = false });
            }
            catch (Win32Exception)
            {
                result = false;
            }
            return result;
        }

        private static sbyte* XLS(int iText)
        {
            if (g_ahXLSTexts[iText] == IntPtr.Zero)
            {
                g_ahXLSTexts[iText] = Marshal.StringToHGlobalAnsi(g_aXLSTexts[iText]);
            }
            return (sbyte*)g_ahXLSTexts[iText];
        }

        public static sbyte* XLS_GLOBAL_MANAGER(TLSOwner* pLSOwner, bool bLong) { return XLS(0); }

        public static sbyte* XLS_PROGRAM_INFO_URL(TLSOwner* pLSOwner, int iLanguage) { return XLS(1); }

        public static sbyte* XLS_MAIL_Support(TLSOwner* pLSOwner, int iLanguage) { return XLS(2); }

        public static sbyte* XLS_TXT_FACEBOOKLINK(TLSOwner* pLSOwner) { return XLS(3); }

        public static sbyte* XLS_TXT_TWITTERLINK(TLSOwner* pLSOwner) { return XLS(4); }

        public static sbyte* XLS_TXT_NEWSLETTERLINK(TLSOwner* pLSOwner) { return XLS(5); }

        public static sbyte* XLS_TXT_BZN_MANAGER(TLSOwner* pLSOwner) { return XLS(6); }

        public static sbyte* XLS_TXT_BALLOONTIP_TEXT(TLSOwner* pLSOwner) { return XLS(7); }

        public static sbyte* XLS_CHKUPDATE_URL(TLSOwner* pLSOwner, int iLanguage) { return XLS(9); }

        public static sbyte* XLS_DSGVO_URL(TLSOwner* pLSOwner, int iLanguage) { return XLS(10); }

        public static bool ShowAbout(TLSOwner* pLSOwner, sbyte* pText, sbyte* pTitle, bool bModal)
        {
            MessageBox.Show(new string(pTitle) + " " + Application.ProductVersion, new string(pTitle));
            return true;
        }

        public static bool ShowRegistration(TLSOwner* pLSOwner, sbyte* pProductID, bool bCheck)
        {
            Console.Error.WriteLine("registration: refused, no licence server on this platform");
            return false;
        }

        public static bool XLS_IsRegOK(TLSOwner* pLSOwner, sbyte* pProductID, bool bCheck) { return false; }

        public static bool IsUACEnabled(TLSOwner* pLSOwner) { return true; }

        private static string LSRunFile(string sExtension)
        {
            return Path.Combine(Path.GetDirectoryName(SHGetFolderPath(Environment.SpecialFolder.StartMenu)), "APMMgr" + sExtension);
        }

        private static string LSFolderStamp(string sFolder)
        {
            return Directory.Exists(sFolder) ? string.Join("|", Directory.GetFileSystemEntries(sFolder, "*", SearchOption.AllDirectories).Select(s => s + File.GetLastWriteTimeUtc(s).Ticks)) : "";
        }

        public static bool StartLSNotifyThread(TLSOwner* pLSOwner, uint* pdwThreadId, string sWatchFolder)
        {
            g_bNotifyStop = false;
            g_pNotifyThread = new Thread(() =>
            {
                string sStamp = LSFolderStamp(sWatchFolder);
                while (!g_bNotifyStop)
                {
                    if (File.Exists(LSRunFile(".show")))
                    {
                        File.Delete(LSRunFile(".show"));
                        g_bDoShowNormal = true;
                    }
                    if (g_bNotifyRequest)
                    {
                        g_bNotifyRequest = false;
                        InstallService();
                    }
                    string sNow = LSFolderStamp(sWatchFolder);
                    g_bUpdateStartMenu |= sNow != sStamp;
                    sStamp = sNow;
                    Thread.Sleep(250);
                }
            });
            g_pNotifyThread.IsBackground = true;
            g_pNotifyThread.Start();
            *pdwThreadId = (uint)g_pNotifyThread.ManagedThreadId;
            File.WriteAllText(LSRunFile(".run"), Process.GetCurrentProcess().Id.ToString());
            return true;
        }

        public static bool NotifyThread(int dwThreadId, bool bWait)
        {
            bool result = g_pNotifyThread != null && g_pNotifyThread.ManagedThreadId == dwThreadId;
            g_bNotifyRequest |= result;
            return result;
        }

        public static bool DoCloseLSNotifyThread(TLSOwner* pLSOwner, uint* pdwThreadId)
        {
            bool result = g_pNotifyThread != null && *pdwThreadId != 0;
            if (result)
            {
                g_bNotifyStop = true;
                g_pNotifyThread.Join();
                File.Delete(LSRunFile(".run"));
                *pdwThreadId = 0;
            }
            return result;
        }

        public static bool NotifyRunningManager()
        {
            bool result = false;
            try
            {
                result = !Process.GetProcessById(int.Parse(File.ReadAllText(LSRunFile(".run")))).HasExited;
            }
            catch (Exception)
            {
            }
            if (result)
            {
                File.WriteAllText(LSRunFile(".show"), "");
            }
            return result;
        }
    }
}
