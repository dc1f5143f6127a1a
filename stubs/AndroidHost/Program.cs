// The host program: dotnet run --project stubs/AndroidHost -- --data-dir DIR [--link URL] [--script FILE]
// Starts the app as Android does, then reads commands (see AppHost) from the script or the terminal.
using System;
using System.IO;

namespace AndroidHost
{
   public static class Program
   {
      public static int Main(string[] args)
      {
         string dataDir = null, link = null, script = null;
         for(int i = 0; i + 1 < args.Length; i += 2)
         {
            switch(args[i])
            {
               case "--data-dir": dataDir = args[i + 1]; break;
               case "--link": link = args[i + 1]; break;
               case "--script": script = args[i + 1]; break;
               default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
         }
         if(dataDir == null || args.Length % 2 != 0)
         {
            Console.Error.WriteLine("usage: AndroidHost --data-dir DIR [--link URL] [--script FILE]");
            return 2;
         }
         using(var host = new AppHost(dataDir, AppHost.AppManifestPath))
         {
            host.Launch(link);
            TextReader input = script != null ? File.OpenText(script) : Console.In;
            bool echo = script != null || Console.IsInputRedirected;
            while(true)
            {
               if(!echo)
                  Console.Write("> ");
               string line = input.ReadLine();
               if(line == null || line.Trim() == "quit")
                  break;
               if(line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                  continue;
               if(echo)
                  Console.WriteLine("> " + line);
               Console.Write(host.Execute(line).TrimEnd('\n') + "\n");
            }
         }
         return 0;
      }
   }
}
