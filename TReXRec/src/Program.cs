using System;
using System.Windows.Forms;

namespace TReX
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the recorder.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmTReXRec());
        }
    }
}
