// Stand-in for the game's server (its asset-bundle files): the bundles listed in bundles.txt, blank art, and the two manifests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    internal static class Bundles
    {
        private sealed class Bundle
        {
            internal string[] deps;
            internal string assets;
            internal string hash;
        }

        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            { ".png", "Texture2D" }, { ".ogg", "AudioClip" }, { ".prefab", "GameObject" }, { ".unity", "SceneAsset" }
        };

        private static readonly Dictionary<string, Bundle> List = Load();

        // The file of the platform's bundle folder: the manifest ("android"), the uncrypted manifest ("android_uncrypted")
        // or a bundle ("fx+_common.u3dcrypt"); null when there is none or the bundle is in missing.
        public static string File(string platform, string file, ICollection<string> missing)
        {
            if (file == platform || file == platform + "_uncrypted")
            {
                string suffix = file == platform ? ".u3dcrypt" : ".u3d";
                string lines = string.Join("\n", List.Select(b => UrlName(b.Key, suffix) + " " + b.Value.hash + " " + string.Join(",", b.Value.deps.Select(d => UrlName(d, suffix)))));
                return "BUNDLE " + file + "\nAssetBundleManifest\tAssetBundleManifest\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(lines));
            }
            string name = file.EndsWith(".u3dcrypt") ? file.Substring(0, file.Length - 9).Replace('+', '/') : null;
            return name != null && List.ContainsKey(name) && !missing.Contains(name) ? "BUNDLE " + file + "\n" + List[name].assets : null;
        }

        public static bool IsBundleFile(string file)
        {
            return file.EndsWith(".u3dcrypt");
        }

        private static string UrlName(string name, string suffix)
        {
            return name.Replace('/', '+') + suffix;
        }

        private static Dictionary<string, Bundle> Load()
        {
            Dictionary<string, Bundle> list = new Dictionary<string, Bundle>();
            string text = new StreamReader(typeof(Bundles).Assembly.GetManifestResourceStream("GameServer.bundles.txt")).ReadToEnd();
            foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                foreach (string one in ExpandName(line))
                {
                    string[] words = one.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    string assets = string.Join("", words.Skip(1).Where(w => !w.StartsWith("+")).SelectMany(Expand)
                        .Select(a => Path.GetFileNameWithoutExtension(a) + "\t" + Types[Path.GetExtension(a)] + "\n"));
                    string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(words[0] + "\n" + assets))).ToLowerInvariant();
                    list[words[0]] = new Bundle { deps = words.Where(w => w.StartsWith("+")).Select(w => w.Substring(1)).ToArray(), assets = assets, hash = hash };
                }
            }
            return list;
        }

        // A brace in the bundle name makes one line per value, with "$" standing for that value.
        private static IEnumerable<string> ExpandName(string line)
        {
            string name = line.Split(' ')[0];
            int open = name.IndexOf('{');
            if (open < 0)
            {
                return new[] { line };
            }
            int close = name.IndexOf('}');
            string rest = line.Substring(close + 1);
            return Values(name.Substring(open + 1, close - open - 1)).SelectMany(v => ExpandName(name.Substring(0, open) + v + rest.Replace("$", v)));
        }

        // A brace in an asset word makes one word per value.
        private static IEnumerable<string> Expand(string word)
        {
            int open = word.IndexOf('{');
            if (open < 0)
            {
                return new[] { word };
            }
            int close = word.IndexOf('}');
            return Values(word.Substring(open + 1, close - open - 1)).SelectMany(v => Expand(word.Substring(0, open) + v + word.Substring(close + 1)));
        }

        private static IEnumerable<string> Values(string body)
        {
            string[] range = body.Split("..");
            if (range.Length == 2)
            {
                int first = int.Parse(range[0]);
                return Enumerable.Range(first, int.Parse(range[1]) - first + 1).Select(i => i.ToString());
            }
            return body.Split(',');
        }
    }
}
