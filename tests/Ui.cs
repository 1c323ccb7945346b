using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalroBex;
using Skybound.Gecko;
using Site;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: AssemblyFixture(typeof(SiteFixture))]

/// <summary>The site stand-in, run as its own process for the whole test run with a data folder of its own.</summary>
public sealed class SiteFixture : IDisposable
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "dalrobex-site-" + Guid.NewGuid().ToString("N"));
    private static Process site;

    public SiteFixture()
    {
        Start(OfficeSite.ClientVersion);
    }

    /// <summary>(Re)starts the site, which answers the update check with this latest client version.</summary>
    public static void Start(string version)
    {
        Stop();
        site = Process.Start(new ProcessStartInfo("mono", "Site.exe --version " + version + " --data " + Data) { UseShellExecute = false, RedirectStandardOutput = true });
        site.StandardOutput.ReadLine();
    }

    public static void Stop()
    {
        if (site != null)
        {
            site.Kill();
            site.WaitForExit();
            site = null;
        }
    }

    public void Dispose()
    {
        Stop();
    }
}

/// <summary>Starts the program through Program.Main, and plays the person and the page.</summary>
public sealed class Ui : IDisposable
{
    public static readonly string Dir = Application.StartupPath;
    private static readonly BlockingCollection<Action> Runs = new BlockingCollection<Action>();
    private static Control marshal;
    private readonly ManualResetEvent ended = new ManualResetEvent(false);

    /// <summary>
    /// Mono's XplatUI.PostMessage. WM_QUIT posted to the window of the UI thread ends its message loop, where
    /// Application.ExitThread posts it to the main form, which may already be gone.
    /// </summary>
    private static readonly MethodInfo PostQuit = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(BindingFlags.NonPublic | BindingFlags.Static)
        .Single(m => m.Name == "PostMessage" && m.GetParameters().Length == 4 && m.GetParameters()[1].ParameterType.IsEnum);

    static Ui()
    {
        Thread thread = new Thread(() =>
        {
            marshal = new Control();
            marshal.CreateControl();
            foreach (Action run in Runs.GetConsumingEnumerable()) run();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>Runs Program.Main on the one UI thread of the test run, as the program runs it on its main thread.</summary>
    public Ui()
    {
        MainForm[] before = OpenForms().OfType<MainForm>().ToArray();
        Runs.Add(() =>
        {
            try
            {
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            }
            finally
            {
                foreach (Form f in OpenForms()) f.Dispose();
                ended.Set();
            }
        });
        WaitFor(() => (Form = OpenForms().OfType<MainForm>().FirstOrDefault(f => !before.Contains(f))) != null);
        WaitFor(() => Do(() => Browser.DocumentTitle) == "易房大师登陆");
    }

    public MainForm Form { get; private set; }

    public bool Ended
    {
        get { return ended.WaitOne(0); }
    }

    public T Do<T>(Func<T> action)
    {
        return (T)Form.Invoke(action);
    }

    public void Do(Action action)
    {
        Form.Invoke(action);
    }

    public static object Private(object owner, string name)
    {
        for (Type t = owner.GetType(); ; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null) return field.GetValue(owner);
        }
    }

    public static void Raise(object target, string method, EventArgs e)
    {
        target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });
    }

    public GeckoWebBrowser Browser
    {
        get { return (GeckoWebBrowser)Private(Form, "geckoWebBrowser1"); }
    }

    public T Control<T>(string name) where T : Control
    {
        return (T)Do(() => Form.Controls.Find(name, true)[0]);
    }

    /// <summary>Clicks a control of the main window by name, without waiting for a dialog it opens.</summary>
    public void Click(string name)
    {
        Control control = Control<Control>(name);
        Form.BeginInvoke((Action)(() => Raise(control, "OnClick", EventArgs.Empty)));
    }

    /// <summary>Plays the page's script: it sets the document's titles in turn, without waiting for dialogs.</summary>
    public void Title(params string[] titles)
    {
        Form.BeginInvoke((Action)(() => { foreach (string title in titles) Browser.Document.Title = title; }));
    }

    public void Load(string url, string title)
    {
        Do(() => Browser.Navigate(url));
        WaitFor(() => Do(() => Browser.DocumentTitle) == title && Do(() => Browser.Url) == new Uri(url));
    }

    public void Home(string user = "张三", string companyid = "c01")
    {
        Load("http://localhost/index.aspx?user=" + Uri.EscapeDataString(user) + "&companyid=" + companyid, "首页");
    }

    public static void WaitFor(Func<bool> condition, int seconds = 15)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
            Thread.Sleep(50);
        }
    }

    /// <summary>Waits until the browser of a window that the program opened shows the page with this title.</summary>
    public static GeckoWebBrowser WaitForPage(Form window, string title)
    {
        GeckoWebBrowser browser = window.Controls.OfType<GeckoWebBrowser>().Single();
        WaitFor(() => (string)window.Invoke((Func<string>)(() => browser.DocumentTitle)) == title);
        return browser;
    }

    public static T WaitForForm<T>(Func<T, bool> match = null) where T : Form
    {
        T found = null;
        WaitFor(() => (found = OpenForms().OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)))) != null);
        return found;
    }

    /// <summary>The open forms; a form opening or closing on another thread meanwhile makes the copy start again.</summary>
    public static Form[] OpenForms()
    {
        while (true)
        {
            try
            {
                return Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    public static bool MessageShown(string text)
    {
        return OpenForms().Any(f => f.Visible && f.GetType().Name == "MessageBoxForm" && (string)Private(f, "msgbox_text") == text);
    }

    /// <summary>Waits for a message box with this text and presses its button.</summary>
    public static void Answer(string text, string button)
    {
        Form box = WaitForForm<Form>(f => f.GetType().Name == "MessageBoxForm" && (string)Private(f, "msgbox_text") == text);
        box.Invoke((Action)(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
    }

    /// <summary>Waits for a common dialog of type T and answers it on its own thread.</summary>
    public static void Answer<T>(Action<T> answer) where T : CommonDialog
    {
        Form form = WaitForForm<Form>(f => f.GetType().Name == "DialogForm" && Private(f, "owner") is T);
        form.Invoke((Action)(() => answer((T)Private(form, "owner"))));
    }

    public static void ChooseFile(string file)
    {
        Answer<OpenFileDialog>(d => { ((ComboBox)Private(d, "fileNameComboBox")).Text = file; ((Button)Private(d, "openSaveButton")).PerformClick(); });
    }

    public static void ChooseFolder(string folder)
    {
        Answer<FolderBrowserDialog>(d => { d.SelectedPath = folder; ((Button)Private(d, "okButton")).PerformClick(); });
    }

    public static string NewFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dalrobex-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>Ends the program's message loop, and any dialog loop left open inside it.</summary>
    public void Dispose()
    {
        for (int i = 0; i < 20 && !Ended; i++)
        {
            PostQuit.Invoke(null, new object[] { marshal.Handle, Enum.ToObject(PostQuit.GetParameters()[1].ParameterType, 0x12), IntPtr.Zero, IntPtr.Zero });
            ended.WaitOne(500);
        }
    }
}
