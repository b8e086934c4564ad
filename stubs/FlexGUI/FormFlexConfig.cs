// Stand-in for the maker's configuration shell: the dialog that edits the variables of one category.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace FlexGUI
{
    /// <summary>
    /// One row per variable of the category that has an editor: its caption and the editor.
    /// OK stores the edited values into the configuration values of the variables (the caller
    /// then applies them to the live values); Cancel stores nothing.
    /// </summary>
    public class FormFlexConfig : Form
    {
        private const int ROW_HEIGHT = 30;
        private const int MARGIN = 10;

        private bool m_b_ok;
        private Color m_backControls;
        private Color m_fore;
        private Button m_styleButton;
        private ToolTip m_toolTip = new ToolTip();
        // Each editor adds the action that stores its value into the configuration value.
        private List<Action> m_storeActions = new List<Action>();

        public FormFlexConfig(FlexGUI gui, string caption, string category, Color backForms, Color backPanels, Color backControls, Color fore, int width, int height, int labelWidth, Button styleButton)
        {
            m_backControls = backControls;
            m_fore = fore;
            m_styleButton = styleButton;

            Text = caption;
            Size = new Size(width, height);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            BackColor = backForms;
            ForeColor = fore;

            Panel pnlButtons = new Panel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Size = new Size(ClientSize.Width, ROW_HEIGHT + 2 * MARGIN);
            Button btnCancel = CreateButton("btnCancel", "Cancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(pnlButtons.Width - MARGIN - btnCancel.Width, MARGIN);
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Button btnOK = CreateButton("btnOK", "OK");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(btnCancel.Left - MARGIN - btnOK.Width, MARGIN);
            btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOK.Click += new EventHandler(btnOK_Click);
            pnlButtons.Controls.Add(btnOK);
            pnlButtons.Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            Panel pnlVariables = new Panel();
            pnlVariables.Dock = DockStyle.Fill;
            pnlVariables.AutoScroll = true;
            pnlVariables.BackColor = backPanels;

            int y = MARGIN;
            int editorWidth = Math.Max(100, ClientSize.Width - labelWidth - 4 * MARGIN - SystemInformation.VerticalScrollBarWidth);
            foreach (FlexVariable variable in gui.FlexVariableList.Variables)
            {
                if (!variable.Registered || variable.Config.Category != category)
                {
                    continue;
                }
                Control editor = CreateEditor(variable.Config);
                if (editor == null)
                {
                    continue;
                }
                Label label = new Label();
                label.Text = variable.Config.Caption;
                label.Location = new Point(MARGIN, y + 3);
                label.Size = new Size(labelWidth, ROW_HEIGHT - 6);
                editor.Name = variable.Name;
                editor.Location = new Point(labelWidth + 2 * MARGIN, y);
                editor.Width = editorWidth;
                m_toolTip.SetToolTip(label, variable.Config.Description);
                m_toolTip.SetToolTip(editor, variable.Config.Description);
                pnlVariables.Controls.Add(label);
                pnlVariables.Controls.Add(editor);
                y += ROW_HEIGHT;
            }

            Controls.Add(pnlVariables);
            Controls.Add(pnlButtons);
        }

        /// <summary>True after the dialog was closed with OK.</summary>
        public bool OK
        {
            get { return m_b_ok; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            foreach (Action store in m_storeActions)
            {
                store();
            }
            m_b_ok = true;
        }

        /// <returns>The editor of the kind the configuration names, or null when it names none.</returns>
        private Control CreateEditor(FlexValueConfig config)
        {
            switch (config.Editor)
            {
                case "textbox":
                    TextBox textBox = CreateTextBox(config.Value);
                    m_storeActions.Add(() => config.Value = EditedText(config.Value, textBox.Text));
                    return textBox;

                case "checkbox":
                    bool b_checked;
                    CheckBox checkBox = new CheckBox();
                    checkBox.Checked = bool.TryParse(config.Value, out b_checked) && b_checked;
                    m_storeActions.Add(() => config.Value = checkBox.Checked ? "true" : "false");
                    return checkBox;

                case "combobox":
                    ComboBox comboBox = new ComboBox();
                    comboBox.DropDownStyle = ComboBoxStyle.DropDown;
                    comboBox.BackColor = m_backControls;
                    comboBox.ForeColor = m_fore;
                    if (config.Data != null)
                    {
                        comboBox.Items.AddRange(config.Data.Choices);
                    }
                    comboBox.Text = config.Value ?? "";
                    m_storeActions.Add(() => config.Value = EditedText(config.Value, comboBox.Text));
                    return comboBox;

                case "dlgcolor":
                    // The button shows the colour; its text holds the value as AARRGGBB hex.
                    Button colorButton = new Button();
                    colorButton.Height = ROW_HEIGHT - 6;
                    ShowColor(colorButton, config.Value);
                    colorButton.Click += delegate
                    {
                        using (ColorDialog dlg = new ColorDialog())
                        {
                            dlg.Color = colorButton.BackColor;
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                ShowColor(colorButton, dlg.Color.ToArgb().ToString("X8"));
                            }
                        }
                    };
                    m_storeActions.Add(() => config.Value = EditedText(config.Value, colorButton.Text));
                    return colorButton;

                case "dlgfileopen":
                    Panel filePanel = new Panel();
                    filePanel.Height = ROW_HEIGHT - 6;
                    TextBox fileBox = CreateTextBox(config.Value);
                    fileBox.Dock = DockStyle.Fill;
                    Button browseButton = CreateButton("btnBrowse", "...");
                    browseButton.Dock = DockStyle.Right;
                    browseButton.Width = ROW_HEIGHT;
                    browseButton.Click += delegate
                    {
                        using (OpenFileDialog dlg = new OpenFileDialog())
                        {
                            dlg.FileName = fileBox.Text;
                            if (dlg.ShowDialog(this) == DialogResult.OK)
                            {
                                fileBox.Text = dlg.FileName;
                            }
                        }
                    };
                    filePanel.Controls.Add(fileBox);
                    filePanel.Controls.Add(browseButton);
                    m_storeActions.Add(() => config.Value = EditedText(config.Value, fileBox.Text));
                    return filePanel;
            }
            return null;
        }

        /// <summary>An empty text leaves a value that was never set (null) unset.</summary>
        private static string EditedText(string oldValue, string text)
        {
            return (oldValue == null && text == "") ? null : text;
        }

        private TextBox CreateTextBox(string value)
        {
            TextBox textBox = new TextBox();
            textBox.Text = value ?? "";
            textBox.BackColor = m_backControls;
            textBox.ForeColor = m_fore;
            return textBox;
        }

        /// <summary>A button in the look of the caller's style button.</summary>
        private Button CreateButton(string name, string text)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            if (m_styleButton != null)
            {
                button.FlatStyle = m_styleButton.FlatStyle;
                button.BackColor = m_styleButton.BackColor;
                button.ForeColor = m_styleButton.ForeColor;
                button.Font = m_styleButton.Font;
                button.BackgroundImage = m_styleButton.BackgroundImage;
                button.BackgroundImageLayout = m_styleButton.BackgroundImageLayout;
            }
            return button;
        }

        private static void ShowColor(Button button, string hexValue)
        {
            int argb;
            button.Text = hexValue ?? "";
            if (int.TryParse(hexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
            {
                // A button cannot show a transparent back colour, so the colour is shown opaque.
                Color color = Color.FromArgb(255, Color.FromArgb(argb));
                button.BackColor = color;
                button.ForeColor = color.GetBrightness() < 0.5 ? Color.White : Color.Black;
            }
        }
    }
}
