using System.Diagnostics;

namespace DalroBex.Common
{
    public class Tool
    {
        /// <summary>
        /// 获取正在运行的WebIM进程，没有则返回null
        /// </summary>
        /// <returns></returns>
        public static Process GetWebImProcess()
        {
            Process[] processes = Process.GetProcessesByName("WebIM");
            return processes.Length > 0 ? processes[0] : null;
        }
    }
}
