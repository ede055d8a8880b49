/*
 * Keeps a WebSocket link to a server and swaps framed binary messages over it. Outgoing payloads
 * go through sendtrame, which puts a length and a running counter in front of them. Incoming
 * messages are handled in the OnMessage handler set up by connect, which reads a 32-bit type code
 * at offset 8. Depending on that code, the handler updates the session flags, copies key
 * statistics into talsaromain.remotekeystats, or adds packets and their timestamps to the static
 * receivepackets lists. connect must run before any send or close, since those use the websocket
 * it creates, and Update must run each frame so queued messages get dispatched.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using UnityEngine;
using NativeWebSocket;

public class remote: MonoBehaviour {
    WebSocket websocket;
    /// <summary>
    /// Holds the uint at offset 4 of the last message of at least 12 bytes; connect resets it to 0.
    /// </summary>
    uint wslastintramenum = 0;
    /// <summary>
    /// receivepackets and receivepackettimestamps are parallel: the same index refers to the same
    /// packet. They are replaced with new lists rather than cleared, so a caller holding an old
    /// reference keeps the old contents.
    /// </summary>
    static public List<byte[]> receivepackets = new List<byte[]>();
    static public List<int>  receivepackettimestamps = new List<int>();
    public bool connected = false;
    public bool connecting = false;
    /// <summary>
    /// lastdatatick and datarefreshaverage are in milliseconds from Environment.TickCount and only
    /// change when buffered packets arrive.
    /// </summary>
    public int lastdatatick = 0;
    public int datarefreshaverage = 0;
    public bool notdirstdatarefresh = false;
    /// <summary>
    /// lastTS is the timestamp at offset 12 of the last buffered packet, and 0 means none has been
    /// seen yet; lastTSdelta stays 0 until a second packet arrives.
    /// </summary>
    static int lastTS = 0;
    static public int lastTSdelta = 0;
    int waitingfor = 0;
    public uint wssessionid = 0;
    static public string remoteserver = "127.0.0.1";
    public bool sessionopened = false;
    public bool sessionopening = false;
    public bool clientsessionopened = false;
    public bool clientsessionopening = false;
    int G = 0;
    /// <summary>
    /// Written into each outgoing frame header and incremented on every send; connect does not
    /// reset it.
    /// </summary>
    int wstramenum = 0;
    
    public int connect(string server) {
        wslastintramenum = 0;
        lastTS = 0;
        lastTSdelta = 0;
        receivepackets = new List<byte[]>();
        receivepackettimestamps = new List<int>();
        websocket = new WebSocket("ws://"+server);
        websocket.OnOpen += () => {
            connecting = false;
            connected = true;
            Debug.Log("remote: websocket connection opened"); 
        };
        websocket.OnError += (e) => { 
            Debug.Log("remote: websocket error " + e);
            connecting = false;
        };
        websocket.OnClose += (e) => {
            connecting = false;
            receivepackets = new List<byte[]>();
            receivepackettimestamps = new List<int>();
            Debug.Log("remote: websocket connection closed");
            connected = false;
            receivepackets = new List<byte[]>();
            receivepackettimestamps = new List<int>();
        };
        websocket.OnMessage += (bytes) => {
            // Shorter messages are dropped. The header is a uint at offset 0, a uint at offset 4
            // and the type code at offset 8.
            if (bytes.Length >= 12) {
                uint ts = System.BitConverter.ToUInt32(bytes,0);
                uint l = System.BitConverter.ToUInt32(bytes,4);
                wslastintramenum = l;
                uint t = System.BitConverter.ToUInt32(bytes,8);
                switch(t) {
                    case 0x22224455: // data 
                        if (bytes.Length >= 24) {
                            sessionopening = false;
                            int clientsession = System.BitConverter.ToInt32(bytes,16);
                            int keycount = System.BitConverter.ToInt32(bytes,20);
                            // Layout: client session at offset 16, counting from 1, and key count
                            // at offset 20. The 41 key bytes are kept only when the count is
                            // exactly 41 and the session is in 1..talsaromain.gnremote; they land
                            // in row clientsession-1.
                            if ((clientsession > 0) && (clientsession <= talsaromain.gnremote)) {
                                if ((keycount == 41) && (bytes.Length >= 24 + 41)) {
                                    for (int i=0; i < 41; i++) talsaromain.remotekeystats[clientsession-1,i] = bytes[24+i];
                                }
                            }
                        }
                        break;
                    case 0x11224455:
                        if (bytes.Length >= 16) {
                            // The first packet only sets the flag. The average is seeded with the
                            // first dt and then moves by 1/100 per sample, but only for gaps under
                            // 50 ms; with average 20 and dt 30, (1980+30)/100 gives 20 in integer
                            // division.
                            int dt = System.Environment.TickCount - lastdatatick;
                            if (!notdirstdatarefresh) {
                                notdirstdatarefresh = true;
                            } else {
                                if (datarefreshaverage == 0) datarefreshaverage = dt;
                                if (dt < 50) {
                                    datarefreshaverage = (datarefreshaverage*99+dt)/100;
                                }
                            }
                            lastdatatick = System.Environment.TickCount;
                            // The oldest entry is dropped from both lists before adding once the
                            // count passes 500, so each list holds at most 501 entries.
                            if (receivepackets.Count > 500) {
                                receivepackets.RemoveAt(0);
                                receivepackettimestamps.RemoveAt(0);
                            }
                            int TS = System.BitConverter.ToInt32(bytes,12);
                            // A real timestamp of 0 is treated the same as having no previous
                            // packet.
                            if (lastTS != 0) {
                                lastTSdelta = TS-lastTS;
                            }
                            lastTS = TS;
                            receivepackettimestamps.Add(TS);
                            receivepackets.Add(bytes);
                        }
                        break;
                    case 0x11223366: // Client session closed
                        sessionopened = false;
                        if (bytes.Length >= 16) {
                            sessionopening = false;
                            int ret = System.BitConverter.ToInt32(bytes,12);
                            Debug.Log("remote: session closed result: "+ret);
                        }
                        // Any session-closed reply also shuts the whole socket down.
                        close();
                        break;
                    case 0x11223344: // Client session open
                        if (bytes.Length >= 16) {
                            sessionopening = false;
                            wssessionid = System.BitConverter.ToUInt32(bytes,12);
                            // 0xffffffff marks failure, and wssessionid keeps that value.
                            if (wssessionid != 0xffffffff) {
                                sessionopened = true;
                                Debug.Log("remote: session opened: "+wssessionid);
                            } else {
                                Debug.Log("remote: session opening failed");
                            }
                        }
                        break;
                    case 0x99223344: // Connected to master session
                        if (bytes.Length >= 16) {
                            clientsessionopening = false;
                            uint retcode = System.BitConverter.ToUInt32(bytes,12);
                            if (retcode == 0) {
                                clientsessionopened = true;
                                Debug.Log("remote: connected to session");
                            } else {
                                Debug.Log("remote: connection to session failed");
                            }
                        }
                        break;
                    case 0x99223345: // Disconnected from master session
                        if (bytes.Length >= 16) {
                            clientsessionopening = false;
                            uint retcode = System.BitConverter.ToUInt32(bytes,12);
                            if (retcode == 0) {
                                clientsessionopened = false;
                                Debug.Log("remote: disconnected from session");
                            } else {
                                Debug.Log("remote: disconnection from session failed");
                            }
                        }
                        // The lists are emptied and the socket is closed whatever retcode says.
                        receivepackets = new List<byte[]>();
                        receivepackettimestamps = new List<int>();
                        close();
                        break;
                    default: 
                        // Unknown types are only logged and change no state.
                        Debug.LogError("Unknow packet received");
                        break;
                }
            }
        };
        websocket.Connect();
        connecting = true;
        Debug.Log("remote: websocket connection...");
        return 0;
    }
    /// <summary>
    /// Requires connect to have run first. connected drops to false at once; OnClose later empties
    /// the packet lists.
    /// </summary>
    public void close() {
        Debug.Log("websocket closing");
        websocket.Close();
        connected = false;
    }
    public void closesession() {
        // The payload is the type code followed by four zero bytes, which becomes a 16-byte frame
        // after sendtrame.
        byte[] b = new byte[8];
        Array.Copy(System.BitConverter.GetBytes(0x11223366), 0, b, 0, 4);
        sendtrame(b);
        Debug.Log("remote: websocket closing remote session...");
    }
    public void closeclientsession(string scli, string mastersession) {
        int ncli = 0;
        // A string that doesn't parse leaves 0. The payload is type code, master session, then
        // client, four bytes each.
        int.TryParse(scli, out ncli);
        int nmastersession = 0;
        int.TryParse(mastersession, out nmastersession);
        clientsessionopened = false;
        byte[] b = new byte[12];
        Array.Copy(System.BitConverter.GetBytes(0x99223345), 0, b, 0, 4);
        Array.Copy(System.BitConverter.GetBytes(nmastersession), 0, b, 4, 4);
        Array.Copy(System.BitConverter.GetBytes(ncli), 0, b, 8, 4);
        sendtrame(b);
        clientsessionopening = true;
        Debug.Log("remote: websocket closing client remote session...");
    }
    /// <summary>
    /// The frame is the payload length as an int, the counter, then the payload: an 8-byte payload
    /// becomes 16 bytes starting with 8 and the current wstramenum. Always returns 0.
    /// </summary>
    public int sendtrame(byte[] b) {
        int l = b.Length;
        byte[] t = new byte[l+8];
        Array.Copy(System.BitConverter.GetBytes(l), 0, t, 0, 4);
        Array.Copy(System.BitConverter.GetBytes(wstramenum), 0, t, 4, 4);
        wstramenum += 1;
        Array.Copy(b, 0, t, 8, l);
        websocket.Send(t);
        G += 1;
        return 0;
    }
    /// <summary>
    /// Clears sessionopened before sending; the 0x11223344 reply sets it again and clears
    /// sessionopening.
    /// </summary>
    public int opensession(int ncli) {
        sessionopened = false;
        byte[] b = new byte[8];
        Array.Copy(System.BitConverter.GetBytes(0x11223344), 0, b, 0, 4);
        Array.Copy(System.BitConverter.GetBytes(ncli), 0, b, 4, 4);

        sendtrame(b);
        sessionopening = true;
        Debug.Log("remote: websocket opening remote session...");
        return 0;
    }
    /// <summary>
    /// Same 12-byte layout as closeclientsession, with the open type code; the 0x99223344 reply
    /// with retcode 0 sets clientsessionopened.
    /// </summary>
    public int openclientsession(string scli, string mastersession) {
        int ncli = 0;
        int.TryParse(scli, out ncli);
        int nmastersession = 0;
        int.TryParse(mastersession, out nmastersession);
        clientsessionopened = false;
        byte[] b = new byte[12];
        Array.Copy(System.BitConverter.GetBytes(0x99223344), 0, b, 0, 4);
        Array.Copy(System.BitConverter.GetBytes(nmastersession), 0, b, 4, 4);
        Array.Copy(System.BitConverter.GetBytes(ncli), 0, b, 8, 4);
        sendtrame(b);
        clientsessionopening = true;
        Debug.Log("remote: websocket opening remote session...");
        return 0;
    }
    void Start() {
    }
    public void Update() {
        // The null check makes calls before connect harmless; received messages only reach the
        // handlers from this call.
        if (websocket != null) websocket.DispatchMessageQueue();
    }
}
