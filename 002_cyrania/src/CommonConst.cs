/*
 * Holds application-wide settings as static members: two path fields that are set at run time,
 * folder and file name constants, FTP endpoint and login strings, an error message, and two
 * helpers that map a condition index to a letter. The folder constants begin and end with a
 * backslash, so they can be appended to a base path such as m_strAppPath and then followed
 * directly by a file name. For example, DIR_DB followed by DB_DBAPP gives "\DAT\DB\KsApp.db". The
 * two helpers use the same index order, so they can be used side by side for the same setting.
 */
namespace cyrania
{
    /// <summary>
    /// 共通定数クラス
    /// </summary>
    public class CommonConst
    {
        /// <summary>アプリケーションパス</summary>
        public static string m_strAppPath;
        /// <summary>マイドキュメントパス</summary>
        public static string m_strMyDocumentPath = "";    
        /// <summary>作成フォルダ</summary>
        public const string DIR_APP = "\\Cyrania\\";
        /// <summary>ログフォルダ</summary>
        public const string DIR_LOG = "\\LOG\\";
        /// <summary>DBフォルダ</summary>
        public const string DIR_DB = "\\DAT\\DB\\";

        /// <summary>DBTフォルダ</summary>
        public const string DIR_DBT = "\\DAT\\DB\\DBT\\";

        /// <summary>調教フォルダ</summary>
        public const string DIR_CS = "\\DAT\\KCS\\";

        /// <summary>馬場分析フォルダ</summary>
        public const string DIR_FK = "\\DAT\\KFK\\";

        /// <summary>DB共通</summary>
        public const string DB_DBCMN = "jvdC.db";

        /// <summary>DBオッズ</summary>
        public const string DB_DBODDS = "_jvdO.db";

        /// <summary>DB馬毎解析ワーク</summary>
        public const string DB_DBHYOSU = "_jvdH.db";

        /// <summary>効率良く解析ワーク </summary>
        public const string DB_DBHANRO = "_jvdHC.db";

        /// <summary>DB_当日自分用調整データ</summary>
        public const string DB_DBDOSU = "_jvdCK.db";

        /// <summary>出走馬検索＆調教・コーナーラップ検索（地方除く）</summary>
        public const string DB_DBSYUSI = "KsIcm.db";

        /// <summary>出走馬検索＆調教・コーナーラップ検索（WIN5対応）</summary>
        public const string DB_DBSYUSIWIN5 = "KsIcmWin5.db";

        /// <summary>DBアプリ専用</summary>
        public const string DB_DBAPP = "KsApp.db";

        /// <summary>DBT拡張子</summary>
        public const string KS_DBT = ".dbt";

        /// <summary>データ格納フォルダ格納</summary>
        public const string DIR_DAT = "\\DAT\\";

        /// <summary>ユーザーデータファイル格納</summary>
        public const string DAT_USER = "User.ksd";

        /// <summary>初期設定ファイル格納</summary>
        public const string DAT_SETTING = "Setting.ksd";

        /// <summary>Jvサーバー向け設定ファイル格納</summary>
        public const string DAT_JV = "Jv.ksd";

        /// <summary>App専用ソフト向け設定ファイル格納</summary>
        public const string DAT_APP = "App.ksd";

        /// <summary>開始プログラム名</summary>
        public const string EXE_START = "Start.exe";

        /// <summary>アップデートプログラム名</summary>
        public const string EXE_UPDATE = "Update.exe";

        /// <summary>初期化プログラム名</summary>
        public const string EXE_INITIALIZE = "initializeData.exe";

        /// <summary>環境設定画面起動パス</summary>
        public const string EXE_CYRANIA = "Cyrania.exe";

        /// <summary>ワン動作パス</summary>
        public const string DAT_ONESHOT_ACTION = "OneshotAction.ksd";

        /// <summary>FTPサーバパス</summary>
        public const string FTP_URL = "ftp://ftp.files-host.example/cyrania/Log/";

        /// <summary>FTPログイン用ユーザ</summary>
        public const string FTP_USER = "YOUR_FTP_USER";

        /// <summary>FTPログイン用パスワード</summary>
        public const string FTP_PASS = "YOUR_FTP_PASSWORD";

        /// <summary>指定条件（インデックスから文字）</summary>
        public static string SiteiIdxToString(int intIndex)
        {
            // Maps a condition index in the range 0 to 6 to a single full-width character; every
            // input, in range or not, yields exactly one character.
            switch (intIndex)
            {
                // Index 0 means no condition and gives a full-width blank.
                case 0:
                    return "　";
                // Indexes 1 to 5 run through the letters in order, for example 3 gives "Ｃ".
                case 1:
                    return "Ａ";
                case 2:
                    return "Ｂ";
                case 3:
                    return "Ｃ";
                case 4:
                    return "Ｄ";
                case 5:
                    return "Ｅ";
                // Index 6 gives "Ｘ" rather than continuing the run of letters to the next one.
                case 6:
                    return "Ｘ";
                // Negative indexes and indexes above 6 fall back to the same full-width blank as
                // index 0, so callers need no range check.
                default:
                    return "　";
            }
        }

        /// <summary>指定条件（インデックスから文字 半角化）</summary>
        public static string SiteiIdxToStringHan(int intIndex)
        {
            // Uses the same index order as SiteiIdxToString but returns half-width letters, so
            // index 2 gives "B" here and "Ｂ" there.
            switch (intIndex)
            {
                // Index 0 returns the full-width blank, the same string that SiteiIdxToString
                // returns for 0.
                case 0:
                    return "　";
                case 1:
                    return "A";
                case 2:
                    return "B";
                case 3:
                    return "C";
                case 4:
                    return "D";
                case 5:
                    return "E";
                case 6:
                    return "X";
                // Out-of-range indexes, such as -1 or 7, return a half-width space.
                default:
                    return " ";
            }
        }

        /// <summary>エラーメッセージ.</summary>
        public const string MSG_ER001 = "(ER-001)\n\nソフトを終了します。\n\nよろしいですか？";
    }
}
