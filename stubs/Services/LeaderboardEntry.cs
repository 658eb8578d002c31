// Stand-in for a leaderboard service entry.
namespace Unity.Services.Leaderboards.Models
{
    /// <summary>
    /// Lacks the tier, update time and metadata that the service's entries also carry.
    /// </summary>
    public class LeaderboardEntry
    {
        public string PlayerId { get; }
        public string PlayerName { get; }
        public int Rank { get; }
        public double Score { get; }

        public LeaderboardEntry(string playerId, string playerName, int rank, double score)
        {
            PlayerId = playerId; PlayerName = playerName; Rank = rank; Score = score;
        }
    }
}
