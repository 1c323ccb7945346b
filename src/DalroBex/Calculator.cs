using System;
using System.Windows.Forms;
using DalroBex.Config;
using Skybound.Gecko;

namespace DalroBex
{   //计算工具和户型图
    public class Calculator : Form
    {
        private GeckoWebBrowser geckoWebBrowser1;
        private System.ComponentModel.IContainer components = null;

        public Calculator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 计算工具
        /// </summary>
        public void ShowCalculator()
        {
            this.geckoWebBrowser1.Navigate(SysConfig.GetConfig().SiteHost + "/tools/calculator.html");
        }

        /// <summary>
        /// 户型图
        /// </summary>
        public void ShowHuXingTu()
        {
            this.geckoWebBrowser1.Navigate(SysConfig.GetConfig().SiteHost + "/tools/huxingtu.html");
        }

        private void InitializeComponent()
        {
            this.geckoWebBrowser1 = new Skybound.Gecko.GeckoWebBrowser();
            this.SuspendLayout();
            // 
            // geckoWebBrowser1
            // 
            this.geckoWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.geckoWebBrowser1.Name = "geckoWebBrowser1";
            // 
            // Calculator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 500);
            this.Controls.Add(this.geckoWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Calculator";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "计算工具";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
