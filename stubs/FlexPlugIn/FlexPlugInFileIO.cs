// Stand-in for the maker's file helper plug-in: the XML index of the session files behind the web session overview.
using System;
using System.IO;
using System.Xml;

namespace FlexPlugIn
{
    public static class FlexPlugInFileIO
    {
        /// <summary>
        /// Writes outXml, linked to the XSL stylesheet xsl: a &lt;directory path="dir"&gt; with one
        /// &lt;file name="..." path="..."&gt; per *.ext file under dir (sub-folders included), each holding
        /// the file's own XML. A missing dir gives an empty index.
        /// </summary>
        public static bool DirectoryDump(string dir, string outXml, string xsl, string ext)
        {
            // Callers write paths with '\' as on Windows; here they take this system's separator.
            dir = dir.Replace('\\', Path.DirectorySeparatorChar);

            XmlDocument index = new XmlDocument();
            index.AppendChild(index.CreateXmlDeclaration("1.0", "utf-8", null));
            index.AppendChild(index.CreateProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xsl + "\""));
            XmlElement root = index.CreateElement("directory");
            root.SetAttribute("path", dir);
            index.AppendChild(root);

            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir, "*." + ext, SearchOption.AllDirectories);
                Array.Sort(files);
                foreach (string file in files)
                {
                    XmlDocument content = new XmlDocument();
                    content.Load(file);
                    XmlElement entry = index.CreateElement("file");
                    entry.SetAttribute("name", Path.GetFileName(file));
                    entry.SetAttribute("path", file);
                    entry.AppendChild(index.ImportNode(content.DocumentElement, true));
                    root.AppendChild(entry);
                }
            }

            index.Save(outXml.Replace('\\', Path.DirectorySeparatorChar));
            return true;
        }
    }
}
