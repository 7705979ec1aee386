// Stand-in for Ollama (the local AI server), used for running and testing this project here.
// "ollama serve" answers the HTTP API on 127.0.0.1:11434; "ollama pull/rm NAME" edit the model store,
// a folder ($OLLAMA_MODELS, else ~/.ollama/models) with one small file per model. There is no language
// model: an answer is Markdown built from the prompt (a "## model" heading, one bullet per prompt line).
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

/// <summary>
/// Parses the command line into serve, pull or rm. Pull and rm add and delete one-name files in the
/// model store. Serve answers each request on its own task; the store decides which models exist,
/// and a shared dictionary records which ones generate has loaded.
/// </summary>
static class Program
{
    /// <summary>
    /// The port is fixed here, while Ollama takes its listen address from OLLAMA_HOST.
    /// </summary>
    const int Port = 11434;

    // name[:tag]; the name may hold lowercase letters, digits and . _ - /, and starts with a letter or digit.
    static readonly Regex ValidName = new Regex(@"^[a-z0-9][a-z0-9._/-]*(:[A-Za-z0-9._-]+)?\z");

    static readonly JsonSerializerOptions JsonOptions =
        new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Models loaded by /api/generate calls in this serve process (what /api/ps reports).
    static readonly ConcurrentDictionary<string, bool> Loaded = new ConcurrentDictionary<string, bool>();

    static int Main(string[] args)
    {
        string command = args.Length > 0 ? args[0] : "";
        if (command == "serve" && args.Length == 1) return Serve();
        if (command == "pull" && args.Length == 2) return Pull(args[1]);
        if (command == "rm" && args.Length == 2) return Remove(args[1]);

        Console.Error.WriteLine("Usage:\n  ollama serve\n  ollama pull NAME\n  ollama rm NAME");
        return 1;
    }

    // ---- model store ----

    static string StoreDir()
    {
        string dir = Environment.GetEnvironmentVariable("OLLAMA_MODELS");
        if (!string.IsNullOrEmpty(dir)) return dir;
        string home = Environment.GetEnvironmentVariable("HOME");
        if (string.IsNullOrEmpty(home)) home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        return Path.Combine(home, ".ollama", "models");
    }

    // "phi3" means "phi3:latest".
    static string WithTag(string name) => name.Contains(":") ? name : name + ":latest";

    // Valid names never contain '@' or '+', so this mapping can't make two models share a file.
    static string ModelFile(string name) =>
        Path.Combine(StoreDir(), name.Replace(':', '@').Replace('/', '+') + ".model");

    static List<string> ReadStore()
    {
        string dir = StoreDir();
        if (!Directory.Exists(dir)) return new List<string>();
        return Directory.GetFiles(dir, "*.model")
            .Select(f => File.ReadAllText(f).Trim())
            .Where(n => n.Length > 0)
            .OrderBy(n => n, StringComparer.Ordinal)
            .ToList();
    }

    // ---- CLI ----

    static int Pull(string arg)
    {
        if (!ValidName.IsMatch(arg))
        {
            Console.Error.WriteLine("Error: invalid model name");
            return 1;
        }
        string name = WithTag(arg);
        // Like Ollama, the progress goes to stderr.
        Console.Error.WriteLine("pulling manifest");
        Directory.CreateDirectory(StoreDir());
        // Nothing is downloaded: any name passing ValidName is accepted and its file holds only
        // the name. Ollama fetches the model from a registry and fails for unknown names.
        File.WriteAllText(ModelFile(name), name);
        Console.Error.WriteLine($"writing manifest for {name}");
        Console.Error.WriteLine("success");
        return 0;
    }

    static int Remove(string arg)
    {
        string name = WithTag(arg);
        if (!ValidName.IsMatch(arg) || !File.Exists(ModelFile(name)))
        {
            Console.Error.WriteLine($"Error: model '{arg}' not found");
            return 1;
        }
        File.Delete(ModelFile(name));
        Console.WriteLine($"deleted '{arg}'");
        return 0;
    }

    // ---- HTTP server ----

