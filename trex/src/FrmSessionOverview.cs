using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using tuclib.src;

namespace TReX
{
    /// <summary>
    /// Lists the saved sessions (.txs files) under the data directory with their date, start
    /// time, duration and user fields; in open mode OK reads the chosen session.
    /// </summary>
    public class FrmSessionOverview : Form
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// The chosen session, read after OK in open mode.
        /// </summary>
        Session m_session = null;

        private ListView lvwSessions;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The chosen session after OK; null before.
        /// </summary>
        public Session Session
        {
            get{return m_session;}
        }

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="dataDirectory">Directory searched, with its sub-directories, for session files.</param>
        /// <param name="openMode">True to choose a session to open.</param>
        /// <param name="overviewMode">True to only look at the sessions.</param>
        public FrmSessionOverview(TReX trex, string dataDirectory, bool openMode, bool overviewMode)
        {
            m_trex = trex;
            InitializeComponent();
            Text = openMode ? "Open session" : "Session overview";
            btnOK.Visible = openMode;
            btnCancel.Text = openMode ? "Cancel" : "Close";
            FillSessions(dataDirectory);
            m_trex.SetGUIColors(this);
        }

        private void InitializeComponent()
        {
            lvwSessions = new ListView();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lvwSessions.SetBounds(12, 12, 660, 380);
            lvwSessions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvwSessions.View = View.Details;
            lvwSessions.FullRowSelect = true;
            lvwSessions.MultiSelect = false;
            lvwSessions.HideSelection = false;
            lvwSessions.Name = "lvwSessions";
            lvwSessions.Tag = "ColorControls";
            lvwSessions.Columns.Add("Session", 200);
            lvwSessions.Columns.Add("Date", 90);
            lvwSessions.Columns.Add("Start time", 80);
            lvwSessions.Columns.Add("Duration", 80);
            lvwSessions.DoubleClick += new EventHandler(btnOK_Click);

            btnOK.SetBounds(516, 402, 75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Name = "btnOK";
            btnOK.Text = "Open";
            btnOK.Click += new EventHandler(btnOK_Click);

            btnCancel.SetBounds(597, 402, 75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;

            // Set before ClientSize, which it would change.
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ClientSize = new System.Drawing.Size(684, 439);
            Controls.AddRange(new Control[] { lvwSessions, btnOK, btnCancel });
            CancelButton = btnCancel;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            ResumeLayout(false);
        }

        /// <summary>
        /// One row per session file: the date and start time of its first recording, the
        /// duration of all its recordings, and the user fields (a column per field name).
        /// </summary>
        /// <param name="dataDirectory">Directory searched with its sub-directories.</param>
        private void FillSessions(string dataDirectory)
        {
            if (!Directory.Exists(dataDirectory))
                return;
            string[] files = Directory.GetFiles(dataDirectory, "*.txs", SearchOption.AllDirectories);
            Array.Sort(files);
            // Column index of each user field name.
            Dictionary<string, int> fieldColumns = new Dictionary<string, int>();
            foreach (string file in files)
            {
                try
                {
                    Session session = new Session(m_trex);
                    session.Read(file, false);
                    ListViewItem item = new ListViewItem(Path.GetFileNameWithoutExtension(file));
                    item.Tag = file;
                    TimeSpan duration = new TimeSpan();
                    foreach (Recording recording in session.RecordingList)
                        duration += recording.Duration;
                    Recording first = session.RecordingList.Count > 0 ? (Recording)session.RecordingList[0] : null;
                    item.SubItems.Add(first != null ? first.Start.Date : "");
                    item.SubItems.Add(first != null ? first.Start.Time : "");
                    item.SubItems.Add(TimeLine.FormatSpanString(duration));
                    if (first != null)
                    {
                        foreach (SessionField field in first.FieldList)
                        {
                            if (!fieldColumns.ContainsKey(field.Name))
                            {
                                fieldColumns[field.Name] = lvwSessions.Columns.Count;
                                lvwSessions.Columns.Add(field.Name, 100);
                            }
                            while (item.SubItems.Count <= fieldColumns[field.Name])
                                item.SubItems.Add("");
                            item.SubItems[fieldColumns[field.Name]].Text = field.Value;
                        }
                    }
                    lvwSessions.Items.Add(item);
                }
                catch (Exception exc)
                {
                    // An unreadable file is left out of the list.
                    logger.ErrorException("Session file " + file + " not read: " + exc.Message, exc);
                }
            }
        }

        /// <summary>
        /// Reads the chosen session (with its markers) and closes with OK.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!btnOK.Visible || lvwSessions.SelectedItems.Count == 0)
                return;
            try
            {
                Session session = new Session(m_trex);
                session.Read((string)lvwSessions.SelectedItems[0].Tag, true);
                m_session = session;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        #endregion
    }
}
