// Stand-in for the licence service that LisansClientClass talks to over WebSocket:
//   dotnet run --project stubs/LisansServis -- PORT UPDATEDIR
// As a licence server's stand-in it always refuses a licence: a licence request (the PostData JSON)
// is answered {"controlkey":"error: ..."} with the reason. "downloadupdate#UYGULAMANO#FLAG#" is
// answered with the bytes of UPDATEDIR/FLAG.exe as one binary message, or "error: ..." without it.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

int port = int.Parse(args[0]);
string updateDir = Path.GetFullPath(args.Length > 1 ? args[1] : ".");
WebApplicationBuilder builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
WebApplication app = builder.Build();
app.Urls.Add("http://127.0.0.1:" + port);
app.UseWebSockets();
app.Run(async context =>
{
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
    byte[] buffer = new byte[64 * 1024];
    while (socket.State == WebSocketState.Open)
    {
        MemoryStream message = new MemoryStream();
        WebSocketReceiveResult received;
        do
        {
            received = await socket.ReceiveAsync(buffer, CancellationToken.None);
            message.Write(buffer, 0, received.Count);
        } while (!received.EndOfMessage);
        if (received.MessageType == WebSocketMessageType.Close)
        {
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            break;
        }
        string request = Encoding.UTF8.GetString(message.ToArray());
        Console.WriteLine("request: " + request);
        if (request.StartsWith("downloadupdate#"))
        {
            string flag = request.Split('#')[2];
            string file = Path.Combine(updateDir, flag + ".exe");
            if (flag.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file))
            {
                await socket.SendAsync(await File.ReadAllBytesAsync(file), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            else
            {
                await SendText(socket, "error: " + flag + ".exe güncelleme dosyası yok");
            }
        }
        else
        {
            await SendText(socket, JsonSerializer.Serialize(new { controlkey = "error: " + Refusal(request) }));
        }
    }
});
app.Run();

static string Refusal(string request)
{
    try
    {
        JsonNode json = JsonNode.Parse(request);
        return "Lisans verilmedi: uygulama " + json["uygulamano"] + ", versiyon " + json["versiyon"]
            + ", terminal " + json["domainName"] + json["clientName"] + json["username"] + " (" + json["cihazturu"] + ")";
    }
    catch (JsonException)
    {
        return "Lisans isteği anlaşılamadı";
    }
}

static Task SendText(WebSocket socket, string text) =>
    socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
