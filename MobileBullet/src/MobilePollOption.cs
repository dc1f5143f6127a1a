using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZenraRix;

namespace MobileBullet
{
    /// <summary>
    /// Short contract and member names keep the web service payload small. Renaming any DataMember
    /// or DataContract name breaks the exchange with the service.
    /// </summary>
    [DataContract( Name = "MPO", Namespace = "mbws" )]
    public class MobilePollOption : MobileBaseData, IPollOption
    {
        public override string CacheKey
        {
            // The prefix keeps cache keys unique across entity types that can share the same
            // numeric Id, so "mpo5" never collides with "mpfo5".
            get { return ( "mpo" + Id ); }
        }


        /// <summary>
        /// Returns the poll option responses that refer to this poll option.
        /// </summary>
        public IEnumerable<MobilePollOptionResponse> PollOptionResponses
        {
            get
            {
                // Queried from the cache on every access, never stored. An option with no cached
                // responses yields an empty sequence.
                return GlobalState.DOS.GetWhere<MobilePollOptionResponse>( x => x.PollOptionId == Id );
            }
        }
        IEnumerable<IPollOptionResponse> IPollOption.PollOptionResponses { get { return PollOptionResponses.Cast<IPollOptionResponse>(); } }


        /// <summary>
        /// Returns the MobileQuestion this pollOption is based upon.
        /// </summary>
        public MobileQuestion Question
        {
            get
            {
                return GlobalState.DOS.Get<MobileQuestion>( QuestionId );
            }
        }
        IQuestion IPollOption.Question { get { return Question; } }


        /// <summary>
        /// The id of the question
        /// </summary>
        [DataMember( Name = "QId" )]
        public int QuestionId { get; set; }


        /// <summary>
        /// The text of the option
        /// </summary>
        [DataMember( Name = "Txt" )]
        public string Text { get; set; }


        /// <summary>
        /// The position of the option within the poll option list
        /// </summary>
        [DataMember( Name = "Idx" )]
        public short Position { get; set; }


        /// <summary>
        /// Id -1 and QuestionId -1 mark a record that has not yet been linked to a server record or
        /// question.
        /// </summary>
        public MobilePollOption() : base( -1 )
        {
            QuestionId = -1;
            Text = string.Empty;
            Position = 0;
        }


        public MobilePollOption( IPollOption pollOption )
            : base( pollOption )
        {
            QuestionId = pollOption.QuestionId;
            Text = pollOption.Text;
            Position = pollOption.Position;
        }


        /// <summary>
        /// Used for logging and debugging only. Text may be null when the record was copied from a
        /// source with no text.
        /// </summary>
        public override string ToString()
        {
            return string.Format( "[{0}] {1} QuestionId:{2}",
                                            Id,
                                            Text,
                                            QuestionId );
        }
    }
}
