using System;
using System.Collections;
using System.Windows.Forms;

namespace TReX
{
    /// <summary>
    /// Session definition
    /// </summary>
    public partial class FrmSessionDefinition : Form
    {
        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// Session definition.
        /// </summary>
        SessionDefinition m_sessionDefinition = null;

        /// <summary>
        /// This is the same instance passed to the constructor; OK writes into its lists.
        /// </summary>
        public SessionDefinition SessionDefinition
        {
            get{return m_sessionDefinition;}
        }

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="sessionDefinition">Session definition.</param>
        public FrmSessionDefinition(TReX trex, SessionDefinition sessionDefinition, DataGridViewCellStyle headerStyle, DataGridViewCellStyle cellStyle)
        {
            m_trex = trex;
            // The grids must exist before their rows are filled, and colours are applied last.
            InitializeComponent();
            m_sessionDefinition = sessionDefinition;
            InitializeRows(dagSession, m_sessionDefinition.SessionFieldDefinitionList, headerStyle, cellStyle);
            InitializeRows(dagSessionChannel, m_sessionDefinition.ChannelFieldList, headerStyle, cellStyle);
            m_trex.SetGUIColors(this);
        }

        /// <summary>
        /// Initializes the data rows.
        /// </summary>
        /// <param name="dag">The data grid view.</param>
        /// <param name="fieldList">The field data.</param>
        private void InitializeRows(DataGridView dag, ArrayList fieldList, DataGridViewCellStyle headerStyle, DataGridViewCellStyle cellStyle)
        {
            dag.ColumnHeadersDefaultCellStyle = headerStyle;
            dag.RowsDefaultCellStyle.BackColor = cellStyle.BackColor;
            dag.RowsDefaultCellStyle.ForeColor = cellStyle.ForeColor;
            // Selection colours are the row colours swapped, so a selected row shows inverted.
            dag.RowsDefaultCellStyle.SelectionBackColor = cellStyle.ForeColor;
            dag.RowsDefaultCellStyle.SelectionForeColor  = cellStyle.BackColor;
            dag.Rows.Clear();
            if (fieldList.Count > 0)
            {
                // Blank rows are added first and then filled by index; in the session grid the
                // placeholder row stays last, so indices 0 to Count - 1 are data rows.
                dag.Rows.Add(fieldList.Count);
                int count = 0;
                DataGridViewRow row;
                foreach(SessionFieldDefinition sessionFieldDefinition in fieldList)
                {
                    row = dag.Rows[count];
                    row.Cells[0].Value = sessionFieldDefinition.Name;
                    row.Cells[1].Value = sessionFieldDefinition.Caption;
                    row.Cells[2].Value =  sessionFieldDefinition.TypeString;
                    row.Cells[3].Value = sessionFieldDefinition.Required;
                    row.Cells[4].Value = sessionFieldDefinition.Fixed;
                    row.Cells[5].Value = sessionFieldDefinition.Adjustable;
                    row.Cells[6].Value = sessionFieldDefinition.Maxlength.ToString();
                    // Width goes in as text so that NoNullInt parses it back on save.
                    row.Cells[7].Value = sessionFieldDefinition.Width.ToString();
                    // The row Tag carries the field's selectable values; it is edited through the
                    // Data button and read back on save.
                    row.Tag = sessionFieldDefinition.DataList;
                    ++count;
                }
            }
        }

        /// <summary>
        /// Returns the non-null part of an object, as a string.
        /// </summary>
        /// <param name="obj">An object.</param>
        /// <returns>Non-null part as a string.</returns>
        private string NoNullString(object obj)
        {
            // Null or any non-string value gives "".
            if(obj is string)
                return (string)obj;
            return "";
        }

        /// <summary>
        /// Returns the non-null part of an object, as an integer.
        /// </summary>
        /// <param name="obj">An object.</param>
        /// <returns>Non-null part as an integer.</returns>
        private int NoNullInt(object obj)
        {
            // Only string values are parsed; null, any non-string value or non-numeric text, e.g.
            // "12a", gives 0.
            int value;
            if(obj is string && int.TryParse((string)obj, out value))
                return value;
            return 0;
        }

        /// <summary>
        /// Returns the non-null part of an object, as a boolean.
        /// </summary>
        /// <param name="obj">An object.</param>
        /// <returns>Non-null part as a boolean.</returns>
        private bool NoNullBool(object obj)
        {
            // Check boxes in rows the user added hold null until clicked; null reads as false.
            return (obj is bool) && ((bool)obj);
        }

