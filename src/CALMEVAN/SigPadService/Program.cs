/*
 * Registers a SigPadWorker with SimpleService, then starts the service with the given arguments.
 */
using System.Net.Sockets;
using BELBEVIO.Simple;
using Topaz;

namespace CALMEVAN.SigPadService
{
    class Program
    {
        static void Main(string[] args)
        {

            SimpleService.Worker = new SigPadWorker();
            SimpleService.Start(args);
        }
    }
}
