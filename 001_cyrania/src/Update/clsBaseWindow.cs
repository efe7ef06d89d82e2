/*
 * Base window that tracks its own show, hide and close state, so repeated show and hide requests
 * behave predictably. It also lets the user drag the window with the left mouse button unless
 * dragging is turned off. Subclasses call ShowWindow, ShowWindowModal and HideWindow instead of
 * Show and Hide so the state stays in step. OnClosed marks the window CLOSED, and after that
 * ShowWindow does nothing. Logging goes through App.g_clsLog, so that logger must exist before any
 * window is constructed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Update
{
    /// <summary>
    /// ウィンドウ基底クラス
    /// </summary>
    public class clsBaseWindow : Window
    {
        /// <summary>
        /// ウィンドウステータス定義
        /// </summary>
        public enum WINDOW_STS
        {
            OPEN_STILL,  // 初期化直後、未表示
            OPENING,     // 表示状態
            HIDING,      // 非表示状態
            CLOSED       // クローズ状態(ここまで来たら廃棄してるのでどうにもならん。できることはCloseを呼ぶことくらい)
        }
        private WINDOW_STS m_enumWindowStat;

        private Boolean m_boolIsMoveWindowDrag; // true:マウスDrag可能です。 false:Drag出来ません

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public clsBaseWindow()
        {
            // App.g_clsLog is assigned in OnStartup, so a window built before that point would hit
            // a null logger here.
            App.g_clsLog.WriteLogInfo(this);

            m_enumWindowStat = WINDOW_STS.OPEN_STILL;

            // Defaultは、Enable
            m_boolIsMoveWindowDrag = true;
        }

        #region ウィンドウコントロール系
        /// <summary>
        /// カスタムShow
        /// </summary>
        public void ShowWindow()
        {
            // A closed window cannot be shown again, so the call is ignored.
            if (m_enumWindowStat == WINDOW_STS.CLOSED)
            {
                // ウィンドウ消した状態
                // 出来ることは何もない
                return;
            }

            // Already visible, so the window is only brought to the front and Show is not called
            // again.
            if (m_enumWindowStat == WINDOW_STS.OPENING)
            {
                // 強制アクティブ
                LOG_INFO("OPEN ACTION Window Active");
                this.Activate();
                return;
            }

            // 表示
            LOG_INFO("OPEN ACTION Window Open");
            m_enumWindowStat = WINDOW_STS.OPENING;
            this.Show();
        }
        /// <summary>
        /// カスタムウィンドウ表示 (Modal)
        /// </summary>
        public void ShowWindowModal()
        {
            // The state is set before ShowDialog because that call blocks until the window closes,
            // and by then OnClosed has already set CLOSED.
            m_enumWindowStat = WINDOW_STS.OPENING;
            this.ShowDialog();
        }
        /// <summary>
        /// カスタムShow (ウィンドウ移動フラグ指定)
        /// </summary>
        public void ShowWindow(Boolean blMoveFlg = true)
        {
            m_boolIsMoveWindowDrag = blMoveFlg;
            // This resolves to the parameterless overload, because C# prefers a candidate that
            // needs no default arguments, so it is not a recursive call.
            this.ShowWindow();
        }
        /// <summary>
        /// ウィンドウ移動フラグをOn/Offに設定します
        /// </summary> 
        public void SetMoveWindow(Boolean blMoveFlg)
        {
            m_boolIsMoveWindowDrag = blMoveFlg;
        }
        /// <summary>
        /// カスタムHide
        /// </summary>
        public void HideWindow()
        {
            // Only a visible window is hidden; from OPEN_STILL, HIDING or CLOSED the call does
            // nothing.
            if (m_enumWindowStat == WINDOW_STS.OPENING)
            {
                // 表示中だったら、非表示にする
                m_enumWindowStat = WINDOW_STS.HIDING;
                this.Hide();

            }
        }
        /// <summary>
        /// ウィンドウステータス取得
        /// </summary>
        public WINDOW_STS GetWindowStat()
        {
            return m_enumWindowStat;
        }
        #endregion

        #region 標準ファンクション
        /// <summary>
        /// OnClosedをオーバーライドします。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // ログ書いて
            LOG_INFO();

            // Close済み
            m_enumWindowStat = WINDOW_STS.CLOSED;

            // この後は、親のOnColosedを呼び出します
            base.OnClosed(e);
        }
        /// <summary>
        /// OnMouseLeftButtonDownをオーバーライドします。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // ウィンドウの移動フラグを確認する
            if (!m_boolIsMoveWindowDrag)
            {
                // With dragging off, the method returns before the base handler, so base
                // processing is skipped as well.
                return;
            }

            // 移動処理実行
            if (e.ButtonState != MouseButtonState.Pressed)
            {
                return;
            }
            // DragMove runs a move loop until the button is released, so the base handler runs
            // after the move ends.
            DragMove();
            // この後は、親のOnMouseLeftButtonDownを呼び出します
            base.OnMouseLeftButtonDown(e);
        }
        #endregion //標準ファンクション

        #region 標準ログ関数
        public void LOG_INFO(string strComment = "")
        {
            App.g_clsLog.WriteLogInfo(this, strComment);
        }
        public void LOG_ERR(string strComment = "")
        {
            App.g_clsLog.WriteLogErr(this, strComment);
        }
        public void LOG_OPE(string strComment = "")
        {
            App.g_clsLog.WriteLogOpe(this, strComment);
        }
        public void LOG_DEBUG(string strComment = "")
        {
            App.g_clsLog.WriteLogOpe(this, strComment);
        }
        #endregion //標準ログ関数

    }
}
