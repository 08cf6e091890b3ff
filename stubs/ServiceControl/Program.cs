// Stand-in for the Windows "sc" command: registers, starts, stops and queries services through
// the ServiceController stand-in beside it.
using System.IO;

namespace System.ServiceProcess
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "create")
            {
                ServiceController.Create(args[1], Path.GetFullPath(args[2]), args[1]);
            }
            else if (args.Length == 2 && (args[0] == "start" || args[0] == "stop" || args[0] == "query"))
            {
                using (var service = new ServiceController(args[1]))
                {
                    if (args[0] == "start")
                    {
                        service.Start();
                        // Waits up to 30 seconds for Running, unlike sc start, which returns once
                        // the start request is sent.
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                    else if (args[0] == "stop")
                    {
                        service.Stop();
                    }
                    Console.WriteLine("{0}: {1}", args[1], service.Status);
                }
            }
            else
            {
                Console.WriteLine("usage: ServiceControl.exe create NAME IMAGEPATH | start NAME | stop NAME | query NAME");
                return 1;
            }
            return 0;
        }
    }
}
