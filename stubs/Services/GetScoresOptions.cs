// Stand-in for the leaderboard service's paging options.
namespace Unity.Services.Leaderboards
{
    public class GetScoresOptions
    {
        public int? Offset { get; set; }
        public int? Limit { get; set; }
    }
}
