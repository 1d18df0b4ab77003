/*
 * Plain record of an audio endpoint's names, identifiers, wave id and component type; it is shown
 * as its full source name.
 */
using System;

namespace BBAudioCore
{
    public class BBAudioEndpoint
    {
        public string DeviceName;
        public string SourceName;
        public string SourceFullName;
        public string SourceId;
        public UInt32 WaveId;
        public UInt32 ComponentType;

        public override string ToString()
        {
            return SourceFullName;
        }
    }
}
