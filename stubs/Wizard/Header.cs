// Stand-in for the wizard control library: the header of a wizard page.
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>The title bar of a wizard page.</summary>
    public class Header : UserControl
    {
        private Label m_lblTitle;

        public Header()
        {
            m_lblTitle = new Label();
            m_lblTitle.Dock = DockStyle.Fill;
            m_lblTitle.Padding = new Padding(8, 0, 0, 0);
            m_lblTitle.TextAlign = ContentAlignment.MiddleLeft;
            m_lblTitle.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(m_lblTitle);
        }

        public string Title
        {
            get { return m_lblTitle.Text; }
            set { m_lblTitle.Text = value; }
        }
    }
}
