/*
 * Downloads one file over FTP in two steps. DoAccess sends the request and, when the server opens
 * a data connection, keeps the response stream. The caller then calls GetFileData in a loop, 1024
 * bytes at a time, until it returns 0. The response, its stream and the caller's file stream are
 * held in fields so that Dispose can release them together.
 */
using cyrania.Cls.Common;
using Start.Cls.Base;
using System;
using System.IO;
using System.Net;
using System.Text;
using static cyrania.Cls.Common.clsWriteLog;

namespace cyrania.Cls.Net
{
    class FtpCom : BaseClassCustom , IDisposable
    {
        #region FTPアクセス固定値
            private FtpWebResponse m_clsFtpRes;
            private Stream m_clsStream;
            private FileStream m_clsFileStream;
            private clsWriteLog m_clsLog;
        #endregion

        #region コンストラクタ
        public FtpCom(ref clsWriteLog clsLog)
        {
            // Stores the logger in this class's own field, which hides the inherited field of the
            // same name.
            m_clsLog = clsLog;
        }
        public FtpCom()
        {
        }
        #endregion
        #region FTPアクセス制御
        public FtpStatusCode DoAccess(string strURL,string strUser,string strPass)
        {
            FtpWebRequest clsFtpReq = (FtpWebRequest)WebRequest.Create(strURL);
            clsFtpReq.Credentials = new NetworkCredential(strUser, strPass);
            // Passive mode makes the client open the data connection to the server.
            clsFtpReq.UsePassive = true;
            try
            {
                if (m_clsFtpRes != null)
                {
                    m_clsFtpRes.Dispose();
                    m_clsFtpRes = null;
                }
                // Any earlier response was disposed and set to null above, so if this call throws,
                // the field stays null unless the catch assigns one.
                m_clsFtpRes = (FtpWebResponse)clsFtpReq.GetResponse();
                LOG_INFO("FTP PARAM: URL：" + m_clsFtpRes.ResponseUri.ToString());
                LOG_INFO("FTP PARAM: StatusCode：" + m_clsFtpRes.StatusCode.ToString());
                LOG_INFO("FTP PARAM: StatusDescription：" + m_clsFtpRes.StatusDescription);

                if (m_clsFtpRes.StatusCode == FtpStatusCode.OpeningData)
                {
                    GetSetDataFirst(ref m_clsFtpRes);
                }
            }
            catch (WebException WeEx)
            {
                //when FtpWebResponse excute.
                if (WeEx.Status == WebExceptionStatus.ProtocolError)
                {
                    // A protocol error still carries the server's reply, so its status is logged
                    // and returned instead of Undefined.
                    m_clsFtpRes = (FtpWebResponse)WeEx.Response;
                    LOG_INFO("FTP PARAM: URL：" + m_clsFtpRes.ResponseUri.ToString());
                    LOG_INFO("FTP PARAM: StatusCode：" + m_clsFtpRes.StatusCode.ToString());
                    LOG_INFO("FTP PARAM: StatusDescription：" + m_clsFtpRes.StatusDescription);
                }
                else
                {
                    LOG_ERR("Ftp ProtocolError EX MESSAGE：" + WeEx.Message);
                }
            }
            // Example: a name-resolution failure leaves the response null and gives
            // FtpStatusCode.Undefined, while a missing remote file gives the server's own error
            // status.
            return (m_clsFtpRes != null ? m_clsFtpRes.StatusCode : FtpStatusCode.Undefined);
        }
        public void GetSetDataFirst(ref FtpWebResponse clsRes)
        {
            m_clsStream = clsRes.GetResponseStream ();
        }
        public int GetFileData(ref FileStream clsFileStream)
        {
            byte[] buffer = new byte[1024];
            // Keeping the file stream lets Dispose close it together with the response stream.
            m_clsFileStream = clsFileStream;
            // Requires DoAccess to have returned OpeningData; otherwise the stream field is null.
            int readSize = m_clsStream.Read(buffer, 0, buffer.Length);
            if (readSize != 0)
            {
                clsFileStream.Write(buffer, 0, readSize);
            }
            return readSize;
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
            if (m_clsFtpRes != null)
            {
                m_clsFtpRes.Dispose();
                m_clsFtpRes = null;
            }
            if (m_clsFileStream != null)
            {
                m_clsFileStream.Dispose();
                m_clsFileStream = null;
                m_clsStream.Dispose ();
                m_clsStream = null;
            }
        }
        #endregion
    }
}
