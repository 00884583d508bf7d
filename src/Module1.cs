/*
 * Holds job records and the static helpers that run, rename and save them. A TUACJob keeps its
 * display name and target path in two native buffers of 260 taken from AllocMemory, written by
 * SetJobText and read back with new string(sbyte*). The first Execute runs a job by its type: type
 * 3 is a session command, and any other type starts its target, elevated for type 4. The second
 * Execute splits a raw command line into file and parameters before starting it. SaveJobs walks
 * the tree recursively, renames start-menu entries whose shown name changed, and writes admin and
 * favourite entries to the jobs file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace APMMgr
{
    public unsafe struct TAPMManager
    {
        /// <summary>
        /// Opaque block handled only through raw offsets; the form reads and writes ints at offsets
        /// 4312 and 5400 inside it.
        /// </summary>
        public fixed byte m_Data[5696];
    }

    public unsafe class TUACJob
    {
        /// <summary>
        /// When false, the job is skipped by Execute and SaveNodes and cannot be removed, dragged
        /// or linked; DoLSUpdate clears it on the Commands and Start menu roots.
        /// </summary>
        public bool bValid;
        public bool bDir;
        /// <summary>
        /// Values used: 1 start-menu file or folder, 3 session command, 4 started with the runas
        /// verb, 5 favourite.
        /// </summary>
        public uint dwJobType;
        public TreeNode pNode;
        public sbyte* pName;
        public sbyte* pLinkFile;

        public TUACJob(uint dwType, bool bFolder, string sName, string sLinkFile)
        {
            this.bValid = true;
            this.bDir = bFolder;
            this.dwJobType = dwType;
            this.pName = (sbyte*)Module1.AllocMemory(260u);
            this.pLinkFile = (sbyte*)Module1.AllocMemory(260u);
            Module1.SetJobText(this.pName, sName);
            Module1.SetJobText(this.pLinkFile, sLinkFile);
        }

        /// <summary>
        /// The buffers are released only when the job is finalized, so they stay valid while any
        /// tree node or menu item still holds the job in its Tag.
        /// </summary>
        ~TUACJob()
        {
            Module1.FreeMemory(this.pName);
            Module1.FreeMemory(this.pLinkFile);
        }
    }

    public static unsafe partial class Module1
    {
        public static bool g_bAppRun = true;
        public static volatile bool g_bDoShowNormal;
        public static volatile bool g_bUpdateStartMenu;
        public static bool g_bBuildingTree = true;
        public const string APM_REG_KEY = "HKEY_CURRENT_USER\\Software\\APMMgr";

        public static void SetJobText(sbyte* pDest, string sText)
        {
            // Null text is stored as an empty string and converted with the system default code
            // page.
            byte[] aText = System.Text.Encoding.Default.GetBytes(sText ?? "");
            int i = 0;
            // At most 259 bytes are copied so the terminator fits at index 259, the last of the
            // 260; a 300-byte text keeps its first 259 bytes, and a multibyte character at the end
            // may be cut.
            for (; i < aText.Length && i < 259; i++)
            {
                pDest[i] = (sbyte)aText[i];
            }
            pDest[i] = 0;
        }

        public static string GetJobsFile()
        {
            // The file sits in the parent of the start menu folder, so AddFolder's scan of the
            // start menu never lists it as an entry.
            return Path.Combine(Path.GetDirectoryName(SHGetFolderPath(Environment.SpecialFolder.StartMenu)), "APMMgr.jobs");
        }

        private static bool StartProgram(string sFile, string sParameters, bool bElevated)
        {
            bool result = true;
            try
            {
                // A launch failure such as a missing file raises an exception, which is shown to
                // the user and turned into false.
                result = ShellExecute(bElevated ? "runas" : "open", sFile, sParameters);
            }
            catch (Exception ex)
            {
                MessageBox.Show(sFile + "\n" + ex.Message, "APMMgr", MessageBoxButtons.OK, MessageBoxIcon.Error);
                result = false;
            }
            return result;
        }

        public static bool Execute(TAPMManager* pAPMManager, TUACJob pJob)
        {
            // Folders, invalid jobs and null give false without doing anything.
            bool result = pJob != null && pJob.bValid && !pJob.bDir;
            if (result)
            {
                string sLinkFile = new string(pJob.pLinkFile);
                if (pJob.dwJobType == 3u)
                {
                    // "lock" locks the session and "shutdown" shuts down; any other text, "logoff"
                    // included, logs off.
                    result = sLinkFile == "lock" ? LockWorkStation() : ExitWindowsEx(sLinkFile == "shutdown" ? EWX_SHUTDOWN : EWX_LOGOFF);
                }
                else
                {
                    // Types 1 and 5 use the "open" verb; only type 4 asks for "runas".
                    result = StartProgram(sLinkFile, "", pJob.dwJobType == 4u);
                }
            }
            return result;
        }

        public static bool Execute(TAPMManager* pAPMManager, sbyte* pCommand)
        {
            string sCommand = pCommand != null ? new string(pCommand).Trim() : "";
            string sFile = sCommand;
            string sParameters = "";
            bool result = sCommand.Length != 0;
            if (result)
            {
                // For an unquoted command the split point moves from space to space until the
                // prefix is an existing file: for C:\Program Files\app.exe -x the prefix
                // C:\Program fails, the next one, C:\Program Files\app.exe, exists, so the file is
                // that and the parameters are -x.
                int i = sCommand.IndexOf(' ');
                if (sCommand[0] == '"')
                {
                    // A quoted file ends after its closing quote, so "a b.exe" x splits into a
                    // b.exe and x; with no closing quote i becomes 0 and the whole text is started
                    // unsplit.
                    i = sCommand.IndexOf('"', 1) + 1;
                }
                while (sCommand[0] != '"' && i > 0 && !File.Exists(sCommand.Substring(0, i)))
                {
                    i = sCommand.IndexOf(' ', i + 1);
                }
                // No prefix was a file and neither is the whole text, so the first space is used,
                // as in notepad readme.txt; text without any space keeps i at -1 and is started
                // whole.
                if (i < 0 && !File.Exists(sCommand))
                {
                    i = sCommand.IndexOf(' ');
                }
                if (i > 0)
                {
                    sFile = sCommand.Substring(0, i).Trim('"');
                    sParameters = sCommand.Substring(i).Trim();
                }
                result = StartProgram(sFile, sParameters, false);
            }
            return result;
        }

        public static bool SaveJobs(TAPMManager* pAPMManager, TreeView tvJobs)
        {
            List<string> aLines = new List<string>();
            // Nothing is written and false is returned while DoLSUpdate is rebuilding the tree.
            bool result = !g_bBuildingTree;
            if (result)
            {
                SaveNodes(tvJobs.Nodes, aLines);
                File.WriteAllLines(GetJobsFile(), aLines);
            }
            return result;
        }

        private static void SaveNodes(TreeNodeCollection pNodes, List<string> aLines)
        {
            foreach (TreeNode pNode in pNodes)
            {
                TUACJob tUACJob = pNode.Tag as TUACJob;
                if (tUACJob != null && tUACJob.bValid)
                {
                    string sName = new string(tUACJob.pName);
                    string sLinkFile = new string(tUACJob.pLinkFile);
                    // Only type 1 entries are renamed, and only when the shown name differs from
                    // the name on disk: the full name for a folder, the name without extension for
                    // a file.
                    if (tUACJob.dwJobType == 1u && sName.Length != 0 && sName != (tUACJob.bDir ? Path.GetFileName(sLinkFile) : Path.GetFileNameWithoutExtension(sLinkFile)))
                    {
                        string sNewFile = Path.Combine(Path.GetDirectoryName(sLinkFile), sName + (tUACJob.bDir ? "" : Path.GetExtension(sLinkFile)));
                        // If the new name is already taken, the old path is kept and the rename is
                        // dropped without notice.
                        if (File.Exists(sNewFile) || Directory.Exists(sNewFile))
                        {
                            sNewFile = sLinkFile;
                        }
                        else if (tUACJob.bDir)
                        {
                            Directory.Move(sLinkFile, sNewFile);
                        }
                        else
                        {
                            File.Move(sLinkFile, sNewFile);
                        }
                        // The new path is stored back so later saves compare against the renamed
                        // file.
                        SetJobText(tUACJob.pLinkFile, sNewFile);
                    }
                    // Start-menu entries persist as real files; only admin and favourite files go
                    // to the jobs file, as lines like 4, tab, name, tab, path.
                    if ((tUACJob.dwJobType == 4u || tUACJob.dwJobType == 5u) && !tUACJob.bDir)
                    {
                        aLines.Add(tUACJob.dwJobType + "\t" + sName + "\t" + sLinkFile);
                    }
                }
                // Children are visited for every node, including the invalid roots, so entries
                // under Commands and Start menu are still reached.
                SaveNodes(pNode.Nodes, aLines);
            }
        }
    }
}
