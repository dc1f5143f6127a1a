/*
 * Computes poll results for one question. The constructor counts every stored response whose
 * PollOptionId belongs to the question, then builds one OptionStat per option that counts its own
 * responses against that total.
 */
using System.Collections.Generic;
using System.Linq;

namespace MobileBullet {
public class PollResponseStats {
	public MobileQuestion Question { get; private set; }
	public int ResponseTotalCount { get; private set; }

	public List<OptionStat> Responses { get; private set; }

	public PollResponseStats( MobileQuestion question ) {
		Question = question;
		var pollOptionIds = new HashSet<int>( question.PollOptions.Select( x => x.Id ) );
		ResponseTotalCount = GlobalState.DOS.GetWhere<MobilePollOptionResponse>( x => pollOptionIds.Contains( x.PollOptionId ) ).Count();
		Responses = question.PollOptions.Select( x => new OptionStat( x, ResponseTotalCount ) ).ToList();
	}

	public class OptionStat {
		public MobilePollOption PollOption { get; private set; }
		public int ResponseCount { get; private set; }
		public float ResponsePercentage { get; private set; }

		public OptionStat( MobilePollOption pollOption, int totalCount ) {
			PollOption = pollOption;
			ResponseCount = GlobalState.DOS.GetWhere<MobilePollOptionResponse>( x => x.PollOptionId == pollOption.Id ).Count();
			// Percentages are out of 100, e.g. 3 of 8 responses gives 37.5. With no responses
			// every option gets 0 instead of dividing by zero.
			ResponsePercentage = totalCount != 0 ? ResponseCount * 100.0f / totalCount: 0;
		}
	}
}
}
