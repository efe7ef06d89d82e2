using cyrania.Cls.Common;
using static cyrania.Cls.Common.clsWriteLog;

namespace Start.Cls.Base
{
    public class BaseClassCustom
    {
        protected clsWriteLog m_clsLog;

        public void LOG_INFO(string strComment = "")
        {
            m_clsLog.WriteLogInfo(this, strComment);
        }
        public void LOG_ERR(string strComment = "")
        {
            m_clsLog.WriteLogErr(this, strComment);

        }
        public void LOG_OPE(string strComment = "")
        {
            m_clsLog.WriteLogOpe(this, strComment);

        }
        public void LOG_DEBUG(string strComment)
        {
            m_clsLog.WriteLogOpe(this, strComment);

        }
    }
}
