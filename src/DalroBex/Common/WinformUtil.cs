using System;
using System.Drawing;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace DalroBex.Common
{
    /// <summary>
    /// 窗体和网络的常用操作
    /// </summary>
    public class WinformUtil
    {
        /// <summary>
        /// 是否有可用的网络连接
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Ping主机，能连通返回“连接”，否则返回原因
        /// </summary>
        /// <param name="host">主机名或IP</param>
        /// <returns></returns>
        public string CmdPing(string host)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = ping.Send(host, 3000);
                    return reply.Status == IPStatus.Success ? "连接" : reply.Status.ToString();
                }
            }
            catch (Exception e)
            {
                return e.GetBaseException().Message;
            }
        }

        /// <summary>
        /// 第一块硬盘的序列号；没有WMI时（Mono）为本机的machine-id
        /// </summary>
        /// <returns></returns>
        public string GetDiskID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_DiskDrive"))
                {
                    foreach (ManagementObject disk in searcher.Get())
                    {
                        return disk["SerialNumber"].ToString().Trim();
                    }
                }
                return "";
            }
            catch (NotImplementedException)
            {
                return File.ReadAllText("/etc/machine-id").Trim();
            }
        }

        /// <summary>
        /// 窗体高于工作区时截到工作区高度
        /// </summary>
        /// <param name="form"></param>
        public void SetWorkHeight(Form form)
        {
            int height = Screen.PrimaryScreen.WorkingArea.Height;
            if (form.Height > height)
            {
                form.Height = height;
            }
        }

        /// <summary>
        /// 窗体在工作区居中
        /// </summary>
        /// <param name="form"></param>
        public void SetMid(Form form)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
        }

        /// <summary>
        /// 最小化到托盘
        /// </summary>
        /// <param name="form"></param>
        public void NormalToMinimized(Form form)
        {
            form.WindowState = FormWindowState.Minimized;
            form.Hide();
        }

        /// <summary>
        /// 从托盘还原
        /// </summary>
        /// <param name="form"></param>
        public void MinimizedToNormal(Form form)
        {
            form.Show();
            form.WindowState = FormWindowState.Normal;
            form.Activate();
        }

        /// <summary>
        /// 铺满工作区，已铺满时还原到w×h并居中
        /// </summary>
        /// <param name="form"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        public void MaxOrRestoreForm(Form form, int w, int h)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            if (form.Bounds == area)
            {
                form.Size = new Size(w, h);
                SetMid(form);
            }
            else
            {
                form.Bounds = area;
            }
        }

        /// <summary>
        /// 关闭主窗体前确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show("确定要退出易房大师吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                e.Cancel = true;
            }
        }
    }
}
