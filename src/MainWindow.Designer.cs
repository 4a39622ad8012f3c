using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Storage.Pst;
using Microsoft.Identity.Client;
using PSTRepairWizard.GUI;

namespace PSTRepairWizard
{
    partial class MainWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnAddFiles = new System.Windows.Forms.Button();
            this.lstFiles = new System.Windows.Forms.ListBox();
            this.treeFolders = new System.Windows.Forms.TreeView();
            this.imgFolders = new System.Windows.Forms.ImageList(this.components);
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.grpSave = new System.Windows.Forms.GroupBox();
            this.lblFormat = new System.Windows.Forms.Label();
            this.cmbFormat = new System.Windows.Forms.ComboBox();
            this.chkPstPerSource = new System.Windows.Forms.CheckBox();
            this.chkDestinationFolder = new System.Windows.Forms.CheckBox();
            this.chkSplitPst = new System.Windows.Forms.CheckBox();
            this.chkAllInOneFolder = new System.Windows.Forms.CheckBox();
            this.cmbSplitSize = new System.Windows.Forms.ComboBox();
            this.lblDestination = new System.Windows.Forms.Label();
            this.txtDestination = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.grpOffice365 = new System.Windows.Forms.GroupBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnExportOffice365 = new System.Windows.Forms.Button();
            this.dlgSavePst = new System.Windows.Forms.SaveFileDialog();
            this.grpSave.SuspendLayout();
            this.grpOffice365.SuspendLayout();
            this.SuspendLayout();
            //
            // btnAddFiles
            //
            this.btnAddFiles.Location = new System.Drawing.Point(12, 12);
            this.btnAddFiles.Size = new System.Drawing.Size(100, 25);
            this.btnAddFiles.Text = "Add files";
            this.btnAddFiles.Click += new System.EventHandler(this.btnAddFiles_Click);
            //
            // lstFiles
            //
            this.lstFiles.Location = new System.Drawing.Point(12, 43);
            this.lstFiles.Size = new System.Drawing.Size(300, 95);
            this.lstFiles.SelectedIndexChanged += new System.EventHandler(this.lstFiles_SelectedIndexChanged);
            //
            // imgFolders
            //
            this.imgFolders.ImageSize = new System.Drawing.Size(16, 16);
            //
            // treeFolders
            //
            this.treeFolders.CheckBoxes = true;
            this.treeFolders.ImageList = this.imgFolders;
            this.treeFolders.Location = new System.Drawing.Point(12, 144);
            this.treeFolders.Size = new System.Drawing.Size(300, 300);
            //
            // txtStatus
            //
            this.txtStatus.Location = new System.Drawing.Point(12, 450);
            this.txtStatus.Multiline = true;
            this.txtStatus.ReadOnly = true;
            this.txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtStatus.Size = new System.Drawing.Size(660, 100);
            //
            // grpSave
            //
            this.grpSave.Controls.Add(this.lblFormat);
            this.grpSave.Controls.Add(this.cmbFormat);
            this.grpSave.Controls.Add(this.chkPstPerSource);
            this.grpSave.Controls.Add(this.chkDestinationFolder);
            this.grpSave.Controls.Add(this.chkSplitPst);
            this.grpSave.Controls.Add(this.cmbSplitSize);
            this.grpSave.Controls.Add(this.chkAllInOneFolder);
            this.grpSave.Controls.Add(this.lblDestination);
            this.grpSave.Controls.Add(this.txtDestination);
            this.grpSave.Controls.Add(this.btnBrowse);
            this.grpSave.Controls.Add(this.btnSave);
            this.grpSave.Controls.Add(this.btnStop);
            this.grpSave.Location = new System.Drawing.Point(324, 12);
            this.grpSave.Size = new System.Drawing.Size(348, 290);
            this.grpSave.Text = "Save";
            //
            // lblFormat
            //
            this.lblFormat.Location = new System.Drawing.Point(10, 24);
            this.lblFormat.Size = new System.Drawing.Size(60, 20);
            this.lblFormat.Text = "Format";
            //
            // cmbFormat
            //
            this.cmbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFormat.Items.AddRange(new object[] { "PST", "PDF all in one", "Folder structure", "Email", "Fasta", "Email PDF", "PRPF", "HTML", "PST file", "PST + TAR" });
            this.cmbFormat.Location = new System.Drawing.Point(76, 21);
            this.cmbFormat.Size = new System.Drawing.Size(260, 21);
            //
            // chkPstPerSource
            //
            this.chkPstPerSource.Location = new System.Drawing.Point(10, 52);
            this.chkPstPerSource.Size = new System.Drawing.Size(320, 20);
            this.chkPstPerSource.Text = "One PST per source";
            //
            // chkDestinationFolder
            //
            this.chkDestinationFolder.Location = new System.Drawing.Point(10, 76);
            this.chkDestinationFolder.Size = new System.Drawing.Size(320, 20);
            this.chkDestinationFolder.Text = "Destination is a folder";
            //
            // chkSplitPst
            //
            this.chkSplitPst.Location = new System.Drawing.Point(10, 100);
            this.chkSplitPst.Size = new System.Drawing.Size(180, 20);
            this.chkSplitPst.Text = "Split PST by size";
            //
            // cmbSplitSize
            //
            this.cmbSplitSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSplitSize.Items.AddRange(new object[] { "2 GB", "5 GB", "10 GB", "20 GB" });
            this.cmbSplitSize.Location = new System.Drawing.Point(196, 99);
            this.cmbSplitSize.Size = new System.Drawing.Size(140, 21);
            this.cmbSplitSize.SelectedIndexChanged += new System.EventHandler(this.cmbSplitSize_SelectedIndexChanged);
            //
            // chkAllInOneFolder
            //
            this.chkAllInOneFolder.Location = new System.Drawing.Point(10, 124);
            this.chkAllInOneFolder.Size = new System.Drawing.Size(320, 20);
            this.chkAllInOneFolder.Text = "All sources into one folder";
            //
            // lblDestination
            //
            this.lblDestination.Location = new System.Drawing.Point(10, 154);
            this.lblDestination.Size = new System.Drawing.Size(320, 20);
            this.lblDestination.Text = "Destination";
            //
            // txtDestination
            //
            this.txtDestination.Location = new System.Drawing.Point(10, 177);
            this.txtDestination.Size = new System.Drawing.Size(240, 20);
            //
            // btnBrowse
            //
            this.btnBrowse.Location = new System.Drawing.Point(256, 175);
            this.btnBrowse.Size = new System.Drawing.Size(80, 25);
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            //
            // btnSave
            //
            this.btnSave.Location = new System.Drawing.Point(10, 215);
            this.btnSave.Size = new System.Drawing.Size(100, 25);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            //
            // btnStop
            //
            this.btnStop.Location = new System.Drawing.Point(116, 215);
            this.btnStop.Size = new System.Drawing.Size(100, 25);
            this.btnStop.Text = "Stop";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            //
            // grpOffice365
            //
            this.grpOffice365.Controls.Add(this.lblEmail);
            this.grpOffice365.Controls.Add(this.txtEmail);
            this.grpOffice365.Controls.Add(this.lblPassword);
            this.grpOffice365.Controls.Add(this.txtPassword);
            this.grpOffice365.Controls.Add(this.btnExportOffice365);
            this.grpOffice365.Location = new System.Drawing.Point(324, 308);
            this.grpOffice365.Size = new System.Drawing.Size(348, 136);
            this.grpOffice365.Text = "Office 365";
            //
            // lblEmail
            //
            this.lblEmail.Location = new System.Drawing.Point(10, 24);
            this.lblEmail.Size = new System.Drawing.Size(70, 20);
            this.lblEmail.Text = "Email";
            //
            // txtEmail
            //
            this.txtEmail.Location = new System.Drawing.Point(86, 21);
            this.txtEmail.Size = new System.Drawing.Size(250, 20);
            //
            // lblPassword
            //
            this.lblPassword.Location = new System.Drawing.Point(10, 52);
            this.lblPassword.Size = new System.Drawing.Size(70, 20);
            this.lblPassword.Text = "Password";
            //
            // txtPassword
            //
            this.txtPassword.Location = new System.Drawing.Point(86, 49);
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(250, 20);
            //
            // btnExportOffice365
            //
            this.btnExportOffice365.Location = new System.Drawing.Point(10, 85);
            this.btnExportOffice365.Size = new System.Drawing.Size(160, 25);
            this.btnExportOffice365.Text = "Export to Office 365";
            this.btnExportOffice365.Click += new System.EventHandler(this.btnExportOffice365_Click);
            //
            // dlgSavePst
            //
            this.dlgSavePst.DefaultExt = "pst";
            this.dlgSavePst.Filter = "PST files (*.pst)|*.pst";
            //
            // MainWindow
            //
            this.ClientSize = new System.Drawing.Size(684, 562);
            this.Controls.Add(this.btnAddFiles);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.treeFolders);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.grpSave);
            this.Controls.Add(this.grpOffice365);
            this.Text = "PST Repair Wizard";
            this.grpSave.ResumeLayout(false);
            this.grpOffice365.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button btnAddFiles;
        private System.Windows.Forms.ListBox lstFiles;
        private System.Windows.Forms.TreeView treeFolders;
        private System.Windows.Forms.ImageList imgFolders;
        private System.Windows.Forms.TextBox txtStatus;
        private System.Windows.Forms.GroupBox grpSave;
        private System.Windows.Forms.Label lblFormat;
        private System.Windows.Forms.ComboBox cmbFormat;
        private System.Windows.Forms.CheckBox chkPstPerSource;
        private System.Windows.Forms.CheckBox chkDestinationFolder;
        private System.Windows.Forms.CheckBox chkSplitPst;
        private System.Windows.Forms.CheckBox chkAllInOneFolder;
        private System.Windows.Forms.ComboBox cmbSplitSize;
        private System.Windows.Forms.Label lblDestination;
        private System.Windows.Forms.TextBox txtDestination;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.GroupBox grpOffice365;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnExportOffice365;
        private System.Windows.Forms.SaveFileDialog dlgSavePst;

        // The window the tree builder reports its progress to.
        public static MainWindow _MainWindowForm;
        // The form controller: the loaded files and the current one.
        private PSTRepairFormController objFormController;
        // The loaded source files, in the order they were added.
        private List<string> sourceFiles = new List<string>();
        // Output file path, the file whose size is checked, its display name and the current source.
        private string pstFilePath = string.Empty;
        private string currentPstFilePath = string.Empty;
        private string pstDisplayName = string.Empty;
        private string currentSourcePath = string.Empty;
        // Caption of every message box.
        private string messageCaption = "PST Repair Wizard";
        // File name of the source being exported as single emails.
        private string emailSourceFileName = string.Empty;
        // The PST being written and the folder the split file continues in.
        private PersonalStorage pstStorage;
        private FolderInfo splitSourceFolder;
        // Stop asked, some items failed, a split happened.
        private volatile bool stopRequested;
        private bool itemsFailed;
        private bool pstSplit;
        // Split size index (0: 2 GB, 1: 5 GB, 2: 10 GB, 3: 20 GB) and split file counter.
        private int splitSizeIndex;
        private int splitFileCount;
        // The folder the current source is saved into and the split count when it began.
        private FolderInfo sourceFolder;
        private int sourceSplitCount;
        // State of the archive step of the PST + TAR save.
        private int archiveState;
        // Office 365.
        private IPublicClientApplication pca;
        private IEWSClient Client;
        private OAuthNetworkCredential credentials;
        private string _authority = "https://outlook.office365.com/EWS/Exchange.asmx";
        private ExchangeMailboxInfo _MailboxInfo;
        private string sourceFileName = string.Empty;
    }
}
