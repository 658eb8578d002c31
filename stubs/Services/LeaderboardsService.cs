// Stand-in for the online leaderboard service: each player's best score per leaderboard, in memory for the run.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Leaderboards.Models;

namespace Unity.Services.Leaderboards
{
    public class LeaderboardsService
    {
        public static LeaderboardsService Instance { get; set; } = new LeaderboardsService();

        // Per leaderboard id: (player id, best score), in the order the bests were set, so ties go to the earlier.
        readonly Dictionary<string, List<(string PlayerId, double Score)>> boards = new Dictionary<string, List<(string, double)>>();

        public Task<LeaderboardEntry> AddPlayerScoreAsync(string leaderboardId, double score)
        {
            string id = AuthenticationService.Instance.PlayerId;
            if (id == null) return Fail<LeaderboardEntry>(401, "Player is not signed in.");
            if (!boards.TryGetValue(leaderboardId, out var board)) boards[leaderboardId] = board = new List<(string, double)>();
            int i = board.FindIndex(e => e.PlayerId == id);
            if (i < 0 || score < board[i].Score)
            {
                if (i >= 0) board.RemoveAt(i);
                board.Add((id, score));
            }
            return Task.FromResult(Ranked(leaderboardId).Find(e => e.PlayerId == id));
        }

        public Task<LeaderboardScoresPage> GetScoresAsync(string leaderboardId, GetScoresOptions options = null)
        {
            if (AuthenticationService.Instance.PlayerId == null) return Fail<LeaderboardScoresPage>(401, "Player is not signed in.");
            int offset = options?.Offset ?? 0, limit = options?.Limit ?? 10;
            var all = Ranked(leaderboardId);
            return Task.FromResult(new LeaderboardScoresPage(offset, limit, all.Count, all.Skip(offset).Take(limit).ToList()));
        }

        public Task<LeaderboardEntry> GetPlayerScoreAsync(string leaderboardId)
        {
            string id = AuthenticationService.Instance.PlayerId;
            if (id == null) return Fail<LeaderboardEntry>(401, "Player is not signed in.");
            var entry = Ranked(leaderboardId).Find(e => e.PlayerId == id);
            return entry != null ? Task.FromResult(entry) : Fail<LeaderboardEntry>(404, "Leaderboard entry not found.");
        }

        // Lower is better: the game's score is pieces × multipliers + time, so the lowest is kept and ranked first (rank 0).
        List<LeaderboardEntry> Ranked(string leaderboardId) =>
            boards.TryGetValue(leaderboardId, out var board)
                ? board.OrderBy(e => e.Score).Select((e, rank) => new LeaderboardEntry(e.PlayerId, AuthenticationService.Instance.NameOf(e.PlayerId), rank, e.Score)).ToList()
                : new List<LeaderboardEntry>();

        static Task<T> Fail<T>(int code, string message) => Task.FromException<T>(new RequestFailedException(code, message));
    }
}
