using System;
using System.Net;

/// <summary>An HTTP server on a free loopback port that answers each request with the given handler.</summary>
internal static class LocalHttp
{
    public static HttpListener Serve(Action<HttpListenerContext> answer, out string root)
    {
        var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        root = "http://localhost:" + port + "/";
        var http = new HttpListener();
        http.Prefixes.Add(root);
        http.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); } catch (Exception) { return; }
                answer(context);
                context.Response.Close();
            }
        });
        return http;
    }
}
