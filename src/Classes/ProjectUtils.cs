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
        public delegate void ExecptionsEvents(object sender, ExceptionEventArgs e);
        public delegate void OperationProgressReport(object sender, OperationProgress e);
        public event ExecptionsEvents ExceptionFired;
        public event OperationProgressReport Report;

        string rofs2Path, extractedPath, LangCode, LangName, defaultLang;
        string logFileName, logDirectory;

        public Dictionary<string, string> CodeToString { get; set; }

        private string lastFolder = Application.StartupPath;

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
            logFileName = logDirectory + "\\logfile_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".log";

            if (!Directory.Exists(logDirectory))
                Directory.CreateDirectory(logDirectory);

            if (File.Exists(logFileName))
            {
                logWriter = File.AppendText(logFileName);
            }
            else
                logWriter = new StreamWriter(logFileName);

            Log("Application Started");
        }

        public void updateValues(string rofs2, string extract, string code, string name, string defaultCode)
        {
            rofs2Path = rofs2;
            extractedPath = extract;
            LangCode = code;
            LangName = name.ToLower();
            defaultLang = defaultCode;
        }

        public Dictionary<string, string> ResourceFileToDic()
        {
            Dictionary<string, string> nameCodeDic = new Dictionary<string, string>();
            StringReader strreader = new StringReader(Resources.allLanguages);
            string s;
            while ((s = strreader.ReadLine()) != null)
            {
                string tmp = s.Substring(0, s.IndexOf(" "));
                string name = s.Substring(s.IndexOf(" ") + 1);
                nameCodeDic.Add(tmp, name);
            }
            nameCodeDic.Add("", "");
            return nameCodeDic;
        }

        public string detectDefault()
        {
            string dummy;
            string def = string.Empty;

            TextReader dummyReader = new StreamReader(rofs2Path + "\\resource\\Bootdata\\languages.txt");
            try
            {
                while ((dummy = dummyReader.ReadLine()) != null)
                {
                    if (dummy.Contains(",d"))
                        def = dummy.Substring(0, dummy.IndexOf(","));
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

            dummyReader.Close();

            return def;
        }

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

        public List<string> LangFileToList(string filePath)
        {
            StreamReader dummyReader = new StreamReader(filePath);
            string dummy;

            List<string> items = new List<string>();

            try
            {
                while ((dummy = dummyReader.ReadLine()) != null)
                {
                    if (dummy.Equals(""))
                    {
                    }
                    else
                    {
                        if (dummy.Contains(",d"))
                        {
                            dummy = dummy.Substring(0, dummy.IndexOf(","));
                        }

                        items.Add(dummy);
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
            dummyReader.Close();

            return items;
        }

        public string LangFileToString(string filePath)
        {
            StreamReader dummyReader = new StreamReader(filePath);
            string read = null;

            try
            {
                read = dummyReader.ReadToEnd();
            }
            catch (Exception e)
            {
                Log("Exception Message: " + e.Message + ", Source: " + e.Source);
                if (ExceptionFired != null)
                {
                    ExceptionFired(this, new ExceptionEventArgs(e, true));
                }
            }
            dummyReader.Close();

            return read;
        }

        public long GetDirectorySize(string p)
        {
            List<string> files = GetFilesRecursive(p);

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

        private List<string> GetFilesRecursive(string b)
        {
            // 1.
            // Store results in the file results list.
            List<string> result = new List<string>();

            // 2.
            // Store a stack of our directories.
            Stack<string> stack = new Stack<string>();

            // 3.
            // Add initial directory.
            stack.Push(b);

            // 4.
            // Continue while there are directories to process
            while (stack.Count > 0)
            {
                // A.
                // Get top directory
                string dir = stack.Pop();

                try
                {
                    // B
                    // Add all files at this directory to the result List.
                    result.AddRange(Directory.GetFiles(dir, "*.*"));

                    // C
                    // Add all directories at this directory.
                    foreach (string dn in Directory.GetDirectories(dir))
                    {
                        stack.Push(dn);
                    }
                }
                catch
                {
                    // D
                    // Could not open the directory
                }
            }

            return result;
        }

        public string updateFolderSize(long size)
        {
            double q = (double)size / 1024 / 1024;
            string w = q.ToString();
            if (w.Substring(w.IndexOf('.') + 1).Length > 3)
                w = w.Substring(0, w.IndexOf('.') + 3) + " Mb";

            return w;
        }

        public void RemoveLangFiles()
        {
            // For deleting all R*** langcode file in all folders
            string[] R_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.r" + LangCode,
                SearchOption.AllDirectories);

            // For deleting all H*** langcode file in all folders
            string[] H_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.h" + LangCode,
                SearchOption.AllDirectories);

            // For deleting all O*** langcode file in all folders
            string[] O_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.o0" + (LangCode.Length > 2 ? LangCode : "0" + LangCode),
                SearchOption.AllDirectories);

            // For deleting all RSC langcode file in all folders
            string[] RSC_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*_" + LangCode + ".rsc",
                SearchOption.AllDirectories);

            string result;
            List<string> rofs2Paths = new List<string>();
            List<String> folderPaths = new List<String>();

            // Add string array to files list
            rofs2Paths.AddRange(R_txT);
            rofs2Paths.AddRange(H_txT);
            rofs2Paths.AddRange(O_txT);
            rofs2Paths.AddRange(RSC_txT);

            // Add string value to file list
            result = rofs2Path + "\\resource\\applicationhelps\\" + LangCode;
            folderPaths.Add(result);

            result = rofs2Path + "\\resource\\xhtml\\" + LangCode;
            folderPaths.Add(result);

            result = rofs2Path + "\\private\\101F4CD2\\Content\\" + LangCode;
            folderPaths.Add(result);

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

            while (continueOperation)
            {
                if (iFile < rofs2Paths.Count)
                {
                    if (System.IO.File.Exists(rofs2Paths[iFile]))
                    {
                        try
                        {
                            System.IO.File.Delete(rofs2Paths[iFile]);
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
                    Report(this, new OperationProgress(iFile + iFolder, rofs2Paths.Count + folderPaths.Count, "Unknown File Name"));
                }

                if ((iFile >= rofs2Paths.Count) && (iFolder >= folderPaths.Count))
                {
                    continueOperation = false;
                }
            }
            Log("Delete Operation Completed.");
        }

        public void removeCodeFromTxt()
        {
            string dummy;
            string dummy2 = "";
            TextReader dummyReader = new StreamReader(Path.Combine(rofs2Path, "resource\\Bootdata\\languages.txt"));
            while ((dummy = dummyReader.ReadLine()) != null)
            {
                if (!dummy.Split(',')[0].Equals(LangCode))
                {
                    if (dummy.Contains(",d"))
                        dummy = dummy.Substring(0, dummy.IndexOf(','));
                    if (dummy.Length > 0 && dummy.Equals(defaultLang))
                        dummy = dummy + ",d";
                    dummy2 = dummy2 + dummy;
                    dummy2 = dummy2 + Environment.NewLine;
                }
            }
            dummyReader.Close();
            try
            {
                dummy2 = dummy2.Remove(dummy2.LastIndexOf(Environment.NewLine));
                dummy2 = dummy2.TrimEnd();
                dummy2 = dummy2.TrimStart();

            }
            catch (Exception)
            {
                // DONT GIVE ANY INFO ABOUT ERROR
            }
            TextWriter dummyWriter = new StreamWriter(Path.Combine(rofs2Path, "resource\\Bootdata\\languages.txt"));
            dummyWriter.WriteLine(dummy2);
            dummyWriter.Close();
        }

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

        public void copyFileCreateFolders()
        {
            string[] R_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.r" + LangCode,
                SearchOption.AllDirectories);

            string[] H_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.h" + LangCode,
                SearchOption.AllDirectories);

            string[] O_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*.o0" + (LangCode.Length > 2 ? LangCode : "0" + LangCode),
                SearchOption.AllDirectories);

            string[] RSC_txT = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*_" + LangCode + ".rsc",
                SearchOption.AllDirectories);

            string[] ChnPRC = Directory.GetFiles(rofs2Path + Path.DirectorySeparatorChar, "*ChnPRC*.*",
                SearchOption.AllDirectories);

            string result;
            List<string> items = new List<string>();

            items.AddRange(R_txT);
            items.AddRange(H_txT);
            items.AddRange(O_txT);
            items.AddRange(RSC_txT);
            items.AddRange(ChnPRC);

            // Add string value to file list
            result = rofs2Path + "\\resource\\applicationhelps\\" + LangCode;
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

            int iLangCode = Int32.Parse(LangCode);
            string LanCode2 = iLangCode.ToString();
            if ((iLangCode > 0) && (iLangCode < 10))
            {
                result = rofs2Path + "\\system\\data\\srsf_0_" + LanCode2 + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_1_" + LanCode2 + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_2_" + LanCode2 + ".bin";
                items.Add(result);

                result = rofs2Path + "\\system\\data\\srsf_4_" + LanCode2 + ".bin";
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

            for (int i = 0; i < items.Count; i++)
            {
                if (File.Exists(items[i]))
                {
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
                StreamWriter tmpSW = new StreamWriter(logDirectory + "\\errlog.log");
                tmpSW.WriteLine(ex.Message);
                tmpSW.Close();

                if (ExceptionFired != null)
                    ExceptionFired(this, new ExceptionEventArgs(ex, true));

                return false;
            }
        }

        public void closeStreamWriter()
        {
            logWriter.Close();
        }
    }
}
