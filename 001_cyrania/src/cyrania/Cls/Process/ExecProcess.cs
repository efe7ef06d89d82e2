/*
 * Wraps one System.Diagnostics.Process, found as the current process, by id or by name, or holds
 * null when nothing matches. The query methods treat null as a process that is absent: its id is
 * 0, WaitExit returns at once, and CheckExit reports it as exited. Dispose releases the held
 * Process object once.
 */
using System;
using System.Diagnostics;

namespace cyrania.Cls.Process
{
    /// <summary>
    /// プロセッサに関するクラスです
    /// </summary>
    public class ExecProcess : System.IDisposable
    {

        /// <summary>
        /// プロセスオブジェクト
        /// </summary>
        private System.Diagnostics.Process m_clsProcess;
        /// <summary>
        /// 現在実行中のプロセスを取得
        /// </summary>
        public ExecProcess()
        {
            // GetCurrentProcess does not fail, so this constructor always holds a process.
            m_clsProcess = System.Diagnostics.Process.GetCurrentProcess();
        }
        /// <summary>
        /// プロセスIDを指定して実行中のプロセスを取得する
        /// </summary>
        /// <param name="_intProcessID"></param>
        public ExecProcess(int _intProcessID)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has that id. That case
                // leaves the wrapper empty instead of failing.
                m_clsProcess = System.Diagnostics.Process.GetProcessById(_intProcessID);
            }
            catch (ArgumentException)
            {
                m_clsProcess = null;
            }
        }
        /// <summary>
        /// プログラム名を指定して実行中のプロセスを取得する
        /// </summary>
        /// <param name="_strProcessName"></param>
        public ExecProcess(string _strProcessName)
        {
            // The name is given without the .exe extension. With several matches, the first entry
            // in the returned array is kept, in no defined order, and the others are disposed at
            // once.
            System.Diagnostics.Process[] arrProcess = System.Diagnostics.Process.GetProcessesByName(_strProcessName);
            // 実行中でなければnull、複数あれば先頭以外を破棄
            m_clsProcess = (arrProcess.Length > 0) ? arrProcess[0] : null;
            for (int i = 1; i < arrProcess.Length; i++)
            {
                arrProcess[i].Dispose();
            }
        }
        /// <summary>
        /// プロセスIDを取得する
        /// </summary>
        /// <returns></returns>
        public int GetProcessID()
        {
            if (m_clsProcess == null)
            {
                // 0 also means that no process is held.
                return (0);
            }
            return (m_clsProcess.Id);
        }
        /// <summary>
        /// プロセス終了待ち合わせ
        /// </summary>
        /// <param name="_intWaitTimeMsec"></param>
        public void WaitExit (int _intWaitTimeMsec)
        {
            if (m_clsProcess == null)
            {
                return;
            }
            // Waits at most the given number of milliseconds and returns either way; -1 waits
            // without limit. Call CheckExit afterwards to learn whether the process ended.
            m_clsProcess.WaitForExit(_intWaitTimeMsec);
        }
        /// <summary>
        /// プロセスの終了を確認する
        /// </summary>
        /// <returns></returns>
        public bool CheckExit()
        {
            if (m_clsProcess == null)
            {
                // An absent process counts as exited, so a loop waiting on CheckExit ends at once.
                return (true);
            }

            return (m_clsProcess.HasExited);
        }

        #region "IDisposable Support"
        // 重複する呼び出しを検出するには
        private bool disposedValue = false;

        /// <summary>
        /// Disposable インターフェイスを実装
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes a second Dispose do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (m_clsProcess != null)
                    {
                        m_clsProcess.Dispose();
                    }
                    m_clsProcess = null;
                }
            }
            disposedValue = true;
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }
}
