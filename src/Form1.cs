/*
 * Runs a window for removing or copying out one language's files from a chosen ROFS2 folder tree,
 * and hands all file work to a ProjectUtils helper. The constructor creates that helper and wires
 * the path and language fields so each edit pushes all five values into it. Browsing the ROFS2
 * folder reads resource\Bootdata\languages.txt and measures the folder on a thread-pool thread. It
 * then fills the lists on the UI thread through Invoke. Remove and Extract work the same way, with
 * DisableEnableButtons turning the action buttons off while the worker runs and back on when it
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace RLT
{
    public class Form1 : Form
    {
        /// <summary>
        /// Only disposed in Dispose when it is non-null.
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// Set once a folder passes the languages.txt and distinct-path checks in Browse_Click, and
        /// read by BrowseExt_Click to decide whether Extract appears.
        /// </summary>
        private bool rofs2FolderChosen = false;
        /// <summary>
        /// Set by BrowseExt_Click after a distinct export folder is picked, and reset by
        /// clear_Click.
        /// </summary>
        private bool exportFolderChosen = false;
        /// <summary>
        /// Holds copies of the form's path and language values, and its file operations read those
        /// copies, so the values must be pushed in before any operation runs.
        /// </summary>
        private ProjectUtils funcs;
        /// <summary>
        /// Latest byte size from GetDirectorySize, of the ROFS2 folder after browsing or of the
        /// export folder after extraction; it is written from worker threads.
        /// </summary>
        private long lastSize;
        /// <summary>
        /// Baseline ROFS2 size taken when browsing; for example 50,000,000 minus 42,000,000 after a
        /// removal shows 8,000,000 bytes as deleted so far.
        /// </summary>
        private long firstSize;

        private System.Windows.Forms.Label ExtractLbl;
        private System.Windows.Forms.Button BrowseExt;
        private System.Windows.Forms.Button Extract;
        private System.Windows.Forms.TextBox deletedNow;
        private System.Windows.Forms.TextBox newSizeTxt;
        private System.Windows.Forms.TextBox cSize;
        private System.Windows.Forms.Label sizeClearLbl;
        private System.Windows.Forms.Label newSizeLbl;
        private System.Windows.Forms.Label cSizeLbl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label fullLangLbl;
        private System.Windows.Forms.Label langCodeLbl;
        private System.Windows.Forms.Button clear;
        private System.Windows.Forms.Button remove;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label makeDefaultLbl;
        private System.Windows.Forms.Label ChooseLangeLbl;
        private System.Windows.Forms.Label currentLangLbl;
        private System.Windows.Forms.TextBox langFile;
        private System.Windows.Forms.Button Browse;
        private System.Windows.Forms.Label rofsPathLbl;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.TextBox fullLangTxt;
        private System.Windows.Forms.ComboBox langToRemove;
        private System.Windows.Forms.TextBox extractedTxt;
        private System.Windows.Forms.ComboBox defaultValue;
        private System.Windows.Forms.TextBox rofsPath;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;

        public Form1()
        {
            InitializeComponent();
            // The handlers are attached after the helper exists, so the field resets below already
            // flow into it through TextChangedEvent.
            funcs = new ProjectUtils(rofsPath.Text, extractedTxt.Text, langToRemove.Text, fullLangTxt.Text, defaultValue.Text);
            rofsPath.TextChanged += TextChangedEvent;
            extractedTxt.TextChanged += TextChangedEvent;
            langToRemove.TextChanged += TextChangedEvent;
            // Choosing a list entry also runs langToRemove_TextChanged, which fills in the full
            // language name.
            langToRemove.SelectedIndexChanged += langToRemove_TextChanged;
            fullLangTxt.TextChanged += TextChangedEvent;
            defaultValue.TextChanged += TextChangedEvent;

            rofsPath.Text = "";
            langFile.Text = "";
            langToRemove.Text = "";
            defaultValue.Text = "";
            fullLangTxt.Text = "";
            newSizeLbl.Visible = false;
            newSizeTxt.Visible = false;
            sizeClearLbl.Visible = false;
            deletedNow.Visible = false;
            Extract.Visible = false;
            extractedTxt.Visible = true;
            ExtractLbl.Visible = true;
            BrowseExt.Visible = true;
            // The title set in InitializeComponent ends with "v", so the version lands right after
            // it.
            Text += ProductVersion;
            // funcs_Report goes through Invoke, so the helper may raise Report from a worker
            // thread.
            funcs.Report += funcs_Report;
            funcs.ExceptionFired += funcs_ExceptionFired;
            // On closing, the helper logs first and then closes its writer, so the log line is
            // written before the stream shuts.
            FormClosing += Form1_FormClosing;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls; Extract and remove start hidden until folders are
        /// chosen.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (Form1));
            this.ExtractLbl = new System.Windows.Forms.Label();
            this.BrowseExt = new System.Windows.Forms.Button();
            this.extractedTxt = new System.Windows.Forms.TextBox();
            this.Extract = new System.Windows.Forms.Button();
            this.defaultValue = new System.Windows.Forms.ComboBox();
            this.deletedNow = new System.Windows.Forms.TextBox();
            this.newSizeTxt = new System.Windows.Forms.TextBox();
            this.cSize = new System.Windows.Forms.TextBox();
            this.langToRemove = new System.Windows.Forms.ComboBox();
            this.sizeClearLbl = new System.Windows.Forms.Label();
            this.newSizeLbl = new System.Windows.Forms.Label();
            this.cSizeLbl = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.fullLangLbl = new System.Windows.Forms.Label();
            this.langCodeLbl = new System.Windows.Forms.Label();
            this.clear = new System.Windows.Forms.Button();
            this.remove = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.makeDefaultLbl = new System.Windows.Forms.Label();
            this.ChooseLangeLbl = new System.Windows.Forms.Label();
            this.currentLangLbl = new System.Windows.Forms.Label();
            this.langFile = new System.Windows.Forms.TextBox();
            this.Browse = new System.Windows.Forms.Button();
            this.rofsPath = new System.Windows.Forms.TextBox();
            this.rofsPathLbl = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.fullLangTxt = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ExtractLbl
            // 
            this.ExtractLbl.AutoSize = true;
            this.ExtractLbl.Location = new System.Drawing.Point(16, 48);
            this.ExtractLbl.Name = "ExtractLbl";
            this.ExtractLbl.Size = new System.Drawing.Size(101, 13);
            this.ExtractLbl.TabIndex = 63;
            this.ExtractLbl.Text = "提取语言保存路径:";
            // 
            // BrowseExt
            // 
            this.BrowseExt.Location = new System.Drawing.Point(375, 43);
            this.BrowseExt.Name = "BrowseExt";
            this.BrowseExt.Size = new System.Drawing.Size(75, 23);
            this.BrowseExt.TabIndex = 62;
            this.BrowseExt.Text = "浏览";
            this.BrowseExt.UseVisualStyleBackColor = true;
            this.BrowseExt.Click += new System.EventHandler(this.BrowseExt_Click);
            // 
            // extractedTxt
            // 
            this.extractedTxt.Location = new System.Drawing.Point(126, 45);
            this.extractedTxt.Name = "extractedTxt";
            this.extractedTxt.ReadOnly = true;
            this.extractedTxt.Size = new System.Drawing.Size(243, 20);
            this.extractedTxt.TabIndex = 61;
            // 
            // Extract
            // 
            this.Extract.Location = new System.Drawing.Point(374, 208);
            this.Extract.Name = "提取语言";
            this.Extract.Size = new System.Drawing.Size(72, 38);
            this.Extract.TabIndex = 60;
            this.Extract.Text = "提取语言";
            this.Extract.UseVisualStyleBackColor = true;
            this.Extract.Visible = false;
            this.Extract.Click += new System.EventHandler(this.Extract_Click);
            // 
            // defaultValue
            // 
            this.defaultValue.FormattingEnabled = true;
            this.defaultValue.Location = new System.Drawing.Point(108, 231);
            this.defaultValue.Name = "defaultValue";
            this.defaultValue.Size = new System.Drawing.Size(52, 21);
            this.defaultValue.TabIndex = 59;
            // 
            // deletedNow
            // 
            this.deletedNow.Location = new System.Drawing.Point(301, 131);
            this.deletedNow.Name = "deletedNow";
            this.deletedNow.ReadOnly = true;
            this.deletedNow.Size = new System.Drawing.Size(68, 20);
            this.deletedNow.TabIndex = 58;
            // 
            // newSizeTxt
            // 
            this.newSizeTxt.Location = new System.Drawing.Point(301, 104);
            this.newSizeTxt.Name = "newSizeTxt";
            this.newSizeTxt.ReadOnly = true;
            this.newSizeTxt.Size = new System.Drawing.Size(68, 20);
            this.newSizeTxt.TabIndex = 57;
            // 
            // cSize
            // 
            this.cSize.Location = new System.Drawing.Point(301, 77);
            this.cSize.Name = "cSize";
            this.cSize.ReadOnly = true;
            this.cSize.Size = new System.Drawing.Size(68, 20);
            this.cSize.TabIndex = 56;
            // 
            // langToRemove
            // 
            this.langToRemove.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.langToRemove.Location = new System.Drawing.Point(108, 185);
            this.langToRemove.Name = "langToRemove";
            this.langToRemove.Size = new System.Drawing.Size(52, 21);
            this.langToRemove.TabIndex = 55;
            // 
            // sizeClearLbl
            // 
            this.sizeClearLbl.AutoSize = true;
            this.sizeClearLbl.Location = new System.Drawing.Point(195, 134);
            this.sizeClearLbl.Name = "sizeClearLbl";
            this.sizeClearLbl.Size = new System.Drawing.Size(73, 13);
            this.sizeClearLbl.TabIndex = 53;
            this.sizeClearLbl.Text = "Deleted so far";
            this.sizeClearLbl.Visible = false;
            // 
            // newSizeLbl
            // 
            this.newSizeLbl.AutoSize = true;
            this.newSizeLbl.Location = new System.Drawing.Point(195, 107);
            this.newSizeLbl.Name = "newSizeLbl";
            this.newSizeLbl.Size = new System.Drawing.Size(93, 13);
            this.newSizeLbl.TabIndex = 52;
            this.newSizeLbl.Text = "新ROFS2大小:";
            this.newSizeLbl.Visible = false;
            // 
            // cSizeLbl
            // 
            this.cSizeLbl.AutoSize = true;
            this.cSizeLbl.Location = new System.Drawing.Point(195, 80);
            this.cSizeLbl.Name = "cSizeLbl";
            this.cSizeLbl.Size = new System.Drawing.Size(106, 13);
            this.cSizeLbl.TabIndex = 51;
            this.cSizeLbl.Text = "  ROFS2原始尺寸:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 233);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(86, 13);
            this.label1.TabIndex = 50;
            this.label1.Text = "     语言代码:";
            // 
            // fullLangLbl
            // 
            this.fullLangLbl.AutoSize = true;
            this.fullLangLbl.Location = new System.Drawing.Point(166, 188);
            this.fullLangLbl.Name = "fullLangLbl";
            this.fullLangLbl.Size = new System.Drawing.Size(108, 13);
            this.fullLangLbl.TabIndex = 49;
            this.fullLangLbl.Text = "     完整语言名称:";
            // 
            // langCodeLbl
            // 
            this.langCodeLbl.AutoSize = true;
            this.langCodeLbl.Location = new System.Drawing.Point(16, 188);
            this.langCodeLbl.Name = "langCodeLbl";
            this.langCodeLbl.Size = new System.Drawing.Size(86, 13);
            this.langCodeLbl.TabIndex = 48;
            this.langCodeLbl.Text = "     语言代码:";
            // 
            // clear
            // 
            this.clear.Location = new System.Drawing.Point(371, 256);
            this.clear.Name = "清除";
            this.clear.Size = new System.Drawing.Size(75, 23);
            this.clear.TabIndex = 45;
            this.clear.Text = "清除全部";
            this.clear.UseVisualStyleBackColor = true;
            this.clear.Click += new System.EventHandler(this.clear_Click);
            // 
            // remove
            // 
            this.remove.Location = new System.Drawing.Point(297, 208);
            this.remove.Name = "删除语言";
            this.remove.Size = new System.Drawing.Size(71, 38);
            this.remove.TabIndex = 44;
            this.remove.Text = "删除语言";
            this.remove.UseVisualStyleBackColor = true;
            this.remove.Visible = false;
            this.remove.Click += new System.EventHandler(this.remove_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(39, 17);
            this.statusLabel.Text = "准备就绪";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 294);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(233, 26);
            this.label2.TabIndex = 47;
            this.label2.Text = "(C) Big Credit to ToolWriter, for the original tools\r\n(C) Developer, phonesite.example " +
                "                        本软件由汉化组出品";
            // 
            // makeDefaultLbl
            // 
            this.makeDefaultLbl.AutoSize = true;
            this.makeDefaultLbl.Location = new System.Drawing.Point(16, 214);
            this.makeDefaultLbl.Name = "makeDefaultLbl";
            this.makeDefaultLbl.Size = new System.Drawing.Size(128, 13);
            this.makeDefaultLbl.TabIndex = 46;
            this.makeDefaultLbl.Text = "选择默认语言:";
            // 
            // ChooseLangeLbl
            // 
            this.ChooseLangeLbl.AutoSize = true;
            this.ChooseLangeLbl.Location = new System.Drawing.Point(16, 166);
            this.ChooseLangeLbl.Name = "ChooseLangeLbl";
            this.ChooseLangeLbl.Size = new System.Drawing.Size(213, 13);
            this.ChooseLangeLbl.TabIndex = 43;
            this.ChooseLangeLbl.Text = "选择一个需要提取或删除的语言:";
            // 
            // currentLangLbl
            // 
            this.currentLangLbl.AutoSize = true;
            this.currentLangLbl.Location = new System.Drawing.Point(16, 77);
            this.currentLangLbl.Name = "currentLangLbl";
            this.currentLangLbl.Size = new System.Drawing.Size(68, 13);
            this.currentLangLbl.TabIndex = 42;
            this.currentLangLbl.Text = "当前语言:";
            // 
            // langFile
            // 
            this.langFile.Location = new System.Drawing.Point(82, 77);
            this.langFile.Multiline = true;
            this.langFile.Name = "langFile";
            this.langFile.ReadOnly = true;
            this.langFile.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.langFile.Size = new System.Drawing.Size(107, 81);
            this.langFile.TabIndex = 41;
            // 
            // Browse
            // 
            this.Browse.Location = new System.Drawing.Point(374, 16);
            this.Browse.Name = "浏览";
            this.Browse.Size = new System.Drawing.Size(75, 23);
            this.Browse.TabIndex = 40;
            this.Browse.Text = "浏览";
            this.Browse.UseVisualStyleBackColor = true;
            this.Browse.Click += new System.EventHandler(this.Browse_Click);
            // 
            // rofsPath
            // 
            this.rofsPath.Location = new System.Drawing.Point(82, 18);
            this.rofsPath.Name = "rofsPath";
            this.rofsPath.ReadOnly = true;
            this.rofsPath.Size = new System.Drawing.Size(287, 20);
            this.rofsPath.TabIndex = 39;
            // 
            // rofsPathLbl
            // 
            this.rofsPathLbl.AutoSize = true;
            this.rofsPathLbl.Location = new System.Drawing.Point(16, 21);
            this.rofsPathLbl.Name = "rofsPathLbl";
            this.rofsPathLbl.Size = new System.Drawing.Size(67, 13);
            this.rofsPathLbl.TabIndex = 38;
            this.rofsPathLbl.Text = "ROFS2路径:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 329);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(458, 22);
            this.statusStrip1.TabIndex = 37;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // fullLangTxt
            // 
            this.fullLangTxt.Location = new System.Drawing.Point(280, 185);
            this.fullLangTxt.Name = "fullLangTxt";
            this.fullLangTxt.ReadOnly = true;
            this.fullLangTxt.Size = new System.Drawing.Size(89, 20);
            this.fullLangTxt.TabIndex = 64;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 256);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(353, 23);
            this.progressBar.TabIndex = 66;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(458, 351);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.fullLangTxt);
            this.Controls.Add(this.ExtractLbl);
            this.Controls.Add(this.BrowseExt);
            this.Controls.Add(this.extractedTxt);
            this.Controls.Add(this.Extract);
            this.Controls.Add(this.defaultValue);
            this.Controls.Add(this.deletedNow);
            this.Controls.Add(this.newSizeTxt);
            this.Controls.Add(this.cSize);
            this.Controls.Add(this.langToRemove);
            this.Controls.Add(this.sizeClearLbl);
            this.Controls.Add(this.newSizeLbl);
            this.Controls.Add(this.cSizeLbl);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.fullLangLbl);
            this.Controls.Add(this.langCodeLbl);
            this.Controls.Add(this.clear);
            this.Controls.Add(this.remove);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.makeDefaultLbl);
            this.Controls.Add(this.ChooseLangeLbl);
            this.Controls.Add(this.currentLangLbl);
            this.Controls.Add(this.langFile);
            this.Controls.Add(this.Browse);
            this.Controls.Add(this.rofsPath);
            this.Controls.Add(this.rofsPathLbl);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "ROFS2 Language Tool(ROFS2语言工具 -汉化组-) v";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Resends all five current texts on any field edit so later helper operations use what the
        /// form shows.
        /// </summary>
        private void TextChangedEvent(Object sender, EventArgs e)
        {
            funcs.updateValues(rofsPath.Text, extractedTxt.Text, langToRemove.Text, fullLangTxt.Text, defaultValue.Text);
        }

        private void Browse_Click(Object sender, EventArgs e)
        {
            var folderPath = funcs.ChooseFolder();
            // A null or empty result leaves the form exactly as it was.
            if (String.IsNullOrEmpty(folderPath)) return;
            remove.Visible = false;
            Extract.Visible = false;
            langFile.Text = null;
            cSize.Text = null;
            // Clearing empties the fields, both lists and the export folder, including rofsPath,
            // which is why the path is assigned only afterwards.
            clear.PerformClick();
            rofsPath.Text = folderPath;
            // A folder is accepted as ROFS2 only if this file exists under it.
            string filePath = rofsPath.Text + "\\resource\\Bootdata\\languages.txt";

            if (!File.Exists(filePath))
            {
                MessageBox.Show("所选路径未包含有效的ROFS2文件" + Environment.NewLine + "请重新选择目录.");
                rofsPath.Text = null;
                remove.Visible = false;
            }
            else if (rofsPath.Text.Equals(extractedTxt.Text))
            {
                MessageBox.Show("ROFS2路径不能与导出语言的保存路径相同." +
                                Environment.NewLine + "请重新选择目录.");
                extractedTxt.Text = null;
                Extract.Visible = false;
                langFile.Text = null;
                cSize.Text = null;
            }
            else
            {
                // The new path must reach the helper before the worker reads through it.
                funcs.updateValues(rofsPath.Text, extractedTxt.Text, langToRemove.Text, fullLangTxt.Text, defaultValue.Text);
                DisableEnableButtons(false);
                // File reads and the directory walk run on a pool thread, and controls are touched
                // only inside Invoke.
                ThreadPool.QueueUserWorkItem(
                    state =>
                    {
                        Invoke(new Action (delegate
                    {
                        statusLabel.Text = "正在读取文件...";
                        DisableEnableButtons(false);
                    }));
                        var langFileTemp = funcs.LangFileToString(filePath);
                        var langListTemp = funcs.LangFileToList(filePath);
                        var defaultLangTemp = funcs.detectDefault();
                        // Measured once per browse and copied into firstSize as the baseline for
                        // the deleted-size figure.
                        lastSize = funcs.GetDirectorySize(rofsPath.Text + Path.DirectorySeparatorChar);
                        firstSize = lastSize;
                        var cSizeTemp = funcs.updateFolderSize(lastSize);

                        Invoke(new Action(delegate
                        {
                            // Items are appended without clearing here because the earlier clear
                            // click already emptied both lists.
                            langToRemove.Items.AddRange(langListTemp.ToArray());
                            defaultValue.Items.AddRange(langListTemp.ToArray());
                            langFile.Text = langFileTemp;
                            defaultValue.Text = defaultLangTemp;
                            cSize.Text = cSizeTemp;
                        }));
                        Invoke(new Action(delegate
                    {
                        statusLabel.Text = "准备就绪.";
                        DisableEnableButtons(true);
                    }));
                    });
                DisableEnableButtons(true);
                rofs2FolderChosen = true;
                remove.Visible = true;
                // Extract appears only when an export folder has also been chosen.
                if (exportFolderChosen) Extract.Visible = true;
            }
        }

        private void BrowseExt_Click(object sender, EventArgs e)
        {
            var folderPath = funcs.ChooseFolder();
            if (String.IsNullOrEmpty(folderPath)) return;
            extractedTxt.Text = folderPath;
            // The paths are compared as exact strings; a match rejects the export folder and
            // leaves Extract hidden.
            if (rofsPath.Text.Equals(extractedTxt.Text))
            {
                MessageBox.Show("ROFS2路径不能与导出语言的保存路径相同." +
                                Environment.NewLine + "请重新选择目录.");
                extractedTxt.Text = null;
            }
            else
            {
                exportFolderChosen = true;
                if (rofs2FolderChosen) Extract.Visible = true;
            }
        }

        private void remove_Click(object sender, EventArgs e)
        {
            // Both checks return before any work is queued, so nothing is deleted without a path
            // and a resolved language.
            if (rofsPath.Text.Equals(""))
            {
                MessageBox.Show("ROFS2路径丢失. 请点击浏览选择路径.");
                return;
            }
            if (langToRemove.Text.Equals("") || fullLangTxt.Text.Equals(""))
            {
                MessageBox.Show("语言信息丢失.");
                return;
            }
            // Matching this code or name only shows a warning, and the deletion still goes ahead.
            if (langToRemove.Text.Equals("01") || fullLangTxt.Text.Equals("Enlish"))
            {
                MessageBox.Show("注意, 如果选择删除Enlish,可能会导致您的手机不能开机");
            }
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    Invoke(new Action(delegate
                    {
                        statusLabel.Text = "正在删除文件...";
                        DisableEnableButtons(false);
                    }));

                    // Files are deleted first and the code is then removed from languages.txt, so
                    // rereading the file shows the list without it.
                    funcs.RemoveLangFiles();
                    funcs.removeCodeFromTxt();

                    var langFileTemp = funcs.LangFileToString(Path.Combine(rofsPath.Text, "resource\\Bootdata\\languages.txt"));

                    Invoke(new Action(delegate
                    {
                        langFile.Text = langFileTemp;
                    }));
                    funcs.convertLangFile();
                    string filePath = rofsPath.Text + "\\resource\\Bootdata\\languages.txt";
                    // The list and default are rebuilt from the file after convertLangFile has
                    // run.
                    var langListTemp = funcs.LangFileToList(filePath);
                    var defaultLangTemp = funcs.detectDefault();
                    long newSize = funcs.GetDirectorySize(rofsPath.Text + Path.DirectorySeparatorChar);
                    Invoke(new Action(delegate
                  {
                      newSizeTxt.Text = funcs.updateFolderSize(newSize);
                      // Measured against firstSize, so the figure grows across several removals in
                      // one session.
                      long deletedSize = firstSize - newSize;
                      deletedNow.Text = funcs.updateFolderSize(deletedSize);
                      // Both lists are cleared before refilling so the removed code no longer
                      // appears.
                      langToRemove.Items.Clear();
                      defaultValue.Items.Clear();
                      langToRemove.Items.AddRange(langListTemp.ToArray());
                      defaultValue.Items.AddRange(langListTemp.ToArray());
                      DisableEnableButtons(true);
                      statusLabel.Text = "完成...";
                  }));
                });
            // These run on the UI thread as soon as the work is queued; the worker later replaces
            // the status text when it finishes.
            newSizeLbl.Visible = true;
            newSizeTxt.Visible = true;
            sizeClearLbl.Visible = true;
            deletedNow.Visible = true;
            statusLabel.Text = "All " + fullLangTxt.Text + " 语言文件已删除并将默认语言设置为 " + defaultValue.Text + ".";
        }

        private void Extract_Click(object sender, EventArgs e)
        {
            if (rofsPath.Text.Equals(""))
            {
                MessageBox.Show("ROFS2路径丢失. 请点击浏览选择路径.");
                return;
            }
            if (langToRemove.Text.Equals("") || fullLangTxt.Text.Equals(""))
            {
                MessageBox.Show("语言信息丢失.");
                return;
            }
            ThreadPool.QueueUserWorkItem(
                state =>
                {
                    Invoke(new Action(delegate
                    {
                        statusLabel.Text = "正在复制文件..";
                        DisableEnableButtons(false);
                    }));
                    // Copying uses the paths and code already held by the helper, not values
                    // passed here.
                    funcs.copyFileCreateFolders();
                    Invoke(new Action(delegate
                    {
                        statusLabel.Text = "完成复制.";
                        DisableEnableButtons(true);
                    }));
                    // Measures the whole export folder, so files already there count toward the
                    // reported size.
                    lastSize = funcs.GetDirectorySize(extractedTxt.Text + Path.DirectorySeparatorChar);
                    var extractedSize = funcs.updateFolderSize(lastSize);
                    Invoke(new Action(delegate
                                          {
                                              statusLabel.Text = fullLangTxt.Text + " 成功导出 (" + extractedSize +
                                                                 ")";
                                          }));
                });
        }

        private void clear_Click(object sender, EventArgs e)
        {
            // Setting these texts fires TextChangedEvent, so the helper's stored values are
            // blanked too.
            rofsPath.Text = null;
            langFile.Text = null;
            langToRemove.Text = null;
            defaultValue.Text = null;
            fullLangTxt.Text = null;
            cSize.Text = null;
            remove.Visible = false;
            extractedTxt.Text = null;
            exportFolderChosen = false;
            newSizeLbl.Visible = false;
            newSizeTxt.Visible = false;
            sizeClearLbl.Visible = false;
            deletedNow.Visible = false;
            langToRemove.Items.Clear();
            defaultValue.Items.Clear();
            statusLabel.Text = "准备就绪";
        }

        private void langToRemove_TextChanged(object sender, EventArgs e)
        {
            // Blank or whitespace-only codes are ignored, so clearing the field shows no error.
            if (!langToRemove.Text.Trim().Equals(string.Empty))
            {
                try
                {
                    // The full name comes from the helper's CodeToString dictionary, and a code
                    // missing from it throws KeyNotFoundException.
                    fullLangTxt.Text = funcs.CodeToString[langToRemove.Text];
                }
                catch (KeyNotFoundException)
                {
                    DialogResult result = MessageBox.Show("languages.txt文件已损坏或者暂时支持此语种. \n" +
					"请联系我 (contact@support.example) 获取更多信息.",
                        "错误", MessageBoxButtons.RetryCancel);
                    // Retry resends the field values to the helper, while Cancel resets the whole
                    // form.
                    if (result == DialogResult.Retry) TextChangedEvent(sender, e);
                    else
                    {
                        clear.PerformClick();
                    }
                }
            }
        }


        private void funcs_Report(object sender, OperationProgress e)
        {
            Invoke(new Action(delegate
                                  {
                                      // Invoke blocks the reporting thread until the bar is set,
                                      // and Progress must lie in the bar's default 0 to 100 range
                                      // or the setter throws.
                                      progressBar.Value = e.Progress;
                                  }));
        }

        private void funcs_ExceptionFired(object sender, ExceptionEventArgs e)
        {
            // Only the exception's message is shown, and the operation that raised it is not
            // stopped here.
            MessageBox.Show(e.ExceptionFired.Message);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            funcs.Log("Closing Application.");
            funcs.closeStreamWriter();
        }

        /// <summary>
        /// Switches the five action buttons together; visibility is set separately, so a hidden
        /// button can still be enabled.
        /// </summary>
        private void DisableEnableButtons(bool state)
        {
            Browse.Enabled = state;
            BrowseExt.Enabled = state;
            Extract.Enabled = state;
            remove.Enabled = state;
            clear.Enabled = state;
        }
    }
}
