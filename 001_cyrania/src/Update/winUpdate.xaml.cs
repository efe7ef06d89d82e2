/*
 * Drives the update window. On load it checks the network and the maintenance state, runs a
 * cleanup action, then starts a background worker that fetches the update list and applies one
 * command at a time. The worker writes the progress count, total and current name into fields,
 * then raises ReportProgress, and the UI-thread handler copies those fields into the labels and
 * the bar. When the worker ends, with or without an error, the completion handler fills the bar
 * and deletes logs older than one month. It then launches Start.exe when force update is on and
 * Cyrania.exe otherwise, and ends the process.
 */
using Update.Cls.Common;
using cyrania.Cls.File;
using cyrania.Cls.Net;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Update
{
    /// <summary>
    /// winUpdate.xaml の相互作用ロジック
    /// </summary>
    public partial class winUpdate : clsBaseWindow
    {
        BackgroundWorker m_clsBW;

        /// <summary>
        /// プログレスバー現在値
        /// </summary>
        int m_intProgressNow;
        /// <summary>
        /// プログレスバー上限
        /// </summary>
        int m_intProgressMax;
        /// <summary>
        /// 処理中のファイル名
        /// </summary>
        string m_strProgressName;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public winUpdate() : base()
        {
            InitializeComponent();

            // The worker is started from Window_Loaded on the UI thread, so its ProgressChanged
            // and RunWorkerCompleted handlers run there and may update controls directly.
            this.m_clsBW = new BackgroundWorker();
            this.m_clsBW.WorkerSupportsCancellation = true;
            // The percentage passed to ReportProgress is not read; the handler takes its values
            // from the shared fields instead.
            this.m_clsBW.WorkerReportsProgress = true;  //プログレスバーを使う
            this.m_clsBW.DoWork += new DoWorkEventHandler(Bw_SubThreadRun);
            this.m_clsBW.ProgressChanged += new ProgressChangedEventHandler(Bw_ProgressChanged);
            this.m_clsBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Bw_RunWorkerCompleted);

        }

        /// <summary>
        /// Order is online check, maintenance check, cleanup, then the worker. A failed check
        /// starts Cyrania.exe and ends the process without updating.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // オフライン状態の場合をチェックして継続不可を通知する
            NetStat clsNetStat = NetStat.GetInstance();
            if (!clsNetStat.CheckOnline())  /*ネットワークへの接続可否チェック。つながってなかったらfalseが返る*/
            {
                /*Offline確認時*/
            LOG_ERR("Offline");

            // ネットワークとやり取りするのに、オフラインでは意味ない
            // オフラインの場合、チキンを起動して、この「おーとお」を終了する
            App.g_clsMessageBox.Open((int)MessageBox.MessageCtrl.MSG_ID.OFFLINE);

            // チキンを起動する。そう進む。人生は旅だ。
            Do_Exec_Keibanote();
            System.Environment.Exit(0);

                return;
            }

            // メンテナンスチェック
            if (!clsNetStat.CheckMaint())
            {
                LOG_ERR("Keibanote Maint check");

                App.g_clsMessageBox.Open((int)MessageBox.MessageCtrl.MSG_ID.MAINT);

                // チキンを起動する。そう進む。人生は旅だ。
                Do_Exec_Keibanote();
                System.Environment.Exit(0);

                return;
            }

            // アップデートファイルを削除します
            OneShotAction clsAction = new OneShotAction();
            clsAction.DoAction();
            // backgroundWorkerを起動します
            m_clsBW.RunWorkerAsync();   //マルチスレッド・プロセスを使用します
        }


        private bool CheckJvLinkInstall()
        {
            bool blnJvLinkInstalled = false;
            if (Environment.Is64BitOperatingSystem)
            {  //64bitの場合↓
                // On a 64-bit OS the key is looked up under WOW6432Node, where 32-bit software
                // registers its HKLM entries. Only the key's presence is tested, not any value in
                // it.
                blnJvLinkInstalled = RegistryCom.ExistRegistryPathForLocalMachine(@"SOFTWARE\WOW6432Node\JRA-VAN Data Lab.");
            }
            else
            {  //32bitの場合↓
                blnJvLinkInstalled = RegistryCom.ExistRegistryPathForLocalMachine(@"SOFTWARE\JRA-VAN Data Lab.");
            }
            return blnJvLinkInstalled;
        }

        private void Bw_SubThreadRun(object sender, DoWorkEventArgs e)
        {
            // アップデートファイルのリストをWEBから取得
            UpUpdateFile clsUpdateFile = new UpUpdateFile();
            // If the list cannot be fetched, the worker returns normally, so RunWorkerCompleted
            // still runs with no error and the usual program is launched.
            if (!clsUpdateFile.GetUpdateListFromWeb())
            {
                clsUpdateFile.Dispose();
                clsUpdateFile = null;
                return;
            }

            // 止まるまでアップデート
            for (; ; )
            {
                // 次のアップデート
                if (clsUpdateFile.DoAnalyze(App.g_blnForceUpdate) == UpdateFile.TYPE_COMMAND.END)
                {
                    // END from DoAnalyze is the normal stop; the force flag set from the command
                    // line is passed in on each call.
                    break;
                }

                // 進捗状態をワーカースレッドに報告
                m_intProgressMax = clsUpdateFile.PT_TotalCommand;
                m_strProgressName = clsUpdateFile.PT_CommandString;
                // This first report, made before the action, shows the new command name and the
                // total while the count has not yet advanced.
                m_clsBW.ReportProgress(1);

                // 1アップデート
                if (!clsUpdateFile.DoAction())
                {
                    // A failed action stops the loop without an exception, so the window shows
                    // completion rather than an error.
                    break;
                }

                // 更新処理カウント
                m_intProgressNow++;

                // This second report shows the count after the action. Example with 3 commands:
                // the display goes 0/3 name1, 1/3, 1/3 name2, 2/3, and so on.
                m_clsBW.ReportProgress(1);  //ReportProgressメソッドを非同期に呼び出すとReportProgress メソッドはProgressChangedイベントを発生
            }
            // クラスを破棄する
            clsUpdateFile.Dispose();
            // An exception thrown inside the loop bypasses this and arrives in RunWorkerCompleted
            // as e.Error.
            clsUpdateFile = null;
        }

        /// <summary>
        /// ワーカースレッドの進捗状況が更新されたときの処理 PrgressBarにデータをセットする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            m_lblMax.Content = m_intProgressMax;
            m_lblNow.Content = m_intProgressNow;
            m_strFileName.Content = m_strProgressName;
            m_prgNow.Maximum = m_intProgressMax;
            m_prgNow.Value = m_intProgressNow;
        }


        private void DoDeleteOldLog()
        {
            // Walks every file under the log folder, including subfolders, and recomputes the
            // cut-off for each file.
            foreach (var fileName in Directory.EnumerateFiles(cyrania.CommonConst.m_strMyDocumentPath + cyrania.CommonConst.DIR_LOG, "*", SearchOption.AllDirectories))
            {
                //更新日時を取得。(バイト数⇒日付へ置き換え）
                DateTime dt = System.IO.File.GetLastWriteTime(fileName);
                //今日から1か月前の日付を取得。
                DateTime dtNow = DateTime.Now;
                // AddMonths clamps to the month's last day, so on 31 March the cut-off is 28 or 29
                // February at the current time of day.
                dtNow = dtNow.AddMonths(-1);
                //最終更新日が1か月前より古かったら、削除
                if (dt < dtNow)
                {
                    // Deletion is judged by last-write time, so a log that is still being written
                    // keeps a recent time and is kept.
                    System.IO.File.Delete(fileName);
                }
            }
        }
        /// <summary>
        /// ワーカースレッドの処理が完了したときの処理 Prgressbarの初期化。
        ///都合により起動するプログラムが変わる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Forces the display to 1 of 1, whatever the real count was.
            m_intProgressMax = 1;
            m_intProgressNow = 1;
            m_strProgressName = "";
            m_lblMax.Content = m_intProgressMax;
            m_lblNow.Content = m_intProgressNow;
            m_strFileName.Content = "完了";
            // ワーカーの例外を記録して表示する
            if (e.Error != null)
            {
                // e.Error carries an exception thrown in Bw_SubThreadRun. The window shows an
                // error label, but the log cleanup, launch and exit below still happen.
                LOG_ERR("Update NG:" + e.Error.Message);
                m_strFileName.Content = "エラー";
            }
            m_prgNow.Maximum = m_intProgressMax;
            m_prgNow.Value = m_intProgressNow;

            // 古いログを廃棄
            DoDeleteOldLog();

            // Either launcher may return early after showing NO_START_ERR when its exe is missing;
            // the Exit below runs in both cases.
            if (App.g_blnForceUpdate)
            {
                // startを起動
                Do_Exec_Start();
            }
            else
            {
                // 鶏を起動
                Do_Exec_Keibanote();
            }

            // 終了
            System.Environment.Exit(0);
        }

        /// <summary>
        /// 鶏の実行
        /// </summary>
        private void Do_Exec_Keibanote()
        {
            // The exe must sit in m_strAppPath, which OnStartup took from the working directory.
            if (!System.IO.File.Exists(cyrania.CommonConst.m_strAppPath + @"\Cyrania.exe"))
            {
                // 起動先が無い
                App.g_clsMessageBox.Open((int)MessageBox.MessageCtrl.MSG_ID.NO_START_ERR);
                return;
            }

            // 正常に存在している場合は、起動する
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = cyrania.CommonConst.m_strAppPath + @"/Cyrania.exe";
            // Cyrania.exe receives KEIBA as its only argument.
            startInfo.Arguments = "KEIBA";
            // The process is started without waiting, and the caller then exits, leaving the new
            // process running on its own.
            Process.Start(startInfo);
        }

        /// <summary>
        /// startの実行
        /// </summary>
        private void Do_Exec_Start()
        {
            // Stays 0 unless ExecProcess reports an id, and the resulting value is passed to
            // Start.exe as its only argument.
            int processID = 0;
            string strStartPath = cyrania.CommonConst.m_strAppPath + @"\Start.exe";

            if (!System.IO.File.Exists(strStartPath))
            {
                // 起動先が無い
                App.g_clsMessageBox.Open((int)MessageBox.MessageCtrl.MSG_ID.NO_START_ERR);
                return;
            }

            using (cyrania.Cls.Process.ExecProcess clsUp = new cyrania.Cls.Process.ExecProcess())
            {
                processID = clsUp.GetProcessID();
            }

            // 正常に存在している場合は、起動する
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = strStartPath;
            startInfo.Arguments = processID.ToString();
            Process.Start(startInfo);
        }
    }
}
