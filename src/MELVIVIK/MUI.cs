/*
 * Exposes integer string identifiers and a native lookup that copies the localized text for an
 * identifier into a caller-supplied StringBuilder. Callers pass a buffer and its size in
 * characters; the window code reuses one 1024-character buffer for every lookup and ignores the
 * returned int.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace MELVIVIK
{
    public class MUI
    {
        /// <summary>
        /// Identifiers run from 6000 to 6030, with no constant for 6027.
        /// </summary>
        public const int IDS_MOVE_WINDOW = 6000;
        public const int IDS_MAXIMIZE_WINDOW = 6001;
        public const int IDS_RESTORE_WINDOW = 6002;
        public const int IDS_EXTWND_NOT_ACTIVE = 6003;
        public const int IDS_DISPLAY_NOT_STANDARD = 6004;
        public const int IDS_TASKBAR_NOT_STANDARD = 6005;
        public const int IDS_ROT_TITLE = 6006;
        public const int IDS_ROT_LANDSCAPE = 6007;
        public const int IDS_ROT_PORTRAIT = 6008;
        public const int IDS_ROT_AUTO = 6009;
        public const int IDS_ROT_ROTICON = 6010;
        public const int IDS_ROT_ROTATION = 6011;
        public const int IDS_ROT_POWER_SAVE = 6012;
        public const int IDS_PROP_TITLE = 6013;
        public const int IDS_PROP_DISPLAY_CTRL = 6014;
        public const int IDS_PROP_TASKBAR = 6015;
        public const int IDS_PROP_EXT_DND = 6016;
        public const int IDS_PROP_WINDOW_CTRL = 6017;
        public const int IDS_PROP_EASY_MENU = 6018;
        public const int IDS_PROP_EXT_WND_CTRL = 6019;
        public const int IDS_PROP_TITLEBAR_BTN = 6020;
        public const int IDS_TOSWNDCTL_OK = 6021;
        public const int IDS_TOSWNDCTL_CANCEL = 6022;
        public const int IDS_TOSWNDCTL_APPLY = 6023;
        public const int IDS_TOSWNDCTL_MSG = 6024;
        public const int IDS_TOSWNDCTL_ON = 6025;
        public const int IDS_TOSWNDCTL_OFF = 6026;
        public const int IDS_PROP_TITLE_RIGEL = 6028;
        public const int IDS_PROP_LOCKICON = 6029;
        public const int IDS_TOSWNDCTL_MUI_IDENTIFY = 6030;
  
        /// <summary>
        /// LPTStr marshals the StringBuilder as a writable native buffer sized by its capacity;
        /// length should not exceed that capacity, and the window code keeps both at 1024.
        /// </summary>
        [DllImport("melvivik.dll")]
        public static extern int MUILoadString(
            Int32 id,     // 文字列ID
            [MarshalAs(UnmanagedType.LPTStr)]
            StringBuilder buffer, // 利用者バッファ
            Int32 length   // バッファサイズ
        );
    }
}
