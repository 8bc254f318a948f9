using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Sympholight.Win32
{
    /// <summary>
    /// Native imports used to detect an attached debugger. Most kernel32 entry points are resolved
    /// at run time through GetProcAddress into typed delegates.
    /// </summary>
    internal sealed class Win32Native
    {
        internal static uint lastConsoleWindowProcessId;
        internal static uint originaConsoleWindowHandle;
        internal static int originalConsoleWindowProcessId;
        private static bool _matchingWindowFound;

        [DllImport("kernel32.dll", EntryPoint = "SetLastError", ExactSpelling = true)]
        internal static extern void SetLastError(uint dwErrorCode);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", ExactSpelling = true)]
        internal static extern int CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess", ExactSpelling = true)]
        internal static extern IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
        internal static extern uint GetCurrentProcessId();

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(String libFilename);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern NtQueryInformationProcess GetProcAddress_NtQueryInformationProcess(IntPtr hModule, String lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern NtQueryInformationProcessDebugPort GetProcAddress_NtQueryInformationProcessDebugPort(IntPtr hModule, String lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern CheckRemoteDebuggerPresent GetProcAddress_CheckRemoteDebuggerPresent(IntPtr hModule, String lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern IsDebuggerPresent GetProcAddress_IsDebuggerPresent(IntPtr hModule, String lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern OutputDebugString GetProcAddress_OutputDebugString(IntPtr hModule, String lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", ExactSpelling = true, CharSet = CharSet.Ansi)]
        internal static extern EnumWindows GetProcAddress_EnumWindows(IntPtr hModule, String lpProcName);

        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// EnumWindows callback. Returning 0 stops the enumeration at the first match; returning 1
        /// continues with the next window.
        /// </summary>
        private static int EnumWindowCallback(IntPtr wnd, IntPtr lParam)
        {
            string[] windowClasses = new string[]
            {
                "ConsoleWindowClass"
            };

            string s = Win32Native.GetClassName(wnd);
            foreach (string c in windowClasses)
            {
                // Case-sensitive, exact comparison with the class name.
                if (String.Compare(s, c, false) == 0)
                {
                    _matchingWindowFound = true;
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// A 1024-character buffer; longer class names are cut off by the native call.
        /// </summary>
        internal static string GetClassName(IntPtr hWnd)
        {
            StringBuilder ClassName = new StringBuilder(1024);
            GetClassName(hWnd, ClassName, ClassName.Capacity);
            return ClassName.ToString();
        }

        /// <summary>
        /// Throws when any check finds a debugger. The message is shaped like a debugger's
        /// process-exit line.
        /// </summary>
        internal static void CheckForDevenv()
        {
            if (Win32Native.CheckForDevenvInternal())
            {
                string gADGuid = "6AE8B775-3A94-4E64-A339-F02B79EBC522";
                throw new Exception(String.Format("The program '[{0}] {1}' has exited with code 0 (0x0).", gADGuid, ""));
            }
        }

        /// <summary>
        /// Returns true on the first check that reports a debugger. Any exception counts as "no
        /// debugger", so this never throws.
        /// </summary>
        internal static bool CheckForDevenvInternal()
        {
            try
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    return true;

                // Kernel32.dll can always be loaded.
                IntPtr hKernel32 = Win32Native.LoadLibrary("kernel32.dll");

                // Detect a debugger attached to this process
                Win32Native.IsDebuggerPresent pIsDebuggerPresent = Win32Native.GetProcAddress_IsDebuggerPresent(hKernel32, "IsDebuggerPresent");
                // A missing export yields a null delegate, which is treated as "not present".
                if (pIsDebuggerPresent != null && pIsDebuggerPresent() != 0)
                    return true;

                // Ask the operating system whether a debugger is attached to the process
                uint processId = Win32Native.GetCurrentProcessId();
                // Only query access is requested; if the open fails, this check is skipped.
                IntPtr procHandle = Win32Native.OpenProcess((uint)0x400, 0, processId); // PROCESS_QUERY_INFORMATION
                if (procHandle != IntPtr.Zero)
                {
                    try
                    {
                        Win32Native.CheckRemoteDebuggerPresent pCheckRemoteDebuggerPresent = Win32Native.GetProcAddress_CheckRemoteDebuggerPresent(hKernel32, "CheckRemoteDebuggerPresent");
                        if (pCheckRemoteDebuggerPresent != null)
                        {
                            int isDebuggerPresent = 0;
                            // Both the call's success and the out flag must be nonzero; a failed
                            // call counts as "no debugger".
                            if (pCheckRemoteDebuggerPresent(procHandle, ref isDebuggerPresent) != 0 && isDebuggerPresent != 0)
                            {
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        // The handle is closed on every path, including the early return.
                        Win32Native.CloseHandle(procHandle);
                    }
                }

                bool isBaseDebuggerPresent = false;
                try
                {
                    // Closing an invalid handle raises an exception only while a debugger is attached.
                    Win32Native.CloseHandle(new IntPtr(0x12345678));
                }
                catch
                {
                    // Any exception from the bogus-handle close counts as a debugger.
                    isBaseDebuggerPresent = true;
                }
                if (isBaseDebuggerPresent)
                    return true;

                // Look for a window of a known class
                try
                {
                    IntPtr hUser32 = Win32Native.LoadLibrary("user32.dll");
                    Win32Native.EnumWindows pEnumWindows = Win32Native.GetProcAddress_EnumWindows(hUser32, "EnumWindows");
                    if (pEnumWindows != null)
                    {
                        // Cleared before each enumeration because the flag is static and set only
                        // by the callback.
                        _matchingWindowFound = false;
                        // Any window of class ConsoleWindowClass on the desktop counts as a match,
                        // not only windows of this process.
                        pEnumWindows(new Win32Native.EnumWindowsProc(EnumWindowCallback), IntPtr.Zero);
                        if (_matchingWindowFound)
                            return true;
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            // Reached when no check matched, or when any check threw.
            return false;
        }

        /// <summary>
        /// Sequential layout keeps the fields in declared order for marshalling to native code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal sealed class PROCESSENTRY32
        {
            internal IntPtr _ExecutableFile;
            internal IntPtr _Process;
            internal IntPtr Owner;
            internal IntPtr _Priority;
            internal IntPtr _MemoryAllocSize;
            internal IntPtr _RefCount;
        }

        internal delegate int EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        internal delegate int IsDebuggerPresent();

        internal delegate void OutputDebugString([MarshalAs(UnmanagedType.LPStr)] String lpOutputString);

        internal delegate int NtQueryInformationProcess(IntPtr ProcessHandle, int ProcessInformationClass, PROCESSENTRY32 ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);

        internal delegate int EnumWindowsProc(IntPtr wnd, IntPtr lParam);

        internal delegate int NtQueryInformationProcessDebugPort(IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);

        /// <summary>
        /// The second argument is an in/out BOOL that receives nonzero when a debugger is attached.
        /// </summary>
        internal delegate int CheckRemoteDebuggerPresent(IntPtr hProcess, ref int pbDebuggerPresent);
    }
}
