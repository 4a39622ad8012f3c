/*
 * Turns the descriptor maps of an opened PST reader into an expanded, fully checked tree of folder
 * nodes, and keeps a running item total in emailsCount. BuildTree is the one public entry point
 * and runs three passes. It first walks the folder hierarchy from the root folder and records each
 * placed folder's identifier. It then turns every descriptor map whose key was not recorded into a
 * numbered "Folder N" node, and finally adds "Recovered ... Items" nodes for the email,
 * appointment, contact and task identifier lists of a lost-items finder. Each folder gets its item
 * count and item type from a PSTRepairMessageItems read and an icon index from a shared
 * keyword-and-type rule chain, and the 32-bit and 64-bit paths mirror each other, chosen by the
 * static PSTRepairReader.PstType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PSTRepairWizard.PSTRepairTreeItem;
using System.Windows.Forms;

namespace PSTRepairWizard
{
    /// <summary>
    /// Holds state across one BuildTree run; the recorded identifier list and the running count are
    /// instance fields, so the helper methods must run in the order BuildTree calls them.
    /// </summary>
    public class PSTRepairTreeBuilder
    {
        /// <summary>
        /// Root of the result; it is assigned only inside BuildTree's 32-bit or 64-bit branch, so
        /// it stays null when neither branch runs.
        /// </summary>
        private PSTRepairCustomTreeNode rootNode;
        /// <summary>
        /// Reader shared with every helper; it is passed on by ref, so any callee that assigns its
        /// ref parameter replaces this field for all later steps.
        /// </summary>
        public PSTRepairReader PstObj;
        /// <summary>
        /// Identifiers of folders placed by the child-folder walk. BuildTree creates it afresh, and
        /// the main-folder pass reads it to skip descriptor maps the walk already covered, so the
        /// Get...TreeItems methods need it to be non-null.
        /// </summary>
        private List<long> treeItemsIdentifiers;
        /// <summary>
        /// Sum of the MessageCount of every node added to the tree, across all three passes.
        /// BuildTree does not reset it, so a second call on the same builder adds onto the first
        /// total.
        /// </summary>
        public int emailsCount = 0;

        /// <summary>
        /// Only stores the reader; no tree exists until BuildTree is called.
        /// </summary>
        public PSTRepairTreeBuilder(ref PSTRepairReader pstObj)
        {
            PstObj = pstObj;
        }

        /// <summary>
        /// Adds one node per top-level descriptor map whose key the child walk did not record and
        /// whose entries yield at least one item identifier in the accepted range.
        /// </summary>
        private void Get32BitTreeItems(PSTRepairCustomTreeNode ParentNode)
        {
            //Main Folders
            List<int> itemsKeys = new List<int>(PstObj._32Bit_DescriptorItems.Keys);
            // Advances only when a node is actually added, so labels run 0, 1, 2 without gaps even
            // when some maps are skipped.
            int folderIndex = 0;
            for (int counter = 0; counter < itemsKeys.Count; counter++)
            {
                // The int key widens to long for the lookup; a map whose key matches an already
                // placed folder is left out, so that folder does not get a second node.
                if (!treeItemsIdentifiers.Contains(itemsKeys[counter]))
                {
                    SortedDictionary<int, _32Bit_DescriptorItem> tm;
                    if (PstObj._32Bit_DescriptorItems.TryGetValue(itemsKeys[counter], out tm))
                    {
                        // Only entries with keys strictly between 1,048,576 and 2,162,688
                        // contribute; a map with none of them produces no node.
                        var itemIdentifiers = Read32BitIdentifiersFromSortedDictionaryMails(tm);
                        if (itemIdentifiers.Count > 0)
                        {
                            PSTRepairTreeItem s = new PSTRepairTreeItem(itemIdentifiers, ref PstObj);
                            // GetPSTMainObjectType reads the items of s, returns their common type
                            // and, as a side effect, sets s.MessageCount, which the count check
                            // below relies on.
                            PSTRepairCustomTreeNode nn = new PSTRepairCustomTreeNode("", s, GetPSTMainObjectType(s));

                            //Display Status
                            try
                            {
                                // The status call sits inside the try here, so an exception from
                                // it is swallowed together with any from icon selection, and the
                                // node is still considered.
                                MainWindow._MainWindowForm.DisplayStatus("Added : " + nn.Text + "\r\n");
                                // Rules are tested in order and the first match wins. The text is
                                // lowercased and trimmed first, so "  INBOX " matches "inbox". A
                                // text containing both "contacts" and "inbox" gets index 3, not 4,
                                // because the contact rule comes first. These tests see the text
                                // before it is replaced by the "Folder N" label below.
                                if (nn.Text.ToLower().Trim().Contains("contacts") || nn.Text.ToLower().Trim().Contains("conteo") ||
                                    nn.Text.ToLower().Trim().Contains("rolodex") || nn.Text.ToLower().Trim().Contains("contactos") ||
                                    nn.itemsType == PSTRepairItemType.Contact)
                                    nn.ImageIndex = 3;
                                else if (nn.Text.ToLower().Trim().Contains("calendar") || nn.Text.ToLower().Trim().Contains("appointment") ||
                                    nn.itemsType == PSTRepairItemType.Appointment)
                                    nn.ImageIndex = 2;
                                else if (nn.itemsType == PSTRepairItemType.Task)
                                    nn.ImageIndex = 18;
                                else if (nn.Text.ToLower().Trim().Contains("inbox"))
                                    nn.ImageIndex = 4;
                                else if (nn.Text.ToLower().Trim().Contains("outbox"))
                                    nn.ImageIndex = 5;
                                else if (nn.Text.ToLower().Trim().Contains("sent items"))
                                    nn.ImageIndex = 8;
                                else if (nn.Text.ToLower().Trim().Contains("trash"))
                                    nn.ImageIndex = 17;
                                else if (nn.Text.ToLower().Trim().Contains("drafts"))
                                    nn.ImageIndex = 13;
                                else if (nn.itemsType == PSTRepairItemType.Email)
                                    nn.ImageIndex = 8;
                                else
                                    nn.ImageIndex = 6;
                            }
                            catch { }

                            //Add Messages Count For Root Nodes
                            if (s.MessageCount > 0)
                            {
                                // Example: with two qualifying maps holding 12 and 4 items, the
                                // labels are "Folder 0 : 12 Items" and "Folder 1 : 4 Items", and
                                // emailsCount grows by 16. A map whose read yields zero items is
                                // dropped without using up an index.
                                nn.Text = "Folder " + folderIndex++ + " : " + s.MessageCount + " Items";
                                ParentNode.Nodes.Add(nn);
                                emailsCount = emailsCount + s.MessageCount;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 64-bit counterpart of Get32BitTreeItems over long keys; the skip rule, the item-range
        /// filter, the icon chain and the "Folder N" numbering are the same.
        /// </summary>
        private void Get64BitTreeItems(PSTRepairCustomTreeNode ParentNode)
        {
            //Main Folders
            List<long> itemsKeys = new List<long>(PstObj._64Bit_DescriptorItems.Keys);
            int folderIndex = 0;
            for (int counter = 0; counter < itemsKeys.Count; counter++)
            {
                if (!treeItemsIdentifiers.Contains(itemsKeys[counter]))
                {
                    SortedDictionary<long, _64Bit_DescriptorItem> tm;
                    if (PstObj._64Bit_DescriptorItems.TryGetValue(itemsKeys[counter], out tm))
                    {
                        var itemIdentifiers = Read64BitIdentifiersFromSortedDictionaryMails(tm);
                        if (itemIdentifiers.Count > 0)
                        {
                            PSTRepairTreeItem s = new PSTRepairTreeItem(itemIdentifiers, ref PstObj);
                            // As in the 32-bit path, building the node fills s.MessageCount before
                            // the count check reads it.
                            PSTRepairCustomTreeNode nn = new PSTRepairCustomTreeNode("", s, GetPSTMainObjectType(s));

                            //Display Status
                            try
                            {
                                MainWindow._MainWindowForm.DisplayStatus("Added : " + nn.Text + "\r\n");
                                if (nn.Text.ToLower().Trim().Contains("contacts") || nn.Text.ToLower().Trim().Contains("conteo") ||
                                    nn.Text.ToLower().Trim().Contains("rolodex") || nn.Text.ToLower().Trim().Contains("contactos") ||
                                    nn.itemsType == PSTRepairItemType.Contact)
                                    nn.ImageIndex = 3;
                                else if (nn.Text.ToLower().Trim().Contains("calendar") || nn.Text.ToLower().Trim().Contains("appointment") ||
                                    nn.itemsType == PSTRepairItemType.Appointment)
                                    nn.ImageIndex = 2;
                                else if (nn.itemsType == PSTRepairItemType.Task)
                                    nn.ImageIndex = 18;
                                else if (nn.Text.ToLower().Trim().Contains("inbox"))
                                    nn.ImageIndex = 4;
                                else if (nn.Text.ToLower().Trim().Contains("outbox"))
                                    nn.ImageIndex = 5;
                                else if (nn.Text.ToLower().Trim().Contains("sent items"))
                                    nn.ImageIndex = 8;
                                else if (nn.Text.ToLower().Trim().Contains("trash"))
                                    nn.ImageIndex = 17;
                                else if (nn.Text.ToLower().Trim().Contains("drafts"))
                                    nn.ImageIndex = 13;
                                else if (nn.itemsType == PSTRepairItemType.Email)
                                    nn.ImageIndex = 8;
                                else
                                    nn.ImageIndex = 6;
                            }
                            catch { }

                            //Add Messages Count For Root Nodes
                            if (s.MessageCount > 0)
                            {
                                nn.Text = "Folder " + folderIndex++ + " : " + s.MessageCount + " Items";
                                ParentNode.Nodes.Add(nn);
                                emailsCount = emailsCount + s.MessageCount;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursively adds the subfolders of ParentFolder under ParentNode, depth first, with one
        /// call per folder level. Each child is read for its items, labelled with its name and
        /// count, given an icon, and attached only if it has items or child items.
        /// </summary>
        private void Get32BitChildTreeItems(PSTRepairCustomTreeNode ParentNode, PSTRepairTreeItem ParentFolder)
        {
            // A null or empty list ends this level of recursion without adding anything.
            List<PSTRepairTreeItem> items = ParentFolder.GetChildrenFolders(ref PstObj);
            if (items != null && items.Count > 0)
            {
                for (int counter = 0; counter < items.Count; counter++)
                {
                    PSTRepairTreeItem tr = items[counter];
                    string tr_name = tr.GetFolderItemName(ref PstObj);
                    // Unlike in the main-folder pass, this status call is outside the try, so an
                    // exception from it stops the walk.
                    MainWindow._MainWindowForm.DisplayStatus("Added : " + tr_name + "\r\n");

                    // A new item reader per folder; its EmailItems list supplies both the count
                    // and the type below.
                    PSTRepairMessageItems msgs = new PSTRepairMessageItems(ref PstObj, tr);
                    // Items are read only when a descriptor map exists and PstType is one of the
                    // two known types; otherwise EmailItems stays as the constructor left it.
                    if ((PstObj._32Bit_DescriptorItems != null) || (PstObj._64Bit_DescriptorItems != null))
                    {
                        // Both type branches take the same steps. An Identifier of zero makes the
                        // read use the LostEmailIdentifiers list; any other value is narrowed to
                        // int and read as a folder identifier.
                        if (PSTRepairReader.PstType == PSTRepairType.SixtyFour)
                        {
                            if (tr.Identifier == 0)
                            {
                                msgs.ReadEmailItems(tr.LostEmailIdentifiers);
                            }
                            else
                                msgs.ReadEmailItems((int)tr.Identifier);
                        }

                        else if (PSTRepairReader.PstType == PSTRepairType.ThirtyTwo)
                        {
                            if (tr.Identifier == 0)
                            {
                                msgs.ReadEmailItems(tr.LostEmailIdentifiers);
                            }
                            else
                                msgs.ReadEmailItems((int)tr.Identifier);
                        }
                    }

                    // The type stays None when there are no items, which leaves the icon to the
                    // name keywords or the fallback index 6.
                    PSTRepairItemType nt = PSTRepairItemType.None;
                    if (msgs.EmailItems != null)
                    {
                        if (msgs.EmailItems.Count > 0)
                        {
                            // GetPSTAllObjectType runs only on a non-empty list.
                            nt = msgs.GetPSTAllObjectType();
                        }
                    }
                    if (msgs.EmailItems != null)
                    {
                        // MessageCount changes only when a list exists; with a null list, tr keeps
                        // whatever count it already held.
                        tr.MessageCount = msgs.EmailItems.Count;
                    }
                    // The node starts with the bare folder name, so the icon keyword tests below
                    // match the real name before the count suffix is added.
                    PSTRepairCustomTreeNode nn = new PSTRepairCustomTreeNode(tr_name, tr, nt);

                    //Display Status
                    try
                    {
                        if (nn.Text.ToLower().Trim().Contains("contacts") || nn.Text.ToLower().Trim().Contains("conteo") ||
                            nn.Text.ToLower().Trim().Contains("rolodex") || nn.Text.ToLower().Trim().Contains("contactos") ||
                            nn.itemsType == PSTRepairItemType.Contact)
                            nn.ImageIndex = 3;
                        else if (nn.Text.ToLower().Trim().Contains("calendar") || nn.Text.ToLower().Trim().Contains("appointment") ||
                            nn.itemsType == PSTRepairItemType.Appointment)
                            nn.ImageIndex = 2;
                        else if (nn.itemsType == PSTRepairItemType.Task)
                            nn.ImageIndex = 18;
                        else if (nn.Text.ToLower().Trim().Contains("inbox"))
                            nn.ImageIndex = 4;
                        else if (nn.Text.ToLower().Trim().Contains("outbox"))
                            nn.ImageIndex = 5;
                        else if (nn.Text.ToLower().Trim().Contains("sent items"))
                            nn.ImageIndex = 8;
                        else if (nn.Text.ToLower().Trim().Contains("trash"))
                            nn.ImageIndex = 17;
                        else if (nn.Text.ToLower().Trim().Contains("drafts"))
                            nn.ImageIndex = 13;
                        else if (nn.itemsType == PSTRepairItemType.Email)
                            nn.ImageIndex = 8;
                        else
                            nn.ImageIndex = 6;
                    }
                    catch { }

                    //Retrieve SubFolder Items
                    tr.Get32BitSubFolders(ref PstObj);
                    //Add Messages Count For Child Nodes
                    if (tr.MessageCount > 0)
                    {
                        // Example: a folder named "Inbox" with 7 items becomes "Inbox : 7 Items"
                        // and adds 7 to emailsCount; a folder with no items keeps its bare name.
                        nn.Text = tr_name + " : " + tr.MessageCount + " Items";
                        emailsCount = emailsCount + tr.MessageCount;
                    }

                    //Get Children Folder
                    var chi = tr.Get32BitChildItems(ref PstObj);
                    // Recursion happens only when the child-item list is non-empty; the recursive
                    // call fetches the folders again through GetChildrenFolders rather than using
                    // chi.
                    if (chi.Count > 0)
                    {
                        // The subtree is built under nn before nn itself is attached, so
                        // descendants' identifiers enter the recorded list ahead of their
                        // parent's.
                        Get32BitChildTreeItems(nn, tr);
                    }

                    // Keeps folders that have items or child items, and drops one whose text is
                    // empty. The text can be empty here only when the name is empty and there are
                    // no items, since a count always adds a suffix. For example, an unnamed folder
                    // with 0 items and 2 child items is not attached, so the subtree already built
                    // under it is not shown either.
                    if ((tr.MessageCount > 0 || chi.Count > 0) && nn.Text != "")
                    {
                        treeItemsIdentifiers.Add(tr.Identifier);
                        ParentNode.Nodes.Add(nn);
                    }
                }
            }
        }

        /// <summary>
        /// 64-bit counterpart of Get32BitChildTreeItems, with the same read, count, label and icon
        /// steps.
        /// </summary>
        private void Get64BitChildTreeItems(PSTRepairCustomTreeNode ParentNode, PSTRepairTreeItem ParentFolder)
        {
            List<PSTRepairTreeItem> items = ParentFolder.GetChildrenFolders(ref PstObj);
            if (items != null && items.Count > 0)
            {
                for (int counter = 0; counter < items.Count; counter++)
                {
                    PSTRepairTreeItem tr = items[counter];
                    string tr_name = tr.GetFolderItemName(ref PstObj);
                    MainWindow._MainWindowForm.DisplayStatus("Added : " + tr_name + "\r\n");
                    PSTRepairItemType nt = PSTRepairItemType.None;
                    PSTRepairMessageItems msgs = new PSTRepairMessageItems(ref PstObj, tr);
                    if ((PstObj._32Bit_DescriptorItems != null) || (PstObj._64Bit_DescriptorItems != null))
                    {
                        if (PSTRepairReader.PstType == PSTRepairType.SixtyFour)
                        {
                            if (tr.Identifier == 0)
                            {
                                msgs.ReadEmailItems(tr.LostEmailIdentifiers);
                            }
                            else
                                msgs.ReadEmailItems((int)tr.Identifier);
                        }

                        else if (PSTRepairReader.PstType == PSTRepairType.ThirtyTwo)
                        {
                            if (tr.Identifier == 0)
                            {
                                msgs.ReadEmailItems(tr.LostEmailIdentifiers);
                            }
                            else
                                msgs.ReadEmailItems((int)tr.Identifier);
                        }
                    }
                    if (msgs.EmailItems != null)
                    {
                        if (msgs.EmailItems.Count > 0)
                        {
                            nt = msgs.GetPSTAllObjectType();
                        }
                    }
                    if (msgs.EmailItems != null)
                    {
                        tr.MessageCount = msgs.EmailItems.Count;
                    }
                    // As in the 32-bit walk, the bare name is used so keyword matching runs before
                    // the count suffix is appended.
                    PSTRepairCustomTreeNode nn = new PSTRepairCustomTreeNode(tr_name, tr, nt);

                    //Display Status
                    try
                    {
                        if (nn.Text.ToLower().Trim().Contains("contacts") || nn.Text.ToLower().Trim().Contains("conteo") ||
                            nn.Text.ToLower().Trim().Contains("rolodex") || nn.Text.ToLower().Trim().Contains("contactos") ||
                            nn.itemsType == PSTRepairItemType.Contact)
                            nn.ImageIndex = 3;
                        else if (nn.Text.ToLower().Trim().Contains("calendar") || nn.Text.ToLower().Trim().Contains("appointment") ||
                            nn.itemsType == PSTRepairItemType.Appointment)
                            nn.ImageIndex = 2;
                        else if (nn.itemsType == PSTRepairItemType.Task)
                            nn.ImageIndex = 18;
                        else if (nn.Text.ToLower().Trim().Contains("inbox"))
                            nn.ImageIndex = 4;
                        else if (nn.Text.ToLower().Trim().Contains("outbox"))
                            nn.ImageIndex = 5;
                        else if (nn.Text.ToLower().Trim().Contains("sent items"))
                            nn.ImageIndex = 8;
                        else if (nn.Text.ToLower().Trim().Contains("trash"))
                            nn.ImageIndex = 17;
                        else if (nn.Text.ToLower().Trim().Contains("drafts"))
                            nn.ImageIndex = 13;
                        else if (nn.itemsType == PSTRepairItemType.Email)
                            nn.ImageIndex = 8;
                        else
                            nn.ImageIndex = 6;
                    }
                    catch { }

                    //Retrieve SubFolder Items
                    tr.Get64BitSubFolders(ref PstObj);
                    //Add Messages Count For Child Nodes
                    if (tr.MessageCount > 0)
                    {
                        nn.Text = tr_name + " : " + tr.MessageCount + " Items";
                        emailsCount = emailsCount + tr.MessageCount;
                    }

                    //Get Children Folder
                    var chi = tr.Get64BitChildItems(ref PstObj);
                    if (chi.Count > 0)
                    {
                        Get64BitChildTreeItems(nn, tr);
                    }

                    // Unlike the 32-bit walk, every child is recorded and attached here whatever
                    // its count, child items or name, so folders with nothing in them also appear.
                    treeItemsIdentifiers.Add(tr.Identifier);
                    ParentNode.Nodes.Add(nn);
                }
            }
        }

        /// <summary>
        /// Builds and returns the whole tree in this order: hierarchy walk, leftover descriptor
        /// maps, recovered-item folders, then expanding and checking every node. The leftover pass
        /// depends on the walk having filled treeItemsIdentifiers first.
        /// </summary>
        public PSTRepairCustomTreeNode BuildTree()
        {
            MainWindow._MainWindowForm.DisplayStatus("Started Building Email Tree\r\n");

            //Display Root Nodes
            if (PstObj._64Bit_DescriptorItems != null || PstObj._32Bit_DescriptorItems != null)
            {
                // A fresh list for each build, so identifiers from an earlier build do not hide
                // maps in this one.
                treeItemsIdentifiers = new List<long>();
                //Folders
                PSTRepairMessageItems fmsgs = new PSTRepairMessageItems(ref PstObj);
                PSTRepairTreeItem flds = null;
                // The root node's label is the name this reader-level item reader returns.
                string emailFileItem = fmsgs.GetMessageItemName();
                if (PSTRepairReader.PstType == PSTRepairType.SixtyFour)
                {
                    rootNode = new PSTRepairCustomTreeNode(emailFileItem, null, PSTRepairItemType.None);
                    // The walk starts from the reader's root folder item, so its direct subfolders
                    // become children of rootNode.
                    flds = new PSTRepairTreeItem(ref PstObj).GetRootFolderItem(ref PstObj);
                    Get64BitChildTreeItems(rootNode, flds);
                    // Must follow the walk: reversing the two calls would leave the identifier
                    // list empty and give already placed folders a second "Folder N" node.
                    Get64BitTreeItems(rootNode);
                }

                else if (PSTRepairReader.PstType == PSTRepairType.ThirtyTwo)
                {
                    rootNode = new PSTRepairCustomTreeNode(emailFileItem, null, PSTRepairItemType.None);
                    flds = new PSTRepairTreeItem(ref PstObj).GetRootFolderItem(ref PstObj);
                    Get32BitChildTreeItems(rootNode, flds);
                    Get32BitTreeItems(rootNode);
                }
            }

            //Lost Messages
            PSTRepairLostItemsFinder findLostMsgs = new PSTRepairLostItemsFinder();
            // Runs before the finder's four identifier lists are read below.
            findLostMsgs.PSTTableItemCounting(PstObj);

            // Reads the descriptor map for the current PstType directly, so that map must be
            // non-null at this point.
            List<long> treeItemsIdentifs = Get32BitOr64BitItemsIdentFromItemDescriptor();
            if (treeItemsIdentifs != null)
            {
                //Counting Email Messages
                if (findLostMsgs.emailsIdentifiers.Count > 0)
                {
                    // The CompareLists result becomes the identifier list of the recovered-email
                    // folder item; appointments, contacts and tasks repeat the same pattern with
                    // their own lists.
                    var emailItemsIdenti = PSTRepairSaveByteArrayToFile.CompareLists(findLostMsgs.emailsIdentifiers, treeItemsIdentifs);

                    //Display Email Items Folder
                    PSTRepairTreeItem emailFolder = new PSTRepairTreeItem(emailItemsIdenti, ref PstObj);
                    // Created with type Email, so unless its text matches a keyword rule, the
                    // chain below falls through to index 8.
                    PSTRepairCustomTreeNode emailItems = new PSTRepairCustomTreeNode("", emailFolder, PSTRepairItemType.Email);

                    //Display Status
                    try
                    {
                        if (emailItems.Text.ToLower().Trim().Contains("contacts") || emailItems.Text.ToLower().Trim().Contains("conteo") ||
                            emailItems.Text.ToLower().Trim().Contains("rolodex") || emailItems.Text.ToLower().Trim().Contains("contactos") ||
                            emailItems.itemsType == PSTRepairItemType.Contact)
                            emailItems.ImageIndex = 3;
                        else if (emailItems.Text.ToLower().Trim().Contains("calendar") || emailItems.Text.ToLower().Trim().Contains("appointment") ||
                            emailItems.itemsType == PSTRepairItemType.Appointment)
                            emailItems.ImageIndex = 2;
                        else if (emailItems.itemsType == PSTRepairItemType.Task)
                            emailItems.ImageIndex = 18;
                        else if (emailItems.Text.ToLower().Trim().Contains("inbox"))
                            emailItems.ImageIndex = 4;
                        else if (emailItems.Text.ToLower().Trim().Contains("outbox"))
                            emailItems.ImageIndex = 5;
                        else if (emailItems.Text.ToLower().Trim().Contains("sent items"))
                            emailItems.ImageIndex = 8;
                        else if (emailItems.Text.ToLower().Trim().Contains("trash"))
                            emailItems.ImageIndex = 17;
                        else if (emailItems.Text.ToLower().Trim().Contains("drafts"))
                            emailItems.ImageIndex = 13;
                        else if (emailItems.itemsType == PSTRepairItemType.Email)
                            emailItems.ImageIndex = 8;
                        else
                            emailItems.ImageIndex = 6;
                    }
                    catch { }

                    // The returned type is not used; the call is made for its side effect of
                    // setting emailFolder.MessageCount, which the check below reads.
                    GetPSTMainObjectType(emailFolder);
                    //Add Messages Count For Child Nodes
                    if (emailFolder.MessageCount > 0)
                    {
                        emailItems.treeItem = emailFolder;
                        // Example: 3 recovered emails give "Recovered Email Items : 3 Items" and
                        // add 3 to emailsCount; with 0 items the node is built but never attached.
                        emailItems.Text = "Recovered Email Items" + " : " + emailFolder.MessageCount + " Items";
                        rootNode.Nodes.Add(emailItems);
                        emailsCount = emailsCount + emailFolder.MessageCount;
                    }
                }

                //Counting Appointment Messages
                if (findLostMsgs.appointmentIdentifiers.Count > 0)
                {
                    var appointmentsItemsIdenti = PSTRepairSaveByteArrayToFile.CompareLists(findLostMsgs.appointmentIdentifiers, treeItemsIdentifs);
                    //Display Appointment Items Folder
                    PSTRepairTreeItem appointmentsFolder = new PSTRepairTreeItem(appointmentsItemsIdenti, ref PstObj);
                    PSTRepairCustomTreeNode appointmentsItems = new PSTRepairCustomTreeNode("", appointmentsFolder, PSTRepairItemType.Appointment);

                    // Called only for the count it leaves on appointmentsFolder, as with the email
                    // folder.
                    GetPSTMainObjectType(appointmentsFolder);
                    //Add Messages Count For Child Nodes
                    if (appointmentsFolder.MessageCount > 0)
                    {
                        appointmentsItems.Text = "Recovered Appointment Items" + " : " + appointmentsFolder.MessageCount + " Items";
                        // The appointment, contact and task nodes get the fixed indexes 2, 3 and
                        // 18 directly instead of going through the keyword chain.
                        appointmentsItems.ImageIndex = 2;
                        rootNode.Nodes.Add(appointmentsItems);
                        emailsCount = emailsCount + appointmentsFolder.MessageCount;
                    }
                }

                //Counting Contact Messages
                if (findLostMsgs.contactsIdentifiers.Count > 0)
                {
                    var contcsItemsIdenti = PSTRepairSaveByteArrayToFile.CompareLists(findLostMsgs.contactsIdentifiers, treeItemsIdentifs);

                    PSTRepairTreeItem contactsFolder = new PSTRepairTreeItem(contcsItemsIdenti, ref PstObj);
                    PSTRepairCustomTreeNode contactsItems = new PSTRepairCustomTreeNode("", contactsFolder, PSTRepairItemType.Contact);

                    GetPSTMainObjectType(contactsFolder);
                    //Add Messages Count For Child Nodes
                    if (contactsFolder.MessageCount > 0)
                    {
                        contactsItems.Text = "Recovered Contact Items" + " : " + contactsFolder.MessageCount + " Items";
                        contactsItems.ImageIndex = 3;
                        rootNode.Nodes.Add(contactsItems);
                        emailsCount = emailsCount + contactsFolder.MessageCount;
                    }
                }

                //Counting Task Messages
                if (findLostMsgs.tasksIdentifiers.Count > 0)
                {
                    var tasksItemsIdenti = PSTRepairSaveByteArrayToFile.CompareLists(findLostMsgs.tasksIdentifiers, treeItemsIdentifs);
                    PSTRepairTreeItem tasksFolder = new PSTRepairTreeItem(tasksItemsIdenti, ref PstObj);
                    PSTRepairCustomTreeNode tasksItems = new PSTRepairCustomTreeNode("", tasksFolder, PSTRepairItemType.Task);

                    GetPSTMainObjectType(tasksFolder);
                    //Add Messages Count For Child Nodes
                    if (tasksFolder.MessageCount > 0)
                    {
                        tasksItems.Text = "Recovered Task Items" + " : " + tasksFolder.MessageCount + " Items";
                        tasksItems.ImageIndex = 18;
                        rootNode.Nodes.Add(tasksItems);
                        emailsCount = emailsCount + tasksFolder.MessageCount;
                    }
                }
            }

            // rootNode is set only when a descriptor map existed and PstType was 32- or 64-bit,
            // and both calls here need it.
            rootNode.ExpandAll();
            // Runs after every pass has finished adding nodes, so each node in the returned tree,
            // recovered folders included, starts checked.
            CheckAllNodes(rootNode);
            return rootNode;
        }

        /// <summary>
        /// Checks the node and all of its descendants, recursing once
        /// per tree level. Children are set twice, once in the loop and again at the start of their
        /// own call.
        /// </summary>
        private void CheckAllNodes(PSTRepairCustomTreeNode ParentNode)
        {
            // Recursion ends at nodes whose Nodes collection is empty.
            ParentNode.Checked = true;
            foreach (PSTRepairCustomTreeNode tn in ParentNode.Nodes)
            {
                tn.Checked = true;
                CheckAllNodes(tn);
            }
        }

        //Read Item Itentifiers
        private List<long> Read32BitIdentifiersFromSortedDictionaryMails(SortedDictionary<int, _32Bit_DescriptorItem> s)
        {
            // The keys are copied into a list so the loop indexes a fixed snapshot; each key that
            // passes the filter is looked up again to fetch its entry.
            List<int> itemsKeys = new List<int>(s.Keys);
            List<long> items = new List<long>();
            for (int counter = 0; counter < itemsKeys.Count; counter++)
            {
                // Both bounds are exclusive: key 1,048,576 is skipped, 1,048,577 is kept and
                // 2,162,688 is skipped. The list receives each entry's offsetItemIdentifier, not
                // the key.
                if (itemsKeys[counter] < (2048 * 1056) && itemsKeys[counter] > (2048 * 512)) // 2,162,688 && 1,048,576
                {
                    _32Bit_DescriptorItem it;
                    if (s.TryGetValue(itemsKeys[counter], out it))
                    {
                        items.Add(it.offsetItemIdentifier);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Same filter and output as the 32-bit version, over long keys.
        /// </summary>
        private List<long> Read64BitIdentifiersFromSortedDictionaryMails(SortedDictionary<long, _64Bit_DescriptorItem> s)
        {
            List<long> itemsKeys = new List<long>(s.Keys);
            List<long> items = new List<long>();
            for (int counter = 0; counter < itemsKeys.Count; counter++)
            {
                if (itemsKeys[counter] < (2048 * 1056) && itemsKeys[counter] > (2048 * 512))
                {
                    _64Bit_DescriptorItem it;
                    if (s.TryGetValue(itemsKeys[counter], out it))
                    {
                        items.Add(it.offsetItemIdentifier);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Collects offsetItemIdentifier from the entries of every descriptor map. It filters on
        /// each entry's identifier field rather than its dictionary key, with the same exclusive
        /// bounds, and returns an empty list when PstType is neither type.
        /// </summary>
        private List<long> Get32BitOr64BitItemsIdentFromItemDescriptor()
        {
            List<long> treeItemsIdenti = new List<long>();
            if (PSTRepairReader.PstType == PSTRepairType.ThirtyTwo)
            {
                List<int> itemsKeys = new List<int>(PstObj._32Bit_DescriptorItems.Keys);
                for (int counter = 0; counter < itemsKeys.Count; counter++)
                {
                    SortedDictionary<int, _32Bit_DescriptorItem> tm;
                    if (PstObj._32Bit_DescriptorItems.TryGetValue(itemsKeys[counter], out tm))
                    {
                        List<int> items = new List<int>(tm.Keys);
                        for (int counter1 = 0; counter1 < items.Count; counter1++)
                        {
                            _32Bit_DescriptorItem it;
                            if (tm.TryGetValue(items[counter1], out it))
                            {
                                // Example: an entry whose identifier is 1,500,000 contributes its
                                // offsetItemIdentifier; one whose identifier is 1,048,576 does
                                // not.
                                if (it.identifier < (2048 * 1056) && it.identifier > (2048 * 512))
                                {
                                    treeItemsIdenti.Add(it.offsetItemIdentifier);
                                }
                            }
                        }
                    }
                }
            }
            else if (PSTRepairReader.PstType == PSTRepairType.SixtyFour)
            {
                List<long> itemsKeys = new List<long>(PstObj._64Bit_DescriptorItems.Keys);
                for (int counter = 0; counter < itemsKeys.Count; counter++)
                {
                    SortedDictionary<long, _64Bit_DescriptorItem> tm;
                    if (PstObj._64Bit_DescriptorItems.TryGetValue(itemsKeys[counter], out tm))
                    {
                        List<long> items = new List<long>(tm.Keys);
                        for (int counter1 = 0; counter1 < items.Count; counter1++)
                        {
                            _64Bit_DescriptorItem it;
                            if (tm.TryGetValue(items[counter1], out it))
                            {
                                if (it.identifier < (2048 * 1056) && it.identifier > (2048 * 512))
                                {
                                    treeItemsIdenti.Add(it.offsetItemIdentifier);
                                }
                            }
                        }
                    }
                }
            }

            return treeItemsIdenti;
        }

        /// <summary>
        /// Reads the items of s, stores their count in s.MessageCount, and returns the type from
        /// GetPSTAllObjectType, or None when the read yields no items. Callers use it either for
        /// the returned type or only for the count it leaves on s.
        /// </summary>
        private PSTRepairItemType GetPSTMainObjectType(PSTRepairTreeItem s)
        {
            var emailItemType = PSTRepairItemType.None;
            PSTRepairMessageItems fmsgs = new PSTRepairMessageItems(ref PstObj, s);
            if ((PstObj._32Bit_DescriptorItems != null) || (PstObj._64Bit_DescriptorItems != null))
            {
                if (PSTRepairReader.PstType == PSTRepairType.SixtyFour)
                {
                    // Same dispatch as in the child walks: a zero identifier reads
                    // LostEmailIdentifiers, and any other value reads by folder identifier
                    // narrowed to int.
                    if (s.Identifier == 0)
                    {
                        fmsgs.ReadEmailItems(s.LostEmailIdentifiers);
                    }
                    else
                        fmsgs.ReadEmailItems((int)s.Identifier);
                }

                else if (PSTRepairReader.PstType == PSTRepairType.ThirtyTwo)
                {
                    if (s.Identifier == 0)
                    {
                        fmsgs.ReadEmailItems(s.LostEmailIdentifiers);
                    }
                    else
                        fmsgs.ReadEmailItems((int)s.Identifier);
                }
            }
            if (fmsgs.EmailItems != null)
            {
                if (fmsgs.EmailItems.Count > 0)
                {
                    emailItemType = fmsgs.GetPSTAllObjectType();
                }
            }
            if (fmsgs.EmailItems != null)
            {
                // Left unchanged when the read produced no list, so s may keep an earlier count.
                s.MessageCount = fmsgs.EmailItems.Count;
            }
            return emailItemType;
        }
    }
}
