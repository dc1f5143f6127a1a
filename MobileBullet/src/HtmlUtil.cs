/*
 * Builds HTML pages for question threads, single comment replies, private conversations and
 * profile summaries by filling embedded templates with TemplateReplacer.Process, whose callback
 * maps each bracketed field name to a string. Each renderer handles its own fields and passes
 * every other name to ReplaceField, which supplies shared values: scroll offsets, theme colours as
 * hex, inline image data and tinted icons that are kept until the theme colour changes. Nested
 * pieces such as reply rows, attachments, poll options and profile fields are rendered first into
 * the static builders m_HtmlMsgs and m_HtmlAtts or into fresh builders. Their text is then
 * inserted into the outer template. Because those two builders are shared static state, each
 * renderer clears one before filling it and takes its text with ToString before the next renderer
 * reuses it.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Net;
using ZenraRix;
using Peltadex.Mobile;

namespace MobileBullet
{
	/// <summary>Interprets the PC-side HTML-subset message text into simpler HTML usable by standard webkit components.</summary>
	internal static class HtmlUtil
	{
		#region Templating Variables

		// Noise
		private const string NoiseBackgroundImage = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAACkAAAApCAYAAACoYAD2AAAABGdBTUEAALGPC/xhBQAAAAlwSFlzAAAOwgAADsIBFShKgAAAABp0RVh0U29mdHdhcmUAUGFpbnQuTkVUIHYzLjUuMTAw9HKhAAAKQElEQVRYRzXYZ1MUXRAF4GFZNrKBzYAoJsyKZJUkBjBhzhm1KKji/39997n19lZNze4N3eecPn1nIPv06VPv1KlTxfv37zeLxeLImTNniv1+f+zBgwcTt2/fHj9//nwpG35+/fo1mJ6eLnS73TT38uXLzs7OTvPq1auVsbGxkSdPnrQuXrxYtmZmZqbot33j4+Ojly9frqysrNQmJycLxiqVSm51dbXuuxzPnj1rb29vNz98+NAdHR3NFhcXa/Ds7u62qtVqLjt9+nTx7Nmzpbdv33YBmpubK09MTOTdNzc3GwAsLS3VEMjlclmhUBj5/v17fzAYFI6OjqYAMH7r1q3qjRs3quVyOSeePevr6w1Arl27VpmdnS0hBJy179696/pt/u7du/WTk5NpOcXvdDpjcm9sbDSePn3ayigj8KVLl8pAtlqtPPYYuVMEWwBsfv78eXtvb69FyTt37tSpY16yb9++9d2p2ev1xoyLI6YcN2/erBqnWD6fHzl37lyJCGtra/UXL160FxYWxsUjwNTUVEHupL5FV65cqVhEkQsXLpSxpKYLGEltBAARLAH0W0nsSYyHH3OUdPkNEHXevHnTsZc65oiizOJ8/vy5B8P79++7QLEbQvI/evRoIqmFcbPZzNdqtVFKASUBlQHHyDzPIUANvrx3715DMmVFAiGlpJxkvMXvFOJDarbb7bwxQJLfhh/EVApZ89RnDzESWZsxJT/fDT/JI7wmGN+YB8qdh30XhHr2S/j48eOJ+fn5capQAFjNsLy8XENO+UqlUo4ofImgcY0rpngE4GXfgYUDiQRSMqAkoQyGNgL479+/Sd0qKDAY89DW1lZTktevX3ckwh5rKiLhlABWjkajMfrx48eexvAbEODFk1MnIyGHXKqJIGUBzrASXGABBAY0ACk9O1AVIb+VTRDB2YFNgBWULcyzisZARmKWUH7gVYs9+JkngUZEfnMqSkVgkUkJTFKNsSUC2BkoiRI54/hSQszNAyigfVTX+UAAj4hxyvnOCnyMvHI7HYAClECAEoeSyMpBEFc6xix69epVB1tgdRngAkuq9O48K6gzzzprgKMMld1dyFDBOieHMiOqW4Gs1+spthj2y4+schMljj7qAhynSqb7lIdSGAFkEeAMrPQaIYiwwfXr16uC+k0BJRIwDnCJotQsRRWg7AOI4vZZh4AxfcHTx8fHwwJMF2AgQEZaA5TxXRBPlDigMXcJpEyUpRiVvn792hcYMGB0NiDmosGMixudS1VWMnZwcDD48eNHn4fFQUou87zuTGW/dDhj4ayyyaEuqTsFBFNuwZUFCX778uVLj8IUQSCOEkCRVA0xkXIKAMuHFFcttjDnsEYIKPu9I/Cv6j58+DDZIqOKRErl8BTIeahZzGHFS1TAGFBGBxpTMQAAynp+FAMQiX3EQEoe5K0DVg4VRNJR4zcveyjofN4FPGNUixwdmoZSLn7BVNdi6pHlzkOA8g6V7aM8f7KNyvC3Mklqj+YAHhkxrTGmMVgIGHNiq455WOwN32eAuCuBDbyGIbUsAgZzIPgNQCppBqU3H29B5pU+CHg+s4v4KuIOsIZkDcfU/v5+2x7EqB2+pKaTJwHEGHuKKqVEFsXD3msUlkooCWtgSlFllpAyggPLi9bxFF8jpTEkdXnCaUwxieFSYmuM6WiK8yYhUuP4ApTussBi3qCEx6IxYIGROF48eM8+36miAgj4DRgbiAWwclJNpagFDI+zkfzekhDVZIibp7wGSqZmZJsBAA4DpcWGZ5TMd4lZIkpLWWU1F0BUgqLUsU5Cp0d4Xw7k7UUCQP4nAizGzctvj6omnwDIexpGMj4DPN4RffgzOpJSfGWMynxjrapIBjSVAPX4jDccxFgIcWoib4+4qiMWkkDHWZuS84igpHYnM+bmKMLMNruwBojngBGcevZib8y+P3/+TGoWvlMV/nWJgTxhdDaygMrhQjQpN/w45MPbGYbhAQerYFRSVkGorPu8kVDYnEAIOcMwV/L0tjL8UBcw+wFBRFy/qeXlhMrWiAscH1IYYU8p6pqzDrZMM1CMCoJKZJHJOFjDo/ykfNZqMn8aREIKASEhIvxLJfE0k5KH0siG13W/MXFc8c4JNBy+p+ejp4BBfzECzLySmldeTyC2YHylVXZdSTVjgut0SjC770jY77d55aeaCsQLBtXEUD2iWCeuqrpUIRGjAnWYnAo2WOzo0ExK7mMxn0jk4HXksIIxhABkA35zfjqOopnEEBsoHQwo+yAQHU5dv/lW1RCV6+fPn4MEQFebjHLEBwhsJDNnMxBAuajvN9X4jt9+//49CGUQJQIVedZvPqaSWBRFiHoE8XIhBqu42CTZgUH5A3IB4y1HeeM/CsaVR2mBEVyzUE9CgO3zm1WsQ5I1eJEAlLeWavKpFuB++3sdYZWwnjC8yePJdhZKoBQCK7vFAruAxUYQKvAtpQDhZ08K+5HUhNa4KEwVpRVPMolVBRGqUkt8Ing8iwsPdZ2V8T6axQuECSUQTEIBbQKEZwU0L5g5gJDycSp4fPEQD4afY73K8KA9qoOwUgICIEJKzre+W8erTheqZxJaLDjWTG6MYpSkGDaeNO6OJHcskQFG+Z0A9uhWpaSWkwFQzRLHG0GsQQQxfiaGWARiEcAdd+KlfdHuwcJgNBDQjiRK+m2dO98A6inDa4iEckHSOtXxYQkVASZ877luzp6wjXyeMgCLrV/0RDo0PQ0k4heLjNno2Wk8lJIEiGgWalgLsDJqKn8dSm6cSpL7c0K5gfaGr9QEkU9lKOpgV14CAQuoXrAuyW+TYIIL5ImBafx9jY3jyCPQGoB1npIL6IhBTon5DwEKI6G0lAWEDZyxyFOenexXvaimdVFRl/n0zyLHgAmbqYYNYHyoMykCmBLwL4bKZi3QPIesOAhLKIGjxHfgEU8J//9oRHfdDBzlnCzG2EHX24dMeo66gFWKYAo0QMoGVJyDyqpExq2jEkW9qAACqDPV9/Cu2NapjjE+dBkThxisRFknBMDAuiOfTnvliccXL5JcmSlhsURY8RWA1lBVQgpLaI7qlMNeMvuAoC6r6NzDw8Mp+SKWPY4c+cWU13p2sj49cXjNex/JJeAhATFjZIZWbqoiES8KgmDqmAEEY4AB5EUAnJFRcpXQKPHY1JD2ywuoZzRQ+kBl+dcxpOyZQcGhx1C5eNIZBTzQDlQNRU3qAc8/DlzeE5xqymn9379/J1XAOM8BATCQlHGsRQXiEegp5S4+HOKKwQrp7YaHbOJDYKkikEUaSOfzlQC+axjJlMmdMhT0nU+VTCIqUBAYqiHruJMTCHmsRUB1eFsMeVTNRYj03yzdqdvcyQ8wgKFEgJNY2ZXBvMCJ6fCjAsaBVH6/3b2reiMKfwHlLBUrzmdzKuBFg+osFuelP0UyBrYBEErqMIuwE9wcMPEfLkprLEeQPQAKpvwIUEMiygFgvzKLx6fW8LPmU2IPADGMI8ZScFBZztXV1fp/uIolVPidusUAAAAASUVORK5CYII=";

		/// <summary>Gets Html img tag source for the tinted 'Icon Like' image.</summary>
		/// <returns>The image, HTML encoded.</returns>
		private static string IconLikeImageTinted(RGB tint)
		{
			// Rebuild only when no tag is cached yet or the requested tint differs from the one
			// stored with the cached tag. Repeated renders with the same theme red load and tint
			// the image once, and a board whose theme has a different red triggers one rebuild.
			if (m_IconLikeImageTinted == null || !m_IconLikeImageTintColour.Equals(tint))
			{
				// The embedded PNG bytes are decoded and loaded only on this rebuild path, never
				// on a cache hit.
				var image = Peltadex.Mobile.ImageTools.LoadImage(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsIAAA7CARUoSoAAAAAHdElNRQfdChUXCB8TuyhVAAAAGnRFWHRTb2Z0d2FyZQBQYWludC5ORVQgdjMuNS4xMUfzQjcAAAHpSURBVFhH1dfNK0RhFMfxESZspBEai7GQmrKRYiEpG7GSjSwnZWelibDwP8jCghJlISFrGwtlJyZlMxTKwkJekvH6PXXU7d5nQu7x8qvPxnPu/T3NHc/MRP5NMplMAv0YRDtKdOlnosUXeMI++hDVZftQNoJrvOIFO6jTZftQ5t3AuwFdtg9lrg0s6LJ9KHNt4FCX7UPZOO485SKny7ahqBKrnmKvpI7ZhIICdCOrhX7NOmoTCiowA/n//5UNtEAOIFe5SOho+OHmhVjxlPmdI4lmdCKFCcxiHbuQR3cAOTmL9dafCxc04R6ucnGFE9/f8tnG518thqOY14vDcIQGvf3HYbgDx3pxGORRVuvt84chee61WEK+d/5XyQEm74keFGpVMCzGIR+7y7iE62bfIe+ZRq0LhkX5wuE/bsOW0rpgWBzyDVto17pgWLTcgLyyaa1yhwHLDTxgSqvcYcD6EWS1yh0GrDdwoFXuMGC1gUfISdirVe4wYLWBG6RRqlXuMGD5CBZRqVXuMGC5gU3EtcodBuQklF89hzjDd07FZ9xCjl+51yjKtModBsoRg/wO7MIkNrCHU+TgL5ICWZNsYQ1zmMYYhiH3imnN18KFNWiFfJLJNx55TF7yqslaG+pRhSK9/K8nEnkDhQHge0GK1jwAAAAASUVORK5CYII="));
				// Tint the image our theme red
				var tinted = Peltadex.Mobile.ImageTools.TintImage(image, new Colour32(255, tint.R, tint.G, tint.B));
				// Convert the images into html img tags
				m_IconLikeImageTinted = tinted.ToEmbeddedHtml();
				// Store the tint together with the tag, so the next call with an equal colour
				// returns the cached string.
				m_IconLikeImageTintColour = tint;
			}
			// This is the embedded HTML form produced by ToEmbeddedHtml, which ReplaceField
			// returns for [ic-like].
			return m_IconLikeImageTinted;
		}

		/// <summary>Gets Html img tag source for the tinted 'Icon Attachment' image.</summary>
		/// <returns>The image, HTML encoded.</returns>
		private static string IconAttachmentImageTinted(RGB tint)
		{
			// Uses the same cache scheme as the like icon, but with its own pair of fields, so
			// switching between the two icons never forces either one to rebuild.
			if (m_IconAttachmentImageTinted == null || !m_IconAttachmentImageTintColour.Equals(tint))
			{
				// The attachment icon: a 32x32 PNG, tinted below.
				var image = Peltadex.Mobile.ImageTools.LoadImage(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAABGdBTUEAALGPC/xhBQAAAAlwSFlzAAALEAAACxABrSO9dQAAAAd0SU1FB9wMEBYhKwRJ/wsAAAAadEVYdFNvZnR3YXJlAFBhaW50Lk5FVCB2My41LjExR/NCNwAAAyZJREFUeNrtl2tozXEYx8/ZbM0mplxDmJo1ok5MHJxQyCXZkpWUJiRv5NJyXUq5lNubCfFmhUiuzQs1MeWEUF5MLjtyqUmuM5fhHN9H3399+3fO+p//zt751+fF+d2ey+/5Pc9zAoEMfrFYrACEQTXYB9aD8SAv0JUfBHQDc0AU/AYJwX7XgxDoEuG5YAdocwl20wIWgGAmhWeBXWJ1K6gFETAETAdnQDvnP4IpmXR7tVjYDCYkWRcEq8F3rnsCembC8jVy6Aswzu4YZKdYvx38AXGwtjPCjSXgK4W/A1PBRHAePAfXQZUJln29wUPuuWMe9CM8yED6wYO+gGlgeZIgNGsPgRxRvEYCcqgfy2eB9zzkM6gAixl8CXolSgH2+ycolzOWcvwTGJWu8MngDQ/4BpaBmVTEEV5uFoOx4C3HzzlxYXcv1zYiHQVGg9fc/IsBGBEhbYyLoOw5zbl7oLspAS5w7LGNeRVeAp5xo73nzaBMFDLhK1zC+zAYbf4yn2yYMWNjB70KLwL3xfLd9EazpNl1rmgv5GuIMxCrqFBUklWJF+G26TY3xZnhRoJHMrZT370VHVBHwbbmKhgALsnr2OvV+k0iqI7euCuWW7XLlfUWfMe4PkHlhzMW4sSuo8CrAvPAK3ASDAM3RaEjWmJZkPaIcEs4xeCojFly6pduuh0M+oMr4sKzIN9VE7ZKwWlinOyXq7A4GuS3wTglVtidFrrWzGbCsfmXrPs1DFrnyRX5EZ4PTojlDRaYSdZVMiZa+Dw3ijeeppXxXAF1QCy34BuYYm0eM+AYsEoqpOWJMj/Cs10ubPLiQqxZJAXJGo+I32q3Uu7UXFjaUS/HPfNZYGzPBzDXV/9nJVIqmbkw5GHPDBYXpzxX+m4+sXGLJJqFHtaHROF29gXBznQ7TrJp1CyXojyXSsGxeNmgNcGvAjEeeDiVGym8mO/bsXxbsl7QjwIPeGh9qgMto8m6f8WlI2+lq0AtD7WeL5xkvi+4IcKPZ0y4dD6t0mpPYqHJYWPSKJXNUnSPTP/NymIZdlKpZbVb4Jp0M8ZF0MvZhdBvCPz/fH5/AQCunYYFEiVcAAAAAElFTkSuQmCC"));
				// Tint the image our theme red
				var tinted = Peltadex.Mobile.ImageTools.TintImage(image, new Colour32(255, tint.R, tint.G, tint.B));
				// Convert the images into html img tags
				m_IconAttachmentImageTinted = tinted.ToEmbeddedHtml();
				// Record the colour this tag was built with, for the equality check above.
				m_IconAttachmentImageTintColour = tint;
			}
			// Returned for [ic-attachment] in every template that uses it.
			return m_IconAttachmentImageTinted;
		}

		/// <summary>Callback to replace a html field with a value.</summary>
		/// <param name="fieldName">The html field name.</param>
		/// <returns>The value it should be replaced with.</returns>
		private static string ReplaceField(string fieldName, Vector2 scrollPosition)
		{
			// The theme is read before the switch on every call, so colours follow the current
			// board. Every field lookup, even one that needs no colour, also requires
			// GlobalState.DOS.CurrentBoard to be set.
			var theme = GlobalState.DOS.CurrentBoard.Theme;
			// Field names arrive with their brackets. A name that no case matches is returned
			// unchanged, so the template keeps that placeholder text as written.
			switch (fieldName)
			{
				case "[background]": return NoiseBackgroundImage;
				// Invariant culture keeps the decimal point as '.', so an offset of 12.5 is
				// emitted as "12.5" even on devices whose locale writes "12,5".
				case "[scroll-X]": return scrollPosition.x.ToString(CultureInfo.InvariantCulture);
				case "[scroll-Y]": return scrollPosition.y.ToString(CultureInfo.InvariantCulture);
				// This host is also assigned in RenderAttachments to attachment URLs that have no
				// host, so page links and attachment links go to the same place.
				case "[app-command-host]": return "com.syvedor.appcommand";
				case "[poll-option-id-attr]": return "polloptionid";
				// Inline data URIs need no network request when the page loads.
				case "[loading-pic]": return "data:image/gif;base64,/9j/4AAQSkZJRgABAQEAYABgAAD/4QCMRXhpZgAATU0AKgAAAAgABwEaAAUAAAABAAAAYgEbAAUAAAABAAAAagEoAAMAAAABAAIAAAExAAIAAAASAAAAclEQAAEAAAABAQAAAFERAAQAAAABAAAAAFESAAQAAAABAAAAAAAAAAAAAABgAAAAAQAAAGAAAAABUGFpbnQuTkVUIHYzLjUuMTAA/9sAQwACAQECAQECAgICAgICAgMFAwMDAwMGBAQDBQcGBwcHBgcHCAkLCQgICggHBwoNCgoLDAwMDAcJDg8NDA4LDAwM/9sAQwECAgIDAwMGAwMGDAgHCAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwM/8AAEQgANgA2AwEiAAIRAQMRAf/EAB8AAAEFAQEBAQEBAAAAAAAAAAABAgMEBQYHCAkKC//EALUQAAIBAwMCBAMFBQQEAAABfQECAwAEEQUSITFBBhNRYQcicRQygZGhCCNCscEVUtHwJDNicoIJChYXGBkaJSYnKCkqNDU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6g4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfIycrS09TV1tfY2drh4uPk5ebn6Onq8fLz9PX29/j5+v/EAB8BAAMBAQEBAQEBAQEAAAAAAAABAgMEBQYHCAkKC//EALURAAIBAgQEAwQHBQQEAAECdwABAgMRBAUhMQYSQVEHYXETIjKBCBRCkaGxwQkjM1LwFWJy0QoWJDThJfEXGBkaJicoKSo1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2d3h5eoKDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uLj5OXm5+jp6vLz9PX29/j5+v/aAAwDAQACEQMRAD8A+PrLR8gcVrWmiZxxWppuj5A4rr/h74I/4SbxTp9hwpvJ0hUkcZZgo/U0AfQn/BPX/gkH4g/bN0qTxHq+pSeE/BkbmOG7+zedcai4OGWFCQAo5Bc5GeADg4+v9S/4N1/hlLpgS08Z+MobsL/rZRbyoT67QinH419z/CT4daf8I/hloXhrS4khsNEsorSJVGMhVALH3JyT7k10VAH4Dft7/wDBMrxZ+w7rkE95JHrfhXUZDHZavAhVS3Xy5VP3HxzjJBGcE4OPme70bAPFf0Z/t7fC/T/i7+x/4/0jUY0eNNInvoWIGYpoFM0bA9vmQD6EjvX8/eoaHsZgV5FAHnV5pGG6UV1N9pGH6UUAdVpWlbgOK6zwpHJomr2l7D8strKkyH0KkEfyqro2nA446V6T8Ffg5q/xm8f6X4a0O2+0alqkoijH8KD+J2PZVGST7UAftR+zJ8fdJ/aN+EOleItMuInllhVL2AN89rOBh0I6gZyR6jFeg14J+yB+wN4d/ZT05bmG/wBS1LxBcRhbu5+0PFAT3VY1IBXP97Jr3mWITRshLAMMHaxB/Mc0AfL/APwVM/ap0v4L/s/6v4Xt7qOXxT4utXsYLZDl4IHG2WZ8fdG0kDOMk8dDX42ajo+ckjrX6wftnf8ABKe0+JQ1XxV4Q1TUj4ikDXEllqFw1yl4QM7UkYllb0ySO3FfmX4m8Nz6PqFxaXUMlvc2ztFLG4w0bA4II7EGgDzLUdKxJ0orodT07EnSigDZ0S3HHFfod/wRP+FMV3r/AIr8YTxKz2EUem2rEfdZ8vIR74VR+NfnxoR+7X61/wDBH3Q1039k5rsIFfUdXuJCf7wUIg/kaAPqqiiigAr8p/8Agrn8HLf4e/tKNqtnCkNr4ptFviqrgCYEpIfqSAfxr9WK+Dv+C3mjxnw/4Ev8DzRPdW+e5Xajf0oA/NDVrYeb070VY1bHndaKAItEnIxX7Q/8EyLCOw/Yr8HmNQDOk8r+7GZ6KKAPfKKKKACvh7/guBGF+FHgmXuuqzL+cP8A9aiigD8v9WnzLjnrRRRQB//Z";
				case "[paperclip-pic]":	return "data:image/jpg;base64,/9j/4AAQSkZJRgABAQEAYABgAAD/4QCMRXhpZgAATU0AKgAAAAgABwEaAAUAAAABAAAAYgEbAAUAAAABAAAAagEoAAMAAAABAAIAAAExAAIAAAASAAAAclEQAAEAAAABAQAAAFERAAQAAAABAAAAAFESAAQAAAABAAAAAAAAAAAAAABgAAAAAQAAAGAAAAABUGFpbnQuTkVUIHYzLjUuMTAA/9sAQwACAQECAQECAgICAgICAgMFAwMDAwMGBAQDBQcGBwcHBgcHCAkLCQgICggHBwoNCgoLDAwMDAcJDg8NDA4LDAwM/9sAQwECAgIDAwMGAwMGDAgHCAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwMDAwM/8AAEQgAMAAwAwEiAAIRAQMRAf/EAB8AAAEFAQEBAQEBAAAAAAAAAAABAgMEBQYHCAkKC//EALUQAAIBAwMCBAMFBQQEAAABfQECAwAEEQUSITFBBhNRYQcicRQygZGhCCNCscEVUtHwJDNicoIJChYXGBkaJSYnKCkqNDU2Nzg5OkNERUZHSElKU1RVVldYWVpjZGVmZ2hpanN0dXZ3eHl6g4SFhoeIiYqSk5SVlpeYmZqio6Slpqeoqaqys7S1tre4ubrCw8TFxsfIycrS09TV1tfY2drh4uPk5ebn6Onq8fLz9PX29/j5+v/EAB8BAAMBAQEBAQEBAQEAAAAAAAABAgMEBQYHCAkKC//EALURAAIBAgQEAwQHBQQEAAECdwABAgMRBAUhMQYSQVEHYXETIjKBCBRCkaGxwQkjM1LwFWJy0QoWJDThJfEXGBkaJicoKSo1Njc4OTpDREVGR0hJSlNUVVZXWFlaY2RlZmdoaWpzdHV2d3h5eoKDhIWGh4iJipKTlJWWl5iZmqKjpKWmp6ipqrKztLW2t7i5usLDxMXGx8jJytLT1NXW19jZ2uLj5OXm5+jp6vLz9PX29/j5+v/aAAwDAQACEQMRAD8A/fyiiigArE8K/Evw5461XVrHQ/EGiaxfaDP9m1O3sb6K4l06X5h5cyoxMbfK3ysAflPoa+QP27f28tW8S+MLr4OfB26mm8SSyfY9f1+yBk/scsdptLYjO67OcMw/1WcDMn3PnT4Y3mrfC/V3+G/wPuza+JdUZLHxB4msUSZlZWY/ZLV2DIzBmYyXByA3CHhpGAP1lor4E8AftRfFD9hL4qjQfjJq2qeL/Bt/tM2pXESS3mjFulyjxqDPb9nXBZMZXJVkP3rp+oQatYQXVrNHcW1zGssMsbBklRhlWUjgggggigCavhf9v7/goJq3iLxpcfBb4MXE1x4ouJPsWv6/ZfP/AGMWO02lsR967OcMwz5OcD95/q/pH9uX4wXnwG/ZH8e+KtNl+z6pp2lvHYTYB8i5mZYIXweu2SRGx3xXxF+yb+yZqFn/AME3PG3ibwjHdf8ACda1E9rYXkLFrtLZZYxePEw+bz5ENyu4fNwNpyxyAeaaLZN8PZ1+Evwn3X3jC+JsvEXiKyfzP7PLcS2VpKPvTH5hNOD8o3IpzuetLwL4z1Xwj4ktfh38B9Qt4dVtMxa34xtooZ03IPnt7NpQ0Yt48Ey3BHzlCFIjUs3n/gLUfET+AY/hb4F8LXGhan4geW217XWlBmlseP8ARoDx5COoZpnJyVGMhdxOr4G8L3Xxq1WP4PfCCP7Vo13i28ReIbYGNNaVSC8EL4+SwQgbn4M5UcBNqsAezfFL9oXxV/wUJ+JXhX4d+EbXT9c0nwzCsereI0t9i6/fCER3EsJwPKsg+5s4/eEKQMKu79Fvhh4LX4b/AA08O+HUmNwug6ZbacspH+sEMSx7vx25rif2Uv2U/D/7Knw8h0nSYo5tQlRTfXxTDXDAdB/dQdh+J5r1KgDwj/gpl4B1H4mfsPeOtJ0q3ku7wx2d4IkXczpb3tvcSYHfEcTn8K+Pf2S/+CvHhX9lD9nbR/AfiLwH8Q9S1zQ5L3bNpcNlJa3Ky3U06fNLcxupxIFI2HGMjIOK/TmuZvPgt4N1G8a4uPCXhme4Y7mlk0uBnY+pJXNAH5i/Fb9o34qf8FP9cXwb4C+F7fD/AMK6pIDrN5vDalq8XeOedFVIrcnBZMtv2AFsEofv/wDY1/Y70H9kH4cR6Zp6x3OsXaIdRvguPOYdEQHpGuTjuep7AesaTo1noNmtvY2ltZW6nIigiWNB+CgCrNABRRRQB//Z";
				// Both icons are tinted with the theme's Red and cached per tint by their helper
				// methods.
				case "[ic-attachment]": return IconAttachmentImageTinted(theme.Red);
				case "[ic-like]": return IconLikeImageTinted(theme.Red);
				// Each theme colour is emitted through RGB.ToHex, for use in the templates'
				// styles.
				case "[theme-black]": RGB black = theme.Black; return black.ToHex();
				case "[theme-white]": RGB white = theme.White; return white.ToHex();
				case "[theme-dark-grey]": RGB darkGrey = theme.DarkGrey; return darkGrey.ToHex();
				case "[theme-nav-grey]": RGB navGrey = theme.NavGrey; return navGrey.ToHex();
				case "[theme-light-grey]": RGB lightGrey = theme.LightGrey; return lightGrey.ToHex();
				case "[theme-red]": RGB red = theme.Red; return red.ToHex();
				case "[theme-green]": RGB green = theme.Green; return green.ToHex();
				case "[theme-light-yellow]": RGB lightYellow = theme.LightYellow; return lightYellow.ToHex();
				// With the usual a + (b − a)·t meaning of Lerp, this moves the red 20% of the way
				// toward the theme black. For example, a channel of 200 blending toward 0 gives
				// 160.
				case "[theme-red-darkened]": var darkRed = RGB.Lerp(theme.Red, theme.Black, 0.2f); return darkRed.ToHex();
				// Unknown names fall through unchanged; see the note on the switch above.
				default: return fieldName;
			}
		}

		#endregion Templating Variables

		#region Question Rendering
		
		/// <summary>Renders the specified question into the specified string builder, as HTML source.</summary>
		internal static void RenderQuestion(StringBuilder html, IQuestionHeaderRow question, IEnumerable<ICommentReplyRow> rows, int? targetMessageId, bool scrollToTarget, List<int> selectedPollOptionIds, Vector2 scrollPosition)
		{
			// Deal with whiteboards, show a single reply featuring the whiteboard attachment
			var whiteboardReplyHtml = question.AnswerOnPcText;
			// When AnswerOnPcText is set, the comment rows are ignored and this text is used
			// directly as the replies HTML.
			if (whiteboardReplyHtml != null)
			{
				// The target id is passed as null here, so [message-target-id] always becomes
				// "null" for these questions.
				RenderQuestion(html, question, whiteboardReplyHtml, null, scrollToTarget, selectedPollOptionIds, scrollPosition);
				return;
			}

			// Generate the html for the comments
			m_HtmlMsgs.Clear();
			// Rows are appended in enumeration order. A row that throws is rolled back inside
			// RenderCommentReplyRow, so the rows before and after it still render.
			foreach (var row in rows)
				RenderCommentReplyRow(m_HtmlMsgs, row, question.AnswerTypeId);

			// Render the question and the replies
			RenderQuestion(html, question, m_HtmlMsgs.ToString(), targetMessageId, scrollToTarget, selectedPollOptionIds, scrollPosition);
		}

		/// <summary>Renders the specified question replies into the specified string builder, as HTML source.</summary>
		private static void RenderQuestion(StringBuilder html, IQuestionHeaderRow question, string repliesHtml, int? targetMessageId, bool scrollToTarget, List<int> selectedPollOptionIds, Vector2 scrollPosition)
		{
			// repliesHtml is already a string taken from m_HtmlMsgs, so the later reuse of
			// m_HtmlAtts for [attachments] cannot alter it.
			TemplateReplacer.Process(EmbeddedAssets.Question, fieldName =>
			{
				switch (fieldName)
				{
					// Emits the id only when both scrolling is requested and a target exists. For
					// example, target 42 with scrollToTarget true gives "42"; any other
					// combination gives the literal token null.
					case "[message-target-id]": return (scrollToTarget && targetMessageId.HasValue ? targetMessageId.Value.ToString(CultureInfo.InvariantCulture) : "null");
					case "[section-title]": return question.SectionTitle;
					case "[section-body]": return question.SectionBody;
					case "[question-title]": return question.QuestionTitle;
					case "[question-body]": return question.QuestionBody;
					case "[question-replies]": return repliesHtml;
					// Rendered into a fresh builder. For question types that are not polls, this
					// yields an empty string.
					case "[poll-body]": return RenderPoll(new StringBuilder(), question, selectedPollOptionIds).ToString();
					// RenderAttachments clears m_HtmlAtts first, so attachments left from a
					// previous render never appear here.
					case "[attachments]": return RenderAttachments(m_HtmlAtts, question.Attachments).ToString();
					default: return ReplaceField(fieldName, scrollPosition);
				}
			}, html);
		}

		/// <summary>Renders the question reply row, as HTML source, into the specified string builder.</summary>
		private static void RenderCommentReplyRow(StringBuilder html, ICommentReplyRow row, AnswerTypes questionAnswerType)
		{
			// The builder length is remembered so a failure can cut off exactly this row's partial
			// output.
			int initialLength = html.Length;
			try
			{
				// Fix the img tags that have style attribute present but no width attribute
				// This fixes where image content gets clipped on small devices.
				var body = row.Body.Replace("<img style=\"\"", "<img style=\"max-width: 100%\"");
			    string templateSource;
			    // Questions of type IndividualWhiteboard use the image row template; every other
			    // answer type uses the standard reply row.
			    switch (questionAnswerType)
			    {
			        case AnswerTypes.IndividualWhiteboard:
			        {
			            templateSource = EmbeddedAssets.QuestionReplyImageRow;
			            break;
			        }
			        default:
			        {
			            templateSource = EmbeddedAssets.QuestionReplyRow;
			            break;
			        }
			    }

			    TemplateReplacer.Process(templateSource, fieldName =>
				{
					switch (fieldName)
					{
						// Each flag on the row selects a style class name, or an empty string when
						// the flag is off.
						case "[message-side]": return (row.IsReply ? "messageReply" : "questionReply");
						case "[message-border]": return (row.NewSinceLastViewed ? "highlightBorder" : string.Empty);
						case "[message-highlight]": return (row.Highlighted ? "highlightBody" : string.Empty);
						case "[message-id]": return row.Id.ToString(CultureInfo.InvariantCulture);
						case "[message-link]": return row.DefaultActionLink;
						// The official style is applied only when the row is not highlighted, so
						// highlight styling takes precedence over it.
						case "[author-role]": return (row.NonRespondentPost && !row.Highlighted ? "officialPost" : string.Empty);
						// Only the author name is HTML-encoded. The body, link, date and image
						// source are inserted as given.
						case "[author-name]": return WebUtility.HtmlEncode(row.AuthorDisplayName);
						case "[date]": return row.LastEditedOnDateString;
						case "[profile-pic]": return row.ProfilePicHtmlImgSrc;
						case "[message-body]": return body;
						// Lists the poll options that were chosen in this message, looked up by
						// its id.
						case "[poll-response]": return RenderPollResponse(new StringBuilder(), row.Id).ToString();
						// A count of zero gives the "invisible" class, which hides the attachment
						// block.
						case "[attachments]": return (row.AttachmentCount == 0 ? "invisible" : "attachments");
						case "[action]": return row.DefaultActionLabel;
						// The count is formatted in the current culture because it is shown to the
						// user, while ids use invariant culture.
						case "[attachments-num]": return row.AttachmentCount.ToString(CultureInfo.CurrentCulture);
						case "[attachment-link]": return row.FirstAttachmentFileUrl;
						// Reply rows have no scroll position of their own, so an empty vector is
						// used for the shared fields.
						default: return ReplaceField(fieldName, Vector2.Empty);
					}
				}, html);
			}
			catch (Exception e)
			{
				// The message id is logged so the failing row can be identified.
				Log.Exception(null, ("failed to render comment reply row (message id: {0})".Fmt(row.Id)), e);
				// Truncating back to the saved length removes this row's partial HTML while
				// keeping every earlier row in the builder.
				html.Length = initialLength;
			}
		}

		#endregion Question Rendering

		#region Comment Reply

		/// <summary>Renders the specified comment reply into the specified string builder, as HTML source.</summary>
		internal static StringBuilder RenderCommentReply(StringBuilder html, ICommentReply row, Vector2 scrollPosition)
		{
			// Fills the comment reply template in a single pass and returns the same builder,
			// which lets callers chain the call.
			TemplateReplacer.Process(EmbeddedAssets.CommentReply, fieldname =>
			{
				switch (fieldname)
				{
					case "[profile-pic]": return row.ProfilePicHtmlImgSrc;
					case "[author-name]": return WebUtility.HtmlEncode(row.AuthorDisplayName);
					case "[responded]":	return Localized.Responded;
					case "[date]": return row.LastEditedOnDateString;
					case "[report-offensive-link]": return row.ReportOffensiveLink;
					case "[report-offensive-label]": return row.ReportOffensiveLabel;
					case "[view-profile-link]": return row.ViewProfileLink;
					// The body is inserted raw, unlike the author name, which is encoded.
					case "[text-content]": return row.Body;
					case "[message-id]": return row.Id.ToString(CultureInfo.InvariantCulture);
					case "[poll-response]": return RenderPollResponse(new StringBuilder(), row.Id).ToString();
					// Shares m_HtmlAtts with the question renderer; RenderAttachments clears it
					// before writing.
					case "[attachments]": return RenderAttachments(m_HtmlAtts, row.Attachments).ToString();
					default: return ReplaceField(fieldname, scrollPosition);
				}
			}, html);
			return html;
		}

		#endregion Comment Reply

		#region Private Mobile Conversation

		/// <summary>
		/// Renders every message into m_HtmlMsgs first, then places that text into the conversation
		/// template.
		/// </summary>
		internal static void RenderConversation(StringBuilder html, IConversationHeaderRow header, IEnumerable<IConversationRow> rows, Vector2 scrollPosition)
		{
			// Clearing is required because the question and profile renderers also write into this
			// shared builder.
			m_HtmlMsgs.Clear();
			foreach (var row in rows)
				RenderPrivateMessage(m_HtmlMsgs, row);

			TemplateReplacer.Process(EmbeddedAssets.Conversation, fieldName =>
			{
				switch (fieldName)
				{
					case "[profile-summary-link]": return header.DefaultActionLink;
					case "[profile-pic]": return header.ProfilePicHtmlImgSrc;
					case "[author-name]": return WebUtility.HtmlEncode(header.AuthorDisplayName);
					// Taken as a string here, after all message rows have been appended.
					case "[private-messages]": return m_HtmlMsgs.ToString();
					default: return ReplaceField(fieldName, scrollPosition);
				}
			}, html);
		}

		private static void RenderPrivateMessage(StringBuilder html, IConversationRow pm)
		{
			// The current participant id is read once per message and compared with each message
			// author to decide which side the message sits on.
			var pid = GlobalState.DOS.CurrentParticipant.Id;
			TemplateReplacer.Process(EmbeddedAssets.ConversationRow, fieldName =>
			{
				switch (fieldName)
				{
					// A message written by the current participant gets "thisAuthor"; all others
					// get "otherAuthor".
					case "[float-side]": return (pm.AuthorId == pid ? "thisAuthor" : "otherAuthor");
					case "[author-name]": return WebUtility.HtmlEncode(pm.AuthorDisplayName);
					case "[date]": return pm.DateString;
					case "[conversation-body]": return pm.Body;
					case "[profile-pic]": return pm.ProfilePicHtmlImgSrc;
					case "[message-id]": return pm.Id.ToString(CultureInfo.InvariantCulture);
					default: return ReplaceField(fieldName, Vector2.Empty);
				}
			}, html);
		}

		#endregion Private Message

		#region Shared Rendering

		/// <summary>Renders the specified attachments as HTML using the specified string builder.</summary>
		private static StringBuilder RenderAttachments(StringBuilder html, IEnumerable<MobileAttachment> atts)
		{
			// The builder is cleared on entry, so the result holds only the attachments passed in
			// this call.
			html.Clear();

			foreach (var att in atts)
			{
				// The UriBuilder is declared outside the try block so that the template callback
				// below can use it after a successful parse.
				UriBuilder uri;
				var attachment = att;
				try
				{
					// The scheme is always forced to http. A URL with no host is pointed at the
					// app-command host, the same value ReplaceField returns for
					// [app-command-host].
					uri = new UriBuilder(attachment.FileUrl) { Scheme = "http" };
					if (string.IsNullOrEmpty(uri.Host))
						uri.Host = "com.syvedor.appcommand";
				}
				catch (Exception e)
				{
					// An attachment whose URL cannot be parsed is logged and skipped, and the rest
					// still render.
					Log.Exception(null, "Invalid attachment url '{0}' ignored".Fmt(attachment.FileUrl), e);
					continue;
				}

				TemplateReplacer.Process(EmbeddedAssets.Attachments, fieldname =>
				{
					switch (fieldname)
					{
						// Appends the media type and storage flag as query parameters, producing a
						// link of the form "<url>?atttype=<media type>&islocal=True" or
						// "...&islocal=False".
						case "[attachment-link]": return "{0}?{1}={2}&{3}={4}".Fmt(uri, "atttype", attachment.MediaType, "islocal", attachment.IsAttachmentStoredLocally ? bool.TrueString : bool.FalseString);
						case "[attachment-id]": return attachment.Id.ToString(CultureInfo.InvariantCulture);
						// Whiteboard attachments insert their file URL directly; every other media
						// type uses its thumbnail image source.
						case "[attachment]": return attachment.MediaType != MediaFileTypes.Whiteboard ? attachment.ThumbnailHtmlImgSrc : attachment.FileUrl;
					default: return ReplaceField(fieldname, Vector2.Empty);
					}
				}, html);
			}

			return html;
		}

		/// <summary>
		/// Renders a question's poll into the given builder. It returns an empty builder for
		/// question types that are not polls, or when no option HTML was produced.
		/// </summary>
		private static StringBuilder RenderPoll(StringBuilder html, IQuestionHeaderRow question, List<int> selectedPollOptionIds)
		{
			html.Clear();

			// Polls cant be part of non-poll question types
			if (question.AnswerTypeId != AnswerTypes.MultiAnswerPoll && question.AnswerTypeId != AnswerTypes.SingleAnswerPoll)
				return html;

			// Get the options or stats depending on whether the poll results are to be displayed
			var pollOptionsHtml = new StringBuilder();
			// Results are shown unless the viewer is a respondent and the question is still
			// unanswered. Only that case gets the selectable options.
			var displayResults = question.IsAnswered || (GlobalState.DOS.CurrentParticipant.ProjectRoleId != RoleTypes.Respondent);
			// Results mode lists each option with its response percentage and count; the other
			// mode lists selectable inputs.
			if (displayResults)
			{
				// If the stats are null, no rows are produced, the option text stays empty, and
				// the poll wrapper below is skipped.
				var stats = question.PollResponseStats;
				if (stats != null)
				{
					foreach (var po in stats.Responses)
					{
						TemplateReplacer.Process(EmbeddedAssets.PollOptionAnswered, fieldName =>
						{
							switch (fieldName)
							{
								case "[poll-option-text]": return WebUtility.HtmlEncode(po.PollOption.Text);
								// "N1" gives one decimal place, so 33.333 becomes "33.3".
								case "[poll-response-percentage]": return po.ResponsePercentage.ToString("N1", CultureInfo.InvariantCulture);
								case "[poll-response-count]": return po.ResponseCount.ToString(CultureInfo.InvariantCulture);
								default: return ReplaceField(fieldName, Vector2.Empty);
							}
						}, pollOptionsHtml);
					}
				}
			}
			else
			{
				// Input mode renders every option of the question, whether or not it is already
				// selected.
				foreach (var po in question.PollOptions)
				{
					TemplateReplacer.Process(EmbeddedAssets.PollOption, fieldName =>
					{
						switch (fieldName)
						{
							case "[poll-input-type]":
								// Multi-answer polls get checkboxes; single-answer polls get radio
								// inputs.
								return (question.AnswerTypeId == AnswerTypes.MultiAnswerPoll ? "checkbox" : "radio");
							case "[poll-option-id]":
								return po.Id.ToString(CultureInfo.InvariantCulture);
							case "[poll-option-text]":
								return WebUtility.HtmlEncode(po.Text);
							case "[poll-option-selected]":
								// selectedPollOptionIds is read only in this branch, and it must
								// be non-null whenever input mode is reached.
								return (selectedPollOptionIds.Contains(po.Id) ? "checked" : string.Empty);
							default: return ReplaceField(fieldName, Vector2.Empty);
						}
					}, pollOptionsHtml);
				}
			}

			// The wrapper template is applied only when at least one option row produced text;
			// otherwise the returned builder stays empty.
			var pollOptionsHtmlString = pollOptionsHtml.ToString();
			if (!pollOptionsHtmlString.IsNullOrEmpty())
				TemplateReplacer.Process(EmbeddedAssets.Poll, fieldName =>
				{
					switch (fieldName)
					{
						case "[poll-title-row]":
							// The localized header row and a border of 1 appear only in results
							// mode; input mode gets no header and a border of 0.
							return (displayResults ? ("<tr><th>" + Localized.Option + "</th><th>" + Localized.Responses + "</th></tr>") : String.Empty);
						case "[poll-border]":
							return (displayResults ? "1" : "0");
						case "[poll-options]":
							return pollOptionsHtmlString;
						default: return ReplaceField(fieldName, Vector2.Empty);
					}
				}, html);

			return html;
		}

		/// <summary>Renders the poll response for the source target of response.</summary>
		private static StringBuilder RenderPollResponse(StringBuilder html, int messageId)
		{
			// Responses are matched to the message by AttachTargetId and ordered by option
			// Position, so they appear in the poll's own order rather than the order they were
			// stored.
			var rows = from x in GlobalState.DOS.GetWhere<MobilePollOptionResponse>(x => x.AttachTargetId == messageId, true, false)
					   orderby x.PollOption.Position
					   select x;

			// The rows go into a separate builder because the caller's builder receives the
			// wrapper that contains them.
			var respHtml = new StringBuilder();
			foreach (var por in rows)
				TemplateReplacer.Process(EmbeddedAssets.PollOptionResponseRow, fieldName =>
				{
					switch (fieldName)
					{
						case "[poll-option-text]": return WebUtility.HtmlEncode(por.PollOption.Text);
						default: return ReplaceField(fieldName, Vector2.Empty);
					}
				}, respHtml);

			// The wrapper is rendered even when there are no responses; [poll-responses] is then
			// empty.
			TemplateReplacer.Process(EmbeddedAssets.PollOptionResponse, fieldName =>
			{
				switch (fieldName)
				{
					case "[poll-responses]": return respHtml.ToString();
					default: return ReplaceField(fieldName, Vector2.Empty);
				}
			}, html);
			// Callers pass a new builder, so the returned text is only this message's response
			// block.
			return html;
		}

		#endregion Shared Rendering

		#region HTML Stuff (Remove when all converted to pure HTML)

		/// <summary>Converts plain text to simple html (treat all as plain text just put html breaks for the platform's line endings)</summary>
		internal static string PlainTextToSimpleHtml(string text)
		{
			// Only the platform's own newline sequence becomes a break tag. The text is not
			// HTML-encoded, so any markup already in it passes through.
			text = text.Replace(Environment.NewLine, "<br/>");
			return text;
		}

		/// <summary>Converts simple html to plain text (converts the simple break tags we support, the rest will be encoded entities, and the PC's HTML Cleaner will return the source <img> tags too...</summary>
		internal static string SimpleHtmlToPlainText(string text)
		{
			// hack: would be faster and simpler to do this without re's, but we're using this with PM to move a line of text into box before replying and reliability/accuracy are more important
			text = Regex.Replace(text, @"<\s*br\s*/*\s*>", Environment.NewLine);
			// By this point every lower-case break tag, with any spacing and any number of slashes
			// (such as <br>, < br / > or <br//>), has become a newline. Other tags, and "<BR>"
			// because the match is case-sensitive, are left as they are.
			return text;
		}

		#endregion

		#region Profile Summary
		
		/// <summary>
		/// Each profile field is rendered through the field template into m_HtmlMsgs, and that text
		/// is then placed in the summary template.
		/// </summary>
		internal static StringBuilder RenderProfileSummary(StringBuilder html, IProfileSummaryHeaderRow header, IEnumerable<IProfileSummaryRow> rows, Vector2 scrollPosition)
		{
			// Render the profile fields
			m_HtmlMsgs.Clear();
			foreach (var psr in rows)
				TemplateReplacer.Process(EmbeddedAssets.ProfileField, fieldName =>
				{
					switch (fieldName)
					{
						case ("[profile-field]"):
							// The field HTML is inserted as supplied, without encoding.
							return psr.Html;
						default:
							return ReplaceField(fieldName, scrollPosition);
					}
				}, m_HtmlMsgs);
			
			TemplateReplacer.Process(EmbeddedAssets.ProfileSummary, fieldname =>
			{
				switch (fieldname)
				{
					case "[profile-title]": return header.ProfileTitle;
					case "[profile-pic]": return header.ProfilePicUrl;
					case "[profile-fields]": return m_HtmlMsgs.ToString();
					case "[post-count]": return header.PostCountText;
					case "[last-seen]": return header.LastSeenText;
					// When ShowPMButton is false, the "invisible" class hides the private message
					// button.
					case "[show-pm-button]": return (header.ShowPMButton ? string.Empty : "invisible");
					case "[compose-pm-link]": return header.ComposePMLink;
					case "[pm-label]": return header.LabelPMButton;
					default: return ReplaceField(fieldname, scrollPosition);
				}
			}, html);
			// The same builder that was passed in is returned, for chaining.
			return html;
		}

		#endregion Profile Summary

		#region Static Cache

		public static readonly Cache<int, string> ProfilePicCache = new Cache<int, string>();
		/// <summary>
		/// Shared by the question, conversation and profile renderers. Each one clears it before
		/// appending and reads it with ToString before another render starts.
		/// </summary>
		private static readonly StringBuilder m_HtmlMsgs = new StringBuilder();
		/// <summary>
		/// Written only by RenderAttachments, which clears it on every call, for both question and
		/// comment reply pages.
		/// </summary>
		private static readonly StringBuilder m_HtmlAtts = new StringBuilder();
		/// <summary>
		/// Null means the icon has not been built yet; the value is filled on the first request and
		/// paired with the tint field below.
		/// </summary>
		private static string m_IconLikeImageTinted = null;
		/// <summary>
		/// The null check on the tag runs before this colour is compared, so its default value
		/// cannot cause a false cache hit on first use.
		/// </summary>
		private static RGB m_IconLikeImageTintColour = new RGB();
		private static string m_IconAttachmentImageTinted = null;
		private static RGB m_IconAttachmentImageTintColour = new RGB();

		#endregion Static Cache
	}
}
