// Stand-in for the maker's FlexPlugIn framework: the host interface and the base class of every plug-in.
using System;
using System.Windows.Forms;
using FlexInterop;

namespace FlexPlugIn
{
    /// <summary>The host of the plug-ins: receives their events and errors.</summary>
    public interface IFlexPlugIn
    {
        bool FlexPlugInEvent(FlexPlugInBase flexPlugIn, string pluginEvent, FlexArgList eventArgs, string info);
        bool FlexPlugInError(FlexPlugInBase flexPlugIn, string pluginError, string info);
    }

    /// <summary>Base class of all plug-ins.</summary>
    public abstract class FlexPlugInBase
    {
        protected IFlexPlugIn m_iFlexPlugIn;
        protected Control m_parentControl;

        protected FlexPlugInBase(IFlexPlugIn iFlexPlugIn, Control parentControl)
        {
            m_iFlexPlugIn = iFlexPlugIn;
            m_parentControl = parentControl;
        }

        public string Name { get { return GetType().Name; } }

        public virtual String Type() { return "plugin"; }
        public virtual String Version() { return "1.0"; }
        public virtual String Author() { return ""; }
        public virtual String Description() { return ""; }
        public virtual bool Dispose() { return true; }

        /// <summary>Raises an event to the host, if there is one.</summary>
        protected bool RaiseEvent(string name, FlexArgList args, string info)
        {
            return m_iFlexPlugIn == null || m_iFlexPlugIn.FlexPlugInEvent(this, name, args, info);
        }

        /// <summary>Reports an error to the host, if there is one.</summary>
        protected void RaiseError(string error, string info)
        {
            if (m_iFlexPlugIn != null)
                m_iFlexPlugIn.FlexPlugInError(this, error, info);
        }
    }
}
