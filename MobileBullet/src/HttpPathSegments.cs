
/*
 * Names the path segments used in the app's links for reporting offensive posts, replying to
 * comments, viewing profiles and composing private messages.
 */
namespace MobileBullet
{
    public static class HttpPathSegments
    {
        public const string ReportOffensive = "ReportOffensive";
        public const string CommentReply = "CommentReply";
        public const string ViewProfile = "ViewProfile";
        public const string ComposePM = "ComposePM";
    }
}
