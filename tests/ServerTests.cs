using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Threading;
using MobileBullet;
using MobileBulletServer;
using Xunit;
using ZenraRix;
using ZenraRix.Service;

namespace Zenvotro.Tests
{
    /// <summary>
    /// The back-end stand-in's rules that the sync, send, upload and sign-in jobs rest on, driven
    /// through the client's own WCF connection and LoginClient. Tests that set the process-wide
    /// ZENVOTRO_LOGIN_URL share its collection, so they don't run at the same time.
    /// </summary>
    [Collection("ZENVOTRO_LOGIN_URL")]
    public class ServerTests
    {
        private const int Api = 44;
        private static readonly Guid s_Client = Guid.NewGuid();

        private static IMobileBullet Connect(Server server)
        {
            return new MBWSConnection(true).GetClient(server.BaseUrl + "/MobileBulletService/mobilebullet.svc");
        }

        private static DateTimeOffset Newest(EverythingRequestResponse resp)
        {
            return resp.Results.Max(r => r.UpdatedOn);
        }

        [Fact]
        public void WhatIsSentComesBackSinceTheEarlierTimeToThoseWhoMaySeeIt()
        {
            using (var server = Server.Start(new ServerOptions()))
            {
                var svc = Connect(server);
                var first = svc.GetEverything(new EverythingRequest("HK1", DateTimeOffset.MinValue, Api));
                Assert.Equal("Demo board", first.Board.PublicName);
                var start = Newest(first);

                var sent = svc.SendMessage(new SendMessageRequest(new MobileMessage { QuestionId = 3, Body = "Toast" }, Guid.NewGuid(), true, "HK1", s_Client, Api));
                var pm = svc.SendPrivateMessage(new SendPrivateMessageRequest(new MobilePrivateMessage { RecipientIds = new[] { 2 }, Subject = "Hi", Body = "Hi Mia" }, Guid.NewGuid(), "HK1", s_Client, Api));
                var later = svc.GetEverything(new EverythingRequest("HK1", start, Api));
                Assert.Null(later.Board);
                var message = Assert.Single(later.Messages);
                Assert.Equal((sent.SvrAssignedId, 1, "Toast"), (message.Id, message.AuthorId, message.Body));
                Assert.Equal(pm.SvrAssignedId, Assert.Single(later.PrivateMessages).Id);

                // An edit replaces the message under its server id; a message posted on the server
                // side comes the same way.
                var since = Newest(later);
                message.Body = "Toast and tea";
                svc.SendMessage(new SendMessageRequest(message, Guid.NewGuid(), false, "HK1", s_Client, Api));
                server.State.AddMessage(2, 3, "Sounds good", message.Id);
                var edits = svc.GetEverything(new EverythingRequest("HK1", since, Api)).Messages.OrderBy(m => m.Id).ToArray();
                Assert.Equal(new[] { (sent.SvrAssignedId, "Toast and tea"), (sent.SvrAssignedId + 1, "Sounds good") }, edits.Select(m => (m.Id, m.Body)));

                // The private message goes to its recipient only, who marks it read.
                Assert.Empty(svc.GetEverything(new EverythingRequest("HK3", start, Api)).PrivateMessages);
                var unread = svc.GetEverything(new EverythingRequest("HK2", start, Api)).CommunicationRecipients.Single(r => r.CommunicationId == pm.SvrAssignedId);
                Assert.False(unread.HasRead);
                svc.SendPrivateMessageReadStatus(new SendPrivateMessageReadStatusRequest(2, pm.SvrAssignedId, true, Guid.NewGuid(), "HK2", s_Client, Api));
                Assert.True(Assert.Single(svc.GetEverything(new EverythingRequest("HK2", unread.UpdatedOn, Api)).CommunicationRecipients).HasRead);
            }
        }

