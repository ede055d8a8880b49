using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

/// <summary>
/// Runs an iterator as a coroutine and keeps its last yielded value in result, so the caller can
/// read it after the coroutine finishes.
/// </summary>
public class CoroutineWithData
{
    public Coroutine coroutine { get; private set; }
    public object result;
    IEnumerator target;
    public CoroutineWithData(MonoBehaviour owner, IEnumerator target)
    {
        this.target = target;
        this.coroutine = owner.StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        while (true)
        {
            try
            {
                //executes the IENumerator, if the result is false it exits the loop
                bool conti = target.MoveNext();
                //if the result is false, exits the while loop 
                if (!conti)
                {
                    break;
                }
            }
            catch (Exception ex)
            {
                //if an exception raises
                //this will cut it so you don't see the entire stacktrace (starting from the first line) since it's irrelevant
                string stck = ex.ToString();
                // Keeps only the message. For example, "System.Exception: boom\r\n  at ..."
                // becomes " boom".
                int endpos = stck.IndexOf("\r\n  at");
                if (endpos > 0)
                {
                    stck = stck.Substring(0, endpos);
                    int startpos = stck.IndexOf(":");
                    if (startpos > 0)
                        stck = stck.Substring(startpos + 1);
                }
                iseditor.cout(stck);
            }
            // Also reached after an exception, so the current value is still yielded and MoveNext
            // is called again.
            result = target.Current;
            yield return result;
        }
    }
}
