/*
 * Sets up and tears down application-wide state. On startup it records the current directory as
 * the app path, creates a log folder under the user's Personal folder, opens the shared log with a
 * start marker, and runs an online check through the NetStat singleton. On exit the log gets an
 * end marker and is disposed. The static g_clsLog is read by every LOG_ helper, so it is usable
 * only between these two points.
 */
using System;
using System.IO;
using System.Windows;

using cyrania.Cls.Net;

namespace Start
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        public static cyrania.Cls.Common.clsWriteLog g_clsLog;

        protected override void OnExit(ExitEventArgs e)
        {
            DisposeGlobalObject();
        }

        /// <summary>
        /// アプリケーションの実行終了時に実行される処理
        /// </summary>
        public static void DisposeGlobalObject()
        {
            if (g_clsLog != null)
            {
                g_clsLog.WriteLogInfo("------------- Start.exe End -------------");

                //ログ破棄
                g_clsLog.Dispose();
                // Nulling the field after Dispose makes a second call skip this block, so
                // DisposeGlobalObject can safely run more than once.
                g_clsLog = null;
            }
        }

        /// <summary>
        /// アプリケーション開始時に実行される処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // カレントディレクトリ取得
            cyrania.CommonConst.m_strAppPath = Directory.GetCurrentDirectory();
            // The app folder constant is appended directly to the Personal path, and the log
            // folder constant is appended after it.
            string strMyDocumentPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + cyrania.CommonConst.DIR_APP;

            // ログ初期化
            Directory.CreateDirectory(strMyDocumentPath + cyrania.CommonConst.DIR_LOG);
            g_clsLog = new cyrania.Cls.Common.clsWriteLog();
            g_clsLog.OpenFile(strMyDocumentPath + cyrania.CommonConst.DIR_LOG);
            g_clsLog.WriteLogInfo("------------- Start.exe Start -------------");

            //NetStat
            NetStat clsNetStat = NetStat.GetInstance();
            if (clsNetStat != null)
            {
                //オフラインでも一応チェックを通す
                //（jsonがない場合にここで作る必要がある）
                clsNetStat.CheckOnline(); 
            }
        }
    }
}
