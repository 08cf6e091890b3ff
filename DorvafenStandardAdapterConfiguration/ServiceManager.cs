/*
 * Reads, stops, starts and restarts a Windows service by name through ServiceController, waiting
 * for the target state. Each call opens its own controller and disposes it on return. StopService
 * and StartService send nothing when the service is already in or heading to the target state.
 * WaitForStatus throws a timeout exception when the state is not reached in time.
 */
using System;
using System.ServiceProcess;

namespace Dorvafen.StandardAdapter.Configuration.UI
{
    public class ServiceManager
    {
        public static ServiceControllerStatus ServiceStatus(string serviceName, int timeoutMilliseconds)
        {
            using (var service = new ServiceController(serviceName))
            {
                return service.Status;
            }
        }

        public static void StopService(string serviceName, int timeoutMilliseconds)
        {
            using (var service = new ServiceController(serviceName))
            {
                var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                // A stop already pending is left alone, and in that case the method returns
                // without waiting.
                if (service.Status != ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.StopPending)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
            }
        }

        public static void StartService(string serviceName, int timeoutMilliseconds)
        {
            using (var service = new ServiceController(serviceName))
            {
                var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                // A start already pending is left alone, and in that case the method returns
                // without waiting.
                if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
        }

        public static void RestartService(string serviceName, int timeoutMilliseconds)
        {
            using (var service = new ServiceController(serviceName))
            {
                // The start time is taken so that the time spent stopping can be taken out of the
                // start's budget.
                int startedTicks = Environment.TickCount;

                var timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                // A service that is already stopped is only started.
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }

                // count the rest of the timeout
                int stoppedTicks = Environment.TickCount;
                // Example: with 30000 ms and a stop that takes 12000 ms, the start gets 18000 ms.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (stoppedTicks - startedTicks));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
        }
    }
}
