using System.IO;
using System.Net;
using System.Net.Sockets;
using cyrania;
using cyrania.Cls.Net;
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
            PutServerFile("google.co.jp/index.html", "ok");
            NetStat clsNetStat = new NetStat();
            Assert.True(clsNetStat.CheckOnline());

            // 接続を拒否するプロキシ / a proxy port that refuses the connection
            TcpListener clsClosed = new TcpListener(IPAddress.Loopback, 0);
            clsClosed.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)clsClosed.LocalEndpoint).Port);
            clsClosed.Stop();

            Assert.True(clsNetStat.CheckOnline());
            Assert.False(new NetStat().CheckOnline());
        }

        [Fact]
        public void CheckMaint_TrueOnlyWhenMaintDatStartsWith1_CachedPerInstance()
        {
            string strMaint = PutServerFile("downloads.example/cyrania/maint.dat", "1");
            NetStat clsNetStat = new NetStat();
            Assert.True(clsNetStat.CheckMaint());

            File.WriteAllText(strMaint, "0");
            Assert.True(clsNetStat.CheckMaint());
            Assert.False(new NetStat().CheckMaint());

            File.Delete(strMaint);
            Assert.False(new NetStat().CheckMaint());
        }
    }
}
