/*
 * Checks the rules and failure paths that the jobs in JobTests rest on. The upload cases cover the
 * 10 MB limit, choosing again while an upload runs, a new upload window after the old one closes,
 * and an upload refused by the site. The backup cases cover overlapping, repeated and failed runs,
 * and the server list refuses a host that does not answer. Like JobTests, each test drives a new
 * Ui, and every change to the site or a config file is undone in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroBex;
using Site;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Looks up a control by name on the upload form's own thread and returns null when none is
    /// found, so the caller can test for absence.
    /// </summary>
    private static Control Find(UpLoadMedia window, string name)
    {
        return (Control)window.Invoke((Func<Control>)(() => window.Controls.Find(name, true).FirstOrDefault()));
    }

    [Fact]
    public void ChooseVideo_RefusesAFileOver10MB()
    {
        string video = Path.Combine(Ui.NewFolder(), "big.mp4");
        // The file is one byte over 10 MB, the smallest size the limit must refuse.
        File.WriteAllBytes(video, new byte[10 * 1024 * 1024 + 1]);
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Title("选择视频|fy-big");
            Ui.ChooseFile(video);
            Ui.Answer("文件大小不能超过10M", "OK");
            ui.Do(() => { });
            // No upload window may hold a group for the refused listing.
            Assert.All(Ui.OpenForms().OfType<UpLoadMedia>().ToArray(), window => Assert.Null(Find(window, "fy-biggroup")));
        }
    }

    [Fact]
    public void ChooseVideo_AgainWhilePendingRenamesTheGroupAndUploadsTheFirstFile()
    {
        string folder = Ui.NewFolder();
        string first = Path.Combine(folder, "first.mp4"), second = Path.Combine(folder, "second.mp4");
        // Six MB keeps the first upload running while the second file is chosen.
        byte[] bytes = new byte[6 * 1024 * 1024];
        new Random(3).NextBytes(bytes);
        File.WriteAllBytes(first, bytes);
        File.WriteAllBytes(second, new byte[10]);
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Title("选择视频|fy-again", "选择视频|fy-again|");
            Ui.ChooseFile(first);
            UpLoadMedia window = Ui.WaitForForm<UpLoadMedia>(f => Find(f, "fy-againgroup") != null);
            Ui.ChooseFile(second);
            // The group's text must change to the second path, yet the stored bytes below must be
            // the first file's.
            Ui.WaitFor(() => Find(window, "fy-againgroup").Text == second);
            Ui.WaitFor(() => Find(window, "fy-againlblMediaSpeed").Text == "上传完成");
            string saved = File.ReadAllLines(Path.Combine(SiteFixture.Data, "media.txt")).Single(l => l.StartsWith("fy-again\t")).Split('\t')[1];
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(SiteFixture.Data, "media", saved)));
        }
    }

    [Fact]
    public void ChooseVideo_AfterTheUploadWindowIsClosedShowsTheGroupInTheNewWindow()
    {
        string folder = Ui.NewFolder();
        string first = Path.Combine(folder, "a.mp4"), second = Path.Combine(folder, "c.wmv");
        // The two files are sized differently, so each upload can be told apart.
        File.WriteAllBytes(first, new byte[300 * 1024]);
        File.WriteAllBytes(second, new byte[200 * 1024]);
        using (Ui ui = new Ui())
        {
            ui.Home();
            ui.Title("选择视频|fy-101");
            Ui.ChooseFile(first);
            UpLoadMedia closed = Ui.WaitForForm<UpLoadMedia>(f => Find(f, "fy-101group") != null);
            Ui.WaitFor(() => Find(closed, "fy-101lblMediaSpeed").Text == "上传完成");
            closed.Invoke((Action)closed.Close);
            ui.Title("选择视频|fy-102");
            Ui.ChooseFile(second);
            UpLoadMedia window = Ui.WaitForForm<UpLoadMedia>(f => f != closed && Find(f, "fy-102group") != null);
            Control group = Find(window, "fy-102group");
            // The group in the new window must lie wholly inside that window's client area.
            Assert.True((bool)window.Invoke((Func<bool>)(() => window.ClientRectangle.Contains(group.Bounds))), "group lies outside the window");
            Ui.WaitFor(() => Find(window, "fy-102lblMediaSpeed").Text == "上传完成");
        }
    }

    [Fact]
    public void ChooseVideo_RefusedByTheSiteSaysTheUploadFailed()
    {
        string video = Path.Combine(Ui.NewFolder(), "late.mp4");
        File.WriteAllBytes(video, new byte[100 * 1024]);
        using (Ui ui = new Ui())
        {
            ui.Home();
            // The site is restarted after Home, and the upload that follows must end with 上传失败.
            SiteFixture.Start(OfficeSite.ClientVersion);
            ui.Title("选择视频|fy-late");
            Ui.ChooseFile(video);
            UpLoadMedia window = Ui.WaitForForm<UpLoadMedia>(f => Find(f, "fy-lategroup") != null);
            Ui.WaitFor(() => Find(window, "fy-latelblMediaSpeed").Text == "上传失败");
        }
    }

    [Fact]
    public void BackUp_RefusesASecondWhileOneRuns()
    {
        string folder = Ui.NewFolder();
        using (Ui ui = new Ui())
        {
            // Two backup titles are raised; the second must be refused with a wait message while
            // the first runs. Three files are expected, 全部1 to 全部3.
            ui.Title("备份|全部|area=", "备份|再次|area=");
            Ui.ChooseFolder(folder);
            Ui.Answer("请等待上次备份完成", "OK");
            Ui.Answer("备份完成", "OK");
            Assert.Equal(new[] { "全部1.xls", "全部2.xls", "全部3.xls" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        }
    }

    [Fact]
    public void BackUp_AgainWithFewerRowsLeavesOnlyTheNewRows()
    {
        string folder = Ui.NewFolder();
        using (Ui ui = new Ui())
        {
            // The first run backs up every area and the second only 东区. Eight lines, all 东区 after
            // the heading, show that the second run fully replaced 房源1.xls.
            ui.Title("备份|房源|area=");
            Ui.ChooseFolder(folder);
            Ui.Answer("备份完成", "OK");
            ui.Title("备份|房源|area=东区");
            Ui.ChooseFolder(folder);
            Ui.Answer("备份完成", "OK");
            string[] rows = File.ReadAllLines(Path.Combine(folder, "房源1.xls"));
            Assert.Equal(8, rows.Length);
            Assert.All(rows.Skip(1), row => Assert.Equal("东区", row.Split('\t')[1]));
        }
    }

    [Fact]
    public void BackUp_WhenTheSiteDoesNotAnswerSaysItFailed()
    {
        using (Ui ui = new Ui())
        {
            // The site is stopped inside the test and restarted in finally, whatever the outcome.
            SiteFixture.Stop();
            try
            {
                ui.Title("备份|房源|area=");
                Ui.ChooseFolder(Ui.NewFolder());
                Ui.Answer("备份失败", "OK");
                Assert.False(Ui.MessageShown("备份完成"));
            }
            finally
            {
                SiteFixture.Start(OfficeSite.ClientVersion);
            }
        }
    }

    [Fact]
    public void ChangeServer_RefusesAServerThatDoesNotAnswer()
    {
        string file = Path.Combine(Ui.Dir, "sysconfig", "sysconfig_4.xml");
        string config = File.ReadAllText(file);
        // Names under .invalid never resolve, so the fourth server's host cannot answer; the
        // original text is written back in finally.
        File.WriteAllText(file, config.Replace("<SiteHost>http://localhost</SiteHost>", "<SiteHost>http://no-such-host.invalid</SiteHost>"));
        try
        {
            using (Ui ui = new Ui())
            {
                ListBox list = ui.Control<ListBox>("CBServiceList");
                ui.Click("pic_changeserver");
                Ui.WaitFor(() => ui.Do(() => list.Visible));
                ui.Do(() => list.SelectedIndex = 3);
                ui.Click("PServiceOK");
                Ui.Answer("当前服务器连接不可用，请选择其他服务器！", "OK");
                // After the refusal the list stays open so that another server can be chosen.
                Assert.True(ui.Do(() => list.Visible));
                ui.Do(() => list.SelectedIndex = 0);
                ui.Click("PServiceOK");
                Ui.Answer("连接成功，请您登陆！", "OK");
            }
        }
        finally
        {
            File.WriteAllText(file, config);
        }
    }

    [Fact]
    public void Close_AnsweredNoKeepsTheProgramRunning()
    {
        using (Ui ui = new Ui())
        {
            // Answering No to the quit question must leave the form visible and the program
            // running.
            ui.Click("pic_login_guanbi");
            Ui.Answer("确定要退出易房大师吗？", "No");
            Assert.True(ui.Do(() => ui.Form.Visible));
            Assert.False(ui.Ended);
        }
    }
}
