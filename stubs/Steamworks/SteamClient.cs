// Stand-in for the Steam client: one local user, state kept in files under StandInFolder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public struct AppId
    {
        public uint Value;
        public static implicit operator AppId(uint value) => new AppId { Value = value };
        public override string ToString() => Value.ToString();
    }

    public struct SteamId
    {
        public ulong Value;
        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public override string ToString() => Value.ToString();
    }

    public static class SteamClient
    {
        private static readonly string DefaultFolder = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR") is string env && env.Length > 0
            ? env : Path.Combine(Path.GetTempPath(), "steam-standin");
        private static string folder = DefaultFolder;
        private static bool initialised;

        internal static uint AppIdValue { get; private set; }

        /// <summary>Folder holding every persistent file of the stand-in; created on demand.</summary>
        public static string StandInFolder
        {
            get => folder;
            set => folder = string.IsNullOrEmpty(value) ? DefaultFolder : value;
        }

        /// <summary>
        /// This is always false in this stub, whereas Steam's own check can ask for a relaunch
        /// through the Steam client.
        /// </summary>
        public static bool RestartAppIfNecessary(uint appid) => false;

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (initialised) throw new InvalidOperationException("Calling SteamClient.Init but is already initialized");
            Directory.CreateDirectory(StandInFolder);
            AppIdValue = appid;
            initialised = true;
        }

        public static void Shutdown() => initialised = false;

        /// <summary>
        /// Name and SteamId are fixed values here, unlike the real client, which reports the
        /// signed-in user's persona name and account id.
        /// </summary>
        public static string Name { get { EnsureInitialised(); return "Player"; } }

        public static SteamId SteamId { get { EnsureInitialised(); return 76561197960265729UL; } }

        /// <summary>Clears the in-memory state so a host can start a fresh session; files stay.</summary>
        public static void ResetStandIn()
        {
            initialised = false;
            AppIdValue = 0;
            SteamUser.ClearSubscribers();
            SteamInventory.ResetState();
        }

        internal static bool IsInitialised => initialised;

        internal static void EnsureInitialised()
        {
            if (!initialised) throw new InvalidOperationException("Steam is not initialized (call SteamClient.Init first)");
        }
    }
}
