using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Drives WinForms dialogs as a person would, without blocking the test: show runs on its own UI
/// thread, and a timer hands the topmost open window to each step in turn (a step waits until a
/// window it takes is on top). Steps type into text boxes and click buttons.
/// </summary>
public static class Dialogs
{
    public sealed class Step
    {
        public Func<Form, bool> Takes;
        public Action<Form> Act;
    }

    public static Step On<T>(Action<T> act) where T : Form =>
        new Step { Takes = form => form is T, Act = form => act((T)form) };

    /// <summary>A MessageBox: its text goes to act, then it is closed.</summary>
    public static Step OnMessage(Action<string> act) =>
        new Step
        {
            Takes = form => form.GetType().Name == "MessageBoxForm",
            Act = form =>
            {
                act(Control<string>(form, "msgbox_text"));
                form.Close();
            },
        };

    /// <summary>A private member of a form, such as one of its controls.</summary>
    public static T Control<T>(Form form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    /// <summary>Clicks once the current step has returned, so that a window the click opens gets its own step.</summary>
    public static void Click(Form form, string button)
    {
        Button target = Control<Button>(form, button);
        form.BeginInvoke(new Action(target.PerformClick));
    }

    /// <summary>
    /// One UI thread for every dialog: Mono's WinForms hands asynchronous completions (WebClient's
    /// among them) to the first thread that made a window, so each test can't have a thread of its own.
    /// </summary>
    private static readonly Control UiThread = StartUiThread();

    private static Control StartUiThread()
    {
        Control control = null;
        ManualResetEvent ready = new ManualResetEvent(false);
        Thread thread = new Thread(() =>
        {
            control = new Control();
            control.CreateControl();
            ready.Set();
            Application.Run();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.WaitOne();
        return control;
    }

    public static void Run(Action show, params Step[] steps)
    {
        Exception error = null;
        int next = 0;
        ManualResetEvent done = new ManualResetEvent(false);
        UiThread.BeginInvoke(new Action(() =>
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                if (next >= steps.Length || Application.OpenForms.Count == 0)
                {
                    return;
                }
                Form top = Application.OpenForms[Application.OpenForms.Count - 1];
                Step step = steps[next];
                if (!step.Takes(top))
                {
                    return;
                }
                next++;
                try
                {
                    step.Act(top);
                }
                catch (Exception ex)
                {
                    error = error ?? ex;
                    next = steps.Length;
                    top.Close();
                }
            };
            timer.Start();
            try
            {
                show();
            }
            catch (Exception ex)
            {
                error = error ?? ex;
            }
            timer.Dispose();
            done.Set();
        }));
        if (!done.WaitOne(TimeSpan.FromSeconds(90)))
        {
            throw new TimeoutException("a dialog is still open after step " + next);
        }
        if (error != null)
        {
            throw new Exception("a dialog step failed", error);
        }
        if (next < steps.Length)
        {
            throw new Exception("the dialogs closed before step " + (next + 1) + " of " + steps.Length);
        }
    }
}
