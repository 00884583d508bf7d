/*
 * Entry point of the manager. Exactly one argument is run as a command by Module1.Execute on a
 * fresh zero-filled manager block with no window, and the exit code is 0 on success or 1
 * otherwise. Any other argument count shows the form, unless NotifyRunningManager reports an
 * instance already running; in that case it returns 0 at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace APMMgr
{
    public static class Program
    {
        public static unsafe TfrmManager CreateManager()
        {
            TfrmManager result = new TfrmManager();
            // AllocMemory zero-fills each block, so every byte starts at zero apart from the two
            // bytes of the manager block set just below.
            result.m_pAPMManager = (TAPMManager*)Module1.AllocMemory((uint)sizeof(TAPMManager));
            result.m_pLSOwner = (TLSOwner*)Module1.AllocMemory((uint)sizeof(TLSOwner));
            result.m_pLSUserConfig = (TLSUserConfig*)Module1.AllocMemory((uint)sizeof(TLSUserConfig));
            result.m_pProductID = (sbyte*)Marshal.StringToHGlobalAnsi("APMMgr");
            *(sbyte*)((nint)result.m_pAPMManager + 4311) = Module1.IsUserAnAdmin() ? (sbyte)1 : (sbyte)0;
            *(sbyte*)((nint)result.m_pAPMManager + 4648 + 694) = 1;
            result.LSInitializeComponent();
            return result;
        }

        [STAThread]
        public static unsafe int Main(string[] args)
        {
            int result = 0;
            if (args.Length == 1)
            {
                sbyte* pCommand = (sbyte*)Marshal.StringToHGlobalAnsi(args[0]);
                result = Module1.Execute((TAPMManager*)Module1.AllocMemory((uint)sizeof(TAPMManager)), pCommand) ? 0 : 1;
                Marshal.FreeHGlobal((IntPtr)pCommand);
            }
            else if (!Module1.NotifyRunningManager())
            {
                TfrmManager frmManager = CreateManager();
                // The timer is started before Application.Run, so its first tick arrives through
                // the form's own message loop.
                frmManager.tmrStartUp.Start();
                Application.Run(frmManager);
            }
            return result;
        }
    }
}
