/*
 * Exports every file listed in sourceFiles, one after another, into folders under the path typed
 * in txtDestination, then reports the outcome and opens that path. Nine handlers share one shape:
 * load the source, stop if stopRequested is set, work out a destination folder, and call
 * ReadFolderStructureAdvance with a fixed integer that differs per handler. They share the form's
 * state: sourceFiles, stopRequested, itemsFailed, objFormController, txtDestination,
 * chkAllInOneFolder and, in one handler, emailSourceFileName. One handler also packs each source's
 * output folder into a tar.gz archive and deletes that folder once the archive is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Timers;

namespace PSTRepairWizard
{
    public partial class MainWindow : Form
    {
        #region Save each source in another format
        /// <summary>
        /// Exports each selected source in sourceFiles in list order with export kind 2, then
        /// reports the result once and opens the output root. A source that throws is logged and
        /// skipped by the inner catch, which sets the flag for the closing note, and the loop goes
        /// on with the next one. An error in the reporting part is swallowed by the outer catch, so
        /// no message is shown.
        /// </summary>
        private void OnClickExportFolderStructure_MO()
        {
            try
            {
                // Sources are handled in list order. An empty sourceFiles skips the loop entirely,
                // yet the completion message is still shown and the output folder is still opened.
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        // LoadSourceFile runs first. The tree passed to ReadFolderStructureAdvance
                        // below is read from objFormController only after this call returns.
                        LoadSourceFile(sourceFiles[i]);
                        // stopRequested is tested only here, right after loading. A stop raised
                        // while a source is being exported lets that export run on, and the loop
                        // then breaks after loading the next source, which is not exported.
                        if (stopRequested == true)
                        {
                            break;
                        }

                        string PSTFileName = string.Empty;
                        // Only a backslash is treated as a separator. For example, "C:\in\a.pst"
                        // gives "a.pst", while a path with no backslash leaves PSTFileName empty.
                        // The unchecked branch then targets txtDestination.Text plus a trailing
                        // "\".
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        // When checked, every source writes into the same root folder, so output
                        // from several sources with matching folder names ends up side by side
                        // there. When unchecked, each source gets a subfolder named after its
                        // file, extension included. For example, "C:\in\a.pst" goes to
                        // "<output>\a.pst".
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            // CreateDirectory also builds any missing parent folders and does
                            // nothing if the folder already exists, so a second source with the
                            // same file name reuses that folder.
                            Directory.CreateDirectory(destdirectory);
                        }
                        // The first argument picks the export kind, 2 in this handler, and is the
                        // only argument that differs among the handlers. The source path is passed
                        // both as the sixth and the last argument. The other arguments are the
                        // same constants in every handler.
                        ReadFolderStructureAdvance(2, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        // The log line starts with the full source path. itemsFailed is only ever
                        // set to true in this file, which is what triggers the second message box
                        // after the loop.
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                // The text depends on stopRequested after the loop, not on how the loop ended. For
                // example, if a stop is raised while the last source is exporting, the loop
                // finishes normally but the stopped text is still chosen.
                string strMessage;
                if (stopRequested == true)
                {
                    strMessage = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage = Resources.MergeMBOXProceCompl;
                }
                // The message shows the trimmed output path, while the folder opened below uses
                // the text untrimmed.
                strMessage += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                // The folder to open is read from the text box before ReleaseMemory and the modal
                // boxes run. Whatever the box holds at this moment is what Explorer is given.
                string openfolder = txtDestination.Text;

                // ReleaseMemory runs before any message box, so cleanup is done while the user
                // reads the result.
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage, messageCaption);
                // The second message appears only when itemsFailed is true,
                // after the first box has been closed.
                if (itemsFailed == true)
                {
                    strMessage = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage, messageCaption);
                }

                // The folder is opened only if it exists. An empty or mistyped destination
                // therefore ends the method silently after the messages.
                if (Directory.Exists(openfolder) == true)
                {
                    // Starts the program named by Resources.WINEXPLORER with the output folder as
                    // its argument. Any failure to start it falls into the outer empty catch.
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
                }
            }
            catch 
            {
            }
        }
        /// <summary>
        /// Runs the same load, stop-check, destination and report flow as the handler above, with
        /// export kind 1. It honours chkAllInOneFolder for choosing between the shared root and a
        /// per-source subfolder.
        /// </summary>
        private void OnClickExportPDFAllInOne_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        // Loading precedes the stop test, so a stop already set before the click
                        // still loads the first source once before breaking.
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                            break;

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            Directory.CreateDirectory(destdirectory);
                        }
                        // Export kind 1. Apart from this value and the message variable name, the
                        // body matches the kind-2 handler.
                        ReadFolderStructureAdvance(1, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        // A failure here is logged and skipped, and the loop moves on to the next
                        // source.
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                // The message shows the trimmed destination, while openfolder below keeps
                // surrounding spaces, as in the first handler.
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);

                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }
                if (Directory.Exists(openfolder) == true)
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
            }
            catch { }
        }
        /// <summary>
        /// Runs the shared flow with export kind 5, honouring chkAllInOneFolder for the output
        /// location.
        /// </summary>
        private void OnClickExportEmailPDF_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                        {
                            break;
                        }

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            Directory.CreateDirectory(destdirectory);
                        }
                        // Kind 5 is the only difference from the kind-1 handler.
                        ReadFolderStructureAdvance(5, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        // Logging and setting itemsFailed let the remaining sources still run.
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);
                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }

                if (Directory.Exists(openfolder) == true)
                {
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
                }
            }
            catch 
            { }
        }

        /// <summary>
        /// Runs the shared flow with export kind 6, honouring chkAllInOneFolder.
        /// </summary>
        private void OnClickExportPRPFFile_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                        {
                            break;
                        }

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            Directory.CreateDirectory(destdirectory);
                        }
                        // Kind 6 selects this handler's output. The surrounding steps are
                        // identical to the other handlers.
                        ReadFolderStructureAdvance(6, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                // The stopped or completed text is chosen from stopRequested alone, so a run with
                // failed sources still reports completion, followed by the second box.
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);

                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }
                if (Directory.Exists(openfolder) == true)
                {
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs the shared flow with export kind 7, honouring chkAllInOneFolder.
        /// </summary>
        private void OnClickExportHtml_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        LoadSourceFile(sourceFiles[i]);
                        // Breaking here skips the rest of the list, but the report, ReleaseMemory
                        // and folder opening below still run.
                        if (stopRequested == true)
                            break;

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            Directory.CreateDirectory(destdirectory);
                        }
                        // Kind 7 is passed. Each source's tree is read fresh from
                        // objFormController after its own load.
                        ReadFolderStructureAdvance(7, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);
                // When any source failed, the second box is shown after the first one is closed,
                // because both boxes are modal.
                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }
              
                if (Directory.Exists(openfolder) == true)
                {
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs the shared flow with export kind 8, honouring chkAllInOneFolder.
        /// </summary>
        private void OnClickExportPSTFile_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                            break;

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            Directory.CreateDirectory(destdirectory);
                        }

                        // Kind 8 is passed. The destination has already been created when the
                        // checkbox is unchecked. When it is checked, the root folder is used as
                        // typed, with no CreateDirectory call.
                        ReadFolderStructureAdvance(8, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);
                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }
                // Without braces, only the Process.Start call depends on the existence check.
                if (Directory.Exists(openfolder) == true)
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
            }
            catch { }
        }

        /// <summary>
        /// Runs the shared flow with export kind 4, honouring chkAllInOneFolder.
        /// </summary>
        private void OnClickExportFasta_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                            break;

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }

                        string destdirectory = string.Empty;
                        if (chkAllInOneFolder.Checked == true)
                            destdirectory = txtDestination.Text;
                        else
                        {
                            destdirectory = txtDestination.Text + @"\" + PSTFileName;
                            Directory.CreateDirectory(destdirectory);
                        }

                        // Kind 4 is passed. All other arguments match the other handlers.
                        ReadFolderStructureAdvance(4, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);
                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }

                if (Directory.Exists(openfolder) == true)
                {
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
                }
            }
            catch { }
        }

        /// <summary>
        /// Exports with kind 9 into a per-source subfolder, packs that subfolder into a UStar
        /// tar.gz in the output root, and removes the subfolder only once the archive has been
        /// written. chkAllInOneFolder is not consulted, because each source needs its own folder to
        /// pack and delete.
        /// </summary>
        private void OnClickExportPST_TAR_File_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                            break;

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                        }
                        string destdirectory = string.Empty;

                        // The subfolder is always used here. For example, "C:\in\inbox.pst" is
                        // exported into "<output>\inbox.pst" and later packed from there.
                        destdirectory = txtDestination.Text + @"\" + PSTFileName;
                        Directory.CreateDirectory(destdirectory);

                        // The archive step below runs only after this returns without throwing. If
                        // it throws, the outer per-source catch logs the source and no archive is
                        // attempted.
                        ReadFolderStructureAdvance(9, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);

                        // This inner catch is empty, so any exception during archiving is
                        // swallowed. It is not logged, does not set itemsFailed, and leaves the
                        // exported subfolder in place.
                        try
                        {
                            // Called before the archive is built and again below only once the
                            // archive has been written, so the tracker moves to its second state
                            // only for a source whose archive exists.
                            changeArchiveState(-1);
                            Chilkat.Tar tar = new Chilkat.Tar();
                            // If UnlockComponent returns false, every archive step is skipped and
                            // the exported subfolder stays on disk without any message.
                            bool success = tar.UnlockComponent(Resources.SAMPLE_LICENSE_KEY);
                            if (success == true)
                            {
                                tar.WriteFormat = Resources.UStar;
                                // AddDirRoot queues the whole subfolder as the archive's root. A
                                // false result skips writing and leaves the folder in place.
                                success = tar.AddDirRoot(destdirectory);
                                if (success == true)
                                {
                                    // This strips the last extension before naming the archive.
                                    // For example, "inbox.pst" becomes "inbox_CONVERTED.tar.gz",
                                    // and a name with no dot is kept whole. "a.b.pst" keeps
                                    // "a.b".
                                    int indexOfDot = PSTFileName.LastIndexOf('.');
                                    if (indexOfDot != -1)
                                        PSTFileName = PSTFileName.Remove(indexOfDot, PSTFileName.Length - indexOfDot);
                                    // The archive goes into the root output folder, not into
                                    // destdirectory. That keeps it out of the folder being packed
                                    // and out of the folder deleted below.
                                    string tarFilePath = txtDestination.Text + @"\" + PSTFileName + "_CONVERTED.tar.gz";
                                    // WriteTarGz's result decides the cleanup. The folder is
                                    // deleted only when the archive was written.
                                    success = tar.WriteTarGz(tarFilePath);
                                    if (success == true)
                                    {
                                        changeArchiveState(-2);
                                        // The recursive delete removes the subfolder and
                                        // everything exported into it. An exception here is caught
                                        // by the empty inner catch above.
                                        Directory.Delete(destdirectory, true);
                                    }
                                }
                            }
                        }
                        catch {}
                    }
                    catch (Exception ex)
                    {
                        // Reached only for errors raised before the inner try, while loading,
                        // creating the folder or exporting, and never for archiving errors.
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                // The report ignores whether any archive was actually produced. Only stopRequested
                // and itemsFailed shape the messages.
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);
                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }
                if (Directory.Exists(openfolder) == true)
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
            }
            catch { }
        }

        /// <summary>
        /// Same flow with export kind 3. The output folder always comes from the source's file
        /// name, and the file name is also stored in emailSourceFileName before
        /// conversion.
        /// </summary>
        private void OnClickExportEmail_MO()
        {
            try
            {
                for (int i = 0; i < sourceFiles.Count; i++)
                {
                    try
                    {
                        // Loading before the stop test follows the same order as every other
                        // handler.
                        LoadSourceFile(sourceFiles[i]);
                        if (stopRequested == true)
                            break;

                        string PSTFileName = string.Empty;
                        int indexOfSlash = sourceFiles[i].LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            PSTFileName = sourceFiles[i].Substring(indexOfSlash + 1);
                            // emailSourceFileName is updated only when the path
                            // contains a backslash. Otherwise it keeps the value from the previous
                            // source or earlier code.
                            emailSourceFileName = PSTFileName;
                        }
                        string destdirectory = string.Empty;

                        destdirectory = txtDestination.Text + @"\" + PSTFileName;
                        Directory.CreateDirectory(destdirectory);

                        // Kind 3 is passed. emailSourceFileName has already been set above for
                        // paths containing a backslash, before this call.
                        ReadFolderStructureAdvance(3, objFormController._PstObj.PstTree, null, null, destdirectory, sourceFiles[i], "", null, sourceFiles[i]);
                    }
                    catch (Exception ex)
                    {
                        // Failure handling matches the other handlers: the source is logged and
                        // skipped, and itemsFailed is set.
                        LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
                        itemsFailed = true;
                    }
                }
                string strMessage1;
                if (stopRequested == true)
                {
                    strMessage1 = Resources.MergeMBOXProceStop;
                }
                else
                {
                    strMessage1 = Resources.MergeMBOXProceCompl;
                }
                // The stop or completion text and the saved-in suffix are built as in every other
                // handler.
                strMessage1 += Resources.msgSavedInMerge + txtDestination.Text.Trim();

                string openfolder = txtDestination.Text;
                ReleaseMemory();
                TopMostMessageBox.Show(strMessage1, messageCaption);
                if (itemsFailed == true)
                {
                    strMessage1 = Resources.FinalMiniDump;
                    TopMostMessageBox.Show(strMessage1, messageCaption);
                }

                // As elsewhere, the folder is opened only if it exists, and any error in this
                // section is swallowed by the empty catch below.
                if (Directory.Exists(openfolder) == true)
                {
                    System.Diagnostics.Process.Start(Resources.WINEXPLORER, openfolder);
                }
            }
            catch 
            { 
            }
        }
        #endregion Save each source in another format
    }
}
