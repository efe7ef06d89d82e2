using System;

namespace Update.Cls.Base
{
    /// <summary>
    /// This is not an Exception type. Constructing one logs the given exception and, unless
    /// _DoNotShutdown is true, ends the process with exit code 0.
    /// </summary>
    public class KnException : BaseClassCustom
    {
        /// <summary>
        /// エラーハンドリング
        /// </summary>
        /// <param name="inner">発生した例外</param>
        /// <param name="_DoNotShutdown">終了させないなら、true</param>
        public KnException(Exception inner, bool _DoNotShutdown = false)
        {
            // inner must not be null, because its members are read below.
            string strLogText = "例外が発生しました。\n";

            strLogText += "============ OTHER EXCEPTION ===================\n";
            strLogText += "Message:" + inner.Message +"\n";
            strLogText += "Source:" + inner.Source + "\n";
            strLogText += "TargetSite:" + inner.TargetSite + "\n";
            strLogText += "BackTrace:" + inner.StackTrace + "\n";

            LOG_ERR(strLogText);

            if (!_DoNotShutdown)
            {
                //全力緊急回避をするなら、終了
                System.Environment.Exit(0);
            }
	    }
    }
}
