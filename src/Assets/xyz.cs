/*
 * Sends requests to two HTTP endpoints and turns their replies into shared static state. Each
 * public request method builds a '*'-separated message that starts with a one-character opcode,
 * scrambles it with CryptString, and starts a coroutine that sends it either as the "r" query
 * parameter of a GET or as the "datas" field of a POST form. The coroutine waits for the reply.
 * Most coroutines then decode a body framed by '!' and '?' with DecryptString2 into their own
 * answerN field and set the matching phaseN, which callers poll. CryptString and DecryptString
 * undo each other, and Update parses the login and account replies into the license and user
 * fields.
 */
#pragma warning disable 618
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;


public class xyz : MonoBehaviour
{
    /// <summary>
    /// Address of the main service. GET requests append "?r=" and the CryptString output. POST
    /// requests (saveuserprog, savescene, saveprog, savedevice, savesolution) send to it unchanged
    /// and carry the scrambled message in the "datas" form field.
    /// </summary>
    public static string endpoint = "http://www.server.example/xyz/xyz2.php";

    /// <summary>
    /// Address used only by the remote-session calls. createremotesession, conncettoremotesession,
    /// updatemasterremotesession and updateclientremotesession POST to it.
    /// talsaromastergetclientprog sends a GET to it with "?r=".
    /// </summary>
    public static string endpointmp = "http://www.server.example/xyz/xyz5.php";

    /// <summary>
    /// Decides how GetRequest20 handles the devices-list body. When true, the body goes through the
    /// same '!'/'?' framing check and DecryptString2 as other replies. With the value false set
    /// here, the raw body text is copied into answer20 as it is.
    /// </summary>
    private static bool deviceslistiscrypted = false;

    /// <summary>
    /// Status of each request channel; phase, answer and GetRequest without a number form the login
    /// channel, and phaseN pairs with answerN and GetRequestN. Most request methods set their phase
    /// to 0 before starting the coroutine, or to 1 for phase19, phase24 and phase32. The coroutine
    /// sets it to 3 once the reply is stored, or to 4 for those three. Update moves only phase,
    /// phase2 and phase6 on from 3 to 4 after parsing them.
    /// </summary>
    public static int phase = 0;
    public static int phase2 = 0;
    public static int phase3 = 0;
    public static int phase4 = 0;
    public static int phase5 = 0;
    public static int phase6 = 0;
    public static int phase7 = 0;
    public static int phase8 = 0;
    public static int phase9 = 0;
    public static int phase10 = 0;
    public static int phase11 = 0;
    public static int phase12 = 0;
    public static int phase13 = 0;
    public static int phase14 = 0;
    public static int phase15 = 0;
    public static int phase16 = 0;
    public static int phase17 = 0;
    public static int phase18 = 0;
    public static int phase19 = 0;
    public static int phase20 = 0;
    public static int phase21 = 0;
    public static int phase22 = 0;
    public static int phase23 = 0;
    public static int phase24 = 0;
    public static int phase25 = 0;
    public static int phase26 = 0;
    public static int phase27 = 0;
    public static int phase28 = 0;
    public static int phase29 = 0;
    public static int phase30 = 0;
    public static int phase31 = 0;
    public static int phase32 = 0;

    /// <summary>
    /// Filled by Update from a login reply of the form *OKI*license*name*date*id. When the login is
    /// refused, license becomes "BADPASSWORD" or "OUTOFDATE" and the other three keep their earlier
    /// values.
    /// </summary>
    public static string license = "";
    public static string licensename = "";
    public static string licensedate = "";
    public static string licenseid = "";

    /// <summary>
    /// The current account, filled by Update from the createuserxyz reply (answer6) or the
    /// getuserxyz reply (answer2). userid is placed into many messages: savescene, savedevice,
    /// saveprog, deleteprog, deletescene, loadscene, loadprog, loaddevice by name, the two session
    /// calls and createremotesession. It must therefore be set before any of those messages are
    /// built.
    /// </summary>
    public static string userid = "";
    public static string username = "";
    public static string userstatus = "";
    /// <summary>
    /// Credentials that Update checks every frame. When both are non-empty and phase is 0, Update
    /// calls getwyz with them.
    /// </summary>
    private string id = "";
    private string pw = "";

    /// <summary>
    /// Decoded replies, one per channel. The coroutine first writes "err" and replaces it only when
    /// the body passes the '!'/'?' framing check. After that, DecryptString2 may leave the field
    /// empty or only partly filled if one of its blocks fails to decode.
    /// </summary>
    private string answer = "";
    private string answer2 = "";
    private string answer3 = "";
    private string answer4 = "";
    public string answer5 = "";
    private string answer6 = "";
    public string answer7 = "";
    public string answer8 = "";
    public string answer9 = "";
    public string answer10 = "";
    public string answer11 = "";
    public string answer12 = "";
    public string answer13 = "";
    public string answer14 = "";
    public string answer15 = "";
    public string answer16 = "";
    public string answer17 = "";
    public string answer18 = "";
    public string answer19 = "";
    public string answer20 = "";
    public string answer21 = "";
    public static string answer22 = "";
    public static string answer23 = "";
    public static string answer24 = "";
    public static string answer25 = "";
    public static string answer26 = "";
    public static string answer27 = "";
    public static string answer28 = "";
    public static string answer29 = "";
    public static string answer30 = "";
    public static string answer31 = "";
    public static string answer32 = "";

    /// <summary>
    /// Set to 1 when any request coroutine starts and back to 0 when any of them finishes. All
    /// channels share this one flag, so when requests overlap it reads 0 as soon as the first of
    /// them completes.
    /// </summary>
    private int inGR = 0;

    /// <summary>
    /// Raw reply bytes for loaddevice (data19), loadsolution (data24) and
    /// talsaromastergetclientprog (data32). They are stored only when the body is not a framed text
    /// reply. A framed reply leaves the previous array in place.
    /// </summary>
    public byte[] data19;
    public byte[] data24;
    public byte[] data32;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Automatic login: when id and pw are both non-empty while phase is 0, getwyz is called
        // with them.
        if((phase == 0)&&(id != "")&&(pw!=""))
        {
            phase = 1;
            getwyz(id, pw); 
        }

