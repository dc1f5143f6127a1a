/*
 * Records one login by a board participant: its time, user agent, browser and IP address, for
 * exchange with the mobile client. It implements IUserLogin and reports PendingUserLogin as its
 * pending type. The login time is kept as UTC ticks behind LoginDate. The participant is fetched
 * from GlobalState.DOS by BoardParticipantId on each read.
 */
using System;
using ZenraRix;
using Peltadex.Mobile.Sqlite;
using System.Runtime.Serialization;

namespace MobileBullet
{
  [DataContract(Namespace = "mbws", Name = "MUL")]
  public class MobileUserLogin : MobileBaseData, IUserLogin, IPending.IHasPendingType
  {
    public override string CacheKey { get { return "mul" + Id; } }

    public Type PendingType { get { return typeof(PendingUserLogin); } }
    /// <summary>
    /// True only when this instance is a PendingUserLogin or derives from it.
    /// </summary>
    public bool IsPending { get { return (object)this is PendingUserLogin; } }

    /// <summary>
    /// Looked up on every read; the participant is not held on the login.
    /// </summary>
    public MobileBoardParticipant BoardParticipant { get { return GlobalState.DOS.Get<MobileBoardParticipant>(BoardParticipantId, true); } }
    IBoardParticipant IUserLogin.BoardParticipant { get { return BoardParticipant; } }

    [DataMember(Name = "BPId")] public int BoardParticipantId { get; set; }
    /// <summary>
    /// Stored as UTC ticks; the offset is dropped, so only the instant survives a round trip.
    /// </summary>
    public DateTimeOffset LoginDate { get { return new DateTimeOffset(LoginDateTicks, TimeSpan.Zero); } set { LoginDateTicks = value.UtcTicks; } }
    [DataMember(Name = "Date")] long LoginDateTicks { get; set; }
    [DataMember(Name = "Usr")] public string UserAgent { get; set; }
    [DataMember(Name = "Br")] public string Browser { get; set; }
    [DataMember(Name = "BrV")] public string BrowserVersion { get; set; }
    [DataMember(Name = "IP")] public string IPAddress { get; set; }

		/// <summary>
		/// Chains to the full constructor with participant 0, ZenraRix.Constants.SqlMinTime and
		/// empty strings, so no string field starts null.
		/// </summary>
		public MobileUserLogin() : this(0, ZenraRix.Constants.SqlMinTime, string.Empty, string.Empty, string.Empty, string.Empty) { }

    public MobileUserLogin(int boardParticipantId, DateTimeOffset time, string userAgent, string browser, string browserVersion, string ipAddress)
      : base(-1 /*used for tables not copied to client*/)
    {
      BoardParticipantId = boardParticipantId;
      LoginDate = time;
      UserAgent = userAgent;
      IPAddress = ipAddress;
      Browser = browser;
      BrowserVersion = browserVersion;
    }

    /// <summary>
    /// Copies all six login fields from the source after base(login) has run.
    /// </summary>
    public MobileUserLogin(IUserLogin login) : base(login)
    {
      BoardParticipantId = login.BoardParticipantId;
      LoginDate = login.LoginDate;
      UserAgent = login.UserAgent;
      IPAddress = login.IPAddress;
      Browser = login.Browser;
      BrowserVersion = login.BrowserVersion;
    }

    public override string ToString()
    {
      // LoginDate prints with a zero offset, since it is rebuilt from UTC ticks.
      return string.Format("[{0}] BPid:{1} Date:{2} IP:{3}", Id, BoardParticipantId, LoginDate, IPAddress);
    }
  }
}
