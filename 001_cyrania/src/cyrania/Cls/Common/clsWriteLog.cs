/*
 * Writes timestamped, comma-separated log lines through the process-wide System.Diagnostics.Trace.
 * OpenFile points the default trace listener registered in Trace.Listeners at a file named for the
 * day. Each WriteLog method builds one line from a level tag, the caller's class name and the
 * calling method taken from the stack, then appends key#value pairs. The listener is the one held
 * in Trace.Listeners, not a private copy, so after OpenFile every Trace.WriteLine in the process
 * goes to that file. Dispose flushes and releases the listener.
 */
using System.Diagnostics;
using System.Reflection;
using System;

namespace cyrania.Cls.Common
{
    /// <summary>
    /// The listener is held from OpenFile until Dispose. m_objSync serialises building and writing
    /// the message in WriteLogOpe, WriteLogInfo and WriteLogDbg.
    /// </summary>
    public class clsWriteLog : System.IDisposable
    {
        /// <summary>
        /// トレースリスナー
        /// </summary>
        private DefaultTraceListener m_clsTraceListener;
        /// <summary>
        /// スレッドデッドロック対策
        /// </summary>
        private object m_objSync = new object();
        /// <summary>
        /// パラメータ
        /// WriteLogで利用するパラメータを詰めたクラス
        /// </summary>
        public struct PARAMETER
        {
            /// <summary>
            /// Each pair is written as |key#value after the comment. With the default value, new
            /// PARAMETER("id") gives "|id#".
            /// </summary>
            public string strKey;
            public string strValue;
            public PARAMETER(string _strKey, string _strValue = "")
            {
                strKey = _strKey;
                strValue = _strValue;
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public clsWriteLog()
        {
            m_clsTraceListener = null;
        }
        /// <summary>
        /// 書き込みログオープン
        /// </summary>
        /// <param name="inFilePath">ファイルパス</param>
        public bool OpenFile(string inFilePath)
        {
            // A second OpenFile first disposes the listener it took last time, then fetches the
            // Default entry again.
            if (m_clsTraceListener != null)
            {
                m_clsTraceListener.Dispose();
                m_clsTraceListener = null;
            }
            // トレース系の初期化
            m_clsTraceListener = (DefaultTraceListener)Trace.Listeners["Default"];
            // The date is taken once, here. The listener keeps this file name until OpenFile runs
            // again, so a process that stays up past midnight keeps writing to the file of the day
            // it opened.
            string strDateTime = DateTime.Now.ToString("yyyyMMdd");
            // GetCommandLineArgs()[0] is the program path, and GetFileName keeps the extension.
            // For folder Logs and program app.exe the file is Logs\<yyyyMMdd>_app.exe.log.
            // inFilePath is joined with a backslash, so it should not end in one.
            string strProcName = System.IO.Path.GetFileName(System.Environment.GetCommandLineArgs()[0]);
            m_clsTraceListener.LogFileName = inFilePath + "\\" + strDateTime + "_" + strProcName + ".log";

            // Always returns true. A failure to get the listener surfaces as an exception from the
            // lines above, not as false.
            return true;
        }
        /// <summary>
        /// ログ書き込みメソッド(ERROR)
        /// </summary>
        /// <param name="objSender">呼び出し元クラスポインタ</param>
        /// <param name="strComment">コメント</param>
        /// <param name="_stParameter">格納パラメータ</param>
        public void WriteLogErr(object objSender, string strComment = "", params PARAMETER[] _stParameter)
        {
            //  2016-08-10 HH:mm:ss:ffff[DEG][PROCESSNAME] クラス名,メソッド名,コメント

            string strlogMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff")
                                        + ",[RES],[ERR]"
                                        + "," + objSender.GetType().Name
                                        + "," + GetInvokerMethod()
                                        + "," + strComment + ",";

            // Parameters are appended in call order. Comment "start" with ("id","5") and ("n","2")
            // ends the line with ",start,|id#5|n#2". With no parameters, the line ends in the
            // comma after the comment.
            foreach (PARAMETER st in _stParameter)
            {
                strlogMessage = strlogMessage + "|" + st.strKey + "#" + st.strValue;
            }

            // Trace.WriteLine sends the line to every listener in Trace.Listeners, not only the
            // file listener.
            Trace.WriteLine(strlogMessage);
        }
        /// <summary>
        /// ログ書き込みメソッド(OPERATION)
        /// </summary>
        /// <param name="objSender">呼び出し元クラスポインタ</param>
        /// <param name="strComment">コメント</param>
        /// <param name="_stParameter">格納パラメータ</param>
        public void WriteLogOpe(object objSender, string strComment = "", params PARAMETER[] _stParameter)
        {
            // The lock covers both building and writing, so concurrent callers of the locked
            // methods on this instance write one line at a time.
            lock (m_objSync)
            {
                //  2016-08-10 HH:mm:ss:ffff[DEG][PROCESSNAME] クラス名,メソッド名,コメント

                string strlogMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff")
                                            + ",[RES],[OPE]"
                                            + "," + objSender.GetType().Name
                                            + "," + GetInvokerMethod()
                                            + "," + strComment + ",";

                foreach (PARAMETER st in _stParameter)
                {
                    strlogMessage = strlogMessage + "|" + st.strKey + "#" + st.strValue;
                }

                Trace.WriteLine(strlogMessage);
            }
        }
        /// <summary>
        /// ログ書き込みメソッド(INFORMATION)
        /// </summary>
        /// <param name="objSender">呼び出し元クラスポインタ</param>
        /// <param name="strComment">コメント</param>
        /// <param name="_stParameter">格納パラメータ</param>
        public void WriteLogInfo(object objSender, string strComment = "", params PARAMETER[] _stParameter)
        {
            lock (m_objSync)
            {
                // 2016-08-10 HH:mm:ss:ffff[DEG][PROCESSNAME] クラス名,メソッド名,コメント

                string strlogMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff")
                                            + ",[RES],[INF]"
                                            + "," + objSender.GetType().Name
                                            + "," + GetInvokerMethod()
                                            + "," + strComment + ",";

                foreach (PARAMETER st in _stParameter)
                {
                    strlogMessage = strlogMessage + "|" + st.strKey + "#" + st.strValue;
                }

                Trace.WriteLine(strlogMessage);
            }
        }
        /// <summary>
        /// ログ書き込みメソッド(DEPUGING)
        /// </summary>
        /// <param name="objSender">呼び出し元クラスポインタ</param>
        /// <param name="strComment">コメント</param>
        /// <param name="_stParameter">格納パラメータ</param>
        [Conditional("DEBUG")]
        public void WriteLogDbg(object objSender, string strComment = "", params PARAMETER[] _stParameter)
        {
            // Because of the Conditional attribute, calls to this method are removed from callers
            // compiled without the DEBUG symbol. This line uses the [DEG],[INF] tag pair instead
            // of [RES].
            lock (m_objSync)
            {
                //  2016-08-10 HH:mm:ss:ffff[DEG][PROCESSNAME] クラス名,メソッド名,コメント

                string strlogMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff")
                                            + ",[DEG],[INF]"
                                            + "," + objSender.GetType().Name
                                            + "," + GetInvokerMethod()
                                            + "," + strComment + ",";

                foreach (PARAMETER st in _stParameter)
                {
                    strlogMessage = strlogMessage + "|" + st.strKey + "#" + st.strValue;
                }

                Trace.WriteLine(strlogMessage);
            }
        }
        /// <summary>
        /// ２個前の呼び出し方メソッドを取得します
        /// </summary>
        /// <returns>呼び出し元メソッド名</returns>
        private string GetInvokerMethod()
        {
            // Frame 0 is this method and frame 1 is the WriteLog method, so frame 2 is whoever
            // called WriteLog. Calling this from anywhere else would name the wrong method.
            return new StackFrame(2).GetMethod().Name;
        }
        #region "IDisposable Support"
        /// <summary>
        /// Disposeパターン
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Flush pushes buffered output to the log file before the listener is released. A
            // second Dispose finds null and does nothing.
            if (m_clsTraceListener != null)
            {
                m_clsTraceListener.Flush();
                m_clsTraceListener.Dispose();
                m_clsTraceListener = null;
            }
        }
        #endregion
    }
}
