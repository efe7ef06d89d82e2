/*
 * Runs the shared cyrania classes directly, with no servers involved. The tests cover
 * OneShotAction's one-time delete and its flag file, clsWriteLog's line format for each level,
 * FileStat's hash, size and date, and ExecProcess's lookup and wait. Tests that touch the disk
 * make their own temporary folder or file and remove it in a finally block. The class is in the
 * "Program" collection because it sets static state such as CommonConst.m_strMyDocumentPath.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using cyrania;
using cyrania.Cls.Common;
using cyrania.Cls.File;
using cyrania.Cls.Process;
using Xunit;

namespace UpdateTests
{
    /// <summary>
    /// 共通クラスの処理 / the shared cyrania classes' jobs
    /// </summary>
    [Collection("Program")]
    public class LibraryTests
    {
        [Fact]
        public void OneShotAction_DeletesWin5DbOnce_AndSavesItsFlag()
        {
            // The trailing separator is needed because the database and flag paths below are
            // joined by plain string concatenation.
            string strDoc = Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;
            CommonConst.m_strMyDocumentPath = strDoc;
            // コードと同じ組み立て / built as the code builds them
            string strDb = strDoc + CommonConst.DIR_DB + CommonConst.DB_DBSYUSIWIN5;
            string strFlag = strDoc + CommonConst.DIR_DAT + CommonConst.DAT_ONESHOT_ACTION;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(strDb));
                File.WriteAllText(strDb, "db");
                // The first run deletes the database file and writes a flag starting with "1".
                // After the database is written again, a second run leaves it in place, because
                // the saved flag marks the action as done.
                new OneShotAction().DoAction();
                Assert.False(File.Exists(strDb));
                Assert.StartsWith("1", File.ReadAllText(strFlag));

                File.WriteAllText(strDb, "db");
                new OneShotAction().DoAction();
                Assert.True(File.Exists(strDb));
            }
            finally
            {
                Directory.Delete(strDoc, true);
            }
        }

        [Fact]
        public void WriteLog_PutsOneTaggedLinePerLevel_WithCallerCommentAndParameters()
        {
            string strDir = Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;
            clsWriteLog clsLog = new clsWriteLog();
            try
            {
                // OpenFile takes the folder. The file name is built from the current date, an
                // underscore, the running executable's file name and ".log".
                clsLog.OpenFile(strDir);
                clsLog.WriteLogErr(this, "c-err", new clsWriteLog.PARAMETER("k1", "v1"));
                clsLog.WriteLogOpe(this, "c-ope", new clsWriteLog.PARAMETER("k2", "v2"));
                clsLog.WriteLogInfo(this, "c-inf", new clsWriteLog.PARAMETER("k3", "v3"));
                clsLog.WriteLogDbg(this, "c-dbg", new clsWriteLog.PARAMETER("k4", "v4"));

                string strFile = strDir + "\\" + DateTime.Now.ToString("yyyyMMdd") + "_"
                    + Path.GetFileName(Environment.GetCommandLineArgs()[0]) + ".log";
                string[] arrLines = File.ReadAllLines(strFile);
                string strCaller = ",LibraryTests," + nameof(WriteLog_PutsOneTaggedLinePerLevel_WithCallerCommentAndParameters);
                // Each call writes one line. Error, operation and info lines carry the [RES] tag,
                // and debug lines carry [DEG] followed by [INF]. After the tags come the caller's
                // class and method, the comment, and each parameter as |key#value.
                Assert.Equal(4, arrLines.Length);
                Assert.EndsWith(",[RES],[ERR]" + strCaller + ",c-err,|k1#v1", arrLines[0]);
                Assert.EndsWith(",[RES],[OPE]" + strCaller + ",c-ope,|k2#v2", arrLines[1]);
                Assert.EndsWith(",[RES],[INF]" + strCaller + ",c-inf,|k3#v3", arrLines[2]);
                Assert.EndsWith(",[DEG],[INF]" + strCaller + ",c-dbg,|k4#v4", arrLines[3]);
            }
            finally
            {
                clsLog.Dispose();
                Directory.Delete(strDir, true);
            }
        }

        [Fact]
        public void FileStat_GivesMd5SizeAndLastWriteDate()
        {
            string strPath = Path.GetTempFileName();
            try
            {
                // The expected hash is the lowercase hex MD5 of these bytes, computed in the test
                // itself, so GetCheckSum must give the same form.
                byte[] arrData = { 0x41, 0x42, 0x00, 0xFF, 0x10 };
                File.WriteAllBytes(strPath, arrData);
                DateTime dtDate = new DateTime(2019, 5, 6, 7, 8, 9);
                File.SetLastWriteTime(strPath, dtDate);

                Assert.Equal(Convert.ToHexStringLower(MD5.HashData(arrData)), FileStat.GetCheckSum(strPath));
                // The file size is 5, the length of the byte array.
                Assert.Equal(arrData.Length, FileStat.GetFileSize(strPath));
                Assert.Equal(dtDate, FileStat.GetUpdateDate(strPath));
            }
            finally
            {
                File.Delete(strPath);
            }
        }

        [Fact]
        public void ExecProcess_FindsProcessesById_AndWaitsForTheirExit()
        {
            // Built with no argument, ExecProcess refers to the current process.
            Assert.Equal(Environment.ProcessId, new ExecProcess().GetProcessID());

            // The command exits quickly. Its output is redirected so it doesn't mix into the test
            // output.
            using (Process clsChild = Process.Start(new ProcessStartInfo("dotnet", "--version") { RedirectStandardOutput = true }))
            {
                ExecProcess clsProc = new ExecProcess(clsChild.Id);
                Assert.Equal(clsChild.Id, clsProc.GetProcessID());
                // WaitExit waits at most 30000 ms, and CheckExit must then report the child as
                // gone.
                clsProc.WaitExit(30000);
                Assert.True(clsProc.CheckExit());
            }

            // No process is expected to have the id int.MaxValue. WaitExit must return within a
            // second instead of using the whole timeout, and the object reports id 0 and counts as
            // exited. A name lookup that matches no process also gives 0.
            ExecProcess clsNone = new ExecProcess(int.MaxValue);
            Stopwatch clsWatch = Stopwatch.StartNew();
            clsNone.WaitExit(30000);
            Assert.True(clsWatch.ElapsedMilliseconds < 1000);
            Assert.Equal(0, clsNone.GetProcessID());
            Assert.True(clsNone.CheckExit());
            Assert.Equal(0, new ExecProcess("no-such-process-name").GetProcessID());
        }
    }
}
