/*
 * Data filled by BaseStrihDriver.ReadDeviceInfo: single-byte type, protocol and firmware fields, a
 * four-byte serial number and the name from the answer's remaining bytes.
 */
using System;

namespace Sydevia.Devices.Common
{
    /// <summary>
    /// Информация об устройстве (ответ на команду FC)
    /// </summary>
    [Serializable]
    public class DeviceInfo
    {
        public string name;
        public byte firmwareVersion;
        public byte firmwareSubVersion;
        public byte firmwareDay;
        public byte firmwareMonth;
        public byte firmwareYear;
        public byte protocolVersion;
        public byte protocolSubVersion;
        public byte type;
        public byte subType;
        public byte[] serialNumber;
    }
}
