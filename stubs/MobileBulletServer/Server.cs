// Stand-in for the app's real back end: one loopback web server with the MobileBullet SOAP service,
// the login API, the attachment files and the push registration. Used by Program from the command
// line and by the tests in-process.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MobileBulletServer
{
    /// <summary>
    /// Starts the stand-in on 127.0.0.1 (a free port when the options give port 0) with its state
    /// seeded, and stops it on Dispose.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly WebApplication m_App;

        private Server(ServerOptions options)
        {
            var url = new Uri(options.Urls);
            int port = url.Port;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = url.Host + ":" + port;
            State = new BoardState(options, BaseUrl);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(BaseUrl);
            m_App = builder.Build();
            var contentTypes = new FileExtensionContentTypeProvider();

            m_App.MapPost("/MobileBulletService/mobilebullet.svc", context => SoapEndpoint.Handle(context, State, options.LogCalls));
            m_App.MapGet("/api/Users", (string username, string password) =>
            {
                var user = State.FindUser(username, password);
                return user == null ? Results.NotFound() : Results.Text("\"" + BoardLink(user.Hashkey) + "\"", "application/json");
            });
            m_App.MapGet("/files/{name}", (string name) =>
            {
                byte[] bytes = State.GetFile(name);
                return bytes == null ? Results.NotFound() : Results.Bytes(bytes, contentTypes.TryGetContentType(name, out var type) ? type : "application/octet-stream", enableRangeProcessing: true);
            });
            m_App.MapPost("/push/Registration", async (HttpRequest request) =>
            {
                State.AddRegistration(await new StreamReader(request.Body).ReadToEndAsync());
                return Results.Ok();
            });
            m_App.StartAsync().GetAwaiter().GetResult();
        }

        public static Server Start(ServerOptions options)
        {
            return new Server(options);
        }

        /// <summary>
        /// host:port, as the board link's host and mbsvr carry it.
        /// </summary>
        public string Address { get; private set; }

        public string BaseUrl { get { return "http://" + Address; } }

        public BoardState State { get; private set; }

        /// <summary>
        /// The value for LoginClient's address setting (ZENVOTRO_LOGIN_URL).
        /// </summary>
        public string LoginUrlFormat { get { return BaseUrl + "/api/Users?username={0}&password={1}"; } }

        public string BoardLink(string hashkey)
        {
            return "intent://www.boardlink.example/x?host=" + Address + "&mbsvr=" + Address + "&hkey=" + hashkey;
        }

        public void WaitForShutdown()
        {
            m_App.WaitForShutdown();
        }

        public void Dispose()
        {
            Task.Run(() => m_App.StopAsync()).GetAwaiter().GetResult();
            ((IDisposable)m_App).Dispose();
        }
    }
}
