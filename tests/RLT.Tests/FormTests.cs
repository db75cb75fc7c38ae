/*
 * Runs Form1 through its real controls: each test shows a form, clicks buttons with PerformClick,
 * looks controls up by name and checks their text, visibility and items, or the day's log file.
 * Folder dialogs are answered by ChooseInDialog, which writes a private field on the form's
 * ProjectUtils and starts a timer that closes the next modal form. Test parallelization is turned
 * off for the whole assembly, so tests that share the dated log file and Application.OpenForms run
 * one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RLT.Tests
{
    public class FormTests
    {
        /// <summary>
        /// The date comes from the current culture's short format; slashes are replaced so they
        /// don't turn into subfolders. ProjectUtilsTests reads the same path.
        /// </summary>
        public static string LogFile()
        {
            return Path.Combine(Application.StartupPath, "logs",
                "logfile_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".log");
        }

        [Fact]
        public void StartOpensTheWindowAndLogs()
        {
            // Deleting first means the asserts below only see lines written while this test ran.
            if (File.Exists(LogFile()))
                File.Delete(LogFile());
            using (Form1 form = new Form1())
            {
                form.Show();
                Assert.NotNull(form.Icon);
                // The title must end with a space, "v" and the product version.
                Assert.EndsWith(" v" + form.ProductVersion, form.Text);
                form.Close();
            }
            string log = File.ReadAllText(LogFile());
            Assert.Contains("Application Started", log);
            Assert.Contains("Closing Application.", log);
        }

        // Answers the next folder dialog as a user would: OK on the folder, or Cancel when it is null.
        private static void ChooseInDialog(Form1 form, string folder)
        {
            // GetField returns null when the name doesn't match, so renaming either private field
            // makes this line throw NullReferenceException.
            object funcs = typeof(Form1).GetField("funcs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            typeof(ProjectUtils).GetField("lastFolder", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(funcs, folder);
            // A Windows Forms timer ticks on the UI thread, and the modal dialog's own message
            // loop pumps it while PerformClick is still blocked in the dialog.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                    if (open.Modal)
                    {
                        // Each timer closes at most one dialog; if no modal form ever opens, it
                        // keeps ticking.
                        timer.Dispose();
                        // Setting DialogResult on a modal form closes it.
                        open.DialogResult = folder == null ? DialogResult.Cancel : DialogResult.OK;
                        return;
                    }
            };
            timer.Start();
        }

        [Fact]
        public void ExtractIsOfferedOnlyWithAnExportFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "resource", "Bootdata"));
            // Two codes, with "01" marked as the default by ",d".
            File.WriteAllText(Path.Combine(root, "resource", "Bootdata", "languages.txt"), "01,d\r\n02");
            using (Form1 form = new Form1())
            {
                form.Show();
                ChooseInDialog(form, Path.GetTempPath());
                ((Button)form.Controls["BrowseExt"]).PerformClick();
                // Browse clears all, the export folder too.
                ChooseInDialog(form, root);
                ((Button)form.Controls["浏览"]).PerformClick();
                // Pumps messages until the form has read languages.txt; if "01" never appears,
                // this loop never ends.
                while (form.Controls["defaultValue"].Text != "01")
                    Application.DoEvents();
                Assert.Equal("", form.Controls["extractedTxt"].Text);
                Assert.False(form.Controls["提取语言"].Visible);

                // Cancelling leaves no export folder chosen, so the extract control must stay
                // hidden.
                ChooseInDialog(form, null);
                ((Button)form.Controls["BrowseExt"]).PerformClick();
                Assert.False(form.Controls["提取语言"].Visible);
                form.Close();
            }
            // Removed only after the form is closed and disposed.
            Directory.Delete(root, true);
        }

        [Fact]
        public void ClearAllEmptiesTheFields()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                // Both fields are filled first so the clear button has something to empty.
                form.Controls["rofsPath"].Text = "rofs2";
                ((ComboBox)form.Controls["langToRemove"]).Items.Add("01");
                ((Button)form.Controls["清除"]).PerformClick();
                Assert.Equal("", form.Controls["rofsPath"].Text);
                Assert.Empty(((ComboBox)form.Controls["langToRemove"]).Items);
                form.Close();
            }
        }
    }
}
