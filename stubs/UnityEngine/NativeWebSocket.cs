// Stand-in for the NativeWebSocket package, over .NET's ClientWebSocket: the members WebSocketHandler calls.
// Received messages queue until DispatchMessageQueue fires OnMessage on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;

namespace NativeWebSocket;

public class WebSocket
{
    readonly ClientWebSocket socket = new();
    readonly ConcurrentQueue<byte[]> received = new();
    readonly Uri uri;
    public event Action OnOpen;
    public event Action<string> OnError;
    public event Action<int> OnClose;
    public event Action<byte[]> OnMessage;

    public WebSocket(string url) => uri = new Uri(url);

    /// <summary>Connects, then receives until the socket closes.</summary>
    public async Task Connect()
    {
        try
        {
            await socket.ConnectAsync(uri, default);
            OnOpen?.Invoke();
            var buffer = new byte[4096];
            var message = new MemoryStream();
            for (var r = await socket.ReceiveAsync(buffer, default); r.MessageType != WebSocketMessageType.Close; r = await socket.ReceiveAsync(buffer, default))
            {
                message.Write(buffer, 0, r.Count);
                if (r.EndOfMessage) { received.Enqueue(message.ToArray()); message.SetLength(0); }
            }
        }
        catch (Exception e) { OnError?.Invoke(e.Message); }
        // OnClose gets the close status as an int here, Empty when none arrived; NativeWebSocket
        // passes a WebSocketCloseCode value.
        OnClose?.Invoke((int)(socket.CloseStatus ?? WebSocketCloseStatus.Empty));
    }

    public void DispatchMessageQueue()
    {
        while (received.TryDequeue(out var message)) OnMessage?.Invoke(message);
    }

    public Task SendText(string message) => socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, default);

    public async Task Close()
    {
        try { if (socket.State == WebSocketState.Open) await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default); }
        catch (Exception e) { OnError?.Invoke(e.Message); }
    }
}
