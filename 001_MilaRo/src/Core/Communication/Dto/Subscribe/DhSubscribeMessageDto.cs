/*
 * Immutable subscription request that lists operation descriptions for a recipient, with
 * workstation info; ReplicaId defaults to 0.
 */
using System.Collections.Generic;
using MilaRo.Core.Communication.Dto.Forward;
using Milaro.Core.Models;

namespace MilaRo.Core.Communication.Dto.Subscribe;

public record DhSubscribeMessageDto(
    DhAddressDto To,
    List<IDhOperationDto> Descriptions,
    WorkstationInfo WorkstationInfo,
    int ReplicaId = 0
);
