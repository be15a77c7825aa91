using System.Runtime.InteropServices;

namespace BriraTor.Hardware
{
    /// <summary>
    /// Signatures and struct layouts must match the native user32 and comctl32 definitions exactly,
    /// or marshalling will read the wrong memory.
    /// </summary>
    public static class Win32Methods
    {
        /// <summary>
        /// Wm_inputのLparamに格納されるデータ形式。キーボードデータを含んでいるとき。
        /// </summary>
        public const uint RID_INPUT = 0x10000003;

        /// <summary>
        /// raw input comes from the keyboard.
        /// </summary>
        public const int RIM_TYPEKEYBOARD = 1;

        /// <summary>
        /// The key transition was from the down state to the up state.
        /// </summary>
        public const int WM_KEYUP = 0x0101;

        /// <summary>
        /// The (input) message is posted to the window that belongs to the foreground thread.
        /// </summary>
        public const int WM_INPUT = 0x00FF;


        /// <summary>
        /// Registers the devices that supply the raw input data.
        /// </summary>
        /// <param name="pRawInputDevices">A pointer to an array of RAWINPUTDEVICE structures that represent the devices that supply the raw input.</param>
        /// <param name="uiNumDevices">The number of RAWINPUTDEVICE structures pointed to by pRawInputDevices.</param>
        /// <param name="cbSize">The size, in bytes, of a RAWINPUTDEVICE structure.</param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterRawInputDevices(RAWINPUTDEVICE[] pRawInputDevices,
            uint uiNumDevices,
            uint cbSize);

        /// <summary>
        /// Gets the raw input from the specified device.
        /// </summary>
        /// <param name="hRawInput">A handle to the RAWINPUT structure. This comes from the lParam in WM_INPUT.</param>
        /// <param name="uiCommand">The command flag. (0x10000003 - RID_INPUT - raw input data comes from the specified device.)</param>
        /// <param name="pData">Pointer to the data that comes from the RAWINPUT structure. This depends on the value of uiCommand.If this is NULL, the required size of the buffer is returned in *pcbSize.</param>
        /// <param name="pcbSize">Pointer to the size, in bytes, of the data in pData.</param>
        /// <param name="cbSizeHeader">Size, in bytes of RAWINPUTHEADER structure.</param>
        /// <returns></returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetRawInputData(IntPtr hRawInput,
            uint uiCommand,
            IntPtr pData,
            ref uint pcbSize,
            uint cbSizeHeader);


        /// <summary>
        /// Installs, or updates, a window subclass callback.
        /// </summary>
        /// <param name="hWnd">Handle to the window to be subclassed.</param>
        /// <param name="pfnSubclass">Pointer to the subclass function of type SUBCLASSPROC.</param>
        /// <param name="uIdSubclass">Unique identifier of the subclass function to be set or updated. Subclass function is uniquely identified by pfnSubclass and uIdSubclass.</param>
        /// <param name="dwRefData">Reference data to be associated with the window subclass. This value is passed to the subclass callback, as part of the uIdSubclass parameter.</param>
        /// <returns>Returns TRUE if successful, or FALSE otherwise.</returns>
        [DllImport("comctl32.dll", SetLastError = true)]
        public static extern bool SetWindowSubclass(IntPtr hWnd,
            SUBCLASSPROC pfnSubclass,
            uint uIdSubclass,
            IntPtr dwRefData);

        /// <summary>
        /// Passes message information to the specified subclass procedure.
        /// </summary>
        /// <param name="hWnd">Handle to the subclassed window which received the message.</param>
        /// <param name="uMsg">The message to be processed.</param>
        /// <param name="wParam">Additional message-specific information.</param>
        /// <param name="lParam">Additional message-specific information.</param>
        /// <returns>The return value is the result of the message processing and depends on the message sent.</returns>
        [DllImport("comctl32.dll", SetLastError = true)]
        public static extern IntPtr DefSubclassProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);


        /// <summary>
        /// Sequential layout keeps this field order with native alignment. Its size, taken with
        /// Marshal.SizeOf, must be passed as cbSize.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTDEVICE
        {
            /// <summary>
            /// Device UsagePage.
            /// </summary>
            public ushort usUsagePage;

            /// <summary>
            /// Device Usage.
            /// </summary>
            public ushort usUsage;

            /// <summary>
            /// https://learn.microsoft.com/en-us/windows/win32/api//winuser/ns-winuser-rawinputdevice
            /// </summary>
            public uint dwFlags;

            /// <summary>
            /// A handle to the target window.
            /// </summary>
            public IntPtr hwndTarget;
        };

        /// <summary>
        /// Contains the header information that is part of the raw input data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTHEADER
        {
            /// <summary>
            /// Type of raw input.
            /// </summary>
            public UInt32 dwType;

            /// <summary>
            /// Size, in bytes, of the entire input packet of data. This includes RAWINPUT plus possible extra input reports in the RAWHID variable length array.
            /// </summary>
            public UInt32 dwSize;

            /// <summary>
            ///  A handle to the device generating the raw input data.
            /// </summary>
            public IntPtr hDevice;

            /// <summary>
            /// RIM_INPUT - wParam is the window handle (foreground).
            /// RIM_INPUTSINK - wParam is the window handle (background).
            /// </summary>
            public IntPtr wParam;
        };

        /// <summary>
        /// Contains information about the state of the keyboard.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RAWINPUTKEYBOARD
        {
            /// <summary>
            ///  Scan code.  // (UInt16)-1 = VK_OVERFLOW - next key was not complete.
            /// </summary>
            public ushort MakeCode;

            /// <summary>
            /// Scan code flags.
            /// </summary>
            public ushort Flags;

            /// <summary>
            /// (Reserved)
            /// </summary>
            public ushort Reserved;

            /// <summary>
            ///  Virtual-key code.
            /// </summary>
            public ushort VKey;

            /// <summary>
            /// Corresponding window message.
            /// </summary>
            public uint Message;

            /// <summary>
            /// Device-specific additional information for the event.
            /// </summary>
            public uint ExtraInformation;
        };

        /// <summary>
        ///  An application-defined or library-defined callback function used with the SetWindowSubclass function. The WindowProc function is a placeholder for the application-defined or library-defined function name.
        ///  https://learn.microsoft.com/en-us/windows/win32/api/commctrl/nc-commctrl-subclassproc
        /// </summary>
        /// <param name="hWnd">Handle to the subclassed window which received the message.</param>
        /// <param name="uMsg">Process this message.</param>
        /// <param name="wParam">Additional message-specific information.</param>
        /// <param name="lParam">Additional message-specific information.</param>
        /// <param name="uIdSubclass">Subclass ID.</param>
        /// <param name="dwRefData">Reference data that was set in the SetWindowSubclass.</param>
        /// <returns></returns>
        public delegate IntPtr SUBCLASSPROC(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam, uint uIdSubclass, IntPtr dwRefData);

    }
}
