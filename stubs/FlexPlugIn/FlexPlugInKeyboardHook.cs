// Stand-in for the maker's keyboard hook plug-in: the names of the keys offered for the playback shortcut keys.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FlexPlugIn
{
    public class FlexPlugInKeyboardHook : FlexPlugInBase
    {
        private static readonly string[] KEYS =
        {
            "RETURN", "BACK", "SPACE", "TAB", "ESCAPE",
            "UP", "DOWN", "LEFT", "RIGHT", "HOME", "END", "PRIOR", "NEXT", "INSERT", "DELETE",
            "ADD", "SUBTRACT", "MULTIPLY", "DIVIDE", "DECIMAL",
            "NUMPAD0", "NUMPAD1", "NUMPAD2", "NUMPAD3", "NUMPAD4", "NUMPAD5", "NUMPAD6", "NUMPAD7", "NUMPAD8", "NUMPAD9",
            "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12"
        };

        // Entries naming two alternative keys, as the default playback settings use them.
        private static readonly string[] KEY_PAIRS = { "[RETURN][F5]", "[LEFT][F6]", "[RIGHT][F7]" };

        public FlexPlugInKeyboardHook(IFlexPlugIn iFlexPlugIn, Control parentControl)
            : base(iFlexPlugIn, parentControl)
        {
        }

        /// <summary>The bracketed key names: single keys such as "[F5]" and/or the two-key entries such as "[RETURN][F5]".</summary>
        public string[] GetKeyStringList(bool b_singleKeys, bool b_keyPairs)
        {
            List<string> keys = new List<string>();
            if (b_singleKeys)
            {
                keys.AddRange(Array.ConvertAll(KEYS, key => "[" + key + "]"));
            }
            if (b_keyPairs)
            {
                keys.AddRange(KEY_PAIRS);
            }
            return keys.ToArray();
        }
    }
}
