/*
 * Holds a DhSubscription's settings: the fixed address and replica id, plus an adjustable ack
 * timeout, retry limits, pong rate and workstation info, with defaults set in the constructor.
 */
using System;
using MilaRo.Core.Communication.Dto;
using Milaro.Core.Models;
using LanguageExt;
using static LanguageExt.Prelude;

namespace MilaRo.Core.Communication
  {
   public class DhSubscriptionOptions
   {
      public DhAddressDto SubscriptionAddress { get; }
      public int ReplicaId { get; }

      public TimeSpan AckTimeout { get; set; }
      public int SendRetryMaxAttempts { get; set; }
      public TimeSpan SendRetryDelay { get; set; }
      public Option<int> PongRateMillis { get; set; }
      public WorkstationInfo WorkstationInfo { get; set; }

      public DhSubscriptionOptions(DhAddressDto subscriptionAddress, int replicaId = 0)
      {
         SubscriptionAddress = subscriptionAddress;
         ReplicaId = replicaId;
         AckTimeout = TimeSpan.FromMilliseconds(5_000);
         SendRetryMaxAttempts = 10;
         // DhSubscription uses this both as the Nack retry delay and as the pause between
         // resubscriptions.
         SendRetryDelay = TimeSpan.FromMilliseconds(500);
         PongRateMillis = None;
      }
   }
}
