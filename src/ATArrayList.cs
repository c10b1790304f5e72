using System;
using System.Collections;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// An ArrayList.
    /// </summary>
    [Serializable]
    public class ATArrayList : ArrayList
    {
    }
}
