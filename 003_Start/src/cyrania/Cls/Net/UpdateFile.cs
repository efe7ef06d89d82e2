/*
 * Fetches a comma-separated update list over HTTP and decides, line by line, whether each listed
 * file must be downloaded over FTP into the application folder. DoAnalyze reads one line through
 * HttpCom and stores its fields and command kind. DoAction then acts on that stored state, so for
 * each line the two must be called in that order. Downloaded files are checked against the listed
 * checksum and given the listed timestamp. Derived classes supply the list location by overriding
 * getFtpPath and getUpdateListPath.
 */
using cyrania.Cls.Common;
using cyrania.Cls.File;
using Start;
using Start.Cls.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using static cyrania.Cls.Common.clsWriteLog;

namespace cyrania.Cls.Net
{
    public class UpdateFile : BaseClassCustom, IDisposable
    {
        #region 固定値 
        /// <summary>
        /// Field positions in a CMDCNT line; for example, "CMDCNT,25" gives a total of 25.
        /// </summary>
        public enum SP_DATACOUNT
        {
            TYPE = 0,
            TOTALCNT = 1,
        }
        /// <summary>
        /// Field positions in a FILE line, which needs at least seven fields, or the indexing below
        /// throws.
        /// </summary>
        public enum SP_DLFILE
        {
            TYPE = 0,
            FTP_PATH = 1,
            LOCAL_PATH = 2,
            EXE_FILENAME = 3,
            EXE_FILESIZE = 4,
            FILE_ACCESS_DATE = 5,
            CHECK_SUM = 6,
        }
        public enum TYPE_COMMAND
        {
            CMDCNT = 0,
            MKDIR = 1,
            DLFILE = 2,
            UNKNOWN = 100,
            NONDLFILE = 101,
            END = 200,
        }
        private string m_strCommandString = "";
        /// <summary>
        /// Marker file, looked up directly under the application path; its presence alone selects
        /// JRA_VAN mode.
        /// </summary>
        const string DEF_UPDATE_JRAVAN_FILE = "/lanmerioNORMETRO_JRAVAN_update.txt";
        /// <summary>
        /// Set only when DoAction handles a CMDCNT line; it stays 0 until then.
        /// </summary>
        public int PT_TotalCommand
        {
            get { return m_intTotalCommand; }
        }
        /// <summary>
        /// Text of the last analyzed line: a fixed message for CMDCNT, the file name for FILE, and
        /// empty otherwise.
        /// </summary>
        public string PT_CommandString
        {
            get { return m_strCommandString; }
        }
        public enum TYPE_UPDATE_MODE
        {
            DEFAULT = 0,
            JRA_VAN = 1,
        }
        #endregion

        #region アップデート対象ファイルパス情報取得
        /// <summary>
        /// The base class returns empty paths; a derived class must override both for
        /// GetUpdateListFromWeb to reach a list.
        /// </summary>
        public virtual string getFtpPath()
        {
            return "";
        }
        public virtual string getUpdateListPath()
        {
            return "";
        }
        #endregion
        #region フィルード変数
        private HttpCom m_clsHttp;
        private clsWriteLog m_clsWriteLog;
        private List<string> m_LstrCommandParts;
        private int m_intTotalCommand;
        TYPE_COMMAND m_enumCommand;

        TYPE_UPDATE_MODE m_enumUpdateMode;
        #endregion

