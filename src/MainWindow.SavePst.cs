/*
 * Writes the loaded source files into new PST stores and turns reader items into library mail and
 * contact objects. SaveAsPst either creates one store before its loop, with each source as a
 * top-level subfolder of its root, or, with one PST per source, creates a store per source under a
 * free, numbered name. It then walks each source's tree with ReadFolderStructureAdvance into the
 * target folder. CheckPstSize measures the file on disk before an item is added; past the chosen
 * limit it closes the store, opens a numbered continuation file, rebuilds the current folder path
 * there and returns that folder through its ref parameter. The methods share state through fields:
 * pstStorage, pstFilePath, currentPstFilePath, pstDisplayName, currentSourcePath and
 * splitFileCount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using Microsoft.Win32;
using CheckBox = System.Windows.Forms.CheckBox;
using DialogResult = System.Windows.Forms.DialogResult;
using Form = System.Windows.Forms.Form;
using Label = System.Windows.Forms.Label;
using Menu = System.Windows.Forms.Menu;
using MessageBox = System.Windows.Forms.MessageBox;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using TextBox = System.Windows.Forms.TextBox;

namespace PSTRepairWizard
{
	public partial class MainWindow : Form
	{
		/// <summary>
		/// Returns nothing. Per-source failures are logged and skipped. An exception outside the
		/// loop's own catch ends in UnLoadProcess alone, with no message shown.
		/// </summary>
		void SaveAsPst()
		{
			try
			{
				// Single-output mode: one store is created before the loop, and every source later
				// becomes a subfolder of its root.
				if(!chkPstPerSource.Checked){
					pstFilePath=txtDestination.Text;
					string filepath=string.Empty;
					if(chkDestinationFolder.Checked){
						// The store is named after the first source with its last four characters
						// dropped. For example, "C:\mail\Inbox.pst" gives "Inbox.pst" after the
						// last backslash, then "Inbox". With no backslash, filepath stays empty.
						int ind=sourceFiles[0].LastIndexOf('\\');
						if(ind != -1)
						{
							filepath=sourceFiles[0].Substring(ind+1);
							filepath=filepath.Substring(0,filepath.Length-4);
						}
						if(!System.IO.Directory.Exists(txtDestination.Text.Trim()))
						{
							Directory.CreateDirectory(txtDestination.Text.Trim());
						}
						// currentPstFilePath (the file whose size is checked) and
						// pstDisplayName (the display-name base) must be set
						// before any item is written, because CheckPstSize reads both.
						pstFilePath=txtDestination.Text.Trim()+PSTRepairCommonFunctions.FOLDER_SEPERATOR+filepath+PSTRepairCommonFunctions.FOLDER_EXTENSION;
						dlgSavePst.FileName=filepath +PSTRepairCommonFunctions.FOLDER_EXTENSION;
						currentPstFilePath=pstFilePath;
						pstDisplayName=dlgSavePst.FileName;
						
						// Creates the store in Unicode format and sets its root display name to
						// the file name.
						pstStorage=Aspose.Email.Storage.Pst.PersonalStorage.Create(pstFilePath,FileFormatVersion.Unicode);
					    pstStorage.Store.ChangeDisplayName(pstDisplayName);
					}
					else
					{
						// The store path is the destination text, trimmed only in the Create call.
						// The display name comes from the save dialog's FileName.
						currentPstFilePath=pstFilePath;
						pstDisplayName=dlgSavePst.FileName;
						pstStorage=Aspose.Email.Storage.Pst.PersonalStorage.Create(txtDestination.Text.Trim(),FileFormatVersion.Unicode);
					    pstStorage.Store.ChangeDisplayName(pstDisplayName);
					}
				}
				// Each source has its own catch, so a failing source is logged and skipped, and the
				// remaining sources are still processed.
				for (int i=0;i< sourceFiles.Count;i++)
				{
					try
						{	
							LogWrite(sourceFiles[i]);
							LoadSourceFile(sourceFiles[i]);

								// The stop flag is checked after a source is loaded and before it
								// is written. Breaking skips every remaining source and falls
								// through to dispose and report.
								if(stopRequested)
								{
									break;
								}
								string filepath=string.Empty;
								
								// Same name derivation as above, per source: the text after the
								// last backslash minus four characters.
								int ind=sourceFiles[i].LastIndexOf('\\');
								if(ind !=-1)
								{
									filepath=sourceFiles[i].Substring(ind+1);
									filepath=filepath.Substring(0,filepath.Length-4);
								}
								FolderInfo folderInfo_write=null;
								// Per-source mode: the previous source's store is disposed before
								// the next is created, so one store is open at a time.
								if (chkPstPerSource.Checked)
								{
									if(pstStorage !=null)
									pstStorage.Dispose();
									string sourcePstPath=string.Empty;
									if(chkDestinationFolder.Checked)
									{
										if(!System.IO.Directory.Exists(txtDestination.Text.Trim()))
										{
											Directory.CreateDirectory(txtDestination.Text.Trim());
									    }
										sourcePstPath=txtDestination.Text.Trim()+PSTRepairCommonFunctions.FOLDER_SEPERATOR+filepath+PSTRepairCommonFunctions.FOLDER_EXTENSION;
										//To avoid the file overwrite
										if (System.IO.File.Exists(sourcePstPath))
						    			{
											// Tries name_1 through name_99 and stops at the first
											// free path. If all are taken, the loop ends with the
											// _99 path and that is passed to Create.
											int fileCount = 1;
											while (fileCount < 100)
											{
												sourcePstPath=txtDestination.Text.Trim()+PSTRepairCommonFunctions.FOLDER_SEPERATOR+filepath+PSTRepairCommonFunctions.UNDERSCORE+fileCount.ToString()+PSTRepairCommonFunctions.FOLDER_EXTENSION;
								        		if (!System.IO.File.Exists(sourcePstPath))
								            		break;
											    fileCount++;
											}
						    			}
										string filename=filepath+PSTRepairCommonFunctions.FOLDER_EXTENSION;
										pstFilePath=sourcePstPath;
										currentPstFilePath=pstFilePath;
										pstDisplayName=filename;		    
										pstStorage=Aspose.Email.Storage.Pst.PersonalStorage.Create(sourcePstPath.Trim(),FileFormatVersion.Unicode);	
									    pstStorage.Store.ChangeDisplayName(filename);
									}
									else
									{
										// The per-source file sits beside the chosen output file.
										// For example, destination "D:\out\all.pst" and source
										// "Inbox" with counter 0 give "D:\out\all" + UNDERSCORE +
										// "Inbox_0" + FOLDER_EXTENSION.
										string numberedPstPath=txtDestination.Text.Substring(0,txtDestination.Text.Length-4);
										numberedPstPath=numberedPstPath+PSTRepairCommonFunctions.UNDERSCORE+filepath+PSTRepairCommonFunctions.FOLDER_EXTENSION;
										//To avoid the file overwrite
										int fileCount = 0;
										string sourceName=filepath;
										// Here the counter starts at 0, so even the first file
										// carries "_0". If all 100 names exist, the _99 path is
										// used.
										while (fileCount < 100)
										{
											numberedPstPath=txtDestination.Text.Substring(0,txtDestination.Text.Length-4);
											// Each attempt puts its own counter after the source
											// name: "a_0", then "a_1", and so on. The name found is
											// later used for the display name.
											filepath=sourceName+PSTRepairCommonFunctions.UNDERSCORE + fileCount.ToString();
											numberedPstPath=numberedPstPath+PSTRepairCommonFunctions.UNDERSCORE+filepath+PSTRepairCommonFunctions.FOLDER_EXTENSION;
							        		if (!System.IO.File.Exists(numberedPstPath))
							            		break;
										    fileCount++;
										}
										// The display name is the dialog's FileName, an underscore
										// and the numbered source name chosen by the loop.
										string filename=dlgSavePst.FileName+PSTRepairCommonFunctions.UNDERSCORE+filepath;
										pstFilePath=numberedPstPath;
										currentPstFilePath=pstFilePath;
										pstDisplayName=filename;		    
										pstStorage=Aspose.Email.Storage.Pst.PersonalStorage.Create(numberedPstPath.Trim(),FileFormatVersion.Unicode);	
									    pstStorage.Store.ChangeDisplayName(filename);
									}
									// In per-source mode, items go straight into the root of the
									// source's own store, with no extra top-level folder.
									folderInfo_write=pstStorage.RootFolder;
									
								}else
								{
									// In a shared store, each source gets a top-level folder named
									// after it. If adding it throws, the loop index is appended,
									// so a second "Inbox" at i=1 becomes "Inbox_1". A second
									// failure is not caught here and reaches the per-source catch.
									try{
										folderInfo_write=pstStorage.RootFolder.AddSubFolder(filepath);
									}catch(Exception ex)
									{
										filepath=filepath+PSTRepairCommonFunctions.UNDERSCORE+i.ToString();
										folderInfo_write=pstStorage.RootFolder.AddSubFolder(filepath);
									}
								}

                       // CheckPstSize reads this to name the top-level folder of a split file.
                       currentSourcePath=sourceFiles[i];

                       // The tree is taken from objFormController._PstObj, so this relies on
                       // LoadSourceFile having made this source the current file.
                       ReadFolderStructureAdvance(0,objFormController._PstObj.PstTree,null,folderInfo_write,"",sourceFiles[i],"",null,sourceFiles[i]);
						}	
						catch(Exception ex)
						{
							// Marks the run as partly failed, which later adds a second message
							// box.
							LogWrite(sourceFiles[i] + " was not saved: " + ex.Message);
							itemsFailed = true;
						}
						
			}
				// Closes whichever store is open last, whether the loop finished, broke on stop or
				// skipped sources.
				if(pstStorage != null)
					pstStorage.Dispose();
				
				string msg;
				// The message text depends on whether the run was stopped.
				if (stopRequested)
					msg = PSTRepairCommonFunctions.MsgFolderCreated;
				else
					msg = PSTRepairCommonFunctions.mboxFolderCreated;
				
				string pstDirectory = txtDestination.Text.Trim();
				// A folder destination is reported with a trailing separator added.
				if(chkDestinationFolder.Checked)
				{
						pstDirectory+=PSTRepairCommonFunctions.FOLDER_SEPERATOR;
				}
				else
				{
					if(chkPstPerSource.Checked || chkSplitPst.Checked)
					{
						// The files are written beside the chosen output file, so the reported path
						// is the folder that holds it, up to and including the last separator.
						pstDirectory = pstDirectory.Substring(0, pstDirectory.LastIndexOfAny(new[] { '\\', '/' }) + 1);
					}
				}
				msg += "\nFolder Path: " + pstDirectory;
				// destinationDirectory is the folder opened in Explorer at the end. Folder mode
				// uses the text as typed; otherwise the text is cut after its last backslash. With
				// no backslash it stays empty, Directory.Exists returns false and nothing opens.
				string destinationDirectory=string.Empty;
				int index=txtDestination.Text.LastIndexOf('\\');
				if(chkDestinationFolder.Checked)
				{
					destinationDirectory=txtDestination.Text;
				}
				else
				{
				if(index!=-1)
				{
					destinationDirectory=txtDestination.Text;
					destinationDirectory=destinationDirectory.Remove(index+1);
				}
				}
				// Runs before the message boxes, so unloading is done by the time the user sees
				// the result.
				UnLoadProcess();
				TopMostMessageBox.Show(msg, messageCaption);
				// The second message appears only when at least one source threw during the loop.
				if (itemsFailed){
					msg=PSTRepairCommonFunctions.MsgRepairCompleteOpennedFolder;
					TopMostMessageBox.Show(msg, messageCaption);
				}
                
				if(Directory.Exists(destinationDirectory))
				{
					System.Diagnostics.Process.Start("explorer",destinationDirectory);
				}
			}
			catch{
				// Reached only for exceptions outside the per-source catch, such as creating the
				// single shared store.
				UnLoadProcess();
			}
		}
	
		
		/// <summary>
		/// Before adding one more item in the created PST, checking its size
		/// </summary>
		/// <param name="folderInfo_Write"></param>
		public void CheckPstSize(ref FolderInfo folderInfo_Write,string strTreePath ,string strCurrentFolder,int iImageIndex)
		{
			try
			{
				// Measures the file currently being written (currentPstFilePath),
				// before the next item is added. That is why every path that creates a store also
				// updates this field.
				long fileSize=new System.IO.FileInfo(currentPstFilePath).Length;
			    // Size limit chosen by splitSizeIndex: 0 gives 2 GiB
			    // (2147483648 = 2^31 bytes), 1 gives 5 GiB, 2 gives 10 GiB and 3 gives 20 GiB. Any
			    // other value keeps the 2 GiB default set here.
			    long filesizeCheck=2147483648;
				if(splitSizeIndex==0)
				{
					filesizeCheck=2147483648;
				}
				else if (splitSizeIndex==1)
				{
					filesizeCheck=5368709120;
				}
				else if(splitSizeIndex==2)
				{
					filesizeCheck=10737418240;
				}
				else if(splitSizeIndex==3)
				{
					filesizeCheck=21474836480;
				}
				// The comparison is strictly greater, so a file exactly at the limit keeps
				// growing. Because the check runs before an item is added, a closed file can pass
				// the limit by what was written since the last check.
				if(fileSize>filesizeCheck)
				{
					// splitFileCount is a field and is not reset here, so numbering continues
					// across later splits.
					pstSplit=true;
					splitFileCount++;
					// The full store is disposed before its successor is created.
					pstStorage.Dispose();
					
					string pstNextFileNamePath = pstFilePath;
					// Drops the last four characters, taken as the extension, and appends the
					// running counter. For example, with base path "D:\out\Inbox" plus a
					// four-character extension and counter 2, the result is "D:\out\Inbox" +
					// UNDERSCORE + "2" + FOLDER_EXTENSION. The base always comes from
					// pstFilePath, not from the previous split file, so
					// suffixes do not stack.
					pstNextFileNamePath=pstNextFileNamePath.Remove(pstNextFileNamePath.Length - 4, 4);
				    pstNextFileNamePath=pstNextFileNamePath+PSTRepairCommonFunctions.UNDERSCORE + splitFileCount.ToString() + PSTRepairCommonFunctions.FOLDER_EXTENSION;
				    
				    // Moves the measured path to the new file, so the next check sees its size and
				    // not the closed one's.
				    currentPstFilePath=pstNextFileNamePath;
					
					pstStorage=Aspose.Email.Storage.Pst.PersonalStorage.Create(pstNextFileNamePath, FileFormatVersion.Unicode);
				    
				    // The display name follows the same pattern: pstDisplayName, an underscore and
				    // the split counter.
				    string pstFileName = pstDisplayName  + PSTRepairCommonFunctions.UNDERSCORE + splitFileCount.ToString();
				    pstStorage.Store.ChangeDisplayName(pstFileName);
                       string filepath=string.Empty;
                       // Derives the current source's name from currentSourcePath, the same way
                       // SaveAsPst does.
                       int ind=currentSourcePath.LastIndexOf('\\');
                       if(ind !=-1)
                       {
                          filepath=currentSourcePath.Substring(ind+1);
                          filepath=filepath.Substring(0,filepath.Length-4);
                       }
                       try{
                       		// The new file gets a top-level folder named after the current source
                       		// file, mirroring what SaveAsPst does for the first file. The
                       		// folder is remembered in splitSourceFolder.
                       		folderInfo_Write=pstStorage.RootFolder.AddSubFolder(filepath);
                       		splitSourceFolder=folderInfo_Write;
                       	}catch(Exception ex)
                       	{}
                       	// Rebuilds strCurrentFolder inside the new file, segment by segment on
                       	// backslashes, reusing a subfolder that exists and adding it otherwise.
                       	// For "Inbox\Projects\Old", the loop steps into Inbox, then Projects, and
                       	// "Old" is handled as the last segment. Afterwards the ref parameter
                       	// points at the deepest folder, in the new file.
                       	try{
                       	int index=0;
                       	string currentfolderpath=strCurrentFolder;
                       	while(true)
                       	{
                       	index=currentfolderpath.IndexOf('\\');
                       	if(index!=-1)
                       	{
                       		string path=currentfolderpath.Substring(0,index);
                       		FolderInfo tempFolder=folderInfo_Write.GetSubFolder(path);
                       		if(tempFolder==null)
                       			folderInfo_Write=folderInfo_Write.AddSubFolder(path);
                       		else
                       			folderInfo_Write=tempFolder;
                       		// Drops the segment just handled plus its separator. For example,
                       		// "Inbox\Projects\Old" becomes "Projects\Old".
                       		currentfolderpath=currentfolderpath.Remove(0,index+1);
                       		
                       	}
                       	else
                       	{
                       		FolderInfo tempFolder=folderInfo_Write.GetSubFolder(currentfolderpath);
                       		if(tempFolder==null)
                       		{
                       			// Only a newly added last segment gets a container class: 3 gives
                       			// "IPF.Note.OutlookHomepage", 2 gives "IPF.Appointment", and any
                       			// other index the default.
                       			if(iImageIndex==3)
                       			{
                       				FolderInfo tempFolder1 = folderInfo_Write.AddSubFolder(currentfolderpath,"IPF.Note.OutlookHomepage");
                       				folderInfo_Write=tempFolder1;
                       			}
                       			else if(iImageIndex==2)
                       			{
                       				FolderInfo tempFolder1 = folderInfo_Write.AddSubFolder(currentfolderpath,"IPF.Appointment");
                       				folderInfo_Write=tempFolder1;
                       			}
                       			else
                       			{
                       				FolderInfo tempFolder1=folderInfo_Write.AddSubFolder(currentfolderpath);
                       				folderInfo_Write=tempFolder1;
                       			}
                       		}else folderInfo_Write=tempFolder;
                       		// The last segment ends the walk.
                       		break;
                       	}
                       	}
				}
				catch{}
				}
			}
			catch{
				// A store that can't be measured or made leaves the item unsaved; the caller logs it.
				throw;
			}
		}
				
		/// <summary>
		/// Returns the body unchanged. All three body sources in ConvertEmailItems pass through it.
		/// </summary>
		private string CorrectHtmlBodyCharacters(string a_Body)
		{
			return a_Body;
		}
				/// <summary>
				/// Builds a MailMessage from the reader, converts it to a Unicode MapiMessage
				/// marked read and saves it to destPSTPath. Each field has its own try, so a
				/// failing getter leaves that field at its default and the rest are still copied. A
				/// failed save is also swallowed, so the caller gets no signal.
				/// </summary>
				private void ConvertEmailItems(PSTRepairEmailItemsReader a_Email,string destPSTPath)
		{
			MailMessage mailMsg=new MailMessage();
			try {
				try
				{
					mailMsg.Bcc = a_Email.GetBCC();
				}
				catch{}
				try
				{
					mailMsg.CC = a_Email.GetCC();
				}
				catch{}
				try
				{
					string bodyText = CorrectHtmlBodyCharacters(a_Email.GetHTMLBody());
					// The body is chosen in order: HTML (with the text body alongside), else RTF,
					// else plain text.
					if (!string.IsNullOrEmpty(bodyText) && bodyText.Length > 0)
					{
						mailMsg.HtmlBody=bodyText;
						mailMsg.Body = a_Email.GetTextBody();
					}
					else if (string.IsNullOrEmpty(bodyText))
					{
						// When the HTML body is empty, the RTF body is tried and, if non-empty, is
						// placed into HtmlBody.
						bodyText = CorrectHtmlBodyCharacters(a_Email.GetRTFBody());
						if (bodyText != null && bodyText.Length > 0)
						{
							mailMsg.HtmlBody = bodyText;
						}
					}
    				// Plain text is used only when both HTML and RTF came back empty. It is
    				// trimmed and one character is replaced by a space.
    				if (string.IsNullOrEmpty(bodyText))
					{
						bodyText = CorrectHtmlBodyCharacters(a_Email.GetTextBody());
						if (bodyText != null)
						{
							bodyText = bodyText.Trim();
							bodyText = bodyText.Replace("ÿ", " ");
							mailMsg.Body = bodyText;
						}
					}
				}
				catch{}
				try
				{
					mailMsg.From = a_Email.GetFrom();
				}
				catch{}
				try
				{
					mailMsg.Subject = a_Email.GetEmailSubject();
				}
				catch{}
				try
				{
					mailMsg.To = a_Email.GetTo();
				}
				catch{}
				
				try
				{
					// Each attachment goes through a temporary file that is attached by path and
					// then deleted. A failed delete does not stop the next attachment. An
					// exception from GetAttachments or CreateTemporaryFile drops every attachment
					// still left.
					List<PSTRepairEmailAttachments> attachmentsList=  a_Email.GetAttachments();
					for(int i=0;i<attachmentsList.Count;i++)
					{
						PSTRepairEmailAttachments attach=attachmentsList[i];
						TemporaryFiles tempFiles=new TemporaryFiles();
						String tmpFilename = tempFiles.CreateTemporaryFile(attach.GetAttachmentData(),attach.GetAttachmentFileName());
						
						try {
							if(File.Exists(tmpFilename))
								mailMsg.Attachments.Add(new Aspose.Email.Attachment(tmpFilename));
						}
						catch{}
						try
						{
							tempFiles.DeleteTemporaryFile(tmpFilename);
						}
						catch{}
					}
   				}
				catch{}				
				try
				{
					// The sent time is parsed with Convert.ToDateTime under the current culture. A
					// string it can't parse leaves Date unset.
					string strDeliveryDate=a_Email.GetSentTime();
					mailMsg.Date=Convert.ToDateTime(strDeliveryDate);
				}
				catch{}
				
				try
				{
				MapiMessage msgMapi=MapiMessage.FromMailMessage(mailMsg, Aspose.Email.Mapi.MapiConversionOptions.UnicodeFormat);
                msgMapi.SetMessageFlags ( MapiMessageFlags.MsgFlagRead  ) ;
				msgMapi.Save(destPSTPath);
				}
				catch{}

			}
			catch{}
		}
		
		/// <summary>
		/// Copies each reader property onto a new MapiContact, one try per field. A property that
		/// throws is left empty while the others are still copied, and the contact is returned even
		/// if every field failed.
		/// </summary>
		private MapiContact ConvertContactItems(PSTRepairContactReader pstContactItems)
		{
				
			MapiContact contactItems=new MapiContact();
			try
			{
				contactItems.ProfessionalInfo.Assistant = pstContactItems.AssistantName;
			}
			catch {}
			try
			{
				contactItems.Telephones.AssistantTelephoneNumber = pstContactItems.AssistantTelephoneNumber;
			}
			catch{}
			try
			{
				contactItems.Telephones.Business2TelephoneNumber = pstContactItems.Business2TelephoneNumber;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.WorkAddress.Address = pstContactItems.BusinessAddress;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.WorkAddress.Country = pstContactItems.BusinessAddressCountry;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.WorkAddress.PostalCode = pstContactItems.BusinessAddressPostalCode;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.WorkAddress.PostOfficeBox = pstContactItems.BusinessAddressPostOfficeBox;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.WorkAddress.StateOrProvince = pstContactItems.BusinessAddressState;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.WorkAddress.Street = pstContactItems.BusinessAddressStreet;
			}
			catch {}
			try
			{
				contactItems.ElectronicAddresses.BusinessFax.FaxNumber = pstContactItems.BusinessFaxNumber;
			}
		    catch {}
			try
			{
				contactItems.PersonalInfo.BusinessHomePage = pstContactItems.BusinessHomePage;
			}
			catch{}
			try
			{
				contactItems.Telephones.BusinessTelephoneNumber = pstContactItems.BusinessTelephoneNumber;
			}
			catch {}
			try
			{
				contactItems.Telephones.CallbackTelephoneNumber = pstContactItems.CallbackTelephoneNumber;
			}
			catch {}
			try
			{
				contactItems.Telephones.CarTelephoneNumber = pstContactItems.CarTelephoneNumber;
			}
			catch {}
			try
			{
			    // Children and Companies are written into slot 0 of the contact's existing
			    // collections. If that assignment throws, the field is skipped like any other.
			    contactItems.PersonalInfo.Children [0] = pstContactItems.Children;
			}
			catch {}
			try
			{
				contactItems.Companies [0] = pstContactItems.Companies;
			}
			catch {}
			try
			{
				contactItems.Telephones.CompanyMainTelephoneNumber = pstContactItems.CompanyMainTelephoneNumber;
			}
			catch {}
			try
			{
					contactItems.ProfessionalInfo.CompanyName = pstContactItems.CompanyName;
			}
			catch {}
			try
			{
				contactItems.ProfessionalInfo.DepartmentName = pstContactItems.Department;
			}
			catch {}
			try
			{
					contactItems.ElectronicAddresses.Email1 = pstContactItems.Email1Address;
			}
			catch {}
			try
			{
				contactItems.ElectronicAddresses.Email2 = pstContactItems.Email2Address;
			}
			catch {}
			try
			{
				contactItems.ElectronicAddresses.Email3 = pstContactItems.Email3Address;
			}
			catch {}
			try
			{
				contactItems.NameInfo.GivenName = pstContactItems.FirstName;
			}
			catch {}
			try
			{
				contactItems.NameInfo.DisplayName = pstContactItems.FullName;
			}
			catch {}
			try
			{
				contactItems.PersonalInfo.Hobbies = pstContactItems.Hobby;
			}
			catch {}
			try
			{
				contactItems.Telephones.Home2TelephoneNumber = pstContactItems.Home2TelephoneNumber;
			}
			catch {}
			try
			{
					contactItems.PhysicalAddresses.HomeAddress.Address = pstContactItems.HomeAddress;
			}
			catch {}
			try
			{
			contactItems.PhysicalAddresses.HomeAddress.City = pstContactItems.HomeAddressCity;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.HomeAddress.Country = pstContactItems.HomeAddressCountry;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.HomeAddress.PostalCode = pstContactItems.HomeAddressPostalCode;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.HomeAddress.PostOfficeBox = pstContactItems.HomeAddressPostOfficeBox;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.HomeAddress.StateOrProvince = pstContactItems.HomeAddressState;
			}
			catch {}
			try
			{
				contactItems.PhysicalAddresses.HomeAddress.Street = pstContactItems.HomeAddressStreet;
			}
			catch {}
			try
			{
				contactItems.ElectronicAddresses.HomeFax = pstContactItems.HomeFaxNumber;
			}
			catch {}
			try
			{
				contactItems.Telephones.HomeTelephoneNumber = pstContactItems.HomeTelephoneNumber;
			}
			catch {}
			try
			{
				contactItems.Telephones.IsdnNumber = pstContactItems.ISDNNumber;
			}
			catch {}
			try
			{
			contactItems.ProfessionalInfo.Title = pstContactItems.JobTitle;
			}
			catch {}
			try
			{
			contactItems.NameInfo.Surname = pstContactItems.LastName;
			}
			catch {}
			try
			{
			contactItems.ProfessionalInfo.ManagerName = pstContactItems.ManagerName;
			}
			catch {}
			try
			{
			contactItems.NameInfo.MiddleName = pstContactItems.MiddleName;
			}
			catch {}
			try
			{
			contactItems.Telephones.MobileTelephoneNumber = pstContactItems.MobileTelephoneNumber;
			}
			catch {}
			try
			{
			contactItems.NameInfo.Nickname = pstContactItems.NickName;
			}
			catch {}
			try
			{
				contactItems.ProfessionalInfo.OfficeLocation = pstContactItems.OfficeLocation;
		    }
			catch {}
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.Address = pstContactItems.OtherAddress;
			}
			catch{}
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.City = pstContactItems.OtherAddressCity;
			}
			catch{}
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.Country = pstContactItems.OtherAddressCountry;
			}
			catch{}
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.PostalCode = pstContactItems.OtherAddressPostalCode;
			}
			catch{}
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.PostOfficeBox = pstContactItems.OtherAddressPostOfficeBox;
			}
			catch{}
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.StateOrProvince = pstContactItems.OtherAddressState;
			}
			catch{}		
			try
			{
				contactItems.PhysicalAddresses.OtherAddress.Street = pstContactItems.OtherAddressStreet;
			}
			catch{}
			try
			{
				contactItems.Telephones.OtherTelephoneNumber = pstContactItems.OtherTelephoneNumber;
			}
			catch{}
			try
			{
				contactItems.Telephones.PagerTelephoneNumber = pstContactItems.PagerNumber;
			}
			catch{}
			try
			{
				contactItems.PersonalInfo.PersonalHomePage = pstContactItems.PersonalHomePage;
			}
			catch {}
			try
			{
				contactItems.Telephones.PrimaryTelephoneNumber=pstContactItems.PrimaryTelephoneNumber;
			}
			catch{}
			try
			{
				contactItems.ProfessionalInfo.Profession = pstContactItems.Profession;
			}
			catch {}
			try
			{
				contactItems.Telephones.RadioTelephoneNumber = pstContactItems.RadioTelephoneNumber;
			}
			catch {}
			try
			{
				contactItems.PersonalInfo.SpouseName = pstContactItems.Spouse;
			}
			catch {}
			try
			{
				contactItems.Subject = pstContactItems.Subject;
			}
			catch {}
			try
			{
				contactItems.Telephones.TelexNumber = pstContactItems.TelexNumber;
			}
			catch {}
			try
			{
				contactItems.Telephones.TtyTddPhoneNumber = pstContactItems.TTYTDDTelephoneNumber;
			}
			catch {}
			return contactItems;
}
	}
}
