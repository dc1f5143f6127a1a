/*
 * Models a media attachment that is serialized through a data contract with short member names,
 * and works out which thumbnail to show for it. Thumbnail selection falls back in order: stored
 * thumbnail bytes first, then the thumbnail URL (for the HTML image source only), then a built-in
 * default chosen by MediaType. Audio gets its own default, while Image, Video and Document share
 * another. Both constructors set every data member this class declares, either to neutral values
 * or by copying from another IAttachment plus separately supplied thumbnail bytes. The pending
 * queries report whether the runtime instance is a PendingAttachment, and the cache key joins a
 * fixed prefix to the inherited Id.
 */
using System;
using Peltadex.Mobile;
using ZenraRix;
using System.Linq;
using System.Runtime.Serialization;
using static MobileBullet.IPending;

namespace MobileBullet
{
    /// <summary>
    /// The contract name and namespace, together with the DataMember names below, are what appear
    /// in serialized data, so renaming any of them stops earlier serialized attachments from
    /// mapping back onto these properties.
    /// </summary>
    [DataContract(Name = "Att", Namespace = "mbws")]
    public class MobileAttachment : MobileAttachableData, IHasPendingType, IAttachment
    {
        /// <summary>
        /// Prebuilt HTML image source that ThumbnailHtmlImgSrc returns for Image, Video and
        /// Document attachments with neither thumbnail bytes nor a thumbnail URL; because it is
        /// const, its text is embedded at each use site in other assemblies.
        /// </summary>
        public const string DefaultThumbnailHtmlImgSrc = "data:image/jpg;base64,/9j/4AAQSkZJRgABAQEAYABgAAD/4QCMRXhpZgAATU0AKgAAAAgABwEaAAUAAAABAAAAYgEbAAUAAAABAAAAagEoAAMAAAABAAIAAAExAAIAAAASAAAAclEQAAEAAAABAQAAAFERAAQAAAABAAAAAFESAAQAAAABAAAAAAAAAAAAAABgAAAAAQAAAGAAAAABUGFpbnQuTkVUIHYzLjUuMTAA/9sAQwACAQECAQECAgICAgICAgMFAwMDAwMGBAQDBQcGBwcHBgcHCAkLCQgICggHBwoNCgoLDAwMDAcJDg8NDA4LDAwM/9sAQwECAgIDAwMGAwMGDAgHCAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwM/8AAEQgAMAAwAwEiAAIRAQMRAf/EAB8AAAEFAQEBAQEBAAAAAAAAAAABAgMEBQYHCAkKC//EALUQAAIBAwMCBAMFBQQEAAABfQECAwAEEQUSITFBBhNRYQcicRQygZGhCCNCscEVUtHwJDNicoIJChYXGBkaJSYnKCkqNDU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6g4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfIycrS09TV1tfY2drh4uPk5ebn6Onq8fLz9PX29/j5+v/EAB8BAAMBAQEBAQEBAQEAAAAAAAABAgMEBQYHCAkKC//EALURAAIBAgQEAwQHBQQEAAECdwABAgMRBAUhMQYSQVEHYXETIjKBCBRCkaGxwQkjM1LwFWJy0QoWJDThJfEXGBkaJicoKSo1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2d3h5eoKDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uLj5OXm5+jp6vLz9PX29/j5+v/aAAwDAQACEQMRAD8A/fyiiigArE8K/Evw5461XVrHQ/EGiaxfaDP9m1O3sb6K4l06X5h5cyoxMbfK3ysAflPoa+QP27f28tW8S+MLr4OfB26mm8SSyfY9f1+yBk/scsdptLYjO67OcMw/1WcDMn3PnT4Y3mrfC/V3+G/wPuza+JdUZLHxB4msUSZlZWY/ZLV2DIzBmYyXByA3CHhpGAP1lor4E8AftRfFD9hL4qjQfjJq2qeL/Bt/tM2pXESS3mjFulyjxqDPb9nXBZMZXJVkP3rp+oQatYQXVrNHcW1zGssMsbBklRhlWUjgggggigCavhf9v7/goJq3iLxpcfBb4MXE1x4ouJPsWv6/ZfP/AGMWO02lsR967OcMwz5OcD95/q/pH9uX4wXnwG/ZH8e+KtNl+z6pp2lvHYTYB8i5mZYIXweu2SRGx3xXxF+yb+yZqFn/AME3PG3ibwjHdf8ACda1E9rYXkLFrtLZZYxePEw+bz5ENyu4fNwNpyxyAeaaLZN8PZ1+Evwn3X3jC+JsvEXiKyfzP7PLcS2VpKPvTH5hNOD8o3IpzuetLwL4z1Xwj4ktfh38B9Qt4dVtMxa34xtooZ03IPnt7NpQ0Yt48Ey3BHzlCFIjUs3n/gLUfET+AY/hb4F8LXGhan4geW217XWlBmlseP8ARoDx5COoZpnJyVGMhdxOr4G8L3Xxq1WP4PfCCP7Vo13i28ReIbYGNNaVSC8EL4+SwQgbn4M5UcBNqsAezfFL9oXxV/wUJ+JXhX4d+EbXT9c0nwzCsereI0t9i6/fCER3EsJwPKsg+5s4/eEKQMKu79Fvhh4LX4b/AA08O+HUmNwug6ZbacspH+sEMSx7vx25rif2Uv2U/D/7Knw8h0nSYo5tQlRTfXxTDXDAdB/dQdh+J5r1KgDwj/gpl4B1H4mfsPeOtJ0q3ku7wx2d4IkXczpb3tvcSYHfEcTn8K+Pf2S/+CvHhX9lD9nbR/AfiLwH8Q9S1zQ5L3bNpcNlJa3Ky3U06fNLcxupxIFI2HGMjIOK/TmuZvPgt4N1G8a4uPCXhme4Y7mlk0uBnY+pJXNAH5i/Fb9o34qf8FP9cXwb4C+F7fD/AMK6pIDrN5vDalq8XeOedFVIrcnBZMtv2AFsEofv/wDY1/Y70H9kH4cR6Zp6x3OsXaIdRvguPOYdEQHpGuTjuep7AesaTo1noNmtvY2ltZW6nIigiWNB+CgCrNABRRRQB//Z";
        /// <summary>
        /// Audio counterpart of the constant above, returned only when MediaType is Audio.
        /// </summary>
        public const string DefaultAudioThumbnailHtmlImgSrc = "data:image/jpg;base64,/9j/4AAQSkZJRgABAQEASABIAAD/4QDARXhpZgAATU0AKgAAAAgACQEaAAUAAAABAAAAegEbAAUAAAABAAAAggEoAAMAAAABAAMAAAExAAIAAAASAAAAigEyAAIAAAAUAAAAnAMBAAUAAAABAAAAsFEQAAEAAAABAQAAAFERAAQAAAABAAALEVESAAQAAAABAAALEQAAAAAAAG6pAAAD6AAAbqkAAAPoUGFpbnQuTkVUIHYzLjUuMTEAMjAxMjoxMjoxNiAyMzo0MDozOQAAAYagAACxj//bAEMAAgEBAgEBAgICAgICAgIDBQMDAwMDBgQEAwUHBgcHBwYHBwgJCwkICAoIBwcKDQoKCwwMDAwHCQ4PDQwOCwwMDP/bAEMBAgICAwMDBgMDBgwIBwgMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDP/AABEIADAAPwMBIgACEQEDEQH/xAAfAAABBQEBAQEBAQAAAAAAAAAAAQIDBAUGBwgJCgv/xAC1EAACAQMDAgQDBQUEBAAAAX0BAgMABBEFEiExQQYTUWEHInEUMoGRoQgjQrHBFVLR8CQzYnKCCQoWFxgZGiUmJygpKjQ1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2d3h5eoOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4eLj5OXm5+jp6vHy8/T19vf4+fr/xAAfAQADAQEBAQEBAQEBAAAAAAAAAQIDBAUGBwgJCgv/xAC1EQACAQIEBAMEBwUEBAABAncAAQIDEQQFITEGEkFRB2FxEyIygQgUQpGhscEJIzNS8BVictEKFiQ04SXxFxgZGiYnKCkqNTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqCg4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfIycrS09TV1tfY2dri4+Tl5ufo6ery8/T19vf4+fr/2gAMAwEAAhEDEQA/APr79ov9o74sf8FBP2t9W+E/wr1SfQ/DegzTwSywXb2kdwkDiOW6uZUy5jMhCqigggp8pYki1f8A/BIP4t6PBFJe/GjSbNZpEgQy6heIryOwVEBOMszEADqSQKp/8EaJA/7enxe6fLaXn/pwSvSv+C0f7SOsfAzxl8GbGzydI1HX4tW1SKNzHLeJYXNvKkG4HGxmckhlPzIhHQggHF/8Oa/jJ/0V+z/8C76j/hzX8ZP+iv2f/gXfV9OfsJftdx/tCan400y8aSO+sfEGp/YoJJTM0dpDcCPaWPTBZSF4wGwOBXafDb9rfR/if+0v4y+Gun24kvvBcKzXd1HceYh3eWApG0ANuaRSAxIMXONwwAfF/wDw5r+Mn/RX7P8A8C76j/hzX8Zf+iv2f/gXfV+lVFAH5o3X/BG741RW7tb/ABcsJJlGUV76+RSe2WAOPrg1ofsD/tm/ED4CftLX3wR+MmoXN4tuJY7a9vrg3E2nyxwmZf3xy0kEkQyuckFkxgEgfo9X5L/t4TeV/wAFe5tvyt9hhOQcf8w5qAN7/gixc+d+338Y1/u2t5/6cUrzX/gv18cLXxv+1NoPhqwaZZfBGl4u2KlWjuLhhKAD0I8kQOCD/wAtMHBUgd5/wRGl3/8ABQT40e1pe/8ApxSvG/8Agub8BpfhT+2hc+IEKfYfiBaLqkarnEM0eIJUySSSdiSHgAedtGduaAPG/wBnP9r/AMQ/AHR/H17put6jb+IPE1okVvMS0m+V7mNrh2Ofldo1Yb+p9as/s7ftteJPgj+0lfeOLK4/s1fEmsC+1dbaPzNsT3DSShFY/NhZJAFY859ea84+H3wi1H4j+FfE+o6ess0nhm1hu5LeKBpHmWS4jh/h+6F8zcSeMCp/h98DfEPj34qx+EobC5h1KPUU029PlGT7A5mELFwvXa2eBydpxQB+nPxN/wCC5vhyHwrp9vol1d/2pfaTLqTXEtuHitLnaxhs5PKIbeWQBsAACQZfGSOy8K/8Fh/DN/4/1Wa48QWMPhGLU7q0tbm8iXdcRxW8bo0SRjzG3SSquCCSF/h5r4/+I/8AwRU8XeDfDOn6ta6rHeQf2VLJfJHC8kv9oIrFYYlKpmN28tQxO4EtwcAV1/hj/giXJqXjvVPD95e6s1vZalcx22q20DNvtxbo8JlRlVRukWVflbJz14FAH6wr8RtJ84RPcrHMZzbbCekgdF2k9ATvQhSdxDAgV+Tf7cHia08Qf8FdftVjcR3FtNYRbXTpkae6sPYgggjqCCK/RjwT+xD4P+H/AIZj0XSbRrDSI76O9FotxLIAY/ISIB3YtgRwKCCSSSTmvzD/AGtvANn8Kf8AgrBa+H9PaRrWx09Chc5Pz2MshH0BY4zk4xyetAHpn/BDe0M/7e3xwuN/+oguY9uOu7Uc5/Db+td9/wAF2PgvqnxR+IvwPbTrNWhutXbQp7uQ/uoJbua3WBX5J2kpIchT056gV5V8ffhp8VP+CR37cniD4teB/Dtx4o+HHi6eae7RInkt0hnlE0trOUBMDpIMxSkEYC/e+dK7HxZ/wcHfDPx3Z28OsfCfxJeJb3NveIjahDhZYJVmiPGM7ZEVgDxkcigD3b/gm5+xWnwi8TfETWtYs7EzX2u6tprRKgkgv4WuVZW+boqooTZtAyWzyK7L9nf9gSz+AX7Y3xA+INhBp66L4u/fW1qxMslpcMVd5VLZ2lmkuAQDwpAHBOPm5P8Ag5H8Dxj5fhp4pXnPF9b/AOFL/wARJXgj/omvir/wPt/8KAP0mZdw5GfrRX5s/wDESV4I/wCia+Kv/A+3/wAKP+IkrwR/0TXxV/4H2/8AhQB+k1fjz/wUVs5rP/gs7GzKQt1pUEseP4l/s+Vc/mpH4V7AP+DkbwXKdsfwz8VSSNwq/b4PmPYdKxf2Gf2ZvHv7dv7b2rftFfFLw3eeGfC5SRdI0q8Eitdg25too41cBvJjjJcyYUPIcqDlsAH/2Q==";
        /// <summary>
        /// Drives every default-thumbnail choice; a value other than Image, Video, Document or
        /// Audio makes ThumbnailOrDefault throw whenever there are no bytes, and makes
        /// ThumbnailHtmlImgSrc throw whenever there are no bytes and no URL.
        /// </summary>
        [DataMember(Name = "MT")]
        public MediaFileTypes MediaType { get; set; }

