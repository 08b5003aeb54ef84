/*
 * Runs a single-instance, topmost settings window with three on/off toggles kept as DWORDs under a
 * per-user registry key. Loaded claims a named mutex or focuses the running copy and exits, then
 * hooks the window procedure, loads the toggle states and localized texts, and hides each option
 * the machine hive lacks. Apply and OK write only the options the machine hive lists, then flip an
 * event value in a subkey; OK also closes. The hook recenters the window on a registered rotation
 * message and forces a relayout after display changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Threading;
using System.Text;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Media;
using System.Windows.Interop;
using System.Diagnostics;
using MELVIVIK;

namespace BraneFen
{
    /// <summary>
    /// Window1.xaml の相互動作ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Chooses which screen rectangle WindowCentering asks the native library for: ToMain uses
        /// GetMainScreen, any other value GetSubScreen.
        /// </summary>
        enum Location
        {
            ToMain = 0,
            ToUpper = 1
        }

        [DllImport("shell32.dll")]
        static extern IntPtr ShellExecute(
          IntPtr hWnd,
          string lpVerb,
          string lpFile,
          string lpParameters,
          string lpDirectory,
          int nShowCmd);

        [DllImport("user32.dll")]
        static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns the same message number for the same string throughout the session, so WndProc
        /// can match a message another process sends under that name.
        /// </summary>
        [DllImport("user32.dll")]
        static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Kept in a static field so the instance that acquired it in Loaded keeps holding it;
        /// later instances find it taken.
        /// </summary>
        private static Mutex _mutex;
        /// <summary>
        /// Lets the static WndProc reach the window; it is set in InitDisplayMessage just before
        /// the hook is added.
        /// </summary>
        private static Window1 staticinstance;

        public Window1()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Window1_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(Window1_Closing);
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Window1_MouseLeftButtonDown);
        }

        private void Window1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any failure to create the named mutex ends the process at once, before any UI is
                // set up.
                _mutex = new Mutex(false, "BraneFen");
            }
            catch (Exception)
            {
                System.Environment.Exit(0);
            }

            try
            {
                // A zero timeout tests without blocking: false means another process holds the
                // mutex, so this copy brings that one forward and exits.
                if (!_mutex.WaitOne(0, false))
                {
                    //画面の指定
                    Process[] procs = Process.GetProcessesByName("BraneFen");
                    // Skips this process, which has the same name, and focuses the first other
                    // copy that already has a main window; the process exits whether or not one
                    // was found.
                    foreach (Process proc in procs)
                    {
                        //自分以外のプロセスをチェック
                        if (proc.Id != Process.GetCurrentProcess().Id)
                        {
                            //メインウィンドウのハンドルを取得
                            IntPtr pWnd = proc.MainWindowHandle;

                            //メインウィンドウのハンドルがあるとき
                            if (pWnd != IntPtr.Zero)
                            {
                                Window1.SetForegroundWindow(pWnd);
                                break;
                            }
                        }
                    }
                    System.Environment.Exit(0);
                }
            }
            catch
            {
                     System.Environment.Exit(0);
            }

            // Runs in Loaded rather than the constructor because the window has its native handle
            // by now, so FromVisual yields an HwndSource to hook.
            InitDisplayMessage();

            // Defaults used when the user key or a value is missing: LockIcon and EasyMenu on,
            // EnlargeTitlebarButtons off.
            int LockIcon = 1;
            int EasyMenu = 1;
            int EnlargeTitlebarButtons = 0;

            try
            {
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl";
                // OpenSubKey returns null when the key is absent, so the next line throws and the
                // empty catch keeps the defaults; a value that is not a DWORD throws at its cast,
                // keeping the reads already made and the defaults for the rest.
                RegistryKey reg = Registry.CurrentUser.OpenSubKey(RegKeyName);
                LockIcon = (int)reg.GetValue("LockIcon", 1);
                EasyMenu = (int)reg.GetValue("Easy Menu", 1);
                EnlargeTitlebarButtons = (int)reg.GetValue("Enlarge Titlebar Buttons", 0);
                reg.Close();
            }
            catch (Exception)
            {
            }

            // Only the exact value 1 checks a toggle; 0 or any other number leaves it unchecked.
            this.ToggleButtonLockIcon.IsChecked = (LockIcon == 1) ? true : false;
            this.ToggleButtonEasyMenu.IsChecked = (EasyMenu == 1) ? true : false;
            this.ToggleButtonEnlargeTitleBarButtons.IsChecked = (EnlargeTitlebarButtons == 1) ? true : false;
            this.Topmost = true;
            // Runs after the toggles exist with their templates applied, because it looks up
            // OnLabel and OffLabel inside each toggle's template.
            InitString();

            // Machine-hive values are read only for presence: -1 marks a missing value and hides
            // that option. If the whole key is missing, the defaults stay and no option is hidden.
            int LockIconHKLM = 1;
            int EasyMenuHKLM = 1;
            int EnlargeTitlebarButtonsHKLM = 0;
            try
            {
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl";
                RegistryKey reg = Registry.LocalMachine.OpenSubKey(RegKeyName);
                LockIconHKLM = (int)reg.GetValue("LockIcon", -1);
                EasyMenuHKLM = (int)reg.GetValue("Easy Menu", -1);
                EnlargeTitlebarButtonsHKLM = (int)reg.GetValue("Enlarge Titlebar Buttons", -1);
                reg.Close();
            }
            catch (Exception)
            {
            }
            // Example: the machine key holds only LockIcon=0, so the Easy Menu and Enlarge reads
            // return -1 and those two rows and their gaps collapse while the lock row stays.
            if (LockIconHKLM == -1)
            {
                this.GridLockIcon.Visibility = Visibility.Collapsed;
            }
            if (EasyMenuHKLM == -1)
            {
                this.EasyMenu.Visibility = Visibility.Collapsed;
                this.EasyMenuGap.Visibility = Visibility.Collapsed;
            }
            if (EnlargeTitlebarButtonsHKLM == -1)
            {
                this.GridEnlargeTitleBarButtons.Visibility = Visibility.Collapsed;
                this.GridEnlargeTitleBarButtonsGap.Visibility = Visibility.Collapsed;
            }
        }

        void Window1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(Window1_Loaded);
            this.Closing -= new System.ComponentModel.CancelEventHandler(Window1_Closing);
            this.MouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(Window1_MouseLeftButtonDown);
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ButtonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help page path is the executable's directory, then a subfolder name loaded
                // through MUILoadString, then contents.htm.
                Assembly myAssembly = Assembly.GetEntryAssembly();
                string folderName = Path.GetDirectoryName(myAssembly.Location);
                StringBuilder pFilename = new StringBuilder(1024);
                MUI.MUILoadString(MUI.IDS_TOSWNDCTL_MUI_IDENTIFY, pFilename, 1024);
                folderName = Path.Combine(folderName, pFilename.ToString());

                string contentPath = Path.Combine(folderName, "contents.htm");

                WindowInteropHelper helper = new WindowInteropHelper(this);
                // Any failure in building the path or in the shell call is swallowed and the
                // dialog stays open.
                ShellExecute(helper.Handle, "open", contentPath, "", "", 5);//SW_SHOW

            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-reads the machine hive on each click instead of reusing what Loaded saw, then writes
        /// only the options whose machine value exists, matching the rows left visible.
        /// </summary>
        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            int LockIconHKLM = 1;
            int EasyMenuHKLM = 1;
            int EnlargeTitlebarButtonsHKLM = 0;
            try
            {
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl";
                RegistryKey reg = Registry.LocalMachine.OpenSubKey(RegKeyName);
                LockIconHKLM = (int)reg.GetValue("LockIcon", -1);
                EasyMenuHKLM = (int)reg.GetValue("Easy Menu", -1);
                EnlargeTitlebarButtonsHKLM = (int)reg.GetValue("Enlarge Titlebar Buttons", -1);
                reg.Close();
            }
            catch (Exception)
            {
            }

            int LockIcon;
            // IsChecked is a nullable bool; only true maps to 1, so an indeterminate state is
            // stored as 0.
            if (this.ToggleButtonLockIcon.IsChecked == true)
            {
                LockIcon = 1;
            }
            else
            {
                LockIcon = 0;
            }

            int EasyMenu;
            if (this.ToggleButtonEasyMenu.IsChecked == true)
            {
                EasyMenu = 1;
            }
            else
            {
                EasyMenu = 0;
            }

            int EnlargeTitlebarButtons;
            if (this.ToggleButtonEnlargeTitleBarButtons.IsChecked == true)
            {
                EnlargeTitlebarButtons = 1;
            }
            else
            {
                EnlargeTitlebarButtons = 0;
            }

            try
            {
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl";
                // CreateSubKey opens the user key for writing, creating it if absent; a value
                // whose machine counterpart is -1 is left as it was.
                RegistryKey reg = Registry.CurrentUser.CreateSubKey(RegKeyName);
                if (LockIconHKLM != -1)
                {
                    reg.SetValue("LockIcon", LockIcon);
                }
                if (EasyMenuHKLM != -1)
                {
                    reg.SetValue("Easy Menu", EasyMenu);
                }
                if (EnlargeTitlebarButtonsHKLM != -1)
                {
                    reg.SetValue("Enlarge Titlebar Buttons", EnlargeTitlebarButtons);
                }
                reg.Close();
            }
            catch (Exception)
            {
            }

            // Flips a value under the event subkey after the settings are written: a stored or
            // missing 0 becomes 1, and 1 or any other value becomes 0, so the value changes on
            // each Apply even when no toggle did.
            int w_change;
            try
            {
                w_change = 0;
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl\event";
                RegistryKey reg = Registry.CurrentUser.CreateSubKey(RegKeyName);
                w_change = (int)reg.GetValue("GardavanWndCtrl Event", 0);
                w_change = (w_change == 0) ? 1 : 0;
                reg.SetValue("GardavanWndCtrl Event", w_change);
                reg.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Performs the same reads, writes and event flip as ButtonApply_Click, in the same order,
        /// then closes the window even if a registry step failed.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            int LockIconHKLM = 1;
            int EasyMenuHKLM = 1;
            int EnlargeTitlebarButtonsHKLM = 0;
            try
            {
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl";
                RegistryKey reg = Registry.LocalMachine.OpenSubKey(RegKeyName);
                LockIconHKLM = (int)reg.GetValue("LockIcon", -1);
                EasyMenuHKLM = (int)reg.GetValue("Easy Menu", -1);
                EnlargeTitlebarButtonsHKLM = (int)reg.GetValue("Enlarge Titlebar Buttons", -1);
                reg.Close();
            }
            catch (Exception)
            {
            }

            int LockIcon;
            if (this.ToggleButtonLockIcon.IsChecked == true)
            {
                LockIcon = 1;
            }
            else
            {
                LockIcon = 0;
            }

            int EasyMenu;
            if (this.ToggleButtonEasyMenu.IsChecked == true)
            {
                EasyMenu = 1;
            }
            else
            {
                EasyMenu = 0;
            }

            int EnlargeTitlebarButtons;
            if (this.ToggleButtonEnlargeTitleBarButtons.IsChecked == true)
            {
                EnlargeTitlebarButtons = 1;
            }
            else
            {
                EnlargeTitlebarButtons = 0;
            }

            try
            {
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl";
                RegistryKey reg = Registry.CurrentUser.CreateSubKey(RegKeyName);
                if (LockIconHKLM != -1)
                {
                    reg.SetValue("LockIcon", LockIcon);
                }
                if (EasyMenuHKLM != -1)
                {
                    reg.SetValue("Easy Menu", EasyMenu);
                }
                if (EnlargeTitlebarButtonsHKLM != -1)
                {
                    reg.SetValue("Enlarge Titlebar Buttons", EnlargeTitlebarButtons);
                }
                reg.Close();
            }
            catch (Exception)
            {
            }

            int w_change;
            try
            {
                w_change = 0;
                string RegKeyName = @"SOFTWARE\SOLVIMEX\TabletUtilities\toswndctl\event";
                RegistryKey reg = Registry.CurrentUser.CreateSubKey(RegKeyName);
                w_change = (int)reg.GetValue("GardavanWndCtrl Event", 0);
                w_change = (w_change == 0) ? 1 : 0;
                reg.SetValue("GardavanWndCtrl Event", w_change);
                reg.Close();
            }
            catch (Exception)
            {
            }
            this.Close();
        }

        /********************************************
        ***  Function : InitString
        ***  Argument :  
        ***  Return   :  
        ***  Function :Language initialization
        ***  Date     :2012.03.01
        ********************************************/
        private void InitString()
        {
            //Reserve internal buffer area that get each character string
            StringBuilder pString = new StringBuilder(1024);

            // One 1024-character buffer is reused for every lookup; each ToString copies the
            // current text before the next call overwrites it.
            MUI.MUILoadString(MUI.IDS_PROP_TITLE_RIGEL, pString, 1024);
            this.Title = pString.ToString();

            MUI.MUILoadString(MUI.IDS_PROP_LOCKICON, pString, 1024);
            this.TextBlockLockIcon.Text = pString.ToString();

            MUI.MUILoadString(MUI.IDS_PROP_EASY_MENU, pString, 1024);
            this.TextBlockEasyMenu.Text = pString.ToString();

            MUI.MUILoadString(MUI.IDS_PROP_TITLEBAR_BTN, pString, 1024);
            this.TextBlockEnlargeTitleBarButtons.Text = pString.ToString();

            MUI.MUILoadString(MUI.IDS_TOSWNDCTL_OK, pString, 1024);
            this.ButtonOK.Content = pString.ToString();

            MUI.MUILoadString(MUI.IDS_TOSWNDCTL_CANCEL, pString, 1024);
            this.ButtonCancel.Content = pString.ToString();

            MUI.MUILoadString(MUI.IDS_TOSWNDCTL_APPLY, pString, 1024);
            this.ButtonApply.Content = pString.ToString();

            // Every toggle gets the same ON and OFF texts, so the Hashtable's unspecified
            // enumeration order does not matter; the keys only serve to hold the three controls.
            Hashtable dictionary = new Hashtable();
            dictionary.Add("1", this.ToggleButtonLockIcon);
            dictionary.Add("2", this.ToggleButtonEasyMenu);
            dictionary.Add("3", this.ToggleButtonEnlargeTitleBarButtons);
            foreach (DictionaryEntry item in dictionary)
            {
                Label lblOn = (Label)((ToggleButton)item.Value).Template.FindName("OnLabel", (ToggleButton)item.Value);
                MUI.MUILoadString(MUI.IDS_TOSWNDCTL_ON, pString, 1024);
                lblOn.Content = pString.ToString();

                Label lblOff = (Label)((ToggleButton)item.Value).Template.FindName("OffLabel", (ToggleButton)item.Value);
                MUI.MUILoadString(MUI.IDS_TOSWNDCTL_OFF, pString, 1024);
                lblOff.Content = pString.ToString();
            }
            dictionary.Clear();

        }

        /// <summary>
        /// Centers the window on a screen rectangle from the native library, converting between
        /// device pixels and WPF units of 1/96 inch. Example at a factor of 144 (M22 = 1.5): with a
        /// rect top of 0 and bottom of 1080 and a Height of 300, the window spans 450 px, leaving
        /// 630 spare, so vTop is 315 px and Top = 315 × 96 / 144 = 210.
        /// </summary>
        private void WindowCentering(Location loc)
        {
            //DPI係数の取得
            PresentationSource source = PresentationSource.FromVisual(this);
            // M11 and M22 scale WPF units to device pixels; multiplying by 96 gives the effective
            // DPI per axis.
            Double dpiXFactor = 96.0 * source.CompositionTarget.TransformToDevice.M11;
            Double dpiYFactor = 96.0 * source.CompositionTarget.TransformToDevice.M22;

            OthersAPI.Rect r = new OthersAPI.Rect();
            int iResult;
            if (loc == Location.ToMain)
            {
                iResult = OthersAPI.GetMainScreen(ref r);
            }
            else
            {
                iResult = OthersAPI.GetSubScreen(ref r);
            }

            // When the call returns 0 the rectangle is ignored and the window stays where it is.
            if (iResult != 0)
            {
                Double vVertical = (r.bottom - r.top) - this.Height * dpiYFactor / 96;
                Double vTop = r.top + (vVertical / 2);

                Double vHorizontal = (r.right - r.left) - this.Width * dpiXFactor / 96;
                Double vLeft = r.left + (vHorizontal / 2);

                this.Left = vLeft * 96 / dpiXFactor;
                this.Top = vTop * 96 / dpiYFactor;
            }
        }

        private void InitDisplayMessage()
        {
            staticinstance = this;

            // The hook makes WPF pass each native message for this window to WndProc.
            HwndSource _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            _hwndSource.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Runs for every message of this window and reaches the window only through
        /// staticinstance; it returns zero in every case.
        /// </summary>
        static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Int32 vMsg = RegisterWindowMessage("TOSWNDCTL_BeginRotation");
            if (msg == vMsg)
            {
                // Only this exact wParam value, compared on its low 32 bits, triggers centering on
                // the sub screen; any other value of the registered message is still marked
                // handled.
                if (unchecked((int)wParam.ToInt64()) == unchecked((int)0x80000001))
                {
                    staticinstance.WindowCentering(Location.ToUpper);
                }
                handled = true;
            }
            else if (msg == 126) // 126 = WM_DISPLAYCHANGE
            {
                // Display changes are not marked handled, so WPF still processes them after the
                // workaround returns.
                staticinstance.RotationWorkaround();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Blocks the thread running the hook for two seconds, then asks WPF to measure the window
        /// again.
        /// </summary>
        private void RotationWorkaround()
        {
              System.Threading.Thread.Sleep(2000);
              this.InvalidateMeasure();

        }
    }
}
