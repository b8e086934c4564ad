/*
 * Drives the recorder's export, session overview, session wizard and session template dialogs
 * in-process and checks their public results. Each test builds a TReX from alternating name/value
 * FlexGUI variables, writes a one-recording session into a per-instance temp folder, shows a form
 * and clicks its buttons by control name. PumpWhile runs the message loop until the form hides
 * itself. The constructor creates m_dir and Dispose deletes it, so xUnit's new instance per test
 * gives every test its own tree. The FTP test starts an external FTP server on a free loopback
 * port and kills it in a finally block.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Xunit;
using static TReX.Tests.TestHelpers;

namespace TReX.Tests
{
    /// <summary>
    /// The export, session overview, session wizard and session template dialogs, driven as the
    /// recorder drives them (run under Xvfb).
    /// </summary>
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "trex_dialogs_" + Guid.NewGuid().ToString("N"));

        public DialogTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            // Failures are swallowed so that a locked or already-removed folder cannot fail a test
            // during cleanup.
            try { Directory.Delete(m_dir, true); } catch { }
        }

        /// <summary>A TReX with the given FlexGUI variables (name, value, name, value, ...).</summary>
        private static TReX NewTReX(params string[] variables)
        {
            // Variables come as a flat list of pairs, so ("A", "1", "B", "2") names two variables;
            // TestHelpers.WithSettings applies them to a fresh TReX.
            return WithSettings(TestHelpers.NewTReX(), variables);
        }

        /// <summary>A saved session of one recording with two channel files and a user field.</summary>
        private Session NewRecordedSession(TReX trex, string dir)
        {
            // Every call writes into the same file names under dir, so a second call on the same
            // folder overwrites the first session.
            Directory.CreateDirectory(dir);
            Session session = new Session(trex);
            session.SessionFile = Path.Combine(dir, "s1.txs");
            // Add returns the stored item as an untyped object, hence the cast; the start date,
            // time and field value set here are read back by the overview test.
            Recording recording = (Recording)session.RecordingList.Add(new Recording(trex));
            recording.Start.Date = "2024-05-06";
            recording.Start.Time = "10:11:12";
            recording.Duration = TimeSpan.FromSeconds(95);
            recording.FieldList.Add("room", "hall 2");
            for (int i = 1; i <= 2; ++i)
            {
                string file = Path.Combine(dir, "s1_channel" + i + ".wav");
                // The channel files get 1000 and 2000 zero bytes, so a size check can prove that
                // the second file arrived whole.
                File.WriteAllBytes(file, new byte[1000 * i]);
                Track track = (Track)recording.TrackList.Add(new Track(trex, "channel" + i));
                track.MediaList.Add(new Media(trex, file));
            }
            // Save writes s1.txs into dir; the export tests expect this file among the copies and
            // the overview test finds it.
            session.Save();
            return session;
        }

        /// <summary>
        /// Pumps Windows Forms messages while condition holds, for at most the given milliseconds.
        /// It returns silently on timeout, so callers must assert the outcome themselves. The 10 ms
        /// sleep keeps the loop from spinning.
        /// </summary>
        private static void PumpWhile(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The search covers the whole control tree and takes the first match; if no control has
        /// that name, indexing [0] throws.
        /// </summary>
        private static void Click(Form form, string buttonName)
        {
            ((Button)form.Controls.Find(buttonName, true)[0]).PerformClick();
        }

        /// <summary>The first visible control of a type under a root (the page shown).</summary>
        private static T FindVisible<T>(Control root) where T : Control
        {
            // Depth-first in control order. Control.Visible is false when any parent is hidden, so
            // only controls on the page that is shown can match, even though hidden branches are
            // still walked.
            foreach (Control control in root.Controls)
            {
                if (control is T && control.Visible)
                    return (T)control;
                T found = FindVisible<T>(control);
                if (found != null)
                    return found;
            }
            return null;
        }

        private FrmExport RunExport(TReX trex, Session session)
        {
            // Show is not modal, so the test keeps control. Clicking btnStart begins the export,
            // and the wait of up to 30 s ends when the form hides, whether the export succeeded or
            // stopped with an error.
            FrmExport frmExport = new FrmExport(trex, session);
            frmExport.Show();
            Click(frmExport, "btnStart");
            PumpWhile(() => frmExport.Visible, 30000);
            return frmExport;
        }

        [Fact]
        public void ExportFileCopyCopiesTheSessionFilesToTheFolder()
        {
            string dest = Path.Combine(m_dir, "export");
            Directory.CreateDirectory(dest);
            TReX trex = NewTReX(TReX.VARIABLE_EXPORT_TYPE, "File copy", TReX.VARIABLE_EXPORT_SOURCE, "Recording files",
                TReX.VARIABLE_EXPORT_ROOT_FOLDER, dest + "/", TReX.VARIABLE_EXPORT_DIRECTORY_TEMPLATE, "");
            FrmExport frmExport = RunExport(trex, NewRecordedSession(trex, Path.Combine(m_dir, "data")));

            Assert.False(frmExport.Visible);
            Assert.True(frmExport.Export);
            Assert.Null(frmExport.Error);
            // FileCopy joins root, template and name with backslashes, which Mono keeps in the name.
            string[] copied = Directory.GetFiles(dest, "*", SearchOption.AllDirectories);
            foreach (string name in new string[] { "s1_channel1.wav", "s1_channel2.wav", "s1.txs" })
                Assert.Contains(copied, f => f.EndsWith(name));
            // Progress is the dialog's text log; the last channel file's name appearing there
            // shows that copies are reported by file name.
            Assert.Contains("s1_channel2.wav", frmExport.Progress);

            // A folder that cannot be made (a file stands there) ends the export with the error.
            string blocked = Path.Combine(m_dir, "blocked");
            // A plain file at the root path makes creating that folder fail. The same trex is
            // reused with only the root variable changed.
            File.WriteAllText(blocked, "");
            trex.m_flexGUI.SetVariable(TReX.VARIABLE_EXPORT_ROOT_FOLDER, blocked + "/", false, false);
            frmExport = RunExport(trex, NewRecordedSession(trex, Path.Combine(m_dir, "data")));
            Assert.False(frmExport.Visible);
            Assert.Contains(blocked, frmExport.Error);
        }

        [Fact]
        public void ExportZipSourceCopiesTheArchive()
        {
            string dest = Path.Combine(m_dir, "export");
            Directory.CreateDirectory(dest);
            TReX trex = NewTReX(TReX.VARIABLE_EXPORT_TYPE, "File copy", TReX.VARIABLE_EXPORT_SOURCE, "Recording ZIP archive",
                TReX.VARIABLE_EXPORT_ROOT_FOLDER, dest + "/", TReX.VARIABLE_EXPORT_DIRECTORY_TEMPLATE, "");
            Session session = NewRecordedSession(trex, Path.Combine(m_dir, "data"));
            ((Recording)session.RecordingList[0]).ArchiveFile = Path.Combine(m_dir, "data", "s1.zip");
            FrmExport frmExport = RunExport(trex, session);

            Assert.True(frmExport.Export);
            string[] copied = Directory.GetFiles(dest, "*", SearchOption.AllDirectories);
            Assert.Contains(copied, f => f.EndsWith("s1.zip"));
            Assert.DoesNotContain(copied, f => f.EndsWith(".wav"));
        }

        [Fact]
        public void ExportFtpUploadPutsTheSessionFilesOnTheServer()
        {
            string root = Path.Combine(m_dir, "ftp");
            Directory.CreateDirectory(root);
            // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
            // that the FTP server can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Starts a writable (-w) FTP server rooted at root, with the user and password that
            // the export variables below also use.
            ProcessStartInfo startInfo = new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d \"" + root + "\" -u trex -P secret");
            startInfo.UseShellExecute = false;
            // Standard error is redirected and read asynchronously so that the server cannot stall
            // on a full pipe.
            startInfo.RedirectStandardError = true;
            Process server = Process.Start(startInfo);
            server.BeginErrorReadLine();
            try
            {
                // Waits up to 10 s until a TCP connect succeeds. The condition returns true,
                // meaning keep waiting, for as long as connecting throws.
                PumpWhile(() => { try { new TcpClient("127.0.0.1", port).Close(); return false; } catch { return true; } }, 10000);
                // The template "up/day" shows up as nested folders under the FTP root, which the
                // asserts below check.
                TReX trex = NewTReX(TReX.VARIABLE_EXPORT_TYPE, "FTP upload", TReX.VARIABLE_EXPORT_SOURCE, "Recording files",
                    TReX.VARIABLE_EXPORT_FTP_IP, "127.0.0.1", TReX.VARIABLE_EXPORT_FTP_PORT, port.ToString(),
                    TReX.VARIABLE_EXPORT_DIRECTORY_TEMPLATE, "up/day", TReX.VARIABLE_EXPORT_DESTINATION_USER, "trex", TReX.VARIABLE_EXPORT_DESTINATION_PASSWORD, "secret");
                FrmExport frmExport = RunExport(trex, NewRecordedSession(trex, Path.Combine(m_dir, "data")));

                Assert.Null(frmExport.Error);
                Assert.True(frmExport.Export);
                // 2000 is 1000 * 2 from NewRecordedSession, so the second channel file was
                // uploaded in full.
                Assert.Equal(2000, new FileInfo(Path.Combine(root, "up", "day", "s1_channel2.wav")).Length);
                Assert.True(File.Exists(Path.Combine(root, "up", "day", "s1.txs")));
            }
            finally
            {
                // Kill and then WaitForExit, so the server is gone before Dispose deletes its root
                // folder.
                server.Kill();
                server.WaitForExit();
            }
        }

        [Fact]
        public void ExportFtpUploadWithoutServerReportsTheError()
        {
            // Nothing listens on loopback port 1, so the connection fails and the error names the
            // host and port.
            TReX trex = NewTReX(TReX.VARIABLE_EXPORT_TYPE, "FTP upload", TReX.VARIABLE_EXPORT_SOURCE, "Recording files",
                TReX.VARIABLE_EXPORT_FTP_IP, "127.0.0.1", TReX.VARIABLE_EXPORT_FTP_PORT, "1",
                TReX.VARIABLE_EXPORT_DIRECTORY_TEMPLATE, "", TReX.VARIABLE_EXPORT_DESTINATION_USER, "u", TReX.VARIABLE_EXPORT_DESTINATION_PASSWORD, "p");
            FrmExport frmExport = RunExport(trex, NewRecordedSession(trex, Path.Combine(m_dir, "data")));

            Assert.False(frmExport.Visible);
            Assert.Contains("127.0.0.1:1", frmExport.Error);

            // A port that is not a number ends the export with the error too.
            trex.m_flexGUI.SetVariable(TReX.VARIABLE_EXPORT_FTP_PORT, "x", false, false);
            // The error quotes the raw port text "x", so a bad port is reported the same way as a
            // refused connection.
            frmExport = RunExport(trex, NewRecordedSession(trex, Path.Combine(m_dir, "data")));
            Assert.False(frmExport.Visible);
            Assert.Contains("127.0.0.1:x", frmExport.Error);
        }

        [Fact]
        public void SessionOverviewOpenModeReadsTheChosenSession()
        {
            TReX trex = NewTReX();
            // The session is written into a subfolder of data while the overview is given data
            // itself, so it finds the session one level down.
            NewRecordedSession(trex, Path.Combine(m_dir, "data", "2024-05-06"));
            FrmSessionOverview frmOverview = new FrmSessionOverview(trex, Path.Combine(m_dir, "data"), true, false);
            frmOverview.Show();
            ListView lvwSessions = (ListView)frmOverview.Controls.Find("lvwSessions", true)[0];
            Assert.Single(lvwSessions.Items);
            ListViewItem item = lvwSessions.Items[0];
            // Columns 0, 1, 2 and 4 carry the session name, start date, start time and the user
            // field value; column 3 is not checked.
            Assert.Equal(new string[] { "s1", "2024-05-06", "10:11:12", "hall 2" },
                new string[] { item.Text, item.SubItems[1].Text, item.SubItems[2].Text, item.SubItems[4].Text });

            // Selecting the row and pressing OK loads that session into frmOverview.Session.
            item.Selected = true;
            Click(frmOverview, "btnOK");

            Assert.Equal(DialogResult.OK, frmOverview.DialogResult);
            // The loaded session has both tracks and the field value, so it was read from the
            // saved file and not only from the list row.
            Recording recording = (Recording)frmOverview.Session.RecordingList[0];
            Assert.EndsWith("s1.txs", frmOverview.Session.SessionFile);
            Assert.Equal(2, recording.TrackList.Count);
            Assert.Equal("hall 2", ((SessionField)recording.FieldList[0]).Value);
        }

        [Fact]
        public void SessionWizardHoldsAnEmptyRequiredFieldAndStoresTheChoicesOnFinish()
        {
            TReX trex = NewTReX();
            // Operator is a required text box with no default. Channel 1 is an optional combo box
            // whose first item is empty.
            SessionDefinition definition = new SessionDefinition(1);
            definition.SessionFieldDefinitionList.Add(new SessionFieldDefinition("1", "operator", "Operator", 10, FIELD_TYPE.TEXTBOX,
                true, false, false, 20, new ArrayList(), "", "", null));
            definition.ChannelFieldList.Add(new SessionFieldDefinition("2", "channel1", "Channel 1", 10, FIELD_TYPE.COMBOBOX,
                false, false, false, 10, new ArrayList { "", "judge", "witness" }, "", "", null));
            FrmSessionWizard frmWizard = new FrmSessionWizard(trex, definition, System.Drawing.Color.White, 1);
            int finished = 0;
            // Counts WizardFinished raises so that the test can check the event fires exactly
            // once.
            frmWizard.WizardFinished += delegate { ++finished; };
            frmWizard.Show();

            // With the required operator text still empty, Next must keep the same text box
            // visible; the page does not advance.
            WizardTextBox txtOperator = FindVisible<WizardTextBox>(frmWizard);
            Click(frmWizard, "btnNext");
            Assert.Same(txtOperator, FindVisible<WizardTextBox>(frmWizard));

            txtOperator.Text = "Smith";
            Click(frmWizard, "btnNext");
            WizardComboBox cboChannel = FindVisible<WizardComboBox>(frmWizard);
            // Index 2 of { "", "judge", "witness" } selects "witness".
            cboChannel.SelectedIndex = 2;
            Click(frmWizard, "btnFinish");

            Assert.Equal(1, finished);
            SessionFieldDefinition operatorField = (SessionFieldDefinition)definition.SessionFieldDefinitionList[0];
            SessionFieldDefinition channelField = (SessionFieldDefinition)definition.ChannelFieldList[0];
            // Finish records each choice as LastSelectedValue and also copies it into
            // DefaultValue.
            Assert.Equal("Smith", operatorField.LastSelectedValue);
            Assert.Equal("witness", channelField.LastSelectedValue);
            // The caller saves the definition; its defaults make the next session's values.
            Assert.Equal("witness", channelField.DefaultValue);
        }

        [Fact]
        public void SessionTemplateOkKeepsTheEditedDefaultsInTheDefinition()
        {
            TReX trex = NewTReX();
            SessionDefinition definition = new SessionDefinition(1);
            definition.SessionFieldDefinitionList.Add(new SessionFieldDefinition("1", "operator", "Operator", 10, FIELD_TYPE.TEXTBOX,
                false, false, false, 20, new ArrayList(), "Jones", "Jones", null));
            // Court differs from operator only in the second flag; the read-only assert below
            // shows what that flag does in the grid.
            definition.SessionFieldDefinitionList.Add(new SessionFieldDefinition("2", "court", "Court", 10, FIELD_TYPE.TEXTBOX,
                false, true, false, 20, new ArrayList(), "High", "High", null));
            definition.ChannelFieldList.Add(new SessionFieldDefinition("3", "channel1", "Channel 1", 10, FIELD_TYPE.COMBOBOX,
                false, false, false, 10, new ArrayList { "", "judge", "witness" }, "judge", "judge", null));
            FrmSession frmSession = new FrmSession(trex, definition, 1, new DataGridViewCellStyle(), new DataGridViewCellStyle());
            frmSession.Show();
            DataGridView dagSession = (DataGridView)frmSession.Controls.Find("dagSession", true)[0];
            DataGridView dagChannels = (DataGridView)frmSession.Controls.Find("dagChannels", true)[0];
            // Column 1 of each grid row holds the field's default value, which these assignments
            // edit.
            dagSession.Rows[0].Cells[1].Value = "Smith";
            dagChannels.Rows[0].Cells[1].Value = "witness";
            // Row 1 is the court field, and its value cell is read-only.
            Assert.True(dagSession.Rows[1].Cells[1].ReadOnly);
            Click(frmSession, "btnOK");

            Assert.Equal(DialogResult.OK, frmSession.DialogResult);
            // Saved and read back as the recorder does with trex_session_definition.xml.
            StringWriter text = new StringWriter();
            // The definition is wrapped in an XPATH_SESSION element, and the same name is then
            // used as the XPath select, so Read gets the shape it reads from the file.
            XmlTextWriter tw = new XmlTextWriter(text);
            tw.WriteStartElement(SessionDefinition.XPATH_SESSION);
            definition.Save(tw);
            tw.WriteEndElement();
            tw.Close();
            XPathNodeIterator iter = new XPathDocument(new StringReader(text.ToString())).CreateNavigator().Select(SessionDefinition.XPATH_SESSION);
            // MoveNext positions the iterator on that element before Read.
            iter.MoveNext();
            SessionDefinition readBack = new SessionDefinition(1);
            readBack.Read(iter);
            // Court keeps "High" because it was not edited; operator and channel show that OK
            // wrote the grid edits into the defaults, which survive a save and read.
            Assert.Equal(new object[] { "Smith", "High", "witness" }, new object[] {
                ((SessionFieldDefinition)readBack.SessionFieldDefinitionList[0]).DefaultValue,
                ((SessionFieldDefinition)readBack.SessionFieldDefinitionList[1]).DefaultValue,
                ((SessionFieldDefinition)readBack.ChannelFieldList[0]).DefaultValue });
        }
    }
}
