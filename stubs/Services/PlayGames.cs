// Stand-in for Google Play Games (GooglePlayGames): the sign-in and leaderboard service does not
// run here. Its local user signs in when asked, answering a few frames later as a network round
// trip does; the name and id come from the settings
// PLAYGAMES_USER and PLAYGAMES_ID (default: this machine's user name). Leaderboards are kept in
// memory for the life of the process, across engine resets: each player's best (lowest) score
// per board.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();
        /// <summary>Host: the boards shown with ShowLeaderboardUI, in order.</summary>
        public static readonly List<string> shownBoards = new List<string>();
        readonly User user = new User();

        static PlayGamesPlatform() { StandIn.OnReset(() => { instance = null; shownBoards.Clear(); }); }
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        public ILocalUser localUser => user;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { StandIn.Post(() => callback?.Invoke(false)); return; }
            lock (boards)
            {
                if (!boards.TryGetValue(board, out var b)) boards[board] = b = new Dictionary<string, long>();
                if (!b.TryGetValue(user.id, out long old) || score < old) b[user.id] = score;
            }
            StandIn.Post(() => callback?.Invoke(true));
        }

        /// <summary>Answers on the main thread on a later frame, as Play Games does.</summary>
        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            var data = new LeaderboardScoreData();
            lock (boards)
                if (user.authenticated && boards.TryGetValue(board, out var b))
                {
                    data.Scores = b.OrderBy(p => p.Value).Take(rowCount).Select(p => (IScore)new Score(p.Value)).ToArray();
                    if (b.TryGetValue(user.id, out long mine)) { data.Valid = true; data.PlayerScore = new Score(mine); }
                }
            StandIn.Post(() => callback(data));
        }

        public void ShowLeaderboardUI(string board) => shownBoards.Add(board);

        class User : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string userName => Setting("PLAYGAMES_USER");
            public string id => Setting("PLAYGAMES_ID");
            static string Setting(string n) { string v = Environment.GetEnvironmentVariable(n); return string.IsNullOrEmpty(v) ? Environment.UserName : v; }
            public void Authenticate(Action<bool> callback) => Web.Later(4, p => { }, () => { authenticated = true; callback(true); });
        }

        class Score : IScore
        {
            public Score(long v) { value = v; }
            public long value { get; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores }
    public enum LeaderboardCollection { Public }
    public enum LeaderboardTimeSpan { AllTime }

    public class LeaderboardScoreData
    {
        public bool Valid { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; } = new IScore[0];
    }
}
