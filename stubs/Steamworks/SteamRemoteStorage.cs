// Stand-in for the Steam client: cloud files are plain files in <StandInFolder>/remote/.
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private const string CloudFlagFile = "cloud-enabled.txt";

        private static string RemotePath(string filename)
        {
            if (string.IsNullOrEmpty(filename) || Path.GetFileName(filename) != filename || filename == "." || filename == "..") return null;
            string dir = Path.Combine(SteamClient.StandInFolder, "remote");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, filename);
        }

        public static bool FileWrite(string filename, byte[] data)
        {
            SteamClient.EnsureInitialised();
            string path = RemotePath(filename);
            if (path == null || data == null) return false;
            lock (StandInStore.Gate) File.WriteAllBytes(path, data);
            return true;
        }

        /// <summary>Contents of the file, or null when it does not exist.</summary>
        public static byte[] FileRead(string filename)
        {
            SteamClient.EnsureInitialised();
            string path = RemotePath(filename);
            lock (StandInStore.Gate) return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static bool FileDelete(string filename)
        {
            SteamClient.EnsureInitialised();
            string path = RemotePath(filename);
            lock (StandInStore.Gate)
            {
                if (path == null || !File.Exists(path)) return false;
                File.Delete(path);
                return true;
            }
        }

        /// <summary>Same as IsCloudEnabledForApp (the stand-in account always allows cloud).</summary>
        public static bool IsCloudEnabled => IsCloudEnabledForApp;

        /// <summary>Defaults to true; the value is kept in a file so it survives a restart.</summary>
        public static bool IsCloudEnabledForApp
        {
            get
            {
                SteamClient.EnsureInitialised();
                lock (StandInStore.Gate)
                {
                    var lines = StandInStore.ReadLines(StandInStore.PathOf(CloudFlagFile));
                    return lines.Count == 0 || lines[0] != "false";
                }
            }
            set
            {
                SteamClient.EnsureInitialised();
                lock (StandInStore.Gate) File.WriteAllText(StandInStore.PathOf(CloudFlagFile), value ? "true\n" : "false\n");
            }
        }
    }
}
