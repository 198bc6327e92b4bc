// Stand-in for the news portal (news-portal.example) that can't be had here: its JSON API, served as an HTTP proxy on loopback.
using System.Text.Encodings.Web;
using System.Text.Json;
using NewsServer;

// dotnet run --project stubs/NewsServer -- --urls http://127.0.0.1:PORT [--data file.json] [--fail getBanner,getTwitter]
NewsServerHost.Create(args).App.Run();

namespace NewsServer
{
    /// <summary>
    /// One news portal: the web app, its data, the kept customer registrations and the endpoints
    /// made to fail on purpose. Dispose stops it.
    /// </summary>
    public sealed class NewsPortal : IDisposable
    {
        readonly List<Customer> customers = new List<Customer>();
        readonly Dictionary<string, int> failing = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        internal NewsPortal(WebApplication app, NewsData data)
        {
            App = app;
            Data = data;
        }

        public WebApplication App { get; }

        public NewsData Data { get; }

        /// <summary>"http://127.0.0.1:PORT", set once started; use it as the HTTP proxy (or as a base URL).</summary>
        public string ProxyUrl { get; internal set; }

        public int Port => new Uri(ProxyUrl).Port;

        /// <summary>A copy of the customer registrations posted so far, oldest first.</summary>
        public List<Customer> Customers
        {
            get { lock (customers) { return new List<Customer>(customers); } }
        }

        internal void AddCustomer(Customer customer)
        {
            lock (customers) { customers.Add(customer); }
        }

        /// <summary>
        /// Makes api/{endpoint} (e.g. "getBanner", any case) answer HTTP 500 for the next
        /// <paramref name="times"/> requests, or until <see cref="Recover"/> when times is -1.
        /// </summary>
        public void Fail(string endpoint, int times = -1)
        {
            lock (failing) { failing[endpoint.Trim('/')] = times; }
        }

        public void Recover(string endpoint)
        {
            lock (failing) { failing.Remove(endpoint.Trim('/')); }
        }

        public void RecoverAll()
        {
            lock (failing) { failing.Clear(); }
        }

        /// <summary>True when this request to api/{endpoint} must fail; counts it down.</summary>
        internal bool ShouldFail(string endpoint)
        {
            lock (failing)
            {
                if (!failing.TryGetValue(endpoint, out int left))
                {
                    return false;
                }
                if (left > 0)
                {
                    if (left == 1) failing.Remove(endpoint); else failing[endpoint] = left - 1;
                }
                return left != 0;
            }
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
    }

    public static class NewsServerHost
    {
        static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            // Keep the bodies' <br> and &nbsp; readable in the replies.
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        static readonly JsonSerializerOptions readOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        /// <summary>The news-data.json shipped beside the program (copied to the output folder).</summary>
        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "news-data.json");

        /// <summary>
        /// For tests: starts a portal on a free loopback port with the given data file (null: the
        /// default one). Dispose the result to stop it.
        /// </summary>
        public static NewsPortal Start(string dataFile = null)
        {
            var args = new List<string> { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default", "Warning" };
            if (dataFile != null)
            {
                args.Add("--data");
                args.Add(dataFile);
            }
            var portal = Create(args.ToArray());
            portal.App.StartAsync().GetAwaiter().GetResult();
            portal.ProxyUrl = portal.App.Urls.First().TrimEnd('/');
            return portal;
        }

        /// <summary>
        /// Builds (does not start) a portal from command-line style options: --urls (loopback only,
        /// default http://127.0.0.1:5080), --data (default <see cref="DefaultDataFile"/>) and
        /// --fail (comma-separated endpoints that always answer 500).
        /// </summary>
        public static NewsPortal Create(string[] args)
        {
            var allArgs = args.Concat(new[] { "--hostBuilder:reloadConfigOnChange", "false" }).ToArray();
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                Args = allArgs,
                ApplicationName = typeof(NewsServerHost).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });

