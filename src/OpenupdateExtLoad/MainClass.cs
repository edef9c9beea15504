/*
 * Runs as a launcher: when the conf/openupdate/integrate file next to the executable reads "1", it
 * merges a staged "updates" folder into the executable's folder and then prunes the emptied
 * subfolders. It then starts the program named in conf/openupdate/load and exits. The static
 * localPath, set first in Main, is the base for every later path.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace OpenupdateExtLoad
{
    class MainClass
    {
        private static string localPath;

        public static void Main(string[] args)
        {
            localPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Adds a trailing separator so plain concatenation such as localPath + "updates" forms
            // a child path, e.g. "/opt/app" becomes "/opt/app/".
            if (!localPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                localPath = localPath + Path.DirectorySeparatorChar;
            }
            if (getConfBool(localPath + "conf" + Path.DirectorySeparatorChar + "openupdate" + Path.DirectorySeparatorChar + "integrate")) {
                // Skips the merge when the staging folder has no top-level files and no
                // subfolders.
                if (Directory.Exists(localPath + "updates") && !isEmptyFolder(localPath + "updates")) {
                    moveDirectoryFiles(localPath + "updates", localPath);
                    // Only subfolders that no longer hold a file are deleted here, so files that
                    // failed to move stay in the staging folder and are retried on the next launch.
                    emptyDirectoryFromDirectory(localPath + "updates");
                }
            }
            StartProcess();
        }

        static void StartProcess()
        {
            ProcessStartInfo start;
            // The load file gives the program on its first line and an optional argument string on
            // its second; Trim per part drops any "\r". With three or more lines, only the first
            // is used and no arguments are passed.
            String[] arrStr = FileRead(localPath + "conf" + Path.DirectorySeparatorChar + "openupdate" + Path.DirectorySeparatorChar + "load").Trim().Split('\n');
            if (arrStr.Length == 2) {
                start = new ProcessStartInfo(arrStr[0].Trim(), arrStr[1].Trim());
            } else {
                start = new ProcessStartInfo(arrStr[0].Trim());
            }
            start.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            start.UseShellExecute = false;
            // The process handle is disposed at once; the launcher does not wait for the child.
            using (Process process = Process.Start(start)) {
            }
            // Exits with code -1 right after the start, whatever the child does.
            Environment.Exit(-1);
        }

        static bool getConfBool(String file)
        {
            // True only when the trimmed content is exactly "1"; a missing file throws and stops
            // the launch.
            return FileRead(file).Trim() == "1";
        }

        private static string FileRead(String file)
        {
            // FileShare.ReadWrite lets the read succeed while another process holds the file open
            // for writing.
            FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader sr = new StreamReader(fs);
            String str = sr.ReadToEnd();
            sr.Close();
            fs.Close();
            return str;
        }

        public static bool isEmptyFolder(String directory)
        {
            DirectoryInfo Dir = new DirectoryInfo(directory);
            FileInfo[] fil = Dir.GetFiles("*");
            // Checks only the top level: one file or one subfolder makes it non-empty.
            return fil.Length == 0 && Directory.GetDirectories(directory).Length == 0;
        }

        //stSourcePath:要移动的文件夹路径,stDestPath目标文件夹路径
        private static void moveDirectoryFiles(string stSourcePath, string stDestPath)
        {
            if (!stSourcePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                stSourcePath = stSourcePath + Path.DirectorySeparatorChar;
            }
            if (!stDestPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                stDestPath = stDestPath + Path.DirectorySeparatorChar;
            }
            string[] arrFiles = Directory.GetFiles(stSourcePath);                //获得源文件下所有文件并循环
            foreach (string s in arrFiles) {
                String fileName = Path.GetFileName(s);
                try {
                    // An existing target is deleted first because File.Move throws when the
                    // destination exists.
                    if (File.Exists(stDestPath + fileName)) {                    //若目标文件夹下存在该文件，则先删除该文件
                        File.Delete(stDestPath + fileName);
                    }
                    File.Move(stSourcePath + fileName, stDestPath + fileName);//重新移动文件夹到目标文件夹
                } catch (Exception) {
                }
            }
            string[] arrDirectory = Directory.GetDirectories(stSourcePath);
            foreach (String s in arrDirectory) {
                String directoryName = Path.GetFileName(s);
                try {
                    if (!Directory.Exists(stDestPath + directoryName)) {
                        Directory.CreateDirectory(stDestPath + directoryName);                    //目标目录不存在则新建目录
                    }
                    // Recursion mirrors the tree, e.g. updates/lib/a.dll lands in lib/a.dll under
                    // the destination.
                    moveDirectoryFiles(stSourcePath + directoryName, stDestPath + directoryName);//执行递归
                } catch (Exception) {
                }
            }
        }

        private static void emptyDirectoryFromDirectory(String path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                path = path + Path.DirectorySeparatorChar;
            }
            // Only top-level subfolders are examined; loose files in the root and the root folder
            // itself are kept.
            string[] arrDirectory = Directory.GetDirectories(path);
            foreach (String s in arrDirectory) {
                String directoryName = Path.GetFileName(s);
                try {
                    if (Directory.GetFiles(path + directoryName, "*", SearchOption.AllDirectories).Length == 0) {
                        // Recursive delete also removes any empty folders nested below.
                        Directory.Delete(path + directoryName, true);
                    }
                } catch (Exception) {
                }
            }
        }
    }
}
