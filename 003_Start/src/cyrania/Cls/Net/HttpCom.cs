/*
 * Performs one HTTP request and lets the caller read the body as text, either whole or line by
 * line. DoAccess sends the request and, on a 200 reply, opens a Shift_JIS reader over the response
 * stream through GetSetDataFirst. GetData and GetDataLine then read from that reader. The
 * response, stream and reader stay in fields until the next DoAccess or Dispose releases them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using cyrania.Cls.Common;
using static cyrania.Cls.Common.clsWriteLog;

using Start.Cls.Base;

namespace cyrania.Cls.Net
{
    public class HttpCom : BaseClassCustom, IDisposable
    {
        #region HttpCom用固定値
        private StreamReader m_clsStreamReader;
        private Stream m_clsSt;
        private clsWriteLog m_clsLog;
        private HttpWebResponse m_clsHttpRes;
        #endregion

        /// <summary>
        /// コンストラク
        /// </summary>
        public HttpCom(ref clsWriteLog clsLog)
        {
            m_clsLog = clsLog;
        }
        public HttpCom()
        {
        }

        /// <summary>
        /// Http通信アクセスの開始
        /// </summary>
        /// <param name="strURL">URLパス</param>
        /// <param name="strUser">ユーザ名</param>
        /// <param name="strPass">パスワード</param>
        /// <returns>Http通信制御ステイタス</returns>
        public HttpStatusCode DoAccess(string strURL, string strUser = "", string strPass = "")
        {
            HttpWebRequest clsHttpReq = (HttpWebRequest)WebRequest.Create(strURL);
            // With the default empty user and password, a credential object is still attached.
            clsHttpReq.Credentials = new NetworkCredential(strUser, strPass);

            try
            {
                // Releases the previous request's response, so the object holds at most one
                // response at a time.
                if (m_clsHttpRes != null)
                {
                    m_clsHttpRes.Dispose();
                    m_clsHttpRes = null;
                }
                m_clsHttpRes = (HttpWebResponse)clsHttpReq.GetResponse();
                LOG_INFO("HTTP PARAM: URL：" + m_clsHttpRes.ResponseUri.ToString());
                LOG_INFO("HTTP PARAM: StatusCode：" + m_clsHttpRes.StatusCode.ToString());
                LOG_INFO("HTTP PARAM: StatusDescription：" + m_clsHttpRes.StatusDescription);
                if (m_clsHttpRes.StatusCode == HttpStatusCode.OK)
                {
                    LOG_INFO("HTTP ACCESS OK");
                    // Only a 200 reply opens a new reader; with any other status the reader fields
                    // are left as they were.
                    GetSetDataFirst(ref m_clsHttpRes);
                }
                return m_clsHttpRes.StatusCode;
            }
            catch (WebException clsEx)
            {
                if (clsEx.Status == WebExceptionStatus.ProtocolError)
                {
                    // A protocol error, such as 404, still carries the server's reply, so its real
                    // status code is returned.
                    m_clsHttpRes = (HttpWebResponse)clsEx.Response;
                    LOG_INFO("HTTP PARAM: URL：" + m_clsHttpRes.ResponseUri.ToString());
                    LOG_INFO("HTTP PARAM: StatusCode：" + m_clsHttpRes.StatusCode.ToString());
                    LOG_INFO("HTTP PARAM: StatusDescription：" + m_clsHttpRes.StatusDescription);
                    return m_clsHttpRes.StatusCode;
                }
                LOG_ERR("Http EX MESSAGE：" + clsEx.Message);
                // Failures without a reply, such as a timeout or a refused connection, are
                // reported as InternalServerError, which a caller comparing with OK treats as
                // failure.
                return HttpStatusCode.InternalServerError;
            }
        }
        public void GetSetDataFirst(ref HttpWebResponse clsRes)
        {
            // Opening a new reader first closes the reader and stream from an earlier response.
            if (m_clsStreamReader != null)
            {
                m_clsStreamReader.Dispose();
                m_clsStreamReader = null;
                m_clsSt.Dispose();
                m_clsSt = null;
            }
            // The body is decoded as Shift_JIS regardless of the charset the server declares.
            Encoding clsEnc = Encoding.GetEncoding("Shift_JIS");
            m_clsSt = clsRes.GetResponseStream();
            m_clsStreamReader = new StreamReader(m_clsSt, clsEnc);
        }
        public int GetData(out string strHttpResData)
        {
            strHttpResData = m_clsStreamReader.ReadToEnd();
            // Always returns 1, even for an empty body.
            return 1;
        }
        public int GetDataLine(out string strHttpResData)
        {
            // Returns 0 with an empty string once the reader has no more data, and otherwise 1
            // with the next line; a blank line in the middle gives 1 with an empty string.
            if (m_clsStreamReader.EndOfStream == true)
            {
                strHttpResData = "";
                return 0;
            }
            strHttpResData = m_clsStreamReader.ReadLine();
            return 1;
        }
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
                if (m_clsHttpRes != null)
                {
                    m_clsHttpRes.Dispose();
                    m_clsHttpRes = null;
                }
                if (m_clsStreamReader != null)
                {
                    m_clsStreamReader.Dispose();
                    m_clsStreamReader = null;
                    m_clsSt.Dispose();
                    m_clsSt = null;
                }
            }
        }
        #endregion
    }
}