    static int Serve()
    {
        var listener = new HttpListener();
        // Clients use both host names; the listener matches requests on the Host header.
        listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
        listener.Prefixes.Add($"http://localhost:{Port}/");
        try
        {
            listener.Start();
        }
        catch (Exception ex) // usually: the port is already taken
        {
            Console.Error.WriteLine($"Error: listen tcp 127.0.0.1:{Port}: {ex.Message}");
            return 1;
        }
        Console.Error.WriteLine($"Listening on 127.0.0.1:{Port} (Ollama stand-in), models in {StoreDir()}");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            Task.Run(() => Handle(context)); // one task per request, so a long stream blocks nothing
        }
    }

    static async Task Handle(HttpListenerContext context)
    {
        string method = context.Request.HttpMethod;
        string path = context.Request.Url.AbsolutePath;
        try
        {
            if (method == "GET" && path == "/")
                await Send(context, 200, "text/plain; charset=utf-8", "Ollama is running");
            else if (method == "GET" && path == "/api/tags")
                await SendJson(context, 200, ModelList(ReadStore()));
            else if (method == "GET" && path == "/api/ps")
                await SendJson(context, 200, ModelList(Loaded.Keys.OrderBy(n => n, StringComparer.Ordinal)));
            else if (method == "POST" && path == "/api/generate")
                await Generate(context);
            else if (method == "POST" && path == "/v1/chat/completions")
                await ChatCompletions(context);
            else
                await Send(context, 404, "text/plain; charset=utf-8", "404 page not found");
        }
        catch (JsonException ex)
        {
            await SendJson(context, 400, new { error = "invalid request body: " + ex.Message });
        }
        catch (Exception ex) when (ex is HttpListenerException || ex is IOException || ex is ObjectDisposedException)
        {
            // The client went away (for example it cancelled a stream); nothing left to do.
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"{method} {path}: {ex}");
        }
        finally
        {
            try { context.Response.Close(); } catch { }
        }
    }

    /// <summary>
    /// Entries carry only name and model, while Ollama's lists also include fields such as size and
    /// digest.
    /// </summary>
    static object ModelList(IEnumerable<string> names) =>
        new { models = names.Select(n => new { name = n, model = n }).ToArray() };

    static async Task Generate(HttpListenerContext context)
    {
        using JsonDocument request = JsonDocument.Parse(ReadBody(context));
        JsonElement root = request.RootElement;
        string given = GetString(root, "model");
        string model = WithTag(given);
        if (given == "" || !ReadStore().Contains(model))
        {
            await SendJson(context, 404, new { error = $"model '{given}' not found" });
            return;
        }

        if (root.TryGetProperty("keep_alive", out JsonElement keepAlive) && IsZero(keepAlive))
        {
            Loaded.TryRemove(model, out _);
            await SendJson(context, 200, new { model, response = "", done = true, done_reason = "unload" });
            return;
        }

        // Entries stay until a keep_alive of zero removes them. Ollama unloads a model by itself
        // when its keep_alive, five minutes by default, runs out.
        Loaded[model] = true;
        string prompt = GetString(root, "prompt");
        if (prompt.Trim() == "") // an empty prompt only loads the model
        {
            await SendJson(context, 200, new { model, response = "", done = true });
            return;
        }

        string answer = Answer(model, prompt);
        bool stream = !root.TryGetProperty("stream", out JsonElement s) || s.ValueKind != JsonValueKind.False;
        if (!stream)
        {
            await SendJson(context, 200, new { model, response = answer, done = true, done_reason = "stop" });
            return;
        }

        HttpListenerResponse response = context.Response;
        response.StatusCode = 200;
        response.ContentType = "application/x-ndjson";
        response.SendChunked = true;
        foreach (string chunk in Chunks(answer, 3))
        {
            await WriteLine(response, new { model, response = chunk, done = false });
            await Task.Delay(20);
        }
        // This final message has no timing or token counts, which Ollama adds to its last generate
        // message.
        await WriteLine(response, new { model, response = "", done = true, done_reason = "stop" });
    }

    static async Task ChatCompletions(HttpListenerContext context)
    {
        using JsonDocument request = JsonDocument.Parse(ReadBody(context));
        JsonElement root = request.RootElement;
        string given = GetString(root, "model");
        string model = WithTag(given);
        if (given == "" || !ReadStore().Contains(model))
        {
            var error = new { message = $"model \"{given}\" not found, try pulling it first", type = "api_error" };
            await SendJson(context, 404, new { error });
            return;
        }

        // The answer is made from the last user message.
        string prompt = "";
        // Any stream field is ignored and one JSON body is always sent. Ollama streams server-sent
        // events here when stream is true.
        if (root.TryGetProperty("messages", out JsonElement messages) && messages.ValueKind == JsonValueKind.Array)
            prompt = GetString(messages.EnumerateArray().LastOrDefault(m => GetString(m, "role") == "user"), "content");

        Loaded[model] = true;
        var reply = new { role = "assistant", content = Answer(model, prompt) };
        var choice = new { index = 0, message = reply, finish_reason = "stop" };
        await SendJson(context, 200, new
        {
            id = "chatcmpl-" + new Random().Next(100, 1000), @object = "chat.completion",
            created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), model, choices = new[] { choice },
        });
    }

    // ---- the "model": Markdown made from the prompt ----

    static string Answer(string model, string prompt)
    {
        var lines = prompt.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0);
        return $"## {model}\n" + string.Join("\n", lines.Select(l => "- " + l));
    }

    // Splits text into pieces of a few words each; joined together they give the text back exactly.
    static IEnumerable<string> Chunks(string text, int wordsPerChunk)
    {
        var words = Regex.Matches(text, @"\s*\S+\s*").Cast<Match>().Select(m => m.Value).ToList();
        for (int i = 0; i < words.Count; i += wordsPerChunk)
            yield return string.Concat(words.Skip(i).Take(wordsPerChunk));
    }

    // ---- helpers ----

    // keep_alive 0, "0" or "0s" means: unload now.
    static bool IsZero(JsonElement value) =>
        value.ValueKind == JsonValueKind.Number ? value.GetDouble() == 0
        : value.ValueKind == JsonValueKind.String && value.GetString().Trim() is "0" or "0s";

    static string GetString(JsonElement obj, string property) =>
        obj.ValueKind == JsonValueKind.Object && obj.TryGetProperty(property, out JsonElement value)
            && value.ValueKind == JsonValueKind.String ? value.GetString() : "";

    static string ReadBody(HttpListenerContext context)
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        return reader.ReadToEnd();
    }

    static async Task WriteLine(HttpListenerResponse response, object value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, JsonOptions) + "\n");
        await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
        await response.OutputStream.FlushAsync();
    }

    static Task SendJson(HttpListenerContext context, int status, object value) =>
        Send(context, status, "application/json; charset=utf-8", JsonSerializer.Serialize(value, JsonOptions));

    static async Task Send(HttpListenerContext context, int status, string contentType, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = contentType;
        context.Response.ContentLength64 = bytes.Length;
        await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
    }
}
