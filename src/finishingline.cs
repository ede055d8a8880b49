/*
 * Keeps a root object and its card children in step over the network, and lets the cards return to
 * a captured pose. Start hooks five handlers onto the msystem component on the same object. The
 * sender asks for a length and then a packet, both written in root-then-cards order. The receiver
 * reads that same order back only when the length matches.
 */
using UnityEngine;
using System;

public class finishingline : MonoBehaviour
{
    /// <summary>
    /// Looked up on the same GameObject in Start; when it is absent, no handler is registered and
    /// the component stays idle.
    /// </summary>
    msystem M;
    bool run;
    public GameObject[] cards;

    /// <summary>
    /// Copies each present card's world pose into the snapshot arrays so a later reset can restore
    /// it; empty slots keep their old values.
    /// </summary>
    void is_externwarmup()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i])
            {
                cardsposition[i] = new Vector3(cards[i].transform.position.x, cards[i].transform.position.y, cards[i].transform.position.z);
                cardsrotation[i] = new Quaternion(cards[i].transform.rotation.x, cards[i].transform.rotation.y, cards[i].transform.rotation.z, cards[i].transform.rotation.w);
            }
        }
    }

    /// <summary>
    /// Writes the snapshot back to each present card, so the values only mean something after a
    /// warmup has run.
    /// </summary>
    void is_externreset()
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i])
            {
                cards[i].transform.position = new Vector3(cardsposition[i].x, cardsposition[i].y, cardsposition[i].z);
                cards[i].transform.rotation = new Quaternion(cardsrotation[i].x, cardsrotation[i].y, cardsrotation[i].z, cardsrotation[i].w);
            }
        }
    }

    void Start()
    {
        M = this.gameObject.GetComponent<msystem>();
        if (M)
        {
            M.externwarmupeevent += new msystem.is_externwarmup(is_externwarmup);
            M.externreset += new msystem.is_externreset(is_externreset);
            M.getnetworkpacketlen += new msystem.is_getnetworkpacketlen(getnetworkpacketlen);
            M.getnetworkpacket += new msystem.is_getnetworkpacket(getnetworkpacket);
            M.receivenetworkpacket += new msystem.is_receivenetworkpacket(receivenetworkpacket);
        }
    }

    void Update()
    {
    }

    private Vector3[] cardsposition = new Vector3[4];
    private Quaternion[] cardsrotation = new Quaternion[4];
    /// <summary>
    /// Hold the state of the last full send, used to skip packets when nothing has changed.
    /// </summary>
    int lastsendtick;
    Vector3 lastv;
    Quaternion lastq;
    Vector3[] lastvcards;
    Quaternion[] lastqcards;

    public int getnetworkpacketlen(bool forsending)
    {
        if (cards.Length != 0)
        {
            // Allocated here because this method runs before any send, and the change checks below
            // index these arrays.
            if (lastvcards == null)
                lastvcards = new Vector3[cards.Length];
            if (lastqcards == null)
                lastqcards = new Quaternion[cards.Length];
        }
        int len = 0;
        bool send = false;
        // Receiving, or the keyframe delay in TickCount milliseconds passing since the last send,
        // forces a full packet; otherwise only a change in the root's world pose or in any card's
        // local pose does.
        if (!forsending || (System.Environment.TickCount - lastsendtick > talsaromain.networkkeyframedelay))
            send = true;
        else
        {
            if (talsaromain.isdiff(lastv, this.transform.position) || talsaromain.isdiff(lastq, this.transform.rotation))
                send = true;
            else
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    if (!cards[i])
                        continue;
                    if (talsaromain.isdiff(lastvcards[i], cards[i].transform.localPosition))
                    {
                        send = true;
                        break;
                    }
                    if (talsaromain.isdiff(lastqcards[i], cards[i].transform.localRotation))
                    {
                        send = true;
                        break;
                    }
                }
            }
        }
        if (send)
        {
            // Length prefix plus root position (three floats) and rotation (four floats) is 32
            // bytes, then 28 per present card; two present cards give 32 + 56 = 88.
            len = 4 + 3 * 4 + 4 * 4;
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i])
                {
                    len += 3 * 4 + 4 * 4;
                }
            }
        }
        return len;
    }

    public byte[] getnetworkpacket()
    {
        int len = getnetworkpacketlen(true);
        byte[] data = new byte[0];
        if (len == 0)
            return data;
        // The length goes first so the receiver can check it before reading anything else.
        talsaromain.push(ref data, len);

        talsaromain.push(ref data, this.transform.position);
        lastv = talsaromain.clone(this.transform.position);
        talsaromain.push(ref data, this.transform.rotation);
        lastq = talsaromain.clone(this.transform.rotation);

        for (int i = 0; i < cards.Length; i++)
        {
            if (cards[i])
            {
                talsaromain.push(ref data, cards[i].transform.localPosition);
                lastvcards[i] = talsaromain.clone(cards[i].transform.localPosition);
                talsaromain.push(ref data, cards[i].transform.localRotation);
                lastqcards[i] = talsaromain.clone(cards[i].transform.localRotation);
            }
        }

        // Set only after a full packet, which restarts the keyframe wait.
        lastsendtick = System.Environment.TickCount;
        return data;
    }

    public void receivenetworkpacket(byte[] data)
    {
        int i = 0;
        int len = 0;
        // Shorter data leaves len at zero, which never matches the expected size, so the packet is
        // ignored.
        if (data.Length >= 4)
        {
            talsaromain.pop(ref data, ref i, ref len);
        }
        // With forsending false the expected size is always the full size, so both sides must have
        // the same card slots filled.
        if (len == getnetworkpacketlen(false) && data.Length == len)
        {
            Vector3 orientation = new Vector3(0.0f, 0.0f, 0.0f);
            talsaromain.pop(ref data, ref i, ref orientation);
            this.transform.position = new Vector3(orientation.x, orientation.y, orientation.z);
            Quaternion rotation = new Quaternion();
            talsaromain.pop(ref data, ref i, ref rotation);
            this.transform.rotation = new Quaternion(rotation.x, rotation.y, rotation.z, rotation.w);

            // Reads in the sender's order: local position, then local rotation, for each present
            // slot.
            for (int k = 0; k < cards.Length; k++)
            {
                if (cards[k])
                {
                    talsaromain.pop(ref data, ref i, ref orientation);
                    talsaromain.pop(ref data, ref i, ref rotation);
                    cards[k].transform.localPosition = orientation;
                    cards[k].transform.localRotation = rotation;
                }
            }
        }
    }
}
