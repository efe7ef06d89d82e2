/*
 * A WPF window base that tracks its own lifecycle in a four-state field and can let the user drag
 * it with the left mouse button. ShowWindow, HideWindow and OnClosed move the state through
 * OPEN_STILL, OPENING, HIDING and CLOSED. The ShowWindow overloads and SetMoveWindow set the drag
 * flag that OnMouseLeftButtonDown reads. The logging helpers forward to the application-wide
 * logger with this window as the source.
 */
using System;
using System.Windows;
using System.Windows.Input;


namespace Start
{
    public class clsBaseWindow : Window
    {
        public clsBaseWindow()
        {
            App.g_clsLog.WriteLogInfo(this);

            // A new window starts in OPEN_STILL with dragging enabled, so the first ShowWindow
            // call goes straight to Show.
            this.m_enumWindowStat = WINDOW_STS.OPEN_STILL;
            m_boolIsMoveWindowDrag = true;
        }
        #region ウィンドウコントロール関数
        public void ShowWindow()
        {
            // クローズ後の解凍は不可能
            if (this.m_enumWindowStat == WINDOW_STS.CLOSED)
            {
                // WPF cannot show a closed Window again, so a call on a CLOSED window is ignored.
                return;
            }
            // すでにオープンしている場合は解凍する
            if (this.m_enumWindowStat == WINDOW_STS.OPENING)
            {
                LOG_INFO("OPEN ACTION Window Active");
                this.Activate();
                return;
            }
            LOG_INFO("OPEN ACTION Window Open");
            // ウィンドウが表示されていない
            this.m_enumWindowStat = WINDOW_STS.OPENING;
            // Reached from OPEN_STILL or HIDING; both paths set OPENING before showing.
            base.Show();
        }
        public void ShowWindowModal()
        {
            // ShowDialog blocks until the window closes, and by the time it returns OnClosed has
            // already set CLOSED.
            this.m_enumWindowStat = WINDOW_STS.OPENING;
            base.ShowDialog();
        }
        public void ShowWindow(bool blMoveFlg = true)
        {
            m_boolIsMoveWindowDrag = blMoveFlg;
            ShowWindow();
        }
        public void SetMoveWindow(bool blMoveFlg)
        {
            m_boolIsMoveWindowDrag = blMoveFlg;
        }

        /// <summary>
        /// ウィンドウを非表示にする
        /// </summary>
        public void HideWindow()
        {
            // Only an OPENING window is hidden and calls in other states do nothing, so only
            // ShowWindow can move a window out of HIDING.
            if (this.m_enumWindowStat == WINDOW_STS.OPENING)
            {
                this.m_enumWindowStat = WINDOW_STS.HIDING;
                this.Hide();
            }
        }
        public WINDOW_STS GetWindowStat()
        {
            return this.m_enumWindowStat;
        }
        #endregion
        #region ウィンドウオーバーライド
        protected override void OnClosed(EventArgs e)
        {
            LOG_INFO();
            this.m_enumWindowStat = WINDOW_STS.CLOSED;
            base.OnClosed(e);
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // When dragging is off the method returns early, and the base handler is not called
            // either.
            if (m_boolIsMoveWindowDrag == false)
            {
                return;
            }
            if (e.ButtonState != MouseButtonState.Pressed)
            {
                return;
            }
            DragMove();
            base.OnMouseLeftButtonDown(e);
        }

        #region フィールド変数
        private bool m_boolIsMoveWindowDrag;
        private WINDOW_STS m_enumWindowStat;
        #endregion
        #endregion
        #region ENUM定義
        public enum WINDOW_STS
        {
            OPEN_STILL,
            OPENING,
            HIDING,
            CLOSED
        }
        #endregion



        #region WriteLog 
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
        #endregion
    }
}
