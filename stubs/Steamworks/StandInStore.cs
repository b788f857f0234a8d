// Stand-in for the Steam client: file helpers shared by the stand-in classes (everything persistent lives in SteamClient.StandInFolder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Steamworks
{
    internal static class StandInStore
    {
        internal static readonly object Gate = new object();

        internal static string PathOf(string name)
        {
            Directory.CreateDirectory(SteamClient.StandInFolder);
            return Path.Combine(SteamClient.StandInFolder, name);
        }

        internal static List<string> ReadLines(string path)
        {
            var lines = new List<string>();
            if (!File.Exists(path)) return lines;
            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();
                if (trimmed.Length > 0) lines.Add(trimmed);
            }
            return lines;
        }

        internal static List<string> ReadAppFile(string name) => ReadLines(Path.Combine(AppContext.BaseDirectory, name));

        // Next value of a persisted counter kept in <folder>/next-<key>.txt, so ids stay unique across restarts.
        internal static ulong NextId(string key)
        {
            lock (Gate)
            {
                string path = PathOf("next-" + key + ".txt");
                List<string> lines = ReadLines(path);
                ulong next = 1;
                if (lines.Count > 0 && ulong.TryParse(lines[0], NumberStyles.None, CultureInfo.InvariantCulture, out ulong stored) && stored > 0) next = stored;
                File.WriteAllText(path, (next + 1).ToString(CultureInfo.InvariantCulture) + "\n");
                return next;
            }
        }
    }
}
