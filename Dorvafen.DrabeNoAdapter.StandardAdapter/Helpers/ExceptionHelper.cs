/*
 * Turns an exception into a FaultException<ServiceFault> for a WCF caller, passing it to
 * LogHelper.WriteException first, and returns the fault for the caller to throw. A fault of
 * exactly that type comes back unchanged. The message-only overload wraps a new Exception, so both
 * overloads share one logging and wrapping path.
 */
namespace dorvaFen.Adapter.StandardAdapter.Helpers
{
    using System;
    using System.ServiceModel;
    using dorvaFen.Adapter.Common.Helpers;
    using Dorvafen.DrabeNo.DataContracts;

	public class ExceptionHelper
    {
        public static FaultException<ServiceFault> HandleException(Exception ex, string errorCode, string errorMessage, ServiceName serviceName = ServiceName.SSAdatper)
        {
            LogHelper.WriteException(ex);

            if (ex.GetType() == typeof(FaultException<ServiceFault>))
            {
                return (FaultException<ServiceFault>)ex;
            }

            // The original exception's message goes into the fault detail, while errorMessage also
            // becomes the fault reason.
            var serviceFault = new ServiceFault(errorCode, errorMessage, ex.Message, serviceName.ToString());
            return new FaultException<ServiceFault>(serviceFault, new FaultReason(errorMessage));
        }

        public static FaultException<ServiceFault> HandleException(string errorCode, string errorMessage, ServiceName serviceName = ServiceName.SSAdatper)
        {
            return HandleException(new Exception(errorMessage), errorCode, errorMessage, serviceName);
        }
    }
}
