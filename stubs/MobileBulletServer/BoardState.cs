// Stand-in for the app's real back end: the board's data kept in memory, seeded from seed/seed.json,
// and the work of the 15 service operations on it. What the app sends is stored with new server ids
// and a new update time, so later GetEverything calls since an earlier time return it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using MobileBullet;
using SkiaSharp;

namespace MobileBulletServer
{
    /// <summary>
    /// One project, language and board with its participants, sections, questions, messages,
    /// attachments, private messages and profile fields, as rows of the client's own Mobile* data
    /// contracts. Every change gets an update time later than any before it.
    /// </summary>
    public class BoardState
    {
        private const int SupportedVersion = 44;
        private const int ThumbnailSize = 160;

        private readonly object m_Lock = new object();
        private readonly ServerOptions m_Options;
        private readonly string m_BaseUrl;
        private readonly Dictionary<Type, List<MobileBaseData>> m_Rows = new Dictionary<Type, List<MobileBaseData>>();
        private readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, (SendAttachmentDataRequest Head, MemoryStream Data)> m_Uploads = new Dictionary<Guid, (SendAttachmentDataRequest, MemoryStream)>();
        private readonly HashSet<Guid> m_Cancelled = new HashSet<Guid>();
        private readonly HashSet<Guid> m_Published = new HashSet<Guid>();
        private readonly List<SendDeviceInfoRequest> m_DeviceInfos = new List<SendDeviceInfoRequest>();
        private readonly List<string> m_Registrations = new List<string>();
        private long m_LastStamp;

