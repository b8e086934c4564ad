using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TReX
{
    /// <summary>
    /// Manual export of a session: shows the session's files and the export settings, runs a
    /// FileCopy or an FTPUpload and shows its progress.
    /// </summary>
    public class FrmExport : Form
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Choices of the exportType and exportSource variables (see TReX.InitializeVariables).
        /// </summary>
        private const string EXPORT_TYPE_FILE_COPY = "File copy";
        private const string EXPORT_TYPE_FTP_UPLOAD = "FTP upload";
        private const string EXPORT_SOURCE_FILES = "Recording files";
        private const string EXPORT_SOURCE_ZIP = "Recording ZIP archive";

        /// <summary>
        /// Plain FTP commands for making and entering the directories of the template.
        /// </summary>
        private const string FTP_MAKE_DIRECTORY_COMMAND = "MKD";
        private const string FTP_CHANGE_DIRECTORY_COMMAND = "CWD";

        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// The session to export.
        /// </summary>
        Session m_session = null;

        /// <summary>
        /// The running export; null before Start.
        /// </summary>
        Export m_export = null;

        /// <summary>
        /// Archives of the session; their sizes count for the bar of a ZIP export.
        /// </summary>
        Dictionary<string, List<string>> m_archives = null;
        bool m_b_archive = false;

        string m_error = null;
        bool m_b_export = false;

        /// <summary>
        /// All progress lines; also the lock for them, as the export thread adds lines.
        /// </summary>
        StringBuilder m_progress = new StringBuilder();

        /// <summary>
        /// Bytes to export, bytes of the files already done, and the file in progress.
        /// </summary>
        long m_totalSize = 0;
        long m_doneSize = 0;
        string m_currentFile = null;

        private ListBox lstFiles;
        private Panel pnlSettings;
        private ComboBox cboExportType;
        private ComboBox cboExportSource;
        private TextBox txtRootFolder;
        private TextBox txtDirectoryTemplate;
        private TextBox txtFtpIP;
        private TextBox txtFtpPort;
        private TextBox txtUser;
        private TextBox txtPassword;
        private ListBox lstProgress;
        private Label lblCurrentFile;
        private ProgressBar prgExport;
        private Button btnStart;
        private Button btnCancel;

        /// <summary>
        /// Error of the export, set by the export thread; null when none.
        /// </summary>
        public string Error
        {
            get{return m_error;}
            set{m_error = value;}
        }

        /// <summary>
        /// True when an export ran to its end.
        /// </summary>
        public bool Export
        {
            get{return m_b_export;}
        }

        /// <summary>
        /// True when the export was an FTP upload.
        /// </summary>
        public bool FtpUpload
        {
            get{return m_export is FTPUpload;}
        }

        /// <summary>
        /// The progress lines of the export, one per line.
        /// </summary>
        public string Progress
        {
            get
            {
                lock (m_progress)
                {
                    return m_progress.ToString();
                }
            }
        }

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="session">The session to export.</param>
        public FrmExport(TReX trex, Session session)
        {
            m_trex = trex;
            m_session = session;
            InitializeComponent();
            foreach (string fileName in m_trex.GetChannelFileNamesFromSession(m_session))
                lstFiles.Items.Add(fileName);
            string markerFileName = m_trex.GetMarkerFileNameFromSession(m_session);
            if (markerFileName != "")
                lstFiles.Items.Add(markerFileName);

            SelectItem(cboExportType, m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_TYPE));
            SelectItem(cboExportSource, m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_SOURCE));
            txtRootFolder.Text = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_ROOT_FOLDER);
            txtDirectoryTemplate.Text = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_DIRECTORY_TEMPLATE);
            txtFtpIP.Text = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_FTP_IP);
            txtFtpPort.Text = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_FTP_PORT);
            txtUser.Text = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_DESTINATION_USER);
            txtPassword.Text = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_DESTINATION_PASSWORD);
            // The settings are shown either way; they can be changed for this export only when
            // the configuration allows it.
            pnlSettings.Enabled = m_trex.m_flexGUI.GetVariableBoolValue(TReX.VARIABLE_ALLOW_EXPORTDESTINATION_SELECTION);
            m_trex.SetGUIColors(this);
        }

        private void InitializeComponent()
        {
            lstFiles = new ListBox();
            pnlSettings = new Panel();
            cboExportType = new ComboBox();
            cboExportSource = new ComboBox();
            txtRootFolder = new TextBox();
            txtDirectoryTemplate = new TextBox();
            txtFtpIP = new TextBox();
            txtFtpPort = new TextBox();
            txtUser = new TextBox();
            txtPassword = new TextBox();
            lstProgress = new ListBox();
            lblCurrentFile = new Label();
            prgExport = new ProgressBar();
            btnStart = new Button();
            btnCancel = new Button();
            SuspendLayout();

            AddLabel(this, "Session files", 12, 9);
            lstFiles.SetBounds(12, 30, 560, 95);
            lstFiles.HorizontalScrollbar = true;
            lstFiles.Tag = "ColorControls";

            pnlSettings.SetBounds(12, 132, 560, 216);
            pnlSettings.Tag = "ColorForms";
            cboExportType.Items.AddRange(new object[] { EXPORT_TYPE_FILE_COPY, EXPORT_TYPE_FTP_UPLOAD });
            cboExportSource.Items.AddRange(new object[] { EXPORT_SOURCE_FILES, EXPORT_SOURCE_ZIP });
            txtPassword.UseSystemPasswordChar = true;
            Control[] settings = { cboExportType, cboExportSource, txtRootFolder, txtDirectoryTemplate, txtFtpIP, txtFtpPort, txtUser, txtPassword };
            string[] captions = { "Export method", "Export source", "Export root folder", "Export directory template", "FTP server IP", "FTP server port", "User", "Password" };
            for (int i = 0; i < settings.Length; ++i)
            {
                AddLabel(pnlSettings, captions[i], 0, i * 27 + 3);
                settings[i].SetBounds(180, i * 27, 380, 23);
                settings[i].Tag = "ColorControls";
                if (settings[i] is ComboBox)
                    ((ComboBox)settings[i]).DropDownStyle = ComboBoxStyle.DropDownList;
                pnlSettings.Controls.Add(settings[i]);
            }

            AddLabel(this, "Progress", 12, 352);
            lstProgress.SetBounds(12, 373, 560, 110);
            lstProgress.HorizontalScrollbar = true;
            lstProgress.Tag = "ColorControls";
            lblCurrentFile.SetBounds(12, 488, 560, 20);
            lblCurrentFile.AutoEllipsis = true;
            lblCurrentFile.Tag = "ColorForms";
            prgExport.SetBounds(12, 510, 560, 18);

            btnStart.SetBounds(416, 536, 75, 25);
            btnStart.Name = "btnStart";
            btnStart.Text = "Start";
            btnStart.Click += new EventHandler(btnStart_Click);
            btnCancel.SetBounds(497, 536, 75, 25);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);

            // Set before ClientSize, which it would change.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new System.Drawing.Size(584, 573);
            Controls.AddRange(new Control[] { lstFiles, pnlSettings, lstProgress, lblCurrentFile, prgExport, btnStart, btnCancel });
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            Text = "Export session";
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds a caption label to a parent control.
        /// </summary>
        private static void AddLabel(Control parent, string text, int x, int y)
        {
            Label label = new Label();
            label.SetBounds(x, y, 175, 20);
            label.Tag = "ColorForms";
            label.Text = text;
            parent.Controls.Add(label);
        }

        /// <summary>
        /// Selects the given choice; an unknown value selects the first choice.
        /// </summary>
        private static void SelectItem(ComboBox cbo, string value)
        {
            cbo.SelectedIndex = Math.Max(0, cbo.Items.IndexOf(value));
        }

        #endregion

        #region Export

        /// <summary>
        /// Starts the export with the settings shown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, EventArgs e)
        {
            try
            {
                btnStart.Enabled = false;
                pnlSettings.Enabled = false;
                ArrayList channelFileNames = m_trex.GetChannelFileNamesFromSession(m_session);
                string markerFileName = m_trex.GetMarkerFileNameFromSession(m_session);
                m_archives = m_trex.GetArchiveFileNamesFromSession(m_session);
                m_b_archive = EXPORT_SOURCE_ZIP == (string)cboExportSource.SelectedItem;
                // The directory template is expanded the way the recorder expands its file
                // templates (see FrmTReXRec.GetRealFileName), e.g. %[date] becomes the date.
                m_trex.m_flexGUI.SetVariable(TReX.VARIABLE_EXPORT_DIRECTORY, txtDirectoryTemplate.Text, true, true);
                string directory = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_EXPORT_DIRECTORY);
                if (EXPORT_TYPE_FTP_UPLOAD == (string)cboExportType.SelectedItem)
                    m_export = new FTPUpload(this, channelFileNames, markerFileName, m_archives, txtFtpIP.Text, txtFtpPort.Text, txtUser.Text, txtPassword.Text,
                        directory, FTP_MAKE_DIRECTORY_COMMAND, FTP_CHANGE_DIRECTORY_COMMAND, m_b_archive);
                else
                    m_export = new FileCopy(this, channelFileNames, markerFileName, m_archives, txtRootFolder.Text, directory,
                        txtUser.Text, txtPassword.Text, m_b_archive);
                logger.Info("Manual export: " + cboExportType.SelectedItem + ", " + cboExportSource.SelectedItem);
                AddProgress("Export started: " + cboExportType.SelectedItem + ", " + cboExportSource.SelectedItem);
                m_export.Start();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Stops a running export (after the question of Export.Cancel) and closes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel returns false when the user keeps the export going.
            if (m_export != null && !m_export.Cancel())
                return;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Adds a progress line; may be called from the export thread.
        /// </summary>
        /// <param name="text">The line.</param>
        public void AddProgress(string text)
        {
            lock (m_progress)
            {
                m_progress.AppendLine(text);
            }
            RunOnGUI(delegate
            {
                lstProgress.Items.Add(text);
                lstProgress.TopIndex = lstProgress.Items.Count - 1;
            });
        }

        /// <summary>
        /// Shows the file that is exported now; the one before it is done. Null for both ends the
        /// export and closes the window. May be called from the export thread.
        /// </summary>
        /// <param name="srcFullName">The file being exported.</param>
        /// <param name="dstName">Where it goes.</param>
        public void NextFile(string srcFullName, string dstName)
        {
            AddProgress(srcFullName != null ? "Exporting " + srcFullName + " to " + dstName : "Export finished");
            RunOnGUI(delegate
            {
                if (m_currentFile != null && File.Exists(m_currentFile))
                    m_doneSize += new FileInfo(m_currentFile).Length;
                m_currentFile = srcFullName;
                if (srcFullName == null)
                {
                    m_b_export = true;
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                // The archives exist only once the export thread has made them, so the total is
                // taken with the first file.
                if (m_totalSize == 0)
                    m_totalSize = m_b_archive ? m_trex.DetermineTotalExportFileSize(new ArrayList(m_archives.Keys)) : m_trex.DetermineTotalExportFileSize(m_session);
                lblCurrentFile.Text = srcFullName;
                prgExport.Value = m_totalSize > 0 ? (int)Math.Min(100, m_doneSize * 100 / m_totalSize) : 0;
            });
        }

        /// <summary>
        /// Runs a change of the window on its own thread.
        /// </summary>
        private void RunOnGUI(MethodInvoker method)
        {
            try
            {
                if (InvokeRequired)
                    BeginInvoke(method);
                else
                    method();
            }
            catch (Exception exc)
            {
                // The window may be closed already when the export thread reports.
                logger.ErrorException("Export progress not shown: " + exc.Message, exc);
            }
        }

        #endregion
    }
}
