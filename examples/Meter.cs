/*
 * Prints device-change notifications for a microphone, then reports its peak and volume on 200 ms
 * timers, sets its level, and stops both reports before closing.
 */
#:project ../src/BBAudioCore/BBAudioCore.csproj
using AudioHost;
using BBAudioCore;

var mic = new AudioEndpoint { Id = "{mic-1}", Name = "Microphone", Capture = true, Volume = 0.5, Peak = 0.25 };
using (var audio = new BBAudio())
{
    audio.Notify += (s, e) => Console.WriteLine("Notify: " + e);
    AudioEndpoints.Add(mic);
    AudioEndpoints.SetDefault(mic);
}

var info = new BBAudioInfo("Microphone", BBAudioInfoType.Capture, 200, 200);
info.OnMeter += (s, e) => Console.WriteLine("OnMeter: " + e.Meter);
info.OnLevel += (s, e) => Console.WriteLine("OnLevel: " + e.Level);
// Each timer first fires after 200 ms, so sleeping 300 ms lets about one meter tick and one level
// tick print before the level changes.
Thread.Sleep(300);
info.Level = 0.8;
Console.WriteLine("Level set to 0.8, read back: " + info.Level);
Thread.Sleep(200);
info.StopSoundMeter();
info.StopSoundLevel();
info.Dispose();
Console.WriteLine("Stopped and closed");
