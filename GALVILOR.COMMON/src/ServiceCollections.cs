using System;
using System.Runtime.InteropServices;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// Specifies the data retrieval mode.
    /// </summary>
    public enum AccessMode
    {
        /// <summary>
        /// First-in-First-Out.
        /// </summary>
        FIFO = 0,
        /// <summary>
        /// Last-in-First-Out.
        /// </summary>
        LIFO = 1,
        /// <summary>
        /// Combo mode of FIFO and LIFO.
        /// </summary>
        Circular = 2
    }

    /// <summary>
    /// Specifies the data loading mode.
    /// </summary>
    public enum LoadingMode
    {
        Eager = 0,
        Lazy = 1,
        LazyExpanding = 2
    }

    public delegate short ClientRegCallback(byte[] Msg);

    public delegate void OnErrorCallback();

    public delegate void NetDataCallback(byte[] Msg);
}
