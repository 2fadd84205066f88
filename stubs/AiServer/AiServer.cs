// Stand-in for the Gemini and Groq services (not those services): a small HTTP server on 127.0.0.1
// that answers what GeminiAI sends, Gemini's generateContent and Groq's chat completions. Its reply
// is computed from the prompt: for a rating prompt it reads the menu and follows the prompt's rules;
// a question gets a short answer built on the question's words.
//   dotnet run --project stubs/AiServer -- --port N [--refuse KEY]... [--quota N] [--think]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class AiServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, int> used = new Dictionary<string, int>();

    public int Port { get; set; } = 5080;

    /// <summary>Keys answered as invalid: Gemini 400 INVALID_ARGUMENT, Groq 401 invalid_api_key.</summary>
    public HashSet<string> RefusedKeys { get; } = new HashSet<string>();

    /// <summary>Requests each key may make before it gets 429; negative means no limit.</summary>
    public int Quota { get; set; } = -1;

    /// <summary>Puts a &lt;think&gt;...&lt;/think&gt; block before each reply.</summary>
    public bool Think { get; set; }

    /// <summary>Answers with no text: Gemini a prompt blocked for safety, Groq a message without content.</summary>
    public bool Block { get; set; }

    /// <summary>One line per request: route and key.</summary>
    public List<string> Requests { get; } = new List<string>();

    public static int Main(string[] args)
    {
        AiServer server = new AiServer();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port":
                    server.Port = int.Parse(args[++i]);
                    break;
                case "--refuse":
                    server.RefusedKeys.Add(args[++i]);
                    break;
                case "--quota":
                    server.Quota = int.Parse(args[++i]);
                    break;
                case "--think":
                    server.Think = true;
                    break;
                default:
                    Console.Error.WriteLine("usage: --port N [--refuse KEY]... [--quota N] [--think]");
                    return 2;
            }
        }
        server.Start();
        Console.WriteLine($"AI stand-in listening on http://127.0.0.1:{server.Port}");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public AiServer Start()
    {
        listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        return this;
    }

    public void Dispose()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        string path = request.Url.AbsolutePath;
        bool gemini = path.StartsWith("/v1beta/models/") && path.EndsWith(":generateContent");
        // Gemini's route is matched by prefix and suffix, so any model name is answered, while the
        // real services reject an unknown model.
        bool groq = path == "/openai/v1/chat/completions";
        int status = 200;
        string reply;
        if (!gemini && !groq)
        {
            status = 404;
            reply = "{\"error\":\"not found\"}";
        }
        else
        {
            // A request with no key gets the empty key and is answered like any other, where the
            // real services refuse it.
            string key = gemini ? request.QueryString["key"] ?? "" : (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            bool overQuota;
            lock (used)
            {
                Requests.Add((gemini ? "gemini " : "groq ") + key);
                // Each request counts against its key, refused and over-quota ones too, and counts
                // never reset while the server runs, unlike the real services' time-windowed rate
                // limits.
                used[key] = used.TryGetValue(key, out int n) ? n + 1 : 1;
                overQuota = Quota >= 0 && used[key] > Quota;
            }
            if (RefusedKeys.Contains(key))
            {
                status = gemini ? 400 : 401;
                reply = gemini
                    ? Error(400, "API key not valid. Please pass a valid API key.", "INVALID_ARGUMENT")
                    : "{\"error\":{\"message\":\"Invalid API Key\",\"type\":\"invalid_request_error\",\"code\":\"invalid_api_key\"}}";
            }
            else if (overQuota)
            {
                status = 429;
                reply = gemini
                    ? Error(429, "You exceeded your current quota.", "RESOURCE_EXHAUSTED")
                    : "{\"error\":{\"message\":\"Rate limit reached for requests\",\"type\":\"requests\",\"code\":\"rate_limit_exceeded\"}}";
            }
            else if (Block)
            {
                reply = gemini
                    ? new JObject { ["promptFeedback"] = new JObject { ["blockReason"] = "SAFETY" } }.ToString(Formatting.Indented)
                    : GroqReply((string)JObject.Parse(body)["model"], null);
            }
            else
            {
                JObject json = JObject.Parse(body);
                // Only the first content part or first message is read as the prompt, while the
                // real services take the whole list.
                string prompt = gemini ? (string)json["contents"][0]["parts"][0]["text"] : (string)json["messages"][0]["content"];
                string text = (Think ? "<think>Aku pikir-pikir dulu menunya.</think>\n" : "") + Reply(prompt);
                reply = gemini ? GeminiReply(text) : GroqReply((string)json["model"], text);
            }
        }
        byte[] bytes = Encoding.UTF8.GetBytes(reply);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static string Error(int code, string message, string status)
    {
        return new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message, ["status"] = status } }.ToString(Formatting.Indented);
    }

    // Bentuk balasan Gemini: JSON berindentasi, teks di candidates[0].content.parts[0].text.
    private static string GeminiReply(string text)
    {
        JObject part = new JObject { ["text"] = text };
        JObject content = new JObject { ["parts"] = new JArray(part), ["role"] = "model" };
        JObject candidate = new JObject { ["content"] = content, ["finishReason"] = "STOP" };
        return new JObject { ["candidates"] = new JArray(candidate) }.ToString(Formatting.Indented);
    }

    private static string GroqReply(string model, string text)
    {
        JObject message = new JObject { ["role"] = "assistant", ["content"] = text };
        JObject choice = new JObject { ["index"] = 0, ["message"] = message, ["finish_reason"] = "stop" };
        return new JObject { ["object"] = "chat.completion", ["model"] = model, ["choices"] = new JArray(choice) }.ToString(Formatting.None);
    }

    private static string Between(string text, string start, string end)
    {
        int from = text.IndexOf(start, StringComparison.Ordinal);
        if (from < 0)
        {
            return null;
        }
        from += start.Length;
        int to = text.IndexOf(end, from, StringComparison.Ordinal);
        return to < 0 ? text.Substring(from) : text.Substring(from, to - from);
    }

    // Kata pertama nama makanan (kata intinya, misal "Kacang" pada "Kacang Tanah Goreng") disebut di teks.
    private static bool Names(string text, string item)
    {
        return Regex.IsMatch(text, $"\\b{Regex.Escape(item.Split(' ')[0])}\\b", RegexOptions.IgnoreCase);
    }

    public static string Reply(string prompt)
    {
        string menu = Between(prompt, "Menu makanan di meja saat ini: ", "\n");
        if (menu == null)
        {
            string question = Between(prompt, "Seseorang bertanya padamu: '", "'. Jawablah") ?? prompt;
            return $"Hmm, {question.Trim().TrimEnd('?', '.', '!')}? Menurutku sih seru, tapi aku lebih suka ngobrolin makan siang! 😀";
        }

        string allergies = Between(prompt, "Alergi makananmu: ", ". Makanan kesukaanmu") ?? "";
        string preferences = Between(prompt, "Makanan kesukaanmu: ", ". Sifat/Kepribadianmu") ?? "";
        // Bagian setelah "tidak suka" / "kurang suka" bukan makanan favorit.
        string favourites = Regex.Split(preferences, "(tidak|kurang) suka", RegexOptions.IgnoreCase)[0];

        List<(string name, string category)> items = Regex.Matches(menu, @"([^,():]+?) \(Kategori: ([^,]+), Kalori: [^)]*\)")
            .Select(m => (m.Groups[1].Value.Trim(), m.Groups[2].Value.Trim())).ToList();
        List<string> drinks = items.Where(i => i.category == "Minuman" || i.category == "Susu").Select(i => i.name).ToList();
        List<string> foods = items.Where(i => i.category != "Minuman" && i.category != "Susu").Select(i => i.name).ToList();
        string allergen = items.Select(i => i.name).FirstOrDefault(n => Names(allergies, n));
        string favourite = items.Select(i => i.name).FirstOrDefault(n => Names(favourites, n));
        string all = string.Join(", ", items.Select(i => i.name));

        int rating;
        string comment;
        if (allergen != null)
        {
            rating = 1;
            comment = $"Aduh parah! Aku kan alergi, kok dikasih {allergen}?! 😭";
        }
        else
        {
            // Aturan dari prompt: 0-1 item maks 2, 2 item maks 3, tanpa minuman maks 3, tanpa makanan maks 2.
            int cap = items.Count <= 1 ? 2 : items.Count == 2 ? 3 : 5;
            if (drinks.Count == 0)
            {
                cap = Math.Min(cap, 3);
            }
            if (foods.Count == 0)
            {
                cap = Math.Min(cap, 2);
            }
            rating = Math.Min(cap, (items.Count >= 3 ? 4 : items.Count == 2 ? 2 : 1) + (favourite != null ? 1 : 0));
            if (items.Count == 0)
            {
                comment = "Mejanya kosong, makanannya mana?! 😡";
            }
            else if (foods.Count == 0)
            {
                comment = $"Masa cuma dikasih {all} doang, makanannya mana?! 😡";
            }
            else if (drinks.Count == 0)
            {
                comment = $"Duh seret banget, {all} tanpa minum, minumnya mana sih?! 😭";
            }
            else if (items.Count <= 2)
            {
                comment = $"Cuma {all}? Gizinya kurang lengkap nih... 😭";
            }
            else if (favourite != null)
            {
                comment = $"Wahhh ada {favourite}, favoritku! Yummy! 😍";
            }
            else
            {
                comment = $"Asyikk! {all}, lengkap dan enak! 😋";
            }
        }
        return $"[RATING: {rating}/5] {comment}";
    }
}