        // A non-empty answer is moved to 3, so the license parser further down in this method
        // handles it in the same frame. An empty answer goes straight to 4 and nothing is parsed.
        if (phase == 2)
        {
            if (answer != "")
            {
                phase = 3;
            }
            else
            {
                phase = 4;
            }
        }

        // Reply to account creation: "*OKI*" followed by id*name*status. Example: "*OKI*42*abc*7"
        // gives userid "42", username "abc" and userstatus "7". With fewer '*' separators, the
        // later fields keep their previous values. Any other reply, "err" included, changes
        // nothing, and phase6 still moves to 4 so each reply is parsed once.
        if (phase6 == 3)
        {
            // A length above 4 guarantees that Substring(0, 5) has five characters to read.
            if (answer6.Length > 4)
            {
                if (answer6.Substring(0, 5) == "*OKI*")
                {
                    userid = answer6.Substring(5);
                    int find = userid.IndexOf('*');
                    if (find >= 0)
                    {
                        username = userid.Substring(find + 1);
                        // userid is cut only after username has taken the text after the first
                        // '*', because both are taken from the same string.
                        userid = userid.Substring(0, find);

                        find = username.IndexOf('*');
                        if (find >= 0)
                        {
                            userstatus = username.Substring(find + 1);
                            username = username.Substring(0, find);
                        }
                    }
                }
            }
            phase6 = 4;
        }

        // Same parsing for the getuserxyz reply in answer2. This block runs after the phase6
        // block, so if both replies are ready in the same frame, the values from answer2 are the
        // ones kept.
        if (phase2 == 3)
        {
            if (answer2.Length > 4)
            {
                if (answer2.Substring(0, 5) == "*OKI*")
                {
                    userid = answer2.Substring(5);
                    int find = userid.IndexOf('*');
                    if (find >= 0)
                    {
                        username = userid.Substring(find + 1);
                        userid = userid.Substring(0, find);

                        find = username.IndexOf('*');
                        if (find >= 0)
                        {
                            userstatus = username.Substring(find + 1);
                            username = username.Substring(0, find);
                        }
                    }
                }
            }
            phase2 = 4;
        }

