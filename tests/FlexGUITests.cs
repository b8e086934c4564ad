/*
 * Covers FlexGUI loading and the recorder's Config dialog. Load rebuilds a FlexGUI from a config
 * file's trex/flexgui node and its global section, so a test can read back what was saved.
 * ConfigMarkers calls FrmTReXRec's non-public Config for the "markers" category and drives the
 * dialog from a timer while Config waits for it to close. FlexGUIConfigTests runs against the
 * shared recorder fixture through r.Call and r.Do, and it restores the config file and the marker
 * setting afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using Xunit;

namespace TReX.Tests
{
    public class FlexGUITests
    {
        /// <summary>Builds the shell from a configuration file the way TReX.InitializeFlexGUI does.</summary>
        internal static global::FlexGUI.FlexGUI Load(string configFile)
        {
            XPathDocument doc = new XPathDocument(configFile);
            XPathNodeIterator flexgui = doc.CreateNavigator().Select("trex/flexgui");
            // Fails the test at once if the config has no trex/flexgui node, instead of building
            // from an empty iterator.
            Assert.True(flexgui.MoveNext());
            global::FlexGUI.FlexGUI gui = new global::FlexGUI.FlexGUI(flexgui, null);
            XPathNodeIterator global = flexgui.Current.Select("global");
            // The global section is optional; without it, only the flexgui node feeds the shell.
            if (global.MoveNext())
            {
                gui.ReadGlobalSection(global);
            }
            return gui;
        }

        /// <summary>
        /// Opens Setup-style "markers" dialog through FrmTReXRec.Config, ticks "markerShowInfo" in
        /// it and closes it with the given button.
        /// </summary>
        internal static bool ConfigMarkers(FrmTReXRec form, string buttonName, Action<Form> inspect)
        {
            // The dialog is found and driven by a timer that fires every 200 ms inside the
            // dialog's message loop. The timer stops on its first find, so it acts only once.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is global::FlexGUI.FormFlexConfig);
                if (dialog == null)
                {
                    return;
                }
                timer.Stop();
                // inspect runs before the checkbox is ticked, so it sees the dialog as it opened.
                inspect(dialog);
                ((CheckBox)dialog.Controls.Find("markerShowInfo", true).Single()).Checked = true;
                ((Button)dialog.Controls.Find(buttonName, true).Single()).PerformClick();
            };
            timer.Start();
            // Config is non-public, so it is reached by reflection; the argument array must match
            // its parameters in order and type, or Invoke throws.
            MethodInfo config = typeof(FrmTReXRec).GetMethod("Config", BindingFlags.Instance | BindingFlags.NonPublic);
            bool result = (bool)config.Invoke(form, new object[] { "markers", 700, 500, "Marker timeline appearance", true });
            // Disposing the timer here also stops it if the dialog never appeared.
            timer.Dispose();
            return result;
        }

        [Fact]
        public void Initialize_AppliesTheConfigFile_AndFailsWithoutIt()
        {
            // Initialize finds CONFIGFILE_CONFIG through the current directory, so the test
            // switches into a temp folder and restores the old directory in finally.
            string cwd = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), "trex_init_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Directory.SetCurrentDirectory(dir);
                // A minimal config: markerSubstractTime 5 should reach m_markerSubstractTime, and
                // a data directory template is also set.
                File.WriteAllText(TReX.CONFIGFILE_CONFIG, "<trex><flexgui><global><variable name=\"markerSubstractTime\">5</variable>"
                    + "<variable name=\"dataDirectoryTemplate\">./data</variable></global></flexgui></trex>");
                TReX trex = TestHelpers.NewTReX();
                Assert.True(trex.Initialize(new Panel()));
                Assert.Equal(5, trex.m_markerSubstractTime);

                File.Delete(TReX.CONFIGFILE_CONFIG);
                // With the file gone, Initialize on a fresh TReX returns false.
                Assert.False(TestHelpers.NewTReX().Initialize(new Panel()));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SettingsHelper_SkipsAnInvalidFileAndServesEachApplicationItsOwnFile()
        {
            string app = "TReXTest" + Guid.NewGuid().ToString("N");
            // CONFIGFILEFOLDER is shared, so the test files carry a unique application prefix,
            // only those files are deleted, and the folder is removed only when it is left empty.
            string folder = trex.src.SettingsHelper.CONFIGFILEFOLDER;
            Directory.CreateDirectory(folder);
            // A malformed file under the application's prefix must not stop GetInstance, and two
            // application names must get different config files.
            File.WriteAllText(Path.Combine(folder, app + "ConfigBroken.xml"), "<not xml");
            try
            {
                trex.src.SettingsHelper first = trex.src.SettingsHelper.GetInstance(app);
                trex.src.SettingsHelper second = trex.src.SettingsHelper.GetInstance(app + "B");
                Assert.NotEqual(first.MyConfigFile, second.MyConfigFile);
            }
            finally
            {
                foreach (string file in Directory.GetFiles(folder, app + "*"))
                    File.Delete(file);
                if (!Directory.EnumerateFileSystemEntries(folder).Any())
                    Directory.Delete(folder);
            }
        }
    }

    /// <summary>FrmTReXRec.Config of the running recorder.</summary>
    [Collection("Recorder")]
    public class FlexGUIConfigTests
    {
        private readonly RecorderFixture r;

        public FlexGUIConfigTests(RecorderFixture recorder)
        {
            r = recorder;
        }

        [Fact]
        public void Config_Cancel_ChangesNothing_OK_AppliesAndSaves()
        {
            // The test edits the running recorder's real config file, so the original text is kept
            // and written back in finally.
            string configFile = Path.GetFullPath(TReX.CONFIGFILE_CONFIG);
            string original = File.ReadAllText(configFile);
            TReX trex = r.Trex;
            int boxes = r.BoxCount;
            try
            {
                Assert.False(r.Call(() => trex.m_flexGUI.GetVariableBoolValue("markerShowInfo")));

                bool b_listsCategoryOnly = false;
                // Cancel returns false and leaves markerShowInfo false even though the box was
                // ticked. The inspect callback records that the dialog shows a marker control but
                // not a control from another category.
                Assert.False(r.Call(() => FlexGUITests.ConfigMarkers(r.Form, "btnCancel", dialog =>
                    b_listsCategoryOnly = dialog.Controls.Find("markerShowTime", true).Length == 1 && dialog.Controls.Find("backcolorForms", true).Length == 0)));
                Assert.True(b_listsCategoryOnly);
                Assert.False(r.Call(() => trex.m_flexGUI.GetVariableBoolValue("markerShowInfo")));

                // OK returns true, applies the value to the variable and the timeline, saves it to
                // the file (as reloading through Load shows) and opens no message boxes.
                Assert.True(r.Call(() => FlexGUITests.ConfigMarkers(r.Form, "btnOK", dialog => { })));
                Assert.True(r.Call(() => trex.m_flexGUI.GetVariableBoolValue("markerShowInfo")));
                Assert.True(r.Call(() => trex.m_timeLine.ShowMarkerInfo));
                Assert.True(FlexGUITests.Load(configFile).GetVariableBoolValue("markerShowInfo"));
                Assert.Empty(r.BoxesSince(boxes));
            }
            finally
            {
                // Resets the variable and the timeline because the fixture is shared by the other
                // tests in the "Recorder" collection.
                r.Do(() =>
                {
                    trex.m_flexGUI.SetVariable("markerShowInfo", "False", false, true);
                    trex.m_timeLine.ShowMarkerInfo = false;
                });
                File.WriteAllText(configFile, original);
            }
        }
    }
}
