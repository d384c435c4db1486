using System;

namespace TeklaIO {
    internal partial class Module1 {

        // Handle and status of the loaded version library, and its entry points.
        internal static IntPtr libraryHandle = IntPtr.Zero;
        internal static int libraryStatus = 0;
        internal static IntPtr pw = IntPtr.Zero;
        internal static IntPtr pv = IntPtr.Zero;
        internal static IntPtr pu = IntPtr.Zero;
    }
}