        #region コンストラク
        public UpdateFile()
        {
            m_clsHttp = new HttpCom();
            m_LstrCommandParts = new List<string>();
        }
        public UpdateFile(clsWriteLog clsWriteLog)
        {
            m_clsWriteLog = clsWriteLog;
            // The same logger is passed on to the HTTP helper.
            m_clsHttp = new HttpCom(ref m_clsWriteLog);
            m_LstrCommandParts = new List<string>();
        }
        #endregion
        #region アクション
        /// <summary>
        /// Webサーバからアップデートファイルを取得
        /// </summary>
        /// <returns></returns>
        public bool GetUpdateListFromWeb()
        {
            m_LstrCommandParts.Clear();
            // テキストリストヘアクセス
            if (m_clsHttp.DoAccess(getUpdateListPath()) != HttpStatusCode.OK)
            {
                LOG_ERR("DoAccess NG");
                return false;
            }
            // アップデート情報を解析 
            DoAnalyze(_blnIsForceUpdate: false);
            // Only the first line of the list is analyzed and acted on here; the remaining lines
            // stay unread in the HTTP reader.
            DoAction();
            return true;
        }
        public TYPE_COMMAND DoAnalyze(bool _blnIsForceUpdate = false)
        {
            string strHttpResDataLine;
            // Returns END without touching the stored fields or command when the list has no more
            // lines.
            if (m_clsHttp.GetDataLine(out strHttpResDataLine) == 0)
            {
                return TYPE_COMMAND.END;
            }
            // Htmlレスポンスの詳細情報に分解する
            m_LstrCommandParts.Clear();
            // Fields are split on every comma with no quoting, so a value that contains a comma
            // shifts all later fields.
            m_LstrCommandParts.AddRange(strHttpResDataLine.Split(','));

            // アップデートのコマンド判定
            switch (m_LstrCommandParts[(int)SP_DATACOUNT.TYPE])
            {
                // 最初の総数取得
                case "CMDCNT":
                    m_strCommandString = "アップデート準備中";
                    m_enumCommand = TYPE_COMMAND.CMDCNT;
                    break;
                case "FILE":  // ファイル
                    // The file name is recorded before the download decision, so it is shown even
                    // for files that are skipped.
                    m_strCommandString = m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
                    m_enumCommand = DoAnalyze_DownLoadFile(_blnIsForceUpdate: _blnIsForceUpdate);
                    break;
                default:
                    m_strCommandString = "";
                    m_enumCommand = TYPE_COMMAND.UNKNOWN;
                    break;
            }
            return m_enumCommand;
        }
        public bool DoAction()
        {
            // MKDIR, UNKNOWN, NONDLFILE and END take no action, and the method returns true in
            // every case.
            switch (m_enumCommand)
            {
                // 第１引数 CMDCNT 1423178
                case TYPE_COMMAND.CMDCNT:
                    // Parsing throws if the count field is missing or is not a whole number.
                    DoAction_TotalCount();
                    break;
                case TYPE_COMMAND.DLFILE:
                    DoAction_DownLoadFile();
                    break;
            }
            return true;
        }
        #endregion

        #region アクション下位階層
        public TYPE_COMMAND DoAnalyze_DownLoadFile(bool _blnIsForceUpdate)
        {
            // 強制アップデートの時は即アップデートを行う 
            if (_blnIsForceUpdate == true)
            {
                // Force mode skips both the existence check and the checksum check.
                return TYPE_COMMAND.DLFILE;
            }
            // 配布するファイルのローカルパスを生成する
            string strPathLocalFile = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
            // EXEファイルがない場合は、ダウンロード対象とする
            if (System.IO.File.Exists(strPathLocalFile) == false)
            {
                // Paths are joined by plain concatenation, so the local-path field needs its own
                // trailing separator; for example, bin\ and a.exe give bin\a.exe after the
                // application path.
                LOG_INFO("DLFILE FILE NON:" +  strPathLocalFile);
                return TYPE_COMMAND.DLFILE;
            }
            // チェックサムをチェックする 
            string strChkSum_Got = m_LstrCommandParts[(int)SP_DLFILE.CHECK_SUM];
            // The checksums are compared as plain strings, so the list must use the same format
            // and letter case that FileStat.GetCheckSum produces.
            string strChkSum_Local = FileStat.GetCheckSum(strPathLocalFile);
            // チェックサムの確認 
            if (strChkSum_Got != strChkSum_Local)
            {
                LOG_INFO("DLFILE Inconsistent CheckSum :" + strPathLocalFile);
                return TYPE_COMMAND.DLFILE;
            }
            LOG_INFO("DLFILE DownLoad Skip :" + strPathLocalFile);
            return TYPE_COMMAND.NONDLFILE;
        }
        /// <summary>
        /// （アクション）トータル数の取得
        /// </summary>
        /// <returns></returns>
        private bool DoAction_TotalCount()
        {
            // トータルコマンドの取得 
            m_intTotalCommand = int.Parse(m_LstrCommandParts[(int)SP_DATACOUNT.TOTALCNT]);
            return true;
        }

