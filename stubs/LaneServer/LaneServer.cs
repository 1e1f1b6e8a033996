// Stand-in for the lane server the game connects to: it listens for WebSocket clients on localhost:8080,
// keeps each client that says GAMESOCKET, and sends each line typed on its standard input to them.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;

public static class LaneServer
{
    /// <summary>The clients that said GAMESOCKET.</summary>
    public static readonly List<WebSocket> Clients = new();

    public static HttpListener Start()
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:8080/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
                try { _ = Serve((await (await listener.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket); }
                catch (Exception e) when (listener.IsListening) { Console.WriteLine(e.Message); }
                catch (Exception) { }
        });
        return listener;
    }

    static async Task Serve(WebSocket socket)
    {
        var buffer = new byte[1024];
        try
        {
            for (var r = await socket.ReceiveAsync(buffer, default); r.MessageType != WebSocketMessageType.Close; r = await socket.ReceiveAsync(buffer, default))
                if (Encoding.UTF8.GetString(buffer, 0, r.Count) == "GAMESOCKET")
                {
                    lock (Clients) Clients.Add(socket);
                    Console.WriteLine("A game said GAMESOCKET");
                }
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
        }
        catch (WebSocketException) { }
        lock (Clients) Clients.Remove(socket);
    }

    /// <summary>Sends the text to every client that said GAMESOCKET.</summary>
    public static async Task Send(string text)
    {
        WebSocket[] clients;
        lock (Clients) clients = Clients.ToArray();
        foreach (var socket in clients)
            try { await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, default); }
            catch (Exception e) { Console.WriteLine("Send failed: " + e.Message); }
    }

    static async Task Main()
    {
        Start();
        Console.WriteLine("Lane server on ws://localhost:8080/: type 400000, 500000 or 600000 to move the player");
        for (string line; (line = Console.ReadLine()) != null;) await Send(line.Trim());
    }
}
