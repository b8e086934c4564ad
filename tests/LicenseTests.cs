using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using FlexInterop;
using tuclib.src;
using Xunit;

namespace TReX.Tests
{
    /// <summary>
    /// The licence: the licence check always refuses, so the recorder runs as the demo recorder.
    /// </summary>
    public class LicenseTests
    {
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, ANY).GetValue(o);
        }

        static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T && match((T)c))
                    return (T)c;
                T found = Find<T>(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        static string Texts(Control root)
        {
            return root.Text + "\n" + string.Join("\n", root.Controls.Cast<Control>().Select(Texts));
        }

        /// <summary>
        /// Answers every message Yes (also the exit question), keeping the texts of the messages.
        /// </summary>
        static Timer CloseMessages(List<string> messages)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (FrmMessage m in Application.OpenForms.OfType<FrmMessage>().Where(f => f.Visible && f.Modal).ToList())
                {
                    messages.Add(Texts(m));
                    m.DialogResult = DialogResult.Yes;
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Starts the recorder as the program does, from the test output folder that holds its data files.
        /// </summary>
        static FrmTReXRec StartRecorder()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            FrmTReXRec rec = new FrmTReXRec();
            rec.Show();
            DateTime until = DateTime.Now.AddSeconds(30);
            while ((bool)Field(rec, "m_b_starting") && DateTime.Now < until)
                Application.DoEvents();
            Assert.False((bool)Field(rec, "m_b_starting"));
            return rec;
        }

        [Fact]
        public void BrowsedLicenseFileIsStoredAndTheLicenseIsStillRefused()
        {
            TReX trex = new TReX("Recorder", null, null, null, null, new Button(), new MenuStrip(), new Label(), null);
            trex.NotifyErrors = false;
            trex.m_frmInfo.Dissapear();
            XPathNodeIterator flexgui = new XPathDocument(new StringReader("<trex><flexgui/></trex>")).CreateNavigator().Select("/trex/flexgui");
            flexgui.MoveNext();
            trex.m_flexGUI = new global::FlexGUI.FlexGUI(flexgui, null);
            string licenseFile = Path.GetTempFileName();

            // The file dialog is answered by typing the file name and pressing Open.
            bool b_chosen = false;
            Timer chooser = new Timer();
            chooser.Interval = 50;
            chooser.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !(f is FrmMessage || f is FrmInfo));
                if (dialog == null || b_chosen)
                    return;
                b_chosen = true;
                Find<ComboBox>(dialog, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = licenseFile;
                Find<Button>(dialog, b => b.Text.Replace("&", "") == "Open").PerformClick();
            };
            chooser.Start();
            List<string> messages = new List<string>();
            Timer closer = CloseMessages(messages);
            try
            {
                Assert.False(trex.LicenseApplication.BrowseForLicenseFile(true));
            }
            finally
            {
                chooser.Stop();
                closer.Stop();
                File.Delete(licenseFile);
            }

            Assert.Equal(licenseFile, trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_LICENSE_FILELOCATION));
            Assert.True(trex.LicenseApplication.DemoRecorder);
            Assert.False(trex.LicenseApplication.MetaData);
            Assert.False(trex.LicenseApplication.WebServer);
            Assert.Single(messages);
            Assert.Contains(trex.LicenseApplication.LicenseInfoRecorder, messages[0]);
            Assert.Contains(licenseFile, trex.LicenseApplication.LicenseInfoRecorder);
        }

        [Fact]
        public void DemoNoticeShowsAtStartAndUnderHelpLicense()
        {
            List<string> messages = new List<string>();
            Timer closer = CloseMessages(messages);
            FrmTReXRec rec = StartRecorder();
            try
            {
                TReX trex = (TReX)Field(rec, "m_trex");
                string notice = trex.LicenseApplication.LicenseInfoRecorder;
                Assert.Contains("30 minutes", notice);
                Assert.Single(messages, m => m.Contains(notice));

                typeof(FrmTReXRec).GetMethod("licenseToolStripMenuItem_Click", ANY).Invoke(rec, new object[] { null, EventArgs.Empty });
                Assert.Equal(2, messages.Count(m => m.Contains(notice)));
            }
            finally
            {
                rec.Close();
                closer.Stop();
            }
        }

        [Fact]
        public void RecordingStopsByItselfPastTheDemoMaximumWithOneNotice()
        {
            List<string> messages = new List<string>();
            Timer closer = CloseMessages(messages);
            FrmTReXRec rec = StartRecorder();
            try
            {
                TReX trex = (TReX)Field(rec, "m_trex");
                string notice = trex.LicenseApplication.LicenseInfoRecorder;
                messages.Clear();
                Assert.True(rec.SetRecordingStateDirect(RECORDING_STATE.RECORDING_START));
                int limit = (int)trex.LicenseApplication.DemoMaximum.TotalMilliseconds;

                // The audio engine reports the recording offset in milliseconds.
                foreach (int offset in new int[] { limit, limit + 1000, limit + 2000 })
                {
                    FlexArgList args = new FlexArgList();
                    args.Add("id", "1");
                    args.Add("value", offset.ToString());
                    Assert.True(rec.FlexPlugInEvent(trex.m_audioMatrix, "output.offset", args, null));
                    if (offset == limit)
                    {
                        Assert.Equal(RECORDING_STATE.RECORDING_START, (RECORDING_STATE)Field(rec, "m_recordingState"));
                        continue;
                    }
                    // The recording thread applies the new state on this thread.
                    DateTime until = DateTime.Now.AddSeconds(10);
                    while ((RECORDING_STATE)Field(rec, "m_recordingState") != RECORDING_STATE.RECORDING_IDLE && DateTime.Now < until)
                        Application.DoEvents();
                }

                Assert.Equal(RECORDING_STATE.RECORDING_IDLE, (RECORDING_STATE)Field(rec, "m_recordingState"));
                Assert.Single(messages, m => m.Contains(notice));
            }
            finally
            {
                // A recording still running would refuse the close.
                if ((RECORDING_STATE)Field(rec, "m_recordingState") != RECORDING_STATE.RECORDING_IDLE)
                    rec.SetRecordingStateDirect(RECORDING_STATE.RECORDING_STOP);
                rec.Close();
                closer.Stop();
            }
        }
    }
}
