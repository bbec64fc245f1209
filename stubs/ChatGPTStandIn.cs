// Stand-in for OpenAI's chat-completions service, which can't be reached here: a small HTTP server on 127.0.0.1
// whose reply is computed from the prompt it receives (its line count and its last line).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public static class ChatGPTStandIn
{
    // starts the server on a free port of this machine and returns its base address
    public static string Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/v1/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
                Answer(await listener.GetContextAsync());
        });
        return url;
    }
    static void Answer(HttpListenerContext context)
    {
        // No key is checked here, unlike the OpenAI API, which refuses requests without a valid
        // key.
        string request = new StreamReader(context.Request.InputStream).ReadToEnd();
        string prompt = JsonDocument.Parse(request).RootElement.GetProperty("messages")[0].GetProperty("content").GetString();
        string[] lines = prompt.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        string reply = $"Summary of {lines.Length} lines, ending with: {lines[lines.Length - 1]}";
        var response = new { choices = new[] { new { message = new { role = "assistant", content = reply } } } };
        byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(response));
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
