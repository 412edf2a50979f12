// Stand-in: starts the plain stand-ins for the PCR instrument and the instrument host service,
// which this machine lacks. Usage: dotnet run --project stubs -- <serial port path> <tcp port>
using System;
using System.Threading;

namespace Stubs
{
    /// <summary>
    /// Starts both stand-ins and runs until it is ended.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            InstrumentStub instrument = new InstrumentStub(args[0]);
            HostServiceStub host = new HostServiceStub(int.Parse(args[1]), args[0]);
            instrument.Start();
            host.Start();
            Console.WriteLine("stand-ins ready");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
