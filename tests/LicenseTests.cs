/*
 * Checks that the licence check refuses a browsed licence file while still storing it, and that
 * the recorder then runs with demo limits. The first class calls the browse method directly on the
 * test thread. Its modal dialogs pump messages there, so Windows Forms timers fill in the file
 * dialog and answer every message box. The second class runs against the shared recorder fixture.
 * It checks that the demo notice appears at start and from the Help menu, and that a recording
 * stops by itself once the engine reports an offset past the demo maximum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlexInterop;
using tuclib.src;
using Xunit;
using static TReX.Tests.TestHelpers;

namespace TReX.Tests
{
    /// <summary>
    /// The licence: the licence check always refuses, so the recorder runs as the demo recorder.
    /// </summary>
    public class LicenseTests
    {
        /// <summary>
        /// Walks the control tree depth-first, so an assertion can search a whole form's text; a
        /// form "Info" holding one label "A" gives "Info\nA\n", because the label's empty child
        /// list joins to "".
        /// </summary>
        static string Texts(Control root)
        {
            return root.Text + "\n" + string.Join("\n", root.Controls.Cast<Control>().Select(Texts));
        }

        /// <summary>
        /// Answers every message Yes (also the exit question), keeping the texts of the messages.
        /// </summary>
        static Timer CloseMessages(List<string> messages)
        {
            // A Windows Forms timer ticks on the thread pumping messages, which here is the modal
            // loop of the dialog under test, so the handler can touch the forms directly.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The matches are copied with ToList first, because setting DialogResult closes
                // the form and changes OpenForms during the loop.
                foreach (FrmMessage m in Application.OpenForms.OfType<FrmMessage>().Where(f => f.Visible && f.Modal).ToList())
                {
                    messages.Add(Texts(m));
                    // Setting DialogResult on a modal form ends its ShowDialog with that result,
                    // so the code that showed the box carries on.
                    m.DialogResult = DialogResult.Yes;
                }
            };
            timer.Start();
            // The caller owns the timer and must stop it; it keeps ticking otherwise.
            return timer;
        }

        [Fact]
        public void BrowsedLicenseFileIsStoredAndTheLicenseIsStillRefused()
        {
            TReX trex = WithSettings(NewTReX());
            // GetTempFileName creates an empty file, so the dialog is given a path that exists;
            // the finally block deletes it.
            string licenseFile = Path.GetTempFileName();

            // The file dialog is answered by typing the file name and pressing Open.
            bool b_chosen = false;
            Timer chooser = new Timer();
            chooser.Interval = 50;
            chooser.Tick += delegate
            {
                // Message and info forms are left out, so only the file dialog matches and the
                // closer timer handles the rest.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !(f is FrmMessage || f is FrmInfo));
                // The flag limits the typing to one time; later ticks find nothing more to do
                // here.
                if (dialog == null || b_chosen)
                    return;
                b_chosen = true;
                // Requiring the exact ComboBox type and the editable DropDown style picks the
                // typed file-name box rather than a list-only combo.
                Find<ComboBox>(dialog, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = licenseFile;
                // The ampersand is removed because a mnemonic caption reads "&Open".
                Find<Button>(dialog, b => b.Text.Replace("&", "") == "Open").PerformClick();
            };
            chooser.Start();
            List<string> messages = new List<string>();
            Timer closer = CloseMessages(messages);
            try
            {
                // The method returns false because the licence stays refused even after a file has
                // been chosen.
                Assert.False(trex.LicenseApplication.BrowseForLicenseFile(true));
            }
            finally
            {
                chooser.Stop();
                closer.Stop();
                File.Delete(licenseFile);
            }

            // The chosen path is stored in the settings variable despite the refusal.
            Assert.Equal(licenseFile, trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_LICENSE_FILELOCATION));
            Assert.True(trex.LicenseApplication.DemoRecorder);
            Assert.False(trex.LicenseApplication.MetaData);
            Assert.False(trex.LicenseApplication.WebServer);
            // Exactly one box was shown, and it carries the recorder licence text, which itself
            // names the chosen file.
            Assert.Single(messages);
            Assert.Contains(trex.LicenseApplication.LicenseInfoRecorder, messages[0]);
            Assert.Contains(licenseFile, trex.LicenseApplication.LicenseInfoRecorder);
        }
    }

    /// <summary>
    /// The licence notices of the running recorder.
    /// </summary>
    [Collection("Recorder")]
    public class DemoRecorderTests : IDisposable
    {
        /// <summary>
        /// Shared with every class in the "Recorder" collection, so these tests see the state
        /// earlier tests leave behind.
        /// </summary>
        private readonly RecorderFixture r;

        public DemoRecorderTests(RecorderFixture recorder)
        {
            r = recorder;
        }

        /// <summary>
        /// Returns the recorder to idle after each test, so the next test starts from a known
        /// state.
        /// </summary>
        public void Dispose()
        {
            r.Idle();
        }

        [Fact]
        public void DemoNoticeShowsAtStartAndUnderHelpLicense()
        {
            // Call runs the read on the window's thread, which owns the licence objects.
            string notice = r.Call(() => r.Trex.LicenseApplication.LicenseInfoRecorder);
            Assert.Contains("30 minutes", notice);
            // StartBoxes holds the texts captured while the recorder started; exactly one of them
            // carries the notice.
            Assert.Single(r.StartBoxes, m => m.Contains(notice));

            // Only boxes closed after this count are checked, so the start notice is not counted
            // again.
            int before = r.BoxCount;
            // Invokes the private menu handler by reflection with a null sender, as a click on
            // Help, License would.
            r.Run("licenseToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Single(r.BoxesSince(before), m => m.Contains(notice));
        }

        [Fact]
        public void RecordingStopsByItselfPastTheDemoMaximumWithOneNotice()
        {
            TReX trex = r.Trex;
            string notice = r.Call(() => trex.LicenseApplication.LicenseInfoRecorder);
            int before = r.BoxCount;
            Assert.True(r.Call(() => r.Form.SetRecordingStateDirect(RECORDING_STATE.RECORDING_START)));
            // The demo maximum is converted to milliseconds because the engine reports offsets in
            // that unit.
            int limit = (int)trex.LicenseApplication.DemoMaximum.TotalMilliseconds;

            // The audio engine reports the recording offset in milliseconds.
            foreach (int offset in new int[] { limit, limit + 1000, limit + 2000 })
            {
                FlexArgList args = new FlexArgList();
                args.Add("id", "1");
                args.Add("value", offset.ToString());
                // Feeds the offset as the audio engine's plug-in event would, on the window's
                // thread.
                Assert.True(r.Call(() => r.Form.FlexPlugInEvent(trex.m_audioMatrix, "output.offset", args, null)));
                // An offset equal to the maximum must leave the recording running, so the stop
                // happens only strictly past it.
                if (offset == limit)
                {
                    Assert.Equal(RECORDING_STATE.RECORDING_START, r.State);
                    continue;
                }
                // The recording thread applies the new state on the window's thread.
                r.WaitFor(() => r.State == RECORDING_STATE.RECORDING_IDLE, 10);
            }

            Assert.Equal(RECORDING_STATE.RECORDING_IDLE, r.State);
            // Two offsets past the limit were sent, yet only one notice may appear.
            Assert.Single(r.BoxesSince(before), m => m.Contains(notice));
        }
    }
}
