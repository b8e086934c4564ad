using System;
using System.Collections;

using tuclib.src;

namespace TReX
{
    /// <summary>
    /// Base of Session, Recording, Track and Media: every item keeps the time line it belongs to
    /// and its own marker list.
    /// </summary>
    public class SessionItem
    {
        protected ITimeLine m_iTimeLine;
        protected string    m_type;
        private MarkerList  m_markerList;
        private bool        m_b_changed;

        public virtual bool Changed
        {
            get { return m_b_changed;   }
            set { m_b_changed = value;  }
        }

        /// <summary>
        /// Created with the item, so it is never null.
        /// </summary>
        public MarkerList MarkerList
        {
            get { return m_markerList; }
        }

        public SessionItem(ITimeLine iTimeLine)
        {
            m_iTimeLine = iTimeLine;
            m_type = null;
            m_markerList = new MarkerList(iTimeLine);
            m_b_changed = false;
        }
    }

    /// <summary>
    /// The recording, track and media lists. Add returns the added item, so callers can cast it
    /// to the type they added; adding marks the owning item as changed.
    /// </summary>
    public class SessionItemList : ArrayList
    {
        private SessionItem m_owner;

        /// <summary>
        /// The items bring their own time line; the list only needs its owner.
        /// </summary>
        public SessionItemList(ITimeLine iTimeLine, SessionItem owner)
        {
            m_owner = owner;
        }

        public SessionItem Add(SessionItem item)
        {
            base.Add(item);
            if (m_owner != null)
            {
                m_owner.Changed = true;
            }
            return item;
        }
    }
}