        /// <summary>
        /// Saves the fields.
        /// </summary>
        /// <param name="dag">The DataGridView.</param>
        /// <param name="sessionFieldDefinitionList">The session field definition list.</param>
        /// <param name="count">The number of rows minus the dummy row created at the 
        /// bottom of the editing DataGridViews - if any have been created as with the 
        /// session DataGridView.</param>
        private void SaveSessionFields(DataGridView dag, ArrayList sessionFieldDefinitionList, int count)
        {
            // The list passed in is emptied and rebuilt from the grid rows, so edits land in the
            // caller's SessionDefinition lists in place.
            sessionFieldDefinitionList.Clear();
            {
                DataGridViewRow row;
                for (int i = 0; i < count; ++i)
                {
                    row = dag.Rows[i];
                    // Each save gives every field a new Guid, so field Ids do not carry over from
                    // one save to the next.
                    SessionFieldDefinition sessionFieldDefinition = new SessionFieldDefinition(Guid.NewGuid().ToString(), //Id
                        NoNullString(row.Cells[0].Value), //Name 
                        NoNullString(row.Cells[1].Value), //Caption 
                        NoNullInt(row.Cells[7].Value), //width
                        SessionFieldDefinition.MapControlType(NoNullString(row.Cells[2].Value)), //Type
                        NoNullBool(row.Cells[3].Value), //Required
                        NoNullBool(row.Cells[4].Value), //fixed
                        NoNullBool(row.Cells[5].Value), //Adjustable
                        NoNullInt(row.Cells[6].Value), //Maxlength
                        (ArrayList)row.Tag, //Datalist
                        row.Cells[1].Value, // label to use form field
                        "", null);
                    // Check boxes and radio buttons take their first data entry as both default
                    // and first value; a null or empty list leaves both unset.
                    if (sessionFieldDefinition.Type == FIELD_TYPE.CHECKBOX)
                    {
                        if(sessionFieldDefinition.DataList != null && sessionFieldDefinition.DataList.Count > 0)
                        {
                            sessionFieldDefinition.DefaultValue = sessionFieldDefinition.DataList[0];
                            sessionFieldDefinition.FirstValue = sessionFieldDefinition.DataList[0];
                        }
                    }
                    if (sessionFieldDefinition.Type == FIELD_TYPE.RADIOBUTTON)
                    {
                        if(sessionFieldDefinition.DataList != null && sessionFieldDefinition.DataList.Count > 0)
                        {
                            sessionFieldDefinition.DefaultValue = sessionFieldDefinition.DataList[0];
                            sessionFieldDefinition.FirstValue = sessionFieldDefinition.DataList[0];
                        }
                    }
                    sessionFieldDefinitionList.Add(sessionFieldDefinition);
                }                
            } 
        }

        /// <summary>
        /// OK has been pressed. Save to local storage.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            // The session grid lets users add rows, so its last row is the empty placeholder row
            // and is left out; the channel grid does not allow adding rows, so every row is saved.
            // Change these counts if AllowUserToAddRows changes on either grid.
            SaveSessionFields(dagSession, m_sessionDefinition.SessionFieldDefinitionList, dagSession.Rows.Count - 1);
            SaveSessionFields(dagSessionChannel, m_sessionDefinition.ChannelFieldList, dagSessionChannel.Rows.Count);
            Close();
        }

        /// <summary>
        /// Cancel has been pressed. Do not save to local storage.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The field lists are left untouched.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Control handling

        /// <summary>
        /// Re-route.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void dagSession_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dag = (DataGridView)sender;
            // Both grids use this handler, and column 8 is the Data button column in each.
            if (8 == e.ColumnIndex)
            {
                // Adjust data.
                if (-1 != e.RowIndex)
                {
                    DataGridViewRow row = dag.Rows[e.RowIndex];
                    // Rows added by the user have no Tag yet, so a null list may be passed here.
                    FrmData f = new FrmData(m_trex, (ArrayList)row.Tag, "Data for field");     
                    // The Tag is replaced only when the data dialog returns OK.
                    if (DialogResult.OK == f.ShowDialog())
                        row.Tag = f.Data;
                    f.Dispose();
                }
            }
        }


        /// <summary>
        /// Delete selected user defined field
        /// </summary>
        private void DeleteSelectedUserField()
        {
            try
            {
                // end editing
                dagSession.CommitEdit(DataGridViewDataErrorContexts.Commit);

                // RowCount > 0 by default, even though there aren't any rows.
                if ((dagSession == null) ||
                    (dagSession.Rows == null) || 
                    (dagSession.SelectedRows == null) ||
                    (dagSession.SelectedRows.Count <= 0) || 
                    (dagSession.SelectedRows[0] == null))
                    return;

                // the new row is not a real row
                if(dagSession.SelectedRows[0].IsNewRow)
                    return;

                // Confirm deletion.
                if(DialogResult.Yes == m_trex.AskYesNo("Delete the selected user field ?","Select Yes to delete the user field.", 300,200))
                    dagSession.Rows.Remove(dagSession.SelectedRows[0]);
            }
            catch(Exception ex)
            {
                m_trex.ExceptionError(ex);
            }
        }

        /// <summary>
        /// Removes currently selected user field.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void btnRemoveUserfield_Click(object sender, EventArgs e)
        {
            DeleteSelectedUserField();
        }

        /// <summary>
        /// Closes if escape is pressed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void FrmSessionDefinition_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without saving; for a modal dialog the result becomes Cancel.
            if(Keys.Escape == e.KeyCode)
                Close();
        }

        #endregion
    }
}
