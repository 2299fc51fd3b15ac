using System.Runtime.Serialization;

namespace Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess
{
    /// <summary>
    /// Типы обслуживаемых сервисом устройств
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "3.0.0.0")]
    [DataContract(Name = "DType", Namespace = "http://schemas.datacontract.org/2004/07/Sydevia.Devices.ShareCOMAccessService")]
    public enum DType
    {
        [EnumMember]
        NONE = 0,
        [EnumMember]
        CROSSBOARD = 1,
        [EnumMember]
        RELEMODULE = 2
    }
}
