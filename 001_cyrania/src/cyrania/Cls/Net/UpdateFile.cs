/*
 * Reads an update list over HTTP and brings local files in line with it. Each line of the list is
 * a comma-separated command. DoAnalyze reads one line and decides what it needs; DoAction carries
 * that out, either storing the total count or downloading a file over FTP into the application
 * folder, checking its MD5 and setting its write time. m_LstrCommandParts and m_enumCommand carry
 * state from DoAnalyze to DoAction. UpUpdateFile supplies the list location, picking one of two
 * server folders depending on whether a marker file exists.
 */
using System;
using Update.Cls.Base;
using cyrania.Cls.Common;
using cyrania.Cls.Net;
using System.IO;
using cyrania.Cls.File;
using System.Collections.Generic;
using System.Net;

namespace cyrania.Cls.Net
{
    public class UpdateFile : BaseClassCustom, System.IDisposable
    {
        /// <summary>
        /// Marker file name. When this file exists under the application path, getUpdateMode
        /// returns JRA_VAN.
        /// </summary>
        private const string DEF_UPDATE_JRAVAN_FILE = "/lanmerioNORMETRO_JRAVAN_update.txt";
        /// <summary>分析種別</summary>
        public enum TYPE_COMMAND : int
        {
            /// <summary>コマンド件数</summary>
            CMDCNT = 0,
            /// <summary>フォルダ作成</summary>
            MKDIR = 1,
            /// <summary>ファイルダウンロード</summary>
            DLFILE = 2,
            /// <summary>不明</summary>
            UNKNOWN = 100,
            /// <summary>再ダウンロード不要</summary>
            NONDLFILE = 101,
            /// <summary>終了</summary>
            END = 200,
        }
        /// <summary>
        /// Field positions in a CMDCNT line: in "CMDCNT,42" the type is at 0 and the total, 42, is
        /// at 1.
        /// </summary>
        public enum SP_DATACOUNT : int
        {
            /// <summary>タイプ</summary>
            TYPE = 0,
            /// <summary>トータルカウント</summary>
            TOTALCNT = 1,
        }
        public enum SP_DLFILE : int
        {
            /// <summary>タイプ</summary>
            TYPE = 0,
            /// <summary>FTPのパス</summary>
            FTP_PATH = 1,
            /// <summary>保存するローカルのパス</summary>
            LOCAL_PATH = 2,
            /// <summary>実行ファイル名</summary>
            EXE_FILENAME = 3,
            /// <summary>実行ファイルのバイナリサイズ</summary>
            EXE_FILESIZE = 4,
            /// <summary>ファイルアクセス日</summary>
            FILE_ACCESS_DATE = 5,
            /// <summary>サムチェック</summary>
            CHECK_SUM = 6,
        }
        public enum TYPE_UPDATE_MODE: int
        {
            /// <summary>通常版</summary>
            DEFAULT = 0,
            /// <summary>JRA-VAN機能あり</summary>
            JRA_VAN,
        }

        /// <summary>
        /// Http接続オブジェクト
        /// </summary>
        private HttpCom m_clsHttp;
        /// <summary>
        /// ログ
        /// </summary>
        private clsWriteLog m_clsWriteLog;
        /// <summary>更新処理リストから解析した内容</summary>
        private List<string>
            m_LstrCommandParts;
        /// <summary>更新リストの総件数</summary>
        private int m_intTotalCommand;
        /// <summary>表記用執行中コマンドの文字列</summary>
        private string m_strCommandString = "";
        /// <summary>結果に応じた実行するコマンド</summary>
        private TYPE_COMMAND m_enumCommand;
        /// <summary>アップデートモード</summary>
        private TYPE_UPDATE_MODE m_enumUpdateMode;

