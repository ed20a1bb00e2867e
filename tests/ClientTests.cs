/*
 * Checks how Client delivers replies to KPI.getIUU requests. Callbacks run only when the test
 * thread calls NetworkHandler.updateDispose. A transport failure goes to the handler set with
 * registExceptionHandler, if there is one, in place of the request's own callback. Because
 * Client's endpoint and handler are static, each test sets the endpoint itself and Dispose clears
 * the handler.
 */
using System;
using System.Threading;
using com.quaretra.project.client.command;
using Xunit;

namespace Tests
{
    public class ClientTests : IDisposable
    {
        public void Dispose()
        {
            // The handler is static, so one registered by a test would reach later tests unless it
            // is cleared here.
            Client.registExceptionHandler(null);
        }

        [Fact]
        public void CallbackRunsOnlyInUpdateDisposeOnTheCallingThread()
        {
            int port = Host.FreePort();
            using (var server = Host.StartServer(port))
            {
                Client.endpoint = "http://localhost:" + port + "/api";
                Client.NetworkHandler answered = null;
                int thread = 0;
                KPI.getIUU(handle => { answered = handle; thread = Environment.CurrentManagedThreadId; }, 2026, 11);

                // The test waits until the server has logged the request and then 100 ms more,
                // which gives the reply time to arrive. The null check after that shows that
                // arrival alone does not run the callback.
                SpinWait.SpinUntil(() => server.Log.Count == 1, 5000);
                Thread.Sleep(100);
                Assert.Null(answered);
                // Every spin calls updateDispose on the test thread, and the callback runs there,
                // which the thread id check confirms.
                SpinWait.SpinUntil(() => { Client.NetworkHandler.updateDispose(); return answered != null; }, 5000);

                Assert.True(answered.isSucceed);
                Assert.Equal(Environment.CurrentManagedThreadId, thread);
            }
        }

        [Fact]
        public void TransportFailureGoesToTheExceptionHandlerWhereThereIsOne()
        {
            // Nothing listens on the fresh port, so the request fails in transport rather than
            // getting an error reply.
            Client.endpoint = "http://localhost:" + Host.FreePort() + "/api";
            Client.NetworkHandler direct = null;
            Client.NetworkHandler caught = null;
            Client.registExceptionHandler(handle => caught = handle);
            KPI.getIUU(handle => direct = handle, 2026, 11);
            SpinWait.SpinUntil(() => { Client.NetworkHandler.updateDispose(); return caught != null; }, 5000);
            Assert.Null(direct);
            Assert.Equal((int)Client.RESULT_CODES.NETWORK.FAILED, caught.code);
            Assert.False(caught.isSucceed);

            // Once the handler is cleared, the same failure goes to the request's own callback.
            Client.registExceptionHandler(null);
            KPI.getIUU(handle => direct = handle, 2026, 11);
            SpinWait.SpinUntil(() => { Client.NetworkHandler.updateDispose(); return direct != null; }, 5000);
            Assert.Equal((int)Client.RESULT_CODES.NETWORK.FAILED, direct.code);
        }
    }
}
