/*
 * A start-up window that, once loaded, checks connectivity and maintenance state through the
 * NetStat singleton, downloads and processes a start-up update list, then launches Update.exe and
 * ends the process. Each failed step sets bSkipErr so that the later steps are skipped, but the
 * launch of Update.exe and the exit run whatever the outcome. The current process ID from
 * ExecProcess is passed to Update.exe as its only argument.
 */
using cyrania.Cls.Net;
using cyrania.Cls.Process;

using Microsoft.Win32;

using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;


namespace Start
{
    /// <summary>
    /// winStart.xaml の相互作用ロジック
    /// </summary>
    public partial class winStart : clsBaseWindow
    {
        public winStart()
        {
            InitializeComponent();
        }

        // 起動処理（アップデート後）
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            bool bSkipErr = false;

            NetStat objNetStat = NetStat.GetInstance();

            // オフラインチェック
            if (objNetStat.CheckOnline() == false)
            {
                LOG_ERR("Offline");
                MessageBox.Show("インターネットの接続できません。\nネットワークの接続を確認してください。");
                bSkipErr = true;
            }

            // メンテチェック
            if (bSkipErr == false)
            {
                if (objNetStat.CheckMaint() == false)
                {
                    // メンテNG
                    LOG_ERR("Lanmerio Maint check");
                    MessageBox.Show("ただいまメンテナンス中です。\nしばらくおまちください。");
                    bSkipErr = true;
                }
            }

            // おひさまデータ準備
            if (bSkipErr == false)
            {
                LOG_INFO("Update Pripear OK");
                
                StartUpdateFile objStartUpdate = new StartUpdateFile();
                // おひさまデータ取得
                if (objStartUpdate.GetUpdateListFromWeb() == false)
                {
                    LOG_ERR("StartUpdate File Access NG");
                    bSkipErr = true;
                }

                if (bSkipErr == false)
                {
                    LOG_ERR("StartUpdate File Access OK");
                    // DoAnalyze returns the next command type, and DoAction is called for each one
                    // until the result is END.
                    while (objStartUpdate.DoAnalyze(false) != UpdateFile.TYPE_COMMAND.END)
                    {
                        objStartUpdate.DoAction();
                    }
                }
                LOG_INFO("StartUpdate File DownLoad OK");

                // おひさまデータ破棄
                objStartUpdate.Dispose();
                objStartUpdate = null;
                
            }

            // Update.exeを起動する
            LOG_INFO("Update.exe Run");
            execUpdate();
            // The process exits with code 0 right after the launch attempt, without waiting for
            // Update.exe, even when a check failed or Update.exe was missing.
            Environment.Exit(0); // アプリケーション終了
        }

        private void execUpdate()
        {
            int upid;
            string strUpdatePath = cyrania.CommonConst.m_strAppPath + @"\Update.exe";

            // When the file is missing, the method only shows the message and returns, and the
            // caller still exits.
            if (File.Exists(strUpdatePath) == false )
            {
                // Update.exe存在なし
                LOG_INFO("Update.exe None");
                MessageBox.Show("アップデートファイルが見つかりません。\nアプリを終了します。");
                return;
            }

            // Start.exeのプロセスIDを取得する
            using (ExecProcess objExecProc = new ExecProcess())
            {
                // The using block disposes the ExecProcess right after the ID is read, and only
                // the int is kept.
                upid = objExecProc.GetProcessID();
            }

            // Update.exeを起動し、Start.exeのプロセスIDを引数に渡す
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = strUpdatePath; // 起動するexeファイルパス
            // For example, process ID 1234 is passed as the argument string "1234".
            psi.Arguments = upid.ToString(); //引数に起動元のプロセスIDを渡す
            System.Diagnostics.Process.Start(psi);
        }
    }
}
