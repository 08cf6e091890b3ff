/*
 * Turns exceptions into FaultException<ServiceFault> for WCF callers, logging the original before
 * wrapping it. The shorter overloads feed the first one, either using the code "EC9001" or
 * building an Exception from the message. A failure while logging is swallowed, so logging never
 * replaces the fault being built.
 */
using System;
using System.ServiceModel;
using dorvaFen.Adapter.Common.Helpers;
using Dorvafen.DrabeNo.DataContracts;

namespace dorvaFen.Adapter.Comms.Helpers
{
    public class ServiceFaultHelper
    {
        public static FaultException<ServiceFault> HandleException(Exception ex, string errorCode, string errorMessage,
            ServiceName serviceName = ServiceName.DrabeNoAdapter)
        {
            // Only an exact type match passes through, and it is neither logged nor changed;
            // subclasses are wrapped like any other exception.
            if (ex.GetType() == typeof(FaultException<ServiceFault>))
            {
                return ex as FaultException<ServiceFault>;
            }

            try
            {
                LogHelper.WriteException(ex);
            }
            catch (Exception)
            {
            }

            // The ServiceFault carries the code, the message, the original exception's text and
            // the service name, while the FaultReason carries only errorMessage.
            return new FaultException<ServiceFault>(
                new ServiceFault(errorCode, errorMessage, ex.Message, serviceName.ToString()),
                new FaultReason(errorMessage));
        }

        public static FaultException<ServiceFault> HandleException(Exception ex, string errorMessage, ServiceName serviceName)
        {
            return HandleException(ex, "EC9001", errorMessage, serviceName);
        }

        public static FaultException<ServiceFault> HandleException(string errorCode, string errorMessage, ServiceName serviceName = ServiceName.DrabeNoAdapter)
        {
            return HandleException(new Exception(errorMessage), errorCode, errorMessage, serviceName);
        }

        /// <summary>
        /// This overload only logs, then returns the same exception object.
        /// </summary>
        [Obsolete("This attempt at overload does not return a FaultException<ServiceFault>. Please reconsider its use. PS add ServiceName as 2nd param to fix", false)]
        public static Exception HandleException(Exception ex)
        {
            try
            {
                LogHelper.WriteException(ex);
            }
            catch (Exception)
            {
            }

            return ex;
        }
    }
}
