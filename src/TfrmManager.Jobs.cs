/*
 * Fills and edits the manager form's job tree and its matching context menu. A one-shot startup
 * timer loads the title, window bounds and autostart state from the registry, starts the
 * notification thread and calls DoLSUpdate. DoLSUpdate rebuilds both views from fixed command
 * entries, a scan of the start menu folder and the jobs file. Each job is a single TUACJob that a
 * TreeNode and a ToolStripMenuItem share through their Tag. Edits by drop, file dialog or removal
 * change files or nodes and then call OnUpdate, while DoRestartManager saves, stops the thread and
 * relaunches the program.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace APMMgr
{
    public partial class TfrmManager
    {
        /// <summary>
        /// The per-user Run key; its "APMMgr" value makes Windows start the manager at logon.
        /// </summary>
        private const string APM_RUN_KEY = "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Run";

        public unsafe bool OnStartUpTimer()
        {
            bool result = true;
            // The timer is stopped first so this startup work runs only once.
            this.tmrStartUp.Stop();
            this.lblTitle.Text = new string(Module1.XLS_GLOBAL_MANAGER(this.m_pLSOwner, false));
            this.Text = this.lblTitle.Text;
            object pWindowRect = Registry.GetValue(Module1.APM_REG_KEY, "WindowRect", null);
            if (pWindowRect != null)
            {
                // The text is the invariant form written by APMSaveWindowRect, x, y, width,
                // height, such as "10, 20, 800, 600".
                this.Bounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString((string)pWindowRect);
            }
            // The menu check only reflects whether the Run value exists, whatever command it
            // holds.
            this.toolStripMenuItemAutostart.Checked = Registry.GetValue(APM_RUN_KEY, "APMMgr", null) != null;
            // The thread gets a pointer to the int at offset 4312 of the manager block, and after
            // it starts, that int's current value is copied to offset 5400.
            Module1.StartLSNotifyThread(this.m_pLSOwner, (uint*)((nint)this.m_pAPMManager + 4312), Module1.SHGetFolderPath(Environment.SpecialFolder.StartMenu));
            *(int*)((nint)this.m_pAPMManager + 5400) = *(int*)((nint)this.m_pAPMManager + 4312);
            this.OnReg();
            result = this.DoLSUpdate();
            this.tmrOnNotify.Start();
            this.tmrCheckModify.Start();
            this.DoShowNormal();
            return result;
        }

        public bool OnShowApp()
        {
            bool result = true;
            this.m_bNotifyTrayOK = true;
            return result;
        }

        public unsafe bool DoLSUpdate()
        {
            bool result = true;
            // When m_bSaveForUpdate is set, OnSaveJobs runs before the tree holding the edits is
            // cleared.
            if (this.m_bSaveForUpdate)
            {
                this.OnSaveJobs();
            }
            // The rebuild waits in steps of Delay(50) until the worker is idle, so it never
            // overlaps a running worker; the worker is started again at the end.
            while (this.backgroundWorker.IsBusy)
            {
                Module1.Delay(50);
            }
            // While set, SaveJobs refuses to write, so a save during the rebuild cannot store a
            // half-built tree.
            Module1.g_bBuildingTree = true;
            this.tvJobs.BeginUpdate();
            this.tvJobs.Nodes.Clear();
            this.contextMenuStripType.Items.Clear();
            // The job image list is reset to a copy of the icon list, so the indices 0 to 7 used
            // below match in tree and menu.
            this.imageListJobs.Images.Clear();
            foreach (Image pImage in this.imageListIcons.Images)
            {
                this.imageListJobs.Images.Add(pImage);
            }
            ToolStripMenuItem pOwn = this.AddJob(null, "Commands", "", 3u, true, 0);
            string sStartMenu = Module1.SHGetFolderPath(Environment.SpecialFolder.StartMenu);
            ToolStripMenuItem pStart = this.AddJob(null, "Start menu", sStartMenu, 1u, true, 2);
            ToolStripMenuItem pAdminStart = this.AddJob(null, "Admin start", "", 4u, true, 6);
            // After these four roots are added, the Commands and Start menu roots are marked
            // invalid; Admin start and Favourites stay valid.
            ToolStripMenuItem pFavorites = this.AddJob(null, "Favourites", "", 5u, true, 7);
            ((TUACJob)pOwn.Tag).bValid = false;
            ((TUACJob)pStart.Tag).bValid = false;
            // The link text of a command job is the keyword Execute acts on.
            this.AddJob(pOwn, "Lock", "lock", 3u, false, 3);
            this.AddJob(pOwn, "Log off", "logoff", 3u, false, 4);
            this.AddJob(pOwn, "Shut down", "shutdown", 3u, false, 5);
            this.AddFolder(pStart, sStartMenu);
            // Lines without exactly three tab-separated fields are skipped; type "4" goes under
            // Admin start, and every other type, unknown ones included, goes under Favourites as
            // type 5.
            if (File.Exists(Module1.GetJobsFile()))
            {
                foreach (string sLine in File.ReadAllLines(Module1.GetJobsFile()))
                {
                    string[] aJob = sLine.Split('\t');
                    if (aJob.Length == 3)
                    {
                        this.AddJob(aJob[0] == "4" ? pAdminStart : pFavorites, aJob[1], aJob[2], aJob[0] == "4" ? 4u : 5u, false, aJob[0] == "4" ? 6 : 7);
                    }
                }
            }
            // The root nodes are read from the menu items' jobs, the only handles kept to them.
            this.m_pOwnNode = ((TUACJob)pOwn.Tag).pNode;
            this.m_pStartNode = ((TUACJob)pStart.Tag).pNode;
            this.m_pAdminStartNode = ((TUACJob)pAdminStart.Tag).pNode;
            this.m_pFavoritesNode = ((TUACJob)pFavorites.Tag).pNode;
            this.tvJobs.ExpandAll();
            this.tvJobs.EndUpdate();
            // Cleared only after EndUpdate, so saves are allowed again once the tree is complete.
            Module1.g_bBuildingTree = false;
            this.m_bNotifyCloseThread = false;
            this.backgroundWorker.RunWorkerAsync();
            return result;
        }

        public ToolStripMenuItem AddJob(ToolStripMenuItem pParent, string sName, string sLinkFile, uint dwJobType, bool bDir, int iImage)
        {
            // One job object is shared by the new node and the menu item, so an edit made through
            // either one is seen by both.
            TUACJob tUACJob = new TUACJob(dwJobType, bDir, sName, sLinkFile);
            ToolStripMenuItem result = new ToolStripMenuItem(sName);
            tUACJob.pNode = new TreeNode(sName, iImage, iImage);
            tUACJob.pNode.Tag = tUACJob;
            result.Tag = tUACJob;
            // Folders, commands and missing files take the image list entry at iImage; an existing
            // file shows the icon the shell associates with it.
            result.Image = (bDir || dwJobType == 3u || !File.Exists(sLinkFile)) ? this.imageListIcons.Images[iImage] : Icon.ExtractAssociatedIcon(sLinkFile).ToBitmap();
            if (!bDir)
            {
                // Only leaf items run a job on click; folder items just open their submenu.
                result.Click += new EventHandler(this.contextMenuStripType_ItemClick);
            }
            // A null parent puts the job at the root of both the tree and the menu.
            if (pParent == null)
            {
                this.tvJobs.Nodes.Add(tUACJob.pNode);
                this.contextMenuStripType.Items.Add(result);
            }
            else
            {
                ((TUACJob)pParent.Tag).pNode.Nodes.Add(tUACJob.pNode);
                pParent.DropDownItems.Add(result);
            }
            return result;
        }

        public void AddFolder(ToolStripMenuItem pParent, string sFolder)
        {
            // Subfolders come first and files after, each list sorted, and every subfolder is
            // added as a folder job and then filled recursively.
            string[] aFolders = Directory.GetDirectories(sFolder);
            string[] aFiles = Directory.GetFiles(sFolder);
            Array.Sort(aFolders);
            Array.Sort(aFiles);
            foreach (string sSubFolder in aFolders)
            {
                this.AddFolder(this.AddJob(pParent, Path.GetFileName(sSubFolder), sSubFolder, 1u, true, 2), sSubFolder);
            }
            foreach (string sFile in aFiles)
            {
                // The name drops the extension, e.g. Editor.lnk shows as Editor; SaveNodes puts
                // the extension back when it renames the file.
                this.AddJob(pParent, Path.GetFileNameWithoutExtension(sFile), sFile, 1u, false, 2);
            }
        }

        private unsafe void contextMenuStripType_ItemClick(object sender, EventArgs e)
        {
            Module1.Execute(this.m_pAPMManager, (TUACJob)((ToolStripItem)sender).Tag);
        }

        public bool DoCopyImage2ImageList(ContextMenuStrip pMenuStrip)
        {
            bool result = true;
            // m_bBusy is set only for the duration of CallRecursive, and m_bUpdateThreadRun is
            // cleared before it is reset.
            this.m_bBusy = true;
            this.CallRecursive(pMenuStrip);
            this.m_bUpdateThreadRun = false;
            this.m_bBusy = false;
            return result;
        }

        public bool APMSaveWindowRect()
        {
            bool result = true;
            // A maximized or minimized window saves RestoreBounds, so the next start restores the
            // normal size.
            Rectangle rect = (base.WindowState == FormWindowState.Normal) ? base.Bounds : base.RestoreBounds;
            Registry.SetValue(Module1.APM_REG_KEY, "WindowRect", new RectangleConverter().ConvertToInvariantString(rect));
            return result;
        }

        public bool OnMsgApp(Message m)
        {
            bool result = false;
            return result;
        }

        public unsafe bool ReleaseResources()
        {
            bool result = true;
            if (this.components != null)
            {
                // Components are disposed before the native blocks are freed, and each pointer is
                // set to null after its block is freed.
                this.components.Dispose();
            }
            Module1.FreeMemory(this.m_pAPMManager);
            Module1.FreeMemory(this.m_pLSOwner);
            Module1.FreeMemory(this.m_pLSUserConfig);
            Marshal.FreeHGlobal((IntPtr)this.m_pProductID);
            this.m_pAPMManager = null;
            this.m_pLSOwner = null;
            this.m_pLSUserConfig = null;
            this.m_pProductID = null;
            return result;
        }

        private unsafe bool DoAddFiles(string[] aFiles)
        {
            TLSStringList tLSFiles;
            // The handle keeps the array reachable and turns it into an IntPtr that OnAddLinkTo
            // converts back with FromIntPtr; it is freed as soon as OnDropFiles returns, so that
            // IntPtr is valid only during the call.
            GCHandle hFiles = GCHandle.Alloc(aFiles);
            tLSFiles.m_hStrings = GCHandle.ToIntPtr(hFiles);
            bool result = this.OnDropFiles(&tLSFiles);
            hFiles.Free();
            return result;
        }

        public unsafe bool OnAddLinkTo(TLSStringList* pLSFiles, TreeNode pNode)
        {
            // Files dropped on a leaf go to that leaf's parent folder instead.
            TUACJob tUACJob = (pNode != null) ? (TUACJob)pNode.Tag : null;
            if (tUACJob != null && !tUACJob.bDir)
            {
                pNode = pNode.Parent;
                tUACJob = (TUACJob)pNode.Tag;
            }
            string[] aFiles = (pLSFiles != null) ? GCHandle.FromIntPtr(pLSFiles->m_hStrings).Target as string[] : null;
            // Nothing is added under Commands, for a missing target or when no file array arrives.
            bool result = aFiles != null && tUACJob != null && tUACJob.dwJobType != 3u;
            if (result)
            {
                foreach (string sFile in aFiles)
                {
                    if (tUACJob.dwJobType == 1u)
                    {
                        // For a start-menu folder the job's link file is the folder path, so a
                        // launcher named after the file, without its extension, is created inside
                        // it.
                        Module1.CreateShellLink(Path.Combine(new string(tUACJob.pLinkFile), Path.GetFileNameWithoutExtension(sFile)), sFile);
                    }
                    else
                    {
                        // Other types get a node in the tree only; SaveNodes writes it to the jobs
                        // file on the next save.
                        pNode.Nodes.Add(new TreeNode { Tag = new TUACJob(tUACJob.dwJobType, false, Path.GetFileNameWithoutExtension(sFile), sFile) });
                    }
                }
                result = this.OnUpdate();
            }
            return result;
        }

        private void tvJobs_DragDrop(object sender, DragEventArgs e)
        {
            this.DoAddFiles(e.Data.GetData(DataFormats.FileDrop) as string[]);
        }

        private void toolStripButtonAddLink_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Multiselect = true;
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.DoAddFiles(openFileDialog.FileNames);
                }
            }
        }

        private unsafe void toolStripButtonRmvJob_Click(object sender, EventArgs e)
        {
            // Start-menu entries are deleted on disk, folders with all their contents; other types
            // only lose their tree node.
            TUACJob tUACJob = (this.tvJobs.SelectedNode != null) ? (TUACJob)this.tvJobs.SelectedNode.Tag : null;
            if (tUACJob != null && tUACJob.bValid)
            {
                string sLinkFile = new string(tUACJob.pLinkFile);
                if (tUACJob.dwJobType == 1u && tUACJob.bDir)
                {
                    Directory.Delete(sLinkFile, true);
                }
                else if (tUACJob.dwJobType == 1u)
                {
                    File.Delete(sLinkFile);
                }
                this.tvJobs.SelectedNode.Remove();
                this.OnUpdate();
            }
        }

        public unsafe bool DoCreateDesktopLink(bool bUAC)
        {
            TUACJob tUACJob = (this.tvJobs.SelectedNode != null) ? (TUACJob)this.tvJobs.SelectedNode.Tag : null;
            // Folders, commands and invalid jobs get no desktop link.
            bool result = tUACJob != null && tUACJob.bValid && !tUACJob.bDir && tUACJob.dwJobType != 3u;
            if (result)
            {
                string sLinkFile = Path.Combine(Module1.SHGetFolderPath(Environment.SpecialFolder.DesktopDirectory), new string(tUACJob.pName));
                if (bUAC)
                {
                    // The UAC link is named with a " (UAC)" suffix and runs this executable with
                    // the assembly path and the job's target as arguments.
                    result = Module1.CreateShellLink(sLinkFile + " (UAC)", Process.GetCurrentProcess().MainModule.FileName, typeof(Program).Assembly.Location, new string(tUACJob.pLinkFile));
                }
                else
                {
                    result = Module1.CreateShellLink(sLinkFile, new string(tUACJob.pLinkFile));
                }
            }
            return result;
        }

        public unsafe bool DoDragFiles(MouseEventArgs e)
        {
            TUACJob tUACJob = (this.tvJobs.SelectedNode != null) ? (TUACJob)this.tvJobs.SelectedNode.Tag : null;
            Size dragSize = SystemInformation.DragSize;
            // A drag starts only after the pointer moves more than half the system drag size from
            // the press point; with a 4 by 4 drag size that is more than 2 pixels on either axis.
            bool result = this.m_bMouseDown && e.Button == MouseButtons.Left && tUACJob != null && tUACJob.bValid && !tUACJob.bDir && tUACJob.dwJobType != 3u;
            result = result && (Math.Abs(e.X - this.m_xDown) > dragSize.Width / 2 || Math.Abs(e.Y - this.m_yDown) > dragSize.Height / 2);
            if (result)
            {
                // The flag is cleared so one press starts at most one drag.
                this.m_bMouseDown = false;
                // The target path is offered as a file drop that can only be copied.
                this.tvJobs.DoDragDrop(new DataObject(DataFormats.FileDrop, new string[] { new string(tUACJob.pLinkFile) }), DragDropEffects.Copy);
            }
            return result;
        }

        public unsafe bool DoRestartManager(bool bElevated)
        {
            this.OnSaveJobs();
            Module1.DoCloseLSNotifyThread(this.m_pLSOwner, (uint*)((nint)this.m_pAPMManager + 4312));
            // The assembly path is passed quoted so paths with spaces survive; the form closes
            // even when the launch fails.
            bool result = Module1.ShellExecute(bElevated ? "runas" : "open", Process.GetCurrentProcess().MainModule.FileName, "\"" + typeof(Program).Assembly.Location + "\"");
            base.Close();
            return result;
        }

        private void btnAdminCall_Click(object sender, EventArgs e)
        {
            this.DoRestartManager(true);
        }

        private void tbbtnRunAsUser_Click(object sender, EventArgs e)
        {
            this.DoRestartManager(false);
        }

        private void toolStripMenuItemAutostart_Click(object sender, EventArgs e)
        {
            // CreateSubKey opens the Run key, or creates it when it is absent.
            using (RegistryKey pRunKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run"))
            {
                // The click toggles: a checked item deletes the value, without error when it is
                // missing, and an unchecked one writes the quoted executable and assembly paths.
                if (this.toolStripMenuItemAutostart.Checked)
                {
                    pRunKey.DeleteValue("APMMgr", false);
                }
                else
                {
                    pRunKey.SetValue("APMMgr", "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" \"" + typeof(Program).Assembly.Location + "\"");
                }
                // The check is read back from the registry, so it shows the stored state rather
                // than the intended one.
                this.toolStripMenuItemAutostart.Checked = pRunKey.GetValue("APMMgr") != null;
            }
        }

        private unsafe void tbbtnChkUpdate_Click(object sender, EventArgs e)
        {
            Module1.OpenLink(this.m_pLSOwner, Module1.XLS_CHKUPDATE_URL(this.m_pLSOwner, 0), false);
        }

        private unsafe void tbbtnDSGVO_Click(object sender, EventArgs e)
        {
            Module1.OpenLink(this.m_pLSOwner, Module1.XLS_DSGVO_URL(this.m_pLSOwner, 0), false);
        }

        private void notifyIcon_MouseDown(object sender, MouseEventArgs e)
        {
            // Records whether the last press on the tray icon was made with the left button.
            this.m_bLeftPressed = e.Button == MouseButtons.Left;
        }

        private void TfrmManager_Activated(object sender, EventArgs e)
        {
            this.m_bLocPointValid = false;
        }
    }
}