        // Login reply. After "*OKI*", the text is split from left to right, each step cutting the
        // remaining text at its first '*'. For example, "*OKI*K1*abc*d1*9" gives license "K1",
        // licensename "abc", licensedate "d1" and licenseid "9". A reply of five or more
        // characters without that prefix is a refusal: exactly "*NOK****" is recorded as a bad
        // password, anything else as out of date.
        if(phase == 3)
        {
            // Replies of four characters or fewer, such as "err" or "", leave every license field
            // as it was, and phase still moves to 4.
            if (answer.Length > 4)
            {
                if (answer.Substring(0, 5) == "*OKI*")
                {
                    license = answer.Substring(5);
                    int find = license.IndexOf('*');
                    if (find >= 0)
                    {
                    licensename = license.Substring(find + 1);
                    license = license.Substring(0, find);
                    find = licensename.IndexOf('*');
                        if (find >= 0)
                        {
                            licensedate = licensename.Substring(find + 1);
                            licensename = licensename.Substring(0, find);
                            find = licensedate.IndexOf('*');
                            if (find >= 0)
                            {
                                licenseid = licensedate.Substring(find + 1);
                                licensedate = licensedate.Substring(0, find);
                            }
                        }
                    }
                }
                else
                {
                    if (answer == "*NOK****") license = "BADPASSWORD";
                    else license = "OUTOFDATE";
                }
            }
            phase = 4;
        }
    }

    /// <summary>
    /// CRC-16 over the first len characters of buff, using the reflected polynomial 0xA001 and the
    /// start value 0xFFFF, which are the CRC-16/MODBUS parameters. Each char is XORed in whole, so
    /// a char above 0xFF also changes the high byte before the shifts. len must not exceed
    /// buff.Length or the indexing throws. CryptString hashes the masked text plus pad, and
    /// DecryptString recomputes the CRC over that same span to check the four hex digits that
    /// follow it.
    /// </summary>
    ushort _crc16(string buff, uint len)
    {
        ushort crc = 0xffff;
        int i = 0;
        while (i < len)
        {
            crc ^= buff[i++];
            uint u8;
            for (u8 = 0; u8 < 8; u8++)
            {
                // x holds the bit about to be shifted out; when it is set, the polynomial is
                // applied after the shift.
                ushort x = (ushort)(((crc & 1) == 0) ? 0 : 1);
                crc = (ushort)(crc / 2);
                if (x != 0) crc ^= 0xA001;
            };
        };

        return crc;
    }

    /// <summary>
    /// Writes a non-negative value in the base given by baseChars.Length, most significant digit
    /// first, by taking remainders and prepending them. The do/while makes 0 produce one digit,
    /// baseChars[0], instead of an empty string. A negative value gives a negative remainder, which
    /// is not a valid index. CryptString passes only 0 to 31 with a 36-character table, so each of
    /// its calls gives exactly one character; for example 27 gives 'R'.
    /// </summary>
    public static String IntToString(Int32 value, char[] baseChars)
    {
        string result = string.Empty;
        int targetBase = baseChars.Length;

        do
        {
            result = baseChars[value % targetBase] + result;
            value = value / targetBase;
        }
        while (value > 0);

        return result;
    }





    /// <summary>
    /// Scrambles ToCrypt into digits and capital letters that DecryptString turns back. It XORs
    /// each char with the low six bits of alternating pad characters, appends the two pad
    /// characters, then appends a four-digit hex CRC-16 of everything so far. Finally it repacks
    /// the bits five at a time. With n characters after the CRC, the output has ceil(8n/5)
    /// characters. For example, "L*a*b" has 5 characters, plus 2 and 4 makes 11, which is 88 bits
    /// and 18 output characters. Only Crypted is written back to the caller.
    /// </summary>
    public void CryptString(string ToCrypt, ref string Crypted, int forcerandom = 0)
    {
        uint i = 0;
        uint b = 0;
        uint tmp;

        string cryptret = "";

        // Reseeds UnityEngine.Random's global generator, from the tick count when forcerandom is 0
        // and from the given seed otherwise. The state it sets is shared with every other user of
        // UnityEngine.Random in the program.
        if (forcerandom == 0)
        {
            UnityEngine.Random.InitState(System.Environment.TickCount);
        }
        else UnityEngine.Random.InitState(forcerandom);

        string random = "";

        // The two pad characters appended after the masked text. DecryptString reads them back
        // from the two positions just before the checksum and uses them to remove the mask.
        random += "A";
        random += "A";

        uint ToCryptl;

        ToCryptl = (uint)ToCrypt.Length;
        string cc = "";
        for (i = 0; i < ToCryptl; i++)
        {
            // The mask is only the low six bits of the pad character, picked by index parity: even
            // positions use random[0], odd positions use random[1]. With pad 'A' (0x41) the mask
            // is 0x01, so 'L' (0x4C) becomes 'M' (0x4D).
            cc += ((char)(ToCrypt[(int)i] ^ (random[(int)i & 1] & 0x3f))).ToString();
        }
        ToCrypt = cc;

        ToCrypt += random;

        // The CRC covers the masked text plus pad, not the original text. It is written as four
        // lowercase hex digits, which DecryptString parses with Convert.ToUInt16 in base 16.
        string checksum = _crc16(ToCrypt, (uint)ToCrypt.Length).ToString("x4");

        ToCrypt += checksum;

        // Bit repacking: i is the current character and b the bit within it, read upward from bit
        // 0. Each pass takes five consecutive bits and moves to the next character when b reaches
        // 8, so only bits 0 to 7 of each character are carried and any higher bits are dropped.
        // Past the end of the string, the i < Length checks supply zeros, which pads the last
        // group.
        i = 0;
        while (i < ToCrypt.Length)
        {
            tmp = 0;

            int mask = 0x01;

            mask <<= (int)b;
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)i] & mask) != 0)) tmp |= (1 << 0);
            if (++b == 8)
            {
                i++;
                b = 0;
            }
            mask = 0x01;

            mask <<= (int)b;
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)i] & mask) != 0)) tmp |= (1 << 1);
            if (++b == 8)
            {
                i++;
                b = 0;
            }
            mask = 0x01;

            mask <<= (int)b;
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)i] & mask) != 0)) tmp |= (1 << 2);
            if (++b == 8)
            {
                i++;
                b = 0;
            }
            mask = 0x01;

            mask <<= (int)b;
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)i] & mask) != 0)) tmp |= (1 << 3);
            if (++b == 8)
            {
                i++;
                b = 0;
            }
            mask = 0x01;

            mask <<= (int)b;
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)i] & mask) != 0)) tmp |= (1 << 4);
            if (++b == 8)
            {
                i++;
                b = 0;
            }

            // tmp is between 0 and 31, so this appends one character from '0' to '9' or 'A' to
            // 'V'. The output therefore contains only letters and digits, needs no URL escaping,
            // and never contains the '$' that DecryptString2 splits on.
            cryptret += IntToString((Int32)tmp, new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',  'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' });
        }
        cryptret.ToUpper();
        Crypted = cryptret;
    }

    /// <summary>
    /// Decodes text made of one or more CryptString blocks joined by '$', appending each decoded
    /// block to DeCrypted in order. DeCrypted is emptied first, so after a failure it holds the
    /// blocks decoded before the failing one, not the caller's earlier value. An empty block, as
    /// from "$$" or a leading '$', fails because DecryptString rejects it. An input with no '$' is
    /// a single block, and an empty input returns false with DeCrypted empty.
    /// </summary>
    private bool DecryptString2(string Crypted, ref string DeCrypted)
    {
        DeCrypted = "";
        bool ok = false;
        string decryptedpart = "";
        while (true)
        {
            int find = Crypted.IndexOf('$');
            if (find >= 0)
            {
                string cryptedpart = Crypted.Substring(0, find);
                Crypted = Crypted.Substring(find + 1); ;
                ok = DecryptString(cryptedpart, ref decryptedpart);
                if (!ok)
                {
                    return false;
                }
                DeCrypted += decryptedpart;
            }
            else break;

        }
        // The text after the last '$' is the final block. If it fails, the call returns false but
        // keeps the text already appended. After a trailing '$' there is nothing left, so the
        // result of the previous block decides the return value.
        if (Crypted.Length > 0)
        {
            ok = DecryptString(Crypted, ref decryptedpart);
            if (ok)
            {
                DeCrypted += decryptedpart;
            }
        }
        return ok;
    }
    



    /// <summary>
    /// Reverses CryptString for one block. Each input character is read as a 5-bit value: digits
    /// minus 48 and letters minus 55, so 'A' is 10 and 'V' is 31. Its bits are written into CrC
    /// from the lowest bit up, moving to the next character every 8 bits. The tail is then checked
    /// and stripped: first a four-digit hex CRC, then the two pad characters before it. Returns
    /// false without touching DeCrypted on a bad CRC, a block that is too short, or any exception.
    /// </summary>
    public bool DecryptString(string Crypted, ref string DeCrypted)
    {
        try
        {
            string random = "";
            // Output buffer of NUL characters, one per input character. It is always large enough,
            // since n input characters yield 5n bits, fewer than n characters of 8 bits. Bits are
            // only ever ORed in, so the buffer must start at zero.
            string CrC = new string('\0', Crypted.Length);

            uint i = 0;
            uint b = 0;
            uint end = 0;


            while (Crypted.Length > i)
            {
                Byte ch = (Byte)Crypted[(int)i];
                if (ch <= '9') ch -= 48;
                else ch -= 55;

                // Strings are immutable, so each set bit rebuilds CrC as prefix, updated character
                // and suffix. The length check returns false before any write past the end of the
                // buffer.
                if ((ch & (1 << 0)) != 0)
                {
                    string x = "";
                    if (end != 0)
                    {
                        x += CrC.Substring(0, (int)end);
                    }
                    if (CrC.Length <= (int)end)
                    {
                        return false;
                    }
                    Byte by = (byte)CrC[(int)end];
                    by |= (Byte)(1 << (int)b);
                    x += ((char)by).ToString();
                    x += CrC.Substring((int)end + 1);
                    CrC = x;
                }
                if (++b == 8)
                {
                    end++;
                    b = 0;
                }

                if ((ch & (1 << 1)) != 0)
                {
                    string x = "";
                    if (end != 0)
                    {
                        x += CrC.Substring(0, (int)end);
                    }
                    if (CrC.Length <= (int)end)
                    {
                        return false;
                    }
                    Byte by = (byte)CrC[(int)end];
                    by |= (Byte)(1 << (int)b);
                    x += ((char)by).ToString();
                    x += CrC.Substring((int)end + 1);
                    CrC = x;
                }
                if (++b == 8)
                {
                    end++;
                    b = 0;
                }

                if ((ch & (1 << 2)) != 0)
                {
                    string x = "";
                    if (end != 0)
                    {
                        x += CrC.Substring(0, (int)end);
                    }
                    if (CrC.Length <= (int)end)
                    {
                        return false;
                    }
                    Byte by = (byte)CrC[(int)end];
                    by |= (Byte)(1 << (int)b);
                    x += ((char)by).ToString();
                    x += CrC.Substring((int)end + 1);
                    CrC = x;
                }
                if (++b == 8)
                {
                    end++;
                    b = 0;
                }

                if ((ch & (1 << 3)) != 0)
                {
                    string x = "";
                    if (end != 0)
                    {
                        x += CrC.Substring(0, (int)end);
                    }
                    if (CrC.Length <= (int)end)
                    {
                        return false;
                    }
                    Byte by = (byte)CrC[(int)end];
                    by |= (Byte)(1 << (int)b);
                    x += ((char)by).ToString();
                    x += CrC.Substring((int)end + 1);
                    CrC = x;
                }
                if (++b == 8)
                {
                    end++;
                    b = 0;
                }

                if ((ch & (1 << 4)) != 0)
                {
                    string x = "";
                    if (end != 0)
                    {
                        x += CrC.Substring(0, (int)end);
                    }
                    if (CrC.Length <= (int)end)
                    {
                        return false;
                    }
                    Byte by = (byte)CrC[(int)end];
                    by |= (Byte)(1 << (int)b);
                    x += ((char)by).ToString();
                    x += CrC.Substring((int)end + 1);
                    CrC = x;
                }
                if (++b == 8)
                {
                    end++;
                    b = 0;
                }

                i++;
            }
            // After this increment, end is the payload length plus one for any CryptString output.
            // In the 18-character example, 90 bits give end 11 with 2 bits left over, and the
            // increment makes it 12 for an 11-character payload. An aligned payload of 10 gives 16
            // characters and 80 bits, so end is 10 and becomes 11. The offsets below rely on this:
            // end-5 is where the checksum starts and end-7 is the first pad character.
            end++;

            // A payload shorter than four characters cannot hold the checksum. A payload of four
            // or five characters passes this check, but its pad positions fall before the start of
            // the string, and the catch below turns that into false.
            if (end < 5) return false;

            string checksum = CrC.Substring((int)end - 5, 4);
            // Base-16 parsing accepts either letter case. Text that is not hex throws and ends in
            // the catch below, which returns false.
            UInt16 checksum2 = Convert.ToUInt16(checksum, 16);

            CrC = CrC.Substring(0, (int)end - 5);

            // The CRC is recomputed over the masked text plus pad, the same span that CryptString
            // hashed.
            if (_crc16(CrC, end - 5) != checksum2)
            {
                return false;
            }

            random += CrC[(int)end - 7];
            random += CrC[(int)end - 6];
            CrC = CrC.Substring(0, (int)end - 7);

            uint messagel;
            messagel = (uint)CrC.Length;
            string nn = "";
            for (i = 0; i < messagel; i++)
            {
                Byte aa = (byte)CrC[(int)i];
                // Uses the same six-bit mask by index parity as CryptString. XOR undoes itself, so
                // applying the mask again restores the original characters.
                aa ^= (byte)(((byte)random[(int)i & 1]) & 0x3f);

                nn += ((char)aa).ToString();
            }

            DeCrypted = nn;
            return true;
        }
        catch(Exception) { };
        return false;
    }


    /// <summary>
    /// Login request coroutine. After the GET completes, answer is set to "err" and replaced only
    /// if the body is longer than two characters, starts with '!' and ends with '?'; the text
    /// between the markers goes to DecryptString2. phase becomes 3 whether or not decoding
    /// succeeded, so Update always parses the result. The numbered GetRequest coroutines repeat
    /// this pattern for their own answer and phase fields.
    /// </summary>
    IEnumerator GetRequest(string uri)
    {
        inGR = 1;

        // The using block disposes the request once its body has been read.
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer = "err";

            // L > 2 guarantees at least one character between the two markers, and that TMP[L-1]
            // is a different position from TMP[0].
            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L-1] == 0x3F)
                    {
                        // The return value is not checked. If a block fails, answer holds what
                        // DecryptString2 appended before that block, possibly nothing, instead of
                        // "err".
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer);
                    }
                }
            }
            
            phase = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Same pattern for the getuserxyz reply: it fills answer2 and sets phase2 to 3 for Update's
    /// account parser.
    /// </summary>
    IEnumerator GetRequest2(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer2 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer2);
                    }
                }
            }

            phase2 = 3;
        }
        inGR = 0;
    }


    /// <summary>
    /// Reply to setuserstatus, stored in answer3. phase3 becomes 3, and Update does not inspect it.
    /// </summary>
    IEnumerator GetRequest3(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer3 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer3);
                    }
                }
            }

            phase3 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST form of the same pattern for saveuserprog: the scrambled message is sent in the "datas"
    /// form field, so it goes in the request body and not in the URL. The reply goes to answer4,
    /// and phase4 becomes 3.
    /// </summary>
    IEnumerator GetRequest4(string uri, string data)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer4 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer4);
                    }
                }
            }

            phase4 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST for savescene; the reply goes to answer7, and phase7 becomes 3.
    /// </summary>
    IEnumerator GetRequest7(string uri, string data)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer7 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer7);
                    }
                }
            }

            phase7 = 3;
        }
        inGR = 0;
    }



    /// <summary>
    /// POST to endpointmp for createremotesession. answer28 is static, so the reply can be read
    /// without a reference to this component.
    /// </summary>
    IEnumerator GetRequest28(string uri, string data)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer28 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer28);
                    }
                }
            }

            phase28 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST to endpointmp for conncettoremotesession; the reply goes to the static answer29, and
    /// phase29 becomes 3.
    /// </summary>
    IEnumerator GetRequest29(string uri, string data)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer29 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer29);
                    }
                }
            }

            phase29 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST to endpointmp for updatemasterremotesession; the reply goes to the static answer30, and
    /// phase30 becomes 3.
    /// </summary>
    IEnumerator GetRequest30(string uri, string data)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer30 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer30);
                    }
                }
            }

            phase30 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST for saveprog; the reply goes to answer11, and phase11 becomes 3.
    /// </summary>
    IEnumerator GetRequest11(string uri, string data)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer11 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer11);
                    }
                }
            }

            phase11 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Multipart POST for savedevice. It sends the scrambled text in "datas", the icon string as
    /// the plain field "icon", and the device bytes as the file part "bindata". Only "datas" passes
    /// through CryptString.
    /// </summary>
    IEnumerator GetRequest18(string uri, string data, string icon, byte[] bindatas)
    {
        inGR = 1;


        WWWForm form = new WWWForm();
        form.AddField("datas", data);
        form.AddField("icon", icon);
        form.AddBinaryData("bindata", bindatas, "bindata", "multipart/form-data");

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // UnityWebRequest.timeout is in seconds, so this allows up to ten minutes for the
            // upload and the reply. No other coroutine here sets a timeout.
            webRequest.timeout = 600;

            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer18 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer18);
                    }
                }
            }

            phase18 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for loaduserprog; the reply goes to answer5, and phase5 becomes 3.
    /// </summary>
    IEnumerator GetRequest5(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer5 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer5);
                        // Turns back into '*' the characters that saveuserprog replaced with '§'
                        // before sending. This happens only when the body was framed.
                        answer5 = answer5.Replace('§', '*');
                    }
                }
            }

            phase5 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for loadscene; the reply goes to answer8, and phase8 becomes 3.
    /// </summary>
    IEnumerator GetRequest8(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer8 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer8);
                    }
                }
            }

            phase8 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for getscenelist; the reply goes to answer9, and phase9 becomes 3.
    /// </summary>
    IEnumerator GetRequest9(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer9 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer9);
                    }
                }
            }

            phase9 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Devices-list GET. Unlike the other coroutines, it runs the framing check and decoding only
    /// when deviceslistiscrypted is true. Otherwise the placeholder "err" is replaced by the raw
    /// body, whatever it contains, even an empty one.
    /// </summary>
    IEnumerator GetRequest20(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer20 = "err";

            int L = webRequest.downloadHandler.text.Length;
            if (deviceslistiscrypted)
            {
                string TMP = webRequest.downloadHandler.text;
                if (L > 2)
                {
                    if (TMP[0] == 0x21)
                    {
                        if (TMP[L - 1] == 0x3F)
                        {
                            DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer20);
                        }
                    }
                }
            }
            else
            {
                answer20 = webRequest.downloadHandler.text;
            }

            phase20 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for checksubuser; the reply goes to answer21, and phase21 becomes 3.
    /// </summary>
    IEnumerator GetRequest21(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer21 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer21);
                    }
                }
            }

            phase21 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for setsolutionstatus; the reply goes to the static answer23, and phase23 becomes 3.
    /// </summary>
    IEnumerator GetRequest23(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer23 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer23);
                    }
                }
            }

            phase23 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for loadprog; the reply goes to answer10, and phase10 becomes 3.
    /// </summary>
    IEnumerator GetRequest10(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer10 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer10);
                    }
                }
            }

            phase10 = 3;
        }
        inGR = 0;
    }


    /// <summary>
    /// Reply to loaddevice, which may be a framed text message or raw bytes. A body framed by '!'
    /// and '?' is decoded into answer19. Anything else is treated as binary and its bytes are
    /// stored in data19, while answer19 stays "err". The choice depends only on the two framing
    /// characters. phase19 goes from the 1 set by loaddevice to 4.
    /// </summary>
    IEnumerator GetRequest19(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer19 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            bool thisistext = false;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer19);
                        thisistext = true;
                    }
                }
            }

            if(!thisistext)
            {
                data19 = webRequest.downloadHandler.data;
            }

            phase19 = 4;
        }
        inGR = 0;
    }

    /// <summary>
    /// Same text-or-binary handling for loadsolution: text goes to answer24, bytes to data24, and
    /// phase24 goes from 1 to 4.
    /// </summary>
    IEnumerator GetRequest24(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer24 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            bool thisistext = false;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer24);
                        thisistext = true;
                    }
                }
            }

            if (!thisistext)
            {
                data24 = webRequest.downloadHandler.data;
            }

            phase24 = 4;
        }
        inGR = 0;
    }


    /// <summary>
    /// GET for getproglist; the reply goes to answer12, and phase12 becomes 3.
    /// </summary>
    IEnumerator GetRequest12(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer12 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer12);
                    }
                }
            }

            phase12 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for getuser2xyz; the reply goes to answer13. Update does not parse it, so the userid
    /// cleared by getuser2xyz stays empty unless another reply fills it.
    /// </summary>
    IEnumerator GetRequest13(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer13 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer13);
                    }
                }
            }

            phase13 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for sessionvalidatexyz; the reply goes to answer14, and phase14 becomes 3.
    /// </summary>
    IEnumerator GetRequest14(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer14 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer14);
                    }
                }
            }

            phase14 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for sessiondisconnect; the reply goes to answer15, and phase15 becomes 3.
    /// </summary>
    IEnumerator GetRequest15(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer15 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer15);
                    }
                }
            }

            phase15 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// GET for deletescene; the reply goes to answer16, and phase16 becomes 3.
    /// </summary>
    IEnumerator GetRequest16(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer16 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer16);
                    }
                }
            }

            phase16 = 3;
        }
        inGR = 0;
    }


    /// <summary>
    /// GET for deletedevice; the reply goes to the static answer25, and phase25 becomes 3.
    /// </summary>
    IEnumerator GetRequest25(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer25 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer25);
                    }
                }
            }

            phase25 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for importsharedscene; the reply goes to the static answer26, and phase26 becomes 3.
    /// </summary>
    IEnumerator GetRequest26(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer26 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer26);
                    }
                }
            }

            phase26 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// GET for getgrpprops; the reply goes to the static answer27, and phase27 becomes 3.
    /// </summary>
    IEnumerator GetRequest27(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer27 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer27);
                    }
                }
            }

            phase27 = 3;
        }
        inGR = 0;
    }


    /// <summary>
    /// GET for deleteprog; the reply goes to answer17, and phase17 becomes 3.
    /// </summary>
    IEnumerator GetRequest17(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer17 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer17);
                    }
                }
            }

            phase17 = 3;
        }
        inGR = 0;
    }


    /// <summary>
    /// GET for createuserxyz; the reply goes to answer6. phase6 becomes 3, and Update then parses
    /// the reply into userid, username and userstatus.
    /// </summary>
    IEnumerator GetRequest6(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer6 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer6);
                    }
                }
            }
            
            phase6 = 3;
        }
        inGR = 0;
    }



    /// <summary>
    /// Login: sends "L*id*password" by GET to endpoint. The reply arrives in answer, and Update
    /// parses it into the license fields. The id parameter hides the id field of the same name.
    /// Like every request method here, it returns 0, and completion is reported through the phase
    /// field, not the return value.
    /// </summary>
    int getwyz(string id, string password)
    {
        phase = 0;
        string x = "L*"+id+"*"+password;
        string crypted = "";
        CryptString(x, ref crypted);
        // Cleared so that readers see an empty value until GetRequest writes "err" or the decoded
        // reply.
        answer="";
        StartCoroutine(GetRequest(endpoint + "?r=" + crypted));


        return 0;
    }

    /// <summary>
    /// Sends "S*id*status" by GET; the reply arrives in answer3 and phase3.
    /// </summary>
    public int setuserstatus(string id, string status)
    {
        phase3 = 0;
        string x = "S*" + id + "*" + status ;
        string crypted = "";
        CryptString(x, ref crypted);
        answer3 = "";
        StartCoroutine(GetRequest3(endpoint + "?r=" + crypted));


        return 0;
    }

    /// <summary>
    /// Saves program text by POST with opcode "P". Any '*' in prog is first replaced with '§', so
    /// the text cannot add '*' separators to the message; GetRequest5 turns them back into '*' when
    /// loaduserprog reads it. '§' is below 0x100, so it survives CryptString, which carries only
    /// the low eight bits of each character.
    /// </summary>
    public int saveuserprog(string id, string progid, string prog)
    {
        prog = prog.Replace('*', '§');
        phase4 = 0;
        string x = "P*" + id + "*" + progid + "*" + prog;
        string crypted = "";
        CryptString(x, ref crypted);
        answer4 = "";
        StartCoroutine(GetRequest4(endpoint, crypted));


        return 0;
    }

    //7 V
    public int savescene(string scenename, byte[] scene)
    {
        // Uploads a scene by POST with opcode "X": the name, the scene bytes as two uppercase hex
        // digits each, and userid. Each byte becomes two characters, and CryptString then turns
        // each character into 1.6 characters. A 1000-byte scene therefore gives 2000 hex
        // characters and a little over 3200 sent characters.
        scenename = mainscript.RemoveDiacritics(scenename);

        phase7 = 0;
        string scene2 = "";
        int i;
        int l = scene.Length;
        for (i = 0; i < l; i++)
        {
            scene2 += scene[i].ToString("X2");
        }
        string x = "X*" + scenename + "*" + scene2 + "*" + userid;

        string crypted = "";
        CryptString(x, ref crypted);
        answer7 = "";
        StartCoroutine(GetRequest7(endpoint, crypted));


        return 0;
    }

    //18
    public int savedevice(string name, string cat, string icon, byte[] content)
    {
        // The name, category and userid are scrambled into "datas" under opcode "z". GetRequest18
        // sends icon and content alongside them without scrambling. content goes as raw bytes, not
        // hex-encoded as in savescene.
        name = mainscript.RemoveDiacritics(name);

        phase18 = 0;

        string x = "z*" + name + "*" + cat + "*" + userid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer18 = "";
        StartCoroutine(GetRequest18(endpoint, crypted, icon, content));


        return 0;
    }

    //11
    public int saveprog(string progname, string device, byte[] prog)
    {
        // Program upload by POST under opcode "x", which is lowercase and separate from
        // savescene's "X". It sends the name, the program bytes hex-encoded, userid and device, in
        // that order.
        progname = mainscript.RemoveDiacritics(progname);

        phase11 = 0;
        string prog2 = "";
        int i;
        int l = prog.Length;
        for (i = 0; i < l; i++)
        {
            prog2 += prog[i].ToString("X2");
        }
        string x = "x*" + progname + "*" + prog2 + "*" + userid + "*" + device;
        string crypted = "";
        CryptString(x, ref crypted);
        answer11 = "";
        StartCoroutine(GetRequest11(endpoint, crypted));
        


        return 0;
    }


    //27
    public int getgrpprops(string userid, string grpname)
    {
        // GET with opcode "3" to endpoint. On endpointmp the same opcode belongs to
        // updateclientremotesession, so an opcode has meaning only together with its endpoint. The
        // userid parameter hides the static field.
        phase27 = 0;
        string x = "3*" + userid + "*" + grpname;
        string crypted = "";
        CryptString(x, ref crypted);
        answer27 = "";
        StartCoroutine(GetRequest27(endpoint + "?r=" + crypted));

        return 0;
    }

    //28
    public int createremotesession(string server, byte[] scene)
    {
        // Opens a remote session on endpointmp with opcode "0", sending userid, the server
        // argument and the scene as hex; the reply goes to answer28.
        phase28 = 0;
        string scene2 = "";
        int i;
        int l = scene.Length;
        for (i = 0; i < l; i++)
        {
            scene2 += scene[i].ToString("X2");
        }

        string x = "0*" + userid + "*" + server + "*" + scene2;
        string crypted = "";
        CryptString(x, ref crypted);
        answer28 = "";
        StartCoroutine(GetRequest28(endpointmp, crypted));

        return 0;
    }

    //29
    public int conncettoremotesession(string sessionid, string alias)
    {
        // Sends "1*sessionid*alias" to endpointmp; the reply goes to answer29.
        phase29 = 0;
        string x = "1*" + sessionid + "*" + alias;
        string crypted = "";
        CryptString(x, ref crypted);
        answer29 = "";
        StartCoroutine(GetRequest29(endpointmp, crypted));

        return 0;
    }

    //30
    public int updatemasterremotesession(string sessionid, string status, string masterslot)
    {
        // Sends "2*sessionid*status*masterslot" to endpointmp; the reply goes to answer30.
        phase30 = 0;
        string x = "2*" + sessionid + "*" + status + "*" + masterslot;
        string crypted = "";
        CryptString(x, ref crypted);
        answer30 = "";
        StartCoroutine(GetRequest30(endpointmp, crypted));

        return 0;
    }

    //31

    public int updateclientremotesession(string sessionid, string client, string status, byte[] solution)
    {
        // The opcode depends on whether a solution is attached: "4" without one, "3" with one. A
        // "bindata" part is always sent, as an empty array when solution is null.
        phase31 = 0;
        string x;
        if (solution == null) x = "4*" + sessionid + "*" + client + "*" + status;
        else x = "3*" + sessionid + "*" + client + "*" + status;
        string crypted = "";
        CryptString(x, ref crypted);
        answer31 = "";
        StartCoroutine(GetRequest31(endpointmp, crypted, solution == null ? new byte[0] : solution));

        return 0;
    }




    /// <summary>
    /// Opcode "2" on the main endpoint; on endpointmp, "2" belongs to updatemasterremotesession.
    /// Both ids come from the arguments, and the userid parameter hides the static field.
    /// </summary>
    public int importsharedscene(string userid, string sceneid)
    {
        phase26 = 0;
        string x = "2*" + userid + "*" + sceneid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer26 = "";
        StartCoroutine(GetRequest26(endpoint + "?r=" + crypted));

        return 0;
    }



    //17
    public int deleteprog(string progname, string device)
    {
        // Sends "d*progname*userid*device". Lowercase "d" belongs to deleteprog and uppercase "D"
        // to deletescene.
        phase17 = 0;
        string x = "d*" + progname + "*" + userid + "*" + device;
        string crypted = "";
        CryptString(x, ref crypted);
        answer17 = "";
        StartCoroutine(GetRequest17(endpoint + "?r=" + crypted));

        return 0;
    }

    //16
    public int deletescene(string scenename)
    {
        // Sends "D*scenename*userid" by GET; the reply goes to answer16.
        phase16 = 0;
        string x = "D*" + scenename + "*" + userid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer16 = "";
        StartCoroutine(GetRequest16(endpoint + "?r=" + crypted));

        return 0;
    }

    //25
    public int deletedevice(string deviceid)
    {
        // Sends only the device id under opcode "0", with no userid.
        phase25 = 0;
        string x = "0*" + deviceid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer25 = "";
        StartCoroutine(GetRequest25(endpoint + "?r=" + crypted));

        return 0;
    }


    //8
    public int loadscene(string scenename)
    {
        // Sends "Y*userid*scenename". The field order is the reverse of savescene's, which puts
        // the name first and userid last.
        phase8 = 0;
        string x = "Y*" + userid + "*" + scenename;
        string crypted = "";
        CryptString(x, ref crypted);
        answer8 = "";
        StartCoroutine(GetRequest8(endpoint + "?r=" + crypted));

        return 0;
    }

    //10
    public int loadprog(string progname, string device)
    {
        // Sends "y*userid*progname*device"; the reply goes to answer10.
        phase10 = 0;
        string x = "y*" + userid + "*" + progname + "*" + device;
        string crypted = "";
        CryptString(x, ref crypted);
        answer10 = "";
        StartCoroutine(GetRequest10(endpoint + "?r=" + crypted));

        return 0;
    }

    //19
    public int loaddevice(string name, int id=-1)
    {
        // Starts phase19 at 1 instead of 0, and GetRequest19 finishes it at 4. With the default id
        // of -1, the device is requested by userid and name. Any other id sends "Z*<id>*" with an
        // empty last field and ignores name.
        phase19 = 1;
        string x;
        if(id == -1) x = "Z*" + userid + "*" + name;
        else x = "Z*" + id + "*";
        string crypted = "";
        CryptString(x, ref crypted);
        answer19 = "";        
        StartCoroutine(GetRequest19(endpoint + "?r=" + crypted  ));

        return 0;
    }

    //9
    public int getscenelist(string id, bool getalsoglobal)
    {
        // getalsoglobal set to true sends lowercase "v", false sends uppercase "V". getdeviceslist
        // (b/B) and getproglist (w/W) use the same pairing.
        phase9 = 0;
        string x;
        if (getalsoglobal) x = "v*" + id; else x = "V*" + id;
        string crypted = "";
        CryptString(x, ref crypted);
        answer9 = "";
        StartCoroutine(GetRequest9(endpoint + "?r=" + crypted));

        return 0;
    }

    //20
    public int getdeviceslist(string userid, bool getalsoglobal)
    {
        // The reply goes to answer20, decoded or raw depending on deviceslistiscrypted. The userid
        // parameter hides the static field.
        phase20 = 0;
        string x;
        if(getalsoglobal) x = "b*" + userid; else x = "B*" + userid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer20 = "";
        StartCoroutine(GetRequest20(endpoint + "?r=" + crypted));
        

        return 0;
    }

    //12
    public int getproglist(string id, bool getalsoglobal, string device)
    {
        // Sends "w" or "W" with id and device; the reply goes to answer12.
        phase12 = 0;
        string x;
        if (getalsoglobal) x = "w*" + id + "*" + device; else x = "W*" + id + "*" + device;
        string crypted = "";
        CryptString(x, ref crypted);
        answer12 = "";
        StartCoroutine(GetRequest12(endpoint + "?r=" + crypted));

        return 0;
    }

    //5
    public int loaduserprog(string id, string progid)
    {
        // The reply goes to answer5, with '§' turned back into '*' by GetRequest5.
        phase5 = 0;
        string x = "p*" + id + "*" + progid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer5 = "";
        StartCoroutine(GetRequest5(endpoint + "?r=" + crypted));

        return 0;
    }

    //2
    public int getuserxyz(string lid, string name, string password)
    {
        // Clears userid before sending "U*lid*name*password", so userid stays empty until Update
        // parses answer2. The field cleared here is answer; GetRequest2 overwrites answer2 with
        // "err" or the decoded reply.
        phase2 = 0;
        userid = "";
        string x = "U*" + lid + "*" + name + "*" + password;
        string crypted = "";
        CryptString(x, ref crypted);
        answer = "";
        StartCoroutine(GetRequest2(endpoint + "?r=" + crypted));

        return 0;
    }

    //14
    public int sessionvalidatexyz( )
    {
 
        // Sends userid and the Unity Analytics session id under opcode "H". phase14 is not reset
        // here, and GetRequest14 sets it to 3 on completion. The field cleared is answer, not
        // answer14.
        string x = "H*" + userid + "*" + UnityEngine.Analytics.AnalyticsSessionInfo.sessionId.ToString();
        string crypted = "";
        CryptString(x, ref crypted);
        answer = "";
        StartCoroutine(GetRequest14(endpoint + "?r=" + crypted));


        return 0;
    }

    //15
    public int sessiondisconnect()
    {

        // The message is built with the current userid before userid and username are cleared
        // below; clearing them first would send an empty id. They are cleared as soon as the
        // coroutine starts, not when the reply arrives.
        string x = "h*" + userid + "*" + UnityEngine.Analytics.AnalyticsSessionInfo.sessionId.ToString();
        string crypted = "";
        CryptString(x, ref crypted);
        answer = "";
        StartCoroutine(GetRequest15(endpoint + "?r=" + crypted));
        userid = "";
        username = "";

        return 0;
    }

    //13
    public int getuser2xyz(string name, string email, string password)
    {
        // Clears userid and sends "u*name*email*password"; the reply goes to answer13, which
        // Update does not parse.
        phase13 = 0;
        userid = "";
        string x = "u*" + name + "*" + email + "*" + password;
        string crypted = "";
        CryptString(x, ref crypted);
        answer = "";
        StartCoroutine(GetRequest13(endpoint + "?r=" + crypted));

        return 0;
    }

    //6
    public int createuserxyz(string lid, string name, string password)
    {
        // Sends "C*lid*name*password". Update's phase6 block parses the reply and, on "*OKI*",
        // sets userid, username and userstatus.
        phase6 = 0;
        string x = "C*" + lid + "*" + name + "*" + password;
        string crypted = "";
        CryptString(x, ref crypted);
        answer = "";
        StartCoroutine(GetRequest6(endpoint + "?r=" + crypted));

        return 0;
    }

    //21
    public int checksubuser(string userid, string username, string password)
    {
        // Sends "O*userid*username*password" by GET; the reply goes to answer21. The parameters
        // hide the static fields with the same names.
        phase21 = 0;
        string x = "O*" + userid + "*" + username + "*" + password;
        string crypted = "";

        CryptString(x, ref crypted);
        answer21 = "";
        StartCoroutine(GetRequest21(endpoint + "?r=" + crypted));

        return 0;
    }

    //22 POST
    public int savesolution(string subuserid, string sceneid, byte[] solution)
    {
        // POST with opcode "o" and the solution bytes as a "bindata" part; the reply goes to the
        // static answer22.
        phase22 = 0;
        string x = "o*" + subuserid + "*" + sceneid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer22 = "";
        StartCoroutine(GetRequest22(endpoint, crypted, solution));

        return 0;
    }

    /// <summary>
    /// Multipart POST with the scrambled "datas" field and the raw "bindata" bytes. The reply is
    /// decoded into answer22, and phase22 becomes 3. Unlike GetRequest18, it sets no timeout.
    /// </summary>
    IEnumerator GetRequest22(string uri, string data, byte[] bindatas)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);
        form.AddBinaryData("bindata", bindatas, "bindata", "multipart/form-data");

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer22 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer22);
                    }
                }
            }

            phase22 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Same multipart POST to endpointmp for updateclientremotesession. The reply goes to answer31,
    /// and phase31 becomes 3.
    /// </summary>
    IEnumerator GetRequest31(string uri, string data, byte[] bindatas)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);
        form.AddBinaryData("bindata", bindatas, "bindata", "multipart/form-data");

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer31 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer31);
                    }
                }
            }

            phase31 = 3;
        }
        inGR = 0;
    }

    //23
    public int setsolutionstatus(string subuserid, string sceneid, string donestatus)
    {
        // Sends "a*subuserid*sceneid*donestatus". Lowercase "a" belongs to setsolutionstatus and
        // uppercase "A" to loadsolution.
        phase23 = 0;
        string x = "a*" + subuserid + "*" + sceneid + "*" + donestatus;
        string crypted = "";
        CryptString(x, ref crypted);
        answer23 = "";
        StartCoroutine(GetRequest23(endpoint + "?r=" + crypted));

        return 0;
    }

    //24
    public int loadsolution(string subuserid, string sceneid)
    {
        // Starts phase24 at 1. GetRequest24 ends it at 4, with text in answer24 or bytes in
        // data24.
        phase24 = 1;
        string x = "A*" + subuserid + "*" + sceneid;
        string crypted = "";
        CryptString(x, ref crypted);
        answer24 = "";
        StartCoroutine(GetRequest24(endpoint + "?r=" + crypted));


        return 0;
    }


    /// <summary>
    /// Text-or-binary reply for talsaromastergetclientprog. A framed body is decoded into answer32,
    /// anything else is stored in data32, and phase32 goes to 4.
    /// </summary>
    IEnumerator GetRequest32(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer32 = "err";

            int L = webRequest.downloadHandler.text.Length;
            string TMP = webRequest.downloadHandler.text;
            bool thisistext = false;
            if (L > 2)
            {
                if (TMP[0] == 0x21)
                {
                    if (TMP[L - 1] == 0x3F)
                    {
                        DecryptString2(TMP.Substring(1, TMP.Length - 2), ref answer32);
                        thisistext = true;
                    }
                }
            }

            if (!thisistext)
            {
                data32 = webRequest.downloadHandler.data;
            }

            phase32 = 4;
        }
        inGR = 0;
    }

    //32
    public int talsaromastergetclientprog(string id, string client)
    {

        // GET to endpointmp with opcode "5", sending id and client. phase32 starts at 1 and
        // GetRequest32 finishes it at 4.
        phase32 = 1;
        string x = "5*" + id + "*" + client;
        string crypted = "";
        CryptString(x, ref crypted);
        answer32 = "";
        StartCoroutine(GetRequest32(endpointmp  + "?r=" + crypted));


        return 0;
    }
}