        /// <summary>
        /// Set only when a CMDCNT line is acted on; it stays 0 until then.
        /// </summary>
        public int PT_TotalCommand
        {
            get { return m_intTotalCommand; }
        }
        /// <summary>
        /// Display text for the current command: the file name for FILE, a fixed preparing message
        /// for CMDCNT, and empty for anything else.
        /// </summary>
        public string PT_CommandString
        {
            get { return m_strCommandString; }
        }
        /// <summary>
        /// Both paths are empty in this class, so a subclass has to override getUpdateListPath
        /// before GetUpdateListFromWeb can reach a server.
        /// </summary>
        public virtual string getFtpPath()
        {
            return "";
        }
        public virtual string getUpdateListPath()
        {
            return "";
        }

        public UpdateFile()
        {
            // HTTPクラス生成
            m_clsHttp = new HttpCom();

            m_LstrCommandParts = new List<string>();
        }
        /// <param name="clsWriteLog"></param>
        public UpdateFile(clsWriteLog clsWriteLog)
        {
            m_clsWriteLog = clsWriteLog;

            // HTTPクラス生成
            m_clsHttp = new HttpCom(ref m_clsWriteLog);

            m_LstrCommandParts = new List<string>();
        }


        public bool GetUpdateListFromWeb()
        {
            // 内部変数のリセット
            m_LstrCommandParts.Clear();
            // HTTPアクセス:Cyrania更新リスト
            if(m_clsHttp.DoAccess(getUpdateListPath(), "", "") != HttpStatusCode.OK)
            {
                LOG_ERR("DoAccess NG");
                return false;
            }

            // データ解析
            DoAnalyze();
            // アクション処理
            DoAction();


            // Only the first line of the list is analysed and acted on here. Each further
            // DoAnalyze and DoAction pair on this instance handles the next line, because the
            // HttpCom reader keeps its position, until DoAnalyze returns END.
            return true;
        }

        public TYPE_COMMAND DoAnalyze(bool _blnIsForceUpdate = false)
        {
            string strReadLine = "";

            // 1行データ取得
            if (m_clsHttp.GetDataLine(out strReadLine) == 0)
            {
                // データをすべて取得した場合は通信終了
                return (TYPE_COMMAND.END);
            }

            // 解析した内容を記録
            m_LstrCommandParts.Clear();
            // Split keeps empty fields, so "FILE,,\bin\,a.dll" still puts a.dll at index 3.
            m_LstrCommandParts.AddRange(strReadLine.Split(','));

            // The type is matched case-sensitively. Any other text becomes UNKNOWN, which DoAction
            // ignores.
            switch (m_LstrCommandParts[(int)SP_DATACOUNT.TYPE])
            {
                case "CMDCNT":
                    m_strCommandString = "アップデート準備中";
                    m_enumCommand = TYPE_COMMAND.CMDCNT;
                    break;
                case "FILE":
                    m_strCommandString = m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
                    // The file check returns DLFILE or NONDLFILE; NONDLFILE makes DoAction do
                    // nothing for this line.
                    m_enumCommand = DoAnalyze_DownLoadFile(_blnIsForceUpdate);
                    break;
                default:
                    m_strCommandString = "";
                    m_enumCommand = TYPE_COMMAND.UNKNOWN;
                    break;
            }

            return (m_enumCommand);
        }

        public bool DoAction()
        {
            // Only CMDCNT and DLFILE do work; every other value falls through. The result is true
            // in every case, including a failed download.
            switch (m_enumCommand)
            {
                case TYPE_COMMAND.CMDCNT:
                    DoAction_TotalCount();
                    break;
                case TYPE_COMMAND.DLFILE:
                    DoAction_DownLoadFile();
                    break;

            }

            return (true);
        }

