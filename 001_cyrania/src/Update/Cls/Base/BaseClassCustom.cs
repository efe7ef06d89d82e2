namespace Update.Cls.Base
{
    /// <summary>
    /// アプリケーションでカスタムしているscに対して使用する基底クラス
    /// </summary>
    public class BaseClassCustom
    {
        /// <summary>
        /// ログ出力の標準メソッド
        /// </summary>
        /// <param name="strComment">コメント文字列</param>
        protected void LOG_INFO(string strComment = "")
        {
            // All helpers need App.g_clsLog set. After App.DisposeGlobalObject it is null.
            App.g_clsLog.WriteLogInfo(this, strComment);
        }
        /// <summary>
        /// ログ出力の標準メソッド(異常発生時)
        /// </summary>
        /// <param name="strComment">コメント文字列</param>
        protected void LOG_ERR(string strComment = "")
        {
            App.g_clsLog.WriteLogErr(this, strComment);
        }
        /// <summary>
        /// ログ出力の標準メソッド(操作記録)
        /// </summary>
        ///<param name="strComment">コメント文字列</param>
        protected void LOG_OPE(string strComment = "")
        {
            App.g_clsLog.WriteLogOpe(this, strComment);
        }
        /// <summary>
        /// ログ出力の標準メソッド(デバッグ用)
        /// </summary>
        /// <param name="strComment">コメント文字列</param>
        protected void LOG_DEBUG(string strComment = "")
        {
        }


    }
}
