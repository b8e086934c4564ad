/*
 * Builds a WinForms tree of marker lists, markers and marker detail leaves, writes that tree out
 * as XML, and lets a plug-in host drive recording and add markers. MarkerTreeNodeList nodes hold
 * MarkerTreeNode children, which hold MarkerSubTreeNode leaves; saving walks the tree in that
 * order, and the kind of each leaf decides whether it becomes an XML attribute or an element.
 * Every node adds itself to the collection passed to its constructor, so callers create nodes with
 * new and drop the reference. MarkerTreeContextMenuStrip acts only on a selected list node.
 * FlexPlugInTReX hands recording requests and markers to the shared TReX object and reports
 * exceptions through TReX.ExceptionError instead of throwing them.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;

using trex.Properties;

namespace TReX
{
    // Marker tree node sub objects
    public class MarkerSubTreeNode : TreeNode
    {
        /// <summary>
        /// The kind of leaf; it sets both the tree image and the XML name this leaf is saved under.
        /// </summary>
        private MARKER_TREENODE_TYPE m_treeNodeType;
        public MARKER_TREENODE_TYPE TreeNodeType { get { return m_treeNodeType; } set { m_treeNodeType = value; } }

        /// <summary>
        /// The node joins nodeList before its fields are set. ImageIndex takes the enum's numeric
        /// value, so the tree's image list is indexed by MARKER_TREENODE_TYPE values.
        /// </summary>
        public MarkerSubTreeNode(MarkerTreeContextMenuStrip mnuNode, TreeNodeCollection nodeList, MARKER_TREENODE_TYPE treeNodeType, String text)
        {
            nodeList.Add(this);
            TreeNodeType = treeNodeType;
            Text = text;
            ImageIndex = (int)treeNodeType;
        }
        // Save this marker tree node to a xml file
        public bool Save(XmlTextWriter tw)
        {
            try
            {
                // Type, id, time and time offset become attributes of the enclosing element, while
                // info becomes a child element. An XmlWriter cannot take an attribute after
                // element content, so the attribute leaves must come before any info leaf. The
                // MarkerTreeNode constructor creates them in that order. Any other node type
                // writes nothing.
                switch (TreeNodeType)
                {
                    case MARKER_TREENODE_TYPE.MARKERTYPE:
                        tw.WriteAttributeString("type", Text);
                        break;
                    case MARKER_TREENODE_TYPE.MARKERID:
                        tw.WriteAttributeString("id", Text);
                        break;
                    case MARKER_TREENODE_TYPE.TIME:
                        tw.WriteAttributeString("time", Text);
                        break;
                    case MARKER_TREENODE_TYPE.TIME_OFFSET:
                        tw.WriteAttributeString("timeoffset", Text);
                        break;
                    case MARKER_TREENODE_TYPE.MARKERINFO:
                        tw.WriteElementString("info", Text);
                        break;
                }
                return (true);
            }
            catch (Exception e)
            {
                throw (e);
            }

        }
    } // END of class MarkerSubTreeNode

    // Marker tree node objects
    public class MarkerTreeNode : TreeNode
    {
        private MarkerTreeContextMenuStrip m_mnuNode;

        /// <summary>
        /// Child leaves are created in a fixed order: time, time offset, type, id, then the info
        /// pieces. A null or empty value creates no leaf. Because Save follows child order, every
        /// attribute is written before the first info element.
        /// </summary>
        public MarkerTreeNode(MarkerTreeContextMenuStrip mnuNode,TreeNodeCollection nodeList,
            String markerType, String markerID, String markerName, String markerInfo, String time, String timeOffset)
        {
            m_mnuNode = mnuNode;
            try
            {
                nodeList.Add(this);
                Text = markerName;
                // A marker uses the MARKER image, whatever leaves it holds.
                ImageIndex = (int)MARKER_TREENODE_TYPE.MARKER;
                if (time != null && "" != time) new MarkerSubTreeNode(m_mnuNode, Nodes, MARKER_TREENODE_TYPE.TIME, time);
                if (timeOffset != null && "" != timeOffset) new MarkerSubTreeNode(m_mnuNode, Nodes, MARKER_TREENODE_TYPE.TIME_OFFSET, timeOffset);
                if (markerType != null && "" != markerType) new MarkerSubTreeNode(m_mnuNode, Nodes, MARKER_TREENODE_TYPE.MARKERTYPE, markerType);
                if (markerID != null && "" != markerID) new MarkerSubTreeNode(m_mnuNode, Nodes, MARKER_TREENODE_TYPE.MARKERID, markerID);
                if (markerInfo != null && "" != markerInfo)
                {
                    // Each '@'-separated piece becomes its own info leaf. For example, "a@b" gives
                    // leaves "a" and "b". Split keeps empty pieces, so "a@@b" also gives an empty
                    // leaf between them.
                    foreach (String str in markerInfo.Split('@'))
                    {
                        new MarkerSubTreeNode(m_mnuNode, Nodes, MARKER_TREENODE_TYPE.MARKERINFO, str);
                    }
                }
            }
            catch (Exception e)
            {
                throw (e);
            }
        }
        // Save this marker tree node to a xml file
        public bool Save(XmlTextWriter tw)
        {
            try
            {
                // For example, a marker named "m1" with time "10" and info "a@b" is written as
                // <marker name="m1" time="10"><info>a</info><info>b</info></marker>.
                tw.WriteStartElement("marker");
                tw.WriteAttributeString("name", Text);
                foreach (TreeNode node in Nodes)
                {
                    // Only detail leaves are written. Any other child node is skipped.
                    if (!(node is MarkerSubTreeNode)) continue;
                    ((MarkerSubTreeNode)node).Save(tw);
                }
                tw.WriteEndElement();
                return (true);
            }
            catch (Exception e)
            {
                throw (e);
            }
        }
    } // END class MarkerTreeNode

    // Marker tree node list objects
    public class MarkerTreeNodeList : TreeNode
    {
        private MarkerTreeContextMenuStrip m_mnuNode;

        /// <summary>
        /// List nodes are the only nodes given the context menu, so New, Delete and Rename act only
        /// on lists. The time leaf is optional.
        /// </summary>
        public MarkerTreeNodeList(MarkerTreeContextMenuStrip mnuNode, TreeNodeCollection nodeList, String text, String time)
        {
            m_mnuNode = mnuNode;
            try
            {
                nodeList.Add(this);
                Text = text;
                ImageIndex = (int)MARKER_TREENODE_TYPE.MARKERLIST;
                if (time != null && "" != time) new MarkerSubTreeNode(m_mnuNode, Nodes, MARKER_TREENODE_TYPE.TIME, time);
                // Right-clicking a list node shows this menu. Marker nodes and leaves get no menu.
                ContextMenuStrip = mnuNode;
            }
            catch (Exception e)
            {
                throw (e);
            }
        }
        // Save this marker tree node to a xml file
        public bool Save(XmlTextWriter tw)
        {
            try
            {
                // Only nested lists and markers are written under a markerlist element. A time
                // leaf directly under a list is neither, so it does not appear in the output.
                tw.WriteStartElement("markerlist");
                tw.WriteAttributeString("name", Text);
                foreach (TreeNode node in Nodes)
                {
                    // Nested marker lists added by New are written as markerlist elements of
                    // their own; of the other children only MarkerTreeNode ones are written.
                    if (node is MarkerTreeNodeList) ((MarkerTreeNodeList)node).Save(tw);
                    // MarkerTreeNodeList and MarkerTreeNode are separate TreeNode subclasses, so a
                    // list saved on the line above is skipped here rather than written twice.
                    if (!(node is MarkerTreeNode)) continue;
                    ((MarkerTreeNode)node).Save(tw);
                }
                tw.WriteEndElement();
                return (true);
            }
            catch (Exception e)
            {
                throw (e);
            }
        }
    } // END of class MarkerTreeNodeList




    // Marker tree node context menu
    public class MarkerTreeContextMenuStrip : ContextMenuStrip
    {
        /// <summary>
        /// Used to report exceptions and to ask the user for input.
        /// </summary>
        private TReX m_trex;
        /// <summary>
        /// The tree whose selected node every menu command acts on.
        /// </summary>
        private TreeView m_treeView;

        public MarkerTreeContextMenuStrip(TReX trex, TreeView treeView)
        {
            m_trex = trex;
            m_treeView = treeView;
            try
            {
                // Each item's click runs the handler of the same name. The handlers all check for
                // a selected list node first.
                Items.Add("New", null, New);
                Items.Add("-", null, null);
                Items.Add("Delete ...", null, Delete);
                Items.Add("Rename ...", null, Rename);
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }
        // Get marker tree node list node
        public MarkerTreeNodeList GetSelectedListNode()
        {
            try
            {
                // The is test also rejects null. When a marker or a leaf is selected this returns
                // null, and every command then does nothing.
                if (null != m_treeView.SelectedNode && m_treeView.SelectedNode is MarkerTreeNodeList) return m_treeView.SelectedNode as MarkerTreeNodeList;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return null;
        }

        // Context menu functions
        public void New(object o, EventArgs eArgs)
        {
            MarkerTreeNodeList mlNode;
            try
            {
                // The new list goes under the selected list, with no time leaf. When saved it
                // becomes a nested markerlist element.
                if ((mlNode = GetSelectedListNode()) != null) new MarkerTreeNodeList(this,mlNode.Nodes, "New marker list", null);
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }
        public void Delete(object o, EventArgs eArgs)
        {
            MarkerTreeNodeList mlNode;
            try
            {
                // A root node in a TreeView has a null Parent, so a top-level list cannot be
                // removed through this command. Removing a list also removes everything beneath
                // it.
                if ((mlNode = GetSelectedListNode()) != null && mlNode.Parent != null && mlNode.Parent.Nodes != null) mlNode.Parent.Nodes.Remove(mlNode);
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }
        public void Rename(object o, EventArgs eArgs)
        {
            MarkerTreeNodeList mlNode;
            try
            {
                String answer;
                // The name changes only when the dialog returns OK. The current name is passed in
                // as the starting text.
                if ((mlNode = GetSelectedListNode()) != null)
                    if (DialogResult.OK == m_trex.Ask4Input("Give input", "Enter the new name", "Enter the new name for this node.",
                        false, mlNode.Text, out answer, 0, 0, false, null))
                    mlNode.Text = answer;
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        } // END Context menu functions
    } // END of Marker tree node context menu strip




    // FlexPlugs
    public class FlexPlugInTReX : FlexPlugIn.FlexPlugInBase
    {
        /// <summary>
        /// Gives access to the recording interface, the marker lock and error reporting.
        /// </summary>
        private TReX m_trex;            // trex class for all common functions
        private FlexGUI.FlexGUI m_flexGUI;

        /// <summary>
        /// Exposes the parent control held by the base class. The file dialogs below use it as
        /// their owner.
        /// </summary>
        public Control ParentControl { get { return m_parentControl; } }

        /// <summary>
        /// If storing the fields fails, the error goes to the host through FlexPlugInError, because
        /// m_trex may not be set yet.
        /// </summary>
        public FlexPlugInTReX(FlexPlugIn.IFlexPlugIn iFlexPlugIn, Control parentControl, TReX trex, FlexGUI.FlexGUI flexGUI) : base(iFlexPlugIn, parentControl) 
        {
            try
            {
                m_trex = trex;
                m_flexGUI = flexGUI;
            }
            catch (Exception e)
            {
                iFlexPlugIn.FlexPlugInError(this,"Exception error [" + e.ToString() + "]", "Exception error in FlexPlugInTReX");
            }

        }

        /// <summary>
        /// The fixed strings below identify this plug-in to the host.
        /// </summary>
        public override String Type()
        {
            return "recording";
        }

        public override String Version()
        {
            return "1.01 - 2007/02/20";
        }

        public override String Author()
        {
            return "TALRIVIA";
        }

        public override String Description()
        {
            return "FlexPlugin: TReX Application - recording control";
        }

        /// <summary>
        /// Nothing is held that needs releasing, so this returns true.
        /// </summary>
        public override bool Dispose()
        {
            try
            {
                return (true);
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return (false);
        }


        // Notify an event
        public void NotifyEvent( String name, String info, FlexInterop.FlexArgList argList )
        {
            try
            {
                // The host call takes argList before info, the reverse of this method's parameter
                // order.
                m_iFlexPlugIn.FlexPlugInEvent( this, name, argList, info );
            }
            catch( Exception e )
            {
                m_trex.ExceptionError( e );
            }
        }

        // File open dialog
        public String DlgFileOpen(String fileName, String title, String initialDirectory, String filter, int filterIndex, String defaultExt, bool b_restoreDirectory)
        {
            try
            {
                // A new dialog is built on every call, and showing it with the parent control as
                // owner makes it modal to that control.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.FileName = fileName;
                openFileDialog.Title = title;
                openFileDialog.InitialDirectory = initialDirectory;
                openFileDialog.Filter = filter;
                openFileDialog.FilterIndex = filterIndex;
                openFileDialog.DefaultExt = defaultExt;
                openFileDialog.RestoreDirectory = b_restoreDirectory;
                // As with the save dialog, only OK returns the chosen file name.
                if (DialogResult.OK == openFileDialog.ShowDialog(m_parentControl))
                    return (openFileDialog.FileName);
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            // Null is returned when the dialog was cancelled or an exception was reported.
            return (null);
        }
        // File save dialog
        public String DlgFileSave(String fileName, String title, String initialDirectory, String filter, int filterIndex, String defaultExt, bool b_restoreDirectory)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = fileName;
                saveFileDialog.Title = title;
                saveFileDialog.InitialDirectory = initialDirectory;
                saveFileDialog.Filter = filter;
                saveFileDialog.FilterIndex = filterIndex;
                saveFileDialog.DefaultExt = defaultExt;
                saveFileDialog.RestoreDirectory = b_restoreDirectory;
                // Any result other than OK gives null, the same as when an exception is reported.
                DialogResult result = saveFileDialog.ShowDialog(m_parentControl);
                if (result == DialogResult.OK)
                {
                    return (saveFileDialog.FileName);
                }
                else
                {
                    return (null);
                }
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
            return (null);
        }

        // Set the marker
        public void SetMarker( String markerType,
                String markerID, String markerName, String markerInfo)
        {
            try
            {
                // marker_locker is a static member of TReX, so this serializes AddMarker with all
                // other code that locks the same object, across every plug-in instance.
                lock( TReX.marker_locker )
                    m_trex.ITReX.AddMarker( markerType, markerID, markerName, markerInfo );
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }

        // Recording control
        public void RecordingStart()
        {
            try
            {
                // Each recording command is a "record" request carrying one action word. Errors
                // are only reported, so the caller cannot tell whether the request failed.
                m_trex.ITReX.RemoteRequest("record", "start");
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }

        }
        public void RecordingPause()
        {
            try
            {
                m_trex.ITReX.RemoteRequest("record", "pause");
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }
        public void RecordingStop()
        {
            try
            {
                m_trex.ITReX.RemoteRequest("record", "stop");
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }
        public void RecordingSplit()
        {
            try
            {
                m_trex.ITReX.RemoteRequest("record", "split");
            }
            catch (Exception e)
            {
                m_trex.ExceptionError(e);
            }
        }

    } // END of FlexPlugs
} // END of namespace
