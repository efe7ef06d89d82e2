/*
 * Downloads one file over FTP in steps. DoAccess sends the request in passive mode and, when the
 * server answers OpeningData, keeps the response stream. The caller then calls GetFileData
 * repeatedly, each call copying up to 1024 bytes into the caller's FileStream, until it returns 0.
 * Dispose releases the response and, once a FileStream has been handed in, that stream and the
 * response stream.
 */
using Update.Cls.Base;
using cyrania.Cls.Common;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Text;

namespace cyrania.Cls.Net
{
    class FtpCom : BaseClassCustom, System.IDisposable
    {
        private FtpWebResponse m_clsFtpRes;
        private System.IO.Stream m_clsStream;
        private System.IO.FileStream m_clsFileStream;
        private cyrania.Cls.Common.clsWriteLog m_clsLog;

        /// <param name="clsLog"></param>
        public FtpCom(ref cyrania.Cls.Common.clsWriteLog clsLog)
        {
            m_clsLog = clsLog;
        }

        public FtpCom()
        {
        }

        /// <summary>
        /// FTPにアクセス
        /// </summary>
        /// <param name="strURL">URL文字列</param>
        /// <param name="strUser">未設定の場合""を設定</param>
        /// <param name="strPass">未設定の場合""を設定</param>
        public FtpStatusCode DoAccess(string strURL, string strUser, string strPass)
        {
            FtpWebRequest clsFtpReq = (FtpWebRequest)WebRequest.Create(strURL);
            clsFtpReq.Credentials = new NetworkCredential(strUser, strPass);
            clsFtpReq.UsePassive = true;

            try
            {
                // サーバへアクセス
                if (m_clsFtpRes != null)
                {
                    // The earlier response is released first, so one instance can be reused for
                    // another URL.
                    m_clsFtpRes.Dispose();
                    m_clsFtpRes = null;
                }
                // The request keeps FtpWebRequest's default download method. Only an OpeningData
                // reply leads to the stream being kept, so any other success status leaves no
                // stream to read.
                m_clsFtpRes = (FtpWebResponse)clsFtpReq.GetResponse();
                LOG_INFO("FTP PARAM: URL：" + m_clsFtpRes.ResponseUri.ToString());
                LOG_INFO("FTP PARAM: StatusCode：" + m_clsFtpRes.StatusCode.ToString());
                LOG_INFO("FTP PARAM: StatusDescription：" + m_clsFtpRes.StatusDescription);

                // サーバの状態をチェック
                // OpeningDataの場合はデータを取得する
                if (m_clsFtpRes.StatusCode == FtpStatusCode.OpeningData)
                {
                    // データ取得を行う
                    GetSetDataFirst(ref m_clsFtpRes);
                }
            }
            catch (WebException WeEx)
            {
                // A ProtocolError carries the server's reply, for example 550 for a missing file.
                // That status becomes the return value.
                if (WeEx.Status == WebExceptionStatus.ProtocolError)
                {
                    // 5xx系のエラーはWebResExceptionにレスポンスを
                    // 格納しているので、それを取得できる
                    m_clsFtpRes = (FtpWebResponse)WeEx.Response;
                    LOG_INFO("FTP PARAM: URL：" + m_clsFtpRes.ResponseUri.ToString());
                    LOG_INFO("FTP PARAM: StatusCode：" + m_clsFtpRes.StatusCode.ToString());
                    LOG_INFO("FTP PARAM: StatusDescription：" + m_clsFtpRes.StatusDescription);
                }
                else
                {
                    // Other failures, such as name or connection errors, leave m_clsFtpRes null
                    // because it was cleared above, so the method returns Undefined.
                    LOG_ERR("Ftp ProtocolError EX MESSAGE：" + WeEx.Message);
                }
            }


            return (m_clsFtpRes != null ? m_clsFtpRes.StatusCode : FtpStatusCode.Undefined);
        }

        /// <summary>
        /// サーバからのレスポンスを格納したオブジェクトから
        /// ストリームを取得する
        /// </summary>
        /// <param name="clsRes"></param>
        public void GetSetDataFirst (ref FtpWebResponse clsRes)
        {
            // ストリームを取得する
            m_clsStream = clsRes.GetResponseStream();
        }

        /// <summary>
        /// ストリームからバイト型配列へデータを格納し、
        /// その後FileStreamへ格納し直す
        /// </summary>
        /// <param name="clsFileStream"></param>
        public int GetFileData (ref FileStream clsFileStream)
        {
            // データ格納用バッファ
            byte[] bytes = new byte[1024];
            // The stream is remembered so that Dispose closes it.
            m_clsFileStream = clsFileStream;


            // データ数が0になるまでループ
            int RetInt = m_clsStream.Read(bytes, 0, bytes.Length);
            // Read returns 0 only at the end of the data, so 0 is the caller's signal to stop. A
            // short positive count still means more may follow.
            if (RetInt != 0)
            {
                // ファイルへ書き込み
                clsFileStream.Write(bytes, 0, RetInt);
            }
            // データ数を返す
            return RetInt;
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        ///  独自のDispose処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (m_clsFtpRes != null)
            {
                m_clsFtpRes.Dispose();
                m_clsFtpRes = null;
            }
            // The response stream is disposed only inside this branch, which means only after
            // GetFileData has been called at least once.
            if (m_clsFileStream != null)
            {
                m_clsFileStream.Dispose();
                m_clsFileStream = null;
                m_clsStream.Dispose();
                m_clsStream = null;
            }
        }
    }
}
