/*
 * Holds shared path fragments, file names and messages, plus two helpers that turn a designation
 * index into a display letter. Folder fragments start and end with a backslash so they can be
 * appended directly to a base path, as in m_strMyDocumentPath + DIR_DAT + DAT_ONESHOT_ACTION. For
 * that reason, the base paths should not end with a separator.
 */
namespace cyrania
{
    public class CommonConst
    {
        public const string DIR_APP = "\\Cyrania\\";
        public const string DIR_LOG = "\\LOG\\";
        /// <summary>
        /// DIR_DB already includes the DAT folder, so it follows a base path directly rather than
        /// DIR_DAT.
        /// </summary>
        public const string DIR_DB = "\\DAT\\DB\\";
        public const string DIR_DBT = "\\DAT\\DB\\DBT\\";
        public const string DIR_CS = "\\DAT\\KCS\\";
        public const string DIR_FK = "\\DAT\\KFK\\";
        public const string DB_DBCMN = "jvdC.db";
        public const string DB_DBODDS = "_jvdO.db";
        public const string DB_DBHYOSU = "_jvdH.db";
        public const string DB_DBHANRO = "_jvdHC.db";
        public const string DB_DBDOSU = "_jvdCK.db";
        public const string DB_DBSYUSI = "KsIcm.db";
        public const string DB_DBSYUSIWIN5 = "KsIcmWin5.db";
        public const string DB_DBAPP = "KsApp.db";
        public const string KS_DBT = ".dbt";
        public const string DIR_DAT = "\\DAT\\";
        public const string DAT_USER = "User.ksd";
        public const string DAT_SETTING = "Setting.ksd";
        public const string DAT_JV = "Jv.ksd";
        public const string DAT_APP = "App.ksd";
        public const string EXE_START = "Start.exe";
        public const string EXE_UPDATE = "Update.exe";
        public const string EXE_INITIALIZE = "initializeData.exe";
        public const string EXE_CYRANIA = "Cyrania.exe";
        public const string DAT_ONESHOT_ACTION = "OneshotAction.ksd";

        public const string FTP_URL = "ftp://ftp.logs.example/cyrania/Log/";
        public const string FTP_USER = "<FTP_USER>";
        public const string FTP_PASS = "<FTP_PASSWORD>";

        /// <summary>
        /// Has no initializer, so it is null until assigned. String concatenation treats null as
        /// empty, so any path built from it before then is relative.
        /// </summary>
        public static string m_strAppPath;
        /// <summary>
        /// Indexes 1 to 5 map to full-width A to E, and 6 maps to full-width X. 0 and any other
        /// value give a full-width space.
        /// </summary>
        public static string SiteiIdxToString(int intIndex)
        {
            switch (intIndex)
            {
                case 0:
                    return "　";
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
                case 6:
                    return "Ｘ";
                default:
                    return "　";
            }
        }
        /// <summary>
        /// Half-width counterpart of the method above. 0 still gives a full-width space, while
        /// values outside 0 to 6 give a half-width space.
        /// </summary>
        public static string SiteiIdxToStringHan(int intIndex)
        {
            switch (intIndex)
            {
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
                default:
                    return " ";
            }
        }
        /// <summary>
        /// Starts as an empty string, unlike m_strAppPath, which starts as null.
        /// </summary>
        public static string m_strMyDocumentPath = "";

        /// <summary>
        /// Confirmation text telling the user the software will close, with blank lines between the
        /// code and the question.
        /// </summary>
        public const string MSG_ER001 = "(ER-001)\n\nソフトを終了します。\n\nよろしいですか？";

    }
}
