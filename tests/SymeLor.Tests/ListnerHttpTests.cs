using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using SymeLor.Listners;
using Xunit;

namespace SymeLor.Tests
{
    public class ListnerHttpTests
    {
        [Fact]
        public async Task AnswersEachRequestOnOneConnection()
        {
            // Port 0 lets the OS pick a free port; stopping frees it so the listener can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listner = new ListnerHttp(new[] { $"http://127.0.0.1:{port}/" });

            listner.Start();

            using (var client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) })
            {
                // The second request goes through the same client, so it checks that the listener
                // still answers after the first.
                Assert.Equal("Message Content", await client.GetStringAsync($"http://127.0.0.1:{port}/cash"));
                Assert.Equal("Message Content", await client.GetStringAsync($"http://127.0.0.1:{port}/cash"));
            }
            listner.Stop();
        }
    }
}
