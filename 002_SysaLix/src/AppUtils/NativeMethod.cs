using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SysaLix.AppUtils
{
    /// <summary>
    /// Windows API calls. Under Mono, SysaLix.AppUtils.dll.config maps the plain imports to libc.
    /// </summary>
    public static class NativeMethod
    {
        /// <summary>Handle of the calling thread (under Mono: pthread_self).</summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentThread();

        /// <summary>Number of the processor the calling thread runs on (under Mono: sched_getcpu).</summary>
        [DllImport("ntdll.dll")]
        public static extern uint NtGetCurrentProcessorNumber();

        /// <summary>
        /// Binds a thread to the processors in the mask and returns its previous mask, or zero on failure.
        /// libc has no call of this shape, so off Windows the same work is done on the pthread handle
        /// that GetCurrentThread gives there, with pthread_getaffinity_np and pthread_setaffinity_np.
        /// </summary>
        public static UIntPtr SetThreadAffinityMask(IntPtr hThread, UIntPtr dwThreadAffinityMask)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return SetThreadAffinityMaskWin32(hThread, dwThreadAffinityMask);
            }

            // A cpu_set_t of 1024 bits, as glibc defines it.
            ulong[] previous = new ulong[16];
            ulong[] mask = new ulong[16];
            mask[0] = dwThreadAffinityMask.ToUInt64();
            UIntPtr size = new UIntPtr(sizeof(ulong) * 16);
            if (pthread_getaffinity_np(hThread, size, previous) != 0 || pthread_setaffinity_np(hThread, size, mask) != 0)
            {
                return UIntPtr.Zero;
            }
            return new UIntPtr(previous[0]);
        }

        /// <summary>
        /// Handle of the foreground window. X11 has no such call in libc; off Windows this is the
        /// active window as Windows Forms reads it from the window manager, or zero when the
        /// foreground window is not one of this program's.
        /// </summary>
        public static IntPtr GetForegroundWindow()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return GetForegroundWindowWin32();
            }
            Form form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        [DllImport("kernel32.dll", EntryPoint = "SetThreadAffinityMask")]
        private static extern UIntPtr SetThreadAffinityMaskWin32(IntPtr hThread, UIntPtr dwThreadAffinityMask);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindowWin32();

        [DllImport("libc")]
        private static extern int pthread_getaffinity_np(IntPtr thread, UIntPtr cpusetsize, [Out] ulong[] cpuset);

        [DllImport("libc")]
        private static extern int pthread_setaffinity_np(IntPtr thread, UIntPtr cpusetsize, ulong[] cpuset);
    }
}
