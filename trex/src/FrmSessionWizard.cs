using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using trex.wizard;

namespace TReX
{
    /// <summary>
    /// New session wizard: one page per session field and channel field of the session
    /// definition. Finish stores each field's choice and raises WizardFinished.
    /// </summary>
    public class FrmSessionWizard : Form
    {
        /// <summary>
        /// Reference to the main form.
        /// </summary>
        TReX m_trex = null;

        /// <summary>
        /// The pages, and for each page its field with its input and validation controls.
        /// </summary>
        List<TReXWizardPage> m_pages = new List<TReXWizardPage>();
        List<WizardPageContainer> m_pageContainers = new List<WizardPageContainer>();

        /// <summary>
        /// Index of the page shown.
        /// </summary>
        int m_currentPage = 0;

        private Panel pnlPages;
        private Button btnBack;
        private Button btnNext;
        private Button btnFinish;

        /// <summary>
        /// Raised by Finish, after the choices are stored in the fields.
        /// </summary>
        public event EventHandler WizardFinished;

        #region Form construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="trex">Reference to the main form.</param>
        /// <param name="sessionDefinition">Session definition; Finish writes into its fields.</param>
        /// <param name="foreground">Text color of the pages' progress list.</param>
        /// <param name="channels">Number of channel fields asked for.</param>
        public FrmSessionWizard(TReX trex, SessionDefinition sessionDefinition, Color foreground, int channels)
        {
            m_trex = trex;
            InitializeComponent();
            List<SessionFieldDefinition> fields = new List<SessionFieldDefinition>();
            foreach (SessionFieldDefinition field in sessionDefinition.SessionFieldDefinitionList)
                fields.Add(field);
            for (int i = 0; i < Math.Min(channels, sessionDefinition.ChannelFieldList.Count); ++i)
                fields.Add((SessionFieldDefinition)sessionDefinition.ChannelFieldList[i]);
            List<string> captions = fields.ConvertAll(field => field.Caption);
            for (int i = 0; i < fields.Count; ++i)
            {
                TReXWizardPage page = new TReXWizardPage(foreground);
                page.Dock = DockStyle.Fill;
                page.ShowProgressItems(captions);
                page.ShowCurrentItem(i);
                page.ShowTitle(fields[i].Caption);
                WizardPageContainer pageContainer = new WizardPageContainer();
                pageContainer.SessionFieldDefinitions.Add(fields[i], new List<ControlValidationPair> { AddInput(page, fields[i]) });
                m_pages.Add(page);
                m_pageContainers.Add(pageContainer);
                pnlPages.Controls.Add(page);
            }
            ShowPage(0);
            m_trex.SetGUIColors(this);
        }

