// Stand-in for the app's real back end: a user account of the seed.
namespace MobileBulletServer
{
    /// <summary>
    /// A user who can sign in with e-mail and password; the login API answers with the board link
    /// that carries Hashkey, which is the board participant's MobileBoardParticipant.Hashkey.
    /// </summary>
    public class SeedUser
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Hashkey { get; set; }
    }
}
