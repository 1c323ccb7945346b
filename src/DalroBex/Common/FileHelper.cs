using System.IO;

namespace DalroBex.Common
{
    /// <summary>
    /// 文件名处理
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// 获取扩展名，不含“.”
        /// </summary>
        /// <param name="file">文件名</param>
        /// <returns></returns>
        public static string GetExtension(string file)
        {
            return Path.GetExtension(file).TrimStart('.');
        }
    }
}
