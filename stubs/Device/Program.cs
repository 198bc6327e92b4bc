// Stand-in for the phone's screen and touch: the console that runs the app on the stand-in phone,
// prints its screen as text and reads touches and keys as commands from standard input.
using System;
using System.IO;
using TorteTra.DeviceConsole;

namespace TorteTra.DeviceConsole
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = "device-data";
            bool clean = false;
            bool online = true;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data":
                        if (i + 1 >= args.Length)
                        {
                            return usage();
                        }
                        dataDir = args[++i];
                        break;
                    case "--clean":
                        clean = true;
                        break;
                    case "--offline":
                        online = false;
                        break;
                    default:
                        return usage();
                }
            }

            var driver = new DeviceDriver();
            driver.Output += text => Console.Out.WriteLine(text);
            Console.Out.WriteLine("device: files in " + Path.GetFullPath(dataDir) + (clean ? ", clean" : "")
                + (online ? "" : ", network off"));
            driver.Start(dataDir, clean, online);
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string command = line.Trim();
                if (command.Length == 0 || command.StartsWith("#"))
                {
                    continue;
                }
                if (command == "quit" || command == "exit")
                {
                    break;
                }
                driver.Run(command);
            }
            driver.Stop();
            return 0;
        }

        private static int usage()
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/Device -- [--data DIR] [--clean] [--offline]");
            Console.Error.WriteLine("  --data DIR  the phone's folder for the app's files, kept between runs (default ./device-data)");
            Console.Error.WriteLine("  --clean     delete that folder first");
            Console.Error.WriteLine("  --offline   start with the network off (\"network on\" turns it on)");
            Console.Error.WriteLine("commands on stdin: tap TEXT, pull, scroll, back, drawer, network on|off, home, resume, launch,");
            Console.Error.WriteLine("  token [VALUE], push JSON, open N, wait SECONDS, quit");
            return 2;
        }
    }
}
