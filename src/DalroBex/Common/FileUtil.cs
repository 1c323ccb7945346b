/*
 * Static helpers that read, write, append, delete and list files and create folders. Read, Write
 * and Append try to open the file up to five times, sleeping 50 ms after each failed try. If the
 * file still cannot be opened they return an empty string or false instead of throwing, while
 * errors after the open propagate. Overloads without an Encoding pass Encoding.Default, and
 * ReadLines, Delete and GetFiles call File or Directory directly and rethrow what those throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace DalroBex.Common
{
    /// <summary>
    /// 文件基本操作
    /// </summary>
    public class FileUtil
    {
        public static string Read(string path)
        {
            return Read(path, Encoding.Default);
        }

        /// <summary>
        /// 读文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string Read(string path, Encoding encode)
        {
            // Stays null unless one of the five opens succeeds, and that null is what selects the
            // empty-string return below.
            FileStream fs = null;

            // A missing file also fails all five tries, so it costs 5 × 50 = 250 ms of sleeping
            // and then returns "" rather than throwing FileNotFoundException.
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // FileShare.Read lets others only read, so this open fails while another
                    // handle has the file open for writing, and the retries wait that out.
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                catch
                {
                    Thread.Sleep(50);
                    continue;
                }
                break;
            }
            // Only a failure to open reaches here; errors while decoding or reading are rethrown
            // from the catch below.
            if (fs == null)
                return "";

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(fs, encode);
                return sr.ReadToEnd();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sr.Close();
                fs.Close();
            }
        }

        public static string[] ReadLines(string path)
        {
            return ReadLines(path, Encoding.Default);
        }

        /// <summary>
        /// 读文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string[] ReadLines(string path, Encoding encode)
        {
            try
            {
                // Unlike Read there is no retry, so a locked or missing file throws straight away.
                return File.ReadAllLines(path, encode);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static bool Write(string path, string content)
        {
            return Write(path, content, Encoding.Default);
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static bool Write(string path, string content, Encoding encode)
        {
            FileStream fs = null;

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // FileMode.Create truncates an existing file to zero length before writing and
                    // creates a missing one; FileShare.ReadWrite lets other handles keep reading
                    // or writing it meanwhile.
                    fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                }
                catch
                {
                    Thread.Sleep(50);
                    continue;
                }
                break;
            }
            // False means only that the file could not be opened in five tries; a failure during
            // the write is thrown instead.
            if (fs == null)
                return false;

            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(fs, encode);
                sw.Write(content);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closing the writer flushes its buffered text, so the content reaches the file
                // only in this finally block.
                sw.Close();
                fs.Close();
            }
        }

        public static bool Append(string path, string content)
        {
            return Append(path, content, Encoding.Default);
        }

        /// <summary>
        /// 追加文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static bool Append(string path, string content, Encoding encode)
        {
            FileStream fs = null;

            for (int i = 0; i < 5; i++)
            {
                try
                {
                    // FileMode.Append creates a missing file and places the position at its end;
                    // .NET accepts it only together with FileAccess.Write.
                    fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                catch
                {
                    Thread.Sleep(50);
                    continue;
                }
                break;
            }
            if (fs == null)
                return false;

            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(fs, encode);
                sw.Write(content);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool Delete(string path)
        {
            try
            {
                // File.Delete does not throw when the file does not exist, so a missing file still
                // returns true.
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获得文件
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static string[] GetFiles(string dir)
        {
            try
            {
                // Returns full paths of the files directly in dir, without subfolders.
                return Directory.GetFiles(dir);
            }
            catch (DirectoryNotFoundException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获得文件
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static string[] GetFiles(string dir, string patt)
        {
            // Only dots are escaped. Any other regex characters in patt act as regex, and the
            // match covers the file name of each path Directory.GetFiles returns, without regard
            // to case.
            string sPattern = "(?i)^" + patt.Replace(".", "\\.") + "$";

            // Example: patt "report\d+.csv" becomes "(?i)^report\d+\.csv$", which matches
            // "Report12.CSV". The Regex is built before the try, so an invalid pattern throws
            // before the directory is read.
            Regex rgx = new Regex(sPattern);

            List<string> retList = new List<string>();

            try
            {

                string[] files = Directory.GetFiles(dir);

                foreach (string s in files)
                    if (rgx.IsMatch(Path.GetFileName(s)))
                        retList.Add(s);

            }
            catch (Exception e)
            {
                throw e;
            }
            return retList.ToArray();
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="dir"></param>
        public static void CreateDir(string dir)
        {
            // A dot in the part after the last backslash counts as a file path, and that part is
            // dropped, so a last folder named "v1.2" is not created; a file name alone leaves ".".
            int last = dir.LastIndexOf("\\");
            if (dir.Substring(last + 1).Contains("."))//判断是否为文件地址，如"\download\start.html"
            {
                // Example: "\download\start.html" becomes "\download\", keeping the trailing
                // backslash.
                dir = last < 0 ? "." : dir.Substring(0, last + 1);
            }
            if (!Directory.Exists(dir))
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(dir);
            }
        }
    }
}
