using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using APMMgr;
using Microsoft.Win32;
using Xunit;

namespace APMMgr.Tests
{
    public class ManagerTests
    {
        private static readonly string g_sData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "APMMgr");
        private static readonly string g_sStartMenu = Path.Combine(g_sData, "Start Menu");

        private static void OnUI(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw new Exception("on the UI thread", error);
            }
        }

        private static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done(), "timed out");
        }

        private static T Get<T>(object pObject, string sField)
        {
            return (T)pObject.GetType().GetField(sField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(pObject);
        }

        private static void Raise(object pObject, string sMethod, params object[] args)
        {
            Type type = pObject.GetType();
            MethodInfo method = null;
            while (method == null)
            {
                method = type.GetMethod(sMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                type = type.BaseType;
            }
            method.Invoke(pObject, args);
        }

        private static void Clean()
        {
            if (Directory.Exists(g_sData))
            {
                Directory.Delete(g_sData, true);
            }
            Registry.CurrentUser.DeleteSubKeyTree("Software\\APMMgr", false);
            Directory.CreateDirectory(g_sStartMenu);
        }

        private static TfrmManager Start()
        {
            TfrmManager frmManager = Program.CreateManager();
            frmManager.tmrStartUp.Start();
            frmManager.Show();
            Pump(() => frmManager.m_pOwnNode != null && !Get<System.ComponentModel.BackgroundWorker>(frmManager, "backgroundWorker").IsBusy);
            return frmManager;
        }

        [Fact]
        public void StartOpensShowsAndClosesTheWindow()
        {
            Clean();
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Assert.True(frmManager.Visible);
                Assert.Equal("Commands", frmManager.m_pOwnNode.Text);
                frmManager.Close();
                Assert.True(frmManager.IsDisposed);
            });
        }
    }
}
