// Stand-in for the SkillSight API server, which is not on these machines. It serves training
// records from a folder, on this machine only:
//   mono stubs/SkillSightApi/bin/Debug/net48/SkillSightApi.exe PORT API_KEY FOLDER
// GET /load/{number}/ with the right x-api-key header answers {"Active": true, "Data": "<XML>"}, the
// XML being the folder's {number}.xml; an unknown number gives 404 and a wrong key 403.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace SkillSightApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: SkillSightApi.exe PORT API_KEY FOLDER");
                return 2;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine("SkillSight API stand-in listening on http://127.0.0.1:{0}/", args[0]);
            while (true)
            {
                var context = listener.GetContext();
                var match = Regex.Match(context.Request.Url.AbsolutePath, "^/load/([^/]+)/$");
                var file = match.Success ? Path.Combine(args[2], match.Groups[1].Value + ".xml") : null;
                if (context.Request.Headers["x-api-key"] != args[1])
                {
                    context.Response.StatusCode = 403;
                }
                else if (file == null || !File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { Active = true, Data = File.ReadAllText(file) }));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                Console.WriteLine("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Response.StatusCode);
                context.Response.Close();
            }
        }
    }
}
