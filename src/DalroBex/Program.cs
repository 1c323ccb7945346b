using System;
using Skybound.Gecko;
using System.Windows.Forms;
using System.IO;

namespace DalroBex
{
    /// <summary>
    /// 应用程序的主入口点。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The cache directory is also the Gecko profile directory, so deleting it on every
            // start gives each run an empty profile.
            if (Directory.Exists(Application.StartupPath + "\\cache"))
            {
                Directory.Delete(Application.StartupPath + "\\cache", true);
            }
            Directory.CreateDirectory(Application.StartupPath + "\\cache");
            // Under Mono a dialog shown from a pool thread (备份完成, the update prompt) leaves a WinForms
            // SynchronizationContext on that thread, and HttpWebRequest's continuations posted there never run.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Xpcom must be initialized from the xulrunner folder before any Gecko control is
            // created in MainForm, and the profile directory is set before the form runs.
            Xpcom.Initialize(Application.StartupPath + "\\xulrunner");
            Xpcom.ProfileDirectory = Application.StartupPath + "\\cache";
            Application.Run(new MainForm());
        }
    }
}