        /// <summary>
        /// ダウンロードファイルの解析
        /// ダウンロードファイルが存在しない場合はアクションに移行
        /// 不整合箇所があった場合はアクションに移行
        /// </summary>
        public TYPE_COMMAND DoAnalyze_DownLoadFile(bool _blnIsForceUpdate)
        {
            // 強制ダウンロードフラグが有効の場合は無条件でダウンロード
            if (_blnIsForceUpdate == true)
            {
                return (TYPE_COMMAND.DLFILE);
            }

            // ファイルの存在チェック
            // ファイルが存在しない場合は無条件でダウンロード
            string strFilePath = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
            // The local path is the application path followed by the listed folder and file name.
            // App path C:\App, folder \bin\ and file a.dll give C:\App\bin\a.dll, so listed
            // folders carry their own separators.
            if (System.IO.File.Exists(strFilePath) == false)
            {
                LOG_INFO("DLFILE FILE NON:" + strFilePath);
                return (TYPE_COMMAND.DLFILE);
            }

            // チェックサムチェック
            string strChkSum = m_LstrCommandParts[(int)SP_DLFILE.CHECK_SUM];
            // Only presence and MD5 decide. An unreadable local file yields an empty checksum and
            // is therefore downloaded again.
            string strMyChkSum = FileStat.GetCheckSum(strFilePath);
            if (strChkSum != strMyChkSum)
            {
                LOG_INFO("DLFILE Inconsistent CheckSum :" + strFilePath);
                return (TYPE_COMMAND.DLFILE);
            }

            LOG_INFO("DLFILE DownLoad Skip :" + strFilePath);
            return (TYPE_COMMAND.NONDLFILE);
        }

        /// <summary>
        /// ○トータルカウント
        /// </summary>
        private bool DoAction_TotalCount()
        {
            // 総件数の取得
            m_intTotalCommand = int.Parse(m_LstrCommandParts[(int)SP_DATACOUNT.TOTALCNT]);

            // int.Parse above throws FormatException for a non-numeric count. Nothing in this
            // class catches it, so it reaches the caller of DoAction.
            return (true);
        }

