using System;
using System.Windows;

namespace Update
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        #region グローバル変数群
        /// <summary>
        /// グローバルなログ出力ツール(全スレッド・ページで共通使用)
        /// </summary>
        public static cyrania.Cls.Common.clsWriteLog g_clsLog;
        /// <summary>
        /// 強制アップデートフラグ
        /// </summary>
        public static bool g_blnForceUpdate = false;
        #endregion

        /// <summary>
        /// UpdateのMsgBoxを取得
        /// </summary>
        public static MessageBox.MessageCtrl g_clsMessageBox = null;

        #region C#アプリケーション基底メソッドのオーバーライド
        /// <summary>
        /// 終了時起動処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            DisposeGlobalObject();
        }

        /// <summary>
        /// 起動時処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The working directory is taken as the application folder. Cyrania.exe and Start.exe
            // are looked up here later, so starting from another directory changes where they are
            // found.
            cyrania.CommonConst.m_strAppPath              = System.IO.Directory.GetCurrentDirectory();       // ルートフォルダ呼び出し

            //ログパスの作成
            cyrania.CommonConst.m_strMyDocumentPath       = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + cyrania.CommonConst.DIR_APP;      // マイドキュメントパス作る
            //MyDocumentsを探す (ドキュメントや設定フォルダがある場所。通常は c:\Users\USER名\Documents あたりを指す)
            System.IO.Directory.CreateDirectory(cyrania.CommonConst.m_strMyDocumentPath + cyrania.CommonConst.DIR_LOG);

            //グローバルなオブジェクトの生成
            g_clsLog = new cyrania.Cls.Common.clsWriteLog();
            // Must follow the CreateDirectory above. Every later LOG_* call depends on this log
            // being open.
            g_clsLog.OpenFile(cyrania.CommonConst.m_strMyDocumentPath + cyrania.CommonConst.DIR_LOG);   //”(マイドキュメントパス)+¥ログ”にログを出力するように指定

            // オフラインチェック
            cyrania.Cls.Net.NetStat clsNetStat = cyrania.Cls.Net.NetStat.GetInstance();
            if (clsNetStat != null)
            {
                clsNetStat.CheckOnline();       //ネットワークチェック
            }

            // メッセージボックスのクラスを生成
            g_clsMessageBox = new MessageBox.MessageCtrl();

            // Element 0 is the executable path, so a length of 2 means exactly one argument.
            string[] arrArgs = Environment.GetCommandLineArgs();
            g_clsLog.WriteLogInfo(this, arrArgs.Length.ToString());
            if (arrArgs.Length == 2)
            {
                // With the argument KEIBA, startup only pauses for a fixed 3000 ms.
                if (arrArgs[1] == "KEIBA")
                {
                    System.Threading.Thread.Sleep(3000);
                }
                else
                {
                    // 起動時引数にProcessIDが付いているので待つ
                    cyrania.Cls.Process.ExecProcess clsProc = new cyrania.Cls.Process.ExecProcess(int.Parse(arrArgs[1]));
                    // Any other single argument is parsed as a process ID, and int.Parse throws if
                    // it is not numeric. A returned ID of 0 skips the wait.
                    if (clsProc.GetProcessID() != 0)
                    {
                        // プロセスが生きているのであれば、最大30秒待ちます
                        g_clsLog.WriteLogInfo(this, "START PEND 10sec・・・");
                        // The wait for that process is bounded at 30000 ms.
                        clsProc.WaitExit(30000);
                    }
                }
                g_blnForceUpdate = false;
            }
            else
            {
                // No arguments, or more than one, turns on force update. That also makes
                // completion start Start.exe instead of Cyrania.exe.
                g_blnForceUpdate = true;
            }
        }
        #endregion
        #region 外部使用可能関数群
        /// <summary>
        /// グローバルサービスオブジェクトを廃棄
        /// </summary>
        public static void DisposeGlobalObject()
        {
            // The null check and reset make repeated calls harmless.
            if (g_clsLog != null)
            {
                g_clsLog.Dispose();
                g_clsLog = null;
            }
        }
        #endregion
    }
}
