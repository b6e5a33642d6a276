/*
 * Event arguments carrying a single value of any type.
 */
using System;

namespace TorleLix.Common;

public class GenericEventArgs<T> : EventArgs
{
    public T? Value { get; set; }

    public GenericEventArgs()
    {
    }

    public GenericEventArgs(T val)
    {
        Value = val;
    }
}
