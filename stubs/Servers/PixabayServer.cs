// Replacement of the Pixabay API (https://pixabay.com/api/) and of its image addresses: it searches a
// folder of PNG/JPG images given to Serve, each file one hit. The words of the file name are its
// tags (a word naming a Pixabay category gives its category, "editorschoice" marks editor's choice,
// "nsfw" an image that safe search hides, "vector" a vector image); a .jpg is a photo, a .png an
// illustration unless it says vector; its size gives orientation and widths. The key must be one of
// the keys given, else HTTP 400 with Pixabay's message. The hits' addresses are
// https://pixabay.com/get/<file>?size=<side>, which this class serves, scaled to that longer side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using StbImageSharp;
using StbImageWriteSharp;

namespace Stubs.Servers
{
    public static class PixabayServer
    {
        public const string INVALID_KEY = "[ERROR 400] Invalid or missing API key (https://pixabay.com/api/docs/).";

        private static readonly string[] Categories = { "fashion", "nature", "backgrounds", "science", "education", "people", "feelings", "religion", "health", "places", "animals", "industry", "food", "computer", "sports", "transportation", "travel", "buildings", "business", "music" };

        private static string folder;
        private static string[] keys = new string[0];

        /// <summary>The folder whose images are searched and served, and the keys it accepts.</summary>
        public static void Serve(string imageFolder, params string[] apiKeys)
        {
            folder = imageFolder;
            keys = apiKeys;
        }

        public static void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string path = context.Request.Url.AbsolutePath;
            int status = 200;
            string type = "application/json";
            byte[] body;
            if (path.StartsWith("/pixabay.com/get/"))
            {
                body = Image(WebUtility.UrlDecode(path.Substring("/pixabay.com/get/".Length)), query["size"]);
                status = body == null ? 404 : 200;
                type = "image/" + Path.GetExtension(path).TrimStart('.').ToLowerInvariant().Replace("jpg", "jpeg");
            }
            else if (!keys.Contains(query["key"] ?? string.Empty) || string.IsNullOrEmpty(query["key"]))
            {
                status = 400;
                type = "text/plain";
                body = Encoding.UTF8.GetBytes(INVALID_KEY);
            }
            else
            {
                body = Encoding.UTF8.GetBytes(Search(query));
            }

            body = body ?? new byte[0];
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private class Hit
        {
            public int Id;
            public string File;
            public string[] Tags;
            public string Type;
            public int Width;
            public int Height;
            public long Size;
            public DateTime Time;
        }

