/*
 * Drives each job of the program the way a person would and checks the visible result. It checks
 * the window layouts, user.ini handling, video upload and viewing, browser windows opened from
 * page titles, backups to files, the update check, server switching, the window buttons, outside
 * links, the chat launcher, the tool windows and file download. Each test wraps a new Ui in a
 * using block. Setup files are written under Ui.Dir or SiteFixture.Data first, and the test
 * compares them with what the program read or wrote. A test that stops or restarts SiteFixture
 * with another version starts it again at OfficeSite.ClientVersion in a finally block, so later
 * tests meet the same site.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Common;
using DalroBex;
using DalroBex.Config;
using Site;
using Skybound.Gecko;
using Xunit;

/// <summary>One test a job of the program, started as a person starts it.</summary>
public class JobTests
{
    /// <summary>
    /// Path of the comma-separated name and company id file that the login page is filled from and
    /// that the home step rewrites.
    /// </summary>
    private static string Ini
    {
        get { return Path.Combine(Ui.Dir, "user.ini"); }
    }

    /// <summary>
    /// Returns the text of a file under Ui.Dir, or the empty string while the file does not exist
    /// yet, so a WaitFor poll over it never throws.
    /// </summary>
    private static string Log(string name)
    {
        string path = Path.Combine(Ui.Dir, name);
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }

    [Fact]
    public void Start_LoginLayoutWithLoginPageFromTheSite()
    {
        // A stale file is planted in the cache folder before start; the test expects the file to
        // be gone while the cache folder itself still exists.
        string marker = Path.Combine(Ui.Dir, "cache", "old-profile");
        Directory.CreateDirectory(Path.GetDirectoryName(marker));
        File.WriteAllText(marker, "");
        using (Ui ui = new Ui())
        {
            Assert.False(File.Exists(marker));
            Assert.True(Directory.Exists(Path.Combine(Ui.Dir, "cache")));
            SizeF scale = ui.Do(() => ui.Form.CurrentAutoScaleDimensions);
            // The expected size scales 192x498 by the form's auto-scale dimensions over 6 and 12.
            // With dimensions (7,14) it is (int)(192*7/6)=224 by (int)(498*14/12)=581; with (6,12)
            // it is exactly 192x498.
            Assert.Equal(new Size((int)(192 * scale.Width / 6), (int)(498 * scale.Height / 12)), ui.Do(() => ui.Form.ClientSize));
            Assert.Equal(FormBorderStyle.None, ui.Do(() => ui.Form.FormBorderStyle));
            Assert.False(ui.Do(() => ui.Control<Panel>("PnlRight").Visible));
            Assert.Equal(new Uri("http://localhost/denglu.aspx"), ui.Do(() => ui.Browser.Url));
            Assert.True(ui.Do(() => ui.Browser.Visible));
            Assert.False(ui.Do(() => ui.Control<PictureBox>("loading").Visible));
        }
    }

    [Fact]
    public void LoginPage_FilledFromUserIniWithKey()
    {
        // The first field becomes the user box and the second the companyid box.
        File.WriteAllText(Ini, "张三,c01");
        using (Ui ui = new Ui())
        {
            GeckoDocument page = ui.Do(() => ui.Browser.Document);
            Assert.Equal("张三", page.GetElementById("user").GetAttribute("value"));
            Assert.Equal("c01", page.GetElementById("companyid").GetAttribute("value"));
            // The key is "登陆", the page's ss value and the uppercase hex MD5 of the trimmed
            // /etc/machine-id text in UTF-8, joined by '|'. BitConverter writes bytes as
            // "AB-CD-…", so the dashes are removed.
            byte[] md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(File.ReadAllText("/etc/machine-id").Trim()));
            string expected = "登陆|" + page.GetElementById("ss").GetAttribute("value") + "|" + BitConverter.ToString(md5).Replace("-", "");
            Assert.Equal(expected, page.GetElementById("key").GetAttribute("value"));
        }
    }

    [Fact]
    public void LoginPage_MakesAMissingUserIni()
    {
        // With no user.ini, the test expects an empty one to be created and the user box left
        // empty.
        File.Delete(Ini);
        using (Ui ui = new Ui())
        {
            Assert.Equal("", File.ReadAllText(Ini));
            Assert.Equal("", ui.Do(() => ui.Browser.Document.GetElementById("user").GetAttribute("value")));
        }
    }

    [Fact]
    public void HomePage_RemembersTheUserAndTakesTheHomeLayout()
    {
        // The old content is longer than the new one, so the exact equality below also proves the
        // file is replaced, not written over its start.
        File.WriteAllText(Ini, "a much longer former user name,c0000000001");
        using (Ui ui = new Ui())
        {
            ui.Home("李四", "c02");
            Assert.Equal("李四,c02", File.ReadAllText(Ini));
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // Width is polled because the home layout is not in place when Home returns. Height is
            // capped by the working area, so on a 700-pixel-high area it is 700, not 768.
            Ui.WaitFor(() => ui.Do(() => ui.Form.Width) == 1024);
            Assert.Equal(Math.Min(768, area.Height), ui.Do(() => ui.Form.Height));
            // The form is centred horizontally; a working area at x=0 and 1920 wide gives Left =
            // (1920-1024)/2 = 448.
            Assert.Equal(area.Left + (area.Width - 1024) / 2, ui.Do(() => ui.Form.Left));
            Assert.True(ui.Do(() => ui.Control<Panel>("PnlRight").Visible));
            Assert.Equal(new Point(-3, 0), ui.Do(() => ui.Browser.Location));
            Assert.False(ui.Do(() => ui.Control<PictureBox>("pic_login_guanbi").Visible || ui.Control<PictureBox>("pic_logo").Visible));
        }
    }

    [Fact]
    public void ChooseVideo_UploadsItWithTheSessionCookie()
    {
        // The file is 3 MB plus 17 bytes, not a multiple of 1024. Seeded random bytes make the
        // content the same on every run, so a byte-for-byte comparison is meaningful.
        string video = Path.Combine(Ui.NewFolder(), "house.mp4");
        byte[] bytes = new byte[3 * 1024 * 1024 + 17];
        new Random(1).NextBytes(bytes);
        File.WriteAllBytes(video, bytes);
        using (Ui ui = new Ui())
        {
            ui.Home();
            // The text after '|' is the listing id; the Find calls below show it prefixed to the
            // upload controls' names, such as "fy-upload" + "group".
            ui.Title("选择视频|fy-upload");
            Ui.ChooseFile(video);
            UpLoadMedia window = Ui.WaitForForm<UpLoadMedia>();
            Label speed = (Label)window.Controls.Find("fy-uploadlblMediaSpeed", true)[0];
            // The label belongs to the upload form's thread, so it is read through window.Invoke.
            // Polling ends when it reads "上传完成".
            Ui.WaitFor(() => (string)window.Invoke((Func<string>)(() => speed.Text)) == "上传完成");
            ProgressBar bar = (ProgressBar)window.Controls.Find("fy-uploadprog", true)[0];
            Assert.Equal(bar.Maximum, bar.Value);
            Assert.Equal(video, window.Controls.Find("fy-uploadgroup", true)[0].Text);
            // The site's media.txt has one tab-separated line per listing id with the saved file
            // name second; Single fails if this id was recorded zero times or twice.
            string saved = File.ReadAllLines(Path.Combine(SiteFixture.Data, "media.txt")).Single(l => l.StartsWith("fy-upload\t")).Split('\t')[1];
            Assert.EndsWith(".mp4", saved);
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(SiteFixture.Data, "media", saved)));
        }
    }

    [Fact]
    public void ViewVideo_ShowsTheListingsVideos()
    {
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Title("查看视频|fy-view");
            ShowMedia window = Ui.WaitForForm<ShowMedia>();
            GeckoWebBrowser browser = Ui.WaitForPage(window, "房源视频");
            Assert.Equal(new Uri("http://localhost/ShowMedia.aspx?guid=fy-view"), browser.Url);
        }
    }

    /// <summary>
    /// Each row gives a title and the address its browser window must open. The 百度 row puts the
    /// search term in wd, the 来源网页 row uses the given address as is, and the 查看图片 row passes the id
    /// as guid to FyImage.aspx.
    /// </summary>
    [Theory]
    [InlineData("百度|学区房", "http://www.baidu.com/s?wd=学区房")]
    [InlineData("来源网页|http://localhost/ad.html", "http://localhost/ad.html")]
    [InlineData("查看图片|6513270e-269e-0d37-f2a7-4de452e6b438", "http://localhost/FyImage.aspx?guid=6513270e-269e-0d37-f2a7-4de452e6b438")]
    public void TitleOpensABrowserWindowAtItsAddress(string title, string url)
    {
        using (Ui ui = new Ui())
        {
            ui.Title(title);
            LiuLanQi window = Ui.WaitForForm<LiuLanQi>();
            GeckoWebBrowser browser = window.Controls.OfType<GeckoWebBrowser>().Single();
            // The browser belongs to the window's thread and its Url stays null until navigation
            // starts, so the test waits for a non-null Url before comparing.
            Ui.WaitFor(() => window.Invoke((Func<Uri>)(() => browser.Url)) != null);
            Assert.Equal(new Uri(url), browser.Url);
        }
    }

    [Fact]
    public void BackUp_WritesEachPageUntilAnEmptyOne()
    {
        string folder = Ui.NewFolder();
        using (Ui ui = new Ui())
        {
            // The second field, 房源, is the prefix of the backup files, as in 房源1.xls; the third is
            // a query that limits rows to area 北区.
            ui.Title("备份|房源|area=北区");
            Ui.ChooseFolder(folder);
            Ui.Answer("备份完成", "OK");
            // Exactly one file means the second page came back empty and ended the backup.
            Assert.Equal(new[] { "房源1.xls" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            string[] rows = File.ReadAllLines(Path.Combine(folder, "房源1.xls"));
            // Seven lines are one heading line plus six rows; column 1 of every row must be 北区.
            Assert.Equal(7, rows.Length);
            Assert.All(rows.Skip(1), row => Assert.Equal("北区", row.Split('\t')[1]));
        }
    }

    [Fact]
    public void UpdateCheck_NewerVersionStartsTheUpdaterAndExits()
    {
        // The update log is deleted first so the StartsWith check can only pass on a log written
        // by this run.
        File.Delete(Path.Combine(Ui.Dir, "DalroBexUpdate.log"));
        // The site is started reporting version 2.0.0, which is expected to raise the new-version
        // question.
        SiteFixture.Start("2.0.0");
        try
        {
            using (Ui ui = new Ui())
            {
                Ui.Answer("易房大师有新版本，是否立即更新？", "Yes");
                Ui.WaitFor(() => ui.Ended);
                Ui.WaitFor(() => Log("DalroBexUpdate.log").StartsWith("started"));
                // The update path must end the program without asking the quit confirmation.
                Assert.False(Ui.MessageShown("确定要退出易房大师吗？"));
            }
        }
        finally
        {
            SiteFixture.Start(OfficeSite.ClientVersion);
        }
    }

    [Fact]
    public void ChangeServer_LoadsTheChosenServerAndReloadsTheLoginPage()
    {
        using (Ui ui = new Ui())
        {
            ListBox list = ui.Control<ListBox>("CBServiceList");
            // All four servers are tried in turn, each one by reopening the list.
            Assert.Equal(4, list.Items.Count);
            for (int server = 0; server < 4; server++)
            {
                ui.Click("pic_changeserver");
                // While choosing, the list is expected visible and the login browser hidden.
                Ui.WaitFor(() => ui.Do(() => list.Visible && !ui.Browser.Visible));
                ui.Do(() => list.SelectedIndex = server);
                // Text typed into the user box before confirming must be gone afterwards, which
                // proves the login page was reloaded.
                ui.Do(() => ui.Browser.Document.GetElementById("user").SetAttribute("value", "typed"));
                ui.Click("PServiceOK");
                Ui.Answer("连接成功，请您登陆！", "OK");
                Ui.WaitFor(() => ui.Do(() => ui.Browser.Visible && !list.Visible));
                Assert.NotEqual("typed", ui.Do(() => ui.Browser.Document.GetElementById("user").GetAttribute("value")));
            }
        }
    }

    [Fact]
    public void WindowButtons_MinimiseToTrayMaximiseRestoreAndHover()
    {
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Click("pic_suoxiao");
            Ui.WaitFor(() => !ui.Do(() => ui.Form.Visible));
            // NotifyIcon and ToolStripMenuItem are not Controls, so they cannot be reached through
            // the form's control tree and are taken from the form's own members by name.
            NotifyIcon tray = (NotifyIcon)Ui.Private(ui.Form, "notifyIcon1");
            // A left click on the tray icon must bring the form back visible in the normal window
            // state.
            ui.Do(() => Ui.Raise(tray, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            Assert.True(ui.Do(() => ui.Form.Visible && ui.Form.WindowState == FormWindowState.Normal));

            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            ui.Click("pic_fangda");
            // The first click fills the working area, and the second restores 1024x768.
            Ui.WaitFor(() => ui.Do(() => ui.Form.Bounds) == area);
            ui.Click("pic_fangda");
            Ui.WaitFor(() => ui.Do(() => ui.Form.Size) == new Size(1024, 768));

            // Each button must swap its image on hover. Pixel (0,0) is read while hovered and
            // again after leaving, so the hover and normal images must differ at that pixel.
            foreach (string button in new[] { "pic_suoxiao", "pic_fangda", "pic_guanbi", "pic_huxingtu", "pic_jiaoliuluntan", "pic_guanfangwangzhan", "pic_shiyongbangzhu",
                "pic_jisuangongju", "pic_huiyiliaotian", "pic_login_guanbi", "pic_zuce", "pic_zaohuimima", "pic_changeserver" })
            {
                PictureBox box = ui.Control<PictureBox>(button);
                ui.Do(() => Ui.Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0)));
                Color hover = ui.Do(() => ((Bitmap)box.Image).GetPixel(0, 0));
                ui.Do(() => Ui.Raise(box, "OnMouseLeave", EventArgs.Empty));
                Assert.NotEqual(hover, ui.Do(() => ((Bitmap)box.Image).GetPixel(0, 0)));
            }

            // A right click on the tray icon must show the menu that holds the 退出 item.
            ui.Do(() => Ui.Raise(tray, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)));
            ToolStripMenuItem exit = (ToolStripMenuItem)Ui.Private(ui.Form, "toolStripMenuItem1");
            Assert.True(ui.Do(() => exit.Owner.Visible));
            Assert.Equal("退出", exit.Text);
            // BeginInvoke queues the click and returns at once, leaving the test thread free to
            // answer the confirmation the click raises. A blocking Invoke would wait for the click
            // handler to finish.
            ui.Form.BeginInvoke((Action)exit.PerformClick);
            Ui.Answer("确定要退出易房大师吗？", "Yes");
            Ui.WaitFor(() => ui.Ended);
        }
    }

    [Fact]
    public void Drag_MouseDownOnTheWindowCallsUser32()
    {
        using (Ui ui = new Ui())
        {
            // Left mouse-down is raised on each part; the test passes if none of these handlers
            // throws.
            foreach (string part in new[] { "picLoginTop", "PnlLeft", "loading" })
            {
                Control control = ui.Control<Control>(part);
                ui.Do(() => Ui.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
            }
        }
    }

    [Fact]
    public void WebLinks_OpenTheWebSiteInInternetExplorer()
    {
        // The old log is deleted so that only this run's launches are counted.
        File.Delete(Path.Combine(Ui.Dir, "iexplore.log"));
        using (Ui ui = new Ui())
        {
            ui.Home();
            string[] buttons = { "pic_logo", "pic_guanfangwangzhan", "pic_zuce", "pic_zaohuimima", "pic_shiyongbangzhu", "pic_jiaoliuluntan" };
            foreach (string button in buttons)
            {
                ui.Click(button);
            }
            string[] expected = { "http://localhost", "http://localhost", "http://localhost/reg.asp", "http://localhost/repass.asp", "http://localhost/help/", "http://localhost/efbbs/" };
            // Each launch adds a line ending in '\n', so six launches split into seven parts;
            // waiting for more than six parts means all six have been written.
            Ui.WaitFor(() => Log("iexplore.log").Split('\n').Length > buttons.Length);
            // Both lists are sorted because the launches may log in any order.
            Assert.Equal(expected.OrderBy(s => s), Log("iexplore.log").Trim().Split('\n').OrderBy(s => s));
        }
    }

    [Fact]
    public void MeetingChat_StartsWebImOnceWithCompanyAndUser()
    {
        string log = Path.Combine(Ui.Dir, "WEBIM", "WebIM.log");
        File.Delete(log);
        using (Ui ui = new Ui())
        {
            ui.Home("王五", "c09");
            try
            {
                ui.Click("pic_huiyiliaotian");
                // The first click must both start the chat process and create its log before the
                // second click is tried.
                Ui.WaitFor(() => DalroBex.Common.Tool.GetWebImProcess() != null && File.Exists(log));
                ui.Click("pic_huiyiliaotian");
                ui.Do(() => { });
                // The log must hold exactly one line, company id, '&', then the user name, so a
                // second start from the repeated click would show as a second line.
                Assert.Equal("c09&王五\n", File.ReadAllText(log));
            }
            finally
            {
                // The process is killed in finally so it never outlives the test; ?. covers the
                // case where none was found.
                DalroBex.Common.Tool.GetWebImProcess()?.Kill();
            }
        }
    }

    [Fact]
    public void Calculator_ShowsTheCalculatorPage()
    {
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Click("pic_jisuangongju");
            Calculator window = Ui.WaitForForm<Calculator>();
            Ui.WaitForPage(window, "计算工具");
            window.Invoke((Action)window.Close);
            Ui.WaitFor(() => !window.Visible);
        }
    }

    [Fact]
    public void FloorPlan_ShowsTheFloorPlanPageInALargeWindow()
    {
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Click("pic_huxingtu");
            // The floor plan opens in the same Calculator form as the calculator, told apart by
            // its title and its 1000x600 size.
            Calculator window = Ui.WaitForForm<Calculator>();
            Ui.WaitForPage(window, "户型图");
            Assert.Equal("户型图", window.Text);
            Assert.Equal(new Size(1000, 600), window.Size);
            window.Invoke((Action)window.Close);
            Ui.WaitFor(() => !window.Visible);
        }
    }

    /// <summary>Downloads on a UI thread of its own, as a form's handler would, and hands back the bar.</summary>
    private static ProgressBar Download(string url, string file)
    {
        // An exception on this thread would not reach xunit, and an unhandled one on a thread ends
        // the process, so it is caught here and asserted null after Join.
        ProgressBar bar = null;
        Exception error = null;
        Thread thread = new Thread(() =>
        {
            try
            {
                // The bar is created on the download thread so that its handle belongs to the
                // thread that updates it.
                bar = new ProgressBar();
                DownLoadFile.DownloadFile(url, file, bar);
            }
            catch (Exception e)
            {
                error = e;
            }
        });
        // Windows Forms controls need a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        Assert.Null(error);
        return bar;
    }

    [Fact]
    public void DownloadFile_WritesTheBodyAndMovesTheBar()
    {
        // The length, 200 KB plus 5 bytes, is not a multiple of 1024, so a read loop that drops
        // its last partial buffer would fail the comparison.
        byte[] body = new byte[200 * 1024 + 5];
        new Random(2).NextBytes(body);
        File.WriteAllBytes(Path.Combine(SiteFixture.Data, "media", "download.bin"), body);
        string file = Path.Combine(Ui.NewFolder(), "download.bin");
        ProgressBar bar = Download("http://localhost/media/download.bin", file);
        Assert.Equal(body, File.ReadAllBytes(file));
        // The site sends a length, and the bar's Maximum must equal it.
        Assert.Equal(body.Length, bar.Maximum);
        Assert.Equal(body.Length, bar.Value);
    }

    [Fact]
    public void DownloadFile_WithNoLengthFromTheServer()
    {
        byte[] body = new byte[50 * 1024 + 3];
        new Random(4).NextBytes(body);
        using (HttpListener server = new HttpListener())
        {
            // A separate listener on port 8089 serves this one request because SiteFixture's site
            // sends a length.
            server.Prefixes.Add("http://localhost:8089/");
            server.Start();
            server.BeginGetContext(result =>
            {
                HttpListenerResponse response = server.EndGetContext(result).Response;
                // A chunked response sends no Content-Length, so the downloader cannot know the
                // size in advance.
                response.SendChunked = true;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }, null);
            string file = Path.Combine(Ui.NewFolder(), "chunked.bin");
            ProgressBar bar = Download("http://localhost:8089/chunked.bin", file);
            Assert.Equal(body, File.ReadAllBytes(file));
            // Only Value is checked, because no Maximum can be taken from a response that has no
            // length.
            Assert.Equal(body.Length, bar.Value);
        }
    }
}
