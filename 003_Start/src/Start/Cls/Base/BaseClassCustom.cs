/*
 * Base type that gives derived classes a shared log field.
 */
using cyrania.Cls.Common;
using static cyrania.Cls.Common.clsWriteLog;

namespace Start.Cls.Base
{
    public partial class BaseClassCustom
    {
        protected clsWriteLog m_clsLog;
    }
}
