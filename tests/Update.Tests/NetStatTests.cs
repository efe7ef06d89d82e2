/*
 * Checks NetStat's online and maintenance checks through the local proxy. A NetStat instance keeps
 * its first answer, while a new instance checks again.
 */
using System.IO;
using System.Net;
using cyrania;
using cyrania.Cls.Net;
using Stubs;
using Xunit;

namespace UpdateTests
{
    /// <summary>
    /// オンライン・メンテナンスチェック / the online and maintenance checks
    /// </summary>
    [Collection("Program")]
    public class NetStatTests : ServerTestBase
    {
        public NetStatTests() : base(CommonConst.FTP_USER, CommonConst.FTP_PASS)
        {
        }

        [Fact]
        public void CheckOnline_TrueOn200_FalseWhenRefused_CachedPerInstance()
        {
            // The page the online check requests is served from this file, so the check gets a 200
            // response.
            PutServerFile("google.co.jp/index.html", "ok");
            NetStat clsNetStat = new NetStat();
            Assert.True(clsNetStat.CheckOnline());

            // 接続を拒否するプロキシ(空きポート) / a free port, so the proxy refuses the connection
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", UpdateServer.GetFreePort());

            // The same instance still says online even though the proxy now refuses connections. A
            // new instance sees the refusal and reports offline.
            Assert.True(clsNetStat.CheckOnline());
            Assert.False(new NetStat().CheckOnline());
        }

        [Fact]
        public void CheckMaint_TrueOnlyWhenMaintDatStartsWith1_CachedPerInstance()
        {
            // maint.dat is served through the proxy. Only content starting with "1" means
            // maintenance, while "0", an empty file or a missing file each give false.
            string strMaint = PutServerFile("downloads.example/cyrania/maint.dat", "1");
            NetStat clsNetStat = new NetStat();
            Assert.True(clsNetStat.CheckMaint());

            File.WriteAllText(strMaint, "0");
            // The first instance still reports maintenance after the file changes to "0", because
            // it keeps its first answer.
            Assert.True(clsNetStat.CheckMaint());
            Assert.False(new NetStat().CheckMaint());

            File.WriteAllText(strMaint, "");
            Assert.False(new NetStat().CheckMaint());

            File.Delete(strMaint);
            Assert.False(new NetStat().CheckMaint());
        }
    }
}
