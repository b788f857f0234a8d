// Stand-in for the Steam client: achievements listed in achievements.txt next to the assembly, unlocks recorded in <StandInFolder>/achievements.txt.
using System.Collections.Generic;
using System.IO;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>
        /// This is always true in this stub, with no request sent, while Steam's call asks for the
        /// user's stats and can return false.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            SteamClient.EnsureInitialised();
            return true;
        }

        public static IEnumerable<Achievement> Achievements
        {
            get
            {
                SteamClient.EnsureInitialised();
                var list = new List<Achievement>();
                foreach (string id in StandInStore.ReadAppFile("achievements.txt"))
                    if (!list.Exists(a => a.Identifier == id)) list.Add(new Achievement(id));
                return list;
            }
        }

        internal static string AchievedPath => StandInStore.PathOf("achievements.txt");

        internal static bool IsAchieved(string id)
        {
            lock (StandInStore.Gate) return StandInStore.ReadLines(AchievedPath).Contains(id);
        }

        internal static void RecordAchieved(string id)
        {
            lock (StandInStore.Gate)
            {
                if (!StandInStore.ReadLines(AchievedPath).Contains(id)) File.AppendAllText(AchievedPath, id + "\n");
            }
        }
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        internal Achievement(string identifier) { Identifier = identifier; }

        public string Identifier { get; }

        /// <summary>True once Trigger has recorded this achievement (in this or an earlier session).</summary>
        public bool State
        {
            get
            {
                SteamClient.EnsureInitialised();
                return !string.IsNullOrEmpty(Identifier) && SteamUserStats.IsAchieved(Identifier);
            }
        }

        /// <summary>Records the achievement as unlocked; the record lasts across restarts.</summary>
        public bool Trigger(bool apply = true)
        {
            // The apply argument is ignored in this stub, while the real Trigger also stores stats
            // to Steam when it is true.
            SteamClient.EnsureInitialised();
            if (string.IsNullOrEmpty(Identifier)) return false;
            SteamUserStats.RecordAchieved(Identifier);
            return true;
        }

        public override string ToString() => Identifier;
    }
}
