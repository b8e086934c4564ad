/*
 * Represents a named track of a recording, which owns a list of Media items. The name is null
 * unless it is given to the constructor.
 */
using System;

using tuclib.src;

namespace TReX
{
    public class Track : SessionItem
    {
        private String m_name;
        private SessionItemList m_mediaList;

        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Read-only, so the list created in the constructor lasts as long as the track, and
        /// callers fill it through Add.
        /// </summary>
        public SessionItemList MediaList
        {
            get { return m_mediaList; }
        }

        public Track(ITimeLine iTimeLine)
            : base(iTimeLine)
        {
            m_name = null;
            m_mediaList = new SessionItemList(m_iTimeLine, this);
        }
        
        public Track(ITimeLine iTimeLine, String name)
            : base(iTimeLine)
        {
            m_name = name;
            m_mediaList = new SessionItemList(m_iTimeLine, this);
        }
    }
}
