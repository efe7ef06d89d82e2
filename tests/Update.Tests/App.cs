namespace Update
{
    /// <summary>
    /// テスト側のApp(WPFのApplicationはここでは読めない) / test-side App: WPF's Application can't load here
    /// </summary>
    public static class App
    {
        public static cyrania.Cls.Common.clsWriteLog g_clsLog;
    }
}
