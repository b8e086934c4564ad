using System;
using System.Collections;
using System.Windows.Forms;

using tuclib.src;

namespace TReX
{
    /// <summary>
    /// Name and info of a marker: a new user marker, or the edit of a marker from the timeline.
    /// </summary>
    public class FrmMarker : Form
    {
        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// The marker; OK writes into it.
        /// </summary>
        Marker m_marker = null;

        /// <summary>
        /// Whether the info box is shown (and written back).
        /// </summary>
        bool m_b_showInfo = true;

        private ComboBox cboName;
        private TextBox txtInfo;
        private Button btnOK;
        private Button btnCancel;
        private Button btnDelete;

        #region Form construction

        /// <summary>
        /// Constructor without choices for the name; the info is shown.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="marker">The marker.</param>
        /// <param name="edit">True for an existing marker: the dialog offers Delete.</param>
        /// <param name="nameEditable">True lets the user change the name.</param>
        /// <param name="readOnly">True shows the values only (no OK).</param>
        public FrmMarker(TReX trex, Marker marker, bool edit, bool nameEditable, bool readOnly)
            : this(trex, marker, edit, nameEditable, readOnly, null, true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="marker">The marker.</param>
        /// <param name="edit">True for an existing marker: the dialog offers Delete.</param>
        /// <param name="nameEditable">True lets the user change the name.</param>
        /// <param name="readOnly">True shows the values only (no OK).</param>
        /// <param name="countryList">Choices offered for the name; null or empty for none.</param>
        /// <param name="showInfo">True shows the marker's info.</param>
        public FrmMarker(TReX trex, Marker marker, bool edit, bool nameEditable, bool readOnly, ArrayList countryList, bool showInfo)
        {
            m_trex = trex;
            m_marker = marker;
            m_b_showInfo = showInfo;
            InitializeComponent();

            Text = edit ? "Edit marker" : "New marker";
            if (countryList != null)
            {
                foreach (object country in countryList)
                    cboName.Items.Add(country);
            }
            cboName.Text = (m_marker.Name == null) ? "" : m_marker.Name;
            cboName.Enabled = nameEditable && !readOnly;
            txtInfo.Text = (m_marker.Info == null) ? "" : m_marker.Info;
            txtInfo.ReadOnly = readOnly;
            txtInfo.Visible = showInfo;
            btnOK.Enabled = !readOnly;
            btnDelete.Visible = edit && !readOnly;
            if (!showInfo)
                ClientSize = new System.Drawing.Size(ClientSize.Width, ClientSize.Height - 96);
            m_trex.SetGUIColors(this);
        }

        private void InitializeComponent()
        {
            Label lblName = new Label();
            cboName = new ComboBox();
            txtInfo = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            btnDelete = new Button();
            SuspendLayout();

            lblName.SetBounds(12, 9, 300, 20);
            lblName.Tag = "ColorForms";
            lblName.Text = "Name";

            cboName.SetBounds(12, 32, 300, 21);
            cboName.DropDownStyle = ComboBoxStyle.DropDown;
            cboName.Tag = "ColorControls";

            txtInfo.SetBounds(12, 64, 300, 86);
            txtInfo.Multiline = true;
            txtInfo.AcceptsReturn = true;
            txtInfo.ScrollBars = ScrollBars.Vertical;
            txtInfo.Tag = "ColorControls";

            btnDelete.SetBounds(12, 162, 75, 25);
            btnDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnDelete.Text = "Delete";
            btnDelete.Click += new EventHandler(btnDelete_Click);

            btnOK.SetBounds(156, 162, 75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);

            btnCancel.SetBounds(237, 162, 75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(lblName);
            Controls.Add(cboName);
            Controls.Add(txtInfo);
            Controls.Add(btnDelete);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            TopMost = true;
            Tag = "ColorForms";
            ClientSize = new System.Drawing.Size(324, 199);
            ResumeLayout(false);
        }

        /// <summary>
        /// OK has been pressed. The values are kept in the marker.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                m_marker.Name = cboName.Text;
                if (m_b_showInfo)
                    m_marker.Info = txtInfo.Text;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// Delete has been pressed. The caller removes the marker on Abort.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }

        #endregion
    }
}
