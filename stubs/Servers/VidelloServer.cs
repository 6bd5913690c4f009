// Working replacement for file.io (a multipart upload of "file" is stored and answered with its link,
// which serves the bytes once) and for the Vidello integrations API (v1/integrations/projects lists
// the projects of an API key; v1/integrations/import-video fetches a stored upload by its link and
// adds it to one of them). Errors answer {"metadata":{"error":"..."}} with an HTTP error status.
// Only a test's own call to GiveProjects makes an API key known.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Stubs.Servers
{
    public static class VidelloServer
    {
        private const string SECRET_KEY = "YOUR_VIDELLO_SECRET_KEY";

        private static readonly ConcurrentDictionary<string, byte[]> uploads = new ConcurrentDictionary<string, byte[]>();
        private static readonly ConcurrentDictionary<string, List<(string id, string name, List<(string name, byte[] video)> videos)>> accounts =
            new ConcurrentDictionary<string, List<(string, string, List<(string, byte[])>)>>();

        /// <summary>For a test: the file host refuses every upload.</summary>
        public static bool RefuseUploads;

        /// <summary>For a test: the API key's account has these projects (id, name), empty.</summary>
        public static void GiveProjects(string apiKey, params (string id, string name)[] projects)
        {
            accounts[apiKey] = projects.Select(p => (p.id, p.name, new List<(string, byte[])>())).ToList();
        }

        /// <summary>The videos imported into a project: name and bytes.</summary>
        public static List<(string name, byte[] video)> Videos(string apiKey, string projectId)
        {
            return accounts[apiKey].Single(p => p.id == projectId).videos;
        }

        public static void Answer(HttpListenerContext context, byte[] body)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/file.io"))
            {
                FileHost(context, path, body);
                return;
            }

            var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
            if (form["secret"] != SECRET_KEY || form["apikey"] == null || !accounts.TryGetValue(form["apikey"], out var projects))
            {
                Send(context, 401, Error("Invalid API key"));
            }
            else if (path.EndsWith("/v1/integrations/projects"))
            {
                Send(context, 200, "[" + string.Join(",", projects.Select(p => "{\"id\":\"" + p.id + "\",\"name\":\"" + p.name + "\"}")) + "]");
            }
            else if (path.EndsWith("/v1/integrations/import-video"))
            {
                var project = projects.FirstOrDefault(p => p.id == form["project_id"]);
                string key = form["url"]?.Split('/').Last();
                if (project.videos == null)
                {
                    Send(context, 404, Error("Project not found"));
                }
                else if (key == null || !uploads.TryRemove(key, out byte[] video))
                {
                    Send(context, 400, Error("The video url can't be downloaded"));
                }
                else
                {
                    lock (project.videos) project.videos.Add((form["name"], video));
                    Send(context, 200, "{\"success\":true}");
                }
            }
            else
            {
                Send(context, 404, Error("Not found"));
            }
        }

        /// <summary>POST stores the "file" part of the form; GET /file.io/key serves it.</summary>
        private static void FileHost(HttpListenerContext context, string path, byte[] body)
        {
            if (context.Request.HttpMethod == "GET")
            {
                string key = path.Substring("/file.io".Length).Trim('/');
                if (uploads.TryGetValue(key, out byte[] stored)) Send(context, 200, stored, "application/octet-stream");
                else Send(context, 404, "{\"success\":false,\"status\":404,\"message\":\"Not found\"}");
                return;
            }

            byte[] file = FilePart(context.Request.ContentType, body);
            if (file == null || RefuseUploads)
            {
                Send(context, 400, "{\"success\":false,\"status\":400,\"message\":\"Please upload a file\"}");
                return;
            }
            string id = Guid.NewGuid().ToString("N").Substring(0, 12);
            uploads[id] = file;
            Send(context, 200, "{\"success\":true,\"status\":200,\"key\":\"" + id + "\",\"link\":\"https://file.io/" + id + "\",\"size\":" + file.Length + "}");
        }

        /// <summary>The bytes of the multipart part named "file", or null.</summary>
        private static byte[] FilePart(string contentType, byte[] body)
        {
            int at = contentType == null ? -1 : contentType.IndexOf("boundary=");
            if (at < 0) return null;
            byte[] boundary = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(at + 9).Trim('"'));
            byte[] name = Encoding.ASCII.GetBytes("name=\"file\"");
            int header = Find(body, name, 0);
            int start = header < 0 ? -1 : Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), header);
            int end = start < 0 ? -1 : Find(body, boundary, start + 4);
            return end < 0 ? null : body.Skip(start + 4).Take(end - start - 4).ToArray();
        }

        private static int Find(byte[] data, byte[] part, int from)
        {
            for (int i = from; i <= data.Length - part.Length; i++)
            {
                int j = 0;
                while (j < part.Length && data[i + j] == part[j]) j++;
                if (j == part.Length) return i;
            }
            return -1;
        }

        private static string Error(string message)
        {
            return "{\"metadata\":{\"error\":\"" + message + "\"}}";
        }

        private static void Send(HttpListenerContext context, int status, string json)
        {
            Send(context, status, Encoding.UTF8.GetBytes(json), "application/json");
        }

        private static void Send(HttpListenerContext context, int status, byte[] bytes, string type)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
