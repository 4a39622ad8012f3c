/*
 * Loads PST files, shows each one's folder tree and saves the checked folders in a chosen format
 * or copies them into an Office 365 mailbox. LoadSourceFile scans a new file through the form
 * controller or reopens a loaded one, and ShowTree puts its tree in the view. A button starts a
 * save: StartSave disables the controls and runs RunSave on a background STA thread, which picks
 * its routine from an array by kind. ExportToOffice365 walks each source with
 * ReadFolderStructureAdvance, and they share the stop, failure and split fields. Window updates
 * from the worker go through OnWindow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Clients.Exchange;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using FolderSelect;
using Microsoft.Identity.Client;
using PSTRepairWizard.GUI;

namespace PSTRepairWizard
{
    public partial class MainWindow : Form
    {
        public MainWindow()
        {
            InitializeComponent();
            _MainWindowForm = this;
            objFormController = new PSTRepairFormController();
            // Index 0 is the PST format, so the window opens with the save dialog as the Browse
            // target (see btnBrowse_Click) and kind 0 (SaveAsPst) as the save.
            cmbFormat.SelectedIndex = 0;
            cmbSplitSize.SelectedIndex = 0;
            // Stop starts disabled because nothing is running; SetProcessRunning turns it on only
            // for the length of a save.
            btnStop.Enabled = false;
            // One plain glyph per tree icon index the tree builder gives.
            Color[] iconColors = { Color.Gray, Color.Gray, Color.Red, Color.Green, Color.Gold, Color.Orange, Color.Goldenrod, Color.Gray,
                Color.SteelBlue, Color.Gray, Color.Gray, Color.Gray, Color.Gray, Color.Purple, Color.Gray, Color.Gray, Color.Gray, Color.Brown, Color.Teal };
            // Each colour becomes one 16x16 image at the next index of imgFolders, so the array
            // order fixes which glyph each tree ImageIndex shows: nineteen colours give indexes 0
            // to 18, and index 2 (red) is the one the save code treats as a calendar.
            foreach (Color color in iconColors)
            {
                Bitmap icon = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(icon))
                using (Brush brush = new SolidBrush(color))
                {
                    // The rectangle at (1,3), sized 14x10, leaves a one-pixel margin at the sides
                    // and three at the top and bottom; the rest of a new 32-bit bitmap stays
                    // transparent.
                    graphics.FillRectangle(brush, 1, 3, 14, 10);
                }
                imgFolders.Images.Add(icon);
            }
            StorageFile.InitializeVramWriting();
            // The client built here is reused by ExportToOffice365 for its interactive sign-in.
            pca = PublicClientApplicationBuilder.Create("PSTRepairWizard").Build();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The controller's file handles are closed before StorageFile.DeleteFile runs.
            objFormController._CloseFileHandles();
            StorageFile.DeleteFile();
            base.OnFormClosed(e);
        }

        #region Events

        private void btnAddFiles_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Filter = "PST files (*.pst)|*.pst|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                // A file chosen twice, or one already loaded, is only brought back by
                // LoadSourceFile, so the list gets no duplicate entry.
                foreach (string fileName in dialog.FileNames)
                    LoadSourceFile(ToWindowsPath(fileName));
            }
        }

        private void lstFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and there is then no file to
            // reopen.
            if (lstFiles.SelectedItem == null)
                return;
            ReopenInTree((string)lstFiles.SelectedItem);
            ShowTree(objFormController._PstObj.PstTree);
        }

        private void cmbSplitSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            splitSizeIndex = cmbSplitSize.SelectedIndex;
        }

        /// <summary>
        /// A PST file is chosen with the save dialog; every other destination is a folder.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            if (cmbFormat.SelectedIndex == 0 && !chkDestinationFolder.Checked)
            {
                if (dlgSavePst.ShowDialog(this) == DialogResult.OK)
                    txtDestination.Text = ToWindowsPath(dlgSavePst.FileName);
            }
            else
            {
                FolderSelectDialog dialog = new FolderSelectDialog();
                dialog.Title = "Select the destination folder";
                if (dialog.ShowDialog(Handle))
                    txtDestination.Text = ToWindowsPath(dialog.FileName);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Trim makes a destination of only spaces count as empty.
            if (txtDestination.Text.Trim().Length == 0)
            {
                TopMostMessageBox.Show("Please choose where to save.", messageCaption);
                return;
            }
            // The format list's index is passed on as the kind, so the list's order must match the
            // order of RunSave's array.
            StartSave(cmbFormat.SelectedIndex);
        }

        /// <summary>
        /// Runs the save of the given kind on a worker thread while the window waits for it.
        /// </summary>
        private void StartSave(int kind)
        {
            // The controls are disabled before the thread starts, so a second click cannot start
            // another save while this one runs.
            LoadProcess();
            Thread worker = new Thread(() => RunSave(kind));
            // A background thread does not keep the process alive once the window has closed.
            worker.IsBackground = true;
            // The apartment state must be set before Start; .NET does not allow it to be changed
            // once the thread runs.
            worker.SetApartmentState(ApartmentState.STA);
            worker.Start();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            // Only a flag is set here: the save loops check it between sources, folders and items,
            // so the item in progress still finishes.
            stopRequested = true;
        }

        private void btnExportOffice365_Click(object sender, EventArgs e)
        {
            if (txtEmail.Text.Trim().Length == 0)
            {
                TopMostMessageBox.Show("Please enter the Office 365 address.", messageCaption);
                return;
            }
            // 10 is the index of ExportToOffice365 in RunSave's array.
            StartSave(10);
        }

        #endregion

        #region Save

        /// <summary>
        /// Runs the save of the given kind (the format list's index, 10 for Office 365) with fresh
        /// flags. The PST save unloads the progress state itself.
        /// </summary>
        private void RunSave(int kind)
        {
            // The flags and the split count are reset on every run, so a stop or failure from an
            // earlier save does not carry over.
            stopRequested = false;
            itemsFailed = false;
            pstSplit = false;
            splitFileCount = 0;
            // The position in this array is the kind: entries 0 to 9 follow the format list, and
            // entry 10 is the Office 365 export. A kind outside 0 to 10 throws
            // IndexOutOfRangeException on the worker thread.
            Action[] saves = { SaveAsPst, OnClickExportPDFAllInOne_MO, OnClickExportFolderStructure_MO, OnClickExportEmail_MO, OnClickExportFasta_MO,
                OnClickExportEmailPDF_MO, OnClickExportPRPFFile_MO, OnClickExportHtml_MO, OnClickExportPSTFile_MO, OnClickExportPST_TAR_File_MO, ExportToOffice365 };
            saves[kind]();
            if (kind != 0)
                UnLoadProcess();
        }

        /// <summary>
        /// Walks the checked folders below node and saves their items in the given kind (the
        /// format list's index, 10 for the Office 365 mailbox). Kind 0 writes into folderInfo, the
        /// source's folder in the open PST; kinds 8 and 9 first make one PST for the source in
        /// destDirectory. folderPath is node's path below the source, levels joined by a backslash;
        /// parentNode is null at the top.
        /// </summary>
        private void ReadFolderStructureAdvance(int kind, PSTRepairCustomTreeNode node, PSTRepairCustomTreeNode parentNode, FolderInfo folderInfo, string destDirectory, string sourcePath, string folderPath, object reserved, string sourceFile)
        {
            // Kinds 8 and 9 make one Unicode PST named after the source and re-enter as kind 0
            // with that file's root folder. For example, C:\mail\old.pst gives the name "old",
            // used both as the file name in destDirectory and as the store's display name.
            if (kind == 8 || kind == 9)
            {
                string name = sourcePath.Substring(sourcePath.LastIndexOf('\\') + 1);
                // The extension is cut at the last dot, so "a.b.pst" becomes "a.b"; a name without
                // a dot is kept whole.
                name = name.Substring(0, name.LastIndexOf('.') == -1 ? name.Length : name.LastIndexOf('.'));
                pstFilePath = currentPstFilePath = destDirectory + PSTRepairCommonFunctions.FOLDER_SEPERATOR + name + PSTRepairCommonFunctions.FOLDER_EXTENSION;
                pstDisplayName = name;
                currentSourcePath = sourcePath;
                pstStorage = PersonalStorage.Create(pstFilePath, FileFormatVersion.Unicode);
                pstStorage.Store.ChangeDisplayName(name);
                // Passing a null parentNode makes the kind-0 walk take the new root folder as
                // sourceFolder.
                ReadFolderStructureAdvance(0, node, null, pstStorage.RootFolder, destDirectory, sourcePath, folderPath, reserved, sourceFile);
                pstStorage.Dispose();
                return;
            }
            if (parentNode == null)
            {
                // At the top call, folderInfo becomes the base that GetPstFolder resolves paths
                // from. sourceSplitCount records the split count at that moment, so GetPstFolder
                // can tell whether a split has happened since.
                sourceFolder = folderInfo;
                sourceSplitCount = splitFileCount;
            }
            foreach (PSTRepairCustomTreeNode child in node.Nodes)
            {
                // A stop is checked before each folder, and again before each item below.
                if (stopRequested)
                    break;
                // An unchecked folder is skipped together with its whole subtree, so checked
                // folders below it are not saved.
                if (!child.Checked)
                    continue;
                string name = GetNodeFolderName(child);
                // Paths are built from the source's top: folderPath "Inbox" and name "Work" give
                // "Inbox\Work".
                string childPath = folderPath.Length == 0 ? name : folderPath + "\\" + name;
                DisplayStatus("Saving : " + childPath + "\r\n");
                FolderInfo childFolder = null;
                // Only the last level of a new folder gets the container class; ImageIndex 2 marks
                // a calendar, so it is made as IPF.Appointment.
                if (kind == 0)
                    childFolder = GetPstFolder(childPath, child.ImageIndex == 2 ? "IPF.Appointment" : null);
                // Kind 10 makes the folder in the mailbox (levels joined by "/"), under the source's
                // name; contact folders are not made there.
                ExchangeFolderInfo exchangeFolder = null;
                if (kind == 10)
                    CreateMailboxFolder(childPath.LastIndexOf('\\'), folderPath, ref exchangeFolder, childPath.Replace('\\', '/'), null, sourceFileName, false, true, true, true, true, true, child.ImageIndex);
                // Kinds 1 to 7 but 3 mirror the tree as directories.
                string childDirectory = kind == 3 || kind > 7 ? destDirectory : PSTRepairItemWriter.UniqueFileName(destDirectory, name, "");
                // For kind 0 a unique name is still worked out but no directory is made; the name
                // is only passed down the recursion.
                if (kind != 0 && childDirectory != destDirectory)
                    Directory.CreateDirectory(childDirectory);
                // Kinds 1 and 4 collect the whole folder's text here and write it as one file
                // after the item loop.
                List<string> folderLines = new List<string>();
                foreach (_64Bit_DescriptorItem item in GetNodeItems(child))
                {
                    // For kind 10, when the mailbox folder could not be had, all items of this
                    // folder are skipped, but its subfolders are still walked.
                    if (stopRequested || (kind == 10 && exchangeFolder == null))
                        break;
                    // A failing item is logged and flagged, and the walk goes on with the next
                    // item.
                    try
                    {
                        PSTRepairReader pstObj = objFormController._PstObj;
                        PSTRepairEmailItemsReader email = new PSTRepairEmailItemsReader(ref pstObj, item);
                        string subject = email.GetEmailSubject();
                        PSTRepairTreeItem.PSTRepairItemType type = PSTRepairMessageItems.GetItemType(PSTRepairReader.GetString(email.Properties, 0x001A));
                        if (kind == 10)
                        {
                            // In the mailbox, appointments are created as calendar items, contacts
                            // are left out, and every other type is appended as a message.
                            if (type == PSTRepairTreeItem.PSTRepairItemType.Appointment)
                                Client.CreateAppointment(ConvertToEWSAppointment(new PSTRepairAppointmentReader(ref pstObj, item)), exchangeFolder.Uri);
                            else if (type != PSTRepairTreeItem.PSTRepairItemType.Contact)
                                Client.AppendMessage(exchangeFolder.Uri, ConvertToMessage(email));
                        }
                        else if (kind == 1 || kind == 5)
                        {
                            // Kinds 1 and 5 build the same header-and-body text: kind 5 writes it
                            // as one PDF per item, and kind 1 adds it to the folder's PDF.
                            List<string> lines = PSTRepairItemWriter.GetHeader(email);
                            lines.Add("");
                            lines.AddRange(PSTRepairItemWriter.GetLines(PSTRepairItemWriter.GetBodyText(email)));
                            lines.Add("");
                            if (kind == 5)
                                PSTRepairItemWriter.WritePdf(PSTRepairItemWriter.UniqueFileName(childDirectory, subject, ".pdf"), lines);
                            else
                                folderLines.AddRange(lines);
                        }
                        else if (kind == 2 || kind == 3)
                            ConvertEmailItems(email, PSTRepairItemWriter.UniqueFileName(childDirectory, subject, ".msg"));
                        else if (kind == 4)
                        {
                            folderLines.Add(">" + subject);
                            folderLines.AddRange(PSTRepairItemWriter.GetLines(PSTRepairItemWriter.GetBodyText(email)));
                        }
                        else if (kind == 6)
                            File.WriteAllLines(PSTRepairItemWriter.UniqueFileName(childDirectory, subject, ".prpf"), PSTRepairItemWriter.GetPropertyLines(email.Properties));
                        else if (kind == 7)
                        {
                            // The body is taken from HTML first, then RTF, then the plain text
                            // HTML-encoded inside pre. The header lines are encoded and put before
                            // it.
                            string html = email.GetHTMLBody() ?? email.GetRTFBody();
                            html = html ?? "<pre>" + WebUtility.HtmlEncode(email.GetTextBody()) + "</pre>";
                            File.WriteAllText(PSTRepairItemWriter.UniqueFileName(childDirectory, subject, ".html"), "<pre>" + WebUtility.HtmlEncode(string.Join("\r\n", PSTRepairItemWriter.GetHeader(email))) + "</pre>\r\n" + html);
                        }
                        else if (kind == 0)
                        {
                            // With splitting on, CheckPstSize gets childFolder by ref before every
                            // item, so it can move the writing into a new file's folder.
                            if (chkSplitPst.Checked)
                                CheckPstSize(ref childFolder, child.FullPath, childPath, child.ImageIndex);
                            // Contacts are added as MAPI contact items made by
                            // ConvertContactItems; every other type goes through the temporary
                            // .msg in ConvertToMessage.
                            if (type == PSTRepairTreeItem.PSTRepairItemType.Contact)
                                childFolder.AddMapiMessageItem(ConvertContactItems(new PSTRepairContactReader(ref pstObj, item)));
                            else
                                childFolder.AddMessage(ConvertToMessage(email));
                        }
                    }
                    catch (Exception e)
                    {
                        // The entry names the item's offset, the folder path and the source file,
                        // so a skipped item can be found again.
                        LogWrite("Item " + item.offsetItemIdentifier + " of " + childPath + " in " + sourcePath + " was not saved: " + e.Message);
                        itemsFailed = true;
                    }
                }
                // A folder with no collected lines produces no PDF or .fasta file.
                if (kind == 1 && folderLines.Count > 0)
                    PSTRepairItemWriter.WritePdf(PSTRepairItemWriter.UniqueFileName(childDirectory, name, ".pdf"), folderLines);
                if (kind == 4 && folderLines.Count > 0)
                    File.WriteAllLines(PSTRepairItemWriter.UniqueFileName(childDirectory, name, ".fasta"), folderLines);
                // The child becomes the node and this node its parent, so the top-only set-up is
                // not repeated. For kind 0, GetPstFolder still resolves every level from the
                // source's folder.
                ReadFolderStructureAdvance(kind, child, node, childFolder, childDirectory, sourcePath, childPath, reserved, sourceFile);
            }
        }

        /// <summary>
        /// The folder at path below the source's folder in the PST being written, made where it is
        /// missing. After a split the source's folder is the one the new file was given.
        /// </summary>
        private FolderInfo GetPstFolder(string path, string containerClass)
        {
            // Once splitFileCount has moved past the value recorded for this source, the folder
            // held in splitSourceFolder is used as the base.
            FolderInfo folder = splitFileCount != sourceSplitCount ? splitSourceFolder : sourceFolder;
            string[] names = path.Split('\\');
            for (int level = 0; level < names.Length; level++)
                folder = folder.GetSubFolder(names[level]) ?? folder.AddSubFolder(names[level], level == names.Length - 1 ? containerClass : null);
            return folder;
        }

        /// <summary>
        /// The email as a message, made by ConvertEmailItems through a temporary .msg file.
        /// </summary>
        private MapiMessage ConvertToMessage(PSTRepairEmailItemsReader email)
        {
            // A fresh GUID gives every call its own file name in the temp folder, so calls cannot
            // clash.
            string messageFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".msg");
            ConvertEmailItems(email, messageFile);
            try
            {
                return MapiMessage.Load(messageFile);
            }
            finally
            {
                // The temporary file is deleted after loading, also when Load throws.
                File.Delete(messageFile);
            }
        }

        /// <summary>
        /// The folder's name: the node's text without the item count the tree builder added.
        /// </summary>
        private static string GetNodeFolderName(PSTRepairCustomTreeNode node)
        {
            // Strips the count from text such as "Inbox : 12 Items" to give "Inbox". This happens
            // only when the item has messages and the text ends with " Items".
            if (node.treeItem != null && node.treeItem.MessageCount > 0 && node.Text.EndsWith(" Items"))
                return node.Text.Substring(0, node.Text.LastIndexOf(" : "));
            return node.Text;
        }

        /// <summary>
        /// The items of a folder of the tree: those of its node, or those found by their data.
        /// </summary>
        private List<_64Bit_DescriptorItem> GetNodeItems(PSTRepairCustomTreeNode node)
        {
            if (node.treeItem == null)
                return new List<_64Bit_DescriptorItem>();
            PSTRepairReader pstObj = objFormController._PstObj;
            PSTRepairMessageItems items = new PSTRepairMessageItems(ref pstObj, node.treeItem);
            // Identifier 0 marks a folder of items gathered from their data; it is read from
            // LostEmailIdentifiers rather than from a folder identifier.
            if (node.treeItem.Identifier == 0)
                items.ReadEmailItems(node.treeItem.LostEmailIdentifiers);
            else
                items.ReadEmailItems((int)node.treeItem.Identifier);
            return items.EmailItems;
        }

        #endregion

        #region Office 365

        /// <summary>
        /// Signs in, connects to the mailbox of the address given and copies every source's checked
        /// folders into it, under the source file's name.
        /// </summary>
        private void ExportToOffice365()
        {
            try
            {
                // Wait blocks the worker until sign-in ends. A failure arrives wrapped in an
                // AggregateException, which is why the catch shows GetBaseException.
                pca.AcquireTokenInteractive(new[] { "https://outlook.office.com/EWS.AccessAsUser.All" }).ExecuteAsync().Wait();
                ConnectToExchangeOnline();
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    // Each source is loaded again before its walk, which makes it the controller's
                    // current file and shows its tree, so its items are read from the right PST.
                    LoadSourceFile(sourceFiles[i]);
                    if (stopRequested)
                        break;
                    // The file name after the last backslash is kept in sourceFileName, which the
                    // folder creation uses as the source's name in the mailbox.
                    sourceFileName = sourceFiles[i].Substring(sourceFiles[i].LastIndexOf('\\') + 1);
                    ReadFolderStructureAdvance(10, objFormController._PstObj.PstTree, null, null, "", sourceFiles[i], "", null, sourceFiles[i]);
                }
                string message = stopRequested ? Resources.MergeMBOXProceStop : Resources.MergeMBOXProceCompl;
                TopMostMessageBox.Show(message + Resources.msgSavedInMerge + txtEmail.Text.Trim(), messageCaption);
                // The extra notice appears when at least one item in any source was logged as not
                // saved.
                if (itemsFailed)
                    TopMostMessageBox.Show(Resources.FinalMiniDump, messageCaption);
            }
            catch (Exception e)
            {
                TopMostMessageBox.Show("Office 365 sign-in failed: " + e.GetBaseException().Message, messageCaption);
            }
        }

        #endregion

        #region Scan

        /// <summary>
        /// Makes the file the current one and shows its tree: a new file is scanned and added to
        /// the loaded files, a loaded one is brought back.
        /// </summary>
        private void LoadSourceFile(string path)
        {
            PSTRepairCustomTreeNode tree;
            // Paths are compared as exact strings, so the same file given with different letter
            // case is scanned a second time.
            if (sourceFiles.Contains(path))
            {
                ReopenInTree(path);
                tree = objFormController._PstObj.PstTree;
            }
            else
            {
                DisplayStatus("Reading " + path + "\r\n");
                tree = objFormController._AddPSTFile(path);
                // A null tree means the file could not be read; it is then neither listed nor
                // shown, and the current tree stays as it was.
                if (tree == null)
                {
                    TopMostMessageBox.Show(path + " is not a PST file that can be read.", messageCaption);
                    return;
                }
                sourceFiles.Add(path);
                // The list is changed through OnWindow because ExportToOffice365 calls this method
                // from the worker thread.
                OnWindow(() => lstFiles.Items.Add(path));
            }
            ShowTree(tree);
        }

        private void ShowTree(PSTRepairCustomTreeNode tree)
        {
            OnWindow(() =>
            {
                // Clearing first means only one file's tree is shown at a time; a null tree leaves
                // the view empty.
                treeFolders.Nodes.Clear();
                if (tree != null)
                    treeFolders.Nodes.Add(tree);
            });
        }

        /// <summary>
        /// Runs the action on the window's thread, from a save's worker thread too.
        /// </summary>
        private void OnWindow(Action action)
        {
            // Invoke waits until the window's thread has run the action, so the worker pauses for
            // each update.
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        /// <summary>
        /// The save routines take a path apart at backslashes; a path from this machine's dialogs is
        /// given to them in that form.
        /// </summary>
        private static string ToWindowsPath(string path)
        {
            // For example, "C:/mail/a.pst" becomes "C:\mail\a.pst".
            return path.Replace('/', '\\');
        }

        #endregion

        #region Status and progress

        public void DisplayStatus(string status)
        {
            // The text is appended as given; callers end it with "\r\n" themselves.
            OnWindow(() => txtStatus.AppendText(status));
        }

        /// <summary>
        /// Appends a line to the log file beside the output.
        /// </summary>
        public void LogWrite(string message)
        {
            try
            {
                string destination = txtDestination.Text.Trim();
                // An existing directory holds the log itself; for a file path its directory is
                // used, so "D:\out\all.pst" logs to "D:\out\PSTRepairWizard.log".
                string folder = Directory.Exists(destination) ? destination : Path.GetDirectoryName(destination);
                // Each line starts with the local time in the sortable "s" pattern.
                File.AppendAllText(Path.Combine(folder, "PSTRepairWizard.log"), DateTime.Now.ToString("s") + " " + message + Environment.NewLine);
            }
            catch { }
        }

        private void LoadProcess()
        {
            SetProcessRunning(true);
        }

        private void UnLoadProcess()
        {
            SetProcessRunning(false);
        }

        /// <summary>
        /// While a save runs, only Stop can be used.
        /// </summary>
        private void SetProcessRunning(bool running)
        {
            OnWindow(() =>
            {
                // Every control in the save group follows the running state. Stop is set last, so
                // it ends correct even if it sits in that group.
                foreach (Control control in grpSave.Controls)
                    control.Enabled = !running;
                btnAddFiles.Enabled = lstFiles.Enabled = treeFolders.Enabled = grpOffice365.Enabled = !running;
                btnStop.Enabled = running;
            });
        }

        /// <summary>
        /// Gives back the memory the finished sources held.
        /// </summary>
        private void ReleaseMemory()
        {
            GC.Collect();
            // Waiting for pending finalizers lets objects freed by the collection finish their
            // clean-up before the method returns.
            GC.WaitForPendingFinalizers();
        }

        private void changeArchiveState(int state)
        {
            archiveState = state;
        }

        #endregion
    }
}
