/*
 * Wraps a native notifier for device additions, removals and default-device changes, and raises
 * them as .NET Notify events. The constructor pins a handle to itself and passes it to native
 * creation. NotifyCallback turns native arguments into event data. Dispose releases the native
 * object and then the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace BBAudioCore
{
    public enum BBAudioNotifyKind { DeviceAdded, DeviceRemoved, DefaultDeviceChanged }

    public class BBAudioNotifyEventArgs : EventArgs
    {
        public BBAudioNotifyKind Kind { get; set; }
        public string DeviceId { get; set; }
        public bool? CaptureDevice { get; set; }

        public override String ToString()
        {
            return String.Format("{{ Kind: {0}, DeviceId: {1}, IsCaptureDevice: {2} }}", Kind, DeviceId, CaptureDevice);
        }
    }

    public class BBAudio : IDisposable
    {
        unsafe TAudioNotificator * audioNotificator = null;

        /// <summary>
        /// Allocated before the native object is created, so the pointer passed to Create already
        /// identifies this instance; freed last in dtor.
        /// </summary>
        GCHandle selfHandle;

        public event EventHandler<BBAudioNotifyEventArgs> Notify;

        unsafe public BBAudio()
        {
            selfHandle = GCHandle.Alloc(this);
            audioNotificator = CPPMethods.Create(BBAudioUtils.ObjectToPointer(selfHandle));
        }

        protected virtual void OnNotify(BBAudioNotifyEventArgs e)
        {
            // Copying the delegate first means an unsubscribe on another thread cannot null it
            // between the check and the call.
            var handler = Notify;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        unsafe public void NotifyCallback(BBAudioNotifyKind kind, char* deviceId, bool* captureDevice)
        {
            BBAudioNotifyEventArgs args = new BBAudioNotifyEventArgs();
            args.Kind = kind;
            // Reads a null-terminated UTF-16 string.
            args.DeviceId = new string(deviceId);
            // A null pointer gives null rather than false, so handlers can tell a missing flag
            // from a false one.
            args.CaptureDevice = captureDevice != null ? *captureDevice : null;

            OnNotify(args);
        }

        unsafe void dtor()
        {
            if (audioNotificator != null)
            {
                CPPMethods.Free(audioNotificator);
                CPPMethods.Delete(audioNotificator, 32);
            }

            selfHandle.Free();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                dtor();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
