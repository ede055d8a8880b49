/*
 * Runs a block-based program held in myiS on Unity's fixed-rate tick. Each instruction (an _iSi)
 * has a stat: 0 when idle, 1 when just activated and 2 when running. Its next, after, after2 and
 * after3 indices link it to other instructions. run() clears per-run caches and sets first, so the
 * next FixedUpdate calls is_warmup. is_warmup resets variables, precomputes literal numbers and
 * option indices and wires the next links of nested blocks; is_cycle then runs on every fixed tick
 * while the program runs. computevalue, computestrvalue and computebvalue evaluate expression
 * slots recursively, and ids not handled here go to the extern* events so other components can
 * supply behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.Threading;

public class interpretor : MonoBehaviour
{

    /// <summary>
    /// Whole program state: instruction list _iSis, variable list _iVis, and the runing, pause,
    /// step, cycles and cycletime fields read and written by the methods below.
    /// </summary>
    public iscratch._iS myiS;

    CultureInfo customCulture;

    /// <summary>
    /// Raised by is_cycle for a running instruction whose id has no case there; the handler may set
    /// tobeactivated to an instruction index, and it receives the default next index and the
    /// current instruction index.
    /// </summary>
    public delegate void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count);
    public event is_externcycle externcycleevent;

    /// <summary>
    /// Raised by computebvalue for an unknown condition id; the handler writes the truth value into
    /// v, which otherwise stays false.
    /// </summary>
    public delegate void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint valuepos);
    public event is_externbvalue externbvalueevent;

    /// <summary>
    /// Raised when an instruction with an unhandled id is activated, after its stat has already
    /// been set to 1.
    /// </summary>
    public delegate void is_externcycleonactivation(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count);
    public event is_externcycleonactivation externcycleeventonactivation;

    /// <summary>
    /// Lets other components supply the debug text for ids that is_getdebuginfo does not handle;
    /// the string left in result is returned.
    /// </summary>
    public delegate void is_externdebuginfos(uint id, ref List<iscratch._iSi> piS, uint pos, ref string result);
    public event is_externdebuginfos externdebuginfosevent;

    /// <summary>
    /// Raised by computevalue for an unknown expression id; the handler writes the number into v,
    /// which otherwise stays 0.
    /// </summary>
    public delegate void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos);
    public event is_externvalue externvalueevent;

    /// <summary>
    /// Nonzero means is_warmup must run before the next cycle; Start and run() set it, and is_cycle
    /// clears it through its ref parameter on its first instruction pass.
    /// </summary>
    int first;

    /// <summary>
    /// Only creates the lists when absent, so a program already loaded into myiS is kept.
    /// </summary>
    public void is_initprog()
    {
        if (myiS._iSis == null) myiS._iSis = new List<iscratch._iSi>();
        if (myiS._iVis == null) myiS._iVis = new List<iscratch._iVi>();
    }

    /// <summary>
    /// Gives every instruction fresh empty pcvalues and pccvalues lists. is_warmup only appends to
    /// these lists, so this must run before each warmup or their indices would drift from the
    /// indices of values. Always returns 0.
    /// </summary>
    private int is_clean(ref iscratch._iS piS)
    {
        int i;
        int l = piS._iSis.Count;
        for (i = 0; i < l; i++)
        {
            iscratch._iSi ipSi = piS._iSis[i];
            ipSi.pcvalues = new List<double>();
            ipSi.pccvalues = new List<int>();
            piS._iSis[i] = ipSi;
        }
        return 0;
    }

    /// <summary>
    /// Builds the short status text shown for instruction pos. Variable-setting blocks show their
    /// target variable's current value, 0x07000007 shows its loop counter, and 0x07000001 shows
    /// elapsed time only while active, e.g. 1.5 gives "1.50 s". Other ids are passed to
    /// externdebuginfosevent, and an empty string is returned when nothing applies.
    /// </summary>
    public string is_getdebuginfo(ref List<iscratch._iSi> iSis, ref List<iscratch._iVi> iVis, int pos)
    {
        string r = "";
        switch (iSis[pos].id)
        {
            case 0x10000000:
                // varindex[1] is -1 when warmup found no variable with the name in values[1].
                if (iSis[pos].varindex[1] != -1)
                {
                    if (iVis[iSis[pos].varindex[1]].isnum != 0)
                    {
                        var ipVi = iVis[iSis[pos].varindex[1]];
                        r = ipVi.value.ToString();
                    }
                    else
                    {
                        r = iVis[iSis[pos].varindex[1]].svalue;
                    }
                }
                break;
            case 0x07000007:
                iscratch._iSi ipSi = iSis[pos];
                r = ipSi.extradata.ToString();
                break;
            case 0x07000001:
                if (iSis[pos].stat != 0)
                {
                    iscratch._iSi ipSi2 = iSis[pos];
                    r = ipSi2.curtime.ToString("###0.00") + " s";
                }
                break;
            default:
                if (externdebuginfosevent != null)
                {
                    externdebuginfosevent(iSis[pos].id, ref iSis, (uint)pos, ref r);
                }

                break;
        }
        return r;
    }

    /// <summary>
    /// Returns the text for slot posvalue of instruction pos. valuesblock holds the index of a
    /// nested block feeding the slot, or -1 when the slot is a literal, in which case the raw typed
    /// text is returned.
    /// </summary>
    public string computestrvalue(ref iscratch._iS piS, uint pos, uint posvalue)
    {
        int elt = piS._iSis[(int)pos].valuesblock[(int)posvalue];
        if (elt == -1) return piS._iSis[(int)pos].values[(int)posvalue];
        else
        {
            string rval = "";
            // Ids above 0x10000000 read a variable directly: id 0x10000003 maps to _iVis[2] (id
            // minus 0x10000000, minus 1). Numeric variables are converted with the default
            // ToString.
            if (piS._iSis[elt].id > 0x10000000)
            {
                if (piS._iVis[(int)(piS._iSis[elt].id - 0x10000000) - 1].isnum != 0)
                {
                    var ipVi = piS._iVis[(int)(piS._iSis[elt].id - 0x10000000) - 1];
                    return ipVi.value.ToString();
                }
                else return piS._iVis[(int)(piS._iSis[elt].id - 0x10000000) - 1].svalue;
            }
            switch (piS._iSis[elt].id)
            {
                // Joins the text of slots 0 and 2 of the nested block; every other nested id
                // yields an empty string.
                case 0x08000002:
                    rval = computestrvalue(ref piS, (uint)elt, 0);
                    rval += computestrvalue(ref piS, (uint)elt, 2);
                    break;
            }

            return rval;

        }
    }

    /// <summary>
    /// Numeric counterpart of computestrvalue. A literal slot returns the number cached by
    /// is_warmup, which is 0 for text that isnum rejected; a nested block is evaluated depth-first,
    /// reading slots 0 and 2 as the operands of binary operations.
    /// </summary>
    public double computevalue(ref iscratch._iS piS, uint pos, uint posvalue)
    {
        int elt = piS._iSis[(int)pos].valuesblock[(int)posvalue];
        if (elt == -1) return piS._iSis[(int)pos].pcvalues[(int)posvalue];
        else
        {
            double rval = 0;
            if (piS._iSis[elt].id > 0x10000000)
            {
                // Returns the numeric field even for a variable whose isnum is 0.
                return piS._iVis[(int)(piS._iSis[elt].id - 0x10000000) - 1].value;

            }
            switch (piS._iSis[elt].id)
            {
                case 0x0800000C:
                    // Uses the float overload of Random.Range with slots 1 and 3 as bounds, then
                    // truncates toward zero, so bounds 1 and 6 giving 5.7 produce 5.
                    rval = (int)UnityEngine.Random.Range((float)computevalue(ref piS, (uint)elt, 1), (float)computevalue(ref piS, (uint)elt, 3));
                    break;
                case 0x08000002:
                    rval = computevalue(ref piS, (uint)elt, 0)+computevalue(ref piS, (uint)elt, 2);
                    break;
                case 0x08000003:
                    rval = computevalue(ref piS, (uint)elt, 0) - computevalue(ref piS, (uint)elt, 2);
                    break;
                case 0x08000004:
                    rval = computevalue(ref piS, (uint)elt, 0) * computevalue(ref piS, (uint)elt, 2);
                    break;
                case 0x08000005:
                    double y = computevalue(ref piS, (uint)elt, 2);
                    // A zero divisor yields 0 instead of infinity or NaN, e.g. 7 divided by 0
                    // gives 0.
                    if (y == 0) rval = 0; else rval = computevalue(ref piS, (uint)elt, 0) / y;
                    break;
                default:
                    if (externvalueevent != null)
                    {
                        externvalueevent(piS._iSis[elt].id, ref piS, ref rval, (uint)elt, posvalue);
                    }
                    break;
            }
            return rval;
           
        }
    }

    /// <summary>
    /// Evaluates the condition in slot posvalue as 1 or 0. An empty slot (valuesblock -1) counts as
    /// false; comparisons use computevalue, and the logical ids recurse on slots 0 and 2, or slot 1
    /// for the negation. Variable ids have no case here and fall to externbvalueevent.
    /// </summary>
    private int computebvalue(ref iscratch._iS piS, uint pos, uint posvalue)
    {
        int elt = piS._iSis[(int)pos].valuesblock[(int)posvalue];
        if (elt == -1) return 0;
        int rval = 0;
        switch (piS._iSis[elt].id)
        {
            case 0x08000006:
                double op1 = computevalue(ref piS, (uint)elt, 0);
                double op2 = computevalue(ref piS, (uint)elt, 2);
                rval = op1 < op2 ? 1 : 0;
                break;
            case 0x08000007:
                op1 = computevalue(ref piS, (uint)elt, 0);
                op2 = computevalue(ref piS, (uint)elt, 2);
                rval = op1 == op2 ? 1 : 0;
                break;
            case 0x08000008:
                op1 = computevalue(ref piS, (uint)elt, 0);
                op2 = computevalue(ref piS, (uint)elt, 2);
                rval = op1 > op2 ? 1 : 0;
                break;
            case 0x08000009:
                op1 = computebvalue(ref piS, (uint)elt, 0);
                op2 = computebvalue(ref piS, (uint)elt, 2);
                // True only when both sub-conditions are nonzero.
                rval = (op1 == 0 || op2 == 0) ? 0 : 1;
                break;
            case 0x0800000A:
                op1 = computebvalue(ref piS, (uint)elt, 0);
                op2 = computebvalue(ref piS, (uint)elt, 2);
                // True when either sub-condition is nonzero.
                rval = (op1 == 0 && op2 == 0) ? 0 : 1;
                break;
            case 0x0800000B:
                op1 = computebvalue(ref piS, (uint)elt, 1);
                rval = op1 == 0 ? 1 : 0;
                break;
            default:
                if (externbvalueevent != null)
                {
                    bool rb = false;
                    externbvalueevent(piS._iSis[elt].id, ref piS, ref rb, (uint)elt, posvalue);
                    rval = rb ? 1 : 0;
                }
                break;
        }
        return rval;
    }

    /// <summary>
    /// Equivalent to a plain assignment; every state change in the interpreter goes through it.
    /// </summary>
    public void setstat(ref int stat, int newstat)
    {
        if (stat != newstat)
        {
            stat = newstat;
        }
    }

    /// <summary>
    /// Key states seen at the end of the previous cycle, one byte for each of the 41 key slots, so
    /// the key blocks below react only to a change between two cycles.
    /// </summary>
    private byte[] lastkeystat = new byte[41];

    /// <summary>
    /// Runs one pass over all instructions. Idle key blocks are checked for a key edge, each
    /// running instruction performs its action and picks at most one successor, and the successor
    /// gets stat 1 plus any on-activation work. Every stat-1 instruction is then promoted to 2. A
    /// successor with a higher index than i is therefore already running when the loop reaches it
    /// in the same pass; one with a lower index runs on the next call.
    /// </summary>
    private void is_cycle(ref iscratch._iS piS, ref int first, ref int lastpfc)
    {
        // msystem may be absent; it supplies the remote player number and the mini console.
        // Unity's object-to-bool test treats a missing component as false.
        msystem ppc = gameObject.GetComponent<msystem>();
        iscratch._iSi ipSi;

        talsaromain.scratchcycles++;

        int i;
        int iSisc = piS._iSis.Count;
        // One tick count read per call, so every instruction in a pass sees the same time.
        int ltc = Environment.TickCount;
        for (i = 0; i < iSisc; i++)
        {
            int ni = piS._iSis[i].next;
            // Captured before the key checks, so a key block set to 2 below does not run until the
            // next call.
            int stat = piS._iSis[i].stat;
            //Wait until user press key
            if (piS._iSis[i].stat == 0)
            {
                switch (piS._iSis[i].id)
                {
                    case 0x06000002:

                        // pccvalues[1] is the option index that warmup matched for slot 1, used as
                        // the key index; -1 means no option matched, and the key is ignored.
                        int idx = piS._iSis[i].pccvalues[1];

                        // With no msystem or remotenum -1 the local keystats array is read,
                        // otherwise the row of remotekeystats for this remote player.
                        if (!ppc || ppc.remotenum == -1)
                        {
                            if ((idx >= 0) && (keystats.keystat[idx] != 0))
                            {
                                // Fires only when the key went from 0 to nonzero since the
                                // previous cycle; holding the key does not retrigger it.
                                if (lastkeystat[idx]==0)
                                {
                                    ipSi = piS._iSis[i];
                                    setstat(ref ipSi.stat, 2);
                                    piS._iSis[i] = ipSi;
                                }
                            }
                        }
                        else
                        {
                            if ((idx >= 0) && (talsaromain.remotekeystats[ppc.remotenum,idx] != 0))
                            {
                                if (lastkeystat[idx] == 0)
                                {
                                    ipSi = piS._iSis[i];
                                    setstat(ref ipSi.stat, 2);
                                    piS._iSis[i] = ipSi;
                                }
                            }
                        }

                        break;
                    case 0x06000003:
                        idx = piS._iSis[i].pccvalues[1];
                        if (!ppc || ppc.remotenum == -1)
                        {
                            if ((idx >= 0) && (keystats.keystat[idx] == 0))
                            {
                                // Mirror of the case above: fires when the key went from nonzero
                                // back to 0.
                                if (lastkeystat[idx] != 0)
                                {
                                    ipSi = piS._iSis[i];
                                    setstat(ref ipSi.stat, 2);
                                    piS._iSis[i] = ipSi;
                                }
                            }
                        }
                        else
                        {
                            if ((idx >= 0) && (talsaromain.remotekeystats[ppc.remotenum, idx] == 0))
                            {
                                if (lastkeystat[idx] != 0)
                                {
                                    ipSi = piS._iSis[i];
                                    setstat(ref ipSi.stat, 2);
                                    piS._iSis[i] = ipSi;
                                }
                            }
                        }
                        break;
                }
            }
            //Activate instruction
            if (stat == 2)
            {
                // Index of the single instruction to activate after this one; -1 activates
                // nothing, which ends this thread of execution.
                int tobeactivated = -1;
                int j;
                switch (piS._iSis[i].id)
                {
                    case 0x10000000:
                        // The variable was already assigned when this block was activated, so
                        // running it only passes control on.
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x0FFF0001:
                        if (ppc) ppc.openminiconsole();
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x0FFF0002:
                        if (ppc) ppc.closeminisconsole();
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x0FFF0003:
                        if (ppc)
                        {
                            // Slot 1 is printed as text when it yields any; an empty result is
                            // printed as a number with four decimals, e.g. 2.5 becomes "2.5000".
                            string s = computestrvalue(ref piS, (uint)i, 1);
                            if (s != null && s.Length > 0)
                            {
                                // Strips one pair of surrounding double quotes, so "hi" in quotes
                                // prints as hi.
                                if (s[0] == '"' && s[s.Length - 1] == '"')
                                {
                                    s = s.Substring(1, s.Length - 2);
                                }
                                ppc.printminiconsole(s);
                            }
                            else
                            {
                                double d = computevalue(ref piS, (uint)i, 1);
                                ppc.printminiconsole(d.ToString("0.0000"));
                            }
                        }
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x03000001:
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        // The stat is reset before the output is built; empty text writes nothing
                        // to the editor output.
                        string s0 = computestrvalue(ref piS, (uint)i, 1);
                        if (s0 != null && s0.Length > 0)
                        {
                            if (s0[0] == '"' && s0[s0.Length - 1] == '"')
                            {
                                s0 = s0.Substring(1, s0.Length - 2);
                            }
                            iseditor.cout(s0);
                        }
                        break;
                    case 0x06000001:
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x06000002:
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x06000003:
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x07000005:
                        // Stays at stat 2, and is re-evaluated on every cycle, until the slot 1
                        // condition becomes true; only then does control move on.
                        if (computebvalue(ref piS, (uint)i, 1) != 0)
                        {
                            if (ni != -1) tobeactivated = ni;
                            ipSi = piS._iSis[i];
                            setstat(ref ipSi.stat, 0);
                            piS._iSis[i] = ipSi;
                        }
                        break;
                    case 0x07000001:
                        // time was stamped in seconds at activation. Example: stamped at tick
                        // 10000 (10.0 s), now tick 12500, so curtime is 2.5; with slot 1 equal to
                        // 2, 2.5 > 2 and control moves on with curtime reset to 0.
                        double ltcur = piS._iSis[i].time;
                        double ltc2 = ltc / 1000.0;
                        double cv = computevalue(ref piS, (uint)i, 1);
                        double ltc3 = ltc2 - ltcur;

                        ipSi = piS._iSis[i];
                        ipSi.curtime = ltc3;
                        if (ltc3 > cv)
                        {
                            ipSi.curtime = 0;
                            if (ni != -1) tobeactivated = ni;
                            setstat(ref ipSi.stat, 0);
                        }
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x07000003:
                        // True goes to the first instruction of the after2 chain, false to next; a
                        // -1 target activates nothing.
                        if (computebvalue(ref piS, (uint)i, 1) != 0)
                        {
                            int nit = piS._iSis[i].after2;
                            if (nit != -1) tobeactivated = nit;
                        }
                        else
                        {
                            if (ni != -1) tobeactivated = ni;
                        }
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x07000004:
                        // True goes to the after2 chain, false to the after3 chain; next is not
                        // used here.
                        if (computebvalue(ref piS, (uint)i, 1) != 0)
                        {
                            int nit = piS._iSis[i].after2;
                            if (nit != -1) tobeactivated = nit;
                        }
                        else
                        {
                            int nit = piS._iSis[i].after3;
                            if (nit != -1) tobeactivated = nit;
                        }
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x07000002:
                        if (ni != -1) tobeactivated = ni;
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x07000006:
                        // False enters the after2 chain; true leaves through next, re-read because
                        // warmup may have redirected it.
                        if (computebvalue(ref piS, (uint)i, 1) == 0)
                        {
                            int nit = piS._iSis[i].after2;
                            if (nit != -1) tobeactivated = nit;
                        }
                        else
                        {
                            ni = piS._iSis[i].next;
                            if (ni != -1) tobeactivated = ni;
                        }
                        ipSi = piS._iSis[i];
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    case 0x07000007:
                        ipSi = piS._iSis[i];
                        // Counts passes in extradata. With slot 1 equal to 3, the after2 chain is
                        // entered while extradata is 0, 1 and 2 (rising to 3); the fourth visit
                        // resets the counter to 0 and leaves through next, so the chain runs 3
                        // times.
                        if (piS._iSis[i].extradata < (int)computevalue(ref piS, (uint)i, 1))
                        {
                            ipSi.extradata++;
                            int nit = piS._iSis[i].after2;
                            if (nit != -1) tobeactivated = nit;
                        }
                        else
                        {
                            ipSi.extradata = 0;
                            ni = piS._iSis[i].next;
                            if (ni != -1) tobeactivated = ni;
                        }
                        setstat(ref ipSi.stat, 0);
                        piS._iSis[i] = ipSi;
                        break;
                    default:
                        if (externcycleevent!=null)
                        {
                            // The stat is not changed here, so the instruction stays running
                            // unless the handler changes it.
                            externcycleevent(piS._iSis[i].id, ref piS, ref tobeactivated, ni, i);
                        }
                        
                        break;
                }

                if (tobeactivated != -1)
                {
                    ipSi = piS._iSis[tobeactivated];
                    // Stat 1 marks the instruction as activated in this pass; the loop below turns
                    // it into 2.
                    setstat(ref ipSi.stat, 1);
                    piS._iSis[tobeactivated] = ipSi;
                    switch (piS._iSis[tobeactivated].id)
                    {
                        case 0x10000000:
                            int ipVipos = piS._iSis[tobeactivated].varindex[1];
                            if (ipVipos != -1)
                            {
                                // Assigns the variable at activation time: a numeric slot 3 stores
                                // a number and sets isnum to 1, otherwise the text is stored and
                                // isnum becomes 0.
                                if (piS._iSis[tobeactivated].isnum[3] != 0)
                                {
                                    var ipVi = piS._iVis[ipVipos];
                                    ipVi.value = computevalue(ref piS, (uint)tobeactivated, 3);
                                    ipVi.isnum = 1;
                                    piS._iVis[ipVipos] = ipVi;
                                }
                                else
                                {
                                    var ipVi = piS._iVis[ipVipos];
                                    ipVi.svalue = computestrvalue(ref piS, (uint)tobeactivated, 3);
                                    ipVi.isnum = 0;
                                    piS._iVis[ipVipos] = ipVi;
                                }
                            }
                            break;
                        case 0x07000001:
                            ipSi = piS._iSis[tobeactivated];
                            ipSi.curtime = 0;
                            // Stamps the start time in seconds from the tick count read at the top
                            // of the pass.
                            ipSi.time = ltc / 1000.0;
                            piS._iSis[tobeactivated] = ipSi;
                            break;

                        default:
                            if (externcycleeventonactivation != null)
                            {
                                externcycleeventonactivation(piS._iSis[tobeactivated].id, ref piS, ref tobeactivated, ni, i);
                            }

                            break;
                    }

                }

                // Promotes every activated instruction to running after each executed instruction,
                // not once at the end of the pass.
                for (j = 0; j < iSisc; j++)
                {
                    if (piS._iSis[j].stat == 1)
                    {
                        ipSi = piS._iSis[j];
                        setstat(ref ipSi.stat, 2);
                        piS._iSis[j] = ipSi;

                    }
                }
            }
            // These updates run once per instruction index inside the loop, so cycles grows by the
            // instruction count on each call. With an empty program the loop never runs, first
            // stays set and warmup repeats on every tick.
            piS.step = 0;
            if (first == 0)
            {
                double pf = (ltc - lastpfc) / 1000.0;
                piS.cycletime = pf;
            }
            else first = 0;
            // Tick count of the latest pass, used for cycletime on the next one.
            lastpfc = ltc;
            piS.cycles++;
        }
        // Saved after all instructions have run, so the edge tests of the next call compare
        // against this call's key state.
        if (!ppc || ppc.remotenum == -1)
        {
            for (i = 0; i < 41; i++)
            {
                lastkeystat[i] = keystats.keystat[i];
            }
        }
        else
        {
            for (i = 0; i < 41; i++)
            {
                lastkeystat[i] = talsaromain.remotekeystats[ppc.remotenum, i];
            }
        }
    }

    private int isnum(string s)
    {
        int i = 0;
        while (i < s.Length)
        {
            if ("0123456789.-".IndexOf(s[i]) < 0) return 0;
            i++;
        }

        return 1;
    }

    /// <summary>
    /// Splits str on sep and drops empty pieces, e.g. "a;;b;" gives ["a", "b"]. The loop runs one
    /// step past the end (i == l) so the last word is added.
    /// </summary>
    List<string> parse(string str, char sep)
    {
        List<string> ls = new List<string>();
        string w = "";
        int i = 0;

        int l = str.Length - 0;
        while (i <= l)
        {
            if ((i == l) || (str[i] == sep))
            {
                if (w.Length > 0)
                {
                    ls.Add(w);
                }
                w = "";
            }
            else
            {
                w += str[i];
            }

            i++;
        }

        return ls;
    }

    /// <summary>
    /// Replaces the first comma with a dot, e.g. "3,5" becomes "3.5", then parses with
    /// customCulture. A failed parse leaves 0, because TryParse sets its out value to 0 on failure.
    /// </summary>
    private double todouble(string s)
    { 
        double cv = 0;
        int i= s.IndexOf(',');
        if (i >= 0)
        {
            string ns = "";
            if (i > 0) ns = s.Substring(0, i);
            ns += ".";
            if (i < s.Length - 1)
            {
                ns += s.Substring(i + 1);
            }
            s = ns; 
        }
        Double.TryParse(s, NumberStyles.Float, customCulture, out cv);
        return cv;
    }

    /// <summary>
    /// Prepares a program to run: resets counters and variables, rebuilds the per-slot caches and
    /// rewires next links for nested blocks. It appends to pcvalues and pccvalues, so is_clean must
    /// run first. Always returns 0.
    /// </summary>
    private int is_warmup(ref iscratch._iS piS)
    {
        int i;
        piS.cycletime = 0;
        piS.cycles = 0;

        int iVisc = piS._iVis.Count;
        for (i = 0; i < iVisc; i++)
        {
            iscratch._iVi ipVi = piS._iVis[i];
            // Every variable starts as the number 0 with empty text.
            ipVi.value = 0;
            ipVi.isnum = 1;
            ipVi.svalue = "";
            piS._iVis[i] = ipVi;
        }
        // iVisc is reused from here on as the instruction count.
        iVisc = piS._iSis.Count;
        for (i = 0; i < iVisc; i++)
        {
            int s;
            int l = piS._iSis[i].values.Count;
            // varindex and isnum are cleared and refilled with one entry per value, keeping their
            // indices aligned with values.
            piS._iSis[i].varindex.Clear();
            piS._iSis[i].isnum.Clear();
            for (s = 0; s < l; s++)
            {
                piS._iSis[i].varindex.Add(-1);
                // For variable blocks, every slot's varindex gets the index of the variable whose
                // name equals values[1] (case-insensitive, first match); it stays -1 if none
                // matches.
                if (piS._iSis[i].id == 0x10000000)
                {
                    if (piS._iSis[i].values.Count > 1)
                    {
                        string name = piS._iSis[i].values[1];

                        int j;
                        int jl = piS._iVis.Count;
                        for (j = 0; j < jl; j++)
                        {
                            if (String.Compare(name, piS._iVis[j].name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                piS._iSis[i].varindex[s] = j;
                                break;
                            }
                        }
                    }
                }
                // Literal numbers are parsed once here so computevalue can read pcvalues without
                // parsing each cycle.
                if (isnum((piS._iSis[i].values[s])) != 0)
                {
                    piS._iSis[i].isnum.Add(1);
                    piS._iSis[i].pcvalues.Add(todouble(piS._iSis[i].values[s]));
                }
                else
                {
                    piS._iSis[i].isnum.Add(0);
                    piS._iSis[i].pcvalues.Add(0);
                }
                piS._iSis[i].pccvalues.Add(-1);
            }
            List<iscratch._iSu> blst = new List<iscratch._iSu>();

            // Splits the block name into units; unit ibl is matched against values[ibl].
            iscratch.iS_parseblockname(piS._iSis[i].name, ref blst);

            //this loops are to precalc the options index.

            int cbl = blst.Count;
            int ibl;
            for (ibl = 0; ibl < cbl; ibl++)
            {
                if (blst[ibl].options.Length > 0)
                {
                    List<string> lopts = parse(blst[ibl].options, ';');
                    int cll = lopts.Count;
                    int ill;
                    for (ill = 0; ill < cll; ill++)
                    {
                        // Stores the position of the chosen option, e.g. options "up;down;left"
                        // with value "Down" give 1; if an option appears twice, the last match
                        // wins.
                        if (String.Compare(lopts[ill], piS._iSis[i].values[ibl], StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            piS._iSis[i].pccvalues[ibl] = ill;
                        }
                    }
                }
            }
        }

        for (i = 0; i < iVisc; i++)
        {
            iscratch._iSi ipSi = piS._iSis[i];
            ipSi.lastdebuginfos = "";
            // next is cleared and then set to after in the loop below; the passes that follow
            // redirect it for nested blocks.
            ipSi.next = -1;
            setstat(ref ipSi.stat, 0);
            piS._iSis[i] = ipSi;

        }

        for (i = 0; i < iVisc; i++)
        {
            iscratch._iSi ipSi = piS._iSis[i];
            ipSi.next = ipSi.after;
            piS._iSis[i] = ipSi;
        }

        //EVENT is 1st active by default.
        for (i = 0; i < iVisc; i++)
        {
            switch (piS._iSis[i].type)
            {
                case 1:
                    switch (piS._iSis[i].id)
                    {
                        case 0x06000001:

                            iscratch._iSi ipSi = piS._iSis[i];
                            setstat(ref ipSi.stat, 2);
                            piS._iSis[i] = ipSi;
                            break;
                    }
                    break;
            }
        }

        for (i = 0; i < iVisc; i++)
        {
            switch (piS._iSis[i].type)
            {
                // The last instruction of the after2 chain gets next = i, so after the body,
                // control returns to the block to be tested again. An empty body makes the block
                // its own successor. The block's own next still leads out of the loop.
                case 8:
                    iscratch._iSi ipSi = piS._iSis[i];
                    int after2 = ipSi.after2;
                    if (after2 == -1)
                    {
                        ipSi.next = i;
                    }
                    else
                    {
                        int p;
                        do
                        {
                            p = after2;
                            after2 = piS._iSis[after2].after;
                        }
                        while (after2 != -1);
                        iscratch._iSi ipSi2 = piS._iSis[p];
                        ipSi2.next = i;
                        piS._iSis[p] = ipSi2;
                    }
                    ipSi.extradata = 0;//===> Reset datas
                    piS._iSis[i] = ipSi;
                    break;
                // Same back-link for the end of the body; the block's next is pointed into its
                // body. The loop after the pass below sets next to after2 again, which makes it -1
                // when the body is empty.
                case 7:
                    ipSi = piS._iSis[i];
                    after2 = ipSi.after2;
                    if (after2 == -1)
                    {
                        ipSi.next = i;
                    }
                    else
                    {
                        int p;
                        ipSi.next = after2;
                        do
                        {
                            p = after2;
                            after2 = piS._iSis[after2].after;
                        }
                        while (after2 != -1);

                        iscratch._iSi ipSi2 = piS._iSis[p];
                        ipSi2.next = i;
                        piS._iSis[p] = ipSi2;
                        piS._iSis[i] = ipSi;

                    }
                    break;
            }
        }

        // The last instruction of each after2 chain (type 5) or after2 and after3 chain (type 6)
        // takes the block's next, so every branch rejoins the flow after the block.
        int zconti = 0;
        int fin = 0;
        bool redo = false;
        do
        {
            zconti = 0;
            for (i = 0; i < iVisc; i++)
            {
                switch (piS._iSis[i].type)
                {
                    case 5:
                        if (piS._iSis[i].after2 != -1)
                        {
                            var p = piS._iSis[i].after2;
                            do
                            {
                                int o = p;
                                p = piS._iSis[p].after;
                                if (p == -1)
                                {
                                    iscratch._iSi ipSi = piS._iSis[o];
                                    // A block whose own next is still -1 may get it from an
                                    // enclosing block handled later, so zconti counts these and
                                    // the pass repeats. A block at the very end of the program
                                    // keeps -1, in which case all 100 passes run.
                                    if (piS._iSis[i].next == -1) zconti++;
                                    ipSi.next = piS._iSis[i].next;
                                    piS._iSis[o] = ipSi;
                                    break;
                                }

                            }
                            while (true);
                        }

                        break;
                    case 6:

                        if (piS._iSis[i].after2 != -1)
                        {
                            var p = piS._iSis[i].after2;
                            do
                            {
                                int o = p;
                                p = piS._iSis[p].after;
                                if (p == -1)
                                {

                                    iscratch._iSi ipSi = piS._iSis[o];
                                    if (piS._iSis[i].next == -1) zconti++;
                                    ipSi.next = piS._iSis[i].next;
                                    piS._iSis[o] = ipSi;
                                    break;
                                }

                            }
                            while (true);
                        }

                        if (piS._iSis[i].after3 != -1)
                        {
                            var p = piS._iSis[i].after3;
                            do
                            {
                                int o = p;
                                p = piS._iSis[p].after;
                                if (p == -1)
                                {
                                    iscratch._iSi ipSi = piS._iSis[o];
                                    if (piS._iSis[i].next == -1) zconti++;
                                    ipSi.next = piS._iSis[i].next;
                                    piS._iSis[o] = ipSi;
                                    break;
                                }

                            }
                            while (true);
                        }
                        break;
                }
            }
            if (zconti > 0) redo = (++fin) < 100;
            else redo = false;
        } while (redo);

        for (i = 0; i < iVisc; i++)
        {
            switch (piS._iSis[i].type)
            {
                case 7:
                    iscratch._iSi ipSi = piS._iSis[i];
                    ipSi.next = piS._iSis[i].after2;
                    piS._iSis[i] = ipSi;
                    break;
            }
        }
        return 0;
    }


    /// <summary>
    /// Builds the culture before any parsing and sets first so the first running tick warms the
    /// program up.
    /// </summary>
    void Start()
    {
        customCulture = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
        customCulture.NumberFormat.NumberDecimalSeparator = ".";

        is_initprog();
        first = 1;
    }

    void Update()
    {
    }

    /// <summary>
    /// Runs at the fixed physics rate. A paused program advances only when step is nonzero, and
    /// clearing step afterwards makes a single step run exactly one cycle.
    /// </summary>
    void FixedUpdate()
    {
        if (myiS.runing != 0)
        {
            if (myiS.pause == 0 || myiS.step != 0)
            {
                if (first != 0)
                {
                    is_warmup(ref myiS);
                }
                is_cycle(ref myiS, ref first, ref lastpfc);
                myiS.step = 0;
            }
        }
    }

    /// <summary>
    /// Requires runing to equal exactly 1, while FixedUpdate treats any nonzero value as running.
    /// </summary>
    public bool isrunning()
    {
        return (hasprogram() && (myiS.runing == 1));
    }

    public bool hasprogram()
    {
        return ((myiS._iSis != null) && (myiS._iSis.Count > 0));
    }

    /// <summary>
    /// The options fix is applied only once per program, guarded by optionlangfixed. Setting first
    /// makes the next FixedUpdate rebuild all state through is_warmup, so a restart begins from
    /// clean variables and statuses.
    /// </summary>
    public void run()
    {
        if (myiS.optionlangfixed == 0)
        {
            iseditor.iS_fixoptions(ref myiS, gameObject);
            myiS.optionlangfixed = 1;
        }
        talsaromain.pleaserefreshpanelobject = 10;
        is_clean(ref myiS);
        first = 1;
        myiS.runing = 1;
        msystem ppc = gameObject.GetComponent<msystem>();
        if (ppc)
        {
            ppc.progmondechange(true);
        }
    }

    /// <summary>
    /// Only stops ticking; instruction statuses and variables are kept until the next run() warms
    /// the program up again.
    /// </summary>
    public void stop()
    {

        talsaromain.pleaserefreshpanelobject = 10;
        msystem ppc = gameObject.GetComponent<msystem>();
        if (ppc)
        {
            ppc.progmondechange(false);
        }
        myiS.runing = 0;
    }

    public Text debugtxt; 
    /// <summary>
    /// Tick count of the previous pass, read and written by is_cycle through its ref parameter.
    /// </summary>
    int lastpfc;
}
