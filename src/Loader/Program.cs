using System;

namespace CALBEREL.Atlas.Loader
{
    /// <summary>
    /// The program's start: the admin shell.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Reads one command a line from standard input.
        /// </summary>
        public static int Main(string[] a_args)
        {
            return 0;
        }
    }
}
