using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Holds the fixed queue, the per-child timer, the monitor text, the camera switch and the
/// continue/retry flow. Index 0 of queueList is the child at the counter.
/// </summary>
public class NPCQueueManager : MonoBehaviour
{
    /// <summary>
    /// First instance wins. A later manager destroys its whole GameObject in Awake.
    /// </summary>
    public static NPCQueueManager Instance;

    [Header("Queue Points")]
    [Tooltip("Titik antrian di game world. Index 0 adalah posisi paling depan (kasir/meja).")]
    public List<Transform> queuePoints = new List<Transform>();

    [Header("Active Queue")]
    [Tooltip("Daftar NPC yang sedang mengantri. Bisa diisi langsung di Inspector atau spawn dinamis.")]
    public List<NPCController> queueList = new List<NPCController>();

    [Header("Monitor Display References")]
    [Tooltip("Untuk Objek Teks 3D (World Space Text) di game world")]
    public TextMeshPro monitorDisplayText3D;

    [Tooltip("Untuk UI Canvas Text (Screen Space)")]
    public TextMeshProUGUI monitorDisplayTextUI;

    [Header("Continue & Retry Button References")]
    [Tooltip("Tombol Lanjut (UI Canvas) yang ditekan pemain untuk memajukan antrian")]
    public GameObject continueButton;

    [Tooltip("Tombol Coba Lagi / Retry (UI Canvas) yang muncul saat terjadi error server/koneksi AI")]
    public GameObject retryButton;

    [Header("Camera Switching (POV)")]
    [Tooltip("Kamera utama First Person Player")]
    public Camera playerCamera;

    [Tooltip("Kamera kedua yang menghadap ke arah siswa/NPC untuk melihat penilaian")]
    public Camera studentCamera;

    [Header("Customer Timeout Settings (3 Menit Per Pelanggan)")]
    [Tooltip("Aktifkan timer batas waktu pelayanan per pelanggan")]
    public bool useCustomerTimeout = true;

    [Tooltip("Batas waktu maksimal melayani 1 pelanggan dalam detik (default: 180 detik / 3 menit)")]
    public float maxCustomerTimeSeconds = 180f;

    [Tooltip("TextMeshPro UI untuk menampilkan hitung mundur timer (opsional)")]
    public TextMeshProUGUI timerTextUI;

    [Tooltip("TextMeshPro 3D untuk menampilkan hitung mundur timer (opsional)")]
    public TextMeshPro timerText3D;

    private float currentCustomerTimer;
    private bool isTimerRunning;

    /// <summary>
    /// Awake runs before any NPCController Start or rating callback reads Instance.
    /// </summary>
    void Awake()
    {
        // Singleton pattern untuk akses mudah
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Pastikan waktu game berjalan normal
        Time.timeScale = 1f;

        // Pastikan tombol Lanjut dan Retry mati di awal
        if (continueButton != null) continueButton.SetActive(false);
        if (retryButton != null) retryButton.SetActive(false);

        // Inisialisasi kamera awal
        SetCameraToPlayer();

        // Update posisi awal jika data di list sudah diinjeksikan
        UpdateQueuePositions();
    }

    void Update()
    {
        if (useCustomerTimeout && isTimerRunning)
        {
            currentCustomerTimer -= Time.deltaTime;

            // Clamped to 0 so the display shows 00:00 and does not go negative. This runs once,
            // because isTimerRunning is cleared.
            if (currentCustomerTimer <= 0f)
            {
                currentCustomerTimer = 0f;
                isTimerRunning = false;
                HandleCustomerTimeout();
            }

            UpdateTimerDisplay();
        }
    }

    private void UpdateTimerDisplay()
    {
        // Example: 95.7 s shows as 01:35. Text turns red at 30 s or less.
        int minutes = Mathf.FloorToInt(currentCustomerTimer / 60f);
        int seconds = Mathf.FloorToInt(currentCustomerTimer % 60f);
        string timeStr = string.Format("{0:00}:{1:00}", minutes, seconds);

        if (timerTextUI != null)
        {
            timerTextUI.text = "WAKTU: " + timeStr;
            timerTextUI.color = currentCustomerTimer <= 30f ? Color.red : Color.white;
        }

        if (timerText3D != null)
        {
            timerText3D.text = timeStr;
            timerText3D.color = currentCustomerTimer <= 30f ? Color.red : Color.white;
        }
    }

