using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml.XPath;
using Xunit;
using FlexShell = global::FlexGUI.FlexGUI;
using FlexValueConfig = global::FlexGUI.FlexValueConfig;
using TReXCore = global::TReX.TReX;

namespace TReX.Tests
{
    public class FlexGUITests
    {
        private static string ShippedConfig
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "trex_config.xml"); }
        }

        /// <summary>Builds the shell from a configuration file the way TReX.InitializeFlexGUI does.</summary>
        internal static FlexShell Load(string configFile, Action<FlexShell> register)
        {
            XPathDocument doc = new XPathDocument(configFile);
            XPathNodeIterator flexgui = doc.CreateNavigator().Select("trex/flexgui");
            Assert.True(flexgui.MoveNext());
            FlexShell gui = new FlexShell(flexgui, null);
            if (register != null)
            {
                register(gui);
            }
            XPathNodeIterator global = flexgui.Current.Select("global");
            if (global.MoveNext())
            {
                gui.ReadGlobalSection(global);
            }
            return gui;
        }

        private static string CopyOfShippedConfig()
        {
            string file = Path.Combine(Path.GetTempPath(), "flexgui_" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(ShippedConfig, file);
            return file;
        }

        private static void RegisterSampleFrequency(FlexShell gui)
        {
            gui.AddVariable("sampleFrequency", "16000", new FlexValueConfig("16000", "Sample frequency (Hz)", "", "recording-audio", "combobox", null));
        }

        [Fact]
        public void ShippedChannelFileTemplate_ExpandsLikeGetRealFileName()
        {
            FlexShell gui = Load(ShippedConfig, null);
            RuntimeHelpers.RunClassConstructor(typeof(TReXCore).TypeHandle);
            TReXCore trex = (TReXCore)FormatterServices.GetUninitializedObject(typeof(TReXCore));
            trex.m_flexGUI = gui;
            trex.DeformatDateIntoVariables("2024-03-07", "date");
            trex.DeformatTimeIntoVariables("9:05:03", "starttime");
            gui.SetVariable("channel", "Judge", false, true);

            // FrmTReXRec.GetRealFileName: stored with expansion, read back, made absolute.
            string template = gui.GetVariableStringValue("dataDirectoryTemplate") + gui.GetVariableStringValue("channelFileTemplate") + ".mp3";
            gui.SetVariable("channelFile1", template, true, true);
            string fileName = new FileInfo(gui.GetVariableStringValue("channelFile1")).FullName;

            Assert.Equal(Path.GetFullPath(Path.Combine("data", "2024-03-07", "2024-03-07_9h5m3s_Judge.mp3")), fileName);
        }

        [Fact]
        public void UserConfigSave_ChangedValue_IsReadByNewFlexGUI()
        {
            string file = CopyOfShippedConfig();
            try
            {
                FlexShell gui = Load(file, RegisterSampleFrequency);
                Assert.Equal(16000, gui.GetVariableIntValue("sampleFrequency"));
                gui.SetVariable("sampleFrequency", "44100", false, true);
                gui.UserConfigSave();

                FlexShell restarted = Load(file, RegisterSampleFrequency);
                Assert.Equal(44100, restarted.GetVariableIntValue("sampleFrequency"));
                Assert.Equal("./data", restarted.GetVariableStringValue("dataDirectoryTemplate"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Opens Setup-style "markers" dialog through FrmTReXRec.Config, ticks "markerShowInfo" in
        /// it and closes it with the given button.
        /// </summary>
        internal static bool ConfigMarkers(FrmTReXRec form, string buttonName, Action<Form> inspect)
        {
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
                inspect(dialog);
                ((CheckBox)dialog.Controls.Find("markerShowInfo", true).Single()).Checked = true;
                ((Button)dialog.Controls.Find(buttonName, true).Single()).PerformClick();
            };
            timer.Start();
            MethodInfo config = typeof(FrmTReXRec).GetMethod("Config", BindingFlags.Instance | BindingFlags.NonPublic);
            bool result = (bool)config.Invoke(form, new object[] { "markers", 700, 500, "Marker timeline appearance", true });
            timer.Dispose();
            return result;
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
            string configFile = Path.GetFullPath(TReXCore.CONFIGFILE_CONFIG);
            string original = File.ReadAllText(configFile);
            TReXCore trex = r.Trex;
            int boxes = r.BoxCount;
            try
            {
                Assert.False(r.Call(() => trex.m_flexGUI.GetVariableBoolValue("markerShowInfo")));

                bool b_listsCategoryOnly = false;
                Assert.False(r.Call(() => FlexGUITests.ConfigMarkers(r.Form, "btnCancel", dialog =>
                    b_listsCategoryOnly = dialog.Controls.Find("markerShowTime", true).Length == 1 && dialog.Controls.Find("backcolorForms", true).Length == 0)));
                Assert.True(b_listsCategoryOnly);
                Assert.False(r.Call(() => trex.m_flexGUI.GetVariableBoolValue("markerShowInfo")));

                Assert.True(r.Call(() => FlexGUITests.ConfigMarkers(r.Form, "btnOK", dialog => { })));
                Assert.True(r.Call(() => trex.m_flexGUI.GetVariableBoolValue("markerShowInfo")));
                Assert.True(r.Call(() => trex.m_timeLine.ShowMarkerInfo));
                Assert.True(FlexGUITests.Load(configFile, null).GetVariableBoolValue("markerShowInfo"));
                Assert.Empty(r.BoxesSince(boxes));
            }
            finally
            {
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