        [Fact]
        public void AnUploadResumesAtTheServersOffsetAndACancelledOneIsDropped()
        {
            using (var server = Server.Start(new ServerOptions()))
            using (var http = new HttpClient())
            {
                var svc = Connect(server);
                var since = Newest(svc.GetEverything(new EverythingRequest("HK1", DateTimeOffset.MinValue, Api)));
                byte[] jpeg = http.GetByteArrayAsync(server.BaseUrl + "/files/a1.jpg").Result;
                var att = new MobileAttachment { AttachedTo = AttachTarget.Message, AttachTargetId = 2, MediaType = MediaFileTypes.Image, FileUrl = "file:///sdcard/photo.jpg", FileSize = jpeg.Length };
                Guid upload = Guid.NewGuid();
                Func<int, int, SendAttachmentDataRequestResponse> send = (offset, count) =>
                    svc.SendAttachmentData(new SendAttachmentDataRequest(att, new MemoryStream(jpeg, offset, count), offset, jpeg.Length, upload, "HK1", s_Client, Api));

                Assert.Equal(4000, send(0, 4000).BytesReceived);
                Assert.Equal(4000, send(0, 2000).BytesReceived);
                Assert.Equal(jpeg.Length, send(4000, jpeg.Length - 4000).BytesReceived);
                var published = svc.SendAttachment(new SendAttachmentRequest(att, upload, "HK1", s_Client, Api));
                Assert.False(published.WasCancelled);
                var back = Assert.Single(svc.GetEverything(new EverythingRequest("HK1", since, Api)).Attachments);
                Assert.Equal((published.SvrAssignedId, true, 640, 480), (back.Id, back.IsAvailable, back.Width, back.Height));
                Assert.Equal(jpeg, http.GetByteArrayAsync(back.FileUrl).Result);
                Assert.Equal(back.Thumbnail, http.GetByteArrayAsync(back.ThumbnailUrl).Result);
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, back.Thumbnail.Take(2));
                Assert.False(svc.CancelUpload(new CancelUploadRequest(upload, "HK1", s_Client, Api)).WasCancelled);

                upload = Guid.NewGuid();
                send(0, 2000);
                Assert.True(svc.CancelUpload(new CancelUploadRequest(upload, "HK1", s_Client, Api)).WasCancelled);
                Assert.True(send(2000, 2000).Cancelled);
                Assert.True(svc.SendAttachment(new SendAttachmentRequest(att, upload, "HK1", s_Client, Api)).WasCancelled);
            }
        }

        [Fact]
        public void VersionAndHashkeyFaultsAreTheTypedOnesTheClientMaps()
        {
            using (var server = Server.Start(new ServerOptions { RequiredVersion = 45 }))
            {
                var svc = Connect(server);
                Assert.Equal(45, svc.GetInterfaceVersion(new InterfaceVersionRequest()).MinimumRequiredVersion);
                Assert.Throws<FaultException<UnsupportedVersionFault>>(() => svc.GetEverything(new EverythingRequest("HK1", DateTimeOffset.MinValue, Api)));
            }
            using (var server = Server.Start(new ServerOptions()))
            {
                var svc = Connect(server);
                Assert.Throws<FaultException<GeneralFault>>(() => svc.GetEverything(new EverythingRequest("nobody", DateTimeOffset.MinValue, Api)));
                Assert.Throws<FaultException<UnsupportedVersionFault>>(() => svc.SendMessage(new SendMessageRequest(new MobileMessage(), Guid.NewGuid(), true, "HK1", s_Client, Api - 1)));
            }
        }

        [Fact]
        public void SignInAnswersTheUsersBoardLinkOrInvalid()
        {
            using (var server = Server.Start(new ServerOptions()))
            {
                Environment.SetEnvironmentVariable("ZENVOTRO_LOGIN_URL", server.LoginUrlFormat);
                Assert.Equal((server.BoardLink("HK1"), LoginClient.LoginResult.Succeeded), Login("Demo@example.com", "demo123"));
                Assert.Equal(LoginClient.LoginResult.InvalidUserOrPassword, Login("demo@example.com", "wrong").Item2);
            }
        }

        private static (string, LoginClient.LoginResult) Login(string user, string password)
        {
            var done = new ManualResetEventSlim();
            (string, LoginClient.LoginResult) result = (null, LoginClient.LoginResult.ServerError);
            LoginClient.DoLogin(user, password, (link, r) => { result = (link, r); done.Set(); });
            Assert.True(done.Wait(10000));
            return result;
        }
    }
}
