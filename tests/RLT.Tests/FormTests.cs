using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RLT.Tests
{
    public class FormTests
    {
        public static string LogFile()
        {
            return Path.Combine(Application.StartupPath, "logs",
                "logfile_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".log");
        }

        [Fact]
        public void StartOpensTheWindowAndLogs()
        {
            if (File.Exists(LogFile()))
                File.Delete(LogFile());
            using (Form1 form = new Form1())
            {
                form.Show();
                Assert.NotNull(form.Icon);
                Assert.EndsWith(" v" + form.ProductVersion, form.Text);
                form.Close();
            }
            string log = File.ReadAllText(LogFile());
            Assert.Contains("Application Started", log);
            Assert.Contains("Closing Application.", log);
        }

        [Fact]
        public void ClearAllEmptiesTheFields()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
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
