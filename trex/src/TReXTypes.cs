using System;

namespace TReX
{
    /// <summary>
    /// The kind of a node in the marker tree. The value is the node's image index, so the order
    /// matches the image list: 0 a marker list, 1 a marker, then the marker's own values.
    /// </summary>
    public enum MARKER_TREENODE_TYPE
    {
        MARKERLIST,
        MARKER,
        MARKERTYPE,
        MARKERID,
        TIME,
        TIME_OFFSET,
        MARKERINFO
    }

    /// <summary>
    /// The control that shows a session field; see SessionFieldDefinition.MapControlType.
    /// </summary>
    public enum FIELD_TYPE
    {
        BUTTON,
        TEXTBOX,
        LABEL,
        CHECKBOX,
        COMBOBOX,
        DATETIME,
        RADIOBUTTON
    }

    /// <summary>
    /// The actions a foot pedal control can invoke in the player.
    /// </summary>
    public enum PLAYER_ACTION
    {
        NONE,
        BACK,
        FAST_FORWARD,
        FASTER,
        PLAY_PAUSE,
        REWIND,
        SLOWER,
        STOP,
        VOLUME_DOWN,
        VOLUME_UP
    }

    /// <summary>
    /// The name shown for markers registered under a default name, e.g. "mic:on".
    /// </summary>
    public class MarkerRegistration
    {
        private string m_name;

        public string Name
        {
            get { return m_name; }
        }

        public MarkerRegistration(string name)
        {
            m_name = name;
        }
    }

    /// <summary>
    /// A combo box item that shows its text and carries a value in Tag.
    /// </summary>
    public class TaggedItem
    {
        private string m_text;
        private object m_tag;

        public object Tag
        {
            get { return m_tag; }
        }

        public TaggedItem(string text, object tag)
        {
            m_text = text;
            m_tag = tag;
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
