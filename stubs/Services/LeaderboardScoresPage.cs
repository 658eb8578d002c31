// Stand-in for a page of leaderboard service entries.
using System.Collections.Generic;

namespace Unity.Services.Leaderboards.Models
{
    public class LeaderboardScoresPage
    {
        public int Offset { get; }
        public int Limit { get; }
        public int Total { get; }
        public List<LeaderboardEntry> Results { get; }

        public LeaderboardScoresPage(int offset, int limit, int total, List<LeaderboardEntry> results)
        {
            Offset = offset; Limit = limit; Total = total; Results = results;
        }
    }
}
