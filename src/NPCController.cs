/*
 * Drives one queued student NPC. Awake can overwrite the profile fields from JSON.
 * AnalyzeFoodOnTable builds a prompt from that profile and from how many items are on the table,
 * then sends it to GeminiAI. A shared isThinking flag, a named failsafe coroutine and a request
 * counter decide which outcome is applied: the reply, a failure, or a timeout. A successful reply
 * is parsed into a 1–5 rating, logged to GameResults.ratingHistory and passed to NPCQueueManager.
 * StartWalkingAway turns the NPC, and Update then moves it until it is destroyed.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class NPCController : MonoBehaviour
{
    [Header("3D Text Reference")]
    [Tooltip("Objek TextMeshPro 3D (World Space) di atas kepala NPC untuk menampilkan rating/percakapan")]
    public TextMeshPro npcSpeechText3D;

    [Header("NPC Settings")]
    public GeminiAI geminiSystem;
    [TextArea(3, 10)]
    public string npcIdentity = "Kamu adalah seorang kakek bijak.";
    public string initialGreeting = "Halo anak muda, ada yang bisa kubantu?";

    [Header("NPC Profile (Data Diri)")]
    public string npcName = "Budi";
    /// <summary>
    /// Goes into the prompt and the monitor text; LoadProfileFromJson overrides it only with a
    /// value above zero.
    /// </summary>
    public int age = 25;
    [TextArea(2, 5)]
    public string allergies = "Alergi kacang tanah.";
    [TextArea(2, 5)]
    public string foodPreferences = "Suka makanan gurih dan tinggi protein, tidak suka manis.";

    [Header("NPC Profile (JSON Loading)")]
    [Tooltip("Drag file JSON profil di sini (opsional)")]
    public TextAsset profileJsonFile;
    [Tooltip("Atau paste string JSON profil di sini jika tidak menggunakan file (opsional)")]
    [TextArea(3, 10)]
    public string rawProfileJson;

    [Header("Sistem Penilaian Meja")]
    public InfoTable targetTable;

    [Header("Animation Settings")]
    [Tooltip("Komponen Animator pada NPC")]
    public Animator animator;
    [Tooltip("Nama parameter Boolean untuk jalan di Animator")]
    public string walkBoolParameter = "isWalking";
    [Tooltip("Nama parameter Trigger untuk jalan di Animator (opsional)")]
    public string walkTriggerParameter = "";

    [Tooltip("Kecepatan jalan pergi")]
    public float walkSpeed = 2f;
    [Tooltip("Berapa detik dia berjalan sebelum akhirnya hancur/hilang")]
    public float leaveDuration = 4f;

    /// <summary>
    /// Shared lock for InteractWithNPC, AnalyzeFoodOnTable and AskQuestion. Only a reply callback,
    /// the failsafe coroutine, or the early exit when no GeminiAI is found clears it.
    /// </summary>
    private bool isThinking = false;
    private bool isWalkingAway = false;
    // Nomor permintaan rating terakhir; balasan dari permintaan yang sudah diganti Retry diabaikan
    private int ratingRequestCount = 0;

    /// <summary>
    /// Running this in Awake means the JSON values are in place before Start and before any later
    /// call reads them.
    /// </summary>
    void Awake()
    {
        // Muat data profil dari JSON terlebih dahulu jika ada
        LoadProfileFromJson();
    }

    void Start()
    {
        // Clear text on start or greet
        if (npcSpeechText3D != null) npcSpeechText3D.text = "";

        // Auto-find animator
        if (animator == null)
        {
            // GetComponentInChildren also checks this GameObject itself before its children.
            animator = GetComponentInChildren<Animator>();
        }

        // The Equals(null) test also catches a reference to a GeminiAI that has been destroyed, so
        // the current singleton replaces it.
        if (geminiSystem == null || geminiSystem.Equals(null))
        {
            geminiSystem = GeminiAI.Instance;
        }
    }

    void Update()
    {
        if (isWalkingAway)
        {
            // Translate uses local space by default, so the NPC walks along its own forward axis,
            // which StartWalkingAway has just turned 90 degrees left.
            transform.Translate(Vector3.forward * walkSpeed * Time.deltaTime);
        }
    }

    public void InteractWithNPC()
    {
        // Ignored while a request is pending, so the greeting cannot replace the "thinking" text
        // or a reply that is about to arrive.
        if (isThinking) return;
        if (npcSpeechText3D != null)
        {
            npcSpeechText3D.text = initialGreeting;
        }
    }

    /// <summary>
    /// Dipanggil saat tombol "Mulai Penilaian" diklik.
    /// Mengambil daftar makanan di InfoTable, memproses teksnya, dan meminta AI memberikan rating.
    /// </summary>
    public void AnalyzeFoodOnTable()
    {
        if (targetTable == null)
        {
            // A table found by the scene search is stored in targetTable, so later calls skip the
            // search.
            targetTable = Object.FindFirstObjectByType<InfoTable>();
        }

        if (targetTable == null)
        {
            Debug.LogWarning("Target Table belum dipasang di NPCController!");
            return;
        }
        // Checked after the table is resolved, so a second click while waiting only does the table
        // lookup and then returns.
        if (isThinking) return;

        string foodSummary = targetTable.GetMenuSummaryForAI();
        
        // The item count chooses the extra rule: 0 or 1 item asks for a 1–2 rating, exactly 2 caps
        // it at 3, and 3 or more asks for an objective score.
        int itemCount = targetTable.itemsOnTable.Count;
        string bulkyRule = "";
        if (itemCount <= 1)
        {
            bulkyRule = "\n\nATURAN MUTLAK: Makanan yang disajikan di meja sangat sedikit/tidak bervariasi (hanya 1 jenis makanan atau kurang, misalnya: hanya nasi saja atau hanya lauk saja). Kamu WAJIB merasa sangat kecewa/marah/protes karena porsi makan siang sekolah ini tidak layak/tidak lengkap. Berikan RATING: 1/5 atau 2/5 saja!";
        }
        else if (itemCount == 2)
        {
            bulkyRule = "\n\nATURAN MUTLAK: Makanan di meja kurang bervariasi (hanya ada 2 jenis makanan). Kamu harus mengeluh karena gizinya kurang lengkap (misal: kurang lauk, kurang sayur, atau kurang susu). Berikan RATING maksimal 3/5!";
        }
        else
        {
            bulkyRule = "\n\nATURAN: Makanan sudah cukup bervariasi (3 jenis atau lebih). Berikan penilaian objektif berdasarkan preferensi kesukaan dan alergimu.";
        }

        // The required "[RATING: X/5]" prefix is what ParseRatingFromResponse scans for and what
        // the queue manager strips from the monitor text.
        string finalPrompt = $"Kamu adalah seorang anak sekolah bernama {npcName}, berumur {age} tahun. " +
                             $"Alergi makananmu: {allergies}. " +
                             $"Makanan kesukaanmu: {foodPreferences}. " +
                             $"Sifat/Kepribadianmu: {npcIdentity}. \n\n" +
                             $"Menu makanan di meja saat ini: {foodSummary}. {bulkyRule}\n\n" +
                             $"ATURAN KELENGKAPAN MAKANAN & MINUMAN:\n" +
                             $"- Porsi makan siang sekolah WAJIB terdiri dari minimal 1 makanan dan 1 minuman (seperti susu/air/jus).\n" +
                             $"- Jika SAMA SEKALI TIDAK ADA MINUMAN di meja, kamu WAJIB protes/mengeluh kehausan (misal: 'Duh seret banget, ini minumnya mana sih?!' atau 'Kok gak dikasih minum, haus nih!'). Berikan rating maksimal 3/5!\n" +
                             $"- Jika SAMA SEKALI TIDAK ADA MAKANAN (hanya ada minuman), kamu WAJIB protes kelaparan (misal: 'Masa cuma dikasih minum doang, makanannya mana?!'). Berikan rating maksimal 2/5!\n\n" +
                             $"PETUNJUK GAYA BICARA & PERAN:\n" +
                             $"1. Bicara jujur dan ekspresif dengan gaya khas anak sekolah Indonesia seusiamu (gunakan kata-kata seperti 'Wahhh!', 'Aduh parah!', 'Yummy!', 'Gak banget deh...', 'Asyikk!').\n" +
                             $"2. Jika ada makanan alergi yang disajikan, kamu harus panik/protes dengan dramatis!\n" +
                             $"3. Jika mendapat makanan favoritmu, kamu harus sangat gembira dan antusias!\n" +
                             $"4. HANYA gunakan emoji ekspresi wajah (seperti 😍, 😀, 😭, 🥳, 😋, 😡). JANGAN gunakan emoji simbol gambar (seperti 🥤, 🍽\uFE0F, 📦, ✅) agar tidak muncul kotak-kotak!\n" +
                             $"5. PENTING: JANGAN menyertakan proses berpikir/analisis atau tag <think>. Langsung jawab mulai dari [RATING: X/5] diikuti komentar ulasan!\n\n" +
                             $"Format jawaban WAJIB diawali dengan Rating Bintang [RATING: X/5] (di mana X adalah angka rating 1-5), kemudian diikuti komentar SINGKAT & PADAT MAKSIMAL 1-2 KALIMAT PENDEK (maksimal 15-20 kata) khas anak sekolah yang menjelaskan alasan jujur kenapa kamu memberikan rating tersebut. PENTING: Jangan buat kalimat terlalu panjang!";

        // The lock is set before GeminiAI is looked up, so the failed-lookup branch below must
        // clear it again.
        if (npcSpeechText3D != null) npcSpeechText3D.text = "Sedang berpikir...";
        isThinking = true;

        // Bersihkan geminiSystem jika objek scene lama sudah destroy
        if (geminiSystem == null || geminiSystem.Equals(null))
        {
            geminiSystem = GeminiAI.Instance;
        }
        if (geminiSystem == null || geminiSystem.Equals(null))
        {
            geminiSystem = Object.FindFirstObjectByType<GeminiAI>();
        }

        // After both lookups, a plain null check decides whether the request can be sent at all.
        if (geminiSystem == null)
        {
            Debug.LogError("[NPCController] GeminiAI System tidak ditemukan di scene!");
            isThinking = false;
            return;
        }

        // Setup failsafe timeout to clear thinking state if GeminiAI hangs
        StopCoroutine("FailsafeThinkingTimeout");
        // The coroutine is started by name so the string-based StopCoroutine calls can cancel it;
        // stopping it first keeps only one timer running per request.
        StartCoroutine("FailsafeThinkingTimeout", 10f);

        // Each request takes a new number. Later requests, such as a Retry, raise the counter, so
        // a slow reply to an older request fails the check below and is ignored.
        int ratingRequest = ++ratingRequestCount;
        geminiSystem.SendMessageToGemini(finalPrompt, (response, isSuccess) =>
        {
            if (ratingRequest != ratingRequestCount) return;
            // A reply that arrives in time cancels the timer, so the timeout error never replaces
            // it.
            StopCoroutine("FailsafeThinkingTimeout");
            isThinking = false;
            if (isSuccess)
            {
                // The raw reply, including its rating tag, is shown above the NPC's head.
                if (npcSpeechText3D != null) npcSpeechText3D.text = response;

                // Parse rating dari teks jawaban (RATING: X/5)
                int parsedRating = ParseRatingFromResponse(response);

                // Catat langsung ke History
                GameResults.ChildRating rec = new GameResults.ChildRating
                {
                    name = npcName,
                    age = age,
                    rating = parsedRating,
                    comment = response
                };
                // Logged on every successful reply of the latest request. A retry after a failure
                // adds no extra entry, because failures and replies to replaced requests are never
                // logged.
                GameResults.ratingHistory.Add(rec);

                // Update monitor display via queue manager
                if (NPCQueueManager.Instance != null)
                {
                    // The manager strips the "[RATING:…]" tag and draws stars from parsedRating.
                    NPCQueueManager.Instance.UpdateMonitorDisplayWithRating(this, parsedRating, response);
                    NPCQueueManager.Instance.ShowContinueButton();
                }
            }
            else
            {
                // Penanganan Koneksi / Server Error: Tampilkan button RETRY/COBA LAGI
                string errorMsg = "<color=red>[GAGAL TERHUBUNG AI]\nServer sibuk/koneksi terputus.\nSilakan klik tombol 'Coba Lagi'.</color>";
                if (npcSpeechText3D != null) npcSpeechText3D.text = errorMsg;

                if (NPCQueueManager.Instance != null)
                {
                    // A rating of 0 draws five empty stars on the monitor next to the error
                    // message.
                    NPCQueueManager.Instance.UpdateMonitorDisplayWithRating(this, 0, errorMsg);
                    NPCQueueManager.Instance.ShowRetryButton();
                }
            }
        });
    }

    private IEnumerator FailsafeThinkingTimeout(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        // Acts only if no reply has cleared isThinking. If the reply arrives later and no Retry
        // has been sent, its callback still runs and overwrites this error display.
        if (isThinking)
        {
            Debug.LogWarning("<color=orange>[NPCController] Failsafe timeout 6 detik dipicu! Membatalkan status berpikir dan mengaktifkan tombol Coba Lagi...</color>");
            isThinking = false;
            // Unlike the reply callback, this path releases Bell's lock itself.
            Bell.SetLocked(false);
            string errorMsg = "<color=red>[GAGAL TERHUBUNG AI]\nServer lambat/koneksi terputus.\nSilakan klik tombol 'Coba Lagi'.</color>";
            if (npcSpeechText3D != null) npcSpeechText3D.text = errorMsg;
            
            if (NPCQueueManager.Instance != null)
            {
                NPCQueueManager.Instance.UpdateMonitorDisplayWithRating(this, 0, errorMsg);
                NPCQueueManager.Instance.ShowRetryButton();
            }
        }
    }

    /// <summary>
    /// Free-form question path. It has no timeout and no request number, so isThinking stays set
    /// until this callback runs, and the response text is shown whether or not the call succeeded.
    /// </summary>
    public void AskQuestion(string playerQuestion)
    {
        if (isThinking) return;
        // Cari ulang GeminiAI seperti AnalyzeFoodOnTable, sebelum status berpikir dikunci
        if (geminiSystem == null || geminiSystem.Equals(null))
        {
            geminiSystem = GeminiAI.Instance;
        }
        if (geminiSystem == null)
        {
            Debug.LogError("[NPCController] GeminiAI System tidak ditemukan di scene!");
            return;
        }
        isThinking = true;
        if (npcSpeechText3D != null) npcSpeechText3D.text = "Sedang berpikir...";

        // The player's text is put between quotes directly after npcIdentity.
        string prompt = npcIdentity + " Seseorang bertanya padamu: '" + playerQuestion + "'. Jawablah dengan singkat.";
        geminiSystem.SendMessageToGemini(prompt, (response, isSuccess) =>
        {
            if (npcSpeechText3D != null) npcSpeechText3D.text = response;
            isThinking = false;
        });
    }

    /// <summary>
    /// Setelah memberikan rating, NPC akan memutar badan dan jalan pergi.
    /// </summary>
    public void StartWalkingAway()
    {
        // Nonaktifkan collider agar pemain bisa berjalan melewati/di depannya
        Collider coll = GetComponent<Collider>();
        // Turned off before the walk so the leaving NPC no longer blocks movement or interaction.
        if (coll != null) coll.enabled = false;

        // Putar badan 90 derajat ke kiri
        // Kita gunakan Rotate alih-alih mengubah global rotation agar rotasi Y eksternal pemain/GameObject Parent terjaga
        transform.Rotate(0, -90f, 0f);

        // Picu Animasi jalan di Animator
        if (animator != null)
        {
            // Either animator parameter can be left empty to skip it; when both are set, both are
            // used.
            if (!string.IsNullOrEmpty(walkBoolParameter))
            {
                animator.SetBool(walkBoolParameter, true);
            }
            if (!string.IsNullOrEmpty(walkTriggerParameter))
            {
                animator.SetTrigger(walkTriggerParameter);
            }
        }

        // Aktifkan fitur berjalan
        isWalkingAway = true;

        // Hancurkan/hilangkan objek NPC setelah durasi tertentu
        Destroy(gameObject, leaveDuration);
    }

    // =========================================================================
    // FITUR: PARSING RATING DARI RESPONSE AI
    // =========================================================================
    private int ParseRatingFromResponse(string response)
    {
        // A null or empty reply counts as a neutral 3.
        if (string.IsNullOrEmpty(response)) return 3;

        try
        {
            string lowerResp = response.ToLower();
            // Pola: "[RATING: X/5]" atau "rating: X/5"
            int ratingPos = lowerResp.IndexOf("rating");
            if (ratingPos != -1)
            {
                for (int i = ratingPos + 6; i < response.Length; i++)
                {
                    char c = response[i];
                    // Only digits 1–5 count, and the first one after the word wins; if the text
                    // has no "rating" or no such digit, the result is 3.
                    if (c >= '1' && c <= '5')
                    {
                        return (int)(c - '0');
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("[NPCController] Gagal mem-parse rating dari teks response: " + ex.Message);
        }

        return 3; // Default fallback
    }

    // =========================================================================
    // FITUR: MEMUAT PROFIL NPC DARI JSON OTOMATIS
    // =========================================================================
    [ContextMenu("Load Profile From JSON")]
    public void LoadProfileFromJson()
    {
        string jsonText = "";
        // An assigned file takes priority, and rawProfileJson is used only when no file is set.
        if (profileJsonFile != null)
        {
            jsonText = profileJsonFile.text;
        }
        else if (!string.IsNullOrEmpty(rawProfileJson))
        {
            jsonText = rawProfileJson;
        }

        if (!string.IsNullOrEmpty(jsonText))
        {
            try
            {
                // JsonUtility fills only the fields present in the JSON. The checks below keep
                // Inspector values for empty strings and for an age of zero or less, so
                // {"npcName":"Sari"} changes only the name.
                NPCProfileData data = JsonUtility.FromJson<NPCProfileData>(jsonText);
                if (!string.IsNullOrEmpty(data.npcName)) npcName = data.npcName;
                if (data.age > 0) age = data.age;
                if (!string.IsNullOrEmpty(data.npcIdentity)) npcIdentity = data.npcIdentity;
                if (!string.IsNullOrEmpty(data.initialGreeting)) initialGreeting = data.initialGreeting;
                if (!string.IsNullOrEmpty(data.allergies)) allergies = data.allergies;
                if (!string.IsNullOrEmpty(data.foodPreferences)) foodPreferences = data.foodPreferences;

                Debug.Log($"[NPCController] Berhasil memuat profil '{npcName}' dari JSON.");
            }
            catch (System.Exception ex)
            {
                // Parse errors are logged and the current field values are kept unchanged.
                Debug.LogError($"[NPCController] Gagal mem-parse JSON profil: {ex.Message}");
            }
        }
    }
}
