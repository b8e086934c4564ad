// Stand-in for the maker's XML helper library: readers of the current node of an XPath iterator.
using System.Xml.XPath;

namespace FlexXML
{
    /// <summary>Reads attributes and child texts of the node an iterator stands on, with a default when absent.</summary>
    public static class FlexXML
    {
        /// <summary>The text of the node the xpath selects from the current node ("." is the node itself), or the default when there is none.</summary>
        public static string GetString(XPathNodeIterator iterator, string xpath, string defaultValue)
        {
            XPathNavigator node = iterator.Current.SelectSingleNode(xpath);
            return node == null ? defaultValue : node.Value;
        }

        public static string GetAttributeString(XPathNodeIterator iterator, string attribute, string defaultValue)
        {
            return GetString(iterator, "@" + attribute, defaultValue);
        }

        /// <summary>The attribute as a bool ("true"/"false", any case), or the default when absent or not a bool.</summary>
        public static bool GetAttributeBool(XPathNodeIterator iterator, string attribute, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetAttributeString(iterator, attribute, null), out value) ? value : defaultValue;
        }

        /// <summary>The attribute as an int, or the default when absent or not a number.</summary>
        public static int GetAttributeInt(XPathNodeIterator iterator, string attribute, int defaultValue)
        {
            int value;
            return int.TryParse(GetAttributeString(iterator, attribute, null), out value) ? value : defaultValue;
        }
    }
}
