/*
 * Plain data holders for an ASIO device and its channels, used for display: a channel shows its
 * name and a device shows its name after "ASIO - ".
 */
using System;
using System.Collections.Generic;

namespace BBAudioCore
{
    public class BBAsioChannel
    {
        public String Name;
        public UInt32 Index;

        public override String ToString()
        {
            return Name;
        }
    }

    public class BBAsioDevice
    {
        public String SourceId;
        public String DeviceName;
        public List<BBAsioChannel> Channels;

        public override String ToString()
        {
            return "ASIO - " + DeviceName;
        }
    }
}
