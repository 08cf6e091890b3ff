namespace dorvaFen.Adapter.StandardAdapter.Helpers
{
    using System.ServiceModel;

    public class ServiceClient<T> : ClientBase<T> where T : class
    {
        private bool _disposed;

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

                    _disposed = true;
                }
            }
        }
    }
}
