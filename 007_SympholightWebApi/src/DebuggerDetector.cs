/*
 * Checks at run time whether the process is being debugged, and throws from ThrowIfDebugged when
 * it is. IsDebuggerDetected runs its checks in a fixed order and returns true at the first one
 * that fires. The order is the managed Debugger.IsAttached flag, a native export bound to
 * IsDebuggerPresentDelegate, a remote query on a handle to the process itself, a CloseHandle call
 * on a handle that was never opened, and finally a scan of top-level windows for a class name.
 * Native functions are resolved by name through GetProcAddress into typed delegates. The window
 * scan passes its result back through the static windowFound flag.
 */
namespace SympholightWebApi {
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Text;
    
    
    internal sealed class DebuggerDetector {
        
        internal static uint reservedFlags1;
        
        internal static uint reservedFlags2;
        
        internal static int reservedCount;
        
        /// <summary>
        /// Written only by EnumWindowCallback and read by IsDebuggerDetected once enumeration
        /// returns. It is static, so all calls share it.
        /// </summary>
        private static bool windowFound;
        
        [DllImport("kernel32.dll", EntryPoint="SetLastError", ExactSpelling=true)]
        internal static extern void SetLastError(uint dwErrCode);
        
        [DllImport("kernel32.dll", EntryPoint="CloseHandle", ExactSpelling=true)]
        internal static extern int CloseHandle(System.IntPtr hObject);
        
        [DllImport("kernel32.dll", EntryPoint="OpenProcess", ExactSpelling=true)]
        internal static extern System.IntPtr OpenProcess(uint dwDesiredAccess, int bInheritHandle, uint dwProcessId);
        
        [DllImport("kernel32.dll", EntryPoint="GetCurrentProcessId", ExactSpelling=true)]
        internal static extern uint GetCurrentProcessId();
        
        [DllImport("kernel32.dll", EntryPoint="LoadLibrary", CharSet=CharSet.Auto, SetLastError=true)]
        internal static extern System.IntPtr LoadLibrary(string lpFileName);
        
        /// <summary>
        /// Several externs bind the same GetProcAddress entry point with different delegate return
        /// types. The marshaller turns each returned function pointer into the matching managed
        /// delegate, and a zero pointer becomes a null delegate, which the callers check for.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress", CharSet=CharSet.Ansi, ExactSpelling=true)]
        internal static extern DebuggerDetector.QueryInformationProcessDelegate GetQueryInformationProcess(System.IntPtr handle, string funcName);
        
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress", CharSet=CharSet.Ansi, ExactSpelling=true)]
        internal static extern DebuggerDetector.QueryInformationProcessPortDelegate GetQueryInformationProcessPort(System.IntPtr handle, string funcName);
        
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress", CharSet=CharSet.Ansi, ExactSpelling=true)]
        internal static extern DebuggerDetector.CheckRemoteDebuggerPresentDelegate GetCheckRemoteDebuggerPresent(System.IntPtr handle, string funcName);
        
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress", CharSet=CharSet.Ansi, ExactSpelling=true)]
        internal static extern DebuggerDetector.IsDebuggerPresentDelegate GetIsDebuggerPresent(System.IntPtr handle, string funcName);
        
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress", CharSet=CharSet.Ansi, ExactSpelling=true)]
        internal static extern DebuggerDetector.OutputDebugStringDelegate GetOutputDebugString(System.IntPtr handle, string funcName);
        
        [DllImport("kernel32.dll", EntryPoint="GetProcAddress", CharSet=CharSet.Ansi, ExactSpelling=true)]
        internal static extern DebuggerDetector.EnumWindowsDelegate GetEnumWindows(System.IntPtr handle, string funcName);
        
        [DllImport("user32.dll", EntryPoint="GetClassName", CharSet=CharSet.Auto)]
        internal static extern int GetClassName(System.IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);
        
        /// <summary>
        /// Called once per top-level window. It returns 0 to stop enumeration as soon as a class
        /// name matches an entry in names, ignoring case, and returns 1 to keep going.
        /// </summary>
        private static int EnumWindowCallback(System.IntPtr wnd, System.IntPtr lParam) {
            string[] names = new string[] {
                    StringTable.Get(6718)};
            string name = GetWindowClassName(wnd);
            foreach (string cname in names) {
                if (string.Compare(name, cname, true) == 0) {
                    windowFound = true;
                    return 0;
                }
            }
            return 1;
        }
        
