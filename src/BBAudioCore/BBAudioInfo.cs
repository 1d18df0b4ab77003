/*
 * Opens a native audio device by name as render or capture, exposes its level as a read-write
 * property, and passes on native meter and level values as OnMeter and OnLevel events. The
 * constructor gives the native side a pointer to this object together with the polling intervals.
 * MeterCallback and LevelCallback build event arguments and raise the events. Dispose closes and
 * deletes the native device.
 */
using System;

namespace BBAudioCore
{
    public enum BBAudioInfoType { Render, Capture }

    public class BBAudioMeterEventArgs : EventArgs
    {
        public Double Meter { get; set; }
    }

    public class BBAudioLevelEventArgs : EventArgs
    {
        public Double Level { get; set; }
    }

    public partial class BBAudioInfo : IDisposable
    {
        unsafe TAudioDevice *ad = null;

        public event EventHandler<BBAudioMeterEventArgs> OnMeter;

        public event EventHandler<BBAudioLevelEventArgs> OnLevel;

        /// <summary>
        /// The delegate is copied once, so the null check and the call see the same value even if a
        /// handler unsubscribes meanwhile.
        /// </summary>
        internal void MeterCallback(Double meter)
        {
            var handler = OnMeter;
            var args = new BBAudioMeterEventArgs();
            args.Meter = meter;

            if (handler != null)
                handler(this, args);
        }

        internal void LevelCallback(Double level)
        {
            var handler = OnLevel;
            var args = new BBAudioLevelEventArgs();
            args.Level = level;

            if (handler != null)
                handler(this, args);
        }

        unsafe protected Double GetLevel()
        {
            return CPPMethods.GetLevel(ad);
        }

        unsafe protected void SetLevel(Double level)
        {
            CPPMethods.SetLevel(ad, level);
        }

        /// <summary>
        /// Passes zero for both the meter and the level interval.
        /// </summary>
        public BBAudioInfo(String DeviceName, BBAudioInfoType DeviceType)
            :
            this(DeviceName, DeviceType, 0, 0)
        {
        }

        unsafe public BBAudioInfo(String DeviceName, BBAudioInfoType DeviceType, UInt32 MeterInterval, UInt32 LevelInterval)
        {
            // Passing this selects the Object overload, which allocates a new GCHandle for the
            // instance.
            ad = CPPMethods.Open(BBAudioUtils.ObjectToPointer(this), DeviceName, DeviceType, MeterInterval, LevelInterval);
        }

        unsafe void dtor()
        {
            if (ad != null)
            {
                // Close runs before Delete, and both are skipped if Open returned null.
                CPPMethods.Close(ad);
                CPPMethods.Delete(ad, 192);
            }
        }

        unsafe public void StopSoundMeter()
        {
            CPPMethods.StopSoundMeter(ad);
        }

        unsafe public void StopSoundLevel()
        {
            CPPMethods.StopSoundLevel(ad);
        }

        unsafe public Double Level
        {
            get
            {
                return CPPMethods.GetLevel(ad);
            }
            set
            {
                CPPMethods.SetLevel(ad, value);
            }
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