        /// <summary>
        /// IsAttachmentStoredLocally parses this as a Uri, so it must hold an absolute URI before
        /// that property is read; the default constructor leaves it empty.
        /// </summary>
        [DataMember(Name = "FUrl")]
        public string FileUrl { get; set; }

        /// <summary>
        /// Only ThumbnailHtmlImgSrc consults this; ThumbnailOrDefault ignores it and goes straight
        /// from the stored bytes to the byte defaults.
        /// </summary>
        [DataMember(Name = "ThmUrl")]
        public string ThumbnailUrl { get; set; }

        [DataMember(Name = "W")]
        public int Width { get; set; }

        [DataMember(Name = "H")]
        public int Height { get; set; }

        [DataMember(Name = "D")]
        public decimal Duration { get; set; }

        [DataMember(Name = "Sz")]
        public long FileSize { get; set; }

        [DataMember(Name = "IsAv")]
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Raw thumbnail bytes; when present they take priority over both the URL and the defaults
        /// in the two thumbnail properties.
        /// </summary>
        [DataMember(Name = "Thm")]
        public byte[] Thumbnail { get; set; }

        /// <summary>
        /// Decoded once when the type is initialised and returned by reference from
        /// ThumbnailOrDefault, so every caller shares this one array, and writing into it would
        /// change the default for all attachments.
        /// </summary>
        private static readonly byte[] DefaultAttachmentThumbnail = Convert.FromBase64String("/9j/4AAQSkZJRgABAQEAYABgAAD/4QCMRXhpZgAATU0AKgAAAAgABwEaAAUAAAABAAAAYgEbAAUAAAABAAAAagEoAAMAAAABAAIAAAExAAIAAAASAAAAclEQAAEAAAABAQAAAFERAAQAAAABAAAAAFESAAQAAAABAAAAAAAAAAAAAABgAAAAAQAAAGAAAAABUGFpbnQuTkVUIHYzLjUuMTAA/9sAQwACAQECAQECAgICAgICAgMFAwMDAwMGBAQDBQcGBwcHBgcHCAkLCQgICggHBwoNCgoLDAwMDAcJDg8NDA4LDAwM/9sAQwECAgIDAwMGAwMGDAgHCAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwM/8AAEQgAMAAwAwEiAAIRAQMRAf/EAB8AAAEFAQEBAQEBAAAAAAAAAAABAgMEBQYHCAkKC//EALUQAAIBAwMCBAMFBQQEAAABfQECAwAEEQUSITFBBhNRYQcicRQygZGhCCNCscEVUtHwJDNicoIJChYXGBkaJSYnKCkqNDU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6g4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfIycrS09TV1tfY2drh4uPk5ebn6Onq8fLz9PX29/j5+v/EAB8BAAMBAQEBAQEBAQEAAAAAAAABAgMEBQYHCAkKC//EALURAAIBAgQEAwQHBQQEAAECdwABAgMRBAUhMQYSQVEHYXETIjKBCBRCkaGxwQkjM1LwFWJy0QoWJDThJfEXGBkaJicoKSo1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2d3h5eoKDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uLj5OXm5+jp6vLz9PX29/j5+v/aAAwDAQACEQMRAD8A/fyiiigArE8K/Evw5461XVrHQ/EGiaxfaDP9m1O3sb6K4l06X5h5cyoxMbfK3ysAflPoa+QP27f28tW8S+MLr4OfB26mm8SSyfY9f1+yBk/scsdptLYjO67OcMw/1WcDMn3PnT4Y3mrfC/V3+G/wPuza+JdUZLHxB4msUSZlZWY/ZLV2DIzBmYyXByA3CHhpGAP1lor4E8AftRfFD9hL4qjQfjJq2qeL/Bt/tM2pXESS3mjFulyjxqDPb9nXBZMZXJVkP3rp+oQatYQXVrNHcW1zGssMsbBklRhlWUjgggggigCavhf9v7/goJq3iLxpcfBb4MXE1x4ouJPsWv6/ZfP/AGMWO02lsR967OcMwz5OcD95/q/pH9uX4wXnwG/ZH8e+KtNl+z6pp2lvHYTYB8i5mZYIXweu2SRGx3xXxF+yb+yZqFn/AME3PG3ibwjHdf8ACda1E9rYXkLFrtLZZYxePEw+bz5ENyu4fNwNpyxyAeaaLZN8PZ1+Evwn3X3jC+JsvEXiKyfzP7PLcS2VpKPvTH5hNOD8o3IpzuetLwL4z1Xwj4ktfh38B9Qt4dVtMxa34xtooZ03IPnt7NpQ0Yt48Ey3BHzlCFIjUs3n/gLUfET+AY/hb4F8LXGhan4geW217XWlBmlseP8ARoDx5COoZpnJyVGMhdxOr4G8L3Xxq1WP4PfCCP7Vo13i28ReIbYGNNaVSC8EL4+SwQgbn4M5UcBNqsAezfFL9oXxV/wUJ+JXhX4d+EbXT9c0nwzCsereI0t9i6/fCER3EsJwPKsg+5s4/eEKQMKu79Fvhh4LX4b/AA08O+HUmNwug6ZbacspH+sEMSx7vx25rif2Uv2U/D/7Knw8h0nSYo5tQlRTfXxTDXDAdB/dQdh+J5r1KgDwj/gpl4B1H4mfsPeOtJ0q3ku7wx2d4IkXczpb3tvcSYHfEcTn8K+Pf2S/+CvHhX9lD9nbR/AfiLwH8Q9S1zQ5L3bNpcNlJa3Ky3U06fNLcxupxIFI2HGMjIOK/TmuZvPgt4N1G8a4uPCXhme4Y7mlk0uBnY+pJXNAH5i/Fb9o34qf8FP9cXwb4C+F7fD/AMK6pIDrN5vDalq8XeOedFVIrcnBZMtv2AFsEofv/wDY1/Y70H9kH4cR6Zp6x3OsXaIdRvguPOYdEQHpGuTjuep7AesaTo1noNmtvY2ltZW6nIigiWNB+CgCrNABRRRQB//Z");
        /// <summary>
        /// Audio default, decoded once and shared across callers in the same way as the array
        /// above.
        /// </summary>
        private static readonly byte[] DefaultAudioAttachmentThumbnail = Convert.FromBase64String("/9j/4AAQSkZJRgABAQEASABIAAD/4QDARXhpZgAATU0AKgAAAAgACQEaAAUAAAABAAAAegEbAAUAAAABAAAAggEoAAMAAAABAAMAAAExAAIAAAASAAAAigEyAAIAAAAUAAAAnAMBAAUAAAABAAAAsFEQAAEAAAABAQAAAFERAAQAAAABAAALEVESAAQAAAABAAALEQAAAAAAAG6pAAAD6AAAbqkAAAPoUGFpbnQuTkVUIHYzLjUuMTEAMjAxMjoxMjoxNiAyMzo0MDozOQAAAYagAACxj//bAEMAAgEBAgEBAgICAgICAgIDBQMDAwMDBgQEAwUHBgcHBwYHBwgJCwkICAoIBwcKDQoKCwwMDAwHCQ4PDQwOCwwMDP/bAEMBAgICAwMDBgMDBgwIBwgMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDP/AABEIADAAPwMBIgACEQEDEQH/xAAfAAABBQEBAQEBAQAAAAAAAAAAAQIDBAUGBwgJCgv/xAC1EAACAQMDAgQDBQUEBAAAAX0BAgMABBEFEiExQQYTUWEHInEUMoGRoQgjQrHBFVLR8CQzYnKCCQoWFxgZGiUmJygpKjQ1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2d3h5eoOEhYaHiImKkpOUlZaXmJmaoqOkpaanqKmqsrO0tba3uLm6wsPExcbHyMnK0tPU1dbX2Nna4eLj5OXm5+jp6vHy8/T19vf4+fr/xAAfAQADAQEBAQEBAQEBAAAAAAAAAQIDBAUGBwgJCgv/xAC1EQACAQIEBAMEBwUEBAABAncAAQIDEQQFITEGEkFRB2FxEyIygQgUQpGhscEJIzNS8BVictEKFiQ04SXxFxgZGiYnKCkqNTY3ODk6Q0RFRkdISUpTVFVWV1hZWmNkZWZnaGlqc3R1dnd4eXqCg4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfIycrS09TV1tfY2dri4+Tl5ufo6ery8/T19vf4+fr/2gAMAwEAAhEDEQA/APr79ov9o74sf8FBP2t9W+E/wr1SfQ/DegzTwSywXb2kdwkDiOW6uZUy5jMhCqigggp8pYki1f8A/BIP4t6PBFJe/GjSbNZpEgQy6heIryOwVEBOMszEADqSQKp/8EaJA/7enxe6fLaXn/pwSvSv+C0f7SOsfAzxl8GbGzydI1HX4tW1SKNzHLeJYXNvKkG4HGxmckhlPzIhHQggHF/8Oa/jJ/0V+z/8C76j/hzX8ZP+iv2f/gXfV9OfsJftdx/tCan400y8aSO+sfEGp/YoJJTM0dpDcCPaWPTBZSF4wGwOBXafDb9rfR/if+0v4y+Gun24kvvBcKzXd1HceYh3eWApG0ANuaRSAxIMXONwwAfF/wDw5r+Mn/RX7P8A8C76j/hzX8Zf+iv2f/gXfV+lVFAH5o3X/BG741RW7tb/ABcsJJlGUV76+RSe2WAOPrg1ofsD/tm/ED4CftLX3wR+MmoXN4tuJY7a9vrg3E2nyxwmZf3xy0kEkQyuckFkxgEgfo9X5L/t4TeV/wAFe5tvyt9hhOQcf8w5qAN7/gixc+d+338Y1/u2t5/6cUrzX/gv18cLXxv+1NoPhqwaZZfBGl4u2KlWjuLhhKAD0I8kQOCD/wAtMHBUgd5/wRGl3/8ABQT40e1pe/8ApxSvG/8Agub8BpfhT+2hc+IEKfYfiBaLqkarnEM0eIJUySSSdiSHgAedtGduaAPG/wBnP9r/AMQ/AHR/H17put6jb+IPE1okVvMS0m+V7mNrh2Ofldo1Yb+p9as/s7ftteJPgj+0lfeOLK4/s1fEmsC+1dbaPzNsT3DSShFY/NhZJAFY859ea84+H3wi1H4j+FfE+o6ess0nhm1hu5LeKBpHmWS4jh/h+6F8zcSeMCp/h98DfEPj34qx+EobC5h1KPUU029PlGT7A5mELFwvXa2eBydpxQB+nPxN/wCC5vhyHwrp9vol1d/2pfaTLqTXEtuHitLnaxhs5PKIbeWQBsAACQZfGSOy8K/8Fh/DN/4/1Wa48QWMPhGLU7q0tbm8iXdcRxW8bo0SRjzG3SSquCCSF/h5r4/+I/8AwRU8XeDfDOn6ta6rHeQf2VLJfJHC8kv9oIrFYYlKpmN28tQxO4EtwcAV1/hj/giXJqXjvVPD95e6s1vZalcx22q20DNvtxbo8JlRlVRukWVflbJz14FAH6wr8RtJ84RPcrHMZzbbCekgdF2k9ATvQhSdxDAgV+Tf7cHia08Qf8FdftVjcR3FtNYRbXTpkae6sPYgggjqCCK/RjwT+xD4P+H/AIZj0XSbRrDSI76O9FotxLIAY/ISIB3YtgRwKCCSSSTmvzD/AGtvANn8Kf8AgrBa+H9PaRrWx09Chc5Pz2MshH0BY4zk4xyetAHpn/BDe0M/7e3xwuN/+oguY9uOu7Uc5/Db+td9/wAF2PgvqnxR+IvwPbTrNWhutXbQp7uQ/uoJbua3WBX5J2kpIchT056gV5V8ffhp8VP+CR37cniD4teB/Dtx4o+HHi6eae7RInkt0hnlE0trOUBMDpIMxSkEYC/e+dK7HxZ/wcHfDPx3Z28OsfCfxJeJb3NveIjahDhZYJVmiPGM7ZEVgDxkcigD3b/gm5+xWnwi8TfETWtYs7EzX2u6tprRKgkgv4WuVZW+boqooTZtAyWzyK7L9nf9gSz+AX7Y3xA+INhBp66L4u/fW1qxMslpcMVd5VLZ2lmkuAQDwpAHBOPm5P8Ag5H8Dxj5fhp4pXnPF9b/AOFL/wARJXgj/omvir/wPt/8KAP0mZdw5GfrRX5s/wDESV4I/wCia+Kv/A+3/wAKP+IkrwR/0TXxV/4H2/8AhQB+k1fjz/wUVs5rP/gs7GzKQt1pUEseP4l/s+Vc/mpH4V7AP+DkbwXKdsfwz8VSSNwq/b4PmPYdKxf2Gf2ZvHv7dv7b2rftFfFLw3eeGfC5SRdI0q8Eitdg25too41cBvJjjJcyYUPIcqDlsAH/2Q==");

