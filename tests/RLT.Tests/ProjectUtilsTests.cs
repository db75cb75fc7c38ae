/*
 * Tests ProjectUtils directly against files in the temp folder. xUnit makes a new instance for
 * each test, so every test gets fresh random root and export paths, and Dispose removes them. A
 * test builds a tree with MakeTree, passes paths and language choices through updateValues, and
 * hooks ExceptionFired or Report. It then calls the extract step or the remove steps in order and
 * checks what ended up on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace RLT.Tests
{
    /// <summary>
    /// xUnit calls Dispose after each test.
    /// </summary>
    public class ProjectUtilsTests : IDisposable
    {
        // Made as Form1 makes it, then given its values as Form1.TextChangedEvent gives them.
        private readonly ProjectUtils utils = new ProjectUtils("", "", "", "", "");
        /// <summary>
        /// Neither folder is created here; a test decides whether each one exists.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string export = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            // Called before the folders are deleted.
            utils.closeStreamWriter();
            foreach (string dir in new[] { root, export })
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
        }

        // Each file holds its own relative path; returns the bytes written.
        private long MakeTree(string languages, params string[] files)
        {
            // Characters equal bytes here because File.WriteAllText writes UTF-8 with no BOM and
            // the paths are ASCII. For example, "resource/apps/calc.r01" with languages "01,d"
            // gives 22 + 4 = 26.
            long size = 0;
            foreach (string file in files)
            {
                string path = Path.Combine(root, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file);
                size += file.Length;
            }
            // languages.txt is written last, so it replaces any same-named file in the list.
            Directory.CreateDirectory(Path.Combine(root, "resource", "Bootdata"));
            File.WriteAllText(Path.Combine(root, "resource", "Bootdata", "languages.txt"), languages);
            return size + languages.Length;
        }

        private string LangFile()
        {
            // Built with backslashes, so it only resolves as a path on Windows.
            return root + "\\resource\\Bootdata\\languages.txt";
        }

        private void FailOnException()
        {
            // Assert.Fail throws inside whichever ProjectUtils call raised the event, so the test
            // fails at that point.
            utils.ExceptionFired += (sender, e) => Assert.Fail(e.ExceptionFired.ToString());
        }

        [Fact]
        public void LanguageCodeGivesItsFullName()
        {
            // The keys mix two-digit, three-digit and two-letter codes. An unknown code throws
            // instead of returning null.
            Assert.Equal("English", utils.CodeToString["01"]);
            Assert.Equal("Basque", utils.CodeToString["102"]);
            Assert.Equal("Afar", utils.CodeToString["aa"]);
            Assert.Throws<KeyNotFoundException>(() => utils.CodeToString["99"]);
        }

        [Fact]
        public void OpeningAFolderReadsItsLanguagesAndSize()
        {
            // On a case-sensitive file system Languages.txt is another file, and not the one the tool reads.
            long size = MakeTree("01\r\n\r\n02,d\r\n31\r\n", "resource/apps/calc.r01", "sys/bin/deep/er/x.dll",
                "resource/Bootdata/Languages.txt");
            // The arguments as these tests use them: source folder, export folder, language code,
            // language name, default code.
            utils.updateValues(root, "", "", "", "");
            FailOnException();

            // The text comes back unchanged.
            Assert.Equal("01\r\n\r\n02,d\r\n31\r\n", utils.LangFileToString(LangFile()));
            // Blank lines are dropped and the ",d" suffix is removed.
            Assert.Equal(new[] { "01", "02", "31" }, utils.LangFileToList(LangFile()));
            // The code marked ",d" is the default.
            Assert.Equal("02", utils.detectDefault());
            // The expected total counts Languages.txt as its own file: 22 + 21 + 31 + 16 = 90.
            Assert.Equal(size, utils.GetDirectorySize(root + Path.DirectorySeparatorChar));
        }

        [Fact]
        public void FolderSizeIsShownInMegabytes()
        {
            // 3500000 / 1048576 = 3.3379, shown as 3.33, so the value is cut at two decimals, not
            // rounded.
            Assert.Equal("3.33 Mb", utils.updateFolderSize(3500000));
        }

        [Fact]
        public void ExtractCopiesTheLanguageFilesWithTheirFolders()
        {
            // Code 31 appears in extensions, folder names and file name parts. The language name
            // "PrcChinese" matches "Prcchinese" in a file name, so matching ignores case.
            string[] wanted =
            {
                "resource/apps/calc.r31", "resource/xhtml/31/help/index.htm", "sys/bin/Zi8Core.dll", "sys/bin/Elocl.31",
                "system/data/srsf_1_31.bin", "private/10009d8f/ecom-2-0.spi", "resource/qwerty/PtiQwertyprcchinese.rsc",
                "resource/plugins/hwr_31.rsc"
            };
            MakeTree("01,d\r\n31", wanted);
            // Adds to the same root and rewrites languages.txt unchanged. v3100.rsc holds "31" but
            // must not count as a match.
            MakeTree("01,d\r\n31", "resource/apps/calc.r02", "resource/xhtml/02/index.htm", "resource/apps/v3100.rsc");
            utils.updateValues(root, export, "31", "PrcChinese", "01");
            FailOnException();

            utils.copyFileCreateFolders();

            foreach (string file in wanted)
                Assert.Equal(file, File.ReadAllText(Path.Combine(export, file)));
            Assert.False(File.Exists(Path.Combine(export, "resource/apps/calc.r02")));
            Assert.False(Directory.Exists(Path.Combine(export, "resource/xhtml/02")));
            Assert.False(File.Exists(Path.Combine(export, "resource/apps/v3100.rsc")));
        }

        [Fact]
        public void ExtractFindsOneDigitAndThreeDigitCodes()
        {
            // "02" must match the one-digit "_2" form, and "102" the "0102" suffix.
            MakeTree("01,d", "system/data/srsf_0_2.bin", "resource/apps/calc.o0102");
            FailOnException();

            utils.updateValues(root, export, "02", "French", "01");
            utils.copyFileCreateFolders();
            utils.updateValues(root, export, "102", "Basque", "01");
            utils.copyFileCreateFolders();

            Assert.True(File.Exists(Path.Combine(export, "system/data/srsf_0_2.bin")));
            Assert.True(File.Exists(Path.Combine(export, "resource/apps/calc.o0102")));
        }

        [Fact]
        public void ExtractErrorIsShownAndLogged()
        {
            MakeTree("01,d", "resource/apps/calc.r01");
            // The export path is a file, so creating folders under it must fail.
            File.WriteAllText(export, "a file, not a folder");
            List<ExceptionEventArgs> errors = new List<ExceptionEventArgs>();
            // Errors are collected rather than failing the test.
            utils.ExceptionFired += (sender, e) => errors.Add(e);
            utils.updateValues(root, export, "01", "English", "01");

            utils.copyFileCreateFolders();

            Assert.True(errors.Count > 0 && errors[0].DisplayToUser);
            Assert.Contains("Exception Message: " + errors[0].ExceptionFired.Message, ReadLog());
            // Dispose only deletes directories, so this file is removed here.
            File.Delete(export);
        }

        [Fact]
        public void RemoveDeletesTheLanguageAndRewritesLanguagesTxt()
        {
            MakeTree("01,d\r\n02\r\n31\r\n102", "resource/apps/calc.r02", "resource/apps/calc.r01",
                "resource/applicationhelps/02/help.htm", "sys/bin/Elocl.02", "sys/bin/Elocl.31",
                "resource/plugins/hwr_02.rsc", "resource/apps/v2002.rsc");
            List<int> progress = new List<int>();
            utils.Report += (sender, e) => progress.Add(e.Progress);
            // Removes French and makes 31 the new default.
            utils.updateValues(root, "", "02", "French", "31");
            FailOnException();

            utils.RemoveLangFiles();
            utils.removeCodeFromTxt();
            utils.convertLangFile();

            Assert.False(File.Exists(Path.Combine(root, "resource/apps/calc.r02")));
            Assert.False(File.Exists(Path.Combine(root, "sys/bin/Elocl.02")));
            // The whole language folder goes, not just the files in it.
            Assert.False(Directory.Exists(Path.Combine(root, "resource/applicationhelps/02")));
            Assert.True(File.Exists(Path.Combine(root, "resource/apps/calc.r01")));
            Assert.False(File.Exists(Path.Combine(root, "resource/plugins/hwr_02.rsc")));
            Assert.True(File.Exists(Path.Combine(root, "sys/bin/Elocl.31")));
            // v2002.rsc holds "02" but is kept.
            Assert.True(File.Exists(Path.Combine(root, "resource/apps/v2002.rsc")));
            Assert.Equal(new[] { "01", "31", "102" }, utils.LangFileToList(LangFile()));
            Assert.Equal("31", utils.detectDefault());
            byte[] bytes = File.ReadAllBytes(Path.Combine(root, "resource/Bootdata/languages.txt"));
            // FF FE is the UTF-16 little-endian byte order mark, followed by '0' from "01" as two
            // bytes.
            Assert.Equal(new byte[] { 0xFF, 0xFE, (byte)'0', 0 }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
            Assert.All(progress, p => Assert.InRange(p, 0, 100));
            // Progress stays within 0 to 100 and ends at 100.
            Assert.Equal(100, progress[progress.Count - 1]);

            // With no default chosen, no line is marked ",d".
            utils.updateValues(root, "", "31", "PrcChinese", "");
            // Removes 31, the current default, while an empty default is passed.
            utils.removeCodeFromTxt();
            Assert.Equal(new[] { "01", "102" }, utils.LangFileToList(LangFile()));
            Assert.Equal("", utils.detectDefault());
        }

        private static string ReadLog()
        {
            // FileShare.ReadWrite keeps the open from being refused while another handle has the
            // log open for writing.
            using (FileStream stream = new FileStream(FormTests.LogFile(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
