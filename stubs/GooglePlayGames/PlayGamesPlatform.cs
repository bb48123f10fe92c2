// Stand-in for the Play Games plugin: a local player signs in, achievements reported while signed in are recorded.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        readonly LocalUser user;

        // Every report made while signed in, in order; the host prints each new one.
        public readonly List<Achievement> Reports = new List<Achievement>();
        public bool SignedIn => user.authenticated;
        public int AchievementsUIShown { get; private set; }

        PlayGamesPlatform() { user = new LocalUser(); }

        public static void Activate() => Social.Active = Instance;

        public ILocalUser localUser => user;

        public void SignOut() => user.authenticated = false;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!SignedIn) { callback?.Invoke(false); return; }
            Reports.Add(new Achievement { Id = achievementID, Progress = progress });
            callback?.Invoke(true);
        }

        public void IncrementAchievement(string id, int steps, Action<bool> callback)
        {
            if (!SignedIn) { callback?.Invoke(false); return; }
            int total = steps;
            foreach (Achievement a in Reports)
                if (a.Id == id && a.Incremental) total += a.Steps;
            Reports.Add(new Achievement { Id = id, Incremental = true, Steps = steps, CurrentSteps = total });
            callback?.Invoke(true);
        }

        /// <summary>
        /// This stub only counts calls, while the real plugin opens the Play Games achievements
        /// screen.
        /// </summary>
        public void ShowAchievementsUI() => AchievementsUIShown++;

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            /// <summary>
            /// Sign-in always succeeds at once in this stub, unlike the real plugin, which goes
            /// through Play Games services and can fail.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // One report: a progress (ReportProgress) or an increment of Steps bringing the total to CurrentSteps.
    public class Achievement
    {
        public string Id;
        public bool Incremental;
        public double Progress;
        public int Steps;
        public int CurrentSteps;

        public override string ToString() => Incremental
            ? Id + " +" + Steps + " (" + CurrentSteps + " steps)"
            : Id + " " + Progress + "%";
    }
}
