// Stand-in: a small working replacement of the news portal's server, for the Device and the tests.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Backend
{
    sealed class Reply
    {
        public int Status;
        public string Type;
        public byte[] Body;

        public static Reply Text(string text, int status = 200) =>
            new Reply { Status = status, Type = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };

        public static Reply NotFound() => Text("Not found", 404);
    }

    interface IHasId { int Id { get; } }

    sealed class Comment { public string Text { get; set; } = ""; public string Date { get; set; } = ""; public string Name { get; set; } = ""; public string Pic { get; set; } = ""; }

    sealed class Attachment { public string Id { get; set; } = ""; public string Name { get; set; } = ""; public string File { get; set; } = ""; }

    sealed class Article : IHasId
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string Type { get; set; } = "normal";
        public string Cat { get; set; } = "";
        public string Date { get; set; } = "";
        public string Pic { get; set; } = "";
        public string Media { get; set; } = "";
        public string Pic2 { get; set; } = "";
        public string Pic3 { get; set; } = "";
        public int Views { get; set; }
        public string Header { get; set; } = "";
        public string Text { get; set; } = "";
        public List<Comment> Comments { get; set; } = new List<Comment>();
        public List<Attachment> Files { get; set; } = new List<Attachment>();
    }

    sealed class Topic : IHasId
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string Pic { get; set; } = "";
        public string Text { get; set; } = "";
        public int Views { get; set; }
        public string Date { get; set; } = "";
        public string Starter { get; set; } = "";
        public string StarterPic { get; set; } = "";
        public string Device { get; set; } = "";
        public List<Comment> Comments { get; set; } = new List<Comment>();
    }

    sealed class Album : IHasId
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
        public string Text { get; set; } = "";
        public string Date { get; set; } = "";
        public List<string> Pics { get; set; } = new List<string>();
    }

    sealed class Ad { public string Id { get; set; } = ""; public string Pic { get; set; } = ""; public string Link { get; set; } = ""; public string Text { get; set; } = ""; public string Size { get; set; } = "1"; }

    sealed class Seed
    {
        public List<Article> Articles { get; set; } = new List<Article>();
        public List<Topic> Topics { get; set; } = new List<Topic>();
        public List<Album> Albums { get; set; } = new List<Album>();
        public Ad Ad { get; set; }
    }

    sealed class Portal
    {
        const string Uploads = "http://forum.example/news/";
        readonly string dataDir;
        readonly Seed seed;
        readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        readonly object gate = new object();
        int nextTopicId;

        public Portal(string dataDir)
        {
            this.dataDir = Path.GetFullPath(dataDir);
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(this.dataDir, "seed.json")), options);
            nextTopicId = seed.Topics.Select(t => t.Id).DefaultIfEmpty(0).Max() + 1;
        }

        static string Today => DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

        static string Br(IEnumerable<object> fields) => string.Join("<br>", fields);

        public Reply Handle(string method, string target, Dictionary<string, string> headers, byte[] body)
        {
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                int slash = target.IndexOf('/', target.IndexOf("://", StringComparison.Ordinal) + 3);
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            int mark = target.IndexOf('?');
            string path = Uri.UnescapeDataString(mark < 0 ? target : target.Substring(0, mark));
            string rawQuery = mark < 0 ? "" : target.Substring(mark + 1);
            var q = Form(rawQuery);
            lock (gate)
            {
                return path switch
                {
                    "/pais/app_get_amount_news.php" => Reply.Text(News(Arg(q, "cat")).Count() + "<br>" + seed.Topics.Select(t => t.Id).DefaultIfEmpty(0).Max()),
                    "/pais/app3_get_news.php" => NewsList(Page(News(Arg(q, "cat")), q)),
                    "/pais/app3_get_news_fromtype.php" => NewsList(Page(Newest.Where(a => a.Type == Arg(q, "cat")), q)),
                    "/pais/app3_get_localads.php" => Reply.Text(seed.Ad == null ? "0" : Br(new object[] { 1, seed.Ad.Id, seed.Ad.Pic, seed.Ad.Link, seed.Ad.Text, seed.Ad.Size })),
                    "/pais/app2_get_picture.php" => Find(seed.Articles, q, "id") is Article a
                        ? Reply.Text(Br(new object[] { a.Name, a.Text, a.Pic, a.Media, a.Date, a.Cat, a.Pic2, a.Pic3, a.Header })) : Reply.NotFound(),
                    "/pais/app2_get_article_comments.php" => Comments(Find(seed.Articles, q, "idd")?.Comments, false),
                    "/pais/app2_get_article_all_comments.php" => Comments(Find(seed.Articles, q, "idd")?.Comments, true),
                    "/pais/download_getfiles_fromnews.php" => Find(seed.Articles, q, "idd") is Article f
                        ? Reply.Text(f.Files.Count == 0 ? "0" : Br(f.Files.SelectMany(x => new object[] { x.Name, x.Id }).Prepend(f.Files.Count))) : Reply.NotFound(),
                    "/downloader/download_file_file.php" => Download(rawQuery),
                    "/pais/app2_send_comment.php" => AddComment(Find(seed.Articles, q, "id")?.Comments, q),
                    "/pais/app3_topic_send_commend.php" => AddComment(Find(seed.Topics, q, "id")?.Comments, q),
                    "/pais/app3_get_amount_topics.php" => Reply.Text(seed.Topics.Count.ToString()),
                    "/pais/app3_get_topics.php" => TopicList(Page(seed.Topics.OrderByDescending(t => t.Id), q)),
                    "/pais/app3_read_topic.php" => Find(seed.Topics, q, "id") is Topic t
                        ? Reply.Text(Br(new object[] { t.Name, t.StarterPic, t.Text, t.Date, t.Starter, t.Pic == "" ? "0" : t.Pic, t.Device })) : Reply.NotFound(),
                    "/pais/app3_topics_get_comments.php" => Comments(Find(seed.Topics, q, "idd")?.Comments, false),
                    "/pais/app3_topics_get_all_comments.php" => Comments(Find(seed.Topics, q, "idd")?.Comments, true),
                    "/pais/app3_create_topic.php" => CreateTopic(q, Form(Encoding.UTF8.GetString(body))),
                    "/pais/app3_topics_edit.php" => EditTopic(q, headers, body),
                    "/pais/app3_delete_topic.php" => Reply.Text(Find(seed.Topics, q, "idd") is Topic d && seed.Topics.Remove(d) ? "good" : "bad"),
                    "/news/picture_load_new.php" => Albums(Int(q, "load_count", 0), Int(q, "load_num", 10)),
                    "/news/picture_data.php" => Find(seed.Albums, q, "aid") is Album al
                        ? Reply.Text(string.Join("<br/>", al.Pics.Prepend(al.Name).Append(al.Date).Append(""))) : Reply.NotFound(),
                    _ when path.StartsWith("/news/") => FileReply(path.Substring("/news/".Length)),
                    _ => Reply.NotFound(),
                };
            }
        }

        IEnumerable<Article> Newest => seed.Articles.OrderByDescending(a => a.Id);

        IEnumerable<Article> News(string cat) => cat switch
        {
            "" => Newest,
            "audio" or "video" or "normal" => Newest.Where(a => a.Type == cat),
            _ => Newest.Where(a => string.Equals(a.Cat, cat, StringComparison.OrdinalIgnoreCase)),
        };

        // min is the 1-based position of the first row (0 also means the first), max the number of rows.
        static List<T> Page<T>(IEnumerable<T> rows, Dictionary<string, string> q) =>
            rows.Skip(Math.Max(Int(q, "min", 0), 1) - 1).Take(Math.Max(Int(q, "max", 10), 0)).ToList();

        static Reply NewsList(List<Article> rows) => Reply.Text(Br(rows
            .SelectMany(a => new object[] { a.Id, a.Name, a.Type, a.Pic, a.Date, a.Cat, a.Comments.Count, a.Views }).Prepend(rows.Count)));

        static Reply TopicList(List<Topic> rows) => Reply.Text(Br(rows
            .SelectMany(t => new object[] { t.Id, t.Name, t.Pic, t.Text, t.Views, t.Date, t.Comments.Count, t.Starter }).Prepend(rows.Count)));

        static Reply Comments(List<Comment> comments, bool all)
        {
            if (comments == null) return Reply.NotFound();
            var shown = all ? comments : comments.Take(3);
            return Reply.Text(Br(shown.SelectMany(c => new object[] { c.Text, c.Date, c.Name, c.Pic }).Prepend(comments.Count)));
        }

        static Reply AddComment(List<Comment> comments, Dictionary<string, string> q)
        {
            if (comments == null) return Reply.NotFound();
            comments.Insert(0, new Comment { Text = Arg(q, "comment"), Date = Today, Name = Arg(q, "name"), Pic = Arg(q, "piclink") });
            return Reply.Text("good");
        }

        Reply CreateTopic(Dictionary<string, string> q, Dictionary<string, string> form)
        {
            var topic = new Topic
            {
                Id = nextTopicId++, Name = Arg(q, "title"), Text = Arg(q, "textdesc"), StarterPic = Arg(q, "urlpic"),
                Device = Arg(q, "deviceid"), Starter = Arg(q, "topicstartname"), Date = Today,
            };
            byte[] jpeg = null;
            try { jpeg = Convert.FromBase64String(Arg(form, "myImageData")); } catch (FormatException) { }
            SetPicture(topic, jpeg, ".jpg");
            seed.Topics.Add(topic);
            return Reply.Text("good");
        }

        Reply EditTopic(Dictionary<string, string> q, Dictionary<string, string> headers, byte[] body)
        {
            if (Find(seed.Topics, q, "topicid") is not Topic topic) return Reply.NotFound();
            topic.Name = Arg(q, "title");
            topic.Text = Arg(q, "textdesc");
            headers.TryGetValue("Content-Type", out string type);
            var boundary = Regex.Match(type ?? "", "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            SetPicture(topic, boundary.Success ? Part(body, boundary.Groups[1].Value, "nmee") : null, ".png");
            return Reply.Text("good");
        }

        // Keeps an uploaded picture, when one came, as the topic's picture.
        void SetPicture(Topic topic, byte[] picture, string extension)
        {
            if (picture != null && picture.Length > 0)
            {
                string relative = "uploads/topic_" + topic.Id + extension;
                uploads[relative] = picture;
                topic.Pic = Uploads + relative;
            }
        }

        // The body is scanned as Latin-1, where every byte is one char, so offsets carry over to bytes.
        static byte[] Part(byte[] body, string boundary, string name)
        {
            var sections = Encoding.Latin1.GetString(body).Split("--" + boundary);
            foreach (var section in sections.Skip(1))
            {
                int split = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                var partName = Regex.Match(section.Substring(0, split), "(?:^|;)\\s*name=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase);
                if (!partName.Success || partName.Groups[1].Value != name) continue;
                string content = section.Substring(split + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                return Encoding.Latin1.GetBytes(content);
            }
            return null;
        }

        Reply Albums(int offset, int count)
        {
            var albums = seed.Albums.OrderByDescending(a => a.Id).ToList();
            var fields = new List<object>();
            for (int i = offset; i < offset + count; i++)
            {
                var a = i >= 0 && i < albums.Count ? albums[i] : null;
                fields.AddRange(a == null ? new object[] { 0, "", "", "", "" } : new object[] { a.Id, a.Pics.FirstOrDefault() ?? "", a.Name, a.Text, a.Date });
            }
            return Reply.Text(string.Join("||||", fields));
        }

        // The id arrives base64-encoded and unescaped ('+' and '/' as they are), so only %xx is decoded.
        Reply Download(string rawQuery)
        {
            const string key = "skhf874wdkxn33748=";
            var param = rawQuery.Split('&').FirstOrDefault(p => p.StartsWith(key, StringComparison.Ordinal));
            if (param == null) return Reply.NotFound();
            string value = Regex.Replace(param.Substring(key.Length), "%([0-9A-Fa-f]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            string id;
            try { id = Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
            catch (FormatException) { return Reply.NotFound(); }
            var file = seed.Articles.SelectMany(a => a.Files).FirstOrDefault(f => f.Id == id);
            return file == null ? Reply.NotFound() : FileReply(file.File);
        }

        Reply FileReply(string relative)
        {
            byte[] bytes;
            if (!uploads.TryGetValue(relative, out bytes))
            {
                string full = Path.GetFullPath(Path.Combine(dataDir, relative));
                if (!full.StartsWith(dataDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full)) return Reply.NotFound();
                bytes = File.ReadAllBytes(full);
            }
            string type = Path.GetExtension(relative).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".gif" => "image/gif",
                ".wav" => "audio/wav",
                ".txt" => "text/plain; charset=utf-8",
                ".pdf" => "application/pdf",
                _ => "application/octet-stream",
            };
            return new Reply { Status = 200, Type = type, Body = bytes };
        }

        static T Find<T>(List<T> items, Dictionary<string, string> q, string name) where T : class, IHasId =>
            int.TryParse(Arg(q, name), out int id) ? items.FirstOrDefault(x => x.Id == id) : null;

        static string Arg(Dictionary<string, string> q, string name) => q.TryGetValue(name, out var v) ? v : "";

        static int Int(Dictionary<string, string> q, string name, int fallback) => int.TryParse(Arg(q, name), out int v) ? v : fallback;

        // application/x-www-form-urlencoded, also used for query strings: '+' is a space, %xx a UTF-8 byte.
        static Dictionary<string, string> Form(string text)
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = Decode(eq < 0 ? pair : pair.Substring(0, eq)), value = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
                result.TryAdd(name, value);
            }
            return result;
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
