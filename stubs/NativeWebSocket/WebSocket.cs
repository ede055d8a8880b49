// Stand-in for NativeWebSocket's WebSocket, over System.Net.WebSockets.ClientWebSocket: every event (open, message, error,
// close) is queued by the network side and delivered by DispatchMessageQueue on the caller's (main) thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public enum WebSocketState { Connecting, Open, Closing, Closed }
    /// <summary>
    /// Only four close codes are named here, while NativeWebSocket's enum also names others, such
    /// as protocol and server errors. Any other status cast in Connect therefore reaches OnClose as
    /// an unnamed number.
    /// </summary>
    public enum WebSocketCloseCode { NotSet = 0, Normal = 1000, Away = 1001, Abnormal = 1006 }
    public delegate void WebSocketOpenEventHandler();
    public delegate void WebSocketMessageEventHandler(byte[] data);
    public delegate void WebSocketErrorEventHandler(string errorMsg);
    public delegate void WebSocketCloseEventHandler(WebSocketCloseCode closeCode);

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket ws = new ClientWebSocket();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
        public event WebSocketOpenEventHandler OnOpen;
        public event WebSocketMessageEventHandler OnMessage;
        public event WebSocketErrorEventHandler OnError;
        public event WebSocketCloseEventHandler OnClose;

        public WebSocket(string url) { uri = new Uri(url); }

        public WebSocketState State
        {
            get
            {
                switch (ws.State)
                {
                    case System.Net.WebSockets.WebSocketState.None: case System.Net.WebSockets.WebSocketState.Connecting: return WebSocketState.Connecting;
                    case System.Net.WebSockets.WebSocketState.Open: return WebSocketState.Open;
                    case System.Net.WebSockets.WebSocketState.CloseSent: case System.Net.WebSockets.WebSocketState.CloseReceived: return WebSocketState.Closing;
                    default: return WebSocketState.Closed;
                }
            }
        }

        void Enqueue(Action a) { lock (queue) queue.Enqueue(a); }

        // Connects, then receives until the socket closes (as NativeWebSocket's Connect does); callers need not await it.
        public async Task Connect()
        {
            var code = WebSocketCloseCode.Abnormal;
            try
            {
                await ws.ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false);
                Enqueue(() => OnOpen?.Invoke());
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (ws.State == System.Net.WebSockets.WebSocketState.Open)
                {
                    var r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        code = (WebSocketCloseCode)(int)(r.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        if (ws.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                            await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
                        break;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    var data = message.ToArray();
                    message.SetLength(0);
                    Enqueue(() => OnMessage?.Invoke(data));
                }
                if (ws.State == System.Net.WebSockets.WebSocketState.Closed) code = WebSocketCloseCode.Normal;
            }
            catch (Exception e)
            {
                Enqueue(() => OnError?.Invoke(e.Message));
            }
            Enqueue(() => OnClose?.Invoke(code));
        }

        public Task Send(byte[] bytes) => SendMessage(bytes, WebSocketMessageType.Binary);
        public Task SendText(string message) => SendMessage(System.Text.Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text);

        async Task SendMessage(byte[] bytes, WebSocketMessageType type)
        {
            if (ws.State != System.Net.WebSockets.WebSocketState.Open) return;
            await sending.WaitAsync().ConfigureAwait(false);
            try { await ws.SendAsync(new ArraySegment<byte>(bytes), type, true, CancellationToken.None).ConfigureAwait(false); }
            catch (Exception e) { Enqueue(() => OnError?.Invoke(e.Message)); }
            finally { sending.Release(); }
        }

        public async Task Close()
        {
            try
            {
                if (ws.State == System.Net.WebSockets.WebSocketState.Open)
                    await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception e) { Enqueue(() => OnError?.Invoke(e.Message)); }
        }

        public void DispatchMessageQueue()
        {
            while (true)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) return; a = queue.Dequeue(); }
                a();
            }
        }
    }
}
