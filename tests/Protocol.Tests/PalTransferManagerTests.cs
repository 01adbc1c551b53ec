/*
 * Sends one request through TransferManager with the HTTP exchange manager registered in
 * DependencyService, against a local HttpListener. The listener answers with the request's method
 * and body joined by a colon. The test passes when that answer arrives through OnDataReceived.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using HAL.TransferClient.Http;
using HAL.TransferClient.Interfaces;
using PAL.TransferStream;
using UTIL.DependencyService;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // DependencyService is static

public class PalTransferManagerTests
{
    [Fact]
    public async Task TransferManager_PostsToDiscoveredHostAndHandsBackTheAnswer()
    {
        // If DependencyService refuses the registration with UnauthorizedAccessException, the
        // refusal is ignored and the instance it already holds is used.
        try { DependencyService.Register<IExchangeManager, HttpExchangeManager>(true); }
        catch (UnauthorizedAccessException) { }
        // Binding port 0 lets the operating system pick a free port, which is released at once for
        // the HttpListener to take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new HttpListener();
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        var serve = Task.Run(async () =>
        {
            var context = await server.GetContextAsync();
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + ":" + body);
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        });

        var host = new Uri($"http://127.0.0.1:{port}/share/post");
        var manager = new TransferManager();
        string received = null;
        manager.OnDataReceived += (s, e) => received = e;
        // Errors land in the same variable with a prefix, so a failed request shows its message in
        // the final assertion.
        manager.OnError += (s, e) => received = "error: " + e.Error.Message;
        // Discovery is run over the target URI before sending, so the manager knows the host the
        // request goes to.
        manager.StartDiscovery(new[] { host.ToString() });
        manager.StopDiscovery();
        await manager.SendRequest(new TransferRequest(host, "{\"key\":1}"));
        // Awaiting the server task surfaces any exception thrown while serving.
        await serve;

        // The expected text shows the body was sent with POST.
        Assert.Equal("POST:{\"key\":1}", received);
    }
}
