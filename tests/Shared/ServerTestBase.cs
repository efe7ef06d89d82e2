using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Stubs;
using Xunit;

/// <summary>
/// テスト共通の準備 / set-up shared by all tests: Shift_JIS (built into .NET Framework, not .NET)
/// and the program's log object that the LOG_ helpers write through.
/// </summary>
public sealed class ProgramFixture
{
    public ProgramFixture()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        App.g_clsLog = new cyrania.Cls.Common.clsWriteLog();
    }
}

/// <summary>
/// 静的状態(プロキシ・CommonConst・App.g_clsLog)を共有するため一つのコレクションで実行
/// </summary>
[CollectionDefinition("Program")]
public sealed class ProgramCollection : ICollectionFixture<ProgramFixture>
{
}

/// <summary>
/// テストごとに一時フォルダ・アプリケーションフォルダ・サーバ代替を用意する
/// Each test gets its own temporary folder, the application folder in it, and the update
/// servers' stand-in as the web proxy.
/// </summary>
public abstract class ServerTestBase : IDisposable
{
    /// <summary>リストに書くファイル日時 / the date the list lines give</summary>
    protected static readonly DateTime DT_LIST_DATE = new DateTime(2020, 1, 2, 3, 4, 5);

    protected readonly string m_strTemp;
    protected readonly string m_strServerRoot;
    protected readonly UpdateServer m_clsServer;

    protected ServerTestBase(string strFtpUser, string strFtpPass)
    {
        m_strTemp = Directory.CreateTempSubdirectory().FullName;
        m_strServerRoot = Path.Combine(m_strTemp, "srv");
        Directory.CreateDirectory(Path.Combine(m_strServerRoot, "files"));
        cyrania.CommonConst.m_strAppPath = Path.Combine(m_strTemp, "app");
        Directory.CreateDirectory(cyrania.CommonConst.m_strAppPath);
        m_clsServer = new UpdateServer(m_strServerRoot, strFtpUser, strFtpPass);
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", m_clsServer.HttpPort);
    }

    /// <summary>サーバにファイルを置く / puts a file under the stand-in's root</summary>
    protected string PutServerFile(string strRelPath, string strText)
    {
        string strPath = Path.Combine(m_strServerRoot, strRelPath);
        Directory.CreateDirectory(Path.GetDirectoryName(strPath));
        File.WriteAllText(strPath, strText);
        return strPath;
    }

    /// <summary>FTPにファイルを置き、そのFILE行を返す / puts a file on FTP and gives its FILE line</summary>
    protected string FileLine(string strName, string strLocalPath, string strText)
    {
        byte[] arrData = File.ReadAllBytes(PutServerFile("files/" + strName, strText));
        return "FILE,ftp://127.0.0.1:" + m_clsServer.FtpPort + "/files/" + strName + "," + strLocalPath + "," + strName
            + "," + arrData.Length + "," + DT_LIST_DATE.ToString("yyyy-MM-dd HH:mm:ss") + "," + Convert.ToHexStringLower(MD5.HashData(arrData));
    }

    /// <summary>
    /// 入れられないFILE行: a.binはFTPに無く(アプリ側に"old a"あり)、b.binはリスト作成後に変更
    /// FILE lines that can't be installed: a.bin is not on FTP (the app folder holds "old a"), b.bin changed after the list was made
    /// </summary>
    protected string[] BadFileLines()
    {
        string strLineA = FileLine("a.bin", "/sub/", "new a");
        File.Delete(Path.Combine(m_strServerRoot, "files", "a.bin"));
        string strLineB = FileLine("b.bin", "/sub/", "new b");
        PutServerFile("files/b.bin", "changed b");
        Directory.CreateDirectory(cyrania.CommonConst.m_strAppPath + "/sub/");
        File.WriteAllText(cyrania.CommonConst.m_strAppPath + "/sub/a.bin", "old a");
        return new[] { strLineA, strLineB };
    }

    public void Dispose()
    {
        m_clsServer.Dispose();
        Directory.Delete(m_strTemp, true);
    }
}
