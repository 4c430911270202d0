// Stand-in network scanner (not part of the program): the command line that starts it.
using System;
using System.Threading;

namespace ScannerDevice
{
    public static class Program
    {
        /// <summary>Switches: --port N, --name TEXT, --no-wsscan, --no-ledm, --feeder-empty,
        /// --pages N, --uuid URN, --computer.</summary>
        public static Options Parse(string[] args)
        {
            var o = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": o.HttpPort = int.Parse(args[++i]); break;
                    case "--name": o.Name = args[++i]; break;
                    case "--no-wsscan": o.WSScan = false; break;
                    case "--no-ledm": o.Ledm = false; break;
                    case "--feeder-empty": o.FeederLoaded = false; break;
                    case "--pages": o.FeederPages = int.Parse(args[++i]); break;
                    case "--uuid": o.Uuid = args[++i]; break;
                    case "--computer": o.Computer = true; break;
                    default: throw new ArgumentException("unknown switch " + args[i]);
                }
            }
            return o;
        }

        public static void Main(string[] args)
        {
            using (var d = new Device(Parse(args)))
            {
                d.Start();
                Console.WriteLine("stand-in scanner '" + d.Options.Name + "' on " + d.HttpAddress);
                new ManualResetEvent(false).WaitOne();
            }
        }
    }
}
