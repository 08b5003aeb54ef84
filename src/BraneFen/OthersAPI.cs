/*
 * Declares a four-edge rectangle struct and two native imports that fill it with the main or the
 * sub screen bounds; callers use the rectangle only when the return is nonzero.
 */
using System;
using System.Runtime.InteropServices;

namespace BraneFen
{
    public class OthersAPI
    {
        public struct Rect
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }

        [DllImport("tosswkbp.dll")]
        public static extern int GetMainScreen(ref Rect r);

        [DllImport("tosswkbp.dll")]
        public static extern int GetSubScreen(ref Rect r);
    }
}
