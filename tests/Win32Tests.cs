/*
 * Checks raw keyboard input end to end: it registers a keyboard for a window, subclasses that
 * window, simulates key presses, and checks what the subclass procedure read. The procedure calls
 * GetRawInputData twice, first with a null buffer to learn the size and then to copy the data. On
 * each key-up it records the virtual key, subclass id and reference data.
 */
using BriraTor.Hardware;
using System.Runtime.InteropServices;
using Xunit;
using static BriraTor.Hardware.Win32Methods;

namespace BriraTor.Tests
{
    public class Win32Tests
    {
        /// <summary>
        /// The stand-in's keyboard (stubs/win32): presses and releases a key for a window.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool StandInPressKey(IntPtr hWnd, ushort VKey);

        // Job 17
        [Fact]
        public void ReadsTheKeysOfARegisteredKeyboardInTheSubclassProcedure()
        {
            IntPtr Window = new IntPtr(0x1234);
            uint DeviceSize = (uint)Marshal.SizeOf<RAWINPUTDEVICE>();
            RAWINPUTDEVICE[] Devices = { new RAWINPUTDEVICE { usUsagePage = 1, usUsage = 6, hwndTarget = Window } };
            // The size argument must equal the native RAWINPUTDEVICE size; any other value makes
            // registration fail.
            Assert.False(RegisterRawInputDevices(Devices, 1, DeviceSize + 4));
            Assert.True(RegisterRawInputDevices(Devices, 1, DeviceSize));

            List<string> Read = new List<string>();
            SUBCLASSPROC Proc = (hWnd, uMsg, wParam, lParam, uIdSubclass, dwRefData) =>
            {
                uint HeaderSize = (uint)Marshal.SizeOf<RAWINPUTHEADER>();
                uint Size = 0;
                // With a null buffer the call returns 0 and writes the needed byte count into
                // Size.
                if (uMsg == WM_INPUT && GetRawInputData(lParam, RID_INPUT, IntPtr.Zero, ref Size, HeaderSize) == 0)
                {
                    IntPtr Data = Marshal.AllocHGlobal((int)Size);
                    // The second call returns the number of bytes copied, which must match Size.
                    bool Copied = GetRawInputData(lParam, RID_INPUT, Data, ref Size, HeaderSize) == Size;
                    RAWINPUTHEADER Header = Marshal.PtrToStructure<RAWINPUTHEADER>(Data);
                    // The keyboard record starts right after the header, at offset HeaderSize.
                    RAWINPUTKEYBOARD Keyboard = Marshal.PtrToStructure<RAWINPUTKEYBOARD>(Data + (int)HeaderSize);
                    Marshal.FreeHGlobal(Data);
                    if (Copied && Header.dwType == RIM_TYPEKEYBOARD && Keyboard.Message == WM_KEYUP)
                        Read.Add($"{Keyboard.VKey:X} {uIdSubclass} {dwRefData}");
                    // A header size other than the native one is refused.
                    if (GetRawInputData(lParam, RID_INPUT, IntPtr.Zero, ref Size, HeaderSize - 4) != uint.MaxValue)
                        Read.Add("wrong header size taken");
                }
                return DefSubclassProc(hWnd, uMsg, wParam, lParam);
            };
            // The id 7 and reference data 9 come back as uIdSubclass and dwRefData.
            Assert.True(SetWindowSubclass(Window, Proc, 7, new IntPtr(9)));
            Assert.True(StandInPressKey(Window, 0x41));
            Assert.True(StandInPressKey(Window, 0x0D));
            // This window has no subclass procedure, so the press fails and nothing is recorded.
            Assert.False(StandInPressKey(new IntPtr(0x999), 0x41));
            // Native code holds a pointer to the delegate, so it must not be collected before the
            // presses finish.
            GC.KeepAlive(Proc);
            Assert.Equal(new[] { "41 7 9", "D 7 9" }, Read);
        }
    }
}
