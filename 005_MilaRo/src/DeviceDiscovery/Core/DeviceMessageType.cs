using System.Net.Sockets;
using MilaRo.DeviceDiscovery.Utilities;

namespace MilaRo.DeviceDiscovery.Core
{
    /// <summary>
    /// LanEngine sends REQUEST to announce this device online and ask peers for their details.
    /// </summary>
    public enum DeviceMessageType
    {
        // Client --> Server 请求上线
        ONLINE,

        // Client --> Server 通知离线
        OFFLINE,

        // Server --> Client 告诉设备 (我)在线，拉取设备列表
        REQUEST,

        //用于响应请求的tcp数据报
        RESPONSE,

        // Client --> Server EventPush
        PUSH
    };
}
