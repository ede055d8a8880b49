// Stand-in for the cloud server's host (xyz2.php, xyz5.php and the multi-user websocket relay) on 127.0.0.1: a tiny HTTP/1.1 server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public static class serverhost
{
    static readonly List<httpserver> servers = new List<httpserver>();
    public static int MaxScenes = int.MaxValue; // a user's scene quota: a new scene beyond it is refused with *NO1002
    public static int Delay; // milliseconds before each answer (a slow server)

    public static int Start(string folder, int port = 0)
    {
        var s = new httpserver(folder, port);
        lock (servers) servers.Add(s);
        return s.port;
    }

    public static void Stop()
    {
        lock (servers) { foreach (var s in servers) s.Stop(); servers.Clear(); }
    }

    public static void Main(string[] args)
    {
        if (args.Length < 1) { Console.WriteLine("usage: server <datafolder> [port]"); return; }
        int port = Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
        Console.WriteLine("listening on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}

class httpserver
{
    public readonly int port;
    readonly TcpListener listener;
    readonly store db;
    readonly List<TcpClient> open = new List<TcpClient>();
    static readonly Encoding latin1 = Encoding.Latin1;

    public httpserver(string folder, int port)
    {
        db = new store(folder);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var c = await listener.AcceptTcpClientAsync();
                    lock (open) open.Add(c);
                    _ = Task.Run(() => Serve(c));
                }
            }
            catch (Exception) { }
        });
    }

    public void Stop()
    {
        listener.Stop();
        lock (open) { foreach (var c in open) c.Close(); open.Clear(); }
    }

    async Task Serve(TcpClient c)
    {
        var s = c.GetStream();
        try
        {
            while (true)
            {
                string head = ReadHead(s);
                if (head == null) break;
                var lines = head.Split("\r\n");
                var first = lines[0].Split(' ');
                var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var l in lines.Skip(1))
                {
                    int k = l.IndexOf(':');
                    if (k > 0) h[l.Substring(0, k).Trim()] = l.Substring(k + 1).Trim();
                }
                if (first[0] == "CONNECT")
                {
                    // a tunnel to a fixed host ends here: this machine answers in its place
                    Write(s, "HTTP/1.1 200 Connection established\r\n\r\n", null);
                    continue;
                }
                if (h.TryGetValue("Upgrade", out var up) && up.ToLowerInvariant() == "websocket")
                {
                    string accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(h["Sec-WebSocket-Key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                    Write(s, "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n", null);
                    await relay.Run(WebSocket.CreateFromStream(s, true, null, TimeSpan.FromSeconds(30)));
                    break;
                }
                if (h.ContainsKey("Expect")) Write(s, "HTTP/1.1 100 Continue\r\n\r\n", null);
                var body = new byte[h.TryGetValue("Content-Length", out var cl) ? int.Parse(cl) : 0];
                for (int got = 0; got < body.Length;)
                {
                    int n = s.Read(body, got, body.Length - got);
                    if (n <= 0) return;
                    got += n;
                }
                var uri = new Uri(first[1].StartsWith("/") ? "http://local" + first[1] : first[1]);
                byte[] reply;
                try { reply = Handle(uri, h.TryGetValue("Content-Type", out var ct) ? ct : "", body); }
                catch (Exception e) { Console.Error.WriteLine("server: " + e.Message); reply = latin1.GetBytes("error"); }
                Write(s, "HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\n\r\n", reply);
            }
        }
        catch (Exception) { }
        finally
        {
            c.Close();
            lock (open) open.Remove(c);
        }
    }

    static string ReadHead(Stream s)
    {
        var sb = new StringBuilder();
        while (sb.Length < 4 || sb[sb.Length - 4] != '\r' || sb[sb.Length - 3] != '\n' || sb[sb.Length - 2] != '\r' || sb[sb.Length - 1] != '\n')
        {
            int b = s.ReadByte();
            if (b < 0) return null;
            sb.Append((char)b);
        }
        return sb.ToString(0, sb.Length - 4);
    }

    static void Write(Stream s, string head, byte[] body)
    {
        s.Write(latin1.GetBytes(head));
        if (body != null) s.Write(body);
        s.Flush();
    }

    byte[] Handle(Uri uri, string contenttype, byte[] body)
    {
        var fields = new Dictionary<string, byte[]>();
        foreach (var p in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)) AddField(fields, p);
        if (contenttype.StartsWith("multipart/form-data"))
        {
            string boundary = "--" + contenttype.Substring(contenttype.IndexOf("boundary=") + 9).Trim('"');
            foreach (var part in latin1.GetString(body).Split(boundary))
            {
                int k = part.IndexOf("\r\n\r\n");
                if (k < 0) continue;
                string ph = part.Substring(0, k);
                var name = Regex.Match(ph, "\\bname=\"?([^\";\r\n]*)").Groups[1].Value;
                string content = part.Substring(k + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                fields[name] = latin1.GetBytes(content);
            }
        }
        else foreach (var p in latin1.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries)) AddField(fields, p);

        string crypted = fields.TryGetValue("r", out var r) ? latin1.GetString(r) : fields.TryGetValue("datas", out var d) ? latin1.GetString(d) : "";
        string cmd = crypt.Decrypt(crypted);
        object answer = cmd == null ? "*NO0" : db.Run(Path.GetFileName(uri.AbsolutePath) == "xyz5.php", cmd, fields);
        if (answer is byte[] raw) return raw;
        var text = (string)answer;
        var chunks = new List<string>();
        for (int i = 0; i < text.Length; i += 200) chunks.Add(crypt.Encrypt(text.Substring(i, Math.Min(200, text.Length - i))));
        return latin1.GetBytes("!" + string.Join("$", chunks) + "?");
    }

    static void AddField(Dictionary<string, byte[]> fields, string pair)
    {
        int k = pair.IndexOf('=');
        if (k < 0) return;
        fields[Uri.UnescapeDataString(pair.Substring(0, k))] = latin1.GetBytes(Uri.UnescapeDataString(pair.Substring(k + 1).Replace('+', ' ')));
    }
}

