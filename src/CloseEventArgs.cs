/*
 * Event data that holds one integer close code, set once when the object is constructed.
 */
using System;

public class CloseEventArgs : EventArgs
{
    private int _code;

    public CloseEventArgs(int code)
    {
        _code = code;
    }

    public int Code
    {
        get
        {
            return _code;
        }
    }
}
