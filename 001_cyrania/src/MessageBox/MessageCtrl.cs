namespace MessageBox
{
    /// <summary>
    /// Updateのメッセージ表示クラス
    /// Shows the message for an id with WPF's MessageBox.
    /// </summary>
    public class MessageCtrl
    {
        /// <summary>
        /// メッセージID
        /// </summary>
        public enum MSG_ID : int
        {
            /// <summary>オフライン</summary>
            OFFLINE = 0,
            /// <summary>メンテナンス中</summary>
            MAINT,
            /// <summary>起動先なし</summary>
            NO_START_ERR,
        }

        /// <summary>
        /// 指定IDのメッセージを表示する
        /// </summary>
        /// <param name="intMsgId">メッセージID(MSG_ID)</param>
        public void Open(int intMsgId)
        {
            string strMessage = "";
            switch ((MSG_ID)intMsgId)
            {
                case MSG_ID.OFFLINE:
                    strMessage = "インターネットの接続できません。\nネットワークの接続を確認してください。";
                    break;
                case MSG_ID.MAINT:
                    strMessage = "ただいまメンテナンス中です。\nしばらくおまちください。";
                    break;
                case MSG_ID.NO_START_ERR:
                    strMessage = "起動するファイルが見つかりません。\nアプリを終了します。";
                    break;
            }
            System.Windows.MessageBox.Show(strMessage);
        }
    }
}
