/*
 * Manages local records that wait to be uploaded, where each pending record either creates a new
 * entity or updates a server record or another pending record, so that the links form a chain back
 * to a root. InitNew and InitUpdate set the link fields PendingDataType, SupersededId and
 * SvrAssignedId, and GetOriginal follows them through the GlobalState.DOS store. GetOriginalRoot,
 * OriginalChainContains, Supersedes and GetSuperseded are all built on that one-step lookup, and
 * GetLatest uses Supersedes to filter the pending entries that may replace an item. The public
 * versions of Supersedes, GetOriginal, GetOriginalRoot, OriginalChainContains and GetSuperseded
 * dispatch on the runtime pending class, and GetLatest dispatches on the item's PendingType
 * property. Each routes to a generic version that pairs a server type with its pending subtype,
 * and a class not listed makes it throw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Peltadex.Mobile;
using System.Net.Sockets;
using System.Collections;

namespace MobileBullet
{
    /// <summary>
    /// Besides the extension methods, holds the IHasPendingType interface and the two enums that
    /// the link and send-state logic branches on.
    /// </summary>
    internal static class IPending
    {
        /// <summary>
        /// The answer comes entirely from the Inherits extension applied against IHasPendingType.
        /// </summary>
        public static bool HasPendingType(Type type)
        {
            return type.Inherits(typeof(IHasPendingType));
        }

        /// <summary>
        /// Maps a domain type to the pending type registered for it, or returns null.
        /// </summary>
        public static Type GetPendingType(Type type)
        {
            // A type that is already a pending record has no pending type of its own, so null is
            // returned before the registry is searched.
            if (type.Inherits(typeof(IPendingDataCore)))
            {
                return null;
            }

            // The first entry in DomainObjectService.PendingTypes that inherits the given type is
            // returned, so the registry's order decides between several matches; null means no
            // match.
            foreach (Type subType in DomainObjectService.PendingTypes)
            {
                if(subType.Inherits(type))
                {
                    return subType;
                }
            }

            return null;
        }

        /// <summary>
        /// Unsent, Sending and Waiting count as still outstanding, while Sent and SendFailed do
        /// not; Supersedes and GetSuperseded test the same three states inline.
        /// </summary>
        public static bool IsUnsent(this IPendingDataCore pending)
        {
            return pending.SendState == SendState.Unsent || pending.SendState == SendState.Sending || pending.SendState == SendState.Waiting;
        }

        /// <summary>
        /// Resets the fields shared by every pending record: a fresh guid, Unsent state and zero
        /// upload attempts.
        /// </summary>
        public static void InitNew(this IPendingDataCore pending)
        {
            pending.PendingDataGuid = Guid.NewGuid();
            pending.SendState = IPending.SendState.Unsent;
            pending.UploadAttempts = 0;
            // Supersedes compares this value when both sides are pending records, so the one that
            // received the higher id here is treated as the newer edit.
            pending.CreationOrderId = GlobalState.DOS.MonotonicallyIncreasingId;
        }

        /// <summary>
        /// The call to the core overload goes through a cast to IPendingDataCore, which binds it to
        /// the other overload and not back to this one. Afterwards the record is marked as a new
        /// entity with both link ids cleared, so GetOriginal returns null for it until
        /// SvrAssignedId is set.
        /// </summary>
        public static void InitNew(this IPendingData pending)
        {
            ((IPendingDataCore)pending).InitNew();
            pending.PendingDataType = IPending.PendingDataType.NewEntity;
            pending.SvrAssignedId = null;
            pending.SupersededId = null;
        }

        /// <summary>
        /// Turns pending into an edited copy of original. It copies the fields, re-initialises them
        /// as a new pending record, sets Id to -1 and clears the read-only flag, and then links the
        /// record back to original according to whether original is a server row or another pending
        /// row.
        /// </summary>
        public static void InitUpdate<DOMType>(this IPendingData pending, DOMType original) where DOMType : MobileBaseData
        {
            // Copying a record onto itself and then relinking it would make it its own superseded
            // record, so this case is rejected up front.
            if (object.ReferenceEquals(pending, original))
            {
                throw new Exception("A pending object cannot be an update to itself");
            }
            // InitNew runs after the copy, so a copy typed as the pending type does not carry over
            // the original's guid, send state, attempts or creation order; the pending-link fields
            // are set last so they stick.
            Util.ShallowCopy<DOMType>(original, pending as DOMType);
            pending.InitNew();

            (pending as DOMType).Id = -1;
            (pending as DOMType).SetReadonlyFlag(false);

            // The type of original picks the link kind, because GetOriginal later looks in the
            // server table for UpdateToServer and in the pending table for UpdateToPending.
            IPendingData originalAsPendingData = original as IPendingData;
            if (originalAsPendingData == null)
            {
                // For a server row both ids are the server id, e.g. editing server row 7 gives
                // SupersededId 7 and SvrAssignedId 7.
                pending.PendingDataType = IPending.PendingDataType.UpdateToServer;
                pending.SupersededId = original.Id;
                pending.SvrAssignedId = original.Id;
            }
            else
            {
                // SupersededId is the id of the pending row, while SvrAssignedId is inherited and
                // can therefore still be null if the chain starts at a new entity that has no
                // server id yet.
                pending.PendingDataType = IPending.PendingDataType.UpdateToPending;
                pending.SupersededId = original.Id;
                pending.SvrAssignedId = originalAsPendingData.SvrAssignedId;
            }
        }

        /// <summary>
        /// Decides whether pending is a newer version of the same entity as original. Both sides
        /// are first reduced to their chain roots, which must agree in kind and in id.
        /// </summary>
        private static bool Supersedes<TServer, TPending>(TPending pending, TServer original) where TServer : MobileBaseData where TPending : TServer, IPendingData
        {
            // A record whose upload failed never counts as superseding anything.
            if (pending.SendState == SendState.SendFailed)
            {
                return false;
            }
            TServer thisOriginalRoot = GetOriginalRoot<TServer, TPending>(pending);
            TServer originalOriginalRoot = (original is TPending) ? GetOriginalRoot<TServer, TPending>(original as TPending) : original;
            // A null root arises when original did not match the server type (the caller passes it
            // through "as"); in that case the result is false, as it is when one root is a pending
            // new entity and the other a server row, or when the ids differ.
            if ((thisOriginalRoot == null || originalOriginalRoot == null) || thisOriginalRoot is TPending != originalOriginalRoot is TPending || thisOriginalRoot.Id != originalOriginalRoot.Id)
            {
                return false;
            }

            // Two pending edits of the same root are ordered by CreationOrderId, e.g. an edit
            // created with 12 supersedes one created with 5 but not the reverse.
            if (original is TPending)
            {
                return (pending.CreationOrderId > (original as TPending).CreationOrderId);
            }
            // A server row is always superseded by a pending edit that has not finished uploading.
            if (pending.SendState == SendState.Unsent || pending.SendState == SendState.Sending || pending.SendState == SendState.Waiting)
            {
                return true;
            }

            // Once the edit has been sent, it supersedes only if its UpdatedOn is not earlier than
            // the server row's; equal timestamps count as superseding.
            return pending.UpdatedOn >= original.UpdatedOn;
        }

        /// <summary>
        /// Dispatches on the concrete pending class. Original is converted with "as", so an
        /// original of the wrong type reaches the generic version as null and yields false.
        /// </summary>
        public static bool Supersedes<TServer>(this IPendingData pending, TServer original)
        {
            if (pending is PendingMessage)
            {
                return Supersedes<MobileMessage, PendingMessage>((PendingMessage)pending, original as MobileMessage);
            }
            if (pending is PendingPrivateMessage)
            {
                return Supersedes<MobilePrivateMessage, PendingPrivateMessage>((PendingPrivateMessage)pending, original as MobilePrivateMessage);
            }
            if (pending is PendingAttachment)
            {
                return Supersedes<MobileAttachment, PendingAttachment>((PendingAttachment)pending, original as MobileAttachment);
            }
            if (pending is PendingPollOptionResponse)
            {
                return Supersedes<MobilePollOptionResponse, PendingPollOptionResponse>((PendingPollOptionResponse)pending, original as MobilePollOptionResponse);
            }
            if (pending is PendingGeoLocation)
            {
                return Supersedes<MobileGeoLocation, PendingGeoLocation>((PendingGeoLocation)pending, original as MobileGeoLocation);
            }
            if (pending is PendingProfileFieldValue)
            {
                return Supersedes<MobileProfileFieldValue, PendingProfileFieldValue>((PendingProfileFieldValue)pending, original as MobileProfileFieldValue);
            }
            if (pending is PendingQuestionViewed)
            {
                return Supersedes<MobileQuestionViewed, PendingQuestionViewed>((PendingQuestionViewed)pending, original as MobileQuestionViewed);
            }
            if (pending is PendingUserLogin)
            {
                return Supersedes<MobileUserLogin, PendingUserLogin>((PendingUserLogin)pending, original as MobileUserLogin);
            }

            throw new Exception("Unknown pending message type");
        }

        /// <summary>
        /// Resolves the single record that pending directly replaces, using the link kind chosen in
        /// InitNew or InitUpdate.
        /// </summary>
        private static TServer GetOriginal<TServer, TPending>(TPending pending) where TServer : MobileBaseData where TPending : TServer, IPendingData
        {
            switch (pending.PendingDataType)
            {
                case IPending.PendingDataType.NewEntity:
                    {
                        // A new entity has nothing behind it until the server has assigned an id,
                        // so null here ends the walks in GetOriginalRoot and GetSuperseded.
                        if(!pending.SvrAssignedId.HasValue)
                        {
                            return null;
                        }
                        return GlobalState.DOS.Find<TServer>(pending.SvrAssignedId.Value, false);
                    }
                case IPending.PendingDataType.UpdateToServer:
                    {
                        // Update records must be resolvable, so a missing link id or a missing
                        // target row is treated as corrupt data and throws instead of returning
                        // null.
                        if (!pending.SupersededId.HasValue)
                        {
                            throw new Exception("'UpdateToServer' pending objects must have a SupersededId");
                        }
                        TServer original = GlobalState.DOS.Find<TServer>(pending.SupersededId.Value, false);
                        if (original == null)
                        {
                            throw new Exception("'UpdateToServer' pending objects should refer to an object in the server table {0}".Fmt(typeof(TServer).Name));
                        }
                        return original;
                    }
                case IPending.PendingDataType.UpdateToPending:
                    {
                        if (!pending.SupersededId.HasValue)
                        {
                            throw new Exception("'UpdateToPending' pending objects must have a SupersededId");
                        }
                        // The target is looked up among pending records, and the result is
                        // returned as the server type, which TPending derives from.
                        TPending original = GlobalState.DOS.Find<TPending>(pending.SupersededId.Value, false);
                        if (original == null)
                        {
                            throw new Exception("'UpdateToPending' pending objects should refer to an object in the pending table {0}".Fmt(typeof(TPending).Name));
                        }
                        return original as TServer;
                    }
                default:
                    {
                        throw new Exception("Unknown pending object type");
                    }
            }
        }

        public static MobileBaseData GetOriginal(this IPendingData pending)
        {
            if (pending is PendingMessage)
            {
                return GetOriginal<MobileMessage, PendingMessage>((PendingMessage)pending);
            }
            if (pending is PendingPrivateMessage)
            {
                return GetOriginal<MobilePrivateMessage, PendingPrivateMessage>((PendingPrivateMessage)pending);
            }
            if (pending is PendingAttachment)
            {
                return GetOriginal<MobileAttachment, PendingAttachment>((PendingAttachment)pending);
            }
            if (pending is PendingPollOptionResponse)
            {
                return GetOriginal<MobilePollOptionResponse, PendingPollOptionResponse>((PendingPollOptionResponse)pending);
            }
            if (pending is PendingGeoLocation)
            {
                return GetOriginal<MobileGeoLocation, PendingGeoLocation>((PendingGeoLocation)pending);
            }
            if (pending is PendingProfileFieldValue)
            {
                return GetOriginal<MobileProfileFieldValue, PendingProfileFieldValue>((PendingProfileFieldValue)pending);
            }
            if (pending is PendingQuestionViewed)
            {
                return GetOriginal<MobileQuestionViewed, PendingQuestionViewed>((PendingQuestionViewed)pending);
            }
            if (pending is PendingUserLogin)
            {
                return GetOriginal<MobileUserLogin, PendingUserLogin>((PendingUserLogin)pending);
            }

            throw new Exception("Unknown pending message type");
        }

        /// <summary>
        /// Follows GetOriginal until it reaches a record that is not pending or a pending record
        /// with no original. For example, P3 updates P2, which updates P1, which updates server row
        /// S, and the walk returns S; an unassigned new entity returns itself. Exceptions from
        /// GetOriginal propagate.
        /// </summary>
        private static TServer GetOriginalRoot<TServer, TPending>(TPending pending) where TServer : MobileBaseData where TPending : TServer, IPendingData
        {
            TServer current = pending;
            for (; ; )
            {
                if (!(current is TPending))
                {
                    break;
                }
                TServer original = GetOriginal<TServer, TPending>(current as TPending);
                if (original == null)
                {
                    break;
                }
                current = original;
            }
            return current;
        }

        public static MobileBaseData GetOriginalRoot(this IPendingData pending)
        {
            if (pending is PendingMessage)
            {
                return GetOriginalRoot<MobileMessage, PendingMessage>((PendingMessage)pending);
            }
            if (pending is PendingPrivateMessage)
            {
                return GetOriginalRoot<MobilePrivateMessage, PendingPrivateMessage>((PendingPrivateMessage)pending);
            }
            if (pending is PendingAttachment)
            {
                return GetOriginalRoot<MobileAttachment, PendingAttachment>((PendingAttachment)pending);
            }
            if (pending is PendingPollOptionResponse)
            {
                return GetOriginalRoot<MobilePollOptionResponse, PendingPollOptionResponse>((PendingPollOptionResponse)pending);
            }
            if (pending is PendingGeoLocation)
            {
                return GetOriginalRoot<MobileGeoLocation, PendingGeoLocation>((PendingGeoLocation)pending);
            }
            if (pending is PendingProfileFieldValue)
            {
                return GetOriginalRoot<MobileProfileFieldValue, PendingProfileFieldValue>((PendingProfileFieldValue)pending);
            }
            if (pending is PendingQuestionViewed)
            {
                return GetOriginalRoot<MobileQuestionViewed, PendingQuestionViewed>((PendingQuestionViewed)pending);
            }
            if (pending is PendingUserLogin)
            {
                return GetOriginalRoot<MobileUserLogin, PendingUserLogin>((PendingUserLogin)pending);
            }

            throw new Exception("Unknown pending message type");
        }

        /// <summary>
        /// Reports whether original occurs in pending's chain of originals, using a different test
        /// for server and pending targets.
        /// </summary>
        private static bool OriginalChainContains<TServer, TPending>(TPending pending, TServer original) where TServer : MobileBaseData where TPending : TServer, IPendingData
        {
            if (!(original is TPending))
            {
                // A server row can only sit at the root of a chain, so comparing the root's Id
                // with its Id is enough.
                return (pending as IPendingData).GetOriginalRoot().Id == original.Id;
            }

            // The walk starts at pending's direct original and continues only through
            // UpdateToPending links. For example, if P3 updates P2, P2 updates P1 and P1 updates
            // S, asking about P1 moves from P2 to P1 and matches, while asking about another
            // pending row Q stops at P1 with a mismatch and returns false.
            TServer current = GetOriginal<TServer, TPending>(pending);
            while (current is TPending && (current as TPending).PendingDataType == IPending.PendingDataType.UpdateToPending && current.Id != original.Id)
            {
                current = GetOriginal<TServer, TPending>(current as TPending);
            }
            return (current != null && current.Id == original.Id);
        }

        public static bool OriginalChainContains<TServer>(this IPendingData pending, TServer original)
        {
            if (pending is PendingMessage)
            {
                return OriginalChainContains<MobileMessage, PendingMessage>((PendingMessage)pending, original as MobileMessage);
            }
            if (pending is PendingPrivateMessage)
            {
                return OriginalChainContains<MobilePrivateMessage, PendingPrivateMessage>((PendingPrivateMessage)pending, original as MobilePrivateMessage);
            }
            if (pending is PendingAttachment)
            {
                return OriginalChainContains<MobileAttachment, PendingAttachment>((PendingAttachment)pending, original as MobileAttachment);
            }
            if (pending is PendingPollOptionResponse)
            {
                return OriginalChainContains<MobilePollOptionResponse, PendingPollOptionResponse>((PendingPollOptionResponse)pending, original as MobilePollOptionResponse);
            }
            if (pending is PendingGeoLocation)
            {
                return OriginalChainContains<MobileGeoLocation, PendingGeoLocation>((PendingGeoLocation)pending, original as MobileGeoLocation);
            }
            if (pending is PendingProfileFieldValue)
            {
                return OriginalChainContains<MobileProfileFieldValue, PendingProfileFieldValue>((PendingProfileFieldValue)pending, original as MobileProfileFieldValue);
            }
            if (pending is PendingQuestionViewed)
            {
                return OriginalChainContains<MobileQuestionViewed, PendingQuestionViewed>((PendingQuestionViewed)pending, original as MobileQuestionViewed);
            }
            if (pending is PendingUserLogin)
            {
                return OriginalChainContains<MobileUserLogin, PendingUserLogin>((PendingUserLogin)pending, original as MobileUserLogin);
            }

            throw new Exception("Unknown pending message type");
        }

        /// <summary>
        /// Returns the record that pending directly replaces if that record is still relevant, or
        /// null otherwise. A record that failed to upload replaces nothing.
        /// </summary>
        private static TServer GetSuperseded<TServer, TPending>(TPending pending) where TServer : MobileBaseData where TPending : TServer, IPendingData
        {
            if (pending.SendState == SendState.SendFailed)
            {
                return null;
            }
            TServer item = GetOriginal<TServer, TPending>(pending);
            while (item != null)
            {
                // The direct original is returned if it is itself pending, if pending is still
                // outstanding, or if the timestamps match. For example, a sent edit with the same
                // UpdatedOn as the server row returns that row, while a newer server timestamp
                // gives null. The body runs at most once, because it either returns or clears
                // item.
                if (item is IPendingData || pending.SendState == SendState.Unsent || pending.SendState == SendState.Sending || pending.SendState == SendState.Waiting || (pending as MobileBaseData).UpdatedOn == item.UpdatedOn)
                {
                    return item;
                }
                item = null;
            }
            return item;
        }

        public static MobileBaseData GetSuperseded(this IPendingData pending)
        {
            if (pending is PendingMessage)
            {
                return GetSuperseded<MobileMessage, PendingMessage>((PendingMessage)pending);
            }
            if (pending is PendingPrivateMessage)
            {
                return GetSuperseded<MobilePrivateMessage, PendingPrivateMessage>((PendingPrivateMessage)pending);
            }
            if (pending is PendingAttachment)
            {
                return GetSuperseded<MobileAttachment, PendingAttachment>((PendingAttachment)pending);
            }
            if (pending is PendingPollOptionResponse)
            {
                return GetSuperseded<MobilePollOptionResponse, PendingPollOptionResponse>((PendingPollOptionResponse)pending);
            }
            if (pending is PendingGeoLocation)
            {
                return GetSuperseded<MobileGeoLocation, PendingGeoLocation>((PendingGeoLocation)pending);
            }
            if (pending is PendingProfileFieldValue)
            {
                return GetSuperseded<MobileProfileFieldValue, PendingProfileFieldValue>((PendingProfileFieldValue)pending);
            }
            if (pending is PendingQuestionViewed)
            {
                return GetSuperseded<MobileQuestionViewed, PendingQuestionViewed>((PendingQuestionViewed)pending);
            }
            if (pending is PendingUserLogin)
            {
                return GetSuperseded<MobileUserLogin, PendingUserLogin>((PendingUserLogin)pending);
            }

            throw new Exception("Unknown pending message type");
        }

        /// <summary>
        /// Gathers the pending records that may replace item and passes them, with item itself, to
        /// ReduceToLatest; the first element of its result is returned.
        /// </summary>
        private static TServer GetLatest<TServer, TPending>(TServer item) where TServer : MobileBaseData, IHasPendingType where TPending : TServer, IPendingData
        {
            IEnumerable<TPending> pendingItems;
            if (!item.IsPending)
            {
                // For a server row, the candidates are the update records aimed at its server id.
                pendingItems = GlobalState.DOS.GetWhere<TPending>(x => x.PendingDataType == IPending.PendingDataType.UpdateToServer && x.SvrAssignedId == item.Id, true, false);
            }
            else
            {
                // For a pending row, every UpdateToPending record is a candidate, and the
                // Supersedes filter below removes those that belong to other chains or are older.
                pendingItems = GlobalState.DOS.GetWhere<TPending>(x => x.PendingDataType == IPending.PendingDataType.UpdateToPending, true, false);
            }
            // The public Supersedes extension dispatches again on each candidate's runtime class.
            pendingItems = pendingItems.Where((TPending x) => x.Supersedes<TServer>(item));
            return GlobalState.DOS.ReduceToLatest<TServer>(new TServer[] { item }, pendingItems.Cast<TServer>()).First();
        }

        /// <summary>
        /// Returns the newest known version of item, or item unchanged if its type has no pending
        /// counterpart.
        /// </summary>
        public static TDOMType GetLatest<TDOMType>(this TDOMType item) where TDOMType : MobileBaseData
        {
            if (!(item is IHasPendingType))
            {
                return item;
            }
            IHasPendingType hasPendingItem = item as IHasPendingType;
            // The branch is chosen by the declared PendingType rather than by the runtime class,
            // and item is then cast directly to the matching server type; the result goes back
            // through "as" to TDOMType.
            if (hasPendingItem.PendingType == typeof(PendingAttachment))
            {
                return GetLatest<MobileAttachment, PendingAttachment>((MobileAttachment)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingGeoLocation))
            {
                return GetLatest<MobileGeoLocation, PendingGeoLocation>((MobileGeoLocation)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingMessage))
            {
                return GetLatest<MobileMessage, PendingMessage>((MobileMessage)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingPollOptionResponse))
            {
                return GetLatest<MobilePollOptionResponse, PendingPollOptionResponse>((MobilePollOptionResponse)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingPrivateMessage))
            {
                return GetLatest<MobilePrivateMessage, PendingPrivateMessage>((MobilePrivateMessage)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingProfileFieldValue))
            {
                return GetLatest<MobileProfileFieldValue, PendingProfileFieldValue>((MobileProfileFieldValue)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingQuestionViewed))
            {
                return GetLatest<MobileQuestionViewed, PendingQuestionViewed>((MobileQuestionViewed)hasPendingItem) as TDOMType;
            }
            if (hasPendingItem.PendingType == typeof(PendingUserLogin))
            {
                return GetLatest<MobileUserLogin, PendingUserLogin>((MobileUserLogin)hasPendingItem) as TDOMType;
            }

            throw new Exception("Unknown pending type");
        }

        /// <summary>
        /// PendingType selects the branch in GetLatest, and IsPending selects which pending records
        /// it searches.
        /// </summary>
        public interface IHasPendingType
        {
            Type PendingType { get; }
            bool IsPending { get; }
        }

        /// <summary>
        /// For NewEntity, SvrAssignedId holds the server id once one exists. For UpdateToServer,
        /// SupersededId names a server row, and for UpdateToPending it names a pending row.
        /// </summary>
        public enum PendingDataType
        {
            NewEntity,
            UpdateToServer,
            UpdateToPending,
        }

        /// <summary>
        /// SendFailed excludes a record from Supersedes and GetSuperseded, Sent falls back to
        /// timestamp comparison, and the other three states count as unsent.
        /// </summary>
        public enum SendState
        {
            Unsent,
            Sending,
            Sent,
            SendFailed,
            Waiting,
        }
    }
}
