/*
 * Sets the player's z from numbers received over a WebSocket. Start wires up the event handlers
 * and connects. Update caches the player position and dispatches queued messages, so each message
 * is applied on the main thread using that frame's x and y.
 */
using System;
using UnityEngine;
using NativeWebSocket;
using TMPro;

public class WebSocketHandler : MonoBehaviour
{
    public Transform playerObject;
    private Vector3 currentLane;
    private WebSocket websocket;

    // Start is called before the first frame update
    async void Start()
    {
        websocket = new WebSocket("ws://localhost:8080/");

        websocket.OnOpen += () =>
        {
            websocket.SendText("GAMESOCKET");
            Debug.Log("Connection open!");
        };

        websocket.OnError += (e) =>
        {
            Debug.Log("Error! " + e);
        };

        websocket.OnClose += (e) =>
        {
            Debug.Log("Connection closed!");
        };

        websocket.OnMessage += (bytes) =>
        {
            var message = System.Text.Encoding.UTF8.GetString(bytes);
            Debug.Log("msg: " + message);
            // The number is divided by 100000, so a message of 500000 puts the player at z 5; text
            // that float.Parse cannot read throws here.
            Vector3 moveToLane = new Vector3(currentLane.x, currentLane.y, float.Parse(message) / 100000f);
            playerObject.position = Vector3.Lerp(transform.position, moveToLane, 3.0f);
        };

        InvokeRepeating("SendWebSocketMessage", 0.0f, 0.3f);

        // waiting for messages
        await websocket.Connect();
    }

    void Update()
    {
        currentLane = playerObject.position;
        websocket.DispatchMessageQueue();

    }

    async void SendWebSocketMessage()
    {
    }

    private async void OnDestroy()
    {
        await websocket.Close();
    }
}