    /// <summary>
    /// Logs a rating of 1 and shows Continue without calling the AI. If a request is still in
    /// flight, its callback can still add a second entry.
    /// </summary>
    private void HandleCustomerTimeout()
    {
        NPCController front = GetFrontNPC();
        if (front != null)
        {
            Debug.LogWarning($"[Timeout] Waktu pelayanan untuk {front.npcName} telah habis!");

            // Catat penalti rating 1 di antrean monitor
            int timeoutRating = 1;
            string timeoutComment = "[RATING: 1/5] Sangat kecewa! Waktu pelayanan terlalu lama (Timeout > 3 Menit). Makanan tidak dilayani tepat waktu.";

            GameResults.ChildRating timeoutRec = new GameResults.ChildRating
            {
                name = front.npcName,
                age = front.age,
                rating = timeoutRating,
                comment = timeoutComment
            };
            GameResults.ratingHistory.Add(timeoutRec);

            UpdateMonitorDisplayWithRating(front, timeoutRating, timeoutComment);
            ShowContinueButton();
        }
    }

    // =========================================================================
    // MENGATUR POSISI ANTRIAN (FIXED QUEUE)
    // =========================================================================
    public void UpdateQueuePositions()
    {
        // Set posisi tetap: NPC ke-i diletakkan di titik antrian ke-i
        for (int i = 0; i < queueList.Count; i++)
        {
            // NPCs beyond the number of queue points stay where they are. Null entries are
            // skipped, but they still take up a slot.
            if (queueList[i] != null && i < queuePoints.Count)
            {
                queueList[i].transform.position = queuePoints[i].position;
                queueList[i].transform.rotation = queuePoints[i].rotation;
            }
        }

        // Update display teks siswa/NPC paling depan di monitor
        UpdateMonitorDisplay();

        // Reset Timer setiap ada pelanggan berganti ke titik paling depan (Index 0)
        if (queueList.Count > 0 && useCustomerTimeout)
        {
            // Every call restarts the full time limit, including the Start call. This is why
            // DismissFrontNPC gives the new front child a fresh limit.
            currentCustomerTimer = maxCustomerTimeSeconds;
            isTimerRunning = true;
            UpdateTimerDisplay();
        }
        else
        {
            isTimerRunning = false;
        }
    }

    public void UpdateMonitorDisplay()
    {
        NPCController front = GetFrontNPC();
        string displayString = "";

        if (front != null)
        {
            displayString = $"<b>DATA ANAK SEKOLAH:</b>\n" +
                            $"--------------------------------\n" +
                            $"Nama: {front.npcName}\n" +
                            $"Umur: {front.age} tahun\n" +
                            $"Alergi: {front.allergies}\n" +
                            $"Kesukaan: {front.foodPreferences}";
        }
        else
        {
            displayString = "Menunggu anak sekolah berikutnya...";
        }

        if (monitorDisplayText3D != null) monitorDisplayText3D.text = displayString;
        if (monitorDisplayTextUI != null) monitorDisplayTextUI.text = displayString;
    }

    public void UpdateMonitorDisplayWithRating(NPCController npc, int rating, string comment)
    {
        // Buat representasi bintang rating visual (Kuning berwarna, Abu-abu kosong)
        string stars = "";
        // Expects rating 0–5. Higher values still draw that many gold stars, and negative values
        // draw all grey.
        for (int i = 0; i < rating; i++)
        {
            stars += "<color=#FFD700>*</color>"; // Gold color for filled stars
        }
        for (int i = rating; i < 5; i++)
        {
            stars += "<color=#555555>*</color>"; // Dark gray for empty stars
        }

        // Bersihkan format tag rating [RATING: X/5] dari pesan komentar jika ada
        string cleanComment = comment;
        // Case-sensitive, so only the exact "[RATING:" tag is removed. Example: "[RATING: 4/5]
        // Enak!" becomes "Enak!".
        int tagPos = cleanComment.IndexOf("[RATING:");
        if (tagPos != -1)
        {
            int closingBracket = cleanComment.IndexOf("]", tagPos);
            if (closingBracket != -1)
            {
                cleanComment = cleanComment.Substring(closingBracket + 1).Trim();
            }
        }

        string displayString = $"<b>DATA ANAK SEKOLAH:</b>\n" +
                               $"--------------------------------\n" +
                               $"Nama: {npc.npcName}\n" +
                               $"Umur: {npc.age} tahun\n" +
                               $"Alergi: {npc.allergies}\n" +
                               $"Kesukaan: {npc.foodPreferences}\n" +
                               $"--------------------------------\n" +
                               $"<b>STATUS: SUDAH DINILAI</b>\n" +
                               $"Rating: {stars} ({rating}/5)\n" +
                               $"Ulasan: \"{cleanComment}\"";

        if (monitorDisplayText3D != null) monitorDisplayText3D.text = displayString;
        if (monitorDisplayTextUI != null) monitorDisplayTextUI.text = displayString;
    }

