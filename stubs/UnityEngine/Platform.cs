// Stand-in for the Unity engine's device side (UnityEngine): PlayerPrefs in a file, Application,
// SystemInfo, Screen, ScreenCapture and Social. There is no phone and no store here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English,
        Japanese,
    }

    public static class Application
    {
        /// <summary>
        /// A fixed identifier here, unlike Unity, which returns the bundle identifier set for the
        /// build.
        /// </summary>
        public static string identifier { get { return "com.example.game"; } }

        /// <summary>
        /// A folder under the user's local application data, made if missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), identifier);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English; }
        }

        /// <summary>
        /// There is no store here: the URL is printed.
        /// </summary>
        public static void OpenURL(string iUrl)
        {
            Console.WriteLine("OpenURL: " + iUrl);
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Read from a Linux system file here, so it throws where that file is absent, whereas
        /// Unity supplies the identifier itself.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return File.ReadAllText("/etc/machine-id").Trim(); } }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
    }

    /// <summary>
    /// Nothing is rendered here, so a capture is a blank PNG of the screen's size.
    /// </summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string iFileName)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
            {
                var row = new byte[1 + Screen.width * 3];
                for (int y = 0; y < Screen.height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            writeChunk(png, "IHDR", bigEndian(Screen.width).Concat(bigEndian(Screen.height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            writeChunk(png, "IDAT", pixels.ToArray());
            writeChunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, iFileName), png.ToArray());
        }

        private static byte[] bigEndian(int iValue)
        {
            return new[] { (byte)(iValue >> 24), (byte)(iValue >> 16), (byte)(iValue >> 8), (byte)iValue };
        }

        private static void writeChunk(Stream iStream, string iType, byte[] iData)
        {
            byte[] typed = iType.Select(c => (byte)c).Concat(iData).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            iStream.Write(bigEndian(iData.Length));
            iStream.Write(typed);
            iStream.Write(bigEndian((int)~crc));
        }
    }

    /// <summary>
    /// Kept in a file in persistentDataPath, so values outlive a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> sValues;

        private static string path { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, int> values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = File.Exists(path)
                        ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return sValues;
            }
        }

        public static int GetInt(string iKey, int iDefault)
        {
            return values.TryGetValue(iKey, out int value) ? value : iDefault;
        }

        public static void SetInt(string iKey, int iValue)
        {
            // Only Save writes the file here, while Unity also saves on a normal quit.
            values[iKey] = iValue;
        }

        public static void Save()
        {
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }

    public static class Social
    {
        /// <summary>
        /// Null until set here, so the members below throw until a platform is assigned, whereas
        /// Unity starts with a default platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long iScore, string iBoard, Action<bool> iCallback)
        {
            Active.ReportScore(iScore, iBoard, iCallback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> iCallback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long iScore, string iBoard, Action<bool> iCallback);
        void ShowLeaderboardUI();
    }
}
