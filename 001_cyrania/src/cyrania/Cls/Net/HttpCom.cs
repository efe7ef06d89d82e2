/*
 * Fetches a resource over HTTP and exposes its body as Shift_JIS text. DoAccess sends a GET and
 * keeps the response; on 200 OK it opens a StreamReader over the body. GetData then returns all
 * remaining text, and GetDataLine returns one line per call. One response and one reader are held
 * at a time, and the next DoAccess replaces them, so reading must finish before the next request.
 */
using Update.Cls.Base;
using cyrania.Cls.Common;
using System.IO;
using System.Net;
using System.Text;

namespace cyrania.Cls.Net
{
    public class HttpCom : BaseClassCustom, System.IDisposable
    {
        #region private member
        private StreamReader m_clsStreamReader;
        private System.IO.Stream m_clsSt;
        private cyrania.Cls.Common.clsWriteLog m_clsLog;
        private HttpWebResponse m_clsHttpRes;

        #endregion private member
        #region constructor
        public HttpCom(ref cyrania.Cls.Common.clsWriteLog clsLog)
        {
            m_clsLog = clsLog;
        }

        public HttpCom()
        {
        }
        #endregion constructor

        #region method
        /// <param name="strURL"></param>
        /// <param name="strUser"></param>
        /// <param name="strPass"></param>
        public HttpStatusCode DoAccess(string strURL, string strUser = "", string strPass = "")
        {
            HttpWebRequest clsHttpReq = (HttpWebRequest)WebRequest.Create(strURL);
            // Empty user and password are still attached. Credentials are only offered if the
            // server asks for authentication.
            clsHttpReq.Credentials = new NetworkCredential(strUser, strPass);

            try
            {
                // サーバへアクセス
                if (m_clsHttpRes != null)
                {
                    m_clsHttpRes.Dispose();
                    m_clsHttpRes = null;
                }
                m_clsHttpRes = (HttpWebResponse)clsHttpReq.GetResponse();
                LOG_INFO("HTTP PARAM: URL：" + m_clsHttpRes.ResponseUri.ToString());
                LOG_INFO("HTTP PARAM: StatusCode：" + m_clsHttpRes.StatusCode.ToString());
                LOG_INFO("HTTP PARAM: StatusDescription：" + m_clsHttpRes.StatusDescription);

                // サーバの状態をチェック
                // OKの場合はデータを取得する
                if (m_clsHttpRes.StatusCode == HttpStatusCode.OK)
                {
                    // Only 200 opens the reader. Any other success code returns that code with no
                    // reader for GetData or GetDataLine to use.
                    LOG_INFO("HTTP ACCESS OK");
                    // データ取得を行う
                    GetSetDataFirst(ref m_clsHttpRes);
                }


            }
            catch (WebException WeEx)
            {
                // HttpWebRequest throws for 4xx and 5xx replies. For those, the response inside
                // the exception is logged and its code returned (404 gives NotFound), without
                // opening a reader.
                if (WeEx.Status == WebExceptionStatus.ProtocolError)
                {
                    // 5xx系のエラーはWebResExceptionにレスポンスを
                    // 格納しているので、それを取得できる
                    m_clsHttpRes = (HttpWebResponse)WeEx.Response;

                    LOG_INFO("HTTP PARAM: URL：" + m_clsHttpRes.ResponseUri.ToString());
                    LOG_INFO("HTTP PARAM: StatusCode：" + m_clsHttpRes.StatusCode.ToString());
                    LOG_INFO("HTTP PARAM: StatusDescription：" + m_clsHttpRes.StatusDescription);
                    return m_clsHttpRes.StatusCode;

                }
                else
                {
                    LOG_ERR("Http EX MESSAGE：" + WeEx.Message);
                    // Failures with no response, such as a DNS error or a timeout, are reported as
                    // InternalServerError, so callers cannot tell them from a real 500.
                    return HttpStatusCode.InternalServerError;
                }
            }
            return m_clsHttpRes.StatusCode;
        }


        /// <summary>
        /// サーバからのレスポンスを格納したオブジェクトから
        /// ストリームを取得する
        /// </summary>
        /// <param name="clsRes"></param>
        public void GetSetDataFirst(ref HttpWebResponse clsRes)
        {
            // A reader from an earlier response is closed, together with its stream, before the
            // new one is opened.
            if (m_clsStreamReader != null)
            {
                m_clsStreamReader.Dispose(); m_clsStreamReader = null;
                m_clsSt.Dispose(); m_clsSt = null;
            }
            Encoding clsEnc = System.Text.Encoding.GetEncoding("Shift_JIS");
            m_clsSt = clsRes.GetResponseStream();
            m_clsStreamReader = new StreamReader(m_clsSt, clsEnc);
        }

        /// <summary>
        /// 全データを文字列で返す
        /// </summary>
        /// <param name="strHttpResData"></param>
        public int GetData(out string strHttpResData)
        {
            // Reads from the current position to the end, so lines already taken with GetDataLine
            // are not repeated. Returns 1 even for an empty body.
            strHttpResData = m_clsStreamReader.ReadToEnd();
            return 1;
        }
        /// <summary>
        /// 全データを1行文字列で返す
        /// </summary>
        /// <param name="strHttpResData"></param>
        public int GetDataLine(out string strHttpResData)
        {
            // Returns 0 with an empty string once the body is used up. UpdateFile.DoAnalyze treats
            // that as the end of the list.
            if (m_clsStreamReader.EndOfStream == true)
            {
                strHttpResData = "";
                return 0;
            }
            strHttpResData = m_clsStreamReader.ReadLine();

            return 1;
        }


        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The response is released first, then the reader and the stream under it.
            if (disposing)
            {
                if (m_clsHttpRes != null)
                {
                    m_clsHttpRes.Dispose();
                    m_clsHttpRes = null;
                }
                if (m_clsStreamReader != null)
                {
                    m_clsStreamReader.Dispose(); m_clsStreamReader = null;
                    m_clsSt.Dispose(); m_clsSt = null;
                }
            }
        }
        #endregion method
    }
}
