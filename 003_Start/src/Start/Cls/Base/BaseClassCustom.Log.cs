/*
 * Protected logging helpers let derived classes write info, error and operation entries through
 * the shared App.g_clsLog, passing themselves as the source, so they only work after App.OnStartup
 * has created that log and before it is disposed.
 */
namespace Start.Cls.Base
{
    /// <summary>
    /// プロジェクトごとでカスタマイズする箇所を記載する
    /// </summary>
    public partial class BaseClassCustom
    {
        protected void LOG_INFO(string strComment = "")
        {
            App.g_clsLog.WriteLogInfo(this, strComment);
        }

        protected void LOG_ERR(string strComment = "")
        {
            App.g_clsLog.WriteLogErr(this, strComment);
        }

        protected void LOG_OPE(string strComment = "")
        {
            App.g_clsLog.WriteLogOpe(this, strComment);
        }

        protected void LOG_DEBUG(string strComment = "")
        {
        }
        
    }
}
