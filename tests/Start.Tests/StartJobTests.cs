/*
 * Checks the start-up update that StartUpdateFile runs, against the local HTTP proxy and FTP
 * server that ServerTestBase starts for each test. Each test writes an update list under the
 * proxy's root and drives the object as the caller does: GetUpdateListFromWeb fetches the list,
 * then DoAnalyze and DoAction alternate until DoAnalyze returns END, and the object is disposed.
 * The tests check which list address is chosen, that FILE lines land in the application folder
 * with the list's date, and that lines which can't be installed leave the folder as it was.
 */
using System.IO;
using cyrania;
using cyrania.Cls.Net;
using Xunit;

namespace StartTests
{
    /// <summary>
    /// Start.exeの起動前アップデート(winStartと同じ手順) / the start job, driven as winStart does
    /// </summary>
    [Collection("Program")]
    public class StartJobTests : ServerTestBase
    {
        /// <summary>
        /// The FTP server accepts only the user and password given here.
        /// </summary>
        public StartJobTests() : base("<ftp-user>", "<ftp-password>")
        {
        }

        [Fact]
        public void ListAddress_SwitchesToJraVan_WhenItsFileIsInTheAppFolder()
        {
            StartUpdateFile clsStartUpdate = new StartUpdateFile();
            // Without the marker file the default address is returned. The same instance gives the
            // "_jravan" address once the empty marker file is in m_strAppPath, so the file is
            // looked for on each call and not just when the object is built.
            Assert.Equal("http://updates.example/app/update/start/UpdateListStart.dat", clsStartUpdate.getUpdateListPath());

            File.WriteAllText(CommonConst.m_strAppPath + "/lanmerioNORMETRO_JRAVAN_update.txt", "");
            Assert.Equal("http://updates.example/app_jravan/update/start/UpdateListStart.dat", clsStartUpdate.getUpdateListPath());
        }

        [Fact]
        public void StartList_DownloadsFilesWithDates_RefusesOutsidePath()
        {
            PutServerFile("updates.example/app/update/start/UpdateListStart.dat", string.Join("\r\n",
                "CMDCNT,2",
                FileLine("a.bin", "/sub/", "first file"),
                FileLine("c.bin", "/../outside/", "outside")));

            StartUpdateFile clsStartUpdate = new StartUpdateFile();
            Assert.True(clsStartUpdate.GetUpdateListFromWeb());
            // DoAnalyze(false) reads the next command without forcing a download, and DoAction
            // carries it out. The loop stops at END.
            while (clsStartUpdate.DoAnalyze(false) != UpdateFile.TYPE_COMMAND.END)
            {
                clsStartUpdate.DoAction();
            }
            clsStartUpdate.Dispose();

            // PT_TotalCommand gives the list's CMDCNT value of 2. c.bin's local path climbs out of
            // the application folder with "/../", so nothing may be written under
            // m_strTemp/outside.
            Assert.Equal(2, clsStartUpdate.PT_TotalCommand);
            Assert.Equal("first file", File.ReadAllText(CommonConst.m_strAppPath + "/sub/a.bin"));
            Assert.Equal(DT_LIST_DATE, File.GetLastWriteTime(CommonConst.m_strAppPath + "/sub/a.bin"));
            Assert.False(File.Exists(Path.Combine(m_strTemp, "outside", "c.bin")));
        }

        [Fact]
        public void StartList_InstallsNothing_WhenDownloadFailsOrChecksumDiffers()
        {
            // a.bin's file is gone from FTP and b.bin's content no longer matches its listed size
            // and hash. Neither may replace or create a file, so a.bin keeps "old a" and b.bin
            // never appears.
            string[] arrLines = BadFileLines();
            PutServerFile("updates.example/app/update/start/UpdateListStart.dat", string.Join("\r\n", "CMDCNT,2", arrLines[0], arrLines[1]));

            // The using block disposes the object even when an assertion inside it fails.
            using (StartUpdateFile clsStartUpdate = new StartUpdateFile())
            {
                Assert.True(clsStartUpdate.GetUpdateListFromWeb());
                while (clsStartUpdate.DoAnalyze(false) != UpdateFile.TYPE_COMMAND.END)
                {
                    clsStartUpdate.DoAction();
                }
            }

            Assert.Equal("old a", File.ReadAllText(CommonConst.m_strAppPath + "/sub/a.bin"));
            Assert.False(File.Exists(CommonConst.m_strAppPath + "/sub/b.bin"));
        }
    }
}
