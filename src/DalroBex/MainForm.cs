/*
 * Hosts a web application inside a borderless Windows Forms shell: a Gecko browser control shows
 * the site's login page and, after login, its main page, while picture-box buttons on a side
 * toolbar open tools, external pages and helper windows. The constructor exits the process when
 * there is no network connection. Load navigates the browser and starts a background update check.
 * From then on the page drives the host mostly through its document title: every title change runs
 * a fixed set of handlers, and each one acts only when the title carries its own marker, usually
 * in "marker|argument" form split on '|'. Two fields carry state between events: url records that
 * the logged-in layout is active, and isbackup blocks a second backup while one is running on a
 * pool thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DalroBex.Config;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using DalroBex.Common;
using System.Diagnostics;
using Skybound.Gecko;
using System.IO;

namespace DalroBex
{
    public class MainForm : Form
    {
        /// <summary>
        /// Win32 values used for the drag trick and for the window styles set in CreateParams;
        /// SC_MOVE + HTCAPTION adds up to 0xF012, the system-move command the shell sends as if the
        /// title bar had been grabbed.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        private const int SC_MOVE = 0xF010;
        private const int HTCAPTION = 0x0002;
        const int WS_CLIPCHILDREN = 0x2000000; 
        const int WS_MINIMIZEBOX = 0x00020000;  // Winuser.h中定义
        const int WS_MAXIMIZEBOX = 0x00010000;  // Winuser.h中定义
        const int WS_SYSMENU = 0x00080000;  // Winuser.h中定义
        const int CS_DBLCLKS = 0x8;

        [DllImport("User32.DLL", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        [DllImport("User32.DLL", EntryPoint = "ReleaseCapture")]
        private static extern bool ReleaseCapture();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.Panel PnlBorderTop;
        private System.Windows.Forms.Panel PnlBorderRight;
        private System.Windows.Forms.Panel PnlBorderBottom;
        private System.Windows.Forms.Panel PnlBorderLeft;
        private System.Windows.Forms.Panel PnlRight;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        /// <summary>
        /// Tracks whether EncryptSessionId has already rewritten the login title, so that a title
        /// it wrote itself is not encrypted a second time.
        /// </summary>
        private bool isEncryptSessionId = false;
        /// <summary>
        /// Set on the UI thread just before a backup starts and cleared by BackUpCallBack on the
        /// pool thread; while it is true, BackUp refuses a new request.
        /// </summary>
        private bool isbackup = false;
        private PictureBox picRightTop;
        private PictureBox pic_suoxiao;
        private PictureBox pic_fangda;
        private PictureBox pic_guanbi;
        private PictureBox pic_guanfangwangzhan;
        private PictureBox pic_shiyongbangzhu;
        private PictureBox pic_jisuangongju;
        private PictureBox pic_huiyiliaotian;
        private PictureBox pic_jiaoliuluntan;
        private PictureBox picLoginTop;
        private PictureBox pic_login_guanbi;
        private Panel pnlLoginBottom;
        private WebBrowser LoginWebBrowser;
        private Panel pnl_Login_Bottom_top;
        private PictureBox pic_zuce;
        private PictureBox pic_zaohuimima;
        private PictureBox pic_changeserver;
        private PictureBox pic_logo;
        private Panel PnlLeft;
        private ListBox CBServiceList;
        private PictureBox PServiceOK;
        private GeckoWebBrowser geckoWebBrowser1;
        private WinformUtil winformutil = new WinformUtil();
        private PictureBox loading;
        private PictureBox pic_huxingtu;
        /// <summary>
        /// Holds "首页" once IsLogin has switched to the full-size layout; pictureBox3_Click reads it
        /// to pick the restore size.
        /// </summary>
        private string url;
        /// <summary>
        /// Reused across title changes and recreated by UpdateMedia when it is null or the window
        /// has been disposed.
        /// </summary>
        private UpLoadMedia upLoadMedia;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the borderless layout. Four 2-pixel image panels are docked to the edges.
        /// PnlRight is a 39-pixel toolbar of window and tool buttons. PnlLeft holds the Gecko
        /// browser, the loading image, a hidden server list with its confirm button, the logo, and
        /// a bottom panel with the ad WebBrowser and three link buttons. Buttons with a Hand cursor
        /// swap images on MouseMove/MouseLeave, and that cursor also keeps them out of the drag
        /// wiring done by setTuoZhuai.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.PnlBorderTop = new System.Windows.Forms.Panel();
            this.PnlBorderRight = new System.Windows.Forms.Panel();
            this.PnlBorderBottom = new System.Windows.Forms.Panel();
            this.PnlBorderLeft = new System.Windows.Forms.Panel();
            this.PnlRight = new System.Windows.Forms.Panel();
            this.pic_huxingtu = new System.Windows.Forms.PictureBox();
            this.pic_jiaoliuluntan = new System.Windows.Forms.PictureBox();
            this.pic_guanfangwangzhan = new System.Windows.Forms.PictureBox();
            this.pic_shiyongbangzhu = new System.Windows.Forms.PictureBox();
            this.pic_jisuangongju = new System.Windows.Forms.PictureBox();
            this.pic_huiyiliaotian = new System.Windows.Forms.PictureBox();
            this.pic_guanbi = new System.Windows.Forms.PictureBox();
            this.pic_fangda = new System.Windows.Forms.PictureBox();
            this.pic_suoxiao = new System.Windows.Forms.PictureBox();
            this.picRightTop = new System.Windows.Forms.PictureBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.picLoginTop = new System.Windows.Forms.PictureBox();
            this.pic_login_guanbi = new System.Windows.Forms.PictureBox();
            this.pnlLoginBottom = new System.Windows.Forms.Panel();
            this.LoginWebBrowser = new System.Windows.Forms.WebBrowser();
            this.pnl_Login_Bottom_top = new System.Windows.Forms.Panel();
            this.pic_zuce = new System.Windows.Forms.PictureBox();
            this.pic_zaohuimima = new System.Windows.Forms.PictureBox();
            this.pic_changeserver = new System.Windows.Forms.PictureBox();
            this.pic_logo = new System.Windows.Forms.PictureBox();
            this.PnlLeft = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.PictureBox();
            this.CBServiceList = new System.Windows.Forms.ListBox();
            this.PServiceOK = new System.Windows.Forms.PictureBox();
            this.geckoWebBrowser1 = new Skybound.Gecko.GeckoWebBrowser();
            this.contextMenuStrip1.SuspendLayout();
            this.PnlRight.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_huxingtu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_jiaoliuluntan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_guanfangwangzhan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_shiyongbangzhu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_jisuangongju)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_huiyiliaotian)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_guanbi)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_fangda)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_suoxiao)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRightTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoginTop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_login_guanbi)).BeginInit();
            this.pnlLoginBottom.SuspendLayout();
            this.pnl_Login_Bottom_top.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_zuce)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_zaohuimima)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_changeserver)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_logo)).BeginInit();
            this.PnlLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PServiceOK)).BeginInit();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "易房大师";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(95, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(94, 22);
            this.toolStripMenuItem1.Text = "退出";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // PnlBorderTop
            // 
            this.PnlBorderTop.BackgroundImage = global::DalroBex.Resource1.border_top;
            this.PnlBorderTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PnlBorderTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PnlBorderTop.Location = new System.Drawing.Point(0, 0);
            this.PnlBorderTop.Margin = new System.Windows.Forms.Padding(0);
            this.PnlBorderTop.Name = "PnlBorderTop";
            this.PnlBorderTop.Size = new System.Drawing.Size(190, 2);
            this.PnlBorderTop.TabIndex = 4;
            // 
            // PnlBorderRight
            // 
            this.PnlBorderRight.BackgroundImage = global::DalroBex.Resource1.border_right;
            this.PnlBorderRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PnlBorderRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.PnlBorderRight.Location = new System.Drawing.Point(190, 0);
            this.PnlBorderRight.Margin = new System.Windows.Forms.Padding(0);
            this.PnlBorderRight.Name = "PnlBorderRight";
            this.PnlBorderRight.Size = new System.Drawing.Size(2, 498);
            this.PnlBorderRight.TabIndex = 5;
            // 
            // PnlBorderBottom
            // 
            this.PnlBorderBottom.BackgroundImage = global::DalroBex.Resource1.border_bottom;
            this.PnlBorderBottom.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PnlBorderBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.PnlBorderBottom.Location = new System.Drawing.Point(0, 496);
            this.PnlBorderBottom.Margin = new System.Windows.Forms.Padding(0);
            this.PnlBorderBottom.Name = "PnlBorderBottom";
            this.PnlBorderBottom.Size = new System.Drawing.Size(190, 2);
            this.PnlBorderBottom.TabIndex = 6;
            // 
            // PnlBorderLeft
            // 
            this.PnlBorderLeft.BackgroundImage = global::DalroBex.Resource1.border_left;
            this.PnlBorderLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PnlBorderLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.PnlBorderLeft.Location = new System.Drawing.Point(0, 2);
            this.PnlBorderLeft.Margin = new System.Windows.Forms.Padding(0);
            this.PnlBorderLeft.Name = "PnlBorderLeft";
            this.PnlBorderLeft.Size = new System.Drawing.Size(2, 494);
            this.PnlBorderLeft.TabIndex = 7;
            // 
            // PnlRight
            // 
            this.PnlRight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PnlRight.BackColor = System.Drawing.Color.White;
            this.PnlRight.BackgroundImage = global::DalroBex.Resource1.pnl_right;
            this.PnlRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PnlRight.Controls.Add(this.pic_huxingtu);
            this.PnlRight.Controls.Add(this.pic_jiaoliuluntan);
            this.PnlRight.Controls.Add(this.pic_guanfangwangzhan);
            this.PnlRight.Controls.Add(this.pic_shiyongbangzhu);
            this.PnlRight.Controls.Add(this.pic_jisuangongju);
            this.PnlRight.Controls.Add(this.pic_huiyiliaotian);
            this.PnlRight.Controls.Add(this.pic_guanbi);
            this.PnlRight.Controls.Add(this.pic_fangda);
            this.PnlRight.Controls.Add(this.pic_suoxiao);
            this.PnlRight.Controls.Add(this.picRightTop);
            this.PnlRight.Location = new System.Drawing.Point(152, 2);
            this.PnlRight.Name = "PnlRight";
            this.PnlRight.Size = new System.Drawing.Size(39, 490);
            this.PnlRight.TabIndex = 9;
            // 
            // pic_huxingtu
            // 
            this.pic_huxingtu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_huxingtu.Image = global::DalroBex.Resource1.hxt1;
            this.pic_huxingtu.Location = new System.Drawing.Point(0, 231);
            this.pic_huxingtu.Name = "pic_huxingtu";
            this.pic_huxingtu.Size = new System.Drawing.Size(36, 49);
            this.pic_huxingtu.TabIndex = 5;
            this.pic_huxingtu.TabStop = false;
            this.pic_huxingtu.Click += new System.EventHandler(this.pic_huxingtu_Click);
            this.pic_huxingtu.MouseLeave += new System.EventHandler(this.pic_huxingtu_MouseLeave);
            this.pic_huxingtu.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_huxingtu_MouseMove);
            // 
            // pic_jiaoliuluntan
            // 
            this.pic_jiaoliuluntan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_jiaoliuluntan.Image = global::DalroBex.Resource1.btn_jiaoliuluntan1;
            this.pic_jiaoliuluntan.Location = new System.Drawing.Point(0, 432);
            this.pic_jiaoliuluntan.Name = "pic_jiaoliuluntan";
            this.pic_jiaoliuluntan.Size = new System.Drawing.Size(36, 49);
            this.pic_jiaoliuluntan.TabIndex = 4;
            this.pic_jiaoliuluntan.TabStop = false;
            this.pic_jiaoliuluntan.Click += new System.EventHandler(this.pic_jiaoliuluntan_Click);
            this.pic_jiaoliuluntan.MouseLeave += new System.EventHandler(this.pic_jiaoliuluntan_MouseLeave);
            this.pic_jiaoliuluntan.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_jiaoliuluntan_MouseMove);
            // 
            // pic_guanfangwangzhan
            // 
            this.pic_guanfangwangzhan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_guanfangwangzhan.Image = global::DalroBex.Resource1.btn_guanfangwangzhan1;
            this.pic_guanfangwangzhan.Location = new System.Drawing.Point(0, 365);
            this.pic_guanfangwangzhan.Name = "pic_guanfangwangzhan";
            this.pic_guanfangwangzhan.Size = new System.Drawing.Size(36, 49);
            this.pic_guanfangwangzhan.TabIndex = 4;
            this.pic_guanfangwangzhan.TabStop = false;
            this.pic_guanfangwangzhan.Click += new System.EventHandler(this.pic_guanfangwangzhan_Click);
            this.pic_guanfangwangzhan.MouseLeave += new System.EventHandler(this.pic_guanfangwangzhan_MouseLeave);
            this.pic_guanfangwangzhan.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_guanfangwangzhan_MouseMove);
            // 
            // pic_shiyongbangzhu
            // 
            this.pic_shiyongbangzhu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_shiyongbangzhu.Image = global::DalroBex.Resource1.btn_shiyongbangzhu1;
            this.pic_shiyongbangzhu.Location = new System.Drawing.Point(-1, 298);
            this.pic_shiyongbangzhu.Name = "pic_shiyongbangzhu";
            this.pic_shiyongbangzhu.Size = new System.Drawing.Size(36, 49);
            this.pic_shiyongbangzhu.TabIndex = 4;
            this.pic_shiyongbangzhu.TabStop = false;
            this.pic_shiyongbangzhu.Click += new System.EventHandler(this.pic_shiyongbangzhu_Click);
            this.pic_shiyongbangzhu.MouseLeave += new System.EventHandler(this.pic_shiyongbangzhu_MouseLeave);
            this.pic_shiyongbangzhu.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_shiyongbangzhu_MouseMove);
            // 
            // pic_jisuangongju
            // 
            this.pic_jisuangongju.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_jisuangongju.Image = global::DalroBex.Resource1.btn_jisuangongju1;
            this.pic_jisuangongju.Location = new System.Drawing.Point(0, 164);
            this.pic_jisuangongju.Name = "pic_jisuangongju";
            this.pic_jisuangongju.Size = new System.Drawing.Size(36, 49);
            this.pic_jisuangongju.TabIndex = 4;
            this.pic_jisuangongju.TabStop = false;
            this.pic_jisuangongju.Click += new System.EventHandler(this.pic_jisuangongju_Click);
            this.pic_jisuangongju.MouseLeave += new System.EventHandler(this.pic_jisuangongju_MouseLeave);
            this.pic_jisuangongju.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_jisuangongju_MouseMove);
            // 
            // pic_huiyiliaotian
            // 
            this.pic_huiyiliaotian.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_huiyiliaotian.Image = global::DalroBex.Resource1.btn_huiyiliaotian1;
            this.pic_huiyiliaotian.Location = new System.Drawing.Point(0, 98);
            this.pic_huiyiliaotian.Name = "pic_huiyiliaotian";
            this.pic_huiyiliaotian.Size = new System.Drawing.Size(36, 49);
            this.pic_huiyiliaotian.TabIndex = 4;
            this.pic_huiyiliaotian.TabStop = false;
            this.pic_huiyiliaotian.Click += new System.EventHandler(this.pic_huiyiliaotian_Click);
            this.pic_huiyiliaotian.MouseLeave += new System.EventHandler(this.pic_huiyiliaotian_MouseLeave);
            this.pic_huiyiliaotian.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_huiyiliaotian_MouseMove);
            // 
            // pic_guanbi
            // 
            this.pic_guanbi.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_guanbi.Image = global::DalroBex.Resource1.btn_guanbi1;
            this.pic_guanbi.Location = new System.Drawing.Point(13, 51);
            this.pic_guanbi.Name = "pic_guanbi";
            this.pic_guanbi.Size = new System.Drawing.Size(23, 19);
            this.pic_guanbi.TabIndex = 3;
            this.pic_guanbi.TabStop = false;
            this.pic_guanbi.Click += new System.EventHandler(this.pic_guanbi_Click);
            this.pic_guanbi.MouseLeave += new System.EventHandler(this.pic_guanbi_MouseLeave);
            this.pic_guanbi.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_guanbi_MouseMove);
            // 
            // pic_fangda
            // 
            this.pic_fangda.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_fangda.Image = global::DalroBex.Resource1.btn_fangda1;
            this.pic_fangda.Location = new System.Drawing.Point(13, 26);
            this.pic_fangda.Name = "pic_fangda";
            this.pic_fangda.Size = new System.Drawing.Size(23, 19);
            this.pic_fangda.TabIndex = 2;
            this.pic_fangda.TabStop = false;
            this.pic_fangda.Click += new System.EventHandler(this.pic_fangda_Click);
            this.pic_fangda.MouseLeave += new System.EventHandler(this.pic_fangda_MouseLeave);
            this.pic_fangda.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_fangda_MouseMove);
            // 
            // pic_suoxiao
            // 
            this.pic_suoxiao.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_suoxiao.Image = global::DalroBex.Resource1.btn_suoxiao1;
            this.pic_suoxiao.Location = new System.Drawing.Point(13, 1);
            this.pic_suoxiao.Name = "pic_suoxiao";
            this.pic_suoxiao.Size = new System.Drawing.Size(23, 19);
            this.pic_suoxiao.TabIndex = 1;
            this.pic_suoxiao.TabStop = false;
            this.pic_suoxiao.Click += new System.EventHandler(this.pic_suoxiao_Click);
            this.pic_suoxiao.MouseLeave += new System.EventHandler(this.pic_suoxiao_MouseLeave);
            this.pic_suoxiao.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_suoxiao_MouseMove);
            // 
            // picRightTop
            // 
            this.picRightTop.Cursor = System.Windows.Forms.Cursors.Default;
            this.picRightTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.picRightTop.Image = global::DalroBex.Resource1.button_group;
            this.picRightTop.InitialImage = global::DalroBex.Resource1.button_group;
            this.picRightTop.Location = new System.Drawing.Point(0, 0);
            this.picRightTop.Name = "picRightTop";
            this.picRightTop.Size = new System.Drawing.Size(39, 80);
            this.picRightTop.TabIndex = 0;
            this.picRightTop.TabStop = false;
            // 
            // picLoginTop
            // 
            this.picLoginTop.Cursor = System.Windows.Forms.Cursors.Default;
            this.picLoginTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.picLoginTop.Image = global::DalroBex.Resource1.logintop;
            this.picLoginTop.InitialImage = global::DalroBex.Resource1.logintop;
            this.picLoginTop.Location = new System.Drawing.Point(0, 0);
            this.picLoginTop.Margin = new System.Windows.Forms.Padding(0);
            this.picLoginTop.Name = "picLoginTop";
            this.picLoginTop.Size = new System.Drawing.Size(143, 80);
            this.picLoginTop.TabIndex = 1;
            this.picLoginTop.TabStop = false;
            // 
            // pic_login_guanbi
            // 
            this.pic_login_guanbi.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_login_guanbi.Image = global::DalroBex.Resource1.btn_login_guanbi1;
            this.pic_login_guanbi.Location = new System.Drawing.Point(161, 0);
            this.pic_login_guanbi.Name = "pic_login_guanbi";
            this.pic_login_guanbi.Size = new System.Drawing.Size(19, 20);
            this.pic_login_guanbi.TabIndex = 2;
            this.pic_login_guanbi.TabStop = false;
            this.pic_login_guanbi.Click += new System.EventHandler(this.pic_login_guanbi_Click);
            this.pic_login_guanbi.MouseLeave += new System.EventHandler(this.pic_login_guanbi_MouseLeave);
            this.pic_login_guanbi.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_login_guanbi_MouseMove);
            // 
            // pnlLoginBottom
            // 
            this.pnlLoginBottom.Controls.Add(this.LoginWebBrowser);
            this.pnlLoginBottom.Controls.Add(this.pnl_Login_Bottom_top);
            this.pnlLoginBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlLoginBottom.Location = new System.Drawing.Point(0, 352);
            this.pnlLoginBottom.Name = "pnlLoginBottom";
            this.pnlLoginBottom.Size = new System.Drawing.Size(143, 138);
            this.pnlLoginBottom.TabIndex = 3;
            // 
            // LoginWebBrowser
            // 
            this.LoginWebBrowser.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.LoginWebBrowser.Location = new System.Drawing.Point(0, 20);
            this.LoginWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.LoginWebBrowser.Name = "LoginWebBrowser";
            this.LoginWebBrowser.ScrollBarsEnabled = false;
            this.LoginWebBrowser.Size = new System.Drawing.Size(143, 118);
            this.LoginWebBrowser.TabIndex = 1;
            // 
            // pnl_Login_Bottom_top
            // 
            this.pnl_Login_Bottom_top.BackgroundImage = global::DalroBex.Resource1.login_middle_bg;
            this.pnl_Login_Bottom_top.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnl_Login_Bottom_top.Controls.Add(this.pic_zuce);
            this.pnl_Login_Bottom_top.Controls.Add(this.pic_zaohuimima);
            this.pnl_Login_Bottom_top.Controls.Add(this.pic_changeserver);
            this.pnl_Login_Bottom_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_Login_Bottom_top.Location = new System.Drawing.Point(0, 0);
            this.pnl_Login_Bottom_top.Name = "pnl_Login_Bottom_top";
            this.pnl_Login_Bottom_top.Size = new System.Drawing.Size(143, 20);
            this.pnl_Login_Bottom_top.TabIndex = 0;
            // 
            // pic_zuce
            // 
            this.pic_zuce.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_zuce.Image = global::DalroBex.Resource1.btn_zuche1;
            this.pic_zuce.Location = new System.Drawing.Point(120, 0);
            this.pic_zuce.Name = "pic_zuce";
            this.pic_zuce.Size = new System.Drawing.Size(59, 20);
            this.pic_zuce.TabIndex = 0;
            this.pic_zuce.TabStop = false;
            this.pic_zuce.Click += new System.EventHandler(this.pic_zuce_Click);
            this.pic_zuce.MouseLeave += new System.EventHandler(this.pic_zuce_MouseLeave);
            this.pic_zuce.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_zuce_MouseMove);
            // 
            // pic_zaohuimima
            // 
            this.pic_zaohuimima.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_zaohuimima.Image = global::DalroBex.Resource1.btn_zhaohuimima1;
            this.pic_zaohuimima.Location = new System.Drawing.Point(59, 0);
            this.pic_zaohuimima.Name = "pic_zaohuimima";
            this.pic_zaohuimima.Size = new System.Drawing.Size(59, 20);
            this.pic_zaohuimima.TabIndex = 0;
            this.pic_zaohuimima.TabStop = false;
            this.pic_zaohuimima.Click += new System.EventHandler(this.pic_zaohuimima_Click);
            this.pic_zaohuimima.MouseLeave += new System.EventHandler(this.pic_zaohuimima_MouseLeave);
            this.pic_zaohuimima.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_zaohuimima_MouseMove);
            // 
            // pic_changeserver
            // 
            this.pic_changeserver.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_changeserver.Image = global::DalroBex.Resource1.btn_changeserver1;
            this.pic_changeserver.Location = new System.Drawing.Point(1, 0);
            this.pic_changeserver.Name = "pic_changeserver";
            this.pic_changeserver.Size = new System.Drawing.Size(59, 20);
            this.pic_changeserver.TabIndex = 0;
            this.pic_changeserver.TabStop = false;
            this.pic_changeserver.Click += new System.EventHandler(this.pic_changeserver_Click);
            this.pic_changeserver.MouseLeave += new System.EventHandler(this.pic_changeserver_MouseLeave);
            this.pic_changeserver.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_changeserver_MouseMove);
            // 
            // pic_logo
            // 
            this.pic_logo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pic_logo.Image = global::DalroBex.Resource1.logo;
            this.pic_logo.Location = new System.Drawing.Point(48, 17);
            this.pic_logo.Name = "pic_logo";
            this.pic_logo.Size = new System.Drawing.Size(89, 51);
            this.pic_logo.TabIndex = 4;
            this.pic_logo.TabStop = false;
            this.pic_logo.Click += new System.EventHandler(this.pic_logo_Click);
            // 
            // PnlLeft
            // 
            this.PnlLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PnlLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PnlLeft.BackgroundImage")));
            this.PnlLeft.Controls.Add(this.loading);
            this.PnlLeft.Controls.Add(this.CBServiceList);
            this.PnlLeft.Controls.Add(this.PServiceOK);
            this.PnlLeft.Controls.Add(this.pic_logo);
            this.PnlLeft.Controls.Add(this.geckoWebBrowser1);
            this.PnlLeft.Controls.Add(this.pnlLoginBottom);
            this.PnlLeft.Controls.Add(this.pic_login_guanbi);
            this.PnlLeft.Controls.Add(this.picLoginTop);
            this.PnlLeft.Location = new System.Drawing.Point(5, 2);
            this.PnlLeft.Name = "PnlLeft";
            this.PnlLeft.Size = new System.Drawing.Size(143, 490);
            this.PnlLeft.TabIndex = 8;
            // 
            // loading
            // 
            this.loading.Image = global::DalroBex.Resource1.loading;
            this.loading.Location = new System.Drawing.Point(18, 172);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(128, 15);
            this.loading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.loading.TabIndex = 10;
            this.loading.TabStop = false;
            // 
            // CBServiceList
            // 
            this.CBServiceList.FormattingEnabled = true;
            this.CBServiceList.ItemHeight = 12;
            this.CBServiceList.Items.AddRange(new object[] {
            "服务器1",
            "服务器2",
            "服务器3",
            "服务器4"});
            this.CBServiceList.Location = new System.Drawing.Point(26, 124);
            this.CBServiceList.Name = "CBServiceList";
            this.CBServiceList.Size = new System.Drawing.Size(120, 88);
            this.CBServiceList.TabIndex = 11;
            this.CBServiceList.Visible = false;
            // 
            // PServiceOK
            // 
            this.PServiceOK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PServiceOK.Image = global::DalroBex.Resource1.btn_changeserver1;
            this.PServiceOK.Location = new System.Drawing.Point(54, 260);
            this.PServiceOK.Name = "PServiceOK";
            this.PServiceOK.Size = new System.Drawing.Size(59, 20);
            this.PServiceOK.TabIndex = 10;
            this.PServiceOK.TabStop = false;
            this.PServiceOK.Visible = false;
            this.PServiceOK.Click += new System.EventHandler(this.PServiceOK_Click);
            // 
            // geckoWebBrowser1
            // 
            this.geckoWebBrowser1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.geckoWebBrowser1.Location = new System.Drawing.Point(-2, 82);
            this.geckoWebBrowser1.Name = "geckoWebBrowser1";
            this.geckoWebBrowser1.Size = new System.Drawing.Size(146, 274);
            this.geckoWebBrowser1.TabIndex = 0;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.BackgroundImage = global::DalroBex.Resource1.bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(192, 498);
            this.Controls.Add(this.PnlBorderLeft);
            this.Controls.Add(this.PnlBorderBottom);
            this.Controls.Add(this.PnlBorderTop);
            this.Controls.Add(this.PnlBorderRight);
            this.Controls.Add(this.PnlLeft);
            this.Controls.Add(this.PnlRight);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "易房大师";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.PnlRight.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_huxingtu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_jiaoliuluntan)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_guanfangwangzhan)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_shiyongbangzhu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_jisuangongju)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_huiyiliaotian)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_guanbi)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_fangda)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_suoxiao)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRightTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picLoginTop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_login_guanbi)).EndInit();
            this.pnlLoginBottom.ResumeLayout(false);
            this.pnl_Login_Bottom_top.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_zuce)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_zaohuimima)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_changeserver)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_logo)).EndInit();
            this.PnlLeft.ResumeLayout(false);
            this.PnlLeft.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PServiceOK)).EndInit();
            this.ResumeLayout(false);
        }

        public MainForm()
        {
            InitializeComponent();
            // A failed connection check ends the process before any window is shown; otherwise the
            // fixed host is pinged, and the result is not used.
            if (!winformutil.IsConnected())
            {
                MessageBox.Show("网络连接失败", "提示");
                // No message loop runs yet, so Application.Exit would not stop the form from opening.
                Environment.Exit(0);
                return;
            }
            else
            {
                winformutil.CmdPing("www.baidu.com");
            }
            // The closing handler is a static method, so CheckUpdate can unsubscribe it with a new
            // delegate instance and still remove it.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(WinformUtil.MainForm_FormClosing);
            this.StartPosition = FormStartPosition.CenterScreen;
            //隐藏右侧边栏
            PnlRight.Visible = false;
            PnlLeft.Width += 38;

            // Runs after InitializeComponent so that every designer control already exists;
            // controls added later get no drag handler.
            setTuoZhuai(this);

            geckoWebBrowser1.Navigating += new GeckoNavigatingEventHandler(geckoWebBrowser1_Navigating);
        }

        private void geckoWebBrowser1_DocumentCompleted(object sender, EventArgs e)
        {
            // On the login page this pre-fills the saved user and company id, then builds the
            // hidden "key" field as "登陆|" + the hidden "ss" value + "|" + the MD5 hash (as
            // produced by HashPasswordForStoringInConfigFile) of the disk id.
            if (geckoWebBrowser1.Url.ToString().ToLower().IndexOf("denglu.aspx") > 0)
            {
                // Creating an empty file first lets FileUtil.Read run on the first launch, when
                // the file is missing.
                if (!File.Exists(Application.StartupPath + "\\user.ini"))
                {
                    File.Create(Application.StartupPath + "\\user.ini").Close();
                }
                string userstr = FileUtil.Read(Application.StartupPath + "\\user.ini");
                string username, companyid,messagestr;
                // The file holds whatever the main page's "lid" field held at the last login; with
                // a comma, the first two parts fill "user" and "companyid", and without one the
                // fields are left as the page set them.
                if (userstr.Contains(","))
                {
                    username = userstr.Split(',')[0];
                    companyid = userstr.Split(',')[1];
                    geckoWebBrowser1.Document.GetElementById("user").SetAttribute("value", username);
                    geckoWebBrowser1.Document.GetElementById("companyid").SetAttribute("value", companyid);
                }
                messagestr = geckoWebBrowser1.Document.GetElementById("ss").GetAttribute("value").ToString();
                geckoWebBrowser1.Document.GetElementById("key").SetAttribute("value", "登陆|" + messagestr + "|" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(winformutil.GetDiskID(), "MD5"));

                // Shows the browser, which LoadGeckoWebBrowser hid, only once the login page has
                // finished loading, and swaps the loading image out for it.
                geckoWebBrowser1.Visible = true;
                loading.Visible = false;
            }
            if (geckoWebBrowser1.Url.ToString().ToLower().IndexOf("index.aspx") > 0)
            {
                // Empties the file and then writes "lid" from the main page into it, which gives
                // the login branch above its saved value on the next run.
                File.WriteAllText(Application.StartupPath + "\\user.ini", "");
                FileUtil.Write(Application.StartupPath + "\\user.ini", geckoWebBrowser1.Document.GetElementById("lid").GetAttribute("value").ToString());
            }
        }

        /// <summary>
        /// 加载页面
        /// </summary>
        private void LoadGeckoWebBrowser()
        {
            // Removing the handler before adding it keeps exactly one subscription, because
            // PServiceOK_Click calls this method again after each server switch.
            geckoWebBrowser1.DocumentCompleted -= new EventHandler(geckoWebBrowser1_DocumentCompleted);
            geckoWebBrowser1.DocumentCompleted += new EventHandler(geckoWebBrowser1_DocumentCompleted);
            // Navigation is asynchronous; the browser stays hidden behind the loading image until
            // DocumentCompleted reveals it on the login page.
            geckoWebBrowser1.Navigate(SysConfig.GetConfig().SiteIndex);
            geckoWebBrowser1.Visible = false;
            loading.Visible = true;
        }
        public void geckoWebBrowser1_Navigating(object o, GeckoNavigatingEventArgs e)
        {
        }
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Starts the first navigation before the update check is queued to the thread pool, so
            // a slow update server does not delay the page.
            LoadGeckoWebBrowser();

            CheckUpdate();
            geckoWebBrowser1.DocumentTitleChanged += new EventHandler(geckoWebBrowser1_DocumentTitleChanged);
            // The bottom WebBrowser shows the ad page from the configured site host.
            LoginWebBrowser.Navigate(SysConfig.GetConfig().SiteHost + "/ad.html");
        }

        /// <summary>
        /// 各种功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void geckoWebBrowser1_DocumentTitleChanged(object sender, EventArgs e)
        {
            // Every handler sees every title and tests its own marker, so one title may trigger
            // several of them; all of them except IsLogin split on '|' and read part [1].
            string title = geckoWebBrowser1.DocumentTitle;
            UpdateMedia(title);
            IsLogin(title);
            BackUp(title);
            IsBaiDu(title);
            IsPageSource(title);
            ShowFYImage(title);
        }

        /// <summary>
        /// 是否登陆
        /// </summary>
        /// <param name="title"></param>
        private void IsLogin(string title)
        {
            // Exact match, unlike the other handlers' Contains tests. Each match subtracts 38 and
            // adds 5, so from the constructor's 181 the panel becomes 148 pixels; a repeat match
            // shrinks it by another 33.
            if (title == "首页")
            {
                PnlRight.Visible = true;
                PnlLeft.Width -= 38;
                this.Width = 1024;
                this.Height = 768;
                // Collapsing picLoginTop and pnlLoginBottom to zero height, and moving the browser
                // to y = 0, hands the whole left panel to the main page.
                this.geckoWebBrowser1.Height = 763;
                this.winformutil.SetWorkHeight(this);
                PnlLeft.Width += 5;
                url = "首页";
                this.picLoginTop.Height = 0;
                this.pnlLoginBottom.Height = 0;
                pic_login_guanbi.Visible = false;
                pic_logo.Visible = false;
                geckoWebBrowser1.Location = new Point(-3, 0);
                winformutil.SetMid(this);
            }
        }
        /// <summary>
        /// 视频上传
        /// </summary>
        /// <param name="title"></param>
        private void UpdateMedia(string title)
        {
            // The upload window is kept between calls and is rebuilt only when it does not exist
            // or was closed.
            if (upLoadMedia == null || upLoadMedia.IsDisposed) upLoadMedia = new UpLoadMedia();
            if (title.Contains("视频"))
            {
                // Every video title copies the cookie text from the page's "uploadMediaCookies"
                // element before the action is chosen.
                upLoadMedia.Cookies = geckoWebBrowser1.Document.GetElementById("uploadMediaCookies").InnerHtml;
                if (title.Contains("选择视频"))
                {
                    upLoadMedia.action = "选择视频";
                }
                else if (title.Contains("上传视频"))
                {
                    upLoadMedia.action = "上传视频";
                }
                else if (title.Contains("查看视频"))//查看视频
                {
                    // A view request opens its own window and returns, so SelectMedia is not
                    // called for it.
                    ShowMedia showmedia = new ShowMedia(title.Split('|')[1]);
                    showmedia.Show();
                    return;
                }
                // Reached for select, for upload, and for any other title with the video marker,
                // in which case action keeps its previous value; for example "上传视频|abc" sets
                // fyguid to "abc" before SelectMedia.
                upLoadMedia.fyguid = title.Split('|')[1];
                upLoadMedia.SelectMedia();
            }
        }
        /// <summary>
        /// 是否百度
        /// </summary>
        /// <param name="title">标题</param>
        public void IsBaiDu(string title)
        {
            if (title.Contains("百度|"))
            {
                // For example "百度|house" yields "house", which is appended unencoded as the wd
                // query parameter of the search URL opened in a LiuLanQi window.
                string str = title.Split('|')[1];
                LiuLanQi f = new LiuLanQi("http://www.baidu.com/s?wd=" + str);
                f.Show();
            }
        }
        /// <summary>
        /// 是否页面源码
        /// </summary>
        /// <param name="title">标题</param>
        public void IsPageSource(string title)
        {
            if (title.Contains("来源网页|"))
            {
                // The text after the marker is used as the address, unchanged.
                string str = title.Split('|')[1];
                LiuLanQi f = new LiuLanQi(str);
                f.Show();
            }
        }
        /// <summary>
        /// 查看图片
        /// </summary>
        /// <param name="title"></param>
        private void ShowFYImage(string title)
        {
            if (title.Contains("查看图片"))
            {
                // Part [1] becomes the guid query value on the configured FyImage address.
                string guid = title.Split('|')[1];
                LiuLanQi f = new LiuLanQi(SysConfig.GetConfig().FyImage + "?guid=" + guid);
                f.Show();
            }
        }
        /// <summary>
        /// 会话
        /// </summary>
        /// <param name="title"></param>
        private void EncryptSessionId(string title)
        {
            if (title.Contains("登陆"))
            {
                // Two parts, or three with a blank third part, clear the flag so that the session
                // value in s[1] gets encrypted; a three-part title with a non-empty third part
                // keeps the flag, which is the form this method writes back.
                string[] s = title.Split('|');
                if (s.Length == 2)
                {
                    isEncryptSessionId = false;
                }    
                string ss = s[1];
                if (s.Length == 3 && s[2].Trim().Length < 1)
                {
                    isEncryptSessionId = false;
                } 
            
                if (!isEncryptSessionId)
                {
                    // Writes the AES-encrypted session value and the disk-id MD5 hash back into
                    // the page title, as "登陆|encrypted|hash".
                    string str = "登陆|" + Common.AES.Encrypt(ss) + "|" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(winformutil.GetDiskID(), "MD5");
                    geckoWebBrowser1.Document.Title = str;
                    isEncryptSessionId = true;
                }
            }
        }

        private void notifyIcon1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click restores the window from the tray; a right click opens the menu that
            // holds the exit item.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                winformutil.MinimizedToNormal(this);
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
               contextMenuStrip1.Show();
        }
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Assignment replaces the base window style instead of adding to it: there is no
                // caption or sizing frame, but minimize and the system menu stay, so the taskbar
                // can still minimize and restore the borderless form.
                cp.Style = WS_CLIPCHILDREN | WS_MINIMIZEBOX | WS_SYSMENU;
                cp.ClassStyle = CS_DBLCLKS;
                return cp;
            }
        }
        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="ctr"></param>
        private void setTuoZhuai(Control ctr)
        {
            // Walks the whole control tree recursively; every control except those with a Hand
            // cursor gets the drag handler, so clickable buttons keep their plain clicks.
            foreach (Control c in ctr.Controls)
            {
                if (c.Cursor != Cursors.Hand)
                {
                    c.MouseDown += new MouseEventHandler(tuoZhuai_MouseDown);
                }
                setTuoZhuai(c);
            }
        }
        private void tuoZhuai_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The mouse capture has to be released first, or the system-move command sent to the
            // form's handle would not start the drag.
            ReleaseCapture();
            SendMessage(Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
        }
        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            winformutil.NormalToMinimized(this);
        }
        /// <summary>
        /// 最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox3_Click(object sender, EventArgs e)
        {
            int w = 0;
            int h = 0;
            // Restore size is 1024×768 once logged in; before login 0 and 0 are passed to
            // MaxOrRestoreForm.
            if (url == "首页")
            {
                w = 1024;
                h = 768;
            }
            winformutil.MaxOrRestoreForm(this, w, h);
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// 委托
        /// </summary>
        private delegate void AsynMethodHandler();

        /// <summary>
        /// 检查更新
        /// </summary>
        private void CheckUpdate()
        {
            // The delegate runs on a thread-pool thread through BeginInvoke, so the HTTP request
            // and the prompt do not block the UI thread.
            new AsynMethodHandler(delegate()
             {
                 HttpClient client = new HttpClient(SysConfig.GetConfig().GetUpdateNumberPath);
                 string updateNumber = client.GetString();
                 // Any difference from the configured number counts as an update, whether the
                 // server's value is higher or lower.
                 if (updateNumber != SysConfig.GetConfig().UpdateNumber)
                 {
                     if (MessageBox.Show("易房大师有新版本，是否立即更新？", "更新提示", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                     {
                         System.Diagnostics.Process.Start(Application.StartupPath + "\\DalroBexUpdate.exe");
                         // Unsubscribing first means the shared closing handler does not run while
                         // the updater takes over.
                         this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(WinformUtil.MainForm_FormClosing);
                         // This runs on a pool thread; Mono's Application.Exit disposes the forms on the
                         // calling thread, where it can crash against the UI thread's painting.
                         this.Invoke(new MethodInvoker(Application.Exit));
                     }
                 }
             }
            ).BeginInvoke(new AsyncCallback(AsynCallBack), null);
        }
        /// <summary>
        /// 备份处理
        /// </summary>
        /// <param name="title"></param>
        private void BackUp(string title)
        {
            // The title format is "备份|filename|query"; for example "备份|list|a=1" fetches pages 1,
            // 2, 3… and saves them as list1.xls, list2.xls… in the chosen folder.
            if (title.Contains("备份"))
            {
                if (isbackup)
                {
                    // While a backup is running, a new request is turned down before the folder
                    // dialog opens.
                    MessageBox.Show("请等待上次备份完成", "提示", MessageBoxButtons.OK);
                    return;
                }
                string[] p = title.Split('|');
                string filename = p[1];
                string querystr = p[2];
                int pageindex = 1;
                string filedir;
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    AsynMethodHandler backUpHandler = delegate()
                    {
                        HttpClient hc = new HttpClient();
                        while (true)
                        {
                            hc.Url = SysConfig.GetConfig().BackUpPath + "?" + querystr + "&pageindex=" + pageindex;
                            filedir = folderBrowserDialog1.SelectedPath + "\\" + filename + pageindex + ".xls";
                            // A file name that leads out of the selected folder, such as one
                            // containing "..\", ends the loop before anything is requested.
                            if (!IsInsideFolder(folderBrowserDialog1.SelectedPath, filedir))
                            {
                                return;
                            }
                            string data = hc.GetString();
                            // An empty page ends the backup, and it counts as success.
                            if (string.IsNullOrEmpty(data))
                            {
                                return;
                            }
                            if (!FileUtil.Write(filedir, data))
                            {
                                // A failed write is thrown as an exception, and BackUpCallBack
                                // reports it through EndInvoke.
                                throw new IOException(filedir);
                            }
                            pageindex++;
                        }
                        
                    };
                    // The flag is raised just before queuing, and only after the user has
                    // confirmed a folder, so cancelling the dialog leaves no backup marked as
                    // running.
                    isbackup = true;
                    backUpHandler.BeginInvoke(new AsyncCallback(BackUpCallBack), null);
                }
            }
        }
        private static bool IsInsideFolder(string folder, string path)
        {
            // Trims trailing separators and then adds exactly one, so "C:\out" and "C:\out\" both
            // become "C:\out\", and "C:\output\x.xls" is not taken as inside "C:\out".
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Both paths are made absolute before the prefix test, so "C:\out\..\x1.xls" resolves
            // to "C:\x1.xls" and fails; case is ignored to match Windows paths.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="result"></param>
        private void AsynCallBack(IAsyncResult result)
        {
        }
        /// <summary>
        /// 异步回调
        /// </summary>
        /// <param name="result"></param>
        private void BackUpCallBack(IAsyncResult result)
        {
            // Runs on the pool thread when the backup ends; the flag is cleared before the outcome
            // is known, so failures unblock new backups as well.
            isbackup = false;
            try
            {
                ((AsynMethodHandler)((AsyncResult)result).AsyncDelegate).EndInvoke(result);
            }
            catch (Exception)
            {
                // Any exception rethrown by EndInvoke, including the IOException for a failed
                // write, is reported as a failed backup.
                MessageBox.Show("备份失败", "提示", MessageBoxButtons.OK);
                return;
            }
            MessageBox.Show("备份完成", "提示", MessageBoxButtons.OK);
        }
        /// <summary>
        /// 鼠标样式处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region 鼠标样式处理
        private void pic_suoxiao_MouseMove(object sender, MouseEventArgs e)
        {
            pic_suoxiao.Image = global::DalroBex.Resource1.btn_suoxiao2;
        }
        private void pic_suoxiao_MouseLeave(object sender, EventArgs e)
        {
            pic_suoxiao.Image = global::DalroBex.Resource1.btn_suoxiao1;
        }
        private void pic_fangda_MouseMove(object sender, MouseEventArgs e)
        {
            pic_fangda.Image = global::DalroBex.Resource1.btn_fangda2;
        }
        private void pic_fangda_MouseLeave(object sender, EventArgs e)
        {
            pic_fangda.Image = global::DalroBex.Resource1.btn_fangda1;
        }
        private void pic_guanbi_MouseMove(object sender, MouseEventArgs e)
        {
            pic_guanbi.Image = global::DalroBex.Resource1.btn_guanbi2;
        }
        private void pic_guanbi_MouseLeave(object sender, EventArgs e)
        {
            pic_guanbi.Image = global::DalroBex.Resource1.btn_guanbi1;
        }
        private void pic_suoxiao_Click(object sender, EventArgs e)
        {
            winformutil.NormalToMinimized(this);
        }
        private void pic_fangda_Click(object sender, EventArgs e)
        {
            // Unlike pictureBox3_Click, this button always passes 1024×768, whatever the login
            // state.
            winformutil.MaxOrRestoreForm(this, 1024, 768);
        }
        private void pic_guanbi_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        private void pic_login_guanbi_MouseMove(object sender, MouseEventArgs e)
        {
            pic_login_guanbi.Image = global::DalroBex.Resource1.btn_login_guanbi2;
        }
        private void pic_login_guanbi_MouseLeave(object sender, EventArgs e)
        {
            pic_login_guanbi.Image = global::DalroBex.Resource1.btn_login_guanbi1;
        }
        private void pic_login_guanbi_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        private void pic_changeserver_MouseMove(object sender, MouseEventArgs e)
        {
            pic_changeserver.Image = global::DalroBex.Resource1.btn_changeserver2;
        }
        private void pic_changeserver_MouseLeave(object sender, EventArgs e)
        {
            pic_changeserver.Image = global::DalroBex.Resource1.btn_changeserver1;
        }
        private void pic_zaohuimima_MouseMove(object sender, MouseEventArgs e)
        {
            pic_zaohuimima.Image = global::DalroBex.Resource1.btn_zhaohuimima2;
        }
        private void pic_zaohuimima_MouseLeave(object sender, EventArgs e)
        {
            pic_zaohuimima.Image = global::DalroBex.Resource1.btn_zhaohuimima1;
        }
        private void pic_zuce_MouseMove(object sender, MouseEventArgs e)
        {
            pic_zuce.Image = global::DalroBex.Resource1.btn_zuche2;
        }
        private void pic_zuce_MouseLeave(object sender, EventArgs e)
        {
            pic_zuce.Image = global::DalroBex.Resource1.btn_zuche1;
        }

        private void pic_huiyiliaotian_MouseMove(object sender, MouseEventArgs e)
        {
            pic_huiyiliaotian.Image = global::DalroBex.Resource1.btn_huiyiliaotian2;
        }
        private void pic_huiyiliaotian_MouseLeave(object sender, EventArgs e)
        {
            pic_huiyiliaotian.Image = global::DalroBex.Resource1.btn_huiyiliaotian1;
        }
        private void pic_jisuangongju_MouseMove(object sender, MouseEventArgs e)
        {
            pic_jisuangongju.Image = global::DalroBex.Resource1.btn_jisuangongju2;
        }
        private void pic_jisuangongju_MouseLeave(object sender, EventArgs e)
        {
            pic_jisuangongju.Image = global::DalroBex.Resource1.btn_jisuangongju1;
        }

        private void pic_huxingtu_MouseMove(object sender, MouseEventArgs e)
        {
            pic_huxingtu.Image = global::DalroBex.Resource1.hxt2;
        }
        private void pic_huxingtu_MouseLeave(object sender, EventArgs e)
        {
            pic_huxingtu.Image = global::DalroBex.Resource1.hxt1;
        }

        private void pic_shiyongbangzhu_MouseMove(object sender, MouseEventArgs e)
        {
            pic_shiyongbangzhu.Image = global::DalroBex.Resource1.btn_shiyongbangzhu2;
        }
        private void pic_shiyongbangzhu_MouseLeave(object sender, EventArgs e)
        {
            pic_shiyongbangzhu.Image = global::DalroBex.Resource1.btn_shiyongbangzhu1;
        }
        private void pic_guanfangwangzhan_MouseMove(object sender, MouseEventArgs e)
        {
            pic_guanfangwangzhan.Image = global::DalroBex.Resource1.btn_guanfangwangzhan2;
        }
        private void pic_guanfangwangzhan_MouseLeave(object sender, EventArgs e)
        {
            pic_guanfangwangzhan.Image = global::DalroBex.Resource1.btn_guanfangwangzhan1;
        }
        private void pic_jiaoliuluntan_MouseMove(object sender, MouseEventArgs e)
        {
            pic_jiaoliuluntan.Image = global::DalroBex.Resource1.btn_jiaoliuluntan2;
        }
        private void pic_jiaoliuluntan_MouseLeave(object sender, EventArgs e)
        {
            pic_jiaoliuluntan.Image = global::DalroBex.Resource1.btn_jiaoliuluntan1;
        }
        #endregion
        private void pic_guanfangwangzhan_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", SysConfig.GetConfig().GuanWang);
        }
        private void pic_logo_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", SysConfig.GetConfig().GuanWang);
        }
        private void pic_changeserver_Click(object sender, EventArgs e)
        {
            geckoWebBrowser1.Visible = false;
            PServiceOK.Visible = true;
            CBServiceList.Visible = true;

            // Preselects the first server, so PServiceOK_Click always has an item to read.
            if (CBServiceList.SelectedItem == null)
            {
                CBServiceList.SelectedIndex = 0;
            }
        }
        private void PServiceOK_Click(object sender, System.EventArgs e)
        {
            string str = CBServiceList.SelectedItem.ToString();
            if (str != null)
            {
                // Each list entry maps to its own config file, which is passed to
                // SysConfig.GetConfig; a label not among the four makes no call.
                switch (str)
                {
                    case "服务器1":
                        SysConfig.GetConfig("sysconfig.xml");
                        break;
                    case "服务器2":
                        SysConfig.GetConfig("sysconfig_2.xml");
                        break;
                    case "服务器3":
                        SysConfig.GetConfig("sysconfig_3.xml");
                        break;
                    case "服务器4":
                        SysConfig.GetConfig("sysconfig_4.xml");
                        break;
                    default:
                        break;
                }
            }


            if (!winformutil.IsConnected())
            {
                MessageBox.Show("网络连接失败", "提示");
                Application.Exit();
                return;
            }

            if (winformutil.CmdPing(SysConfig.GetConfig().SiteHost.Replace("http://", "")) != "连接")
            {
                MessageBox.Show("当前服务器连接不可用，请选择其他服务器！", "提示");
                return;
            }
            MessageBox.Show("连接成功，请您登陆！", "提示");

            PServiceOK.Visible = false;
            CBServiceList.Visible = false;
            // Reloads the login page through the same path as startup, which hides the browser
            // again until DocumentCompleted runs.
            this.LoadGeckoWebBrowser();
        }
        /// <summary>
        /// 会议聊天
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pic_huiyiliaotian_Click(object sender, EventArgs e)
        {
            Process p = Tool.GetWebImProcess();
            // The chat client starts only when Tool.GetWebImProcess returns null, so clicking
            // again while it runs does nothing.
            if (p == null)
            {
                string userName = ((GeckoElement)geckoWebBrowser1.Document.Body.GetElementsByTagName("h1")[0]).TextContent.Replace("\r", "").Trim();

                string company = ((GeckoElement)geckoWebBrowser1.Document.Body.GetElementsByTagName("h2")[0]).TextContent;
                // Takes the text between the first '/' and the first '[' of the h2 heading: for
                // "ab/CD[ef]" the start is 3 and the length is 5 - 1 - 2 = 2, which gives "CD".
                company = company.Substring(company.IndexOf('/') + 1, (company.IndexOf('[')) - 1 - company.IndexOf('/')).Replace("\r", "").Trim();
                // The company and user name are passed as a single argument joined with '&'.
                Process.Start(Application.StartupPath + "\\WEBIM\\WebIM.exe", string.Format("{0}&{1}", company, userName));
            }
        }
        /// <summary>
        /// 计算工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pic_jisuangongju_Click(object sender, EventArgs e)
        {
            Calculator c = new Calculator();
            // The same Calculator form has two modes; ShowCalculator picks the tool view before
            // the modal dialog opens, while pic_huxingtu_Click picks ShowHuXingTu and a larger
            // size.
            c.ShowCalculator();
            c.ShowDialog();
        }
        /// <summary>
        /// 户型图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pic_huxingtu_Click(object sender, EventArgs e)
        {
            Calculator c = new Calculator();
            c.Text = "户型图";
            c.Width = 1000;
            c.Height = 600;
            c.ShowHuXingTu();
            c.ShowDialog();
        }
        private void pic_zaohuimima_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", SysConfig.GetConfig().GuanWang + "/repass.asp");
        }
        private void pic_zuce_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", SysConfig.GetConfig().GuanWang + "/reg.asp");
        }
        private void pic_shiyongbangzhu_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", SysConfig.GetConfig().GuanWang + "/help/");
        }
        private void pic_jiaoliuluntan_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", SysConfig.GetConfig().GuanWang + "/efbbs/");
        }
    }
}
