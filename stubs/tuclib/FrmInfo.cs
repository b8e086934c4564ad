// Stand-in for the maker's tuclib UI library: the startup information window, also the About box.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace tuclib.src
{
    /// <summary>
    /// Shows the product name and version. A click closes it; Dissapear closes it from any
    /// thread, also before it is shown.
    /// </summary>
    public class FrmInfo : Form
    {
        private Form m_frmBring2Front;
        private bool m_b_dissapear;
        private readonly object m_lock = new object();
        private readonly Thread m_thread = Thread.CurrentThread;
        private readonly ManualResetEvent m_closed = new ManualResetEvent(false);

        /// <param name="frmBring2Front">The window brought to the front when this one closes.</param>
        public FrmInfo(Form frmBring2Front, string productName)
        {
            m_frmBring2Front = frmBring2Front;
            Text = "TReX " + productName;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 160);
            BackColor = Color.FromArgb(40, 40, 40);
            ForeColor = Color.White;

            Label lblProduct = new Label();
            lblProduct.Text = "TReX " + productName;
            lblProduct.Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            lblProduct.SetBounds(20, 30, 320, 44);
            Label lblVersion = new Label();
            lblVersion.Text = "Version " + Application.ProductVersion;
            lblVersion.SetBounds(20, 90, 320, 60);

            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
            Click += new EventHandler(Info_Click);
            lblProduct.Click += new EventHandler(Info_Click);
            lblVersion.Click += new EventHandler(Info_Click);
        }

        /// <summary>
        /// Shown from another thread, the window is shown on the UI thread of the window it
        /// belongs to, and this returns when it has closed: Mono's Windows Forms has one X
        /// connection for all threads, so only that thread may pump its events.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            if (m_frmBring2Front == null || Thread.CurrentThread == m_thread)
                return base.ShowDialog();
            while (!m_frmBring2Front.IsHandleCreated && !m_frmBring2Front.IsDisposed)
                Thread.Sleep(50);
            m_frmBring2Front.BeginInvoke((MethodInvoker)Show);
            m_closed.WaitOne();
            return DialogResult;
        }

        /// <summary>Closes the window; callable from any thread.</summary>
        public void Dissapear()
        {
            lock (m_lock)
            {
                m_b_dissapear = true;
                // not shown yet: OnShown closes it
                if (IsDisposed || !IsHandleCreated)
                    return;
            }
            try
            {
                BeginInvoke((MethodInvoker)Close);
            }
            catch (InvalidOperationException)
            {
                // the handle went away meanwhile
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            lock (m_lock)
            {
                if (m_b_dissapear)
                    BeginInvoke((MethodInvoker)Close);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            m_closed.Set();
            try
            {
                if (m_frmBring2Front != null && m_frmBring2Front.IsHandleCreated && !m_frmBring2Front.IsDisposed)
                    m_frmBring2Front.BeginInvoke((MethodInvoker)m_frmBring2Front.Activate);
            }
            catch (InvalidOperationException)
            {
                // the other window went away meanwhile
            }
        }

        private void Info_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
