/*
 * Wraps a WCF ClientBase so callers can use the channel through Proxy inside a using block.
 * Dispose picks Abort or Close by channel state, and falls back to Abort when Close throws, so an
 * exception from Close does not escape Dispose.
 */
namespace dorvaFen.Adapter.StandardAdapter.Helpers
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Disposal goes through Dispose(bool), so a faulted client is aborted rather than closed.
    /// </summary>
    public class ServiceClient<T> : ClientBase<T>, IDisposable where T : class
    {
        private bool _disposed;

        /// <summary>
        /// The endpoint configuration name is the contract's full type name, so the configuration
        /// needs an endpoint with that name.
        /// </summary>
        public ServiceClient() : base(typeof(T).FullName)
        {
        }

        public ServiceClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public T Proxy
        {
            get
            {
                return Channel;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (State == CommunicationState.Faulted)
                    {
                        Abort();
                    }
                    else
                    {
                        try
                        {
                            Close();
                        }
                        catch
                        {
                            Abort();
                        }
                    }

                    // Set only on the disposing path, so a second Dispose call does nothing.
                    _disposed = true;
                }
            }
        }
    }
}
