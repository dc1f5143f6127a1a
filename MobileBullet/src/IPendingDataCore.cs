/*
 * Holds the bookkeeping shared by data waiting to be sent: a guid, send state, upload attempt
 * count, a long creation order number and a cache key. All of these are settable except CacheKey.
 */
using System;
using ZenraRix;
using System.ServiceModel;

namespace MobileBullet {
    internal interface IPendingDataCore : IEntity {
        Guid PendingDataGuid { get; set; }
        IPending.SendState SendState { get; set; }
        int UploadAttempts { get; set; }
        long CreationOrderId { get; set; }
        string CacheKey { get; }
    }
}
