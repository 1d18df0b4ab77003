/*
 * xUnit tests cover object descriptions, the pointer round trip, opening an endpoint by name and
 * capture flag, stopping the meter and level timers independently, and device notifications that
 * end on dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AudioHost;
using BBAudioCore;
using Xunit;

// the audio device stand-in is static and shared
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BBAudioCoreTests
{
    /// <summary>
    /// Volume 0.2 and peak 0.7 are the values the tests later look for in level and meter reports.
    /// </summary>
    static AudioEndpoint Add(String name, bool capture)
    {
        var e = new AudioEndpoint { Name = name, Capture = capture, Volume = 0.2, Peak = 0.7 };
        AudioEndpoints.Add(e);
        return e;
    }

    /// <summary>
    /// No render device named "Nothing" is ever added, so the base constructor throws; the
    /// finalizer flag shows the object can still be collected.
    /// </summary>
    class Missing() : BBAudioInfo("Nothing", BBAudioInfoType.Render)
    {
        public static bool Collected;
        ~Missing() => Collected = true;
    }

    static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

    [Fact]
    public void Descriptions()
    {
        Assert.Equal("ASIO - Fireface", new BBAsioDevice { DeviceName = "Fireface" }.ToString());
        Assert.Equal("In 1", new BBAsioChannel { Name = "In 1" }.ToString());
        Assert.Equal("Mic (USB)", new BBAudioEndpoint { SourceFullName = "Mic (USB)" }.ToString());
    }

    [Fact]
    public unsafe void ObjectThroughPointerAndBack()
    {
        var obj = new object();
        Assert.Same(obj, BBAudioUtils.PointerToObject(BBAudioUtils.ObjectToPointer(obj)));
    }

    [Fact]
    public void OpensDeviceByNameAndTypeAndSetsItsLevel()
    {
        var render = Add("Headset", false);
        var capture = Add("Headset", true);
        capture.Volume = 0.4;
        using (var info = new BBAudioInfo("Headset", BBAudioInfoType.Capture))
        {
            Assert.Equal(0.4, info.Level);
            info.Level = 0.9;
        }
        Assert.Equal(0.9, capture.Volume);
        // Only the endpoint matching both name and capture flag changed; the render Headset keeps
        // 0.2.
        Assert.Equal(0.2, render.Volume);
        // Open frees the owner handle before throwing, so nothing keeps the object alive and the
        // collection below runs its finalizer.
        Assert.Throws<ArgumentException>(() => new Missing());
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Assert.True(Missing.Collected);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SoundMeterAndLevelWatchReportUntilStopped(bool stopMeter)
    {
        // A different name for each case keeps each run's endpoint apart in the shared list.
        var name = "Mic " + stopMeter;
        Add(name, true);
        var meters = new ConcurrentQueue<Double>();
        var levels = new ConcurrentQueue<Double>();
        using (var info = new BBAudioInfo(name, BBAudioInfoType.Capture, 10, 10))
        {
            info.OnMeter += (s, e) => meters.Enqueue(e.Meter);
            info.OnLevel += (s, e) => levels.Enqueue(e.Level);
            info.Level = 0.6;
            // 0.7 is the peak from Add and 0.6 the volume just set, so both timers have ticked at
            // least once.
            WaitFor(() => meters.Contains(0.7) && levels.Contains(0.6));
            var (stopped, running) = stopMeter ? (meters, levels) : (levels, meters);
            if (stopMeter)
                info.StopSoundMeter();
            else
                info.StopSoundLevel();
            int ticks = running.Count;
            WaitFor(() => running.Count > ticks + 1); // a tick under way has finished
            int count = stopped.Count;
            // Five more running ticks with the stopped count unchanged show that the stop affected
            // only the chosen timer.
            WaitFor(() => running.Count > ticks + 5);
            Assert.Equal(count, stopped.Count);
        }
    }

    [Fact]
    public void NotifiesDeviceChangesUntilDisposed()
    {
        var seen = new List<String>();
        var mic = new AudioEndpoint { Id = "{mic}", Capture = true };
        var audio = new BBAudio();
        audio.Notify += (s, e) => seen.Add(e.Kind + " " + e.DeviceId + " " + e.CaptureDevice);
        AudioEndpoints.Add(mic);
        AudioEndpoints.SetDefault(mic);
        AudioEndpoints.Remove(mic);
        audio.Dispose();
        // After Dispose this add records nothing, because Free removed the handler.
        AudioEndpoints.Add(mic);
        // Add and Remove carry no capture flag, so the text ends in an empty value after the id.
        Assert.Equal(new[] { "DeviceAdded {mic} ", "DefaultDeviceChanged {mic} True", "DeviceRemoved {mic} " }, seen);
    }
}
