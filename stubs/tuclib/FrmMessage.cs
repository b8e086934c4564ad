// Stand-in for the maker's tuclib UI library: the message, question and input box.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace tuclib.src
{
    public enum MESSAGE_TYPE
    {
        MESSAGE,
        ERROR,
        /// <summary>With an input box.</summary>
        INPUT,
        /// <summary>With a masked input box.</summary>
        PASSWORD,
        /// <summary>A notice.</summary>
        MT_OK
    }

    public enum BUTTON_TYPE
    {
        CLOSE,
        YES_NO,
        YES_NO_CANCEL,
        OK_CANCEL,
        BT_OK
    }

    /// <summary>A message box with a message, an info text, the buttons of a BUTTON_TYPE and, for INPUT and PASSWORD, an input box.</summary>
    public class FrmMessage : Form
    {
        private const int DEFAULT_WIDTH = 400;
        private const int DEFAULT_HEIGHT = 200;
        private const int BUTTON_WIDTH = 80;

        private Label m_lblMessage;
        private Label m_lblInfo;
        private PictureBox m_picIcon;
        private TextBox m_txtInput;
        private FlowLayoutPanel m_pnlButtons;
        private Button m_btnYes;
        private Button m_btnNo;
        private Button m_btnOK;
        private Button m_btnCancel;
        private Button m_btnClose;
        private bool m_b_uppercaseInput;
        private List<char> m_allowedChars;
        private bool m_b_filtering;
        private bool m_b_input;

        /// <param name="width">Window width; 0 gives the default.</param>
        /// <param name="height">Window height; 0 gives the default.</param>
        public FrmMessage(string message, string info, string caption, int width, int height)
        {
            Text = caption;
            Tag = "ColorForms";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(width > 0 ? width : DEFAULT_WIDTH, height > 0 ? height : DEFAULT_HEIGHT);

            m_picIcon = new PictureBox();
            m_picIcon.SetBounds(12, 12, 32, 32);
            m_picIcon.SizeMode = PictureBoxSizeMode.StretchImage;
            m_picIcon.Image = SystemIcons.Information.ToBitmap();

            m_lblMessage = new Label();
            m_lblMessage.Text = message;
            m_lblMessage.Font = new Font(Font, FontStyle.Bold);
            m_lblMessage.SetBounds(56, 12, ClientSize.Width - 68, 36);
            m_lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            m_lblInfo = new Label();
            m_lblInfo.Text = info;
            m_lblInfo.SetBounds(56, 52, ClientSize.Width - 68, ClientSize.Height - 52 - 48);
            m_lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            m_txtInput = new TextBox();
            m_txtInput.Tag = "ColorControls";
            m_txtInput.SetBounds(56, ClientSize.Height - 74, ClientSize.Width - 68, 20);
            m_txtInput.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_txtInput.Visible = false;
            m_txtInput.TextChanged += new EventHandler(txtInput_TextChanged);

            m_pnlButtons = new FlowLayoutPanel();
            m_pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            m_pnlButtons.SetBounds(12, ClientSize.Height - 44, ClientSize.Width - 24, 34);
            m_pnlButtons.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // right to left: Yes No Cancel, OK Cancel
            m_btnCancel = AddButton("Cancel", DialogResult.Cancel);
            m_btnNo = AddButton("No", DialogResult.No);
            m_btnClose = AddButton("Close", DialogResult.OK);
            m_btnOK = AddButton("OK", DialogResult.OK);
            m_btnYes = AddButton("Yes", DialogResult.Yes);

            Controls.Add(m_txtInput);
            Controls.Add(m_picIcon);
            Controls.Add(m_lblMessage);
            Controls.Add(m_lblInfo);
            Controls.Add(m_pnlButtons);
        }

        /// <summary>The text typed in the input box (null without one).</summary>
        public string Input
        {
            get { return m_b_input ? m_txtInput.Text : null; }
        }

        /// <param name="preset">The first content of the input box.</param>
        /// <param name="uppercaseInput">Input is upper-cased and letters and digits only.</param>
        /// <param name="allowedChars">The only characters the input takes; null takes all.</param>
        public void SetInterface(MESSAGE_TYPE messageType, BUTTON_TYPE buttonType, string preset, bool uppercaseInput, List<char> allowedChars)
        {
            m_picIcon.Image = (messageType == MESSAGE_TYPE.ERROR ? SystemIcons.Error : SystemIcons.Information).ToBitmap();

            m_b_uppercaseInput = uppercaseInput;
            m_allowedChars = allowedChars;
            if (messageType == MESSAGE_TYPE.INPUT || messageType == MESSAGE_TYPE.PASSWORD)
            {
                m_b_input = true;
                m_txtInput.Visible = true;
                m_lblInfo.Height -= 30;
                if (messageType == MESSAGE_TYPE.PASSWORD)
                    m_txtInput.PasswordChar = '*';
                m_txtInput.Text = preset ?? "";
                ActiveControl = m_txtInput;
            }

            switch (buttonType)
            {
                case BUTTON_TYPE.CLOSE:
                    AcceptButton = CancelButton = ShowButton(m_btnClose);
                    break;
                case BUTTON_TYPE.YES_NO:
                    CancelButton = ShowButton(m_btnNo);
                    AcceptButton = ShowButton(m_btnYes);
                    break;
                case BUTTON_TYPE.YES_NO_CANCEL:
                    CancelButton = ShowButton(m_btnCancel);
                    ShowButton(m_btnNo);
                    AcceptButton = ShowButton(m_btnYes);
                    break;
                case BUTTON_TYPE.OK_CANCEL:
                    CancelButton = ShowButton(m_btnCancel);
                    AcceptButton = ShowButton(m_btnOK);
                    break;
                case BUTTON_TYPE.BT_OK:
                    AcceptButton = CancelButton = ShowButton(m_btnOK);
                    break;
            }
        }

        private static Button ShowButton(Button button)
        {
            button.Visible = true;
            return button;
        }

        /// <summary>Made hidden here, so that the caller's colouring reaches them before SetInterface shows some.</summary>
        private Button AddButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            button.Size = new Size(BUTTON_WIDTH, 26);
            button.Tag = "ColorControls";
            button.Visible = false;
            m_pnlButtons.Controls.Add(button);
            return button;
        }

        /// <summary>Keeps only what the input takes, also for pasted text.</summary>
        private void txtInput_TextChanged(object sender, EventArgs e)
        {
            if (m_b_filtering)
                return;
            StringBuilder filtered = new StringBuilder();
            foreach (char c in m_txtInput.Text)
            {
                char ch = m_b_uppercaseInput ? char.ToUpperInvariant(c) : c;
                if (m_b_uppercaseInput && !char.IsLetterOrDigit(ch))
                    continue;
                if (m_allowedChars != null && !m_allowedChars.Contains(ch))
                    continue;
                filtered.Append(ch);
            }
            if (filtered.ToString() != m_txtInput.Text)
            {
                int caret = Math.Min(m_txtInput.SelectionStart, filtered.Length);
                m_b_filtering = true;
                m_txtInput.Text = filtered.ToString();
                m_b_filtering = false;
                m_txtInput.SelectionStart = caret;
            }
        }
    }
}
