using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Fentevan.Service;
using RenrenApi;
using Xunit;

// The services keep static state (busy count, paging, settings, storage): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fentevan.Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in server on a free loopback port, an empty store, the
    /// settings pointed at the server, and the UI dispatcher as this thread's context.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        private readonly UiDispatcher dispatcher = new TestDispatcher();
        private readonly RenrenServer server;

        protected StandInTest()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server = new RenrenServer(address, Path.Combine(AppContext.BaseDirectory, "Data.xml"));
            server.Start();

            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            Settings.ApiUrl = address + "restserver.do";
            Settings.AccessToken = "token-1001";
            Settings.CacheEnabled = false;
            SynchronizationContext.SetSynchronizationContext(dispatcher);
        }

        /// <summary>
        /// Runs the replies on this thread until every request has ended.
        /// </summary>
        protected void Pump()
        {
            Assert.True(dispatcher.PumpUntilIdle(TimeSpan.FromSeconds(20)));
        }

        protected void StopServer()
        {
            server.Stop();
        }

        /// <summary>
        /// xunit wraps this thread's context and posts its own continuation to it after the test
        /// has stopped pumping; the app posts nothing while the services are idle, so what comes
        /// then runs on the thread pool.
        /// </summary>
        private class TestDispatcher : UiDispatcher
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                if (FentevanService.State == ServiceState.Idle)
                {
                    ThreadPool.QueueUserWorkItem(_ => d(state));
                }
                else
                {
                    base.Post(d, state);
                }
            }
        }

        public void Dispose()
        {
            server.Stop();
            SynchronizationContext.SetSynchronizationContext(null);
        }
    }
}
