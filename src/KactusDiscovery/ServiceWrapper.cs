using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the proxy for the service contract T at the application server's host and port, and
    /// the endpoint is named after the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var factory = new ChannelFactory<T>(binding,
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = (T)new TransportFaultProxy(factory.CreateChannel(), binding.SendTimeout).GetTransparentProxy();
        }

        /// <summary>
        /// Under Mono a session that the server has ended fails the next call with a
        /// TimeoutException long before the timeout runs out, and the calls after it with an
        /// IOException. Both are raised as the CommunicationException that .NET raises there, so
        /// the callers reconnect as they do for any lost session. A call that times out aborts the
        /// channel, as .NET faults it, so that a late reply can't answer the next call, and the
        /// calls after it raise a CommunicationException too.
        /// </summary>
        class TransportFaultProxy : RealProxy, IRemotingTypeInfo
        {
            readonly object channel;
            readonly TimeSpan timeout;
            bool timedOut;

            public TransportFaultProxy(object channel, TimeSpan timeout) : base(typeof(T))
            {
                this.channel = channel;
                this.timeout = timeout;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsInstanceOfType(channel);
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var args = call.Args;
                var watch = Stopwatch.StartNew();
                try
                {
                    var result = call.MethodBase.Invoke(channel, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    var fault = ex.InnerException;
                    if (fault is TimeoutException)
                    {
                        timedOut = true;
                        ((ICommunicationObject)channel).Abort();
                    }
                    if (fault is IOException || (fault is TimeoutException && watch.Elapsed < timeout) || (fault is ObjectDisposedException && timedOut))
                        fault = new CommunicationException(fault.Message, fault);
                    return new ReturnMessage(fault, call);
                }
            }
        }
    }
}
