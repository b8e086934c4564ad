using System;
using System.Collections;
using System.Windows.Forms;

namespace TReX
{
    /// <summary>
    /// Session template: the default values of the session fields and channel fields of the
    /// session definition, to edit; OK keeps them in the definition.
    /// </summary>
    public class FrmSession : Form
    {
        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// Session definition; OK writes into its fields.
        /// </summary>
        SessionDefinition m_sessionDefinition = null;

        private DataGridView dagSession;
        private DataGridView dagChannels;
        private Button btnOK;
        private Button btnCancel;

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="sessionDefinition">Session definition.</param>
        /// <param name="channels">Number of channels shown.</param>
        public FrmSession(TReX trex, SessionDefinition sessionDefinition, int channels, DataGridViewCellStyle headerStyle, DataGridViewCellStyle cellStyle)
        {
            m_trex = trex;
            m_sessionDefinition = sessionDefinition;
            InitializeComponent();
            InitializeRows(dagSession, m_sessionDefinition.SessionFieldDefinitionList, m_sessionDefinition.SessionFieldDefinitionList.Count, headerStyle, cellStyle);
            InitializeRows(dagChannels, m_sessionDefinition.ChannelFieldList, Math.Min(channels, m_sessionDefinition.ChannelFieldList.Count), headerStyle, cellStyle);
            m_trex.SetGUIColors(this);
        }

        private void InitializeComponent()
        {
            Label lblSession = new Label();
            Label lblChannels = new Label();
            dagSession = new DataGridView();
            dagChannels = new DataGridView();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();

            lblSession.SetBounds(12, 9, 460, 20);
            lblSession.Tag = "ColorForms";
            lblSession.Text = "Default values of the session fields";
            dagSession.SetBounds(12, 32, 460, 200);
            dagSession.Name = "dagSession";
            lblChannels.SetBounds(12, 240, 460, 20);
            lblChannels.Tag = "ColorForms";
            lblChannels.Text = "Default values of the channels";
            dagChannels.SetBounds(12, 263, 460, 150);
            dagChannels.Name = "dagChannels";
            foreach (DataGridView dag in new DataGridView[] { dagSession, dagChannels })
            {
                dag.AllowUserToAddRows = false;
                dag.AllowUserToDeleteRows = false;
                dag.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                dag.EditMode = DataGridViewEditMode.EditOnEnter;
                dag.RowHeadersVisible = false;
                dag.Tag = "ColorForms";
                dag.Columns.Add("Field", "Field");
                dag.Columns.Add("Value", "Value");
                dag.Columns[0].ReadOnly = true;
            }

            btnOK.SetBounds(316, 423, 75, 25);
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.SetBounds(397, 423, 75, 25);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;

            // Set before ClientSize, which it would change.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new System.Drawing.Size(484, 460);
            Controls.AddRange(new Control[] { lblSession, dagSession, lblChannels, dagChannels, btnOK, btnCancel });
            CancelButton = btnCancel;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            Text = "Session template";
            ResumeLayout(false);
        }

        /// <summary>
        /// One row per field: its caption (a * marks a required field) and a value cell of the
        /// field's type holding the default value. The row Tag is the field.
        /// </summary>
        /// <param name="dag">The data grid view.</param>
        /// <param name="fieldList">The field definitions.</param>
        /// <param name="count">Number of fields shown.</param>
        private void InitializeRows(DataGridView dag, ArrayList fieldList, int count, DataGridViewCellStyle headerStyle, DataGridViewCellStyle cellStyle)
        {
            dag.ColumnHeadersDefaultCellStyle = headerStyle;
            dag.RowsDefaultCellStyle.BackColor = cellStyle.BackColor;
            dag.RowsDefaultCellStyle.ForeColor = cellStyle.ForeColor;
            dag.RowsDefaultCellStyle.SelectionBackColor = cellStyle.ForeColor;
            dag.RowsDefaultCellStyle.SelectionForeColor = cellStyle.BackColor;
            for (int i = 0; i < count; ++i)
            {
                SessionFieldDefinition field = (SessionFieldDefinition)fieldList[i];
                DataGridViewCell cell;
                switch (field.Type)
                {
                    case FIELD_TYPE.CHECKBOX:
                        bool check;
                        bool.TryParse(Convert.ToString(field.DefaultValue), out check);
                        cell = new DataGridViewCheckBoxCell();
                        cell.Value = check;
                        break;
                    case FIELD_TYPE.COMBOBOX:
                    case FIELD_TYPE.RADIOBUTTON:
                        DataGridViewComboBoxCell combo = new DataGridViewComboBoxCell();
                        if (field.DataList != null)
                            combo.Items.AddRange(field.DataList.ToArray());
                        // A combo cell only takes one of its items as value.
                        if (field.DefaultValue != null && !combo.Items.Contains(field.DefaultValue))
                            combo.Items.Add(field.DefaultValue);
                        combo.Value = field.DefaultValue;
                        cell = combo;
                        break;
                    default:
                        cell = new DataGridViewTextBoxCell();
                        ((DataGridViewTextBoxCell)cell).MaxInputLength = field.Maxlength;
                        cell.Value = field.DefaultValue;
                        break;
                }
                DataGridViewRow row = new DataGridViewRow();
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(cell);
                row.Cells[0].Value = field.Required ? field.Caption + " *" : field.Caption;
                row.Tag = field;
                int index = dag.Rows.Add(row);
                // Labels, buttons and fixed fields show their value only.
                dag.Rows[index].Cells[1].ReadOnly = field.Fixed || field.Type == FIELD_TYPE.LABEL || field.Type == FIELD_TYPE.BUTTON;
            }
        }

        /// <summary>
        /// Keeps the values of the editable rows as the fields' default values: a bool for a
        /// check box, text otherwise.
        /// </summary>
        /// <param name="dag">The data grid view.</param>
        private void SaveDefaults(DataGridView dag)
        {
            foreach (DataGridViewRow row in dag.Rows)
            {
                if (row.Cells[1].ReadOnly)
                    continue;
                SessionFieldDefinition field = (SessionFieldDefinition)row.Tag;
                object value = row.Cells[1].Value;
                if (field.Type == FIELD_TYPE.CHECKBOX)
                    field.DefaultValue = (value is bool) && (bool)value;
                else
                    field.DefaultValue = Convert.ToString(value);
            }
        }

        /// <summary>
        /// OK has been pressed. The caller saves the definition.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            dagSession.EndEdit();
            dagChannels.EndEdit();
            SaveDefaults(dagSession);
            SaveDefaults(dagChannels);
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
