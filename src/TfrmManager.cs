/*
 * Runs the main manager window: a tool window with no control box, a tree view of jobs, a toolbar
 * row that also serves as a draggable title bar, a command box, a tray icon, timers and a
 * background worker. Most actions read or write native structures through the unmanaged pointer
 * fields at fixed byte offsets, and hand the real work to Module1 functions. WinForms events go to
 * thin handlers, which forward to On... methods that run the action and then update toolbar
 * visibility and the progress bar. Closing runs in stages: FormClosing decides whether to cancel
 * and minimize, tmrClose can call Close again, and FormClosed saves jobs and restores the window
 * handles that DoShowNormal put into the owner structure. m_pAPMManager and m_pLSUserConfig are
 * dereferenced without null checks in several places, so they must be set before those handlers
 * run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace APMMgr
{
    public partial class TfrmManager : Form
    {
        /// <summary>
        /// Its Tick calls OnStartUpTimer. InitializeComponent neither sets an interval nor enables
        /// it.
        /// </summary>
        public Timer tmrStartUp;
        private ToolTip toolTip;
        private Panel pnlTop;
        private NotifyIcon notifyIcon;
        private ImageList imageListJobs;
        private TreeView tvJobs;
        private ContextMenuStrip contextMenuStripType;
        private Panel pnlExecute;
        private TextBox textExecute;
        private Button btnExecute;
        private CG.Animation.CGAnimation cgAnimation;
        private Timer tmrClose;
        private BackgroundWorker backgroundWorker;
        private ImageList imageListIcons;
        private Timer tmrOnNotify;
        private Timer tmrCheckModify;
        private ProgressBar progressBar;
        private Panel pnlMain;
        private ToolStrip toolStrip;
        private ToolStripDropDownButton toolStripDropDownMenu;
        private ToolStripMenuItem btnFacebook;
        private ToolStripMenuItem btnTwitter;
        private ToolStripMenuItem btnNews;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem tbbtnHelp;
        private ToolStripMenuItem tbbtnSupport;
        private ToolStripMenuItem tbbtnAbout;
        private ToolStripSeparator tbsepChkUpdate;
        private ToolStripMenuItem tbbtnChkUpdate;
        private ToolStripButton btnClose;
        private ToolStripButton btnMaximize;
        private ToolStripButton btnMinimize;
        private ToolStripSeparator tsSepSystem;
        private ToolStripButton tbbtnRunAsAdmin;
        private ToolStripButton tbbtnUpdate;
        private ToolStripButton btnReg;
        private ToolStripLabel lblTitle;
        private ToolStripSeparator tbSepFunc2;
        private ToolStripButton toolStripStart;
        private ToolStripButton toolStripButtonDesktopLink;
        private ToolStripButton toolStripButtonDesktopLinkUAC;
        private ToolStripMenuItem toolStripButtonServiceStart;
        private ToolStripMenuItem toolStripButtonServiceStop;
        private ToolStripMenuItem tbbtnDSGVO;
        private ToolStripButton toolStripButtonRmvLink;
        private ToolStripButton toolStripButtonAddLink;
        private ToolStripButton tbbtnRunAsUser;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem toolStripMenuItemAutostart;
        /// <summary>
        /// Owns the timers, tooltip, image lists, tray icon and context menu created with it in
        /// InitializeComponent.
        /// </summary>
        private IContainer components;
        public Image pImageWindows;
        public Image pImageLock;
        public Image pImageLogoff;
        public Image pImageShutdown;
        public Image pImageClose;
        public Image pImageLogo;
        public Image pImageExecuteAsAdmin;
        /// <summary>
        /// DoShowNormal expands these four nodes only when all of them are non-null; otherwise it
        /// expands the whole tree instead.
        /// </summary>
        public TreeNode m_pOwnNode;
        public TreeNode m_pStartNode;
        public TreeNode m_pAdminStartNode;
        public TreeNode m_pFavoritesNode;
        public Icon pIconWindows;
        public Icon pIconLock;
        public Icon pIconLogoff;
        public Icon pIconShutdown;
        public Icon pIconClose;
        public Icon pIconLogo;
        public Icon pIconExecuteAsAdmin;
        public unsafe TAPMManager* m_pAPMManager;
        public unsafe sbyte* m_pProductID;
        public unsafe sbyte* m_pUsrNam;
        /// <summary>
        /// Holds the handle found at offset 36 of the owner structure before DoShowNormal overwrote
        /// it with this window's handle. OnClosedApp writes it back.
        /// </summary>
        public unsafe HWND__* m_hWndOldAltGauge;
        /// <summary>
        /// Holds the handle found at offset 28 of the owner structure before DoShowNormal replaced
        /// it. OnClosedApp restores it.
        /// </summary>
        public unsafe HWND__* m_hWndParent;
        public unsafe TLSUserConfig* m_pLSUserConfig;
        public unsafe TLSErrHandler* m_pLSErrHandler;
        public unsafe TLSOwner* m_pLSOwner;
        public unsafe TLSSkin* m_pLSSkin;
        public unsafe TLSFile* m_pLSFile;
        public unsafe tag_TLSLngFil* m_pSelFiles;
        public uint m_dwSelFiles;
        public bool m_bOnShowFromTray;
        public bool m_bCallAsAdminInt;
        public bool m_bcgAnimation;
        public bool m_bShutdownApp;
        /// <summary>
        /// True only while OnUpdate is running DoLSUpdate.
        /// </summary>
        public bool m_bSaveForUpdate;
        /// <summary>
        /// When set, OnCloseApp raises the stop bytes in the manager and owner structures instead
        /// of starting tmrClose. RunWorkerCompleted also uses it to decide whether
        /// m_bUpdateThreadRun stays set.
        /// </summary>
        public bool m_bBusy;
        /// <summary>
        /// OnClosedApp waits up to 20 × 100 ms for this to clear before it saves jobs.
        /// </summary>
        public bool m_bWaitForTimer;
        public bool m_bSelChanged;
        /// <summary>
        /// notifyIcon_MouseClick treats a click as a left click when this is set, whatever button
        /// the event reports.
        /// </summary>
        public bool m_bLeftPressed;
        /// <summary>
        /// Cleared before and set after InitializeComponent runs in LSInitializeComponent.
        /// </summary>
        public bool m_bGUIInitOK;
        /// <summary>
        /// Allows VisibleChanged to show the tray balloon once. The handler clears it after showing
        /// the balloon, and FormClosing clears it so that hiding during shutdown shows no balloon.
        /// </summary>
        public bool m_bNotifyTrayOK;
        public int m_MouseX;
        public int m_MouseY;
        /// <summary>
        /// Pointer position and button state recorded by the tree's MouseDown and MouseUp handlers.
        /// MouseMove passes its event to DoDragFiles.
        /// </summary>
        public int m_xDown;
        public int m_yDown;
        public bool m_bMouseDown;
        public unsafe TLSDragFiles* m_pLSDragFiles;
        public bool m_bOnMsgUpdate;
        public bool m_bUpdateVIAThread;
        /// <summary>
        /// Set by backgroundWorker_DoWork. While it is set, CallRecursive and SetRecursive keep
        /// walking menus, and FormClosing waits until it clears.
        /// </summary>
        public bool m_bUpdateThreadRun;
        /// <summary>
        /// Ends the background worker loop. It also makes ProgressChanged act only on the first
        /// report it receives.
        /// </summary>
        public bool m_bNotifyCloseThread;
        public bool m_bRevertUser;
        public unsafe void* m_hUserToken;
        public bool m_bFree;
        /// <summary>
        /// Cleared by btnClose before it closes the window.
        /// </summary>
        public bool m_bRestartAfterBoot;
        /// <summary>
        /// Tells toolStrip_MouseMove that m_LocPoint holds a valid press position. Deactivate
        /// clears it so that a later move does not jump the window.
        /// </summary>
        public bool m_bLocPointValid;
        public Point m_LocPoint;
        public FormBorderStyle m_FormBorderStyle;
        public TreeNode[] m_pFoundNodes;
        public int m_iCurFoundNode;
        public bool m_bOnFindNode;
        /// <summary>
        /// Set while textExecute is choosing a tree node from the typed text, so that
        /// OnTVJobsSelect does not overwrite the text the user is typing.
        /// </summary>
        public bool m_bOnEditExecute;

        /// <summary>
        /// Builds every control, sets its properties and wires its event handlers while layout is
        /// suspended. ResumeLayout and PerformLayout run only at the end, so layout happens once.
        /// resources.ApplyResources supplies localized text, sizes and positions from the form's
        /// resource file, so many visible settings live there rather than in code. Right-aligned
        /// toolbar items stack from the right edge in array order, which puts btnClose at the far
        /// right. Both desktop-link buttons share one Click handler, and the tree and the toolbar
        /// share mouse handlers with lblTitle. The eight images in the imageListIcons stream are
        /// given key names by index 0 to 7.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources;
            ToolStripItem[] array;
            ToolStripItem[] array2;
            this.components = new Container();
            resources = new ComponentResourceManager(typeof(TfrmManager));
            this.tmrStartUp = new Timer(this.components);
            this.toolTip = new ToolTip(this.components);
            this.pnlTop = new Panel();
            this.toolStrip = new ToolStrip();
            this.toolStripDropDownMenu = new ToolStripDropDownButton();
            this.btnFacebook = new ToolStripMenuItem();
            this.btnTwitter = new ToolStripMenuItem();
            this.btnNews = new ToolStripMenuItem();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.tbbtnHelp = new ToolStripMenuItem();
            this.tbbtnSupport = new ToolStripMenuItem();
            this.tbbtnAbout = new ToolStripMenuItem();
            this.tbbtnDSGVO = new ToolStripMenuItem();
            this.tbsepChkUpdate = new ToolStripSeparator();
            this.tbbtnChkUpdate = new ToolStripMenuItem();
            this.toolStripButtonServiceStart = new ToolStripMenuItem();
            this.toolStripButtonServiceStop = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripMenuItemAutostart = new ToolStripMenuItem();
            this.btnClose = new ToolStripButton();
            this.btnMaximize = new ToolStripButton();
            this.btnMinimize = new ToolStripButton();
            this.tsSepSystem = new ToolStripSeparator();
            this.tbbtnRunAsUser = new ToolStripButton();
            this.tbbtnRunAsAdmin = new ToolStripButton();
            this.tbbtnUpdate = new ToolStripButton();
            this.btnReg = new ToolStripButton();
            this.lblTitle = new ToolStripLabel();
            this.tbSepFunc2 = new ToolStripSeparator();
            this.toolStripButtonDesktopLink = new ToolStripButton();
            this.toolStripButtonDesktopLinkUAC = new ToolStripButton();
            this.toolStripStart = new ToolStripButton();
            this.toolStripButtonRmvLink = new ToolStripButton();
            this.toolStripButtonAddLink = new ToolStripButton();
            this.pnlMain = new Panel();
            this.cgAnimation = new CG.Animation.CGAnimation();
            this.pnlExecute = new Panel();
            this.btnExecute = new Button();
            this.textExecute = new TextBox();
            this.tvJobs = new TreeView();
            this.imageListJobs = new ImageList(this.components);
            this.notifyIcon = new NotifyIcon(this.components);
            this.contextMenuStripType = new ContextMenuStrip(this.components);
            this.tmrClose = new Timer(this.components);
            this.backgroundWorker = new BackgroundWorker();
            this.imageListIcons = new ImageList(this.components);
            this.tmrOnNotify = new Timer(this.components);
            this.tmrCheckModify = new Timer(this.components);
            this.progressBar = new ProgressBar();
            this.pnlTop.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlExecute.SuspendLayout();
            base.SuspendLayout();
            this.tmrStartUp.Tick += new EventHandler(this.tmrStartUp_Tick);
            this.pnlTop.BackColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.Controls.Add(this.toolStrip);
            this.pnlTop.Name = "pnlTop";
            this.toolStrip.BackColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.GripMargin = new Padding(0);
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new Size(32, 32);
            array = new ToolStripItem[16]
            {
                 this.toolStripDropDownMenu,
                 this.btnClose,
                 this.btnMaximize,
                 this.btnMinimize,
                 this.tsSepSystem,
                 this.tbbtnRunAsUser,
                 this.tbbtnRunAsAdmin,
                 this.tbbtnUpdate,
                 this.btnReg,
                 this.lblTitle,
                 this.tbSepFunc2,
                 this.toolStripButtonDesktopLink,
                 this.toolStripButtonDesktopLinkUAC,
                 this.toolStripStart,
                 this.toolStripButtonRmvLink,
                 this.toolStripButtonAddLink
            };
            this.toolStrip.Items.AddRange(array);
            this.toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.MouseDoubleClick += new MouseEventHandler(this.toolStrip_MouseDoubleClick);
            this.toolStrip.MouseDown += new MouseEventHandler(this.toolStrip_MouseDown);
            this.toolStrip.MouseMove += new MouseEventHandler(this.toolStrip_MouseMove);
            this.toolStripDropDownMenu.BackColor = Color.Transparent;
            this.toolStripDropDownMenu.DisplayStyle = ToolStripItemDisplayStyle.Image;
            array2 = new ToolStripItem[14]
            {
                 this.btnFacebook,
                 this.btnTwitter,
                 this.btnNews,
                 this.toolStripSeparator5,
                 this.tbbtnHelp,
                 this.tbbtnSupport,
                 this.tbbtnAbout,
                 this.tbbtnDSGVO,
                 this.tbsepChkUpdate,
                 this.tbbtnChkUpdate,
                 this.toolStripButtonServiceStart,
                 this.toolStripButtonServiceStop,
                 this.toolStripSeparator1,
                 this.toolStripMenuItemAutostart
            };
            this.toolStripDropDownMenu.DropDownItems.AddRange(array2);
            resources.ApplyResources(this.toolStripDropDownMenu, "toolStripDropDownMenu");
            this.toolStripDropDownMenu.Name = "toolStripDropDownMenu";
            resources.ApplyResources(this.btnFacebook, "btnFacebook");
            this.btnFacebook.Name = "btnFacebook";
            this.btnFacebook.Click += new EventHandler(this.btnFacebook_Click);
            resources.ApplyResources(this.btnTwitter, "btnTwitter");
            this.btnTwitter.Name = "btnTwitter";
            this.btnTwitter.Click += new EventHandler(this.btnTwitter_Click);
            resources.ApplyResources(this.btnNews, "btnNews");
            this.btnNews.Name = "btnNews";
            this.btnNews.Click += new EventHandler(this.btnNews_Click);
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            resources.ApplyResources(this.tbbtnHelp, "tbbtnHelp");
            this.tbbtnHelp.Name = "tbbtnHelp";
            this.tbbtnHelp.Click += new EventHandler(this.btnHelp_Click);
            resources.ApplyResources(this.tbbtnSupport, "tbbtnSupport");
            this.tbbtnSupport.Name = "tbbtnSupport";
            this.tbbtnSupport.Click += new EventHandler(this.tbbtnSupport_Click);
            resources.ApplyResources(this.tbbtnAbout, "tbbtnAbout");
            this.tbbtnAbout.Name = "tbbtnAbout";
            this.tbbtnAbout.Click += new EventHandler(this.btnAbout_Click);
            resources.ApplyResources(this.tbbtnDSGVO, "tbbtnDSGVO");
            this.tbbtnDSGVO.Name = "tbbtnDSGVO";
            this.tbbtnDSGVO.Click += new EventHandler(this.tbbtnDSGVO_Click);
            this.tbsepChkUpdate.Name = "tbsepChkUpdate";
            resources.ApplyResources(this.tbsepChkUpdate, "tbsepChkUpdate");
            resources.ApplyResources(this.tbbtnChkUpdate, "tbbtnChkUpdate");
            this.tbbtnChkUpdate.Name = "tbbtnChkUpdate";
            this.tbbtnChkUpdate.Click += new EventHandler(this.tbbtnChkUpdate_Click);
            resources.ApplyResources(this.toolStripButtonServiceStart, "toolStripButtonServiceStart");
            this.toolStripButtonServiceStart.Name = "toolStripButtonServiceStart";
            this.toolStripButtonServiceStart.Click += new EventHandler(this.toolStripButtonServiceStart_Click);
            resources.ApplyResources(this.toolStripButtonServiceStop, "toolStripButtonServiceStop");
            this.toolStripButtonServiceStop.Name = "toolStripButtonServiceStop";
            this.toolStripButtonServiceStop.Click += new EventHandler(this.toolStripButtonServiceStop_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            resources.ApplyResources(this.toolStripMenuItemAutostart, "toolStripMenuItemAutostart");
            this.toolStripMenuItemAutostart.Name = "toolStripMenuItemAutostart";
            this.toolStripMenuItemAutostart.Click += new EventHandler(this.toolStripMenuItemAutostart_Click);
            this.btnClose.Alignment = ToolStripItemAlignment.Right;
            this.btnClose.AutoToolTip = false;
            this.btnClose.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.ForeColor = SystemColors.ControlLight;
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.btnMaximize.Alignment = ToolStripItemAlignment.Right;
            this.btnMaximize.AutoToolTip = false;
            this.btnMaximize.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.btnMaximize, "btnMaximize");
            this.btnMaximize.ForeColor = SystemColors.ControlLight;
            this.btnMaximize.Name = "btnMaximize";
            this.btnMaximize.Click += new EventHandler(this.btnMaximize_Click);
            this.btnMinimize.Alignment = ToolStripItemAlignment.Right;
            this.btnMinimize.AutoToolTip = false;
            this.btnMinimize.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.btnMinimize, "btnMinimize");
            this.btnMinimize.ForeColor = SystemColors.ControlLight;
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Click += new EventHandler(this.btnMinimize_Click);
            this.tsSepSystem.Alignment = ToolStripItemAlignment.Right;
            resources.ApplyResources(this.tsSepSystem, "tsSepSystem");
            this.tsSepSystem.BackColor = SystemColors.ControlDarkDark;
            this.tsSepSystem.ForeColor = SystemColors.ControlText;
            this.tsSepSystem.Name = "tsSepSystem";
            this.tbbtnRunAsUser.Alignment = ToolStripItemAlignment.Right;
            this.tbbtnRunAsUser.BackColor = Color.Transparent;
            this.tbbtnRunAsUser.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tbbtnRunAsUser, "tbbtnRunAsUser");
            this.tbbtnRunAsUser.Margin = new Padding(4, 1, 4, 2);
            this.tbbtnRunAsUser.Name = "tbbtnRunAsUser";
            this.tbbtnRunAsUser.Overflow = ToolStripItemOverflow.Never;
            this.tbbtnRunAsUser.Click += new EventHandler(this.tbbtnRunAsUser_Click);
            this.tbbtnRunAsAdmin.Alignment = ToolStripItemAlignment.Right;
            this.tbbtnRunAsAdmin.BackColor = Color.Transparent;
            this.tbbtnRunAsAdmin.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tbbtnRunAsAdmin, "tbbtnRunAsAdmin");
            this.tbbtnRunAsAdmin.Margin = new Padding(4, 1, 4, 2);
            this.tbbtnRunAsAdmin.Name = "tbbtnRunAsAdmin";
            this.tbbtnRunAsAdmin.Overflow = ToolStripItemOverflow.Never;
            this.tbbtnRunAsAdmin.Click += new EventHandler(this.btnAdminCall_Click);
            this.tbbtnUpdate.Alignment = ToolStripItemAlignment.Right;
            this.tbbtnUpdate.BackColor = Color.Transparent;
            this.tbbtnUpdate.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tbbtnUpdate, "tbbtnUpdate");
            this.tbbtnUpdate.Margin = new Padding(4, 1, 4, 2);
            this.tbbtnUpdate.Name = "tbbtnUpdate";
            this.tbbtnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            this.btnReg.Alignment = ToolStripItemAlignment.Right;
            this.btnReg.BackColor = Color.Transparent;
            this.btnReg.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnReg, "btnReg");
            this.btnReg.Margin = new Padding(4, 1, 4, 2);
            this.btnReg.Name = "btnReg";
            this.btnReg.Click += new EventHandler(this.btnReg_Click);
            this.lblTitle.ForeColor = SystemColors.ControlLight;
            this.lblTitle.Name = "lblTitle";
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.MouseMove += new MouseEventHandler(toolStrip_MouseMove);
            this.lblTitle.DoubleClick += new EventHandler(lblTitle_DoubleClick);
            this.lblTitle.MouseDown += new MouseEventHandler(toolStrip_MouseDown);
            this.tbSepFunc2.Alignment = ToolStripItemAlignment.Right;
            resources.ApplyResources(this.tbSepFunc2, "tbSepFunc2");
            this.tbSepFunc2.BackColor = SystemColors.ControlDarkDark;
            this.tbSepFunc2.ForeColor = SystemColors.ControlText;
            this.tbSepFunc2.Name = "tbSepFunc2";
            this.toolStripButtonDesktopLink.Alignment = ToolStripItemAlignment.Right;
            this.toolStripButtonDesktopLink.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonDesktopLink, "toolStripButtonDesktopLink");
            this.toolStripButtonDesktopLink.Margin = new Padding(4, 1, 4, 2);
            this.toolStripButtonDesktopLink.Name = "toolStripButtonDesktopLink";
            this.toolStripButtonDesktopLink.Click += new EventHandler(this.toolStripButtonDesktopLink_Click);
            this.toolStripButtonDesktopLinkUAC.Alignment = ToolStripItemAlignment.Right;
            this.toolStripButtonDesktopLinkUAC.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonDesktopLinkUAC, "toolStripButtonDesktopLinkUAC");
            this.toolStripButtonDesktopLinkUAC.Margin = new Padding(4, 1, 4, 2);
            this.toolStripButtonDesktopLinkUAC.Name = "toolStripButtonDesktopLinkUAC";
            this.toolStripButtonDesktopLinkUAC.Click += new EventHandler(this.toolStripButtonDesktopLink_Click);
            this.toolStripStart.Alignment = ToolStripItemAlignment.Right;
            this.toolStripStart.ForeColor = SystemColors.ControlLight;
            resources.ApplyResources(this.toolStripStart, "toolStripStart");
            this.toolStripStart.Margin = new Padding(4, 1, 4, 2);
            this.toolStripStart.Name = "toolStripStart";
            this.toolStripStart.Click += new EventHandler(this.toolStripStart_Click);
            this.toolStripButtonRmvLink.Alignment = ToolStripItemAlignment.Right;
            this.toolStripButtonRmvLink.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonRmvLink, "toolStripButtonRmvLink");
            this.toolStripButtonRmvLink.Margin = new Padding(4, 1, 4, 2);
            this.toolStripButtonRmvLink.Name = "toolStripButtonRmvLink";
            this.toolStripButtonRmvLink.Click += new EventHandler(this.toolStripButtonRmvLink_Click);
            this.toolStripButtonAddLink.Alignment = ToolStripItemAlignment.Right;
            this.toolStripButtonAddLink.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonAddLink, "toolStripButtonAddLink");
            this.toolStripButtonAddLink.Margin = new Padding(4, 1, 4, 2);
            this.toolStripButtonAddLink.Name = "toolStripButtonAddLink";
            this.toolStripButtonAddLink.Click += new EventHandler(this.toolStripButtonAddLink_Click);
            this.pnlMain.BackColor = SystemColors.Control;
            resources.ApplyResources(this.pnlMain, "pnlMain");
            this.pnlMain.Controls.Add(this.cgAnimation);
            this.pnlMain.Controls.Add(this.pnlExecute);
            this.pnlMain.Controls.Add(this.tvJobs);
            this.pnlMain.Name = "pnlMain";
            this.cgAnimation.AutoPlay = false;
            resources.ApplyResources(this.cgAnimation, "cgAnimation");
            this.cgAnimation.FileName = null;
            this.cgAnimation.Name = "cgAnimation";
            this.cgAnimation.TabStop = false;
            this.pnlExecute.BackColor = SystemColors.ControlDarkDark;
            this.pnlExecute.Controls.Add(this.btnExecute);
            this.pnlExecute.Controls.Add(this.textExecute);
            resources.ApplyResources(this.pnlExecute, "pnlExecute");
            this.pnlExecute.Name = "pnlExecute";
            resources.ApplyResources(this.btnExecute, "btnExecute");
            this.btnExecute.ForeColor = SystemColors.ControlLight;
            this.btnExecute.Name = "btnExecute";
            this.btnExecute.UseVisualStyleBackColor = true;
            this.btnExecute.Click += new EventHandler(this.btnExecute_Click);
            resources.ApplyResources(this.textExecute, "textExecute");
            this.textExecute.BorderStyle = BorderStyle.FixedSingle;
            this.textExecute.Name = "textExecute";
            this.textExecute.TextChanged += new EventHandler(this.textExecute_TextChanged);
            this.textExecute.Click += new EventHandler(this.textExecute_Click);
            this.textExecute.KeyDown += new KeyEventHandler(this.textExecute_KeyDown);
            this.textExecute.KeyPress += new KeyPressEventHandler(this.textExecute_KeyPress);
            this.tvJobs.AllowDrop = true;
            resources.ApplyResources(this.tvJobs, "tvJobs");
            this.tvJobs.BorderStyle = BorderStyle.None;
            this.tvJobs.FullRowSelect = true;
            this.tvJobs.HideSelection = false;
            this.tvJobs.ImageList = this.imageListJobs;
            this.tvJobs.ItemHeight = 40;
            this.tvJobs.Name = "tvJobs";
            this.tvJobs.ShowNodeToolTips = true;
            this.tvJobs.ShowRootLines = false;
            this.tvJobs.AfterLabelEdit += new NodeLabelEditEventHandler(this.tvJobs_AfterLabelEdit);
            this.tvJobs.DoubleClick += new EventHandler(this.tvJobs_DoubleClick);
            this.tvJobs.MouseUp += new MouseEventHandler(this.tvJobs_MouseUp);
            this.tvJobs.DragDrop += new DragEventHandler(this.tvJobs_DragDrop);
            this.tvJobs.AfterSelect += new TreeViewEventHandler(this.tvJobs_AfterSelect);
            this.tvJobs.BeforeSelect += new TreeViewCancelEventHandler(this.tvJobs_BeforeSelect);
            this.tvJobs.MouseMove += new MouseEventHandler(this.tvJobs_MouseMove);
            this.tvJobs.MouseDown += new MouseEventHandler(this.tvJobs_MouseDown);
            this.tvJobs.KeyDown += new KeyEventHandler(this.tvJobs_KeyDown);
            this.tvJobs.DragOver += new DragEventHandler(this.tvJobs_DragOver);
            this.imageListJobs.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageListJobs, "imageListJobs");
            this.imageListJobs.TransparentColor = Color.Transparent;
            this.notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
            this.notifyIcon.ContextMenuStrip = this.contextMenuStripType;
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            this.notifyIcon.MouseClick += new MouseEventHandler(this.notifyIcon_MouseClick);
            this.notifyIcon.MouseDown += new MouseEventHandler(this.notifyIcon_MouseDown);
            this.contextMenuStripType.DropShadowEnabled = false;
            this.contextMenuStripType.ImageScalingSize = new Size(20, 20);
            this.contextMenuStripType.Name = "contextMenuStripType";
            this.contextMenuStripType.ShowCheckMargin = true;
            this.contextMenuStripType.ShowItemToolTips = false;
            resources.ApplyResources(this.contextMenuStripType, "contextMenuStripType");
            this.tmrClose.Interval = 500;
            this.tmrClose.Tick += new EventHandler(this.tmrClose_Tick);
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.imageListIcons.ImageStream = (ImageListStreamer)resources.GetObject("imageListIcons.ImageStream");
            this.imageListIcons.TransparentColor = Color.Transparent;
            this.imageListIcons.Images.SetKeyName(0, "velsarex_Schleife.png");
            this.imageListIcons.Images.SetKeyName(1, "Kreuz.png");
            this.imageListIcons.Images.SetKeyName(2, "Windows.png");
            this.imageListIcons.Images.SetKeyName(3, "Windows-Sperren.png");
            this.imageListIcons.Images.SetKeyName(4, "Windows-Abmeldung.png");
            this.imageListIcons.Images.SetKeyName(5, "Windows-Herunterfahren.png");
            this.imageListIcons.Images.SetKeyName(6, "Administrations_Rechte_32x32.png");
            this.imageListIcons.Images.SetKeyName(7, "Home.png");
            this.tmrOnNotify.Tick += new EventHandler(this.tmrOnNotify_Tick);
            this.tmrCheckModify.Interval = 1000;
            this.tmrCheckModify.Tick += new EventHandler(this.tmrCheckModify_Tick);
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = ProgressBarStyle.Continuous;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            base.ControlBox = false;
            base.Controls.Add(this.progressBar);
            base.Controls.Add(this.pnlMain);
            base.Controls.Add(this.pnlTop);
            base.Cursor = Cursors.Default;
            base.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            base.Name = "TfrmManager";
            base.ShowIcon = false;
            base.Deactivate += new EventHandler(this.TfrmManager_Deactivate);
            base.Shown += new EventHandler(this.TfrmManager_Shown);
            base.Activated += new EventHandler(this.TfrmManager_Activated);
            base.VisibleChanged += new EventHandler(this.TfrmManager_VisibleChanged);
            base.FormClosed += new FormClosedEventHandler(this.TfrmManager_FormClosed);
            base.FormClosing += new FormClosingEventHandler(this.TfrmManager_FormClosing);
            base.Resize += new EventHandler(this.TfrmManager_Resize);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.pnlExecute.ResumeLayout(false);
            this.pnlExecute.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Shows the window in normal state, expands the tree and links this window into the owner
        /// structure. It always returns true.
        /// </summary>
        public unsafe bool DoShowNormal()
        {
            base.Show();
            // InitializeComponent sets ControlBox to false, so the window normally gets a taskbar
            // button here. btnMinimize hides that button again when the window is sent to the
            // tray.
            if (!base.ControlBox)
            {
                base.ShowInTaskbar = true;
            }
            bool result = true;
            base.WindowState = FormWindowState.Normal;
            // With all four special nodes present, only Start, Admin Start and Favorites are
            // expanded. Without them, ExpandAll opens every node.
            if (this.m_pOwnNode != null && this.m_pStartNode != null && this.m_pAdminStartNode != null && this.m_pFavoritesNode != null)
            {
                this.m_pStartNode.Expand();
                this.m_pAdminStartNode.Expand();
                this.m_pFavoritesNode.Expand();
                // When Favorites has no children, the window's own node is selected and expanded
                // so that the tree does not open on an empty group.
                if (this.m_pFavoritesNode.Nodes == null || this.m_pFavoritesNode.Nodes.Count == 0)
                {
                    this.tvJobs.SelectedNode = this.m_pOwnNode;
                    this.m_pOwnNode.Expand();
                }
            }
            else
            {
                this.tvJobs.ExpandAll();
            }
            if (base.WindowState == FormWindowState.Normal || base.WindowState == FormWindowState.Maximized)
            {
                // The owner is used for the handle swap only when m_pLSUserConfig is non-null and
                // its byte at offset 726 is nonzero.
                TLSOwner* pGaugeOwner = (this.m_pLSUserConfig != null && *(sbyte*)((nint)this.m_pLSUserConfig + 726) != 0) ? this.m_pLSOwner : null;
                if (pGaugeOwner != null)
                {
                    // The old handle at offset 36 is saved first so that OnClosedApp can restore
                    // it. This window's handle then goes into offset 36 and is copied into offset
                    // 32.
                    this.m_hWndOldAltGauge = *(HWND__**)((nint)pGaugeOwner + 36);
                    *(HWND__**)((nint)pGaugeOwner + 36) = (HWND__*)this.Handle.ToPointer();
                    *(HWND__**)((nint)pGaugeOwner + 32) = *(HWND__**)((nint)pGaugeOwner + 36);
                }
                TLSOwner* pLSOwner = this.m_pLSOwner;
                if (pLSOwner != null)
                {
                    // Offset 28 of the owner is saved and then pointed at this window. OnClosedApp
                    // reverses this when the form closes.
                    this.m_hWndParent = *(HWND__**)((nint)pLSOwner + 28);
                    *(HWND__**)((nint)pLSOwner + 28) = (HWND__*)this.Handle.ToPointer();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the C string at pStr cut to at most iMaxLen bytes, or null if pStr is null or
        /// iMaxLen is 0. It works on a copy, so pStr itself is never changed. For example, "abcdef"
        /// with iMaxLen 3 ends up with a zero byte at index 3 and returns "abc". The copy is freed
        /// after new string decodes it in the system ANSI code page.
        /// </summary>
        public unsafe string LSSetTextWithLen(sbyte* pStr, int iMaxLen)
        {
            string result = null;
            if (pStr != null && iMaxLen != 0)
            {
                sbyte* ptr = (sbyte*)Module1.AllocMemory(Module1.strlen(pStr) + 1);
                if (ptr != null)
                {
                    Module1.strcpy(ptr, pStr);
                    int iLen = (int)Module1.strlen(ptr);
                    if (iLen > iMaxLen)
                    {
                        *(sbyte*)((nint)ptr + iMaxLen) = 0;
                    }
                    result = new string(ptr);
                    Module1.FreeMemory(ptr);
                }
            }
            return result;
        }

        /// <summary>
        /// Same as the pointer overload for a managed string. The text is first marshaled to an
        /// ANSI buffer, so iMaxLen counts ANSI bytes, not characters. "hello" with iMaxLen 2
        /// returns "he". A null string or an iMaxLen of 0 returns null without allocating anything.
        /// </summary>
        public unsafe string LSSetTextWithLen(string pStr, int iMaxLen)
        {
            string result = null;
            if (pStr != null && iMaxLen != 0)
            {
                sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(pStr);
                if (ptr != null)
                {
                    int iLen = (int)Module1.strlen(ptr);
                    if (iLen > iMaxLen)
                    {
                        *(sbyte*)((nint)ptr + iMaxLen) = 0;
                    }
                    result = new string(ptr);
                }
                Marshal.FreeHGlobal((IntPtr)ptr);
            }
            return result;
        }

        /// <summary>
        /// Returns -1 for every exception and never looks at ep.
        /// </summary>
        public unsafe int filterExpression(_EXCEPTION_POINTERS* ep)
        {
            int result = -1;
            return result;
        }

        /// <summary>
        /// Runs the designer setup and returns false if it throws. The attribute lets the catch
        /// also see corrupted-state exceptions. m_bGUIInitOK ends up true in both cases.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool LSInitializeComponent()
        {
            bool result = true;
            this.m_bGUIInitOK = false;
            try
            {
                this.InitializeComponent();
            }
            catch
            {
                result = false;
            }
            this.m_bGUIInitOK = true;
            return result;
        }

        /// <summary>
        /// Depth-first, pre-order search from treeNode for the first node whose text
        /// Module1.CompareText matches against pText. Each node's text is marshaled to a temporary
        /// ANSI buffer and freed before the search moves on to its children. For root A with
        /// children B and C, where C has child D, a search for D compares A, B, C and then D. An
        /// empty or null pText, or a null node, returns null. pbExist is only passed down the
        /// recursion and is never read or written.
        /// </summary>
        public unsafe TreeNode SetFindRecursive(TreeNode treeNode, sbyte* pText, bool* pbExist)
        {
            TreeNode result = null;
            if (treeNode != null && pText != null && *pText != 0)
            {
                sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(treeNode.Text);
                bool bFound = false;
                if (ptr != null && *ptr != 0 && Module1.CompareText(ptr, pText, 0, false, false))
                {
                    bFound = true;
                }
                Marshal.FreeHGlobal((IntPtr)ptr);
                if (bFound)
                {
                    result = treeNode;
                }
                else
                {
                    IEnumerator enumerator = treeNode.Nodes.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            TreeNode childNode = (TreeNode)enumerator.Current;
                            TreeNode foundNode = SetFindRecursive(childNode, pText, pbExist);
                            if (foundNode != null)
                            {
                                result = foundNode;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator is IDisposable)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs SetFindRecursive on each top-level node in turn and returns the first match, or
        /// null. The finally block disposes the enumerator on both return paths. treeView must not
        /// be null.
        /// </summary>
        public unsafe TreeNode CallFindRecursive(TreeView treeView, sbyte* pText, bool* pbExist)
        {
            TreeNode result = null;
            IEnumerator enumerator = null;
            TreeNode foundNode = null;
            TreeNode rootNode = null;
            try
            {
                enumerator = treeView.Nodes.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    rootNode = (TreeNode)enumerator.Current;
                    foundNode = SetFindRecursive(rootNode, pText, pbExist);
                    if (foundNode != null)
                    {
                        result = foundNode;
                        return result;
                    }
                }
                result = null;
                return result;
            }
            finally
            {
                if (enumerator is IDisposable)
                {
                    (enumerator as IDisposable).Dispose();
                }
            }
        }

        /// <summary>
        /// For a menu item whose Tag is a TUACJob for a file (not bDir) with a tree node, copies
        /// the item's image into imageListJobs and points the node at it. With five images already
        /// in the list, the new one gets index 4 + 1 = 5, and both image indices are set to 5. Tag
        /// must be a TUACJob or null, because the cast throws otherwise.
        /// </summary>
        public unsafe void SetRecursive(ToolStripMenuItem menuItem)
        {
            if (menuItem != null)
            {
                TUACJob tUACJob = (TUACJob)menuItem.Tag;
                if (tUACJob != null && !tUACJob.bDir && tUACJob.pNode != null)
                {
                    this.imageListJobs.Images.Add(menuItem.Image);
                    tUACJob.pNode.ImageIndex = this.imageListJobs.Images.Count - 1;
                    tUACJob.pNode.SelectedImageIndex = tUACJob.pNode.ImageIndex;
                }
                // Pending window messages are pumped after each item, so other handlers can run
                // while the walk is going on. That is why m_bUpdateThreadRun is checked again
                // before going into the sub-menu.
                Module1.ProcessMessages(0, 0u, 0u);
                Application.DoEvents();
                if (this.m_bUpdateThreadRun)
                {
                    IEnumerator enumerator = menuItem.DropDownItems.GetEnumerator();
                    try
                    {
                        while (enumerator != null && enumerator.MoveNext())
                        {
                            SetRecursive((ToolStripMenuItem)enumerator.Current);
                        }
                    }
                    finally
                    {
                        if (enumerator is IDisposable)
                        {
                            (enumerator as IDisposable).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls SetRecursive on each top-level item of the menu and stops early as soon as
        /// m_bUpdateThreadRun is cleared. Each item is cast to ToolStripMenuItem.
        /// </summary>
        public void CallRecursive(ContextMenuStrip menuStrip)
        {
            IEnumerator enumerator = null;
            ToolStripMenuItem menuItem = null;
            try
            {
                enumerator = menuStrip.Items.GetEnumerator();
                while (this.m_bUpdateThreadRun && enumerator != null && enumerator.MoveNext())
                {
                    menuItem = (ToolStripMenuItem)enumerator.Current;
                    SetRecursive(menuItem);
                }
            }
            finally
            {
                if (enumerator is IDisposable)
                {
                    (enumerator as IDisposable).Dispose();
                }
            }
        }
        /// <summary>
        /// Opens the link text returned by XLS_TXT_FACEBOOKLINK, then pauses 100 ms. The OpenLink
        /// result replaces the initial true.
        /// </summary>
        public unsafe bool OnFacebook()
        {
            bool result = true;
            result = Module1.OpenLink(this.m_pLSOwner, Module1.XLS_TXT_FACEBOOKLINK(this.m_pLSOwner), false);
            Module1.Delay(100);
            return result;
        }

        public unsafe bool OnTwitter()
        {
            bool result = true;
            result = Module1.OpenLink(this.m_pLSOwner, Module1.XLS_TXT_TWITTERLINK(this.m_pLSOwner), false);
            Module1.Delay(100);
            return result;
        }

        /// <summary>
        /// Opens the default link only when bit 0 of the 32-bit value at offset 72 of the user
        /// config is set. Otherwise it does nothing and returns true. m_pLSUserConfig must be
        /// non-null.
        /// </summary>
        public unsafe bool OnHomepage()
        {
            bool result = true;
            if ((*(uint*)((nint)this.m_pLSUserConfig + 72) & 1) != 0)
            {
                result = Module1.OpenLink(this.m_pLSOwner, null, true);
            }
            return result;
        }

        /// <summary>
        /// After the registration dialog, recomputes which toolbar buttons are visible. When
        /// Module1.IsUACEnabled is true, the byte at offset 4311 of the manager picks one button:
        /// zero shows Run As Admin and nonzero shows Run As User. When it is false, both are
        /// hidden. btnReg stays visible until XLS_IsRegOK succeeds.
        /// </summary>
        public unsafe bool OnReg()
        {
            bool result = true;
            result = Module1.ShowRegistration(this.m_pLSOwner, null, true);
            this.tbbtnRunAsAdmin.Visible = *(sbyte*)((nint)this.m_pAPMManager + 4311) == 0 && Module1.IsUACEnabled(this.m_pLSOwner);
            this.tbbtnRunAsUser.Visible = *(sbyte*)((nint)this.m_pAPMManager + 4311) != 0 && Module1.IsUACEnabled(this.m_pLSOwner);
            this.btnReg.Visible = !Module1.XLS_IsRegOK(this.m_pLSOwner, this.m_pProductID, true);
            if (this.m_pLSOwner != null)
            {
                // Check-for-update shows only when the owner's byte at offset 72 is zero and the
                // manager byte at 4648 + 694 is nonzero. Without an owner it is hidden.
                this.tbbtnChkUpdate.Visible = *(sbyte*)((nint)this.m_pLSOwner + 72) == 0 && *(sbyte*)((nint)this.m_pAPMManager + 4648 + 694) != 0;
            }
            else
            {
                this.tbbtnChkUpdate.Visible = false;
            }
            this.tbbtnAbout.Visible = true;
            this.tbbtnHelp.Visible = true;
            this.tbbtnUpdate.Visible = true;
            return result;
        }
        public unsafe bool OnAbout()
        {
            bool result = true;
            result = Module1.ShowAbout(this.m_pLSOwner, null, Module1.XLS_GLOBAL_MANAGER(this.m_pLSOwner, false), false);
            return result;
        }

        /// <summary>
        /// Opens the URL returned by XLS_PROGRAM_INFO_URL with selector 0.
        /// </summary>
        public unsafe bool OnHelp()
        {
            bool result = true;
            result = Module1.OpenLink(this.m_pLSOwner, Module1.XLS_PROGRAM_INFO_URL(this.m_pLSOwner, 0), true);
            return result;
        }

        /// <summary>
        /// Sets m_bSaveForUpdate for the duration of DoLSUpdate and returns its result.
        /// </summary>
        public unsafe bool OnUpdate()
        {
            bool result = true;
            this.m_bSaveForUpdate = true;
            result = this.DoLSUpdate();
            this.m_bSaveForUpdate = false;
            return result;
        }
        /// <summary>
        /// Records in manager byte 5690 whether the window is minimized (1) or not (0). FormClosing
        /// reads this byte to decide whether to cancel. If busy, it only raises manager byte 5396
        /// and owner byte 109. Otherwise, with no control box, it starts tmrClose, which calls
        /// Close after 500 ms.
        /// </summary>
        public unsafe bool OnCloseApp()
        {
            bool result = true;
            *(sbyte*)((nint)this.m_pAPMManager + 5690) = (base.WindowState == FormWindowState.Minimized) ? (sbyte)1 : (sbyte)0;
            if (this.m_bBusy)
            {
                *(sbyte*)((nint)this.m_pAPMManager + 5396) = 1;
                if (this.m_pLSOwner != null)
                {
                    *(sbyte*)((nint)this.m_pLSOwner + 109) = 1;
                }
            }
            else if (!base.ControlBox)
            {
                this.tmrClose.Start();
            }
            return result;
        }

        /// <summary>
        /// Runs once the form has closed and steps the progress bar through 30, 60, 70, 80, 90 and
        /// 100 as shutdown proceeds. It waits at most 2 s for m_bWaitForTimer, saves jobs, raises
        /// the stop bytes, closes the notify thread and saves the window rectangle. Last, it clears
        /// owner byte 13 and restores the two handles DoShowNormal replaced.
        /// </summary>
        public unsafe bool OnClosedApp()
        {
            bool result = true;
            uint dwWait = 0;
            this.m_bShutdownApp = true;
            this.btnClose.Enabled = false;
            // Copies the just-cleared Enabled, so both buttons end up disabled.
            this.btnMinimize.Enabled = this.btnClose.Enabled;
            Module1.g_bAppRun = false;
            this.progressBar.Maximum = 100;
            this.progressBar.Minimum = 0;
            this.progressBar.Step = 10;
            this.progressBar.Value = 30;
            this.progressBar.Value = 60;
            dwWait = 20;
            while (this.m_bWaitForTimer && dwWait != 0)
            {
                Module1.Delay(100);
                dwWait--;
            }
            this.progressBar.Value = 70;
            Module1.SaveJobs(this.m_pAPMManager, tvJobs);
            this.progressBar.Value = 80;
            *(sbyte*)((nint)this.m_pAPMManager + 5396) = 1;
            if (this.m_pLSOwner != null)
            {
                *(sbyte*)((nint)this.m_pLSOwner + 109) = 1;
            }
            // Manager offset 4312 is passed as a pointer to a 32-bit value. The jobs have already
            // been saved before the notify thread is closed.
            Module1.DoCloseLSNotifyThread(this.m_pLSOwner, (uint*)((nint)this.m_pAPMManager + 4312));
            this.APMSaveWindowRect();
            this.progressBar.Value = 90;
            this.progressBar.Value = this.progressBar.Maximum;
            if (this.m_pLSOwner != null)
            {
                *(sbyte*)((nint)this.m_pLSOwner + 13) = 0;
            }
            if (this.m_pLSOwner != null)
            {
                *(HWND__**)((nint)this.m_pLSOwner + 36) = this.m_hWndOldAltGauge;
            }
            if (this.m_pLSOwner != null)
            {
                *(HWND__**)((nint)this.m_pLSOwner + 28) = this.m_hWndParent;
            }
            return result;
        }
        /// <summary>
        /// Start and Stop both go to OnServiceStartStop, which acts on the service's current state
        /// rather than on which item was clicked.
        /// </summary>
        public bool OnServiceStart()
        {
            bool result = true;
            result = this.OnServiceStartStop();
            return result;
        }

        public bool OnServiceStop()
        {
            bool result = true;
            result = this.OnServiceStartStop();
            return result;
        }

        /// <summary>
        /// Toggles the service and then syncs the Start/Stop menu items with its real state. Both
        /// items stay disabled while this runs and are enabled again at the end.
        /// </summary>
        public unsafe bool OnServiceStartStop()
        {
            bool bRunning = false;
            bool result = true;
            uint dwWait = 0;
            this.toolStripButtonServiceStart.Enabled = false;
            this.toolStripButtonServiceStop.Enabled = false;
            this.progressBar.Maximum = 100;
            this.progressBar.Minimum = 0;
            this.progressBar.Step = 10;
            this.progressBar.Value = 30;
            bRunning = Module1.IsServiceRunning(this.m_pLSOwner);
            if (bRunning)
            {
                this.toolStripButtonServiceStart.Visible = false;
                this.toolStripButtonServiceStop.Visible = true;
            }
            else
            {
                this.toolStripButtonServiceStart.Visible = true;
                this.toolStripButtonServiceStop.Visible = false;
                // A service that is not installed is first asked for through NotifyThread with the
                // 32-bit value at manager offset 5400. After a 2 s pause the running state is read
                // again. The NotifyThread result becomes the return value only on this path.
                if (!Module1.IsServiceInstalled(this.m_pLSOwner))
                {
                    result = Module1.NotifyThread(*(int*)((nint)this.m_pAPMManager + 5400), false);
                    this.progressBar.Value = 50;
                    Module1.Delay(2000);
                    bRunning = Module1.IsServiceRunning(this.m_pLSOwner);
                }
            }
            Module1.Delay(200);
            this.progressBar.Value = 60;
            // Start or stop happens only when manager byte 4311 is nonzero. Otherwise the items
            // keep the visibility set from the first query.
            if (*(sbyte*)((nint)this.m_pAPMManager + 4311) != 0)
            {
                if (bRunning)
                {
                    // Stopping polls every 300 ms up to 100 times, so it gives up after about 30
                    // s, and then waits another 500 ms.
                    Module1.StopService(this.m_pLSOwner);
                    dwWait = 100;
                    while (Module1.IsServiceRunning(this.m_pLSOwner) && dwWait > 0)
                    {
                        Module1.Delay(300);
                        dwWait--;
                    }
                    Module1.Delay(500);
                }
                else
                {
                    // Jobs are saved before the service starts, so the service reads the current
                    // job list.
                    this.OnSaveJobs();
                    Module1.StartService(this.m_pLSOwner);
                }
                this.progressBar.Value = 80;
                Module1.Delay(2000);
                this.progressBar.Value = this.progressBar.Maximum;
                // Visibility is taken from a fresh query after a 2 s settle, not from the action
                // that was attempted.
                bRunning = Module1.IsServiceRunning(this.m_pLSOwner);
                if (bRunning)
                {
                    this.toolStripButtonServiceStart.Visible = false;
                    this.toolStripButtonServiceStop.Visible = true;
                }
                else
                {
                    this.toolStripButtonServiceStart.Visible = true;
                    this.toolStripButtonServiceStop.Visible = false;
                }
            }
            this.progressBar.Value = 0;
            this.toolStripButtonServiceStart.Enabled = true;
            this.toolStripButtonServiceStop.Enabled = true;
            return result;
        }
        /// <summary>
        /// Recomputes the node-dependent toolbar buttons for the selected node. Every button starts
        /// disabled and hidden, then is enabled according to the job. Type 3 shows only Start. For
        /// types 4 and 5, folders cannot be removed, while other types can be removed even when
        /// they are folders. Start and desktop links need a non-folder, and Add Link needs a
        /// folder. The selected node's Tag must be a TUACJob or null.
        /// </summary>
        public unsafe bool OnTVJobsSelect()
        {
            TUACJob tUACJob = null;
            bool bRemovable;
            bool result = true;
            bRemovable = true;
            this.toolStripStart.Enabled = false;
            this.toolStripStart.Visible = this.toolStripStart.Enabled;
            this.toolStripButtonDesktopLink.Enabled = false;
            this.toolStripButtonDesktopLinkUAC.Enabled = this.toolStripButtonDesktopLink.Enabled;
            this.toolStripButtonDesktopLink.Visible = false;
            this.toolStripButtonDesktopLinkUAC.Visible = this.toolStripButtonDesktopLink.Enabled;
            this.toolStripButtonAddLink.Enabled = false;
            this.toolStripButtonAddLink.Visible = this.toolStripButtonAddLink.Enabled;
            this.toolStripButtonRmvLink.Enabled = false;
            this.toolStripButtonRmvLink.Visible = this.toolStripButtonAddLink.Enabled;
            if (this.tvJobs.SelectedNode != null)
            {
                this.progressBar.Maximum = 100;
                this.progressBar.Minimum = 0;
                this.progressBar.Step = 10;
                this.progressBar.Value = 0;
                tUACJob = (TUACJob)this.tvJobs.SelectedNode.Tag;
                if (tUACJob != null && tUACJob.bValid)
                {
                    this.m_bSelChanged = true;
                    if (tUACJob.dwJobType == 3u)
                    {
                        this.toolStripStart.Enabled = true;
                        this.toolStripStart.Visible = this.toolStripStart.Enabled;
                    }
                    else
                    {
                        if (tUACJob.dwJobType == 4u || tUACJob.dwJobType == 5u)
                        {
                            bRemovable = !tUACJob.bDir;
                        }
                        this.toolStripStart.Enabled = !tUACJob.bDir;
                        this.toolStripStart.Visible = this.toolStripStart.Enabled;
                        this.toolStripButtonDesktopLink.Enabled = !tUACJob.bDir;
                        this.toolStripButtonDesktopLinkUAC.Enabled = this.toolStripButtonDesktopLink.Enabled;
                        // The elevated desktop-link button also needs manager byte 4311 to be
                        // nonzero and the service to be installed.
                        this.toolStripButtonDesktopLinkUAC.Visible = this.toolStripButtonDesktopLinkUAC.Enabled && *(sbyte*)((nint)this.m_pAPMManager + 4311) != 0 && Module1.IsServiceInstalled(this.m_pLSOwner);
                        this.toolStripButtonDesktopLink.Visible = this.toolStripButtonDesktopLink.Enabled;
                        this.toolStripButtonAddLink.Enabled = tUACJob.bDir;
                        this.toolStripButtonAddLink.Visible = this.toolStripButtonAddLink.Enabled;
                        this.toolStripButtonRmvLink.Enabled = bRemovable;
                        this.toolStripButtonRmvLink.Visible = this.toolStripButtonRmvLink.Enabled;
                        // Copies the job's link file into the command box unless the selection
                        // came from typing there. Copying in that case would replace the user's
                        // text and fire another search.
                        if (tUACJob != null && tUACJob.bValid && !this.m_bOnEditExecute)
                        {
                            this.textExecute.Text = new string(tUACJob.pLinkFile);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Writes the tree's jobs through Module1.SaveJobs. It is called before every selection
        /// change, before the service starts and during shutdown.
        /// </summary>
        public unsafe bool OnSaveJobs()
        {
            bool result = true;
            result = Module1.SaveJobs(this.m_pAPMManager, tvJobs);
            return result;
        }

        /// <summary>
        /// Copies the edited label as ANSI into the selected job's pName and returns true when that
        /// job is valid. It uses the selected node, not e.Node. A cancelled edit gives a null
        /// label, which marshals to a null pointer, so nothing is copied and freeing it does
        /// nothing.
        /// </summary>
        public unsafe bool OnRenameJob(NodeLabelEditEventArgs e)
        {
            TUACJob tUACJob = null;
            bool result = false;
            if (this.tvJobs.SelectedNode != null)
            {
                tUACJob = (TUACJob)this.tvJobs.SelectedNode.Tag;
                if (tUACJob != null && tUACJob.bValid)
                {
                    result = true;
                    sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(e.Label);
                    if (ptr != null)
                    {
                        Module1.strcpy(tUACJob.pName, ptr);
                    }
                    Marshal.FreeHGlobal((IntPtr)ptr);
                }
            }
            return result;
        }
        public void btnJobs_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// OnMsgApp sees every message first. When it returns true, the message never reaches the
        /// default window procedure.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (!OnMsgApp(m))
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// The drop target is the selected node, which tvJobs_DragOver moves to the node under the
        /// cursor.
        /// </summary>
        public unsafe bool OnDropFiles(TLSStringList* pLSDropFiles)
        {
            bool result = true;
            result = OnAddLinkTo(pLSDropFiles, this.tvJobs.SelectedNode);
            return result;
        }

        private void tmrStartUp_Tick(object sender, EventArgs e)
        {
            this.OnStartUpTimer();
        }

        private void TfrmManager_Shown(object sender, EventArgs e)
        {
            this.OnShowApp();
        }

        private void btnFacebook_Click(object sender, EventArgs e)
        {
            this.OnFacebook();
        }

        private void btnTwitter_Click(object sender, EventArgs e)
        {
            this.OnTwitter();
        }

        private void linkHomepage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.OnHomepage();
        }

        private void btnReg_Click(object sender, EventArgs e)
        {
            this.OnReg();
        }

        private void btnAbout_Click(object sender, EventArgs e)
        {
            this.OnAbout();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            this.OnHelp();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            this.OnUpdate();
        }

        private void toolStripButtonClose_Click(object sender, EventArgs e)
        {
            this.OnCloseApp();
        }

        private void TfrmManager_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.OnClosedApp();
        }

        private void toolStripButtonServiceStart_Click(object sender, EventArgs e)
        {
            this.OnServiceStart();
        }

        private void toolStripButtonServiceStop_Click(object sender, EventArgs e)
        {
            this.OnServiceStop();
        }
        /// <summary>
        /// Runs the selected job, with Start disabled during the call, and then recomputes the
        /// toolbar. The Start button and the Enter key also call this handler, so sender and e are
        /// not used.
        /// </summary>
        private unsafe void tvJobs_DoubleClick(object sender, EventArgs e)
        {
            TUACJob tUACJob = null;
            if (this.tvJobs.SelectedNode != null)
            {
                this.toolStripStart.Enabled = false;
                tUACJob = (TUACJob)this.tvJobs.SelectedNode.Tag;
                Module1.Execute(this.m_pAPMManager, tUACJob);
                this.OnTVJobsSelect();
            }
        }

        private void tvJobs_AfterSelect(object sender, TreeViewEventArgs e)
        {
            this.OnTVJobsSelect();
        }

        /// <summary>
        /// Saves jobs before every selection change, including changes made by typing in
        /// textExecute, so that a rename is stored before the selection moves.
        /// </summary>
        private void tvJobs_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            this.OnSaveJobs();
        }

        private void tvJobs_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            this.OnRenameJob(e);
        }

        private void linkHomepage_Click(object sender, EventArgs e)
        {
            this.OnHomepage();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OnCloseApp();
        }

        /// <summary>
        /// A left click, or a pending m_bLeftPressed, restores the window if it is minimized and
        /// otherwise minimizes and hides it. Any other button opens the tray context menu.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (m_bLeftPressed || (e != null && e.Button == MouseButtons.Left))
            {
                if (base.WindowState == FormWindowState.Minimized)
                {
                    base.Show();
                    base.WindowState = FormWindowState.Normal;
                }
                else
                {
                    base.WindowState = FormWindowState.Minimized;
                    base.Hide();
                }
            }
            else
            {
                contextMenuStripType.Show();
            }
        }

        /// <summary>
        /// On each edit, enables Execute for non-empty text and selects the first tree node whose
        /// text matches. m_bOnEditExecute is held around the selection so that OnTVJobsSelect
        /// leaves the typed text alone. Typing "abc" selects the first node that CompareText
        /// matches against "abc". Clearing the box only disables Execute and leaves the selection
        /// unchanged.
        /// </summary>
        private unsafe void textExecute_TextChanged(object sender, EventArgs e)
        {
            sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(textExecute.Text);
            if (ptr != null && *ptr != 0)
            {
                btnExecute.Enabled = true;
                m_bOnEditExecute = true;
                TreeNode treeNode = CallFindRecursive(tvJobs, ptr, null);
                if (treeNode != null)
                {
                    tvJobs.SelectedNode = treeNode;
                }
                m_bOnEditExecute = false;
            }
            else
            {
                btnExecute.Enabled = false;
            }
            if (ptr != null)
            {
                Marshal.FreeHGlobal((IntPtr)ptr);
            }
        }

        /// <summary>
        /// Runs the raw command text through the Module1.Execute overload that takes a string
        /// pointer, then frees the ANSI copy.
        /// </summary>
        private unsafe void btnExecute_Click(object sender, EventArgs e)
        {
            sbyte* pCommand = (sbyte*)Marshal.StringToHGlobalAnsi(textExecute.Text);
            Module1.Execute(m_pAPMManager, pCommand);
            if (pCommand != null)
            {
                Marshal.FreeHGlobal((IntPtr)pCommand);
            }
        }

        /// <summary>
        /// Accepts only file drops, and only over a node whose job type is not 3. The hovered node
        /// becomes the selection because OnDropFiles uses SelectedNode as its target. e.X and e.Y
        /// are screen coordinates, so they are converted to client coordinates before the hit test.
        /// </summary>
        private void tvJobs_DragOver(object sender, DragEventArgs e)
        {
            TreeNode treeNode = null;
            TreeView treeView = null;
            treeView = (TreeView)sender;
            e.Effect = DragDropEffects.None;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                Point point = new Point(e.X, e.Y);
                point = treeView.PointToClient(point);
                treeNode = treeView.GetNodeAt(point);
                if (treeNode != null)
                {
                    TUACJob tUACJob = (TUACJob)treeNode.Tag;
                    if (tUACJob != null && tUACJob.dwJobType != 3)
                    {
                        e.Effect = DragDropEffects.Copy;
                        treeView.SelectedNode = treeNode;
                    }
                }
            }
        }

        private void TfrmManager_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The close-2 handler minimizes the window if it is normal or maximized and runs
        /// OnCloseApp, which records the window state in byte 5690. The close is cancelled, and the
        /// window minimized instead, only when that byte is zero and the window is not minimized.
        /// When the close goes ahead, tmrClose is stopped so it cannot call Close again, and the
        /// worker is signalled and then waited on in 50 ms steps until m_bUpdateThreadRun clears.
        /// </summary>
        private unsafe void TfrmManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_bNotifyTrayOK = false;
            toolStripButtonClose2_Click(sender, e);
            if (base.WindowState == FormWindowState.Minimized)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = *(sbyte*)((nint)m_pAPMManager + 5690) == 0;
            }
            if (*(sbyte*)((nint)m_pAPMManager + 5690) == 0 && base.WindowState != FormWindowState.Minimized)
            {
                base.WindowState = FormWindowState.Minimized;
            }
            if (!e.Cancel)
            {
                tmrClose.Stop();
                m_bNotifyCloseThread = true;
                if (backgroundWorker.IsBusy)
                {
                    backgroundWorker.CancelAsync();
                    while (m_bUpdateThreadRun)
                    {
                        Module1.Delay(50);
                    }
                }
            }
        }

        /// <summary>
        /// Acts as a one-shot timer: it stops itself before calling Close, so Close runs once for
        /// each start.
        /// </summary>
        private void tmrClose_Tick(object sender, EventArgs e)
        {
            tmrClose.Stop();
            Close();
        }

        /// <summary>
        /// Runs off the UI thread. The run flag is set before the first report, then progress is
        /// reported once a second until closing is signalled or the run flag clears.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            m_bUpdateThreadRun = true;
            while (m_bUpdateThreadRun && !m_bNotifyCloseThread)
            {
                backgroundWorker.ReportProgress(0);
                Module1.Delay(1000);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The first report sets m_bNotifyCloseThread and copies the menu
        /// images once, and that flag also ends the DoWork loop after its current 1 s delay. So the
        /// worker normally makes one report, copies the images, and finishes.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (!m_bNotifyCloseThread)
            {
                m_bNotifyCloseThread = true;
                DoCopyImage2ImageList(contextMenuStripType);
            }
        }

        /// <summary>
        /// m_bUpdateThreadRun stays set only if a busy operation is still running. Otherwise it
        /// clears, which releases the wait in FormClosing.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_bNotifyCloseThread = true;
            m_bUpdateThreadRun = m_bUpdateThreadRun && m_bBusy;
        }

        private void tvJobs_MouseDown(object sender, MouseEventArgs e)
        {
            m_xDown = e.X;
            m_yDown = e.Y;
            m_bMouseDown = true;
        }

        private void tvJobs_MouseMove(object sender, MouseEventArgs e)
        {
            DoDragFiles(e);
        }

        private void tvJobs_MouseUp(object sender, MouseEventArgs e)
        {
            m_xDown = e.X;
            m_yDown = e.Y;
            m_bMouseDown = false;
        }

        private void toolStripStart_Click(object sender, EventArgs e)
        {
            tvJobs_DoubleClick(sender, e);
        }

        /// <summary>
        /// Both desktop-link buttons share this handler, and the sender picks the plain link
        /// (false) or the elevated one (true). Both are disabled during creation to block repeat
        /// clicks, then enabled again whatever their earlier state was.
        /// </summary>
        private void toolStripButtonDesktopLink_Click(object sender, EventArgs e)
        {
            toolStripButtonDesktopLink.Enabled = false;
            toolStripButtonDesktopLinkUAC.Enabled = toolStripButtonDesktopLink.Enabled;
            if (sender == toolStripButtonDesktopLink)
            {
                DoCreateDesktopLink(false);
            }
            else
            {
                DoCreateDesktopLink(true);
            }
            toolStripButtonDesktopLink.Enabled = true;
            toolStripButtonDesktopLinkUAC.Enabled = toolStripButtonDesktopLink.Enabled;
        }

        /// <summary>
        /// Enter runs the command. SuppressKeyPress keeps the Enter character out of the box and
        /// out of KeyPress.
        /// </summary>
        private void textExecute_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                btnExecute_Click(sender, null);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Marks a carriage return that still arrives as handled, so it has no effect on the
        /// single-line box.
        /// </summary>
        private void textExecute_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e != null && e.KeyChar == '\r')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keyboard shortcuts: Enter runs the job, Escape starts closing, Delete removes the node
        /// when Remove is enabled, and F5 refreshes through OnUpdate when Run As Admin is enabled,
        /// checked on Enabled rather than Visible.
        /// </summary>
        private void tvJobs_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                tvJobs_DoubleClick(sender, null);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                OnCloseApp();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (toolStripButtonRmvLink.Enabled)
                {
                    toolStripButtonRmvLink_Click(sender, null);
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F5)
            {
                if (tbbtnRunAsAdmin.Enabled)
                {
                    OnUpdate();
                }
                e.Handled = true;
            }
        }

        private unsafe void tbbtnSupport_Click(object sender, EventArgs e)
        {
            Module1.OpenLink(this.m_pLSOwner, Module1.XLS_MAIL_Support(this.m_pLSOwner, 0), false);
        }

        /// <summary>
        /// Minimizes first, so OnCloseApp records the minimized state and FormClosing lets the
        /// close go ahead.
        /// </summary>
        private void toolStripButtonClose2_Click(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Normal || WindowState == FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Minimized;
            }
            OnCloseApp();
        }

        /// <summary>
        /// Polls for a show request set through Module1.g_bDoShowNormal. The timer is disabled
        /// during the handler so DoShowNormal cannot start again from a nested tick, and the flag
        /// is cleared before the window is shown.
        /// </summary>
        private void tmrOnNotify_Tick(object sender, EventArgs e)
        {
            tmrOnNotify.Enabled = false;
            if (Module1.g_bDoShowNormal)
            {
                Module1.g_bDoShowNormal = false;
                DoShowNormal();
            }
            tmrOnNotify.Enabled = true;
        }

        /// <summary>
        /// Every 1000 ms, checks Module1.g_bUpdateStartMenu and runs OnUpdate when it is set. The
        /// flag is cleared after the update, and the timer is disabled meanwhile so updates do not
        /// overlap.
        /// </summary>
        private void tmrCheckModify_Tick(object sender, EventArgs e)
        {
            tmrCheckModify.Enabled = false;
            if (Module1.g_bUpdateStartMenu)
            {
                OnUpdate();
                Module1.g_bUpdateStartMenu = false;
            }
            tmrCheckModify.Enabled = true;
        }

        /// <summary>
        /// Opens the newsletter link from XLS_TXT_NEWSLETTERLINK and pauses 100 ms, the same way as
        /// the other social links.
        /// </summary>
        private unsafe void btnNews_Click(object sender, EventArgs e)
        {
            Module1.OpenLink(m_pLSOwner, Module1.XLS_TXT_NEWSLETTERLINK(m_pLSOwner), false);
            Module1.Delay(100);
        }

        /// <summary>
        /// Stores the press point, relative to the pressed control, as the anchor for dragging the
        /// window.
        /// </summary>
        private void toolStrip_MouseDown(object sender, MouseEventArgs e)
        {
            if (e != null && e.Button == MouseButtons.Left)
            {
                m_LocPoint = e.Location;
                m_bLocPointValid = true;
            }
        }

        /// <summary>
        /// While the left button is held, moves the form by the cursor's offset from the anchor. A
        /// press at (50,10) and a move to (58,7) change Left by +8 and Top by −3. Because the form
        /// follows the cursor, the anchor stays put relative to the cursor.
        /// </summary>
        private void toolStrip_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_bLocPointValid && e != null && e.Button == MouseButtons.Left)
            {
                Left = Left + (e.Location.X - m_LocPoint.X);
                Top = Top + (e.Location.Y - m_LocPoint.Y);
            }
        }

        /// <summary>
        /// Sends the window to the tray: the taskbar button goes first, then the window hides,
        /// which can fire the one-time balloon in VisibleChanged.
        /// </summary>
        private void btnMinimize_Click(object sender, EventArgs e)
        {
            ShowInTaskbar = false;
            Hide();
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Toggles between maximized and normal. A double-click on the toolbar or the title also
        /// calls it.
        /// </summary>
        private void btnMaximize_Click(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Maximized)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Clears the restart flag, then starts the FormClosing sequence.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            m_bRestartAfterBoot = false;
            Close();
        }

        private void toolStrip_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            btnMaximize_Click(sender, e);
        }

        private void lblTitle_DoubleClick(object sender, EventArgs e)
        {
            btnMaximize_Click(sender, e);
        }

        private void TfrmManager_Deactivate(object sender, EventArgs e)
        {
            m_bLocPointValid = false;
        }

        /// <summary>
        /// Forwards to toolStripButtonRmvJob_Click only while Remove is enabled, so the Delete key
        /// obeys the same rule as the button.
        /// </summary>
        private void toolStripButtonRmvLink_Click(object sender, EventArgs e)
        {
            if (toolStripButtonRmvLink.Enabled)
            {
                toolStripButtonRmvJob_Click(sender, null);
            }
        }

        /// <summary>
        /// Selects all text on click so the next typed character replaces the whole command.
        /// </summary>
        private void textExecute_Click(object sender, EventArgs e)
        {
            textExecute.SelectAll();
        }

        /// <summary>
        /// When the window is hidden while not in the taskbar and the tray flag is set, shows the
        /// tray icon and a 3-second balloon with the title and text from Module1. The flag is
        /// cleared so this happens once.
        /// </summary>
        private unsafe void TfrmManager_VisibleChanged(object sender, EventArgs e)
        {
            string title = null;
            string text = null;
            if (m_bNotifyTrayOK && !ShowInTaskbar)
            {
                m_bNotifyTrayOK = false;
                title = new string(Module1.XLS_TXT_BZN_MANAGER(m_pLSOwner));
                text = new string(Module1.XLS_TXT_BALLOONTIP_TEXT(m_pLSOwner));
                notifyIcon.Visible = true;
                notifyIcon.ShowBalloonTip(3000, title, text, ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// On explicit disposal, ReleaseResources runs first, and base.Dispose(true) runs even if
        /// it throws. The finalizer path skips ReleaseResources.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
