/*
 * Shared constants: the 131072-byte (128 KiB) attachment upload chunk size and an application
 * GUID.
 */
using System;

namespace ZenraRix
{
    public static class SharedConstants
    {
        public const int AttachmentUploadChunkSize = 131072;
        public static readonly Guid ApplicationGuid = new Guid("E98AB251-AEC3-41FF-9957-AAA4DCDC1A70");
    }
}
