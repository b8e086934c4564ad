/*
 * Holds one media file path for a track, plus an output range flag. The split methods in Recording
 * create new Media items whose paths come from Recording.SplitFileName.
 */
using System;

using tuclib.src;

namespace TReX
{
    public class Media : SessionItem
    {
        public enum OutputRange
        {
            A,
            B,
            NORMAL = A,
            SUFFIXED = B
        }

        private String m_fileName;
        private OutputRange m_outputIdRange;

        public String FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        public OutputRange OutputIdRange
        {
            get { return m_outputIdRange; }
            set { m_outputIdRange = value; }
        }

        public Media(ITimeLine iTimeLine) : base(iTimeLine)
        {
            m_fileName = null;
            m_outputIdRange = OutputRange.A;
        }

        /// <summary>
        /// Leaves the output range at its default. That default is A, because A is the first enum
        /// member and has value 0.
        /// </summary>
        public Media(ITimeLine iTimeLine, String fileName) : base(iTimeLine)
        {
            m_fileName = fileName;
        }
    }
}
