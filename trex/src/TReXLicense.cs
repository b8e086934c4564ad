using System;
using System.Windows.Forms;

using FlexPlugIn;
using Licensing;
using tuclib.src;

namespace TReX
{
    /// <summary>
    /// The licence model. It checks the licence file named by the licenseFilelocation setting;
    /// without a valid licence TReX runs as the demo recorder: no markers (metadata), no web
    /// server, and a recording stops at DemoMaximum.
    /// </summary>
    public class TReXLicense
    {
        public static readonly TimeSpan DEMO_MAXIMUM = new TimeSpan(0, 30, 0);

        /// <summary>
        /// Raised when the licence is in use by another client.
        /// </summary>
        public static event EventHandler SoftwareLicenseInUseEvent;

        private TReX m_trex;
        private bool m_b_checked;
        private bool m_b_licensed;
        private string m_reason;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Made inside the TReX constructor, before FlexGUI holds the settings, so the licence is
        /// checked on first use after that. The licence check needs neither the plug-in host nor
        /// the info window.
        /// </summary>
        public TReXLicense(TReX trex, IFlexPlugIn iFlexPlugIn, FrmInfo frmInfo)
        {
            m_trex = trex;
            m_b_checked = false;
            m_b_licensed = false;
            m_reason = null;
        }

        private bool Licensed
        {
            get
            {
                if (!m_b_checked && m_trex.m_flexGUI != null)
                {
                    Check();
                }
                return m_b_licensed;
            }
        }

        private void Check()
        {
            string licenseFile = m_trex.m_flexGUI.GetVariableStringValue(TReX.VARIABLE_LICENSE_FILELOCATION);
            m_b_licensed = LicenseCheck.Validate(licenseFile, out m_reason);
            m_b_checked = true;
            if (!m_b_licensed)
            {
                logger.Info("License refused, running as demo recorder: " + m_reason);
            }
        }

        public bool DemoRecorder
        {
            get { return !Licensed; }
        }

        public bool MetaData
        {
            get { return Licensed; }
        }

        public bool WebServer
        {
            get { return Licensed; }
        }

        /// <summary>
        /// The longest recording of the demo recorder.
        /// </summary>
        public TimeSpan DemoMaximum
        {
            get { return DEMO_MAXIMUM; }
        }

        public string LicenseInfoRecorder
        {
            get
            {
                if (Licensed)
                {
                    return "This TReX recorder is licensed.";
                }
                return "This is the TReX demo recorder: a recording stops after " + (int)DEMO_MAXIMUM.TotalMinutes
                    + " minutes, and markers and the web interface are not available. " + m_reason;
            }
        }

        /// <summary>
        /// Lets the user pick a licence file, stores its path in the licenseFilelocation setting
        /// and checks the licence again.
        /// </summary>
        /// <param name="b_notify">Shows the licence information after the check.</param>
        /// <returns>True when the licence is valid.</returns>
        public bool BrowseForLicenseFile(bool b_notify)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = "Select the license file";
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return Licensed;
                }
                m_trex.m_flexGUI.SetVariable(TReX.VARIABLE_LICENSE_FILELOCATION, openFileDialog.FileName, false, true);
                Check();
                if (b_notify)
                {
                    m_trex.Notify("License information", LicenseInfoRecorder, 400, 250);
                }
                return m_b_licensed;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return false;
        }
    }
}
