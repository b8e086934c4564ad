using System;
using System.Collections;
using System.Windows.Forms;

namespace TReX
{
    /// <summary>
    /// Edits the list of choices (data) of one session field, one choice per line.
    /// </summary>
    public class FrmData : Form
    {
        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// The choices after OK; null before.
        /// </summary>
        ArrayList m_data = null;

        private TextBox txtData;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The edited choices, a new list; set when OK was pressed.
        /// </summary>
        public ArrayList Data
        {
            get{return m_data;}
        }

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="data">The field's choices; may be null (a field without data yet).</param>
        /// <param name="caption">Window caption.</param>
        public FrmData(TReX trex, ArrayList data, string caption)
        {
            m_trex = trex;
            InitializeComponent();
            Text = caption;
            if (data != null)
            {
                string[] lines = new string[data.Count];
                for (int i = 0; i < data.Count; ++i)
                    lines[i] = (data[i] == null) ? "" : data[i].ToString();
                txtData.Lines = lines;
            }
            m_trex.SetGUIColors(this);
        }

        private void InitializeComponent()
        {
            Label lblMessage = new Label();
            txtData = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblMessage.SetBounds(12, 9, 260, 20);
            lblMessage.Tag = "ColorForms";
            lblMessage.Text = "One choice per line";

            txtData.SetBounds(12, 32, 260, 180);
            txtData.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            txtData.Multiline = true;
            txtData.AcceptsReturn = true;
            txtData.ScrollBars = ScrollBars.Vertical;
            txtData.Tag = "ColorControls";

            btnOK.SetBounds(116, 222, 75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);

            btnCancel.SetBounds(197, 222, 75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            Controls.Add(lblMessage);
            Controls.Add(txtData);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            ClientSize = new System.Drawing.Size(284, 259);
            ResumeLayout(false);
        }

        /// <summary>
        /// OK has been pressed. The non-empty lines become the choices.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            m_data = new ArrayList();
            foreach (string line in txtData.Lines)
            {
                if (line.Trim().Length > 0)
                    m_data.Add(line.Trim());
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