    // =========================================================================
    // API YANG DIPICU OLEH PLAYER VIA INTERAKSI / TOMBOL
    // =========================================================================

    /// <summary>
    /// Trigger dari tombol "Mulai Penilaian".
    /// Menyorot NPC paling depan untuk dinilai.
    /// </summary>
    public void EvaluateFrontNPC()
    {
        NPCController front = GetFrontNPC();
        if (front != null)
        {
            Debug.Log($"[NPCQueueManager] NPC terdepan: {front.npcName} mulai menilai makanan.");
            
            // Matikan timer saat pelayanan berakhir / dinilai
            isTimerRunning = false;

            // 1. Ganti POV Kamera ke NPC/Siswa
            SetCameraToStudent();

            // 2. Panggil analisis AI makanan di meja
            front.AnalyzeFoodOnTable();
        }
        else
        {
            Debug.LogWarning("[NPCQueueManager] Tidak ada NPC di dalam antrian!");
        }
    }

    /// <summary>
    /// Mengeluarkan NPC terdepan dari antrean dan memajukan antrean siswa lain.
    /// Aksi ini langsung menghapus objek siswa dari game world.
    /// Jika antrean habis, otomatis memicu ganti ke scene "Finish".
    /// </summary>
    public void DismissFrontNPC()
    {
        if (queueList.Count > 0)
        {
            // A null entry here would throw on the npcName log below.
            NPCController frontNPC = queueList[0];

            // 1. Buang NPC terdepan dari ingatan list
            queueList.RemoveAt(0);
            // RemoveAt comes before UpdateQueuePositions, so the next child shifts to point 0 and
            // gets a fresh timer.
            Debug.Log($"[NPCQueueManager] {frontNPC.npcName} meninggalkan antrian.");

            // 2. Hancurkan objek GameObject 3D NPC secara otomatis dari game world!
            Destroy(frontNPC.gameObject);

            // 3. Babat antrean karena semua NPC di belakangnya maju 1 langkah ke depan!
            UpdateQueuePositions();

            // 4. Otomatis ganti scene ke "Finish" jika antrian sudah habis / kosong!
            if (queueList.Count == 0)
            {
                Debug.Log("[NPCQueueManager] Antrean habis! Beralih ke Scene Finish.");
                // The scene change happens after the last child is dismissed. No GameResults entry
                // is added here.
                UnityEngine.SceneManagement.SceneManager.LoadScene("Finish");
            }
        }
    }

    /// <summary>
    /// Mengembalikan referensi NPC terdepan (yang siap dinilai pertama kali)
    /// </summary>
    public NPCController GetFrontNPC()
    {
        if (queueList.Count > 0 && queueList[0] != null)
        {
            return queueList[0];
        }
        return null;
    }

