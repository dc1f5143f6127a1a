/*
 * Exposes one comment or reply for full display: id, author, body, edit date, the attachment count
 * beside the attachment sequence, and a profile picture source. The report-offensive and
 * view-profile actions are given as label and link strings, not as methods.
 */
using System.Collections.Generic;

namespace MobileBullet
{
    public interface ICommentReply : IRowBase
    {
        int Id { get; }
        string AuthorDisplayName { get; }
        string Body { get; }
        string LastEditedOnDateString { get; }
        int AttachmentCount { get; }
        IEnumerable<MobileAttachment> Attachments { get; }
        string ProfilePicHtmlImgSrc { get; }
        string ReportOffensiveLabel { get; }
        string ReportOffensiveLink { get; }
        string ViewProfileLink { get; }
    }
}
