/*
 * Deletes or extracts one language's resource files under an ROFS2 folder tree, edits its
 * languages.txt, and keeps a daily log. The constructor stores the paths and language values,
 * loads the code-to-name table and opens the log writer; updateValues later swaps those values
 * without reopening anything. RemoveLangFiles and copyFileCreateFolders build a list of wildcard
 * matches and fixed paths from the same fields, then delete or copy each existing entry, logging
 * it and raising Report. Caught failures are logged and raised through ExceptionFired, and the log
 * writer stays open until closeStreamWriter is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using RLT;
using RLT.Properties;

namespace RLT
{
    class ProjectUtils
    {
        public delegate void ExceptionsEvents(object sender, ExceptionEventArgs e);
        public delegate void OperationProgressReport(object sender, OperationProgress e);
        /// <summary>
        /// Raised for each exception caught in this class, always with DisplayToUser set to true.
        /// </summary>
        public event ExceptionsEvents ExceptionFired;
        public event OperationProgressReport Report;

        /// <summary>
        /// LangName is joined into file names such as T9&lt;name&gt;.dll, while LangCode serves
        /// both as part of file extensions and as a folder name.
        /// </summary>
        string rofs2Path, extractedPath, LangCode, LangName, defaultLang;
        string logFileName, logDirectory;

        /// <summary>
        /// Built once in the constructor from the embedded language list; maps each code to its
        /// name and includes an empty-string key.
        /// </summary>
        public Dictionary<string, string> CodeToString { get; set; }

        /// <summary>
        /// Starting folder for ChooseFolder, replaced by each accepted selection so the next dialog
        /// opens there.
        /// </summary>
        private string lastFolder = Application.StartupPath;

        /// <summary>
        /// Opened in the constructor and kept open for the object's lifetime; Log writes through it
        /// until closeStreamWriter closes it.
        /// </summary>
        StreamWriter logWriter;

        public ProjectUtils(string rofs2Path, string extractedPath, string LangCode, string LangName, string defaultLang)
        {
            this.rofs2Path = rofs2Path;
            this.extractedPath = extractedPath;
            this.LangCode = LangCode;
            this.LangName = LangName.ToLower();
            this.defaultLang = defaultLang;
            CodeToString = ResourceFileToDic();

            logDirectory = Application.StartupPath + "\\logs";
            // The short date is culture-formatted, and slashes are replaced because they cannot
            // appear in a file name; every run on the same day shares one log file.
            logFileName = logDirectory + "\\logfile_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".log";

            if (!Directory.Exists(logDirectory))
                Directory.CreateDirectory(logDirectory);

            // An existing log for today is appended to, so entries from earlier runs are kept.
            if (File.Exists(logFileName))
            {
                logWriter = File.AppendText(logFileName);
            }
            else
                logWriter = new StreamWriter(logFileName);

            Log("Application Started");
        }

        /// <summary>
        /// Replaces the path and language fields read by later delete, copy and languages.txt
        /// calls; CodeToString and the log file are left as they were.
        /// </summary>
        public void updateValues(string rofs2, string extract, string code, string name, string defaultCode)
        {
            rofs2Path = rofs2;
            extractedPath = extract;
            LangCode = code;
            LangName = name.ToLower();
            defaultLang = defaultCode;
        }

        /// <summary>
        /// Splits each line at its first space into key and value, so a line "x y z" gives key "x"
        /// and value "y z". A line with no space makes IndexOf return -1 and Substring throw, and a
        /// repeated code makes Add throw.
        /// </summary>
        public Dictionary<string, string> ResourceFileToDic()
        {
            Dictionary<string, string> codeNameDic = new Dictionary<string, string>();
            StringReader reader = new StringReader(Resources.allLanguages);
            string s;
            while ((s = reader.ReadLine()) != null)
            {
                string code = s.Substring(0, s.IndexOf(" "));
                string name = s.Substring(s.IndexOf(" ") + 1);
                codeNameDic.Add(code, name);
            }
            // The empty key lets a lookup with an empty code return an empty name instead of
            // throwing KeyNotFoundException.
            codeNameDic.Add("", "");
            return codeNameDic;
        }

        /// <summary>
        /// Returns the text before the first comma of a line containing ",d"; if several lines
        /// match, the last one wins, and an empty string comes back when none does.
        /// </summary>
        public string detectDefault()
        {
            string line;
            string def = string.Empty;

            // Opened outside the try, so a missing file throws to the caller instead of raising
            // ExceptionFired.
            TextReader reader = new StreamReader(rofs2Path + "\\resource\\Bootdata\\languages.txt");
            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Contains(",d"))
                        def = line.Substring(0, line.IndexOf(","));
                }
            }
            catch (Exception e)
            {
                Log("Exception Message: " + e.Message + ", Source: " + e.Source);
                if (ExceptionFired != null)
                {
                    ExceptionFired(this, new ExceptionEventArgs(e, true));
                }
            }

            // Reached even after a read error, because the catch does not rethrow.
            reader.Close();

            return def;
        }

        /// <summary>
        /// Returns the selected path, or null when the dialog is cancelled or closed.
        /// </summary>
        public string ChooseFolder()
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.ShowNewFolderButton = true;
            folder.SelectedPath = lastFolder;
            folder.Description = "选择目录:";

            if (folder.ShowDialog() == DialogResult.OK)
            {
                lastFolder = folder.SelectedPath;
                folder.Dispose();
                return lastFolder;
            }
            else
            {
                folder.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Returns each non-empty line in order; a line containing ",d" is cut at its first comma,
        /// so "a,d" becomes "a", while other lines stay whole. After a read error the lines
        /// gathered so far are returned.
        /// </summary>
        public List<string> LangFileToList(string filePath)
        {
            StreamReader reader = new StreamReader(filePath);
            string line;

            List<string> items = new List<string>();

            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Equals(""))
                    {
                    }
                    else
                    {
                        if (line.Contains(",d"))
                        {
                            line = line.Substring(0, line.IndexOf(","));
                        }

                        items.Add(line);
                    }
                }
            }
            catch (Exception e)
            {
                Log("Exception Message: " + e.Message + ", Source: " + e.Source);
                if (ExceptionFired != null)
                {
                    ExceptionFired(this, new ExceptionEventArgs(e, true));
                }
            }
            reader.Close();

            return items;
        }

        /// <summary>
        /// Returns the whole file as one string, or null if reading fails after the file opens; the
        /// open itself is outside the try and can throw.
        /// </summary>
        public string LangFileToString(string filePath)
        {
            StreamReader reader = new StreamReader(filePath);
            string read = null;

            try
            {
                read = reader.ReadToEnd();
            }
            catch (Exception e)
            {
                Log("Exception Message: " + e.Message + ", Source: " + e.Source);
                if (ExceptionFired != null)
                {
                    ExceptionFired(this, new ExceptionEventArgs(e, true));
                }
            }
            reader.Close();

            return read;
        }

        /// <summary>
        /// Sums the byte lengths of every file GetFilesRecursive finds under the path, including
        /// nested folders; unreadable folders contribute nothing.
        /// </summary>
        public long GetDirectorySize(string path)
        {
            List<string> files = GetFilesRecursive(path);

            long size = 0;
            foreach (string name in files)
            {
                if (Directory.Exists(name))
                    GetDirectorySize(name);
                else
                {
                    FileInfo info = new FileInfo(name);
                    size += info.Length;
                }
            }

            return size;
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack instead of recursion and returns file
        /// paths only, never directories.
        /// </summary>
        private List<string> GetFilesRecursive(string path)
        {
            // Store results in the file results list.
            List<string> result = new List<string>();

            // Store a stack of our directories.
            Stack<string> stack = new Stack<string>();

            // Add initial directory.
            stack.Push(path);

            // Continue while there are directories to process
            while (stack.Count > 0)
            {
                // Get top directory
                string dir = stack.Pop();

                // A missing or unreadable directory is skipped along with everything below it, so
                // a nonexistent start path yields an empty list.
                try
                {
                    // Add all files at this directory to the result List.
                    result.AddRange(Directory.GetFiles(dir, "*.*"));

                    // Add all directories at this directory.
                    foreach (string dn in Directory.GetDirectories(dir))
                    {
                        stack.Push(dn);
                    }
                }
                catch
                {
                    // Could not open the directory
                }
            }

            return result;
        }

        /// <summary>
        /// Converts bytes to megabytes. When more than three digits follow the point, it cuts the
        /// value to two decimals and adds " Mb", so 1500000 bytes gives 1.430511474609375 and then
        /// "1.43 Mb". Shorter values such as 1.5 come back as "1.5" with no unit.
        /// </summary>
        public string updateFolderSize(long size)
        {
            double megabytes = (double)size / 1024 / 1024;
            string text = megabytes.ToString();
            if (text.Substring(text.IndexOf('.') + 1).Length > 3)
                text = text.Substring(0, text.IndexOf('.') + 3) + " Mb";

            return text;
        }

        /// <summary>
        /// Deletes the files and folders tied to LangCode and LangName under rofs2Path: wildcard
        /// matches across all subfolders, three per-language folders and a set of fixed file paths,
        /// with progress raised after each step.
        /// </summary>
        public void RemoveLangFiles()
        {
            // For deleting all R*** langcode file in all folders
            string[] rFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.r" + LangCode,
                SearchOption.AllDirectories);

            // For deleting all H*** langcode file in all folders
            string[] hFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.h" + LangCode,
                SearchOption.AllDirectories);

            // For deleting all O*** langcode file in all folders
            string[] oFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.o0" + (LangCode.Length > 2 ? LangCode : "0" + LangCode),
                SearchOption.AllDirectories);

            // For deleting all RSC langcode file in all folders
            string[] rscFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*_" + LangCode + ".rsc",
                SearchOption.AllDirectories);

            string result;
            List<string> rofs2Paths = new List<string>();
            List<String> folderPaths = new List<String>();

            // Add string array to files list
            rofs2Paths.AddRange(rFiles);
            rofs2Paths.AddRange(hFiles);
            // The o-file pattern pads a two-digit code with a zero, so "01" searches "*.o0001"
            // while "123" searches "*.o0123"; both put four digits after the "o".
            rofs2Paths.AddRange(oFiles);
            rofs2Paths.AddRange(rscFiles);

            // Add string value to file list
            result = rofs2Path + "\\resource\\applicationhelps\\" + LangCode;
            // Folders go in their own list because they are removed with a recursive
            // Directory.Delete instead of File.Delete.
            folderPaths.Add(result);

            result = rofs2Path + "\\resource\\xhtml\\" + LangCode;
            folderPaths.Add(result);

            result = rofs2Path + "\\private\\101F4CD2\\Content\\" + LangCode;
            folderPaths.Add(result);

            // Fixed paths are added whether or not they exist; the loop checks existence first, so
            // absent ones are skipped.
            result = rofs2Path + "\\sys\\bin\\T9" + LangName + ".dll";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\sys\\bin\\Zi8" + LangName + ".dll";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\resource\\qwerty\\PtiQwerty" + LangName + ".rsc";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\resource\\multitap\\Pti" + LangName + ".rsc";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputitutconfig_" + LangName + ".rsc";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputhwrwindowconfiginfo_" + LangCode + ".rsc";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputvkbwindowconfiginfo_" + LangCode + ".rsc";
            rofs2Paths.Add(result);

            result = rofs2Path + "\\sys\\bin\\Elocl." + LangCode;
            rofs2Paths.Add(result);

            int iFile = 0;
            int iFolder = 0;

            bool continueOperation = true;

            Log(string.Format("Delete Operation Started, Lang. Code: {0}, ROFS2 Path: {1}",
                LangCode, rofs2Path));

            // Each pass handles at most one file and one folder and advances both indexes until
            // both lists are done. With eleven files and three folders, the first three passes
            // each take a pair and the next eight take files only.
            while (continueOperation)
            {
                if (iFile < rofs2Paths.Count)
                {
                    if (System.IO.File.Exists(rofs2Paths[iFile]))
                    {
                        try
                        {
                            System.IO.File.Delete(rofs2Paths[iFile]);
                            // Only deleted paths are logged by name; failed ones are logged with
                            // the exception text.
                            Log(rofs2Paths[iFile]);
                        }
                        catch (Exception e)
                        {
                            Log("Exception Message: " + e.Message + ", Source: " + e.Source + 
                                ", File Name: " + rofs2Paths[iFile]);
                            if (ExceptionFired != null)
                            {
                                ExceptionFired(this, new ExceptionEventArgs(e, true));
                            }
                        }
                    }
                    // Advanced even when the file was missing or the delete failed, so one failure
                    // never stalls the loop.
                    iFile++;
                }

                if (iFolder < folderPaths.Count)
                {
                    if (System.IO.Directory.Exists(folderPaths[iFolder]))
                    {
                        try
                        {
                            System.IO.Directory.Delete(folderPaths[iFolder], true);
                            Log(folderPaths[iFolder]);
                        }
                        catch (Exception e)
                        {
                            Log("Exception Message: " + e.Message + ", Source: " + e.Source + 
                                ", File Name: " + folderPaths[iFolder] + ", (Trying again)");

                            if (ExceptionFired != null)
                            {
                                ExceptionFired(this, new ExceptionEventArgs(e, true));
                            }
                            // One retry after a 5 ms pause; if it also fails the folder stays, and
                            // a successful retry is not logged.
                            System.Threading.Thread.Sleep(5);
                            try
                            {
                                System.IO.Directory.Delete(folderPaths[iFolder], true);
                            }
                            catch (Exception h)
                            {
                                Log("Exception Message: " + h.Message + ", Source: " + h.Source + 
                                    ", File Name: " + folderPaths[iFolder]);

                                if (ExceptionFired != null)
                                {
                                    ExceptionFired(this, new ExceptionEventArgs(h, true));
                                }
                            }

                        }
                    }
                    iFolder++;
                }

                if (Report != null)
                {
                    // Reports processed entries over all entries, so 7 of 20 gives 35, and the
                    // final pass gives 100 because both indexes reach their counts.
                    Report(this, new OperationProgress(iFile + iFolder, rofs2Paths.Count + folderPaths.Count, "Unknown File Name"));
                }

                if ((iFile >= rofs2Paths.Count) && (iFolder >= folderPaths.Count))
                {
                    continueOperation = false;
                }
            }
            Log("Delete Operation Completed.");
        }

        /// <summary>
        /// Rewrites languages.txt without lines whose first comma field equals LangCode, and moves
        /// the ",d" default marker to the line equal to defaultLang. Lines "a,d", "b", "c" with
        /// LangCode "b" and defaultLang "c" become "a" and "c,d".
        /// </summary>
        public void removeCodeFromTxt()
        {
            string line;
            string newText = "";
            TextReader reader = new StreamReader(Path.Combine(rofs2Path, "resource\\Bootdata\\languages.txt"));
            while ((line = reader.ReadLine()) != null)
            {
                if (!line.Split(',')[0].Equals(LangCode))
                {
                    // The marker is stripped from every kept line first, so only the defaultLang
                    // line ends up with it; such a line also loses everything after its first
                    // comma.
                    if (line.Contains(",d"))
                        line = line.Substring(0, line.IndexOf(','));
                    // Compared against the whole line, so a line still holding other comma fields
                    // never matches and gets no marker.
                    if (line.Length > 0 && line.Equals(defaultLang))
                        line = line + ",d";
                    newText = newText + line;
                    newText = newText + Environment.NewLine;
                }
            }
            reader.Close();
            try
            {
                // Drops the trailing newline before trimming. When no line was kept, LastIndexOf
                // returns -1, Remove throws, and the catch leaves newText empty, so the file is
                // rewritten as one empty line.
                newText = newText.Remove(newText.LastIndexOf(Environment.NewLine));
                newText = newText.TrimEnd();
                newText = newText.TrimStart();

            }
            catch (Exception)
            {
                // DONT GIVE ANY INFO ABOUT ERROR
            }
            // A StreamWriter given only a path overwrites the file in UTF-8 without a byte order
            // mark, and WriteLine adds one final newline.
            TextWriter writer = new StreamWriter(Path.Combine(rofs2Path, "resource\\Bootdata\\languages.txt"));
            writer.WriteLine(newText);
            writer.Close();
        }

        /// <summary>
        /// Reads languages.txt with Encoding.Default and rewrites it in place as UTF-16
        /// (Encoding.Unicode); WriteLine adds another newline after the text.
        /// </summary>
        public void convertLangFile()
        {
            string txt;
            using (StreamReader reader = new StreamReader(Path.Combine(rofs2Path, "resource\\Bootdata\\languages.txt"), Encoding.Default))
            {
                txt = reader.ReadToEnd();
            }

            using (StreamWriter writer = new StreamWriter(Path.Combine(rofs2Path, "resource\\Bootdata\\languages.txt"), false, Encoding.Unicode))
            {
                writer.WriteLine(txt);
            }
        }

        /// <summary>
        /// Copies the language's files from rofs2Path into the same relative locations under
        /// extractedPath, creating folders as needed. Besides the entries RemoveLangFiles deletes,
        /// the list takes in the ChnPRC matches, the core and t9rel dlls, the latin config and the
        /// spi file.
        /// </summary>
        public void copyFileCreateFolders()
        {
            string[] rFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.r" + LangCode,
                SearchOption.AllDirectories);

            string[] hFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.h" + LangCode,
                SearchOption.AllDirectories);

            string[] oFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.o0" + (LangCode.Length > 2 ? LangCode : "0" + LangCode),
                SearchOption.AllDirectories);

            string[] rscFiles = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*_" + LangCode + ".rsc",
                SearchOption.AllDirectories);

            string[] ChnPRC = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*ChnPRC*.*",
                SearchOption.AllDirectories);

            string result;
            List<string> items = new List<string>();

            items.AddRange(rFiles);
            items.AddRange(hFiles);
            items.AddRange(oFiles);
            items.AddRange(rscFiles);
            items.AddRange(ChnPRC);

            // Add string value to file list
            result = rofs2Path + "\\resource\\applicationhelps\\" + LangCode;
            // Adds the folder's contents file by file; a folder that does not exist adds nothing.
            items.AddRange(GetFilesRecursive(result));

            result = rofs2Path + "\\resource\\xhtml\\" + LangCode;
            items.AddRange(GetFilesRecursive(result));

            result = rofs2Path + "\\private\\101F4CD2\\Content\\" + LangCode;
            items.AddRange(GetFilesRecursive(result));

            result = rofs2Path + "\\sys\\bin\\Zi8" + LangName + ".dll";
            items.Add(result);

            result = rofs2Path + "\\sys\\bin\\Zi8Core.dll";
            items.Add(result);

            result = rofs2Path + "\\sys\\bin\\T9" + LangName + ".dll";
            items.Add(result);

            result = rofs2Path + "\\sys\\bin\\T9Core.dll";
            items.Add(result);

            result = rofs2Path + "\\sys\\bin\\t9rel.dll";
            items.Add(result);

            result = rofs2Path + "\\resource\\qwerty\\PtiQwerty" + LangName + ".rsc";
            items.Add(result);

            result = rofs2Path + "\\resource\\multitap\\Pti" + LangName + ".rsc";
            items.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputitutconfig_" + LangName + ".rsc";
            items.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputitutconfig_latin.rsc";
            items.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputhwrwindowconfiginfo_" + LangCode + ".rsc";
            items.Add(result);

            result = rofs2Path + "\\resource\\plugins\\peninputvkbwindowconfiginfo_" + LangCode + ".rsc";
            items.Add(result);

            result = rofs2Path + "\\private\\10009d8f\\ecom-2-0.spi";
            items.Add(result);

            result = rofs2Path + "\\sys\\bin\\Elocl." + LangCode;
            items.Add(result);

            // Int32.Parse throws FormatException for a non-numeric code before any copying starts.
            // Codes 1 to 9 lose their leading zeros in the srsf names, so "01" gives srsf_0_1.bin,
            // while "31" or "00" is used as written.
            int iLangCode = Int32.Parse(LangCode);
            string unpaddedLangCode = iLangCode.ToString();
            if ((iLangCode > 0) && (iLangCode < 10))
            {
                result = rofs2Path + "\\system\\data\\srsf_0_" + unpaddedLangCode + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_1_" + unpaddedLangCode + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_2_" + unpaddedLangCode + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_4_" + unpaddedLangCode + ".bin";
                items.Add(result);

            }
            else
            {
                result = rofs2Path + "\\system\\data\\srsf_0_" + LangCode + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_1_" + LangCode + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_2_" + LangCode + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_4_" + LangCode + ".bin";
                items.Add(result);
            }

            Log(string.Format("开始复制, 语言代码: {0}, ROFS2路径: {1}, 导出路径: {2}",
                LangCode, rofs2Path, extractedPath));

            // Missing paths raise no progress event, so progress moves in jumps and stays below
            // 100 when the last entries are absent; with 40 items, an existing 10th item reports
            // 25.
            for (int i = 0; i < items.Count; i++)
            {
                if (File.Exists(items[i]))
                {
                    // copyFile reports its own failures, and the path is logged here even when the
                    // copy failed.
                    copyFile(items[i]);
                    Log(items[i]);
                    if (Report != null)
                    {
                        Report(this, new OperationProgress(i + 1, items.Count, "Unknown File Name"));
                    }
                }
            }

            Log("完成复制.");
        }

        /// <summary>
        /// Builds the destination by cutting rofs2Path and one separator off the source: with
        /// rofs2Path "C:\r", the path "C:\r\sys\bin\x.dll" becomes "sys\bin\x.dll" under
        /// extractedPath. This holds only when each element starts with rofs2Path and a separator.
        /// </summary>
        private void copyFile(string Element)
        {
            string destFilename = Element.Substring(rofs2Path.Length + 1);
            destFilename = Path.Combine(extractedPath, destFilename);
            string pathOnly = Path.GetDirectoryName(destFilename);
            try
            {
                if (!Directory.Exists(pathOnly))
                {
                    Directory.CreateDirectory(pathOnly);
                }
                // An existing destination file is overwritten.
                if (File.Exists(Element))
                    System.IO.File.Copy(Element, destFilename, true);
            }
            catch (Exception e)
            {
                Log("Exception Message: " + e.Message + ", Source: " + e.Source 
                    + ", File Name: " + Element);

                if (ExceptionFired != null)
                    ExceptionFired(this, new ExceptionEventArgs(e, true));
            }

        }

        /// <summary>
        /// Writes one line prefixed with the short local time and flushes at once, so entries
        /// survive if the process ends without closeStreamWriter; returns false after a write
        /// failure.
        /// </summary>
        public bool Log(string msg)
        {
            try
            {
                logWriter.WriteLine("[" + DateTime.Now.ToShortTimeString() + "]: " + msg);
                logWriter.Flush();

                return true;
            }
            catch (Exception ex)
            {
                // The error file is overwritten each time, so it holds only the latest failure
                // message.
                StreamWriter errorWriter = new StreamWriter(logDirectory + "\\errlog.log");
                errorWriter.WriteLine(ex.Message);
                errorWriter.Close();

                // Also reached from the constructor's first Log call, before any handler can be
                // attached.
                if (ExceptionFired != null)
                    ExceptionFired(this, new ExceptionEventArgs(ex, true));

                return false;
            }
        }

        /// <summary>
        /// Must be the last call on the object; any later Log call fails on the closed writer and
        /// goes through the errlog.log path.
        /// </summary>
        public void closeStreamWriter()
        {
            logWriter.Close();
        }
    }
}
