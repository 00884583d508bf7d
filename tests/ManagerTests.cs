/*
 * Drives the manager form end to end with xUnit against real folders under the user's application
 * data, the registry and small shell scripts. A static constructor starts one background STA
 * thread that drains a queue of actions. OnUI posts each test body to that queue and blocks until
 * it ends, so every form is created, pumped and closed on that one thread. Tests reach private
 * controls and protected event methods through reflection (Get and Raise) and wait with Pump.
 * Every test begins with Clean, and launched programs are checked through MakeProgram scripts that
 * write their arguments to a .out file.
 */
using System;
using System.Collections.Concurrent;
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
        /// <summary>
        /// Clean deletes this whole folder before every test, so anything kept under it lasts only
        /// for one test.
        /// </summary>
        private static readonly string g_sData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "APMMgr");
        /// <summary>
        /// The tests put entries here and expect them under m_pStartNode, so this is the start menu
        /// folder as the form reads it.
        /// </summary>
        private static readonly string g_sStartMenu = Path.Combine(g_sData, "Start Menu");

        /// <summary>
        /// Work for the single UI thread. The queue is never marked complete, so the consuming loop
        /// below waits idle between tests and never ends.
        /// </summary>
        private static readonly BlockingCollection<Action> g_aActions = new BlockingCollection<Action>();

        static ManagerTests()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in g_aActions.GetConsumingEnumerable())
                {
                    action();
                }
            });
            // The thread is marked background so the test host can exit while the loop still
            // blocks on the queue.
            thread.IsBackground = true;
            // Windows Forms controls and the drag-and-drop DataObject need a single-threaded
            // apartment, and the state must be set before Start or the call throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs action on the UI thread and waits for it. An exception there is caught and rethrown
        /// here as the inner exception, so xUnit reports it on the test's own thread. Calls must
        /// not nest: an OnUI inside an action would queue behind the running action and wait
        /// forever.
        /// </summary>
        private static void OnUI(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            g_aActions.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // Set after the catch, so the waiting test thread is released even when the action
                // threw.
                done.Set();
            });
            done.Wait();
            if (error != null)
            {
                throw new Exception("on the UI thread", error);
            }
        }

        /// <summary>
        /// Keeps the calling thread's messages flowing, so timers and BackgroundWorker completions
        /// can run, until done holds. It checks every 20 ms for at most 15 s. The final assert
        /// checks again, so a condition met on the last pass still counts.
        /// </summary>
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

        /// <summary>
        /// Reads an instance field by name, public or not. A misspelt name gives a null FieldInfo,
        /// and GetValue then throws a NullReferenceException rather than a clear message.
        /// </summary>
        private static T Get<T>(object pObject, string sField)
        {
            return (T)pObject.GetType().GetField(sField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(pObject);
        }

        /// <summary>
        /// Finds the protected On... method by walking from the runtime type up through the base
        /// types. DeclaredOnly stops at the first type that declares the name, so a method declared
        /// only on Control is reached after the derived classes are passed. A name declared nowhere
        /// climbs past Object, and GetMethod on the null type then throws.
        /// </summary>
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

        /// <summary>
        /// Resets what the tests depend on. It removes the data folder with its jobs file and start
        /// menu, then drops HKCU\Software\APMMgr; false means an absent key raises no error. Last
        /// it recreates an empty start menu folder for Start to read.
        /// </summary>
        private static void Clean()
        {
            if (Directory.Exists(g_sData))
            {
                Directory.Delete(g_sData, true);
            }
            Registry.CurrentUser.DeleteSubKeyTree("Software\\APMMgr", false);
            Directory.CreateDirectory(g_sStartMenu);
        }

        /// <summary>
        /// Builds the form the way Main does and must run on the UI thread. The tests take loading
        /// as finished once m_pOwnNode is set and the private backgroundWorker is no longer busy.
        /// </summary>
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

        /// <summary>
        /// Captions of the direct children only, in tree order; grandchildren need a second call on
        /// the child node.
        /// </summary>
        private static string[] Texts(TreeNode pNode)
        {
            string[] result = new string[pNode.Nodes.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = pNode.Nodes[i].Text;
            }
            return result;
        }

        /// <summary>
        /// Each line is a number, a caption and a command, separated by tabs. The tests below show
        /// that lines numbered 4 land under m_pAdminStartNode and lines numbered 5 under
        /// m_pFavoritesNode.
        /// </summary>
        private static void WriteJobs(params string[] aLines)
        {
            File.WriteAllLines(Path.Combine(g_sData, "APMMgr.jobs"), aLines);
        }

        [Fact]
        public void StartFillsTheTreeAndTheTrayMenuFromDiskAndTheJobsFile()
        {
            Clean();
            Directory.CreateDirectory(Path.Combine(g_sStartMenu, "Tools"));
            File.WriteAllText(Path.Combine(g_sStartMenu, "Editor.sh"), "");
            File.WriteAllText(Path.Combine(g_sStartMenu, "Tools", "Shell"), "");
            WriteJobs("4\tRoot shell\t/bin/sh", "5\tList\t/bin/ls");
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Assert.Equal(new[] { "Lock", "Log off", "Shut down" }, Texts(frmManager.m_pOwnNode));
                // The folder Tools is listed before the file Editor, and Editor.sh shows without
                // its extension.
                Assert.Equal(new[] { "Tools", "Editor" }, Texts(frmManager.m_pStartNode));
                Assert.Equal(new[] { "Shell" }, Texts(frmManager.m_pStartNode.Nodes[0]));
                Assert.Equal(new[] { "Root shell" }, Texts(frmManager.m_pAdminStartNode));
                Assert.Equal(new[] { "List" }, Texts(frmManager.m_pFavoritesNode));
                // The tray menu has four items: item 1 holds the start menu and item 3 the
                // favourites. Each menu entry shares its Tag object with the matching tree node
                // rather than holding a copy.
                ToolStripItemCollection aItems = Get<ContextMenuStrip>(frmManager, "contextMenuStripType").Items;
                Assert.Equal(4, aItems.Count);
                ToolStripMenuItem pTools = (ToolStripMenuItem)((ToolStripMenuItem)aItems[1]).DropDownItems[0];
                Assert.Same(frmManager.m_pStartNode.Nodes[0].Tag, pTools.Tag);
                Assert.Same(frmManager.m_pStartNode.Nodes[0].Nodes[0].Tag, pTools.DropDownItems[0].Tag);
                Assert.Same(frmManager.m_pFavoritesNode.Nodes[0].Tag, ((ToolStripMenuItem)aItems[3]).DropDownItems[0].Tag);
                Assert.NotNull(((ToolStripMenuItem)aItems[3]).DropDownItems[0].Image);
                frmManager.Close();
            });
        }

        [Fact]
        public void RenamedFavouriteAndStartMenuEntrySurviveARestart()
        {
            Clean();
            File.WriteAllText(Path.Combine(g_sStartMenu, "Old.sh"), "");
            WriteJobs("5\tList\t/bin/ls");
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                TreeView tvJobs = Get<TreeView>(frmManager, "tvJobs");
                // The node is selected first so the label edit acts on it. Then each caption gets
                // "New " in front, for example "List" becomes "New List".
                foreach (TreeNode pNode in new[] { frmManager.m_pFavoritesNode.Nodes[0], frmManager.m_pStartNode.Nodes[0] })
                {
                    tvJobs.SelectedNode = pNode;
                    Raise(tvJobs, "OnAfterLabelEdit", new NodeLabelEditEventArgs(pNode, "New " + pNode.Text));
                }
                frmManager.Close();
                frmManager = Start();
                Assert.Equal(new[] { "New List" }, Texts(frmManager.m_pFavoritesNode));
                Assert.Equal(new[] { "New Old" }, Texts(frmManager.m_pStartNode));
                // Renaming a start menu entry renames the file on disk and keeps its hidden .sh
                // extension.
                Assert.True(File.Exists(Path.Combine(g_sStartMenu, "New Old.sh")));
                frmManager.Close();
            });
        }

        [Fact]
        public void F5ShowsAFileAddedToTheStartMenu()
        {
            Clean();
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                File.WriteAllText(Path.Combine(g_sStartMenu, "Added"), "");
                // F5 makes the tree read the start menu folder again, so the file written after
                // Start appears.
                Raise(Get<TreeView>(frmManager, "tvJobs"), "OnKeyDown", new KeyEventArgs(Keys.F5));
                Assert.Equal(new[] { "Added" }, Texts(frmManager.m_pStartNode));
                frmManager.Close();
            });
        }

        [Fact]
        public void CloseSavesTheJobsAndTheWindowsPlaceForTheNextStart()
        {
            Clean();
            WriteJobs("4\tRoot shell\t/bin/sh");
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                frmManager.Bounds = new System.Drawing.Rectangle(40, 50, 300, 400);
                // The jobs file is deleted before Close, so its presence afterwards proves that
                // Close wrote it.
                File.Delete(Path.Combine(g_sData, "APMMgr.jobs"));
                frmManager.Close();
                Assert.Equal(new[] { "4\tRoot shell\t/bin/sh" }, File.ReadAllLines(Path.Combine(g_sData, "APMMgr.jobs")));
                frmManager = Start();
                // The bounds set before Close come back on the next Start.
                Assert.Equal(new System.Drawing.Rectangle(40, 50, 300, 400), frmManager.Bounds);
                frmManager.Close();
            });
        }

        /// <summary>
        /// Writes a shell script that echoes its arguments into a file named after itself plus
        /// .out, then waits for chmod to make it executable. Returns the path of that .out file.
        /// </summary>
        private static string MakeProgram(string sFile)
        {
            File.WriteAllText(sFile, "#!/bin/sh\necho \"$@\" > \"$0.out\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + sFile + "\"").WaitForExit();
            return sFile + ".out";
        }

        /// <summary>
        /// Waits for a non-empty output file. echo writes at least a newline, so a run with no
        /// arguments gives one byte, and Trim turns it into "". The file is deleted afterwards, so
        /// the next wait on the same path sees only a new run.
        /// </summary>
        private static string WaitForOutput(string sOutFile)
        {
            Pump(() => File.Exists(sOutFile) && new FileInfo(sOutFile).Length != 0);
            string result = File.ReadAllText(sOutFile).Trim();
            File.Delete(sOutFile);
            return result;
        }

        [Fact]
        public void DoubleClickAndEnterInTheTreeStartTheSelectedEntry()
        {
            Clean();
            string sOutFile = MakeProgram(Path.Combine(g_sStartMenu, "Tool"));
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                TreeView tvJobs = Get<TreeView>(frmManager, "tvJobs");
                tvJobs.SelectedNode = frmManager.m_pStartNode.Nodes[0];
                Raise(tvJobs, "OnDoubleClick", EventArgs.Empty);
                // A double-click starts the entry without arguments, which gives the empty output.
                Assert.Equal("", WaitForOutput(sOutFile));
                Raise(tvJobs, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal("", WaitForOutput(sOutFile));
                frmManager.Close();
            });
        }

        [Fact]
        public void TypedTextFindsAJobAndExecuteRunsTheCommandWithItsArguments()
        {
            Clean();
            string sOutFile = MakeProgram(Path.Combine(g_sStartMenu, "My Tool"));
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                TextBox textExecute = Get<TextBox>(frmManager, "textExecute");
                Button btnExecute = Get<Button>(frmManager, "btnExecute");
                // Typing the prefix "my t" selects "My Tool", ignoring case.
                textExecute.Text = "my t";
                Assert.Same(frmManager.m_pStartNode.Nodes[0], Get<TreeView>(frmManager, "tvJobs").SelectedNode);
                // Full path followed by arguments; the script echoes "one two".
                textExecute.Text = Path.Combine(g_sStartMenu, "My Tool") + " one two";
                Raise(btnExecute, "OnClick", EventArgs.Empty);
                Assert.Equal("one two", WaitForOutput(sOutFile));
                textExecute.Text = "";
                Assert.False(btnExecute.Enabled);
                // Enter on empty text must finish without an exception, because any exception
                // would come back through OnUI.
                Raise(textExecute, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                frmManager.Close();
            });
        }

        [Fact]
        public void LockReachesTheSessionAndStartsNoProgram()
        {
            Clean();
            StringWriter pOut = new StringWriter();
            TextWriter pConsole = Console.Out;
            // Console output is captured around the test body, because locking only reports that
            // it would lock the workstation.
            Console.SetOut(pOut);
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                TreeView tvJobs = Get<TreeView>(frmManager, "tvJobs");
                // The first own command is Lock, as the tree test above shows.
                tvJobs.SelectedNode = frmManager.m_pOwnNode.Nodes[0];
                Raise(tvJobs, "OnDoubleClick", EventArgs.Empty);
                frmManager.Close();
            });
            Console.SetOut(pConsole);
            Assert.Contains("workstation would be locked", pOut.ToString());
        }

        [Fact]
        public void MainWithOneArgumentRunsTheCommandWithoutAWindow()
        {
            Clean();
            string sOutFile = MakeProgram(Path.Combine(g_sStartMenu, "Tool"));
            OnUI(() =>
            {
                // The path is quoted so spaces in the application data path stay in one token. The
                // two words after it reach the script as its arguments.
                Assert.Equal(0, Program.Main(new[] { "\"" + Path.Combine(g_sStartMenu, "Tool") + "\" a b" }));
                // Main opened no form, which shows that the one-argument path runs without a
                // window.
                Assert.Empty(Application.OpenForms);
                Assert.Equal("a b", WaitForOutput(sOutFile));
            });
        }

        /// <summary>
        /// Selects the target node before raising OnDragDrop with a FileDrop data object at point
        /// 0,0. The drop is taken to land on the selected node.
        /// </summary>
        private static void Drop(TfrmManager frmManager, TreeNode pNode, params string[] aFiles)
        {
            TreeView tvJobs = Get<TreeView>(frmManager, "tvJobs");
            tvJobs.SelectedNode = pNode;
            Raise(tvJobs, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, aFiles), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        [Fact]
        public void FilesDroppedOnFavouritesAreKeptAsFavourites()
        {
            Clean();
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Drop(frmManager, frmManager.m_pFavoritesNode, "/bin/ls", "/bin/date");
                // Favourites show the file names without their folders, in drop order.
                Assert.Equal(new[] { "ls", "date" }, Texts(frmManager.m_pFavoritesNode));
                frmManager.Close();
                frmManager = Start();
                Assert.Equal(new[] { "ls", "date" }, Texts(frmManager.m_pFavoritesNode));
                frmManager.Close();
            });
        }

        [Fact]
        public void AFileDroppedOnAStartMenuFolderBecomesALinkThatStartsIt()
        {
            Clean();
            Directory.CreateDirectory(Path.Combine(g_sStartMenu, "Tools"));
            // The program is kept outside the start menu, so only the new link points to it.
            string sProgram = Path.Combine(g_sData, "tool.sh");
            string sOutFile = MakeProgram(sProgram);
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Drop(frmManager, frmManager.m_pStartNode.Nodes[0], sProgram);
                // The link shows as "tool", without the .sh of the dropped file.
                Assert.Equal(new[] { "tool" }, Texts(frmManager.m_pStartNode.Nodes[0]));
                frmManager.Close();
            });
            // Starting the created link directly with "x" reaches the script, so the link runs the
            // dropped program and passes on its arguments.
            System.Diagnostics.Process.Start(Path.Combine(g_sStartMenu, "Tools", "tool"), "x");
            Assert.Equal("x", WaitForOutput(sOutFile));
        }

        [Fact]
        public void DeleteRemovesAFavouriteAndAStartMenuEntry()
        {
            Clean();
            File.WriteAllText(Path.Combine(g_sStartMenu, "Entry"), "");
            WriteJobs("5\tList\t/bin/ls");
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                TreeView tvJobs = Get<TreeView>(frmManager, "tvJobs");
                foreach (TreeNode pNode in new[] { frmManager.m_pFavoritesNode.Nodes[0], frmManager.m_pStartNode.Nodes[0] })
                {
                    tvJobs.SelectedNode = pNode;
                    Raise(tvJobs, "OnKeyDown", new KeyEventArgs(Keys.Delete));
                }
                frmManager.Close();
                frmManager = Start();
                Assert.Empty(Texts(frmManager.m_pFavoritesNode));
                Assert.Empty(Texts(frmManager.m_pStartNode));
                frmManager.Close();
            });
            // Deleting a start menu entry deletes its file, not just the tree node.
            Assert.False(File.Exists(Path.Combine(g_sStartMenu, "Entry")));
        }

        [Fact]
        public void DesktopLinksStartTheJobDirectlyAndThroughAPMMgr()
        {
            Clean();
            string sOutFile = MakeProgram(Path.Combine(g_sStartMenu, "Tool"));
            string sDesktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Get<TreeView>(frmManager, "tvJobs").SelectedNode = frmManager.m_pStartNode.Nodes[0];
                Raise(Get<ToolStripButton>(frmManager, "toolStripButtonDesktopLink"), "OnClick", EventArgs.Empty);
                Raise(Get<ToolStripButton>(frmManager, "toolStripButtonDesktopLinkUAC"), "OnClick", EventArgs.Empty);
                frmManager.Close();
            });
            System.Diagnostics.Process.Start(Path.Combine(sDesktop, "Tool"), "plain");
            // The plain desktop link passes on its argument to the program.
            Assert.Equal("plain", WaitForOutput(sOutFile));
            System.Diagnostics.Process.Start(Path.Combine(sDesktop, "Tool (UAC)"));
            // The "(UAC)" link also reaches the script; it is started with no arguments, so the
            // output is empty.
            Assert.Equal("", WaitForOutput(sOutFile));
        }

        private static void Click(TfrmManager frmManager, string sItem)
        {
            Raise(Get<ToolStripItem>(frmManager, sItem), "OnClick", EventArgs.Empty);
        }

        [Fact]
        public unsafe void ServiceStartThenStopSwitchesTheService()
        {
            Clean();
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                *(sbyte*)((nint)frmManager.m_pAPMManager + 4311) = 1;
                // The byte at offset 4311 is the one CreateManager fills from IsUserAnAdmin; the
                // test forces it to 1 before using the service buttons.
                Click(frmManager, "toolStripButtonServiceStart");
                Assert.True(Module1.IsServiceRunning(frmManager.m_pLSOwner));
                // Only one of Start and Stop is available at a time, and each click swaps them.
                Assert.False(Get<ToolStripItem>(frmManager, "toolStripButtonServiceStart").Available);
                Assert.True(Get<ToolStripItem>(frmManager, "toolStripButtonServiceStop").Available);
                Click(frmManager, "toolStripButtonServiceStop");
                Assert.False(Module1.IsServiceRunning(frmManager.m_pLSOwner));
                Assert.True(Get<ToolStripItem>(frmManager, "toolStripButtonServiceStart").Available);
                Assert.False(Get<ToolStripItem>(frmManager, "toolStripButtonServiceStop").Available);
                frmManager.Close();
            });
        }

        [Fact]
        public void AutostartSwitchesTheRunValueAndItsCheckMark()
        {
            Clean();
            string sRunKey = "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Run";
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                ToolStripMenuItem pItem = Get<ToolStripMenuItem>(frmManager, "toolStripMenuItemAutostart");
                Click(frmManager, "toolStripMenuItemAutostart");
                Assert.True(pItem.Checked);
                // The Run value names the program's executable.
                Assert.Contains("APMMgr.exe", (string)Registry.GetValue(sRunKey, "APMMgr", null));
                frmManager.Close();
                frmManager = Start();
                pItem = Get<ToolStripMenuItem>(frmManager, "toolStripMenuItemAutostart");
                // After a restart the check mark is read back from the Run value.
                Assert.True(pItem.Checked);
                Click(frmManager, "toolStripMenuItemAutostart");
                Assert.False(pItem.Checked);
                Assert.Null(Registry.GetValue(sRunKey, "APMMgr", null));
                frmManager.Close();
            });
        }

        [Fact]
        public unsafe void RegistrationIsRefusedAndTheRegisterButtonStays()
        {
            Clean();
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Click(frmManager, "btnReg");
                // ShowRegistration in Module1 always returns false, so the register button stays
                // visible.
                Assert.True(Get<ToolStripButton>(frmManager, "btnReg").Visible);
                Assert.False(Module1.XLS_IsRegOK(frmManager.m_pLSOwner, frmManager.m_pProductID, true));
                frmManager.Close();
            });
        }

        [Fact]
        public void HelpAndPrivacyHandTheirOwnLinksToTheOpener()
        {
            Clean();
            string sOpener = Path.Combine(g_sData, "bin", "xdg-open");
            Directory.CreateDirectory(Path.GetDirectoryName(sOpener));
            string sOutFile = MakeProgram(sOpener);
            // The fake xdg-open is put first on PATH, so OpenLink launches this script. The
            // process-wide PATH is not restored.
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(sOpener) + ":" + Environment.GetEnvironmentVariable("PATH"));
            OnUI(() =>
            {
                TfrmManager frmManager = Start();
                Click(frmManager, "tbbtnHelp");
                // Help opens the program info URL from the text table.
                Assert.Equal("https://apmmgr.example/help", WaitForOutput(sOutFile));
                Click(frmManager, "tbbtnDSGVO");
                Assert.Equal("https://apmmgr.example/privacy", WaitForOutput(sOutFile));
                frmManager.Close();
            });
        }
    }
}