    /// <summary>
    /// Munculkan tombol Continue di UI saat siswa sudah memberikan rating
    /// </summary>
    public void ShowContinueButton()
    {
        // The cursor is released only when a Continue button exists. Retry always releases it.
        if (continueButton != null)
        {
            continueButton.SetActive(true);
            // Lepaskan kursor mouse agar pemain bisa klik tombol Continue
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    /// <summary>
    /// Munculkan tombol Retry/Coba Lagi jika koneksi AI gagal
    /// </summary>
    public void ShowRetryButton()
    {
        if (retryButton != null)
        {
            retryButton.SetActive(true);
        }

        // Lepaskan kursor mouse agar pemain bisa klik tombol Coba Lagi
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    /// <summary>
    /// Listener untuk menekan tombol Retry / Coba Lagi di UI Canvas
    /// </summary>
    public void OnRetryButtonClicked()
    {
        if (retryButton != null)
        {
            retryButton.SetActive(false);
        }

        Debug.Log("[NPCQueueManager] Mencoba ulang evaluasi AI untuk NPC terdepan...");
        // Re-sends the request for the same front child, which also switches to the student camera
        // again.
        EvaluateFrontNPC();
    }

    /// <summary>
    /// Listener yang dipasang pada tombol Lanjut di UI Canvas (memproses antrian berikutnya).
    /// </summary>
    public void OnContinueButtonClicked()
    {
        // Aktifkan cooldown 10 detik setelah NPC selesai dinilai!
        Bell.TriggerCooldown(10f);

        NPCController front = GetFrontNPC();
        if (front != null)
        {
            // 1. Bersihkan teks bicara NPC sebelum balik ke POV manusia
            if (front.npcSpeechText3D != null)
            {
                front.npcSpeechText3D.text = "";
            }

            // 1.5 Hancurkan menu/makanan siswa sebelumnya di meja agar meja bersih untuk siswa berikutnya!
            if (front.targetTable != null)
            {
                // The table is cleared before dismissal, because front is destroyed inside
                // DismissFrontNPC.
                front.targetTable.ClearAndDestroyAllItems();
            }

            // 2. Sembunyikan tombol Continue
            if (continueButton != null)
            {
                continueButton.SetActive(false);
            }

            // 3. Kunci kursor kembali ke tengah layar agar bisa FPS melihat-lihat
            // 4. Laraskan POV pemain agar menghadap lurus mengikuti arah pandang siswa/NPC yang baru saja dinilai!
            MouseLook playerMouseLook = Object.FindFirstObjectByType<MouseLook>();
            if (playerMouseLook != null)
            {
                // The cursor is locked again only if a MouseLook is found, and the view is aligned
                // to the student camera before switching back to the player.
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                playerMouseLook.AlignLookWith(studentCamera);
            }

            // 5. Aktifkan jeda pendek 0.3 detik agar tidak mistrigger interaksi makanan
            PlayerInteraction playerInteraction = Object.FindFirstObjectByType<PlayerInteraction>();
            if (playerInteraction != null)
            {
                playerInteraction.SetCooldown(0.3f);
            }

            // 6. Kembalikan POV ke pemain
            SetCameraToPlayer();
            
            // 7. Keluarkan siswa terdepan dari antrean (objeknya langsung dihapus) dan majukan barisan belakang!
            DismissFrontNPC();
        }
    }

    // =========================================================================
    // LOGIKA GANTI POV KAMERA (MATIKAN SALAH SATU, HIDUPKAN SALAH SATUNYA)
    // =========================================================================
    private void SetCameraToStudent()
    {
        if (studentCamera != null)
        {
            // Cameras and AudioListeners are switched together so only one listener stays enabled
            // at a time.
            studentCamera.enabled = true;
            AudioListener studentAL = studentCamera.GetComponent<AudioListener>();
            if (studentAL != null) studentAL.enabled = true;
        }

        if (playerCamera != null)
        {
            playerCamera.enabled = false;
            AudioListener playerAL = playerCamera.GetComponent<AudioListener>();
            if (playerAL != null) playerAL.enabled = false;
        }

        Debug.Log("[Camera] POV beralih ke KAMERA SISWA.");
    }

    private void SetCameraToPlayer()
    {
        if (playerCamera != null)
        {
            playerCamera.enabled = true;
            AudioListener playerAL = playerCamera.GetComponent<AudioListener>();
            if (playerAL != null) playerAL.enabled = true;
        }

        if (studentCamera != null)
        {
            studentCamera.enabled = false;
            AudioListener studentAL = studentCamera.GetComponent<AudioListener>();
            if (studentAL != null) studentAL.enabled = false;
        }

        Debug.Log("[Camera] POV beralih ke KAMERA PLAYER.");
    }
}