        private static List<Hit> Images()
        {
            var hits = new List<Hit>();
            var files = Directory.GetFiles(folder).Where(f => new[] { ".png", ".jpg", ".jpeg" }.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            for (int i = 0; i < files.Length; i++)
            {
                ImageInfo info;
                using (var stream = File.OpenRead(files[i]))
                {
                    info = ImageInfo.FromStream(stream) ?? default;
                }
                string[] tags = Path.GetFileNameWithoutExtension(files[i]).ToLowerInvariant().Split(new[] { '-', '_', ' ', '.' }, StringSplitOptions.RemoveEmptyEntries);
                string type = tags.Contains("vector") ? "vector/svg" : Path.GetExtension(files[i]).ToLowerInvariant() == ".png" ? "illustration" : "photo";
                hits.Add(new Hit { Id = i + 1, File = Path.GetFileName(files[i]), Tags = tags, Type = type, Width = info.Width, Height = info.Height, Size = new FileInfo(files[i]).Length, Time = File.GetLastWriteTimeUtc(files[i]) });
            }
            return hits;
        }

        /// <summary>q (all words among the tags), image_type, orientation, category, min_width, min_height,
        /// editors_choice, safesearch, order (popular: by id; latest: newest file first), page, per_page.
        /// lang is accepted: the tags are of one language.</summary>
        private static string Search(System.Collections.Specialized.NameValueCollection query)
        {
            string[] words = (query["q"] ?? string.Empty).ToLowerInvariant().Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries);
            string imageType = query["image_type"] ?? "all";
            string orientation = query["orientation"] ?? "all";
            string category = query["category"] ?? string.Empty;
            int.TryParse(query["min_width"], out int minWidth);
            int.TryParse(query["min_height"], out int minHeight);
            bool editorsChoice = query["editors_choice"] == "true";
            bool safe = query["safesearch"] == "true";
            int page = int.TryParse(query["page"], out int p) && p > 0 ? p : 1;
            int perPage = int.TryParse(query["per_page"], out int n) ? Math.Clamp(n, 3, 200) : 20;

            var found = Images().Where(hit => words.All(hit.Tags.Contains)
                && (imageType == "all" || hit.Type.StartsWith(imageType))
                && (orientation == "all" || (orientation == "horizontal" ? hit.Width > hit.Height : hit.Height > hit.Width))
                && (category.Length == 0 || hit.Tags.Contains(category))
                && hit.Width >= minWidth && hit.Height >= minHeight
                && (!editorsChoice || hit.Tags.Contains("editorschoice"))
                && (!safe || !hit.Tags.Contains("nsfw"))).ToList();
            if (query["order"] == "latest")
            {
                found = found.OrderByDescending(hit => hit.Time).ThenBy(hit => hit.Id).ToList();
            }

            var hits = found.Skip((page - 1) * perPage).Take(perPage).Select(hit =>
            {
                string url = "https://pixabay.com/get/" + Uri.EscapeDataString(hit.File) + "?size=";
                var preview = Scaled(hit, 150);
                var web = Scaled(hit, 640);
                // Unlike Pixabay, every count here is fixed at 0 and every hit has the same user.
                return new Dictionary<string, object>
                {
                    { "id", hit.Id }, { "pageURL", "https://pixabay.com/photos/" + hit.Id + "/" }, { "type", hit.Type },
                    { "tags", string.Join(", ", hit.Tags.Where(t => !Categories.Contains(t))) },
                    { "previewURL", url + 150 }, { "previewWidth", preview.w }, { "previewHeight", preview.h },
                    { "webformatURL", url + 640 }, { "webformatWidth", web.w }, { "webformatHeight", web.h },
                    { "largeImageURL", url + 1280 }, { "fullHDURL", url + 1920 }, { "vectorURL", string.Empty },
                    { "imageURL", url + "0" }, { "imageWidth", hit.Width }, { "imageHeight", hit.Height }, { "imageSize", hit.Size },
                    { "views", 0 }, { "downloads", 0 }, { "favorites", 0 }, { "likes", 0 }, { "comments", 0 },
                    { "user_id", 1 }, { "user", "stubs" }, { "userImageURL", string.Empty },
                };
            });
            // Here total and totalHits are both the full match count, whereas Pixabay caps
            // totalHits at 500 per query.
            return JsonConvert.SerializeObject(new Dictionary<string, object> { { "total", found.Count }, { "totalHits", found.Count }, { "hits", hits.ToList() } });
        }

        /// <summary>The size of the image with its longer side at most <paramref name="side"/> (0: as it is).</summary>
        private static (int w, int h) Scaled(Hit hit, int side)
        {
            double scale = side <= 0 ? 1 : Math.Min(1.0, (double)side / Math.Max(hit.Width, hit.Height));
            return (Math.Max(1, (int)Math.Round(hit.Width * scale)), Math.Max(1, (int)Math.Round(hit.Height * scale)));
        }

        private static byte[] Image(string file, string size)
        {
            var hit = folder == null ? null : Images().FirstOrDefault(h => h.File == file);
            if (hit == null)
            {
                return null;
            }

            byte[] bytes = File.ReadAllBytes(Path.Combine(folder, file));
            int.TryParse(size, out int side);
            var (w, h) = Scaled(hit, side);
            if (w == hit.Width && h == hit.Height)
            {
                return bytes;
            }

            // Nearest-neighbour scaling, encoded as the source was.
            var image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var pixels = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Array.Copy(image.Data, ((y * image.Height / h) * image.Width + x * image.Width / w) * 4, pixels, (y * w + x) * 4, 4);
                }
            }

            using (var stream = new MemoryStream())
            {
                var writer = new ImageWriter();
                if (hit.Type == "photo")
                {
                    writer.WriteJpg(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 90);
                }
                else
                {
                    writer.WritePng(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                }
                return stream.ToArray();
            }
        }
    }
}
