// Stand-in for the update servers, used by the tests only (not shipped).
// HTTP: a web proxy on this machine; the test points WebRequest.DefaultWebProxy at it, so the
//       addresses the code names (any host) are served from <root>/<host>/<path> (index.html
//       for a folder), 404 otherwise.
// FTP:  FubarDev.FtpServer on 127.0.0.1, rooted in <root>, for the one user and password given.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs
{
    /// <summary>
    /// アップデートサーバの代替(HTTPプロキシ + FTP) / stand-in for the HTTP and FTP update servers
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        private readonly string m_strRoot;
        private readonly HttpListener m_clsHttp = new HttpListener();
        private readonly ServiceProvider m_clsServices;
        private readonly IFtpServerHost m_clsFtpHost;

        /// <summary>HTTPプロキシのポート / port of the HTTP proxy</summary>
        public int HttpPort { get; }
        /// <summary>FTPのポート / port of the FTP server</summary>
        public int FtpPort { get; }

        public UpdateServer(string strRoot, string strFtpUser, string strFtpPass)
        {
            m_strRoot = strRoot;

            HttpPort = GetFreePort();
            m_clsHttp.Prefixes.Add("http://*:" + HttpPort + "/");
            m_clsHttp.Start();
            Task.Run(HttpLoop);

            FtpPort = GetFreePort();
            var clsServices = new ServiceCollection();
            clsServices.Configure<DotNetFileSystemOptions>(opt => opt.RootPath = strRoot);
            clsServices.Configure<FtpServerOptions>(opt => { opt.ServerAddress = "127.0.0.1"; opt.Port = FtpPort; });
            clsServices.AddSingleton<IMembershipProvider>(new FtpUserCheck(strFtpUser, strFtpPass));
            clsServices.AddFtpServer(builder => builder.UseDotNetFileSystem());
            m_clsServices = clsServices.BuildServiceProvider();
            m_clsFtpHost = m_clsServices.GetRequiredService<IFtpServerHost>();
            m_clsFtpHost.StartAsync(CancellationToken.None).Wait();
        }

        /// <summary>空いているポート / a port nothing listens on</summary>
        public static int GetFreePort()
        {
            var clsListener = new TcpListener(IPAddress.Loopback, 0);
            clsListener.Start();
            int intPort = ((IPEndPoint)clsListener.LocalEndpoint).Port;
            clsListener.Stop();
            return intPort;
        }

        private async Task HttpLoop()
        {
            while (m_clsHttp.IsListening)
            {
                HttpListenerContext clsContext;
                try
                {
                    clsContext = await m_clsHttp.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Uri clsUrl = clsContext.Request.Url;
                string strRelPath = Uri.UnescapeDataString(clsUrl.AbsolutePath).TrimStart('/');
                if (strRelPath == "" || strRelPath.EndsWith("/"))
                {
                    strRelPath += "index.html";
                }
                string strPath = Path.Combine(m_strRoot, clsUrl.Host, strRelPath);
                if (File.Exists(strPath))
                {
                    byte[] arrData = File.ReadAllBytes(strPath);
                    clsContext.Response.StatusCode = 200;
                    clsContext.Response.ContentLength64 = arrData.Length;
                    clsContext.Response.OutputStream.Write(arrData, 0, arrData.Length);
                }
                else
                {
                    clsContext.Response.StatusCode = 404;
                }
                clsContext.Response.Close();
            }
        }

        public void Dispose()
        {
            m_clsHttp.Close();
            m_clsFtpHost.StopAsync(CancellationToken.None).Wait();
            m_clsServices.Dispose();
        }

        /// <summary>
        /// 指定のユーザとパスワードだけを通す / accepts only the given user and password
        /// </summary>
        private sealed class FtpUserCheck : IMembershipProvider
        {
            private readonly string m_strUser;
            private readonly string m_strPass;

            public FtpUserCheck(string strUser, string strPass)
            {
                m_strUser = strUser;
                m_strPass = strPass;
            }

            public Task<MemberValidationResult> ValidateUserAsync(string strUser, string strPass)
            {
                if (strUser != m_strUser || strPass != m_strPass)
                {
                    return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
                }
                var clsUser = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, strUser) }, "ftp"));
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, clsUser));
            }
        }
    }
}
