/*
 * Helpers for the tests. They find the sample files, reach the window's private members by name
 * through reflection, and close the message boxes a call shows while collecting their texts. They
 * also set the destination controls, find tree nodes, make temporary folders, and read a written
 * PST back as a zip archive of named entries, with a message's subject pulled from its
 * compound-file bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using OpenMcdf;

namespace PSTRepairWizard.Tests
{
    /// <summary>
    /// The sample files beside the project, and the window's own members by name.
    /// </summary>
    static class TestSupport
    {
        public static string Sample(string name)
        {
            // The samples folder is found five levels above the test binaries' base directory.
            string path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../shared/samples", name));
            // The program takes paths apart at backslashes, as its dialogs give them.
            return path.Replace('/', '\\');
        }

        public static object Call(object target, string method, params object[] arguments)
        {
            try
            {
                // GetMethod returns null for an unknown name, so a misspelled method fails here
                // with a NullReferenceException.
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the method throws in a TargetInvocationException.
                // Rethrowing the inner exception lets Assert.Throws see the real exception type.
                throw e.InnerException;
            }
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void SetField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>
        /// Runs the action, closing every message box it shows, and returns their texts.
        /// </summary>
        public static List<string> AnsweringMessageBoxes(Action action)
        {
            List<string> texts = new List<string>();
            // A Windows Forms timer ticks on the UI thread, and it ticks while a modal message box
            // runs its own message loop. Each tick closes the open boxes so the action can go on.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        // The text is read from the box's private msgbox_text field, in the order
                        // the boxes were shown.
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        public static MainWindow LoadWindow(params string[] samples)
        {
            MainWindow window = new MainWindow();
            foreach (string sample in samples)
                Call(window, "LoadSourceFile", Sample(sample));
            return window;
        }

        public static void SetDestination(MainWindow window, string destination, bool perSource = false, bool toFolder = false)
        {
            Field<TextBox>(window, "txtDestination").Text = destination.Replace('/', '\\');
            Field<CheckBox>(window, "chkPstPerSource").Checked = perSource;
            Field<CheckBox>(window, "chkDestinationFolder").Checked = toFolder;
        }

        /// <summary>
        /// The node with that text in the sample's tree, shown in the window's tree view.
        /// </summary>
        public static TreeNode FindNode(MainWindow window, string sample, string text)
        {
            Call(window, "LoadSourceFile", Sample(sample));
            // Single throws unless the window holds exactly one tree view and exactly one node
            // with that text.
            TreeView tree = window.Controls.OfType<TreeView>().Single();
            return All(tree.Nodes.Cast<TreeNode>()).Single(n => n.Text == text);
        }

        private static IEnumerable<TreeNode> All(IEnumerable<TreeNode> nodes)
        {
            return nodes.SelectMany(n => new[] { n }.Concat(All(n.Nodes.Cast<TreeNode>())));
        }

        public static string NewFolder()
        {
            // A random name under the temp path gives each test its own empty folder.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The entries of a PST written by the stand-in (a zip container), by name.
        /// </summary>
        public static Dictionary<string, byte[]> PstEntries(string path)
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
            using (ZipFile zip = new ZipFile(path))
                foreach (ZipEntry entry in zip)
                    using (Stream data = zip.GetInputStream(entry))
                    using (MemoryStream copy = new MemoryStream())
                    {
                        data.CopyTo(copy);
                        // Directory entries are kept too, under names ending in a slash, so tests
                        // can check that a folder exists; a repeated name keeps the later entry.
                        entries[entry.Name] = copy.ToArray();
                    }
            return entries;
        }

        public static string MsgSubject(byte[] msg)
        {
            using (RootStorage root = RootStorage.Open(new MemoryStream(msg)))
            using (Stream subject = root.OpenStream("__substg1.0_0037001F"))
            using (MemoryStream copy = new MemoryStream())
            {
                subject.CopyTo(copy);
                // The subject stream is decoded as UTF-16 little-endian, and any trailing null
                // characters are trimmed.
                return Encoding.Unicode.GetString(copy.ToArray()).TrimEnd('\0');
            }
        }
    }
}
