using System;
using System.Windows.Forms;

namespace TReX
{
    /// <summary>
    /// Marker filtering: which marker types the timeline shows. Edits TReX.m_markerFilterList;
    /// the caller saves the list after OK.
    /// </summary>
    public class FrmMarkerFilter : Form
    {
        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        private CheckedListBox lstTypes;
        private Button btnOK;
        private Button btnCancel;

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        public FrmMarkerFilter(TReX trex)
        {
            m_trex = trex;
            InitializeComponent();
            // One line per known marker type, checked when shown.
            foreach (string type in m_trex.m_markerFilterList.Types)
                lstTypes.Items.Add(type, m_trex.m_markerFilterList.IsShown(type));
        }

        private void InitializeComponent()
        {
            Label lblMessage = new Label();
            lstTypes = new CheckedListBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblMessage.SetBounds(12, 9, 220, 20);
            lblMessage.Tag = "ColorForms";
            lblMessage.Text = "Marker types shown";

            lstTypes.SetBounds(12, 32, 220, 150);
            lstTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstTypes.CheckOnClick = true;
            lstTypes.Tag = "ColorControls";

            btnOK.SetBounds(76, 192, 75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);

            btnCancel.SetBounds(157, 192, 75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(lblMessage);
            Controls.Add(lstTypes);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            Text = "Marker filtering";
            ClientSize = new System.Drawing.Size(244, 229);
            ResumeLayout(false);
        }

        /// <summary>
        /// OK has been pressed. The checks are kept in the filter list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < lstTypes.Items.Count; ++i)
                    m_trex.m_markerFilterList.SetShown((string)lstTypes.Items[i], lstTypes.GetItemChecked(i));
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