        /// <summary>
        /// ○ダウンロードコマンド
        /// </summary>
        private bool DoAction_DownLoadFile()
        {
            // A fresh FtpCom is used for each file and is disposed on each exit path below.
            FtpCom clsFtp = new FtpCom();

            // FTPアクセス(データ転送開始で成功)
            if (clsFtp.DoAccess(m_LstrCommandParts[(int)SP_DLFILE.FTP_PATH]
                            , CommonConst.FTP_USER
                            , CommonConst.FTP_PASS	) != FtpStatusCode.OpeningData)
            {
                // The FTP reply must be OpeningData, meaning the data transfer has started. Any
                // other status, including an error reply, abandons this file before anything is
                // written.
                LOG_ERR("DLFILE Access NG");
                clsFtp.Dispose();
                return (false);
            }

            // 作成パスの作成
            string strLocalFilePath = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH];
            // The target is checked before any folder is created. An entry such as ..\x.dll that
            // resolves outside the application folder creates nothing and is refused.
            if (IsUnderAppPath(strLocalFilePath + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME]) == false)
            {
                LOG_ERR("DLFILE Path NG:" + strLocalFilePath + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME]);
                clsFtp.Dispose();
                return (false);
            }
            // CreateDirectory creates every missing parent folder and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(strLocalFilePath);

            // ファイルの作成
            strLocalFilePath = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
            LOG_INFO("DLFILE Create OK:" + strLocalFilePath);

            int intCntRead;
            // FileMode.Create truncates an existing file, so the old copy is gone as soon as the
            // download starts.
            FileStream clsFileStream = new FileStream( strLocalFilePath, System.IO.FileMode.Create);

            // ヌチェック
            if( clsFileStream == null)
            {
                return (false);
            }

            // ダウンロードファイルの取得
            try
            {
                // Each pass copies up to 1024 bytes. The loop ends when GetFileData returns 0 at
                // the end of the data.
                do
                {
                    intCntRead = clsFtp.GetFileData(ref clsFileStream);

                }
                while (intCntRead != 0);
            }
            finally
            {
                // 後処理
                clsFileStream.Close();
                // The file is closed in finally even if the transfer throws. It must be closed
                // before the checksum below reads it back.
                clsFileStream.Dispose();
                clsFtp.Dispose();
            }

            // チェックサムが一致しないファイルは残さない
            if (FileStat.GetCheckSum(strLocalFilePath) != m_LstrCommandParts[(int)SP_DLFILE.CHECK_SUM])
            {
                // A download that does not match is deleted, so the next run finds no file and
                // downloads it again.
                LOG_ERR("DLFILE CheckSum NG:" + strLocalFilePath);
                System.IO.File.Delete(strLocalFilePath);
                return (false);
            }

            // ステータス更新処理
            DoAction_DownLoadFile_StatUpdate();

            // The write time from the list is applied only after the checksum has matched.
            LOG_INFO("DLFILE Create OK");

            return (true);
        }

        /// <summary>
        /// ファイルのステータス更新
        /// </summary>
        private bool DoAction_DownLoadFile_StatUpdate()
        {
            string strLocalFilePath = CommonConst.m_strAppPath + m_LstrCommandParts[(int)SP_DLFILE.LOCAL_PATH] + m_LstrCommandParts[(int)SP_DLFILE.EXE_FILENAME];
            if (IsUnderAppPath(strLocalFilePath) == false)
            {
                LOG_ERR("DLFILE Path NG:" + strLocalFilePath);
                return (false);
            }
            if (System.IO.File.Exists(strLocalFilePath) == false)
            {
                LOG_INFO("DLFILE File None NG");
                return (false);
            }
            // DateTime.Parse uses the current culture and throws FormatException on a field it
            // cannot read; nothing here catches it.
            DateTime clsDate = DateTime.Parse( m_LstrCommandParts[(int)SP_DLFILE.FILE_ACCESS_DATE]);
            System.IO.File.SetLastWriteTime(strLocalFilePath, clsDate);
            return (true);
        }

        /// <summary>
        /// 指定パスがアプリケーションフォルダ配下にあるかを判定
        /// </summary>
        private static bool IsUnderAppPath(string strPath)
        {
            try
            {
                // Worked case with app path C:\App, which gives base C:\App\. C:\App\bin\a.dll
                // starts with the base and passes. C:\App\..\x.dll resolves to C:\x.dll and fails.
                // C:\AppOther\a.dll fails because the base ends with a separator.
                string strBase = Path.GetFullPath(CommonConst.m_strAppPath + Path.DirectorySeparatorChar);
                if (!strBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    strBase += Path.DirectorySeparatorChar;
                }
                string strFull = Path.GetFullPath(strPath);
                // Case is ignored, matching how Windows compares file names.
                return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath rejects, such as ones with invalid characters, count as
                // outside.
                return (false);
            }
        }

        #region IDisposable Support
        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 破棄メソッド
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the HttpCom also releases any open response and reader from the update
                // list.
                if (m_clsHttp != null)
                {
                    m_clsHttp.Dispose();
                    m_clsHttp = null;
                }

            }


        }
        #endregion

        public TYPE_UPDATE_MODE getUpdateMode()
        {
            TYPE_UPDATE_MODE enumRet = TYPE_UPDATE_MODE.DEFAULT;

            // The marker is checked on every call, and each call writes a log line.
            string strUpdFilePath = CommonConst.m_strAppPath + DEF_UPDATE_JRAVAN_FILE;
            if (System.IO.File.Exists(strUpdFilePath))
            {
                LOG_INFO("UpdateMode:JRA-VAN");
                enumRet = TYPE_UPDATE_MODE.JRA_VAN;
            }
            else
            {
                LOG_INFO("UpdateMode:Default");

            }

            return (enumRet);
        }

    }

    /// <summary>
    /// 通常バージョン用
    /// </summary>
    public class UpUpdateFile : UpdateFile
    {
        /// <summary>
        /// Only getUpdateListPath uses this folder; FILE lines carry their own FTP URLs.
        /// </summary>
        public override string getFtpPath()
        {
            string strRet = "http://downloads.example/cyrania/update/update/";

            if(getUpdateMode() == UpdateFile.TYPE_UPDATE_MODE.JRA_VAN)
            {
                strRet = "http://downloads.example/cyrania_jravan/update/update/";
            }

            return (strRet);

        }
        public override string getUpdateListPath()
        {
            // The file name is appended directly, so the folder returned above must end with a
            // slash.
            return (getFtpPath() + "UpdateListUpdate.dat");
        }

        public bool GetUpdateListFile()
        {
            return (GetUpdateListFromWeb());
        }
    }

}
