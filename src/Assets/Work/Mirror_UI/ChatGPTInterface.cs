/*
 * Sends one prompt as a single user message to a chat-completions endpoint and returns the text of
 * the first choice. The address and the key are read from environment variables on every call, so
 * they can be set after startup, as Host.Setup does for OPENAI_BASE_URL.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public static class ChatGPTInterface
{
    static readonly HttpClient client = new HttpClient();
    // settings: OPENAI_API_KEY, and OPENAI_BASE_URL for another address than the official API
    public static async Task<string> GetCompletion(string prompt)
    {
        string baseUrl = Environment.GetEnvironmentVariable("OPENAI_BASE_URL") ?? "https://api.openai.com/v1";
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, baseUrl.TrimEnd('/') + "/chat/completions");
        request.Headers.Add("Authorization", "Bearer " + Environment.GetEnvironmentVariable("OPENAI_API_KEY"));
        var body = new { model = "gpt-3.5-turbo", messages = new[] { new { role = "user", content = prompt } } };
        request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
        HttpResponseMessage response = await client.SendAsync(request);
        response.EnsureSuccessStatusCode();
        using (JsonDocument reply = JsonDocument.Parse(await response.Content.ReadAsStringAsync()))
        {
            return reply.RootElement.GetProperty("choices")[0].GetProperty("message").GetProperty("content").GetString();
        }
    }
}
