/*
 * Immutable subscribe request that carries an address, the route descriptions to register, a
 * replica id and workstation info. It is dispatched to message consumers through Apply.
 */
using MilaRo.Core.Communication;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Models;

namespace Milaro.Core.Model
{
    public class SubscribeMessage : IDhMessage
    {
        public WorkstationInfo WorkstationInfo { get; }
        public RouteDescriptions RouteDescriptions { get; }
        public string LocalizationCode { get; }
        public string TenantId { get; }
        public string DeviceId { get; }
        /// <summary>
        /// The address DTO is unpacked into LocalizationCode, TenantId and DeviceId at
        /// construction, so later changes to the DTO are not seen.
        /// </summary>
        public SubscribeMessage(DhAddressDto address, RouteDescriptions routeDescriptions, int replicaId, WorkstationInfo workstationInfo) : this(address.LocalizationCode, address.TenantId, address.DeviceId, routeDescriptions, replicaId, workstationInfo)
        {
        }

        private SubscribeMessage(string localizationCode, string tenantId, string deviceId, RouteDescriptions routeDescriptions, int replicaId, WorkstationInfo workstationInfo)
        {
            LocalizationCode = localizationCode;
            RouteDescriptions = routeDescriptions;
            TenantId = tenantId;
            DeviceId = deviceId;
            ReplicaId = replicaId;
            WorkstationInfo = workstationInfo;
            // A fresh Guid is drawn each time, so two messages built from identical inputs still
            // carry different transport ids.
            TransportId = new TransportId(System.Guid.NewGuid().ToString());
        }

        public void Apply(IDhMessageConsumer consumer)
        {
            consumer.Receive(this);
        }

        public TransportId TransportId { get; }
        public DhMessageTypeEnum Type => DhMessageTypeEnum.Subscribe;
        public int ReplicaId { get; }

        public override string ToString()
        {
            // WorkstationInfo and RouteDescriptions are left out of this text.
            return $"{nameof(LocalizationCode)}: {LocalizationCode}, {nameof(TenantId)}: {TenantId}, {nameof(DeviceId)}: {DeviceId}, {nameof(TransportId)}: {TransportId}, {nameof(ReplicaId)}: {ReplicaId}";
        }
    }
}
