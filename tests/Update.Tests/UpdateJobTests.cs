/*
 * Drives UpUpdateFile as the updater's worker does, against the local HTTP proxy and FTP server.
 * RunList fetches the list, alternates DoAnalyze and DoAction until END while asserting that each
 * action reports success, and returns PT_TotalCommand. The tests cover downloads that keep the
 * list's date, skipped unknown commands, refused paths outside the application folder, downloads
 * repeated only for changed files unless forced, nothing installed when a download or hash check
 * fails, and the alternate list address.
 */
using System;
using System.IO;
using System.Linq;
using cyrania;
using cyrania.Cls.Net;
using Xunit;

namespace UpdateTests
{
    /// <summary>
    /// Update.exeのアップデート処理(winUpdateのワーカーと同じ手順) / the update job, driven as winUpdate's worker does
    /// </summary>
    [Collection("Program")]
    public class UpdateJobTests : ServerTestBase
    {
        /// <summary>
        /// The path sits under the proxy root as the host folder followed by the URL path of the
        /// default list address.
        /// </summary>
        private const string LIST_PATH = "downloads.example/cyrania/update/update/UpdateListUpdate.dat";

        public UpdateJobTests() : base(CommonConst.FTP_USER, CommonConst.FTP_PASS)
        {
        }

        private string AppFile(string strName)
        {
            // "/sub/" matches the local path given in every FileLine call below.
            return CommonConst.m_strAppPath + "/sub/" + strName;
        }

        /// <summary>リストを取得し、ENDまで実行 / fetches the list and applies it until END</summary>
        private int RunList(bool blnForce)
        {
            // The using block disposes the object even when an assertion fails inside it.
            using (UpUpdateFile clsUpdateFile = new UpUpdateFile())
            {
                Assert.True(clsUpdateFile.GetUpdateListFromWeb());
                // blnForce is passed to each DoAnalyze call, so a forced run downloads files again
                // even when they already match.
                while (clsUpdateFile.DoAnalyze(blnForce) != UpdateFile.TYPE_COMMAND.END)
                {
                    // This assertion holds in every test here, including lines that are skipped or
                    // whose download fails.
                    Assert.True(clsUpdateFile.DoAction());
                }
                return clsUpdateFile.PT_TotalCommand;
            }
        }

        [Fact]
        public void UpdateList_DownloadsFilesWithDates_SkipsUnknown_RefusesOutsidePath()
        {
            // 読み込みバッファ(1024バイト)より大きいファイル / larger than the 1024-byte read buffer
            string strLong = string.Join(",", Enumerable.Range(0, 1000));
            // CMDCNT says 2 although four command lines follow. HOGE is not a known command and is
            // skipped. b.bin is larger than the read buffer, so it is read in several chunks.
            PutServerFile(LIST_PATH, string.Join("\r\n",
                "CMDCNT,2",
                FileLine("a.bin", "/sub/", "first file"),
                "HOGE,1",
                FileLine("b.bin", "/sub/", strLong),
                FileLine("c.bin", "/../outside/", "outside")));

            // RunList returns the CMDCNT value of 2, not the number of lines.
            Assert.Equal(2, RunList(false));

            Assert.Equal("first file", File.ReadAllText(AppFile("a.bin")));
            Assert.Equal(strLong, File.ReadAllText(AppFile("b.bin")));
            Assert.Equal(DT_LIST_DATE, File.GetLastWriteTime(AppFile("a.bin")));
            Assert.Equal(DT_LIST_DATE, File.GetLastWriteTime(AppFile("b.bin")));
            // c.bin's "/../" path climbs out of the application folder, so it must not be written.
            Assert.False(File.Exists(Path.Combine(m_strTemp, "outside", "c.bin")));
        }

        [Fact]
        public void UpdateList_DownloadsAgainOnlyChangedFiles_UnlessForced()
        {
            PutServerFile(LIST_PATH, string.Join("\r\n",
                "CMDCNT,2",
                FileLine("a.bin", "/sub/", "first file"),
                FileLine("b.bin", "/sub/", "second file")));
            // The first run installs both files with the list's date.
            RunList(false);

            // a.binは一致(日時で再取得を検出) / a.bin matches; its date shows a download
            DateTime dtMark = new DateTime(2000, 1, 1);
            // If a.bin were downloaded again it would get the list's date back. Keeping this
            // marker date shows it was skipped because it still matches the list.
            File.SetLastWriteTime(AppFile("a.bin"), dtMark);
            // b.bin no longer matches, so the next run must replace it with the listed content.
            File.WriteAllText(AppFile("b.bin"), "altered");

            RunList(false);
            Assert.Equal(dtMark, File.GetLastWriteTime(AppFile("a.bin")));
            Assert.Equal("second file", File.ReadAllText(AppFile("b.bin")));

            // A forced run downloads a.bin even though it matches, so its date returns to the
            // list's date.
            RunList(true);
            Assert.Equal(DT_LIST_DATE, File.GetLastWriteTime(AppFile("a.bin")));
        }

        [Fact]
        public void UpdateList_InstallsNothing_WhenDownloadFailsOrChecksumDiffers()
        {
            // c.binのFTPサーバは停止 / c.bin's FTP server is down
            string[] arrLines = BadFileLines();
            // The line's FTP port is replaced with one nothing listens on, so c.bin's download is
            // refused.
            string strLineC = FileLine("c.bin", "/sub/", "new c").Replace(":" + m_clsServer.FtpPort + "/", ":" + Stubs.UpdateServer.GetFreePort() + "/");
            PutServerFile(LIST_PATH, string.Join("\r\n", "CMDCNT,3", arrLines[0], arrLines[1], strLineC));

            RunList(false);

            // No failed line may replace an existing file or create a new one.
            Assert.Equal("old a", File.ReadAllText(AppFile("a.bin")));
            Assert.False(File.Exists(AppFile("b.bin")));
            Assert.False(File.Exists(AppFile("c.bin")));
        }

        [Fact]
        public void UpdateList_SwitchesToJraVanAddress_AndFailsOn404()
        {
            // The list exists only at the default address. The marker file switches to the
            // "_jravan" address, where the proxy has no file and answers 404, so
            // GetUpdateListFromWeb returns false.
            PutServerFile(LIST_PATH, "CMDCNT,0");
            File.WriteAllText(CommonConst.m_strAppPath + "/lanmerioNORMETRO_JRAVAN_update.txt", "");

            using (UpUpdateFile clsUpdateFile = new UpUpdateFile())
            {
                Assert.Equal("http://downloads.example/cyrania_jravan/update/update/UpdateListUpdate.dat", clsUpdateFile.getUpdateListPath());
                Assert.False(clsUpdateFile.GetUpdateListFromWeb());
            }
        }
    }
}
