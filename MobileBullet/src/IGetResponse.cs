/*
 * Describes a server response as the result types it holds plus the results themselves, each a
 * MobileBaseData.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace MobileBullet {
    public interface IGetResponse {
        IEnumerable<Type> ResultTypes { get; }
        IEnumerable<MobileBaseData> Results { get; }
    }
}
