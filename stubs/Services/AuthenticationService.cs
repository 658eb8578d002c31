// Stand-in for the online sign-in service: accounts, the signed-in player and player names, in memory for the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; set; } = new AuthenticationService();

        // Usernames are case-insensitive; names map player id -> player name ("name#1234").
        readonly Dictionary<string, (string Password, string PlayerId)> accounts = new Dictionary<string, (string, string)>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> names = new Dictionary<string, string>();
        readonly Random random = new Random();

        public event Action SignedIn;
        public event Action<RequestFailedException> SignInFailed;
        public event Action SignedOut;
        public event Action Expired;

        public bool IsSignedIn => PlayerId != null;
        public string PlayerId { get; private set; }
        public string PlayerName => PlayerId == null ? null : NameOf(PlayerId);

        public Task SignUpWithUsernamePasswordAsync(string username, string password)
        {
            // Only empty values are refused here, while the real service also enforces length and
            // character rules on usernames and passwords.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return Fail(400, "Username and password are required.");
            if (accounts.ContainsKey(username)) return Fail(409, "Username already exists.");
            string id = Guid.NewGuid().ToString("N");
            accounts[username] = (password, id);
            names[id] = WithSuffix(username);
            return SignInAs(id);
        }

        public Task SignInWithUsernamePasswordAsync(string username, string password)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)) return Fail(400, "Username and password are required.");
            if (!accounts.TryGetValue(username, out var account) || account.Password != password) return Fail(401, "Invalid username or password.");
            return SignInAs(account.PlayerId);
        }

        // Anonymous players get no name until one is set.
        public Task SignInAnonymouslyAsync() => SignInAs(Guid.NewGuid().ToString("N"));

        public Task<string> GetPlayerNameAsync() =>
            IsSignedIn ? Task.FromResult(PlayerName) : Task.FromException<string>(new RequestFailedException(401, "Player is not signed in."));

        public Task<string> UpdatePlayerNameAsync(string playerName)
        {
            if (!IsSignedIn) return Task.FromException<string>(new RequestFailedException(401, "Player is not signed in."));
            if (string.IsNullOrEmpty(playerName)) return Task.FromException<string>(new RequestFailedException(400, "Player name is required."));
            return Task.FromResult(names[PlayerId] = WithSuffix(playerName));
        }

        internal string NameOf(string playerId) => names.TryGetValue(playerId, out var name) ? name : null;

        string WithSuffix(string name) => name + "#" + random.Next(10000).ToString("D4");

        Task SignInAs(string playerId)
        {
            // Signing in while a player is already signed in just switches the player here, while
            // the real service refuses the call because the player is already signed in.
            PlayerId = playerId;
            SignedIn?.Invoke();
            return Task.CompletedTask;
        }

        // A refused sign-up or sign-in leaves the current player as is and raises SignInFailed.
        Task Fail(int code, string message)
        {
            var error = new RequestFailedException(code, message);
            SignInFailed?.Invoke(error);
            return Task.FromException(error);
        }
    }
}
