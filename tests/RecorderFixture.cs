using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using tuclib.src;
using Xunit;

namespace TReX.Tests
{
    /// <summary>The test classes that use the one recorder of the run.</summary>
    [CollectionDefinition("Recorder")]
    public class RecorderCollection : ICollectionFixture<RecorderFixture>
    {
    }

    /// <summary>
    /// The recorder window as Program runs it, started once for the run: on its own message-loop
    /// thread, in the output folder that holds the data files. Message boxes on that thread are
    /// answered Yes and their texts kept. At the end it is closed the normal way (the exit
    /// question answered Yes) and the shipped trex_config.xml, which it rewrites, is put back.
    /// </summary>
    public sealed class RecorderFixture : IDisposable
    {
        public FrmTReXRec Form;
        /// <summary>The texts of every box closed, in order.</summary>
        public readonly List<string> Boxes = new List<string>();
        /// <summary>The boxes closed while the recorder started.</summary>
        public readonly string[] StartBoxes;
        private readonly Thread m_ui;
        private readonly string m_config;

        public RecorderFixture()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            m_config = File.ReadAllText(TReX.CONFIGFILE_CONFIG);
            ManualResetEvent created = new ManualResetEvent(false);
            m_ui = new Thread(() =>
            {
                Form = new FrmTReXRec();
                System.Windows.Forms.Timer boxCloser = new System.Windows.Forms.Timer();
                boxCloser.Interval = 100;
                boxCloser.Tick += delegate { CloseBoxes(); };
                boxCloser.Start();
                created.Set();
                Application.Run(Form);
            });
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.IsBackground = true;
            m_ui.Start();
            created.WaitOne();
            if (!WaitFor(() => !Get<bool>("m_b_starting"), 60))
            {
                Dispose();
                throw new TimeoutException("The recorder did not start: " + string.Join(" | ", Boxes));
            }
            lock (Boxes)
            {
                StartBoxes = Boxes.ToArray();
            }
        }

        private void CloseBoxes()
        {
            foreach (FrmMessage box in Application.OpenForms.OfType<FrmMessage>().ToArray())
            {
                if (!box.InvokeRequired && box.Modal && box.Visible)
                {
                    lock (Boxes)
                    {
                        Boxes.Add(Texts(box));
                    }
                    box.DialogResult = DialogResult.Yes;
                }
            }
        }

        private static string Texts(Control control)
        {
            return control.Text + " " + string.Join(" ", control.Controls.Cast<Control>().Select(Texts));
        }

        public T Call<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public void Do(Action a)
        {
            Form.Invoke(a);
        }

        public bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                try
                {
                    if (Call(condition))
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    // no window handle yet
                }
                Thread.Sleep(100);
            }
            return false;
        }

        private static MemberInfo Member(string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            return (MemberInfo)typeof(FrmTReXRec).GetField(name, flags) ?? typeof(FrmTReXRec).GetProperty(name, flags);
        }

        /// <summary>A field or property of the window, read on its thread.</summary>
        public T Get<T>(string name)
        {
            MemberInfo member = Member(name);
            return Call(() => (T)(member is FieldInfo ? ((FieldInfo)member).GetValue(Form) : ((PropertyInfo)member).GetValue(Form)));
        }

        public void Set(string name, object value)
        {
            MemberInfo member = Member(name);
            Do(() =>
            {
                if (member is FieldInfo) ((FieldInfo)member).SetValue(Form, value);
                else ((PropertyInfo)member).SetValue(Form, value);
            });
        }

        /// <summary>Calls a private method of the window on its thread; out values come back in args.</summary>
        public object Run(string method, params object[] args)
        {
            MethodInfo info = typeof(FrmTReXRec).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return Call(() => info.Invoke(Form, args));
        }

        public TReX Trex
        {
            get { return Get<TReX>("m_trex"); }
        }

        public RECORDING_STATE State
        {
            get { return Get<RECORDING_STATE>("m_recordingState"); }
        }

        public string Variable(string name)
        {
            return Call(() => Trex.m_flexGUI.GetVariableStringValue(name));
        }

        public void SetVariable(string name, string value)
        {
            Do(() => Trex.m_flexGUI.SetVariable(name, value, false, true));
        }

        public string LastBox()
        {
            lock (Boxes)
            {
                return Boxes.Count > 0 ? Boxes[Boxes.Count - 1] : "";
            }
        }

        public int BoxCount
        {
            get { lock (Boxes) { return Boxes.Count; } }
        }

        /// <summary>The texts of the boxes closed after the first count ones.</summary>
        public string[] BoxesSince(int count)
        {
            lock (Boxes)
            {
                return Boxes.Skip(count).ToArray();
            }
        }

        /// <summary>Stops a recording still running and waits until the recorder is idle; every test leaves it so.</summary>
        public void Idle()
        {
            if (!WaitFor(() => State == RECORDING_STATE.RECORDING_IDLE, 2))
            {
                Do(() => Form.SetRecordingState(RECORDING_STATE.RECORDING_STOPPING));
            }
            Assert.True(WaitFor(() => State == RECORDING_STATE.RECORDING_IDLE && !Get<bool>("WeAreRecording"), 20), "The recorder did not become idle: " + LastBox());
        }

        public void Dispose()
        {
            TReX trex = Trex;
            Thread[] threads = { Get<Thread>("m_recordingThread"), Get<Thread>("m_threadReset") };
            try
            {
                Idle();
                Do(() => Form.Close());
            }
            finally
            {
                if (!m_ui.Join(20000))
                {
                    // The recording threads only end when the recorder closes
                    trex.m_b_closing = true;
                }
                foreach (Thread thread in threads.Where(t => t != null))
                {
                    thread.Join(10000);
                }
                File.WriteAllText(TReX.CONFIGFILE_CONFIG, m_config);
            }
        }
    }
}