// xyz.CryptString / DecryptString's format: each char xored with the 2-char random's low 6 bits, the random, a crc16 in 4 hex digits,
// then the bits (low bit first) cut in groups of 5 written as base-36 digits.
static class crypt
{
    const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    static ushort crc16(string s)
    {
        ushort crc = 0xffff;
        foreach (char ch in s)
        {
            crc ^= ch;
            for (int k = 0; k < 8; k++) crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
        }
        return crc;
    }

    public static string Encrypt(string text)
    {
        const string random = "AA";
        var sb = new StringBuilder();
        for (int i = 0; i < text.Length; i++) sb.Append((char)((text[i] & 0xff) ^ (random[i & 1] & 0x3f)));
        sb.Append(random);
        sb.Append(crc16(sb.ToString()).ToString("x4"));
        string t = sb.ToString();
        var o = new StringBuilder();
        int nbits = t.Length * 8;
        for (int bit = 0; bit < nbits; bit += 5)
        {
            int v = 0;
            for (int k = 0; k < 5; k++)
            {
                int p = bit + k;
                if (p < nbits && ((t[p >> 3] >> (p & 7)) & 1) != 0) v |= 1 << k;
            }
            o.Append(digits[v]);
        }
        return o.ToString();
    }

    public static string Decrypt(string c)
    {
        var b = new byte[c.Length * 5 / 8 + 1];
        for (int i = 0; i < c.Length; i++)
        {
            int v = digits.IndexOf(char.ToUpperInvariant(c[i]));
            if (v < 0 || v > 31) return null;
            for (int k = 0; k < 5; k++)
                if (((v >> k) & 1) != 0) b[(i * 5 + k) >> 3] |= (byte)(1 << ((i * 5 + k) & 7));
        }
        int end = c.Length * 5 / 8;
        if (end < 6) return null;
        string s = Encoding.Latin1.GetString(b, 0, end);
        string body = s.Substring(0, end - 4);
        try { if (crc16(body) != Convert.ToUInt16(s.Substring(end - 4), 16)) return null; }
        catch (FormatException) { return null; }
        string random = body.Substring(body.Length - 2);
        body = body.Substring(0, body.Length - 2);
        var sb = new StringBuilder();
        for (int i = 0; i < body.Length; i++) sb.Append((char)(body[i] ^ (random[i & 1] & 0x3f)));
        return sb.ToString();
    }
}
