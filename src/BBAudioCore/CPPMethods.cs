/*
 * Links managed objects to unmanaged structs. Open finds an endpoint, stores handles to its owner
 * and to the endpoint in an HGlobal TAudioDevice, and starts timers that pass the endpoint's peak
 * and volume to the owning BBAudioInfo. GetLevel and SetLevel reach the volume through the
 * endpoint handle. Close stops both timers and frees the remaining handles. Create subscribes a
 * delegate that forwards endpoint changes to the owning BBAudio, Free unsubscribes it, and Delete
 * releases the struct memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using AudioHost;

namespace BBAudioCore
{
    /// <summary>
    /// Each field holds a handle pointer that FreeHandle releases; a timer field is null when that
    /// report is off or stopped.
    /// </summary>
    unsafe struct TAudioDevice
    {
        public void* owner;
        public void* endpoint;
        public void* meterTimer;
        public void* levelTimer;
    }

    unsafe struct TAudioNotificator
    {
        public void* handler;
    }

    internal unsafe static class CPPMethods
    {
        static public TAudioDevice* Open(void* owner, String deviceName, BBAudioInfoType deviceType, UInt32 meterInterval, UInt32 levelInterval)
        {
            // A name alone does not pick a device: with two "Headset" endpoints, Capture picks the
            // one whose Capture flag is true.
            AudioEndpoint endpoint = AudioEndpoints.All.Find(e => e.Name == deviceName && e.Capture == (deviceType == BBAudioInfoType.Capture));
            if (endpoint == null)
            {
                // The owner handle is freed before the throw, so a failed open leaves the caller
                // nothing to release.
                FreeHandle(owner);
                throw new ArgumentException("No audio device named " + deviceName);
            }

            BBAudioInfo info = (BBAudioInfo) BBAudioUtils.PointerToObject(owner);
            TAudioDevice* ad = (TAudioDevice*) Marshal.AllocHGlobal(sizeof(TAudioDevice));
            ad->owner = owner;
            ad->endpoint = BBAudioUtils.ObjectToPointer(endpoint);
            // Each tick reads Peak or Volume afresh, so endpoint changes show in the next
            // callback.
            ad->meterTimer = StartTimer(meterInterval, () => info.MeterCallback(endpoint.Peak));
            ad->levelTimer = StartTimer(levelInterval, () => info.LevelCallback(endpoint.Volume));
            return ad;
        }

        static void* StartTimer(UInt32 interval, Action tick)
        {
            // An interval of zero starts no timer; the slot stays null and StopTimer skips it.
            if (interval == 0)
                return null;

            // Due time and period are both the interval, so 200 gives a first tick after 200 ms
            // and then one every 200 ms.
            return BBAudioUtils.ObjectToPointer(new Timer(state => tick(), null, interval, interval));
        }

        /// <summary>
        /// Nulling the slot after disposal makes a second stop, or Close after a stop, do nothing.
        /// </summary>
        static void StopTimer(void** timer)
        {
            if (*timer == null)
                return;

            ((Timer) BBAudioUtils.PointerToObject(*timer)).Dispose();
            FreeHandle(*timer);
            *timer = null;
        }

        static void FreeHandle(void* ptr)
        {
            GCHandle.FromIntPtr(new IntPtr(ptr)).Free();
        }

        static public Double GetLevel(TAudioDevice* ad)
        {
            return ((AudioEndpoint) BBAudioUtils.PointerToObject(ad->endpoint)).Volume;
        }

        static public void SetLevel(TAudioDevice* ad, Double level)
        {
            ((AudioEndpoint) BBAudioUtils.PointerToObject(ad->endpoint)).Volume = level;
        }

        static public void StopSoundMeter(TAudioDevice* ad)
        {
            StopTimer(&ad->meterTimer);
        }

        static public void StopSoundLevel(TAudioDevice* ad)
        {
            StopTimer(&ad->levelTimer);
        }

        /// <summary>
        /// The handles are freed, but the TAudioDevice block itself is released only by Delete.
        /// </summary>
        static public void Close(TAudioDevice* ad)
        {
            StopSoundMeter(ad);
            StopSoundLevel(ad);
            FreeHandle(ad->endpoint);
            FreeHandle(ad->owner);
        }

        static public TAudioNotificator* Create(void* owner)
        {
            Action<int, String, bool?> handler = (kind, id, capture) =>
            {
                bool captureDevice = capture.GetValueOrDefault();
                // fixed pins the id string so its characters can pass as a raw pointer during the
                // call; the flag's address is passed only when the event carried one.
                fixed (char* deviceId = id)
                    ((BBAudio) BBAudioUtils.PointerToObject(owner)).NotifyCallback((BBAudioNotifyKind) kind, deviceId, capture.HasValue ? &captureDevice : null);
            };
            AudioEndpoints.Changed += handler;

            TAudioNotificator* an = (TAudioNotificator*) Marshal.AllocHGlobal(sizeof(TAudioNotificator));
            an->handler = BBAudioUtils.ObjectToPointer(handler);
            return an;
        }

        static public void Free(TAudioNotificator* an)
        {
            // Removal works because the handle yields the same delegate instance that Create
            // subscribed.
            AudioEndpoints.Changed -= (Action<int, String, bool?>) BBAudioUtils.PointerToObject(an->handler);
            FreeHandle(an->handler);
        }

        static public void Delete(void* ptr, int size)
        {
            Marshal.FreeHGlobal(new IntPtr(ptr));
        }
    }
}
