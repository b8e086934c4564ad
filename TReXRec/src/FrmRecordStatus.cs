using System;
using System.Drawing;
using System.Windows.Forms;

namespace TReX
{
    public partial class FrmTReXRec
    {
        /// <summary>
        /// The recording status panel (showRecordingStatus): a small topmost window with one cell
        /// per channel, a status line and a button that adds a user marker.
        /// </summary>
        public class FrmRecordStatus : Form
        {
            /// <summary>
            /// The recorder window; its AddUserMarker is called by the marker button.
            /// </summary>
            FrmTReXRec m_frmTReXRec = null;

            private FlowLayoutPanel pnlChannels;
            private Label lblStatus;
            private Button btnUserMarker;

            #region Form construction

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="frmTReXRec">The recorder window.</param>
            public FrmRecordStatus(FrmTReXRec frmTReXRec)
            {
                m_frmTReXRec = frmTReXRec;
                InitializeComponent();
                m_frmTReXRec.m_trex.SetGUIColors(this);
            }

            private void InitializeComponent()
            {
                pnlChannels = new FlowLayoutPanel();
                lblStatus = new Label();
                btnUserMarker = new Button();
                SuspendLayout();

                pnlChannels.SetBounds(6, 6, 208, 30);
                pnlChannels.WrapContents = true;
                pnlChannels.Tag = "ColorForms";

                lblStatus.SetBounds(6, 42, 132, 24);
                lblStatus.TextAlign = ContentAlignment.MiddleCenter;
                lblStatus.Tag = "ColorForms";

                btnUserMarker.SetBounds(144, 42, 70, 24);
                btnUserMarker.Text = "Marker";
                btnUserMarker.Click += new EventHandler(btnUserMarker_Click);

                Controls.Add(pnlChannels);
                Controls.Add(lblStatus);
                Controls.Add(btnUserMarker);
                ControlBox = false;
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                TopMost = true;
                Tag = "ColorForms";
                Text = "Recording status";
                ClientSize = new Size(220, 72);
                ResumeLayout(false);
            }

            #endregion

            #region Channels and status

            /// <summary>
            /// Removes all channel cells.
            /// </summary>
            public void ClearChannels()
            {
                pnlChannels.Controls.Clear();
            }

            /// <summary>
            /// Adds the cell of the next channel, shown as stopped.
            /// </summary>
            public void AddChannel()
            {
                Label lblChannel = new Label();
                lblChannel.Size = new Size(22, 22);
                lblChannel.Margin = new Padding(1);
                lblChannel.TextAlign = ContentAlignment.MiddleCenter;
                lblChannel.Text = (pnlChannels.Controls.Count + 1).ToString();
                lblChannel.BackColor = Color.Black;
                lblChannel.ForeColor = Color.White;
                pnlChannels.Controls.Add(lblChannel);
            }

            /// <summary>
            /// Colours the cell of a channel.
            /// </summary>
            /// <param name="channel">The channel, 1-based.</param>
            /// <param name="back">Back colour.</param>
            /// <param name="fore">Fore colour.</param>
            public void SetChannel(int channel, Color back, Color fore)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)delegate() { SetChannel(channel, back, fore); });
                    return;
                }
                try
                {
                    Control lblChannel = pnlChannels.Controls[channel - 1];
                    lblChannel.BackColor = back;
                    lblChannel.ForeColor = fore;
                }
                catch (Exception exc)
                {
                    logger.ErrorException("Recording status of channel " + channel + " not set", exc);
                }
            }

            /// <summary>
            /// Sets the status line.
            /// </summary>
            /// <param name="back">Back colour.</param>
            /// <param name="fore">Fore colour.</param>
            /// <param name="text">Status text.</param>
            public void SetStatus(Color back, Color fore, string text)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)delegate() { SetStatus(back, fore, text); });
                    return;
                }
                lblStatus.BackColor = back;
                lblStatus.ForeColor = fore;
                lblStatus.Text = text;
            }

            #endregion

            /// <summary>
            /// Adds a user marker, as the Numpad+ key and the menu item do.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void btnUserMarker_Click(object sender, EventArgs e)
            {
                m_frmTReXRec.AddUserMarker();
            }
        }
    }
}
