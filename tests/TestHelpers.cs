using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;

namespace TReX.Tests
{
    /// <summary>What several test classes need to build the TReX core and find controls.</summary>
    static class TestHelpers
    {
        /// <summary>
        /// The TReX core as the recorder makes it, without its window: errors are not shown and the
        /// start-up info window is gone (its modal loop on a worker thread would disable the test's
        /// windows until it ends).
        /// </summary>
        public static TReX NewTReX()
        {
            TReX trex = new TReX("Recorder", null, null, null, null, new Button(), new MenuStrip(), new Label(), null);
            trex.NotifyErrors = false;
            trex.m_frmInfo.Dissapear();
            DateTime until = DateTime.Now.AddSeconds(10);
            while ((trex.m_frmInfo.DialogResult == DialogResult.None || trex.m_frmInfo.Visible) && DateTime.Now < until)
                System.Threading.Thread.Sleep(10);
            return trex;
        }

        /// <summary>Gives the TReX a FlexGUI holding the given variables (name, value, name, value, ...).</summary>
        public static TReX WithSettings(TReX trex, params string[] variables)
        {
            XPathNodeIterator iter = new XPathDocument(new StringReader("<flexgui/>")).CreateNavigator().Select("flexgui");
            iter.MoveNext();
            trex.m_flexGUI = new global::FlexGUI.FlexGUI(iter, null);
            for (int i = 0; i + 1 < variables.Length; i += 2)
                trex.m_flexGUI.SetVariable(variables[i], variables[i + 1], false, false);
            return trex;
        }

        /// <summary>The first control of type T below root (depth first) that matches.</summary>
        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T && (match == null || match((T)c)))
                    return (T)c;
                T found = Find<T>(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