        /// <summary>
        /// Loads the seed; "{server}" in it stands for baseUrl (http://127.0.0.1:PORT), and the
        /// files beside it (seed/files) are served under /files.
        /// </summary>
        public BoardState(ServerOptions options, string baseUrl)
        {
            m_Options = options;
            m_BaseUrl = baseUrl;
            var json = JsonDocument.Parse(File.ReadAllText(options.SeedFile).Replace("{server}", baseUrl));
            var jsonOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
            Users = json.RootElement.GetProperty("Users").Deserialize<SeedUser[]>(jsonOptions);
            var data = json.RootElement.GetProperty("Data").Deserialize<EverythingRequestResponse>(jsonOptions);

            var seedTime = Stamp();
            data.Board.StartDate = options.BoardStart ?? seedTime.AddDays(-30);
            data.Board.EndDate = options.BoardEnd ?? seedTime.AddDays(30);
            foreach (MobileBaseData row in data.Results)
            {
                // A seed row may carry its own update time (messages: when last edited, which
                // tells new posts from those a participant has viewed); the others get the load time.
                if (row.UpdatedOn == ZenraRix.Constants.SqlMinTime)
                    row.UpdatedOn = seedTime;
                RowsOf(row.GetType()).Add(row);
            }
            foreach (string file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(options.SeedFile), "files")))
                m_Files[Path.GetFileName(file)] = File.ReadAllBytes(file);
            // A participant's picture goes to the app as bytes (Pic) beside its address.
            foreach (MobileParticipant participant in RowsOf(typeof(MobileParticipant)))
                participant.ProfilePic = GetFile(Path.GetFileName(participant.ProfilePicUrl ?? ""));
        }

        public SeedUser[] Users { get; private set; }

        #region What the app sent, for tests and the console
        /// <summary>
        /// A copy of the rows of one type: the seed's and those the app sent.
        /// </summary>
        public T[] Rows<T>() where T : MobileBaseData
        {
            lock (m_Lock)
                return RowsOf(typeof(T)).Cast<T>().ToArray();
        }

        public SendDeviceInfoRequest[] DeviceInfos { get { lock (m_Lock) return m_DeviceInfos.ToArray(); } }

        /// <summary>
        /// The JSON bodies posted to /push/Registration.
        /// </summary>
        public string[] Registrations { get { lock (m_Lock) return m_Registrations.ToArray(); } }

        public byte[] GetFile(string name)
        {
            lock (m_Lock)
                return m_Files.TryGetValue(name, out var bytes) ? bytes : null;
        }

        public void AddRegistration(string json)
        {
            lock (m_Lock)
                m_Registrations.Add(json);
        }

        public SeedUser FindUser(string email, string password)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase) && u.Password == password);
        }

        /// <summary>
        /// Posts a message on the server side, as another participant would; the app gets it with
        /// its next update.
        /// </summary>
        public MobileMessage AddMessage(int authorId, int questionId, string body, int? parentId = null)
        {
            lock (m_Lock)
            {
                var now = DateTimeOffset.UtcNow;
                var message = new MobileMessage { AuthorId = authorId, QuestionId = questionId, Body = body, ParentId = parentId, BoardId = RowsOf(typeof(MobileBoard))[0].Id, CreatedOn = now, LastEditedOn = now };
                return Store(message, true);
            }
        }
        #endregion

        #region Operations
        public InterfaceVersionRequestResponse GetInterfaceVersion()
        {
            return new InterfaceVersionRequestResponse { MinimumRequiredVersion = m_Options.RequiredVersion, LatestInterfaceVersion = Math.Max(SupportedVersion, m_Options.RequiredVersion), UpgradeLink = m_BaseUrl + "/" };
        }

        /// <summary>
        /// Every row changed (updated or deleted) after the request's time, as far as the hashkey's
        /// participant may see it: private messages, their recipients and question views are the
        /// participant's own. Every array is sent, empty or not; the visible question ids always.
        /// </summary>
        public EverythingRequestResponse GetEverything(EverythingRequest request)
        {
            lock (m_Lock)
            {
                int me = Participant(request.InterfaceVersion, request.Hashkey).ParticipantId;
                long since = request.LastUpdate.Ticks;
                var myMessages = RowsOf(typeof(MobilePrivateMessage)).Cast<MobilePrivateMessage>().Where(pm => pm.AuthorId == me || pm.RecipientIds.Contains(me)).Select(pm => pm.Id).ToList();
                return new EverythingRequestResponse
                {
                    Project = Changed<MobileProject>(since).FirstOrDefault(),
                    Language = Changed<MobileLanguage>(since).FirstOrDefault(),
                    Board = Changed<MobileBoard>(since).FirstOrDefault(),
                    Participants = Changed<MobileParticipant>(since),
                    BoardParticipants = Changed<MobileBoardParticipant>(since),
                    ProfileFields = Changed<MobileProfileField>(since),
                    ProfileFieldNames = Changed<MobileProfileFieldName>(since),
                    ProfileFieldValues = Changed<MobileProfileFieldValue>(since),
                    ProfileFieldOptions = Changed<MobileProfileFieldOption>(since),
                    ProfileFieldOptionNames = Changed<MobileProfileFieldOptionName>(since),
                    Sections = Changed<MobileSection>(since),
                    Questions = Changed<MobileQuestion>(since),
                    Messages = Changed<MobileMessage>(since),
                    Attachments = Changed<MobileAttachment>(since),
                    PollOptions = Changed<MobilePollOption>(since),
                    PollOptionResponses = Changed<MobilePollOptionResponse>(since),
                    PrivateMessages = Changed<MobilePrivateMessage>(since).Where(pm => myMessages.Contains(pm.Id)).ToArray(),
                    CommunicationRecipients = Changed<MobileCommunicationRecipient>(since).Where(cr => myMessages.Contains(cr.CommunicationId)).ToArray(),
                    QuestionViewed = Changed<MobileQuestionViewed>(since).Where(qv => qv.ParticipantId == me).ToArray(),
                    VisibleQuestionIds = RowsOf(typeof(MobileQuestion)).Cast<MobileQuestion>().Where(q => q.Visible && q.DeletedOn == null).Select(q => q.Id).ToArray(),
                };
            }
        }

        public SendDeviceInfoRequestResponse SendDeviceInfo(SendDeviceInfoRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                m_DeviceInfos.Add(request);
                return new SendDeviceInfoRequestResponse { SvrAssignedId = m_DeviceInfos.Count, ItemGuid = request.ItemGuid };
            }
        }

        public SendUserLoginRequestResponse SendUserLogin(SendUserLoginRequest request)
        {
            lock (m_Lock)
            {
                // The board participant is last seen at their latest login.
                var me = Participant(request.InterfaceVersion, request.Hashkey);
                me.LastSeen = request.Login.LoginDate;
                me.UpdatedOn = Stamp();
                return new SendUserLoginRequestResponse { SvrAssignedId = Store(request.Login, true).Id, ItemGuid = request.ItemGuid };
            }
        }

        /// <summary>
        /// A new message (Id -1) gets a new id; an edit (the server id) replaces the stored one. A new
        /// reply to another participant's post tells that post's author with a system private
        /// message linking to the reply.
        /// </summary>
        public SendMessageRequestResponse SendMessage(SendMessageRequest request)
        {
            lock (m_Lock)
            {
                var me = Participant(request.InterfaceVersion, request.Hashkey);
                var message = request.Message;
                message.AuthorId = me.ParticipantId;
                message.BoardId = me.BoardId;
                Store(message, request.IsNew);
                var parent = RowsOf(typeof(MobileMessage)).Cast<MobileMessage>().FirstOrDefault(m => m.Id == message.ParentId);
                if (request.IsNew && parent != null && parent.AuthorId != me.ParticipantId)
                {
                    var replier = RowsOf(typeof(MobileParticipant)).Cast<MobileParticipant>().First(p => p.Id == me.ParticipantId);
                    var system = RowsOf(typeof(MobileBoardParticipant)).Cast<MobileBoardParticipant>().First(bp => bp.BoardId == me.BoardId && bp.RoleId == ZenraRix.RoleTypes.System);
                    Deliver(new MobilePrivateMessage
                    {
                        BoardId = me.BoardId, AuthorId = system.ParticipantId, RecipientIds = new[] { parent.AuthorId }, Subject = "New reply", CreatedOn = DateTimeOffset.UtcNow,
                        Body = string.Format("<a href=\"http://com.syvedor.appcommand/CommentReply?qid={0}&mid={1}\">{2} {3} has replied to your post</a>", message.QuestionId, message.Id, replier.FirstName, replier.LastName)
                    });
                }
                return new SendMessageRequestResponse { SvrAssignedId = message.Id, ItemGuid = request.ItemGuid };
            }
        }

        /// <summary>
        /// One view row per participant and question; a later view updates its access time.
        /// </summary>
        public SendQuestionViewedRequestResponse SendQuestionViewed(SendQuestionViewedRequest request)
        {
            lock (m_Lock)
            {
                var viewed = request.QuestionViewed;
                viewed.ParticipantId = Participant(request.InterfaceVersion, request.Hashkey).ParticipantId;
                var old = RowsOf(typeof(MobileQuestionViewed)).Cast<MobileQuestionViewed>().FirstOrDefault(v => v.ParticipantId == viewed.ParticipantId && v.QuestionId == viewed.QuestionId);
                if (old != null)
                    viewed.Id = old.Id;
                return new SendQuestionViewedRequestResponse { SvrAssignedId = Store(viewed, old == null).Id, ItemGuid = request.ItemGuid };
            }
        }

        public SendPrivateMessageRequestResponse SendPrivateMessage(SendPrivateMessageRequest request)
        {
            lock (m_Lock)
            {
                var me = Participant(request.InterfaceVersion, request.Hashkey);
                var message = request.PrivateMessage;
                message.AuthorId = me.ParticipantId;
                message.BoardId = me.BoardId;
                return new SendPrivateMessageRequestResponse { SvrAssignedId = Deliver(message).Id, ItemGuid = request.ItemGuid };
            }
        }

        /// <summary>
        /// Stores the message and an unread recipient row for each recipient.
        /// </summary>
        private MobilePrivateMessage Deliver(MobilePrivateMessage message)
        {
            Store(message, true);
            foreach (int recipient in message.RecipientIds)
                Store(new MobileCommunicationRecipient { CommunicationId = message.Id, ParticipantId = recipient, HasRead = false }, true);
            return message;
        }

        public SendPrivateMessageReadStatusRequestResponse SendPrivateMessageReadStatus(SendPrivateMessageReadStatusRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                var recipient = RowsOf(typeof(MobileCommunicationRecipient)).Cast<MobileCommunicationRecipient>().FirstOrDefault(r => r.CommunicationId == request.PrivateMessageId && r.ParticipantId == request.ParticipantId);
                if (recipient == null)
                    throw new FaultException<GeneralFault>(new GeneralFault(), new FaultReason("No such recipient of private message " + request.PrivateMessageId));
                recipient.HasRead = request.HasRead;
                recipient.UpdatedOn = Stamp();
                return new SendPrivateMessageReadStatusRequestResponse { SvrAssignedId = recipient.Id, ItemGuid = request.ItemGuid };
            }
        }

        /// <summary>
        /// Id -1 is a new value, any other id replaces that value.
        /// </summary>
        public SendProfileFieldValueRequestResponse SendProfileFieldValue(SendProfileFieldValueRequest request)
        {
            lock (m_Lock)
            {
                var value = request.FieldValue;
                value.ParticipantId = Participant(request.InterfaceVersion, request.Hashkey).ParticipantId;
                return new SendProfileFieldValueRequestResponse { SvrAssignedId = Store(value, request.IsNew).Id, ItemGuid = request.ItemGuid };
            }
        }

        /// <summary>
        /// Publishes the picture under /files, points the participant's ProfilePicUrl at it and keeps its bytes.
        /// </summary>
        public SendParticipantThumbnailRequestResponse SendParticipantThumbnail(SendParticipantThumbnailRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                var participant = RowsOf(typeof(MobileParticipant)).Cast<MobileParticipant>().FirstOrDefault(p => p.Id == request.ParticipantId);
                if (participant == null)
                    throw new FaultException<GeneralFault>(new GeneralFault(), new FaultReason("No participant " + request.ParticipantId));
                participant.UpdatedOn = Stamp();
                string name = "p" + participant.Id + "_" + participant.UpdatedOn.Ticks + ".jpg";
                m_Files[name] = participant.ProfilePic = request.ThumbnailData;
                participant.ProfilePicUrl = m_BaseUrl + "/files/" + name;
                return new SendParticipantThumbnailRequestResponse { SvrAssignedId = participant.Id, ItemGuid = request.ItemGuid };
            }
        }

        /// <summary>
        /// Keeps the upload's bytes per item guid. A chunk is written at its offset when that is
        /// within what is held, so a client that starts again from 0 is told (Recvd) to go on from
        /// the server's end; a cancelled upload answers Cand.
        /// </summary>
        public SendAttachmentDataRequestResponse SendAttachmentData(SendAttachmentDataRequest request)
        {
            var chunk = new MemoryStream();
            request.DataStream.CopyTo(chunk);
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                if (m_Cancelled.Contains(request.ItemGuid))
                    return new SendAttachmentDataRequestResponse { Cancelled = true };
                if (!m_Uploads.TryGetValue(request.ItemGuid, out var upload))
                    m_Uploads[request.ItemGuid] = upload = (request, new MemoryStream());
                if (request.ByteOffset <= upload.Data.Length)
                {
                    upload.Data.Position = request.ByteOffset;
                    chunk.WriteTo(upload.Data);
                }
                return new SendAttachmentDataRequestResponse { BytesReceived = upload.Data.Length };
            }
        }

        /// <summary>
        /// Publishes the uploaded bytes as /files/att{id}.{ext} with a thumbnail when they are an
        /// image, or, with DeletedOn set, deletes the attachment.
        /// </summary>
        public SendAttachmentRequestResponse SendAttachment(SendAttachmentRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                var att = request.Attachment;
                if (att.DeletedOn != null)
                {
                    var old = RowsOf(typeof(MobileAttachment)).FirstOrDefault(a => a.Id == att.Id);
                    if (old != null)
                        old.DeletedOn = old.UpdatedOn = Stamp();
                    return new SendAttachmentRequestResponse(att.Id, false, request.ItemGuid);
                }
                if (m_Cancelled.Contains(request.ItemGuid))
                    return new SendAttachmentRequestResponse(0, true, request.ItemGuid);
                if (!m_Uploads.TryGetValue(request.ItemGuid, out var upload))
                    throw new FaultException<GeneralFault>(new GeneralFault(), new FaultReason("No data uploaded for " + request.ItemGuid));
                m_Uploads.Remove(request.ItemGuid);
                m_Published.Add(request.ItemGuid);

                byte[] bytes = upload.Data.ToArray();
                Store(att, true);
                string name = "att" + att.Id + (string.IsNullOrEmpty(upload.Head.FileExtension) ? "" : "." + upload.Head.FileExtension);
                m_Files[name] = bytes;
                att.FileUrl = m_BaseUrl + "/files/" + name;
                att.FileSize = bytes.Length;
                att.IsAvailable = true;
                using (var codec = SKCodec.Create(new SKMemoryStream(bytes)))
                using (var bitmap = codec == null ? null : SKBitmap.Decode(codec))
                {
                    if (bitmap != null)
                    {
                        att.Width = bitmap.Width;
                        att.Height = bitmap.Height;
                        att.Thumbnail = Thumbnail(bitmap);
                        m_Files["att" + att.Id + "_thm.jpg"] = att.Thumbnail;
                        att.ThumbnailUrl = m_BaseUrl + "/files/att" + att.Id + "_thm.jpg";
                    }
                }
                return new SendAttachmentRequestResponse(att.Id, false, request.ItemGuid);
            }
        }

        /// <summary>
        /// Drops an upload that is not yet published; later chunks for it answer Cand.
        /// </summary>
        public CancelUploadRequestResponse CancelUpload(CancelUploadRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                bool dropped = !m_Published.Contains(request.ItemGuid);
                if (dropped)
                {
                    m_Uploads.Remove(request.ItemGuid);
                    m_Cancelled.Add(request.ItemGuid);
                }
                return new CancelUploadRequestResponse { WasCancelled = dropped };
            }
        }

        public SendGeoLocationRequestResponse SendGeoLocation(SendGeoLocationRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                return new SendGeoLocationRequestResponse { SvrAssignedId = Store(request.GeoLocation, request.IsNew).Id, ItemGuid = request.ItemGuid };
            }
        }

        public SendPollOptionResponseRequestResponse SendPollOptionResponse(SendPollOptionResponseRequest request)
        {
            lock (m_Lock)
            {
                Participant(request.InterfaceVersion, request.Hashkey);
                return new SendPollOptionResponseRequestResponse { SvrAssignedId = Store(request.PollOptionResponse, request.IsNew).Id, ItemGuid = request.ItemGuid };
            }
        }
        #endregion

        /// <summary>
        /// The hashkey's board participant, after the interface version check.
        /// </summary>
        private MobileBoardParticipant Participant(int interfaceVersion, string hashkey)
        {
            if (interfaceVersion < m_Options.RequiredVersion || interfaceVersion > Math.Max(SupportedVersion, m_Options.RequiredVersion))
                throw new FaultException<UnsupportedVersionFault>(new UnsupportedVersionFault(interfaceVersion, InterfaceVersion.MinimumRequiredMobileAppInterfaceVersion, InterfaceVersion.LatestMobileAppInterfaceVersion), new FaultReason("Unsupported interface version " + interfaceVersion));
            var participant = RowsOf(typeof(MobileBoardParticipant)).Cast<MobileBoardParticipant>().FirstOrDefault(bp => bp.Hashkey == hashkey && bp.DeletedOn == null);
            if (participant == null)
                throw new FaultException<GeneralFault>(new GeneralFault(), new FaultReason("Unknown hashkey"));
            return participant;
        }

        private List<MobileBaseData> RowsOf(Type type)
        {
            if (!m_Rows.TryGetValue(type, out var rows))
                m_Rows[type] = rows = new List<MobileBaseData>();
            return rows;
        }

        private T[] Changed<T>(long since) where T : MobileBaseData
        {
            return RowsOf(typeof(T)).Where(r => Math.Max(r.UpdatedOn.Ticks, r.DeletedOn?.Ticks ?? 0) > since).Cast<T>().ToArray();
        }

        /// <summary>
        /// A new row gets the next id of its type; any other replaces the row with its id. Either
        /// way it gets a new update time.
        /// </summary>
        private T Store<T>(T row, bool isNew) where T : MobileBaseData
        {
            var rows = RowsOf(typeof(T));
            if (isNew || row.Id <= 0)
                row.Id = rows.Count == 0 ? 1 : rows.Max(r => r.Id) + 1;
            else
                rows.RemoveAll(r => r.Id == row.Id);
            row.UpdatedOn = Stamp();
            rows.Add(row);
            return row;
        }

        /// <summary>
        /// Now, but always later than the time given before.
        /// </summary>
        private DateTimeOffset Stamp()
        {
            m_LastStamp = Math.Max(DateTimeOffset.UtcNow.Ticks, m_LastStamp + 1);
            return new DateTimeOffset(m_LastStamp, TimeSpan.Zero);
        }

        private static byte[] Thumbnail(SKBitmap bitmap)
        {
            float scale = Math.Min(1f, (float)ThumbnailSize / Math.Max(bitmap.Width, bitmap.Height));
            var size = new SKImageInfo(Math.Max(1, (int)(bitmap.Width * scale)), Math.Max(1, (int)(bitmap.Height * scale)));
            using (var small = bitmap.Resize(size, new SKSamplingOptions(SKFilterMode.Linear)))
            using (var data = small.Encode(SKEncodedImageFormat.Jpeg, 80))
                return data.ToArray();
        }
    }
}
