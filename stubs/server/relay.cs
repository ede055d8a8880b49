// Stand-in for the multi-user websocket relay (local/remote.cs's peer): pairs a master's session with its clients and relays their frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;

static class relay
{
    const uint opensession = 0x11223344, closesession = 0x11223366, masterdata = 0x11224455;
    const uint openclient = 0x99223344, closeclient = 0x99223345, clientkeys = 0x22224455;

    class session { public uint id; public int ncli; public WebSocket master; public Dictionary<int, WebSocket> clients = new Dictionary<int, WebSocket>(); }
    static readonly Dictionary<uint, session> sessions = new Dictionary<uint, session>();
    static uint next = 1;

    public static int Capacity(string id)
    {
        lock (sessions) return uint.TryParse(id, out var n) && sessions.TryGetValue(n, out var s) ? s.ncli : 0;
    }

    // in: [payloadlen][tramenum][payload]; out: [timestamp][tramenum][payload], so the payload's type is at byte 8
    public static async Task Run(WebSocket ws)
    {
        session mine = null;
        int slot = 0;
        var buf = new byte[65536];
        try
        {
            while (ws.State == WebSocketState.Open)
            {
                var ms = new MemoryStream();
                WebSocketReceiveResult r;
                do
                {
                    r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), default);
                    if (r.MessageType == WebSocketMessageType.Close) return;
                    ms.Write(buf, 0, r.Count);
                } while (!r.EndOfMessage);
                var f = ms.ToArray();
                if (f.Length < 12) continue;
                uint type = BitConverter.ToUInt32(f, 8);
                List<WebSocket> to = new List<WebSocket>();
                lock (sessions)
                {
                    switch (type)
                    {
                        case opensession:
                            mine = new session { id = next++, ncli = f.Length >= 16 ? BitConverter.ToInt32(f, 12) : 0, master = ws };
                            sessions[mine.id] = mine;
                            slot = 0;
                            Reply(ws, type, mine.id);
                            break;
                        case closesession:
                            if (mine != null && slot == 0)
                            {
                                sessions.Remove(mine.id);
                                foreach (var c in mine.clients.Values) Reply(c, type, 0);
                                mine = null;
                            }
                            Reply(ws, type, 0);
                            break;
                        case openclient:
                            session s = null;
                            int n = f.Length >= 20 ? BitConverter.ToInt32(f, 16) : 0;
                            bool ok = f.Length >= 20 && sessions.TryGetValue(BitConverter.ToUInt32(f, 12), out s) && n >= 1 && (s.ncli <= 0 || n <= s.ncli);
                            if (ok) { mine = s; slot = n; s.clients[n] = ws; }
                            Reply(ws, type, ok ? 0u : 1u);
                            break;
                        case closeclient:
                            if (mine != null && slot > 0) mine.clients.Remove(slot);
                            mine = null;
                            Reply(ws, type, 0);
                            break;
                        case masterdata:
                            if (mine != null && slot == 0) to.AddRange(mine.clients.Values);
                            break;
                        case clientkeys:
                            if (mine != null && slot > 0) to.Add(mine.master);
                            break;
                    }
                }
                Array.Copy(BitConverter.GetBytes(Environment.TickCount), 0, f, 0, 4);
                foreach (var t in to) Send(t, f);
            }
        }
        catch (Exception) { }
        finally
        {
            lock (sessions)
            {
                if (mine != null && slot == 0) sessions.Remove(mine.id);
                if (mine != null && slot > 0 && mine.clients.TryGetValue(slot, out var c) && c == ws) mine.clients.Remove(slot);
            }
        }
    }

    static void Reply(WebSocket ws, uint type, uint result)
    {
        var f = new byte[16];
        Array.Copy(BitConverter.GetBytes(Environment.TickCount), 0, f, 0, 4);
        Array.Copy(BitConverter.GetBytes(type), 0, f, 8, 4);
        Array.Copy(BitConverter.GetBytes(result), 0, f, 12, 4);
        Send(ws, f);
    }

    static void Send(WebSocket ws, byte[] f)
    {
        try { lock (ws) ws.SendAsync(new ArraySegment<byte>(f), WebSocketMessageType.Binary, true, default).GetAwaiter().GetResult(); }
        catch (Exception) { }
    }
}