        /// <summary>
        /// （アクション）ダウンロード処理
        /// </summary>
        /// <returns></returns>
        private bool DoAction_DownLoadFile()
        {
            // 保存先がアプリケーションフォルダ内であることを確認する
            if (IsInsideAppPath(CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH]) == false ||
                IsInsideAppPath(CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME]) == false)
            {
                // Both the folder and the full file path are resolved and must stay under the
                // application folder, so a list entry using ..\ to climb out of it is refused
                // before anything is fetched.
                LOG_ERR("DLFILE Path NG");
                return false;
            }
            // 対象ファイルがある場合は、異なるチェックサムがある場合ダウンロードする
            FtpCom clsFtp = new FtpCom();
            FtpStatusCode resSts = clsFtp.DoAccess(m_LstrCommandParts[(int)SP_DLFILE.FTP_PATH], "<ftp-user>", "<ftp-password>");
            // データ転送開始で成功
            if (resSts != FtpStatusCode.OpeningData)
            {
                // Only status 150, meaning the data connection is open, counts as success; any
                // other reply ends the download with no file written.
                LOG_ERR("DLFILE Access NG");
                clsFtp.Dispose();
                return false;
            }
            // 保存ディレクトリを確認する
            string strPathLocalDir = CommonConst.m_strAppPath  + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH];
            Directory.CreateDirectory(strPathLocalDir);

            // ローカルパスを作成する 
            string strPathLocalFile = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
            LOG_INFO("DLFILE Create OK:" + strPathLocalFile);


            int nByteSize = 0;
            // ファイルIO用の準備
            FileStream clsFileStream = new FileStream(strPathLocalFile, FileMode.Create);
            if (clsFileStream == null)
            {
                return false;
            }
            try
            {
                do
                {
                    // Copies 1024-byte chunks until GetFileData returns 0 at the end of the
                    // stream.
                    nByteSize = clsFtp.GetFileData(ref clsFileStream);
                } while (nByteSize != 0);
            }
            finally
            {
                // The file is closed before the checksum is computed below, and the FTP response
                // is released whether or not the copy threw.
                clsFileStream.Close();
                clsFileStream.Dispose();
                clsFtp.Dispose();
            }
            // チェックサムが一致しないファイルは残さない
            if (FileStat.GetCheckSum(strPathLocalFile) != m_LstrCommandParts[(int)SP_DLFILE.CHECK_SUM])
            {
                // A file whose checksum differs from the list is deleted, and the listed timestamp
                // is not applied.
                LOG_ERR("DLFILE CheckSum NG:" + strPathLocalFile);
                System.IO.File.Delete(strPathLocalFile);
                return false;
            }
            DoAction_DownLoadFile_StatUpdate();
            LOG_INFO("DLFILE Create OK");
            return true;
        }
        private bool IsInsideAppPath(string strPath)
        {
            char[] chSeps = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Both paths get exactly one trailing separator, so a sibling such as C:\AppOld is not
            // taken as inside C:\App; an empty application path falls back to the current
            // directory.
            string strBase = Path.GetFullPath(string.IsNullOrEmpty(CommonConst.m_strAppPath) ? "." : CommonConst.m_strAppPath).TrimEnd(chSeps) + Path.DirectorySeparatorChar;
            string strFull = Path.GetFullPath(strPath).TrimEnd(chSeps) + Path.DirectorySeparatorChar;
            // Example: with base C:\App\, the path C:\App\..\x resolves to C:\x\, which does not
            // start with the base, so the result is false; the comparison ignores letter case.
            return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
        }
        private bool DoAction_DownLoadFile_StatUpdate()
        {
            string strPathLocalFile = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
            if (System.IO.File.Exists(strPathLocalFile) == false)
            {
                LOG_INFO("DLFILE File None NG");
                return false;
            }
            // アクセス日時をテキストファイルの情報に書き換える 
            DateTime clsAccessTime = DateTime.Parse(m_LstrCommandParts[(int)SP_DLFILE.FILE_ACCESS_DATE]);
            // DateTime.Parse uses the current culture and throws on a timestamp it cannot read;
            // the parsed value becomes the file's last write time.
            System.IO.File.SetLastWriteTime(strPathLocalFile, clsAccessTime);
            return true;
        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // ここにクラスのファイナライズ処理を記述します
            if (disposing == true)
            {
                // Disposing the HTTP helper also releases the response and reader it holds.
                if (m_clsHttp != null)
                {
                    m_clsHttp.Dispose();
                    m_clsHttp = null;
                }
            }
        }
        #endregion

        #region 特殊操作
        public TYPE_UPDATE_MODE getUpdateMode()
        {
            TYPE_UPDATE_MODE enumUpdateMode = TYPE_UPDATE_MODE.DEFAULT;
            // The marker is checked on every call, so creating or removing the file changes the
            // mode without a restart.
            if (System.IO.File.Exists(CommonConst.m_strAppPath + DEF_UPDATE_JRAVAN_FILE))
            {
                LOG_INFO("UpdateMode:JRA-VAN");
                enumUpdateMode = TYPE_UPDATE_MODE.JRA_VAN;
            }
            else
            {
                LOG_INFO("UpdateMode:Default");
            }
            return enumUpdateMode;
        }
        #endregion
    }
}
