// Stand-in for the system's audio devices (Windows Core Audio endpoints), which this machine lacks.
using System;
using System.Collections.Generic;

namespace AudioHost
{
    public class AudioEndpoint
    {
        public String Id;
        public String Name;
        public bool Capture;
        public Double Volume;
        public Double Peak;
    }

    public static class AudioEndpoints
    {
        public static readonly List<AudioEndpoint> All = new();

        // 0 added, 1 removed, 2 made default (with the capture flag)
        public static event Action<int, String, bool?> Changed;

        public static void Add(AudioEndpoint e)
        {
            All.Add(e);
            Changed?.Invoke(0, e.Id, null);
        }

        public static void Remove(AudioEndpoint e)
        {
            All.Remove(e);
            Changed?.Invoke(1, e.Id, null);
        }

        public static void SetDefault(AudioEndpoint e)
        {
            Changed?.Invoke(2, e.Id, e.Capture);
        }
    }
}
