/*
 * Sends one prompt to one of two chat-completion web APIs and returns the reply text through an
 * OnResponse callback, rotating through a pool of API keys whenever a request or its parsing
 * fails. Awake keeps one persistent instance and calls UpdateAPIKeyFromSaved. That method copies
 * settings from a GeminiConfig asset, syncs keys with PlayerPrefs and picks activeApiKey, and
 * DetectProvider then chooses the provider from the key's prefix. SendMessageToGemini starts the
 * matching coroutine. On failure the coroutine calls TrySwitchToNextBackupKey, which blacklists
 * the key in the static rateLimitedKeys set and selects another, then re-enters
 * SendMessageToGemini. Replies are cut out of the raw JSON by string search rather than a JSON
 * parser.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class GeminiAI : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject, so
    /// callers reach the component through this field.
    /// </summary>
    public static GeminiAI Instance;

    [Header("Global Asset Configuration")]
    [Tooltip("Asset konfigurasi global. Jika dipasang, semua scene otomatis memakai key dari asset ini!")]
    public GeminiConfig globalConfig;
    /// <summary>
    /// When checked, UpdateAPIKeyFromSaved uses the trimmed apiKey as the active key and returns
    /// before any PlayerPrefs read or write.
    /// </summary>
    [Tooltip("Jika dicentang, game HANYA menggunakan API Key manual dari Inspector (mengabaikan simpanan Settings/PlayerPrefs)")]
    public bool useInspectorKeyOnly = false;
    /// <summary>
    /// The key used by the next request; it can come from PlayerPrefs, the inspector field or the
    /// rotation pool, and DetectProvider runs after each change so activeProvider matches it.
    /// </summary>
    private string activeApiKey;

    [Header("API Configuration")]
    [Tooltip("Masukkan API Key Utama. Diawali 'AI' = Gemini, selain itu = Groq")]
    public string apiKey = "MASUKKAN_API_KEY_UTAMA";
    /// <summary>
    /// GetCombinedApiKeyPool merges these with apiKey into the rotation pool, dropping empty
    /// entries and duplicates.
    /// </summary>
    [Tooltip("Daftar API Key Cadangan (akan digilir otomatis jika API Key sebelumnya limit/error)")]
    public List<string> backupApiKeys = new List<string>();
    [Tooltip("Model Gemini: gemini-1.5-flash, gemini-2.0-flash-exp, dll")]
    public string geminiModelName = "gemini-1.5-flash";
    [Tooltip("Model Groq: qwen/qwen3.6-27b, llama-3.3-70b-versatile, dll")]
    public string groqModelName = "qwen/qwen3.6-27b";

    /// <summary>
    /// PostRequestGemini appends the model name, the generateContent action and the active key as a
    /// query parameter to this base.
    /// </summary>
    private string geminiBaseUrl = "https://generativelanguage.googleapis.com/v1beta/models/";
    /// <summary>
    /// A fixed endpoint; for this provider the key is sent in an Authorization header instead of
    /// the URL.
    /// </summary>
    private string groqBaseUrl = "https://api.groq.com/openai/v1/chat/completions";
    private int currentBackupIndex = -1;

    /// <summary>
    /// DetectProvider overwrites this whenever the active key changes, and Awake triggers that
    /// through UpdateAPIKeyFromSaved, so a value typed into the inspector does not survive into
    /// play.
    /// </summary>
    [Header("Status (Otomatis)")]
    [Tooltip("Provider aktif saat ini (ditentukan otomatis dari API Key)")]
    public AIProvider activeProvider = AIProvider.Gemini;

    public enum AIProvider
    {
        Gemini = 0,
        Groq = 1
    }

    /// <summary>
    /// isSuccess is false when every key was tried and failed, an unreadable reply included.
    /// </summary>
    public delegate void OnResponse(string response, bool isSuccess);

    // Memory
    [System.Serializable]
    public class ChatMessage
    {
        public string role;
        public string text;
    }

    [Header("Memory Settings")]
    public List<ChatMessage> conversationHistory = new List<ChatMessage>();
    public int maxHistory = 10;

    /// <summary>
    /// Both request coroutines assign this to UnityWebRequest.timeout; a request that runs past it
    /// fails and takes the same key-rotation path as any other error.
    /// </summary>
    [Header("Network Timeout Settings")]
    [Tooltip("Batas waktu maksimal (dalam detik) menunggu respon API sebelum otomatis batal/ganti ke API Key backup (default: 8 detik)")]
    public int apiTimeoutSeconds = 8;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // Clearing the static blacklist here means the first instance starts with every key
            // usable.
            rateLimitedKeys.Clear();
            UpdateAPIKeyFromSaved();
        }
        else if (Instance != this)
        {
            // A duplicate removes its whole GameObject, so any other components on that object are
            // destroyed with it.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs in the editor when inspector values change, mirroring the asset into the fields. A
    /// non-empty model name or a positive timeout in the asset replaces the field's value. apiKey
    /// is copied even when it is empty, and backupApiKeys is copied only when the asset's list is
    /// non-null.
    /// </summary>
    void OnValidate()
    {
        // Otomatis isi asset jika belum diisi manual
        if (globalConfig == null)
        {
            // Looks for an asset named GeminiConfig in any Resources folder; when none exists,
            // globalConfig stays null and the fields are left as they are.
            globalConfig = Resources.Load<GeminiConfig>("GeminiConfig");
        }

        if (globalConfig != null)
        {
            apiKey = globalConfig.apiKey;
            if (globalConfig.backupApiKeys != null)
            {
                // The list is copied, so later edits to this component's list do not change the
                // asset.
                backupApiKeys = new List<string>(globalConfig.backupApiKeys);
            }
            if (!string.IsNullOrEmpty(globalConfig.geminiModelName))
            {
                geminiModelName = globalConfig.geminiModelName;
            }
            if (!string.IsNullOrEmpty(globalConfig.groqModelName))
            {
                groqModelName = globalConfig.groqModelName;
            }
            if (globalConfig.apiTimeoutSeconds > 0)
            {
                apiTimeoutSeconds = globalConfig.apiTimeoutSeconds;
            }
        }
    }

    // Membaca API Key: Otomatis Asset/Resources GeminiConfig -> Mode Inspector Override -> Tersimpan di Settings -> Default Inspector
    public void UpdateAPIKeyFromSaved()
    {
        // 1. Cek apakah asset GeminiConfig ter-assign
        if (globalConfig == null)
        {
            // Repeats the OnValidate loading at runtime because Awake calls this method, so the
            // asset overrides the inspector fields every time the key is refreshed.
            globalConfig = Resources.Load<GeminiConfig>("GeminiConfig");
        }

        if (globalConfig != null)
        {
            apiKey = globalConfig.apiKey;
            if (globalConfig.backupApiKeys != null)
            {
                backupApiKeys = new List<string>(globalConfig.backupApiKeys);
            }
            if (!string.IsNullOrEmpty(globalConfig.geminiModelName))
            {
                geminiModelName = globalConfig.geminiModelName;
            }
            if (!string.IsNullOrEmpty(globalConfig.groqModelName))
            {
                groqModelName = globalConfig.groqModelName;
            }
            if (globalConfig.apiTimeoutSeconds > 0)
            {
                apiTimeoutSeconds = globalConfig.apiTimeoutSeconds;
            }
            Debug.Log($"<color=green>[AI System] Otomatis membaca API Key Utama & {backupApiKeys.Count} Backup Key dari GeminiConfig Asset (Timeout: {apiTimeoutSeconds}s)!</color>");
        }

        // 2. Mode Paksa Inspector (Abaikan PlayerPrefs / Menu Settings)
        if (useInspectorKeyOnly)
        {
            // The key is trimmed, and a null key becomes empty, which DetectProvider then treats
            // as Gemini.
            activeApiKey = apiKey != null ? apiKey.Trim() : "";
            Debug.Log("<color=cyan>[AI] Menggunakan API Key manual dari Inspector (Mode Paksa Inspector).</color>");
            DetectProvider();
            return;
        }

        // 3. Simpan API Keys dari Inspector ke PlayerPrefs (agar Settings menu selalu sinkron)
        if (!string.IsNullOrEmpty(apiKey) && apiKey != "MASUKKAN_API_KEY_UTAMA")
        {
            // The inspector key overwrites the saved one. A key that was saved earlier, for
            // example from a settings screen, therefore wins only when apiKey is empty or still
            // holds its default value.
            PlayerPrefs.SetString("GeminiAPIKey", apiKey.Trim());
            PlayerPrefs.Save();
        }

        // 4. Muat Backup API Keys
        if (backupApiKeys != null && backupApiKeys.Count > 0)
        {
            // Backups are saved as a single string joined with ';'. The reading branch below trims
            // each part and drops empty ones, so ["a", " b"] saves as "a; b" and reads back as
            // ["a", "b"].
            string combined = string.Join(";", backupApiKeys);
            PlayerPrefs.SetString("GeminiBackupKeysList", combined);
            PlayerPrefs.Save();
        }
        else
        {
            // Reached only when neither the asset nor the inspector supplied backups, so the list
            // is restored from PlayerPrefs.
            string savedBackup = PlayerPrefs.GetString("GeminiBackupKeysList", "").Trim();
            if (!string.IsNullOrEmpty(savedBackup))
            {
                string[] split = savedBackup.Split(';');
                backupApiKeys = new List<string>();
                foreach (string s in split)
                {
                    if (!string.IsNullOrEmpty(s.Trim()))
                    {
                        backupApiKeys.Add(s.Trim());
                    }
                }
            }
        }

        // Because of step 3, this saved key equals the trimmed apiKey unless apiKey was empty or
        // left at its default.
        string saved = PlayerPrefs.GetString("GeminiAPIKey", "").Trim();
        if (!string.IsNullOrEmpty(saved))
        {
            activeApiKey = saved;
            Debug.Log("[AI] Menggunakan API Key Utama global dari PlayerPrefs.");
        }
        else
        {
            activeApiKey = apiKey != null ? apiKey.Trim() : "";
            Debug.Log("[AI] Menggunakan API Key default dari Inspector.");
        }

        // Runs last, so activeProvider reflects whichever key was finally chosen.
        DetectProvider();
    }

    /// <summary>
    /// The log shows only the first four characters, and a key of four characters or fewer shows as
    /// (kosong). A key beginning with "gsk_" selects Groq; every other key, including an empty one,
    /// selects Gemini.
    /// </summary>
    void DetectProvider()
    {
        string debugPrefix = activeApiKey != null && activeApiKey.Length > 4
            ? activeApiKey.Substring(0, 4) + "..." : "(kosong)";
        Debug.Log("[AI] Key aktif diawali: " + debugPrefix);

        if (!string.IsNullOrEmpty(activeApiKey) && activeApiKey.StartsWith("gsk_"))
        {
            activeProvider = AIProvider.Groq;
            Debug.Log("<color=yellow>[AI] Provider terdeteksi: GROQ (Key diawali 'gsk_')</color>");
        }
        else
        {
            activeProvider = AIProvider.Gemini;
            Debug.Log("<color=cyan>[AI] Provider terdeteksi: GEMINI</color>");
        }
    }

    // Global Round-Robin Pool state
    private static int globalKeyIndex = 0;
    /// <summary>
    /// Static, so every instance shares the blacklist and the rotation position. Keys enter
    /// rateLimitedKeys through MarkKeyAsLimited and leave only when Awake or
    /// TrySwitchToNextBackupKey clears the whole set. globalKeyIndex is the pool index where the
    /// next search begins.
    /// </summary>
    private static HashSet<string> rateLimitedKeys = new HashSet<string>();

    // Ringkasan Blacklist: Menandai API Key yang kuotanya habis atau gagal & mengunci key tersebut sementara
    public void MarkKeyAsLimited(string key)
    {
        // Null, empty and already listed keys are ignored, so marking the same key twice logs only
        // once.
        if (!string.IsNullOrEmpty(key) && !rateLimitedKeys.Contains(key))
        {
            rateLimitedKeys.Add(key);
            string debugPrefix = key.Length > 4 ? key.Substring(0, 4) + "..." : key;
            Debug.LogWarning("<color=red>[AI System] API Key (" + debugPrefix + ") ditandai LIMIT/ERROR dan di-blacklist sementara.</color>");
        }
    }

    // Entry point
    public void SendMessageToGemini(string prompt, OnResponse callback)
    {
        // Reset memori setiap pesan baru agar sinkron & tidak detektif
        conversationHistory.Clear();

        // Sinkronisasi Round-Robin: Pilih API Key yang belum di-blacklist dalam kolam satu tim
        List<string> pool = GetCombinedApiKeyPool();
        // A new key is picked only when the active one is empty or blacklisted; otherwise the
        // current key and globalKeyIndex stay as they are. Example: pool [A,B,C], index 0, A
        // blacklisted: index 0 is skipped, B is chosen and the index becomes 2. If every pool key
        // is blacklisted, the loop changes nothing.
        if (string.IsNullOrEmpty(activeApiKey) || rateLimitedKeys.Contains(activeApiKey))
        {
            for (int i = 0; i < pool.Count; i++)
            {
                int idx = (globalKeyIndex + i) % pool.Count;
                string candidate = pool[idx];
                if (!rateLimitedKeys.Contains(candidate))
                {
                    globalKeyIndex = (idx + 1) % pool.Count;
                    activeApiKey = candidate;
                    DetectProvider();
                    break;
                }
            }
        }

        // The provider was fixed by DetectProvider when the key was chosen. StartCoroutine runs
        // the coroutine up to its first yield immediately, so the URL and headers use the current
        // activeApiKey.
        if (activeProvider == AIProvider.Gemini)
        {
            StartCoroutine(PostRequestGemini(prompt, callback));
        }
        else
        {
            StartCoroutine(PostRequestGroq(prompt, callback));
        }
    }

    // Menggabungkan API Key Utama + Cadangan menjadi satu Kolam Rotasi
    private List<string> GetCombinedApiKeyPool()
    {
        // The main key comes first when it is non-empty and not the default value, followed by
        // trimmed backups in list order with duplicates skipped. Example: apiKey " A " and backups
        // ["B", "A", ""] give [A, B]. The pool is rebuilt on every call, so globalKeyIndex always
        // refers to its current order.
        List<string> pool = new List<string>();

        string mainKey = apiKey != null ? apiKey.Trim() : "";
        if (!string.IsNullOrEmpty(mainKey) && mainKey != "MASUKKAN_API_KEY_UTAMA")
        {
            pool.Add(mainKey);
        }

        if (backupApiKeys != null)
        {
            foreach (var key in backupApiKeys)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    string trimmedKey = key.Trim();
                    if (!pool.Contains(trimmedKey))
                    {
                        pool.Add(trimmedKey);
                    }
                }
            }
        }

        return pool;
    }

    // Helper: Pilih API Key cadangan global dari kolam Round-Robin
    private bool TrySwitchToNextBackupKey()
    {
        // Key yang gagal (limit maupun error lain) di-blacklist, agar tiap key dicoba sekali saja
        MarkKeyAsLimited(activeApiKey);

        List<string> pool = GetCombinedApiKeyPool();
        // With zero or one key there is nothing to switch to, so the caller reports failure; the
        // failed key stays blacklisted.
        if (pool.Count <= 1)
        {
            return false;
        }

        // Searches from globalKeyIndex for a key that is neither the failed one nor blacklisted,
        // then moves the index past it. Example: pool [A,B,C], index 2, A failed, C blacklisted:
        // index 2 is skipped, index 0 is A and skipped, index 1 yields B, and the index becomes 2.
        for (int i = 0; i < pool.Count; i++)
        {
            int idx = (globalKeyIndex + i) % pool.Count;
            string candidate = pool[idx];

            if (candidate != activeApiKey && !rateLimitedKeys.Contains(candidate))
            {
                globalKeyIndex = (idx + 1) % pool.Count;
                activeApiKey = candidate;
                DetectProvider();
                string debugPrefix = activeApiKey.Length > 4 ? activeApiKey.Substring(0, 4) + "..." : activeApiKey;
                // #{idx + 1} is the one-based position in the combined pool, where #1 is the main
                // key when one is present.
                Debug.LogWarning($"<color=orange>[AI System] Berganti ke API Key Cadangan #{idx + 1} ({debugPrefix}).</color>");
                return true;
            }
        }

        // Jika semua kunci di blacklist, bersihkan blacklist agar pesan berikutnya mulai dari awal;
        // pesan ini sendiri dilaporkan gagal supaya rotasi tidak berputar tanpa akhir
        if (rateLimitedKeys.Count > 0)
        {
            Debug.LogWarning("<color=yellow>[AI System] Mereset blacklist API Key untuk mencoba ulang pool...</color>");
            rateLimitedKeys.Clear();
            // After the reset the active key moves to the first pool key that differs from the
            // failed one. The next SendMessageToGemini call keeps that key, because it is no
            // longer blacklisted.
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i] != activeApiKey)
                {
                    activeApiKey = pool[i];
                    DetectProvider();
                    break;
                }
            }
        }

        // False means no other key was available for this message, and the caller then invokes the
        // callback with isSuccess false.
        return false;
    }

    // ── GEMINI REQUEST ──────────────────────────────────────────────
    IEnumerator PostRequestGemini(string prompt, OnResponse callback)
    {
        // Only the prompt goes through EscapeJson; the rest of the body is fixed text. It sends
        // one user turn, and maxOutputTokens 150 caps the reply length.
        string jsonPayload = "{\"contents\":[{\"role\":\"user\",\"parts\":[{\"text\":\"" + EscapeJson(prompt) + "\"}]}],\"generationConfig\":{\"maxOutputTokens\":150}}";

        Debug.Log($"<color=cyan>[Gemini Request]</color> Model: {geminiModelName} | Mengirim request tunggal...");

        // activeApiKey is read at the coroutine's first step, so a later key switch cannot change
        // this request's URL.
        string fullUrl = geminiBaseUrl + geminiModelName + ":generateContent?key=" + activeApiKey;

        using (UnityWebRequest request = new UnityWebRequest(fullUrl, "POST"))
        {
            // The value is in seconds; for UnityWebRequest a timeout of zero means the request
            // never times out.
            request.timeout = apiTimeoutSeconds;
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonPayload);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            // Control returns to the caller here, and the rest runs when the request completes,
            // fails or times out.
            yield return request.SendWebRequest();

            // Success means no connection or HTTP-error result; the body can still lack usable
            // text, which is checked next.
            if (request.result == UnityWebRequest.Result.Success)
            {
                string responseText = request.downloadHandler.text;
                Debug.Log($"<color=green>[Gemini Response Raw]</color> {responseText}");

                try
                {
                    string cleanText = ExtractTextFromGeminiJSON(responseText);

                    // Deteksi pesan error logis dari API (walaupun status Success 200 OK)
                    if (string.IsNullOrEmpty(cleanText) || cleanText.Contains("Error JSON"))
                    {
                        // A blank or parser-error result is handled like a failed request. The key
                        // is blacklisted and, if another key is available, the whole message is
                        // sent again through SendMessageToGemini, which may also switch provider.
                        if (TrySwitchToNextBackupKey())
                        {
                            // The retry runs in a new coroutine, and yield break ends this one, so
                            // only the final attempt invokes the callback.
                            SendMessageToGemini(prompt, callback);
                            yield break;
                        }
                        callback?.Invoke("Gagal membaca respon AI.", false);
                        yield break;
                    }

                    callback?.Invoke(cleanText, true);
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"[Gemini Exception] {e.Message}");
                    if (TrySwitchToNextBackupKey())
                    {
                        SendMessageToGemini(prompt, callback);
                    }
                    else
                    {
                        callback?.Invoke("Gagal membaca respon AI.", false);
                    }
                }
            }
            else
            {
                string body = request.downloadHandler != null ? request.downloadHandler.text : "";
                Debug.LogError($"[Gemini Error] {request.error} | Detail: {body}");

                // Limit (429, RESOURCE_EXHAUSTED, quota) maupun error lain seperti timeout atau
                // offline: key ini di-blacklist dan key berikutnya dicoba.
                if (TrySwitchToNextBackupKey())
                {
                    SendMessageToGemini(prompt, callback);
                }
                else
                {
                    callback?.Invoke("Maaf, saya gagal memproses pesan.", false);
                }
            }
        }
    }

    // ── GROQ REQUEST ────────────────────────────────────────────────
    IEnumerator PostRequestGroq(string prompt, OnResponse callback)
    {
        string reasoningJsonAddition = "";
        if (!string.IsNullOrEmpty(groqModelName))
        {
            // Model names containing qwen, deepseek or r1, in any letter case, get
            // reasoning_effort set to none; other models get no extra field. Example:
            // "qwen/qwen3.6-27b" gets the field and "llama-3.3-70b-versatile" does not.
            if (groqModelName.ToLower().Contains("qwen") ||
                groqModelName.ToLower().Contains("deepseek") ||
                groqModelName.ToLower().Contains("r1"))
            {
                reasoningJsonAddition = ",\"reasoning_effort\":\"none\"";
            }
        }

        // temperature 0.7 and max_tokens 150 are fixed values. The leading comma in
        // reasoningJsonAddition lets it follow max_tokens directly.
        string jsonPayload = "{\"model\":\"" + groqModelName + "\",\"messages\":[{\"role\":\"user\",\"content\":\"" + EscapeJson(prompt) + "\"}],\"temperature\":0.7,\"max_tokens\":150" + reasoningJsonAddition + "}";

        Debug.Log($"<color=yellow>[Groq Request]</color> Model: {groqModelName} | Mengirim request tunggal...");

        using (UnityWebRequest request = new UnityWebRequest(groqBaseUrl, "POST"))
        {
            request.timeout = apiTimeoutSeconds;
            byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonPayload);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            // Sent as a bearer token, read from activeApiKey when the coroutine starts.
            request.SetRequestHeader("Authorization", "Bearer " + activeApiKey);

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                string responseText = request.downloadHandler.text;
                Debug.Log($"<color=green>[Groq Response Raw]</color> {responseText}");

                try
                {
                    string cleanText = ExtractTextFromGroqJSON(responseText);

                    // Deteksi error parsing JSON
                    if (string.IsNullOrEmpty(cleanText) || cleanText.Contains("Error JSON"))
                    {
                        // The retry goes through SendMessageToGemini, which dispatches on the new
                        // key's provider, so a failed Groq request can continue on Gemini.
                        if (TrySwitchToNextBackupKey())
                        {
                            SendMessageToGemini(prompt, callback);
                            yield break;
                        }
                        callback?.Invoke("Gagal membaca respon AI.", false);
                        yield break;
                    }

                    callback?.Invoke(cleanText, true);
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"[Groq Exception] {e.Message}");
                    if (TrySwitchToNextBackupKey())
                    {
                        SendMessageToGemini(prompt, callback);
                    }
                    else
                    {
                        callback?.Invoke("Gagal membaca respon AI.", false);
                    }
                }
            }
            else
            {
                string body = request.downloadHandler != null ? request.downloadHandler.text : "";
                Debug.LogError($"[Groq Error] {request.error} | Detail: {body}");

                if (TrySwitchToNextBackupKey())
                {
                    SendMessageToGemini(prompt, callback);
                }
                else
                {
                    callback?.Invoke("Maaf, saya gagal memproses pesan.", false);
                }
            }
        }
    }

    // ── CLEAN <think> TAGS ──────────────────────────────────────────
    private string CleanThinkingTags(string text)
    {
        // Null or empty input yields an empty string, which the request coroutines treat as a
        // failed reply.
        if (string.IsNullOrEmpty(text)) return "";

        // Ubah escape unicode dari raw JSON pemikiran Qwen/DeepSeek menjadi < > standar
        text = text.Replace("\\u003c", "<").Replace("\\u003e", ">").Replace("\\u003C", "<").Replace("\\u003E", ">");

        // Bersihkan tag <think>...</think> lengkap beserta isinya
        while (text.IndexOf("<think>", System.StringComparison.OrdinalIgnoreCase) != -1)
        {
            // Each pass removes the first <think> block, matching case-insensitively, and end + 8
            // skips the eight characters of </think>. Searching for the closing tag from start
            // means an earlier stray </think> is not matched. Example: "a<think>x</think>b"
            // becomes "ab".
            int start = text.IndexOf("<think>", System.StringComparison.OrdinalIgnoreCase);
            int end = text.IndexOf("</think>", start, System.StringComparison.OrdinalIgnoreCase);
            if (end != -1)
            {
                text = text.Substring(0, start) + text.Substring(end + 8);
            }
            else
            {
                // Tag pembuka <think> tanpa penutup (terpotong karena batas token maksimal)
                text = text.Substring(0, start);
                break;
            }
        }
        // Removes whitespace left at either end, such as a newline that followed a removed block.
        return text.Trim();
    }

    // ── PARSE RESPONSES ─────────────────────────────────────────────
    private string ExtractTextFromGeminiJSON(string json)
    {
        try
        {
            // Takes the value after the first occurrence of "text": " written with one space after
            // the colon; no JSON parser is involved.
            string searchKey = "\"text\": \"";
            int index = json.IndexOf(searchKey);
            if (index == -1) return "Error JSON: Teks tidak ditemukan.";
            index += searchKey.Length;
            // Teks berakhir di tanda kutip penutup yang tidak di-escape (ikut diambil, lalu dibuang
            // oleh EndsWith di bawah); tanpa kutip penutup, catch mengembalikan teks error parser.
            int endIndex = index;
            while (endIndex < json.Length && (json[endIndex] != '"' || json[endIndex - 1] == '\\'))
            {
                endIndex++;
            }
            string raw = json.Substring(index, endIndex + 1 - index);
            raw = raw.Trim();
            if (raw.EndsWith("\"")) raw = raw.Substring(0, raw.Length - 1);
            string decoded = raw.Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\\\", "\\");
            return CleanThinkingTags(decoded);
        }
        catch (System.Exception e)
        {
            // The returned text contains Error JSON, which the calling coroutine detects and sends
            // into key rotation.
            Debug.LogError($"[Gemini Parser Error] {e.Message}");
            return "Error JSON: Kesalahan parsing data Gemini.";
        }
    }

    private string ExtractTextFromGroqJSON(string json)
    {
        try
        {
            // Tries the compact form "content":" first and then the form with a space; either way,
            // the first occurrence in the body is used.
            string searchKey = "\"content\":\"";
            int index = json.IndexOf(searchKey);
            if (index == -1)
            {
                searchKey = "\"content\": \"";
                index = json.IndexOf(searchKey);
            }
            if (index == -1) return "Error JSON: Teks tidak ditemukan dari Groq.";

            index += searchKey.Length;
            int endIndex = index;
            while (endIndex < json.Length)
            {
                // Stops at the first quote that has no backslash before it. Unlike the Gemini
                // parser, the closing quote is excluded, and without a closing quote the value
                // runs to the end of the body.
                if (json[endIndex] == '"' && json[endIndex - 1] != '\\')
                {
                    break;
                }
                endIndex++;
            }

            string raw = json.Substring(index, endIndex - index);
            string decoded = raw.Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\\\", "\\");
            return CleanThinkingTags(decoded);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[Groq Parser Error] {e.Message}");
            return "Error JSON: Kesalahan parsing data Groq.";
        }
    }

    /// <summary>
    /// Backslashes are escaped first so the ones added for quotes and control characters are not
    /// doubled. For example, a double quote in the prompt gains one backslash before it. Null or
    /// empty input becomes an empty text field.
    /// </summary>
    private string EscapeJson(string text)
    {
        if (string.IsNullOrEmpty(text)) return "";
        return text.Replace("\\", "\\\\")
                   .Replace("\"", "\\\"")
                   .Replace("\n", "\\n")
                   .Replace("\r", "\\r")
                   .Replace("\t", "\\t");
    }

    /// <summary>
    /// Clears only the list. SendMessageToGemini also clears it before every message, and neither
    /// request payload reads it.
    /// </summary>
    public void ClearHistory()
    {
        conversationHistory.Clear();
        Debug.Log("Memori NPC telah dihapus.");
    }
}