            string urls = builder.Configuration["urls"];
            if (string.IsNullOrWhiteSpace(urls))
            {
                urls = "http://127.0.0.1:5080";
            }
            foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri uri) || !uri.IsLoopback)
                {
                    throw new ArgumentException("NewsServer listens on loopback only, not on " + url);
                }
            }
            builder.WebHost.UseUrls(urls);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            // Absolute-form proxy requests: take the host from the request line.
            builder.WebHost.ConfigureKestrel(kestrel => kestrel.AllowHostHeaderOverride = true);

            string dataFile = builder.Configuration["data"];
            dataFile = string.IsNullOrWhiteSpace(dataFile) ? DefaultDataFile : Path.GetFullPath(dataFile);
            var data = LoadData(dataFile);

            var app = builder.Build();
            var portal = new NewsPortal(app, data);
            string fail = builder.Configuration["fail"];
            if (!string.IsNullOrWhiteSpace(fail))
            {
                foreach (string endpoint in fail.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    portal.Fail(endpoint);
                }
            }
            app.Logger.LogInformation("News data: {File}", dataFile);
            MapEndpoints(app, portal);
            return portal;
        }

        static NewsData LoadData(string dataFile)
        {
            var data = JsonSerializer.Deserialize<NewsData>(File.ReadAllText(dataFile), readOptions);
            data.categories ??= new List<Category>();
            data.banners ??= new List<Banner>();
            data.news ??= new List<StoredNews>();
            FillChildren(data.categories);
            // Newest first; same time: higher id first.
            data.news = data.news
                .OrderByDescending(n => n.created, StringComparer.Ordinal)
                .ThenByDescending(n => long.TryParse(n.id, out long id) ? id : 0)
                .ToList();
            return data;
        }

        static void FillChildren(List<Category> categories)
        {
            foreach (var category in categories)
            {
                category.child ??= new List<Category>();
                FillChildren(category.child);
            }
        }

        static IResult Json(object value) => Results.Json(value, writeOptions);

        static IResult Success(object data) => Json(new { code = 200, status = "success", data });

        static void MapEndpoints(WebApplication app, NewsPortal portal)
        {
            var data = portal.Data;

            // Request log, and the endpoints made to fail on purpose.
            app.Use(async (context, next) =>
            {
                string path = context.Request.Path.Value ?? "";
                string endpoint = path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) ? path.Substring(5).Trim('/') : null;
                if (endpoint != null && portal.ShouldFail(endpoint))
                {
                    context.Response.StatusCode = 500;
                    await context.Response.WriteAsJsonAsync(
                        new { code = 500, status = "error", message = "Failed on purpose" }, writeOptions);
                }
                else
                {
                    await next(context);
                }
                app.Logger.LogInformation("{Method} {Host}{Path}{Query} -> {Status}", context.Request.Method,
                    context.Request.Host, path, context.Request.QueryString, context.Response.StatusCode);
            });

            app.MapGet("/api/getCategory", () => Success(data.categories));

            app.MapGet("/api/getBanner", () => Success(data.banners));

            app.MapGet("/api/getFacebook", () => Success(data.facebook));

            app.MapGet("/api/getTwitter", () => Success(data.twitter));

            app.MapGet("/api/getLatestnews", () =>
            {
                var latest = data.news.Take(10).Select(n => n.ToNews()).ToList();
                return Json(new { code = 200, status = "success", data = latest, count = latest.Count });
            });

            app.MapGet("/api/getNews", (HttpRequest request) =>
            {
                int.TryParse(request.Query["offset"], out int offset);
                offset = Math.Max(offset, 0);
                string catId = request.Query["catId"].ToString().Trim();
                var inCategory = data.news.Where(n => n.catId == catId).ToList();
                var page = inCategory.Skip(offset).Take(10).Select(n => n.ToNews()).ToList();
                return Json(new { code = 200, status = "success", data = page, count = inCategory.Count });
            });

            app.MapGet("/api/getNewsdetail", (HttpRequest request) =>
            {
                string newsId = request.Query["newsId"].ToString().Trim();
                var story = data.news.FirstOrDefault(n => n.id == newsId);
                if (story == null)
                {
                    return Json(new { code = 404, status = "error", message = "News not found" });
                }
                return Success(story.ToNews());
            });

            app.MapPost("/api/customer", async (HttpRequest request) =>
            {
                string body = await new StreamReader(request.Body).ReadToEndAsync();
                Customer customer;
                try
                {
                    customer = JsonSerializer.Deserialize<Customer>(body, readOptions);
                }
                catch (JsonException)
                {
                    return Json(new { status = "error", message = "Invalid JSON body" });
                }
                if (customer == null || string.IsNullOrWhiteSpace(customer.regid))
                {
                    return Json(new { status = "error", message = "regid is required" });
                }
                portal.AddCustomer(customer);
                return Json(new { status = "success", message = "Customer registered" });
            });

            app.MapGet("/api/customer", () => Json(portal.Customers));
        }
    }
}
