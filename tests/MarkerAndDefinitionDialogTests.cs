/*
 * Opens the editing dialogs directly on the test thread and checks what they write back into the
 * data objects. Forms shown without ShowDialog are driven by clicking their buttons, and their OK
 * and Cancel handlers then run at once. Dialogs that the program opens modally are handled by an
 * Answer timer, which fires inside that modal loop, acts once and stops. Private fields and
 * handlers are reached by reflection with the ANY flags. The last class reads the record-status
 * window of the shared recorder, on the window's thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using tuclib.src;
using Xunit;
using static TReX.Tests.TestHelpers;

namespace TReX.Tests
{
    /// <summary>
    /// The session definition editor (FrmSessionDefinition, FrmData), the file-open dialog, the
    /// wizard page, the Substract timestamp seconds input box, FrmMarker and FrmMarkerFilter; below,
    /// FrmRecordStatus. Modal dialogs opened by the program's own code are answered by a timer
    /// that finds the open dialog and clicks it.
    /// </summary>
    public class MarkerAndDefinitionDialogTests
    {
        /// <summary>
        /// Covers public and non-public instance members, so designer-generated private controls
        /// and handlers can be found.
        /// </summary>
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static Button Button(Control root, string text)
        {
            return Find<Button>(root, b => b.Text == text);
        }

        static object Field(object o, string name)
        {
            // GetField returns null for an unknown name, so a misspelt field fails here with a
            // NullReferenceException.
            return o.GetType().GetField(name, ANY).GetValue(o);
        }

        /// <summary>
        /// Answers the next modal dialog of type T (and, if given, of the kind asked for) once it is shown.
        /// </summary>
        static Timer Answer<T>(Action<T> answer, Func<T, bool> which = null) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The optional filter narrows the match when several forms of type T could be
                // open.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal && (which == null || which(f)));
                if (form != null)
                {
                    // The timer is stopped before answering, so a tick that falls while the dialog
                    // closes can't answer it a second time.
                    timer.Stop();
                    answer(form);
                }
            };
            timer.Start();
            // Callers wrap the timer in using, which disposes it once the call that opened the
            // dialog has returned.
            return timer;
        }

        static FrmSessionDefinition NewSessionDefinitionForm(TReX trex, SessionDefinition definition)
        {
            // Adds one combo-box field whose only choice is "Room 1", so the definition grid has a
            // first row to act on.
            definition.SessionFieldDefinitionList.Add(new SessionFieldDefinition("1", "room", "Room", 100, FIELD_TYPE.COMBOBOX,
                false, false, false, 20, new ArrayList { "Room 1" }, "Room 1", "Room 1", null));
            FrmSessionDefinition frm = new FrmSessionDefinition(trex, definition, new DataGridViewCellStyle(), new DataGridViewCellStyle());
            // Shown modelessly, so its OK and Cancel buttons can be clicked directly from the
            // test.
            frm.Show();
            return frm;
        }

        static void ClickDataButton(FrmSessionDefinition frm)
        {
            DataGridView dag = (DataGridView)Field(frm, "dagSession");
            // No real click reaches the grid, so the private cell-click handler is invoked with
            // column 8 of row 0, the cell these tests treat as the first field's data button.
            frm.GetType().GetMethod("dagSession_CellClick", ANY).Invoke(frm, new object[] { dag, new DataGridViewCellEventArgs(8, 0) });
        }

        [Fact]
        public void DataButton_EditsFieldChoices()
        {
            TReX trex = NewTReX();
            SessionDefinition definition = new SessionDefinition(1);
            FrmSessionDefinition frm = NewSessionDefinitionForm(trex, definition);

            string shown = null;
            using (Answer<FrmData>(d =>
            {
                // The text is captured before editing, so the test can check the dialog was filled
                // from the field's current choices.
                shown = Find<TextBox>(d).Text;
                // The input holds a blank line and a padded " Room 2 ", so it exercises the
                // cleanup checked below.
                Find<TextBox>(d).Text = "Room 1\r\n\r\n Room 2 \r\n";
                Button(d, "OK").PerformClick();
            }))
            {
                // This opens FrmData modally; the timer answers it inside that modal loop, and the
                // call returns only after the dialog has closed.
                ClickDataButton(frm);
            }
            Assert.Equal("Room 1", shown);
            // The edited choices reach the field only through the definition form's OK.
            Button(frm, "OK").PerformClick();

            // Blank lines are dropped and choices trimmed; OK of the definition keeps the list and the maximum length.
            SessionFieldDefinition field = (SessionFieldDefinition)definition.SessionFieldDefinitionList[0];
            Assert.Equal(new object[] { "Room 1", "Room 2" }, field.DataList.ToArray());
            Assert.Equal(20, field.Maxlength);
        }

        [Fact]
        public void DataButton_CancelKeepsFieldChoices()
        {
            TReX trex = NewTReX();
            SessionDefinition definition = new SessionDefinition(1);
            FrmSessionDefinition frm = NewSessionDefinitionForm(trex, definition);

            using (Answer<FrmData>(d =>
            {
                Find<TextBox>(d).Text = "Other";
                // Cancel in FrmData must discard "Other", even though the definition form's OK is
                // clicked afterwards.
                Button(d, "Cancel").PerformClick();
            }))
            {
                ClickDataButton(frm);
            }
            Button(frm, "OK").PerformClick();

            SessionFieldDefinition field = (SessionFieldDefinition)definition.SessionFieldDefinitionList[0];
            Assert.Equal(new object[] { "Room 1" }, field.DataList.ToArray());
        }

        [Fact]
        public void Ok_GivesAMistypedWidthTheDefault_ACheckboxWithoutFirstValueSaves()
        {
            TReX trex = NewTReX();
            SessionDefinition definition = new SessionDefinition(1);
            FrmSessionDefinition frm = NewSessionDefinitionForm(trex, definition);
            ((DataGridView)Field(frm, "dagSession")).Rows[0].Cells[7].Value = "1x";
            Button(frm, "OK").PerformClick();
            // After OK, the unparsable "1x" has been replaced by a width of 10.
            Assert.Equal(10, ((SessionFieldDefinition)definition.SessionFieldDefinitionList[0]).Width);

            definition.SessionFieldDefinitionList.Add(new SessionFieldDefinition("2", "agree", "Agree", 10, FIELD_TYPE.CHECKBOX,
                false, false, false, 10, null, "true", null, null));
            System.IO.StringWriter text = new System.IO.StringWriter();
            System.Xml.XmlTextWriter tw = new System.Xml.XmlTextWriter(text);
            definition.Save(tw);
            tw.Close();
            // The saved XML keeps the default value and writes first="False" for the missing first
            // value.
            Assert.Contains("default=\"true\" first=\"False\"", text.ToString());
        }

        [Fact]
        public void FileOpenDialog_CancelGivesNoFileName()
        {
            // Only the TReX argument is given; the plug-in's other constructor arguments are null.
            FlexPlugInTReX plugIn = new FlexPlugInTReX(null, null, NewTReX(), null);
            // The file dialog is the only open form of the Windows Forms library itself.
            using (Answer<Form>(d => d.DialogResult = DialogResult.Cancel, f => f.GetType().Namespace == typeof(Form).Namespace))
            {
                // Cancelling the dialog makes DlgFileOpen return null rather than a path.
                Assert.Null(plugIn.DlgFileOpen("preset.txs", "Open", AppDomain.CurrentDomain.BaseDirectory, "*.txs|*.txs", 1, "txs", false));
            }
        }

        [Fact]
        public void WizardPage_ShowsEachAddedProgressItem()
        {
            trex.wizard.TReXWizardPage page = new trex.wizard.TReXWizardPage(Color.Black);
            page.AddProgressItem(new System.Collections.Generic.List<string> { "Session", "Channels" });
            // The items land in the private list box in the order they were given.
            Assert.Equal(new object[] { "Session", "Channels" }, ((ListBox)Field(page, "lstProgress")).Items.Cast<object>().ToArray());
        }

        [Fact]
        public void SubstractTimestampSeconds_OnlyOkWithANumberChangesThem()
        {
            TReX trex = NewTReX();
            // The rounds below do not reset the value, so each one starts from whatever the
            // previous round left, here 5.
            trex.m_markerSubstractTime = 5;
            // There are three rounds: "9" with Cancel keeps 5, "nine" with OK keeps 5 because it
            // is not a number, and "9" with OK sets 9.
            foreach (string[] answer in new[] { new[] { "9", "Cancel" }, new[] { "nine", "OK" }, new[] { "9", "OK" } })
            {
                using (Answer<FrmMessage>(m =>
                {
                    Find<TextBox>(m).Text = answer[0];
                    // Only visible buttons are considered, so a hidden button with the same
                    // caption in the message form is not clicked.
                    Find<Button>(m, b => b.Visible && b.Text == answer[1]).PerformClick();
                }))
                {
                    trex.SetSubstractTimestampSeconds();
                }
                Assert.Equal(answer[0] == "9" && answer[1] == "OK" ? 9 : 5, trex.m_markerSubstractTime);
            }
        }

        [Fact]
        public void UserMarker_OkKeepsNameAndInfo()
        {
            // Behind the MetaData licence check: AddUserMarker edits and returns the marker, the
            // refused licence only keeps it off the timeline.
            TReX trex = NewTReX();
            // Starts as true, so the assertion below passes only if the answer actually read the
            // dialog's Delete button.
            bool deleteShown = true;
            Marker marker;
            using (Answer<FrmMarker>(f =>
            {
                deleteShown = Button(f, "Delete").Visible;
                Find<ComboBox>(f).Text = "Witness";
                Find<TextBox>(f).Text = "enters the room";
                Button(f, "OK").PerformClick();
            }))
            {
                // AddUserMarker shows FrmMarker modally and returns the edited marker.
                marker = trex.AddUserMarker(DateTime.Now, TimeSpan.FromSeconds(3));
            }

            // A dialog for a new marker hides its Delete button.
            Assert.False(deleteShown);
            Assert.NotNull(marker);
            Assert.Equal(TReX.MARKER_TYPE_USER, marker.Type);
            Assert.Equal("Witness", marker.Name);
            Assert.Equal("enters the room", marker.Info);
        }

        [Fact]
        public void UserMarker_CancelGivesNoMarker()
        {
            TReX trex = NewTReX();
            using (Answer<FrmMarker>(f =>
            {
                Find<ComboBox>(f).Text = "Witness";
                Button(f, "Cancel").PerformClick();
            }))
            {
                // Cancelling the dialog yields no marker at all.
                Assert.Null(trex.AddUserMarker(DateTime.Now, TimeSpan.FromSeconds(3)));
            }
        }

        [Fact]
        public void EditMarker_DeleteReturnsAbort()
        {
            TReX trex = NewTReX();
            Marker marker = new Marker(trex, TReX.MARKER_TYPE_USER, "1", "Old", "info", DateTime.Now, TimeSpan.Zero, true);
            // Built with a marker that already exists and the name choices "NL" and "BE"; the
            // constructor's flag arguments are taken as the test passes them.
            FrmMarker frm = new FrmMarker(trex, marker, true, true, false, new ArrayList { "NL", "BE" }, true);
            frm.Show();
            Button(frm, "Delete").PerformClick();

            // Delete closes the dialog with Abort and leaves the marker's name unchanged; the
            // caller decides what Abort means.
            Assert.Equal(DialogResult.Abort, frm.DialogResult);
            Assert.Equal("Old", marker.Name);
        }

        [Fact]
        public void EditMarker_CountryChoiceWithoutInfoKeepsInfo()
        {
            TReX trex = NewTReX();
            Marker marker = new Marker(trex, TReX.MARKER_TYPE_USER, "1", "Old", "info", DateTime.Now, TimeSpan.Zero, true);
            FrmMarker frm = new FrmMarker(trex, marker, true, true, false, new ArrayList { "NL", "BE" }, false);
            frm.Show();
            ComboBox cboName = Find<ComboBox>(frm);
            // Picking a listed choice with no info typed replaces only the name.
            cboName.SelectedIndex = cboName.Items.IndexOf("BE");
            Button(frm, "OK").PerformClick();

            Assert.Equal(DialogResult.OK, frm.DialogResult);
            Assert.Equal("BE", marker.Name);
            Assert.Equal("info", marker.Info);
        }

        [Fact]
        public void MarkerFilter_OkChangesShownTypes()
        {
            TReX trex = NewTReX();
            // Sets the filter state before the form is built, so its check boxes start from known
            // values.
            trex.m_markerFilterList.SetShown(TReX.MARKER_TYPE_USER, true);
            trex.m_markerFilterList.SetShown("TCCP", false);
            FrmMarkerFilter frm = new FrmMarkerFilter(trex);
            frm.Show();
            CheckedListBox lstTypes = Find<CheckedListBox>(frm);
            int user = lstTypes.Items.IndexOf(TReX.MARKER_TYPE_USER);
            int tccp = lstTypes.Items.IndexOf("TCCP");
            // The list mirrors the filter state: the user type is checked and TCCP is not.
            Assert.True(lstTypes.GetItemChecked(user));
            Assert.False(lstTypes.GetItemChecked(tccp));
            lstTypes.SetItemChecked(user, false);
            lstTypes.SetItemChecked(tccp, true);
            // OK writes the toggled checks back into the filter list.
            Button(frm, "OK").PerformClick();

            Assert.False(trex.m_markerFilterList.IsShown(TReX.MARKER_TYPE_USER));
            Assert.True(trex.m_markerFilterList.IsShown("TCCP"));
        }

        [Fact]
        public void MarkerFilter_CancelKeepsShownTypes()
        {
            TReX trex = NewTReX();
            trex.m_markerFilterList.SetShown(TReX.MARKER_TYPE_USER, true);
            FrmMarkerFilter frm = new FrmMarkerFilter(trex);
            frm.Show();
            CheckedListBox lstTypes = Find<CheckedListBox>(frm);
            lstTypes.SetItemChecked(lstTypes.Items.IndexOf(TReX.MARKER_TYPE_USER), false);
            // Cancel must leave the filter as it was, despite the unchecked item.
            Button(frm, "Cancel").PerformClick();

            Assert.True(trex.m_markerFilterList.IsShown(TReX.MARKER_TYPE_USER));
        }
    }

    /// <summary>
    /// FrmRecordStatus of the running recorder.
    /// </summary>
    [Collection("Recorder")]
    public class RecordStatusTests : IDisposable
    {
        private readonly RecorderFixture r;

        public RecordStatusTests(RecorderFixture recorder)
        {
            r = recorder;
        }

        public void Dispose()
        {
            r.Idle();
        }

        [Fact]
        public void RecordStatus_ShowsChannelStatesOfTheRecorder()
        {
            // Reads the private status form field of the running window.
            Form status = r.Get<Form>("m_frmRecordStatus");
            // Controls belong to the window's thread, so they and their colours are read through
            // Call.
            Label[] cells = r.Call(() => status.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Label>().ToArray());
            Assert.NotEmpty(cells);
            // While idle, every channel cell is black.
            Assert.All(r.Call(() => cells.Select(c => c.BackColor).ToArray()), c => Assert.Equal(Color.Black, c));

            // Do waits until the state change has run on the window's thread before the colours
            // are read.
            r.Do(() => r.Form.SetRecordingStateDirect(RECORDING_STATE.RECORDING_START));
            // While recording, at least one cell turns red.
            Assert.Contains(r.Call(() => cells.Select(c => c.BackColor).ToArray()), c => c == Color.Red);

            r.Do(() => r.Form.SetRecordingStateDirect(RECORDING_STATE.RECORDING_STOP));
            // Stopping returns every cell to black.
            Assert.All(r.Call(() => cells.Select(c => c.BackColor).ToArray()), c => Assert.Equal(Color.Black, c));
        }
    }
}