        /// <summary>
        /// Prefix plus the inherited Id; for example, an Id of 42 gives "ma42".
        /// </summary>
        public override string CacheKey { get { return "ma" + Id; } }

        /// <summary>
        /// Always the same type whatever this instance is, including when the instance is itself a
        /// PendingAttachment.
        /// </summary>
        public Type PendingType { get { return typeof(PendingAttachment); } }

        /// <summary>
        /// True for instances whose runtime type is PendingAttachment or derives from it, and false
        /// for plain MobileAttachment objects.
        /// </summary>
        public bool IsPending { get { return this is PendingAttachment; } }

        /// <summary>
        /// Thumbnail from Thumbnail property if not null, otherwise, Default Image as
        /// per MediaType
        /// </summary>
        public byte[] ThumbnailOrDefault
        {
            get
            {
                // Stored bytes are returned as they are, without copying, so the caller receives
                // this attachment's own array.
                if (!Thumbnail.IsNullOrEmpty())
                    return Thumbnail;

                // For example, an Audio attachment with a null Thumbnail gets the audio default,
                // while a Video attachment gets the general default.
                switch (MediaType)
                {
                    // Image, Video and Document fall through to one shared default.
                    case MediaFileTypes.Image:
                    case MediaFileTypes.Video:
                    case MediaFileTypes.Document:
                        return DefaultAttachmentThumbnail;
                    case MediaFileTypes.Audio:
                        return DefaultAudioAttachmentThumbnail;
                    default:
                        // Any other MediaType value, such as an integer cast into the enum, ends
                        // here, because there is no generic fallback.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// returns a HtmlImg Src with base64 default Thumnail 
        /// as per MediaType 
        /// Thumbnail from
        /// 1-Thumbnail property if not null
        /// 2-Thumbnail Url if not null
        /// otherwise, DefaultImg
        /// </summary>
        public string ThumbnailHtmlImgSrc
        {
            // The byte branch re-encodes Thumbnail on every read; for example, bytes {1, 2, 3}
            // produce "data:image/jpg;base64,AQID".
            get
            {
                // if Thumnail bytes exists => return base64 value + some const pre
                // otherwise if thumbnailUrl is not null => return ThumnailUrl
                // otherwise, the default img src as per MediaType

                if (!Thumbnail.IsNullOrEmpty())
                    return "data:image/jpg;base64,{0}".Fmt(Convert.ToBase64String(Thumbnail));

                // Reached only when there are no bytes; the URL is returned unchanged and
                // unvalidated, so any non-empty string here becomes the image source.
                if (!ThumbnailUrl.IsNullOrEmpty())
                    return ThumbnailUrl;

                // Same mapping as ThumbnailOrDefault, but it returns the prebuilt data-URI strings
                // instead of bytes, so no encoding happens on this path.
                switch (MediaType)
                {
                    case MediaFileTypes.Image:
                    case MediaFileTypes.Video:
                    case MediaFileTypes.Document:
                        return DefaultThumbnailHtmlImgSrc;
                    case MediaFileTypes.Audio:
                        return DefaultAudioThumbnailHtmlImgSrc;
                    default:
                        // Reached only when there are no bytes, no URL, and MediaType is outside
                        // the four handled values.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Determines if the file is local or not from the scheme of FileUrl
        /// </summary>
        public bool IsAttachmentStoredLocally
        {
            get
            {
                // The Uri constructor throws ArgumentNullException for null and UriFormatException
                // for an empty or relative string, so a default-constructed attachment throws
                // here; an absolute URI with the file scheme yields true, and an http or https one
                // yields false.
                return new Uri(FileUrl).Scheme == Uri.UriSchemeFile;
            }
        }

        /// <summary>
        /// Passes -1 to the base constructor, then gives each field of this class a neutral value.
        /// </summary>
        public MobileAttachment()
            : base(-1)
        {
            // Document is one of the handled types, so the thumbnail properties of a fresh
            // instance fall back to the general default instead of throwing.
            MediaType = MediaFileTypes.Document;
            // Empty rather than null, so ThumbnailHtmlImgSrc skips the URL branch for a fresh
            // instance.
            FileUrl = string.Empty;
            ThumbnailUrl = string.Empty;
            Width = 0;
            Height = 0;
            Duration = 0;
            FileSize = 0;
            IsAvailable = false;
            // A null Thumbnail sends both thumbnail properties to their fallbacks.
            Thumbnail = null;
        }

        /// <summary>
        /// The base call reads members of attachment before the body runs, so a null attachment
        /// fails there with NullReferenceException.
        /// </summary>
        public MobileAttachment(IAttachment attachment, byte[] thumbnail)
            : base(attachment.AttachedTo, attachment.AttachTargetId, attachment)
        {
            MediaType = attachment.MediaType;
            FileUrl = attachment.FileUrl;
            ThumbnailUrl = attachment.ThumbnailUrl;
            Width = attachment.Width;
            Height = attachment.Height;
            Duration = attachment.Duration;
            FileSize = attachment.FileSize;
            IsAvailable = attachment.IsAvailable;
            // Thumbnail comes from the separate argument and not from attachment, so passing null
            // leaves this instance on the fallback path whatever the source holds.
            Thumbnail = thumbnail;
        }

        public override string ToString()
        {
            // For example, Id 7, MediaType Image and FileUrl "a.jpg" give "[7] Media:Image
            // Path:a.jpg".
            return string.Format("[{0}] Media:{1} Path:{2}", Id, MediaType, FileUrl);
        }
    }
}
