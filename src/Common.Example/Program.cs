using System;
using System.Drawing;
using System.Windows.Forms;
using Common;

namespace Common.Example
{
    /// <summary>
    /// 下载示例：把一个页面下载到文件，小窗口上的进度条跟随下载。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://localhost/ad.html";
            string file = args.Length > 1 ? args[1] : "ad.html";
            Form form = new Form();
            form.Text = "下载 " + url;
            form.ClientSize = new Size(360, 40);
            ProgressBar bar = new ProgressBar();
            bar.Dock = DockStyle.Fill;
            form.Controls.Add(bar);
            form.Shown += delegate
            {
                DownLoadFile.DownloadFile(url, file, bar);
                Console.WriteLine(url + " -> " + file + " (" + bar.Value + " bytes)");
                form.Close();
            };
            Application.Run(form);
        }
    }
}