        internal static string GetWindowClassName(System.IntPtr hWnd) {
            // The 260-character capacity is also the limit passed as nMaxCount, so a longer class
            // name comes back truncated and cannot match.
            StringBuilder sb = new StringBuilder(260);
            GetClassName(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }
        
        /// <summary>
        /// The thrown message is a StringTable format string filled with two further StringTable
        /// entries. When no check fires, the method simply returns.
        /// </summary>
        internal static void ThrowIfDebugged() {
            if (IsDebuggerDetected()) {
                string dn = StringTable.Get(6733);
                throw new Exception(string.Format(StringTable.Get(6750), dn, StringTable.Get(6971)));
            }
        }
        
        internal static bool IsDebuggerDetected() {
            try {
                if (Debugger.IsAttached) {
                    return true;
                }
                // The library handle h is reused further down to resolve the remote-debugger
                // export, so both exports come from the same library.
                System.IntPtr h = DebuggerDetector.LoadLibrary(StringTable.Get(6884));
                DebuggerDetector.IsDebuggerPresentDelegate ck = DebuggerDetector.GetIsDebuggerPresent(h, StringTable.Get(6909));
                if (((ck != null) 
                            && (ck() != 0))) {
                    return true;
                }
                uint pid = DebuggerDetector.GetCurrentProcessId();
                System.IntPtr ha = DebuggerDetector.OpenProcess(1024, 0, pid);
                if ((ha != System.IntPtr.Zero)) {
                    try {
                        DebuggerDetector.CheckRemoteDebuggerPresentDelegate ci = DebuggerDetector.GetCheckRemoteDebuggerPresent(h, StringTable.Get(6944));
                        if ((ci != null)) {
                            int rd = 0;
                            // Both results must be nonzero. The call itself has to succeed, and it
                            // has to report a nonzero rd.
                            if (((ci(ha, ref rd) != 0) 
                                        && (rd != 0))) {
                                return true;
                            }
                        }
                    }
                    finally {
                        // The finally block closes the process handle on every path, including the
                        // early return just above.
                        DebuggerDetector.CloseHandle(ha);
                    }
                }
                bool dbgflag = false;
                try {
                    // The handle value was never opened by this process. Only an exception from
                    // the call counts as a hit; a plain failure return value is ignored.
                    DebuggerDetector.CloseHandle(new IntPtr(0x12345678));
                }
                catch {
                    dbgflag = true;
                }
                if (dbgflag) {
                    return true;
                }
                try {
                    System.IntPtr wlh = DebuggerDetector.LoadLibrary(StringTable.Get(6997));
                    DebuggerDetector.EnumWindowsDelegate ec2 = DebuggerDetector.GetEnumWindows(wlh, StringTable.Get(7018));
                    if ((ec2 != null)) {
                        // The flag is reset before enumeration so that a result left over from an
                        // earlier call cannot count toward this one.
                        windowFound = false;
                        // The method group becomes a delegate handed to native code. It only has
                        // to stay alive for this synchronous call.
                        ec2(DebuggerDetector.EnumWindowCallback, System.IntPtr.Zero);
                        if (windowFound) {
                            return true;
                        }
                    }
                }
                catch {
                }
            }
            catch {
            }
            // Reached when no check fired. The outer catch also lands here, so an exception during
            // any check counts as not being debugged.
            return false;
        }
        
        internal delegate void OutputDebugStringDelegate([MarshalAs(UnmanagedType.LPStr)] string lpOutputString);
        
        internal delegate int CheckRemoteDebuggerPresentDelegate(System.IntPtr hProcess, ref int pbDebuggerPresent);
        
        internal delegate int QueryInformationProcessPortDelegate(System.IntPtr ProcessHandle, int ProcessInformationClass, out uint debugPort, uint ProcessInformationLength, out uint ReturnLength);
        
        internal delegate int EnumWindowsDelegate(DebuggerDetector.EnumWindowsCallback lpEnumFunc, System.IntPtr lParam);
        
        internal delegate int IsDebuggerPresentDelegate();
        
        internal delegate int QueryInformationProcessDelegate(System.IntPtr ProcessHandle, int ProcessInformationClass, DebuggerDetector.ProcessBasicInformation ProcessInformation, uint ProcessInformationLength, out uint ReturnLength);
        
        internal delegate int EnumWindowsCallback(System.IntPtr wnd, System.IntPtr lParam);
        
        /// <summary>
        /// Uses sequential layout with six pointer-sized fields, so its size depends on bitness: 6
        /// × 8 = 48 bytes in a 64-bit process and 6 × 4 = 24 bytes in a 32-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal sealed class ProcessBasicInformation {
            
            internal System.IntPtr ExitStatus;
            
            internal System.IntPtr PebBaseAddress;
            
            internal System.IntPtr AffinityMask;
            
            internal System.IntPtr BasePriority;
            
            internal System.IntPtr UniqueProcessId;
            
            internal System.IntPtr InheritedFromUniqueProcessId;
        }
    }
}