        private void InitializeComponent()
        {
            pnlPages = new Panel();
            btnBack = new Button();
            btnNext = new Button();
            btnFinish = new Button();
            SuspendLayout();

            pnlPages.SetBounds(0, 0, 529, 394);
            pnlPages.Tag = "ColorForms";

            btnBack.SetBounds(280, 404, 75, 25);
            btnBack.Name = "btnBack";
            btnBack.Text = "< Back";
            btnBack.Click += new EventHandler(btnBack_Click);
            btnNext.SetBounds(361, 404, 75, 25);
            btnNext.Name = "btnNext";
            btnNext.Text = "Next >";
            btnNext.Click += new EventHandler(btnNext_Click);
            btnFinish.SetBounds(442, 404, 75, 25);
            btnFinish.Name = "btnFinish";
            btnFinish.Text = "Finish";
            btnFinish.Click += new EventHandler(btnFinish_Click);

            // Set before ClientSize, which it would change.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(529, 439);
            Controls.AddRange(new Control[] { pnlPages, btnBack, btnNext, btnFinish });
            // The wizard ends by Finish only: the caller starts the new session on WizardFinished.
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Tag = "ColorForms";
            Text = "New session";
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds the caption, the input control of the field's type and the validation label to
        /// the page. The input shows the last choice, or else the default value.
        /// </summary>
        /// <param name="page">The wizard page.</param>
        /// <param name="field">The field asked on the page.</param>
        /// <returns>The input control and its validation label.</returns>
        private ControlValidationPair AddInput(TReXWizardPage page, SessionFieldDefinition field)
        {
            object value = field.LastSelectedValue ?? field.DefaultValue;
            Control input;
            switch (field.Type)
            {
                case FIELD_TYPE.CHECKBOX:
                    CheckBox chk = new CheckBox();
                    bool check;
                    bool.TryParse(Convert.ToString(value), out check);
                    chk.Checked = check;
                    chk.Text = field.Caption;
                    input = chk;
                    break;
                case FIELD_TYPE.COMBOBOX:
                    WizardComboBox cbo = new WizardComboBox();
                    // An adjustable field also takes a value typed in.
                    cbo.DropDownStyle = field.Adjustable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                    cbo.DisplayMember = "DisplayValue";
                    if (field.DataList != null)
                    {
                        foreach (object data in field.DataList)
                        {
                            int index = cbo.Items.Add(new SessionFieldDefinitionDisplay(Convert.ToString(data), data));
                            if (Equals(data, value))
                                cbo.SelectedIndex = index;
                        }
                    }
                    if (cbo.SelectedIndex < 0 && field.Adjustable)
                        cbo.Text = Convert.ToString(value);
                    input = cbo;
                    break;
                case FIELD_TYPE.RADIOBUTTON:
                    FlowLayoutPanel pnlRadio = new FlowLayoutPanel();
                    pnlRadio.FlowDirection = FlowDirection.TopDown;
                    pnlRadio.AutoSize = true;
                    if (field.DataList != null)
                    {
                        foreach (object data in field.DataList)
                        {
                            WizardRadioButton rdo = new WizardRadioButton(Convert.ToString(data));
                            rdo.Text = rdo.HiddenText;
                            rdo.Checked = Equals(data, value);
                            pnlRadio.Controls.Add(rdo);
                        }
                    }
                    input = pnlRadio;
                    break;
                case FIELD_TYPE.DATETIME:
                    DateTimePicker dtp = new DateTimePicker();
                    DateTime date;
                    if (DateTime.TryParse(Convert.ToString(value), out date))
                        dtp.Value = date;
                    input = dtp;
                    break;
                case FIELD_TYPE.LABEL:
                case FIELD_TYPE.BUTTON:
                    input = new Label();
                    input.Text = Convert.ToString(value);
                    break;
                default:
                    WizardTextBox txt = new WizardTextBox();
                    txt.MaxLength = field.Maxlength;
                    txt.Text = Convert.ToString(value);
                    input = txt;
                    break;
            }
            if (!(input is FlowLayoutPanel))
                input.Width = 300;
            input.Enabled = !field.Fixed;

            WizardLabel lblCaption = new WizardLabel(input);
            lblCaption.AutoSize = true;
            lblCaption.Text = field.Required ? field.Caption + " *" : field.Caption;
            lblCaption.Click += new EventHandler(lblCaption_Click);
            Label lblValidation = new Label();
            lblValidation.AutoSize = true;
            lblValidation.ForeColor = Color.Red;
            page.AddControlToContent(lblCaption);
            page.AddControlToContent(input);
            page.AddControlToContent(lblValidation);
            return new ControlValidationPair(input, lblValidation);
        }

        #endregion

        #region Pages

        /// <summary>
        /// The choice in an input control made by AddInput.
        /// </summary>
        private object GetValue(SessionFieldDefinition field, Control input)
        {
            if (input is CheckBox)
                return ((CheckBox)input).Checked;
            if (input is WizardComboBox)
            {
                WizardComboBox cbo = (WizardComboBox)input;
                return cbo.SelectedItem != null ? ((SessionFieldDefinitionDisplay)cbo.SelectedItem).ActualValue : cbo.Text;
            }
            if (input is FlowLayoutPanel)
            {
                foreach (WizardRadioButton rdo in input.Controls)
                {
                    if (rdo.Checked)
                        return rdo.HiddenText;
                }
                return null;
            }
            if (input is DateTimePicker)
                return ((DateTimePicker)input).Value.ToShortDateString();
            if (input is Label)
                return field.DefaultValue;
            return input.Text;
        }

        /// <summary>
        /// Marks the required fields of a page that are left empty.
        /// </summary>
        /// <param name="index">Index of the page.</param>
        /// <returns>The first empty required field, or null when the page is complete.</returns>
        private SessionFieldDefinitionValidation ValidatePage(int index)
        {
            SessionFieldDefinitionValidation failed = null;
            foreach (KeyValuePair<SessionFieldDefinition, List<ControlValidationPair>> entry in m_pageContainers[index].SessionFieldDefinitions)
            {
                foreach (ControlValidationPair pair in entry.Value)
                {
                    bool empty = entry.Key.Required && Convert.ToString(GetValue(entry.Key, pair.InputControl)).Trim().Length == 0;
                    pair.ValidationControl.Text = empty ? "Please fill in this required field." : "";
                    if (empty && failed == null)
                        failed = new SessionFieldDefinitionValidation(entry.Key, pair.InputControl, pair.ValidationControl);
                }
            }
            return failed;
        }

        /// <summary>
        /// Shows one page; Finish is offered on the last page.
        /// </summary>
        /// <param name="index">Index of the page.</param>
        private void ShowPage(int index)
        {
            m_currentPage = index;
            for (int i = 0; i < m_pages.Count; ++i)
                m_pages[i].Visible = (i == index);
            btnBack.Enabled = index > 0;
            btnNext.Enabled = index < m_pages.Count - 1;
            btnFinish.Enabled = index >= m_pages.Count - 1;
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            ShowPage(m_currentPage - 1);
        }

        /// <summary>
        /// Goes on to the next page unless a required field of this page is empty.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, EventArgs e)
        {
            SessionFieldDefinitionValidation failed = ValidatePage(m_currentPage);
            if (failed != null)
            {
                failed.InputControl.Focus();
                return;
            }
            ShowPage(m_currentPage + 1);
        }

        /// <summary>
        /// Stores each field's choice as its last selected value and as its default value (the
        /// next session's value, saved by the caller), then raises WizardFinished and closes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < m_pageContainers.Count; ++i)
                {
                    SessionFieldDefinitionValidation failed = ValidatePage(i);
                    if (failed != null)
                    {
                        ShowPage(i);
                        failed.InputControl.Focus();
                        return;
                    }
                }
                foreach (WizardPageContainer pageContainer in m_pageContainers)
                {
                    foreach (KeyValuePair<SessionFieldDefinition, List<ControlValidationPair>> entry in pageContainer.SessionFieldDefinitions)
                    {
                        entry.Key.LastSelectedValue = GetValue(entry.Key, entry.Value[0].InputControl);
                        entry.Key.DefaultValue = entry.Key.LastSelectedValue;
                    }
                }
                DialogResult = DialogResult.OK;
                if (WizardFinished != null)
                    WizardFinished(this, EventArgs.Empty);
                Close();
            }
            catch (Exception exc)
            {
                m_trex.ExceptionError(exc);
            }
        }

        /// <summary>
        /// A click on a caption moves the focus to its input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblCaption_Click(object sender, EventArgs e)
        {
            ((WizardLabel)sender).FocusControl.Focus();
        }

        #endregion
    }
}
