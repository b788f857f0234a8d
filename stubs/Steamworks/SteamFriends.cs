// Stand-in for the Steam client: the local user's avatar is a blank grey image.
using System;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamFriends
    {
        private const int AvatarSize = 64;
        private const byte Grey = 128;

        /// <summary>
        /// This always returns a uniform grey 64×64 image in this stub, whereas Steam returns the
        /// user's actual medium avatar.
        /// </summary>
        public static Task<Image?> GetMediumAvatarAsync(SteamId steamid)
        {
            SteamClient.EnsureInitialised();
            var data = new byte[AvatarSize * AvatarSize * 4];
            for (int i = 0; i < data.Length; i += 4)
            {
                data[i] = Grey; data[i + 1] = Grey; data[i + 2] = Grey; data[i + 3] = 255;
            }
            return Task.FromResult<Image?>(new Image { Width = AvatarSize, Height = AvatarSize, Data = data });
        }
    }
}

namespace Steamworks.Data
{
    public struct Color
    {
        public byte r, g, b, a;
    }

    /// <summary>RGBA pixels, 4 bytes each, rows from the top.</summary>
    public struct Image
    {
        public uint Width;
        public uint Height;
        public byte[] Data;

        public Color GetPixel(int x, int y)
        {
            if (x < 0 || x >= Width) throw new ArgumentOutOfRangeException(nameof(x));
            if (y < 0 || y >= Height) throw new ArgumentOutOfRangeException(nameof(y));
            int i = (y * (int)Width + x) * 4;
            return new Color { r = Data[i], g = Data[i + 1], b = Data[i + 2], a = Data[i + 3] };
        }
    }
}
