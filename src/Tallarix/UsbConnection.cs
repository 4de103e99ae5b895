/*
 * Drives one USB device through a native library, opening it by vendor and product IDs read from
 * branding settings. A ReaderWriterLockSlim lets ReadRaw and WriteRaw share the handle while Open
 * and Close replace it under the write lock. Open tries the second product ID before the first,
 * and Reconnect closes the device and then retries Open with pauses between attempts.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Shared;

namespace Tallarix
{
    public class UsbConnection
    {
        IntPtr _deviceHandle;
        readonly int _vid = BrandingResourceResolver.GetOemIdProperty("VID");
        readonly int _pid = BrandingResourceResolver.GetOemIdProperty("PID");
        readonly int _pid2 = BrandingResourceResolver.GetOemIdProperty("PID2");
        /// <summary>
        /// Read lock for I/O on the handle, write lock for changing it; built with default
        /// settings, so it does not allow recursive entry.
        /// </summary>
        readonly ReaderWriterLockSlim _locker = new ReaderWriterLockSlim();
        readonly AutoResetEvent _waitingForDevice = new AutoResetEvent(false);
        public bool AllowStateChange = true;
        private const string LibraryName = "USB.dll";
        
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool usb_is_available(int vid, int pid);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int usb_init();

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr usb_open(int vid, int pid);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int usb_write_raw(IntPtr device, byte[] data, int size);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int usb_read_raw(IntPtr device, byte[] data, int size);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int usb_close(IntPtr device);

        public event System.Action UsbOpened;
        public event System.Action UsbDisconnected;
        public event Action<Exception> ErrorEvent;

        public UsbConnection()
        {
            usb_init();
        }

        /// <summary>
        /// Returns true at once if a handle is already held. UsbOpened runs while the write lock is
        /// held, so a handler that calls ReadRaw, WriteRaw, Open or Close on the same thread gets a
        /// LockRecursionException.
        /// </summary>
        public bool Open()
        {
            try
            {
                _locker.EnterWriteLock();
                if (_deviceHandle != IntPtr.Zero)
                {
					return _deviceHandle != IntPtr.Zero;
                }
                _deviceHandle = usb_open(_vid, _pid2);

                if (_deviceHandle == IntPtr.Zero)
                {
                    _deviceHandle = usb_open(_vid, _pid);
                }
                if(_deviceHandle != IntPtr.Zero)
                {
                    Trace.WriteLine("Device connected");
                    if (UsbOpened != null)
                        UsbOpened();
                }
				return _deviceHandle != IntPtr.Zero;
            }
			finally
			{
				_locker.ExitWriteLock();
			}
        }

        /// <summary>
        /// Takes no lock. A failure in the native call, such as a missing library, is reported
        /// through ErrorEvent and counts as not available.
        /// </summary>
        public bool DeviceIsAvailable()
        {
            try
            {
                return usb_is_available(_vid, _pid) || usb_is_available(_vid, _pid2);
            }
            catch (Exception e)
            {
                if (ErrorEvent != null) ErrorEvent(e);
                return false;
            }
        }

        /// <summary>
        /// Copies length bytes from unmanaged memory into a managed buffer for the native write;
        /// returns -1 when no handle is open, otherwise the native result.
        /// </summary>
        public int WriteRaw(IntPtr arrayPointer, int length)
        {
            int result = -1;
            try
            {
                _locker.EnterReadLock();
                if (_deviceHandle == IntPtr.Zero)
                {
                    return result;
                }
                var arr = new byte[length];
                Marshal.Copy(arrayPointer,arr, 0, length);
                result = usb_write_raw(_deviceHandle, arr, length);
                return result;
            }
			finally
            {
                _locker.ExitReadLock();
            }
        }

        public int ReadRaw(byte[] data, int length)
        {
            int result = -1;
            try
            {
                _locker.EnterReadLock();
                // With no handle the call blocks for up to 50 ms before returning -1, so a caller
                // polling in a loop does not spin.
                if (_deviceHandle == IntPtr.Zero)
                {
                    //Waiting for device
                    _waitingForDevice.WaitOne(50);
                    return result;
                }

                result = usb_read_raw(_deviceHandle, data, length);
                return result;
            }
			finally
            {
                _locker.ExitReadLock();
            }
        }

        public void Close()
        {
            try
            {
                _locker.EnterWriteLock();
                if (_deviceHandle == IntPtr.Zero)
                {
                    return;
                }
                // The handle is zeroed under the write lock, so no read or write can be using it;
                // UsbDisconnected fires only when a handle was actually open.
                usb_close(_deviceHandle);
                _deviceHandle = IntPtr.Zero;
                Trace.WriteLine("Connection closed");
                if (UsbDisconnected!= null)
                    UsbDisconnected();
            }
			finally
			{
				_locker.ExitWriteLock();
			}
        }

        /// <summary>
        /// With the default of 10 it makes up to ten Open attempts, each failure followed by a wait
        /// of up to one second, so about ten seconds pass before it gives up without reporting
        /// anything; a retries value of 0 only closes.
        /// </summary>
        public void Reconnect(int retries = 10)
        {
            Trace.WriteLine("Reconnecting");
            Close();
            for (var i = 0; i < retries; i++)
            {
                if (Open())
                    return;
                _waitingForDevice.WaitOne(1000);
            }
        }
    }
}
