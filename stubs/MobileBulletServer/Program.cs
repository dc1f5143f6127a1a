// Stand-in for the app's real back end, started from the command line:
//   dotnet run --project stubs/MobileBulletServer -- --urls http://127.0.0.1:5080
//     [--required-version 45] [--board-start 2030-01-01] [--board-end 2020-01-01] [--seed FILE]
using System;
using System.Globalization;
using Microsoft.Extensions.Configuration;

namespace MobileBulletServer
{
    /// <summary>
    /// Starts the server, prints the board links, the login setting and the users, and runs until
    /// stopped.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var config = new ConfigurationBuilder().AddCommandLine(args).Build();
            var options = new ServerOptions { Urls = config["urls"] ?? "http://127.0.0.1:5080", LogCalls = true };
            options.SeedFile = config["seed"] ?? options.SeedFile;
            options.RequiredVersion = int.Parse(config["required-version"] ?? options.RequiredVersion.ToString(), CultureInfo.InvariantCulture);
            if (config["board-start"] != null)
                options.BoardStart = DateTimeOffset.Parse(config["board-start"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            if (config["board-end"] != null)
                options.BoardEnd = DateTimeOffset.Parse(config["board-end"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

            using (var server = Server.Start(options))
            {
                Console.WriteLine("MobileBullet stand-in listening on " + server.BaseUrl);
                Console.WriteLine("Login setting: ZENVOTRO_LOGIN_URL='" + server.LoginUrlFormat + "'");
                foreach (var user in server.State.Users)
                    Console.WriteLine("  " + user.Email + " / " + user.Password + "  " + server.BoardLink(user.Hashkey));
                server.WaitForShutdown();
            }
        }
    }
}
