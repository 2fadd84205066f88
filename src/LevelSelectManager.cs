/*
 * Shows each level pin on the island map as locked or playable and loads the level a player picks.
 * Start frees the cursor, hides the loading panel and calls UpdateMapLevelPins, which compares
 * every pin's level number with the highest unlocked level read through LevelManager and
 * re-registers its click handler. A click, or PlayLatestUnlockedLevel, saves the chosen level,
 * scene and island through LevelManager before LoadSceneAsync runs. LoadSceneAsync holds the new
 * scene back until the loading panel has been visible for minLoadingTimeSeconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Mengatur visual dan navigasi tombol-tombol pilihan level di peta pulau secara modular berdasarkan list nomor level.
/// Mendukung loading screen dengan animasi berdurasi alami.
/// </summary>
public class LevelSelectManager : MonoBehaviour
{
    /// <summary>
    /// Serializable so each list entry can be filled in the Inspector; one entry ties a button to a
    /// level number, island and scene name.
    /// </summary>
    [System.Serializable]
    public class LevelPinUI
    {
        [Tooltip("Komponen Button UI pin pulau di peta")]
        public Button button; 
        
        [Tooltip("Objek ikon gembok jika level belum terbuka (opsional)")]
        public GameObject lockIcon;

        [Tooltip("TextMeshPro UI untuk menampilkan angka rating terbaik di atas tombol (opsional)")]
        public TextMeshProUGUI ratingText;

        [Tooltip("Nomor urut level (1, 2, 3...)")]
        public int levelIndex = 1;
        
        [Tooltip("Nama Pulau / Lokasi (misal: Sumatra, Kalimantan)")]
        public string islandName = "Sumatra";
        
        [Tooltip("Nama Scene Unity yang akan dimuat")]
        public string sceneName = "Level1";
    }

    [Header("Level Pins (Pin Pulau di Peta)")]
    public List<LevelPinUI> levelPins = new List<LevelPinUI>();

    [Header("UI References")]
    [Tooltip("Panel Loading Screen yang akan muncul saat memilih level")]
    public GameObject loadingPanel;
    
    [Header("Loading Screen Settings")]
    [Tooltip("Durasi minimal loading screen tampil (dalam detik) agar animasi sempat terlihat halus")]
    public float minLoadingTimeSeconds = 1.5f;

    void Start()
    {
        // Lepaskan kunci kursor mouse agar bisa dipakai di UI
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Sembunyikan loading screen pada awal buka
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(false);
        }

        UpdateMapLevelPins();
    }

    /// <summary>
    /// Memperbarui visual pin di peta berdasarkan progres level dan ratingnya.
    /// </summary>
    public void UpdateMapLevelPins()
    {
        int unlockedLevel = LevelManager.GetUnlockedLevel();

        foreach (LevelPinUI pin in levelPins)
        {
            if (pin.button == null) continue;

            // With a stored unlocked level of 3, pins 1 to 3 are playable and pin 4 stays locked;
            // with no saved progress only level 1 is open.
            bool isUnlocked = (pin.levelIndex <= unlockedLevel);

            pin.button.interactable = isUnlocked;
            
            if (pin.lockIcon != null)
            {
                pin.lockIcon.SetActive(!isUnlocked);
            }

            // Tampilkan rating/bintang terbaik yang sudah di-save
            if (pin.ratingText != null)
            {
                float savedRating = LevelManager.GetLevelRating(pin.levelIndex);
                // A saved rating of 0 is the same as the default for a level with no rating, so
                // the text is left empty; a rating of 2.46 shows as "* 2.5".
                if (savedRating > 0f)
                {
                    pin.ratingText.text = $"<color=#FFD700>*</color> {savedRating:F1}";
                }
                else
                {
                    pin.ratingText.text = "";
                }
            }

            // Daftarkan event click secara otomatis
            int lvlIdx = pin.levelIndex;
            // The values are copied into locals so each listener keeps what this refresh saw, even
            // if the pin's fields change later.
            string targetScene = pin.sceneName;
            string island = pin.islandName;

            // Clearing first stops repeated refreshes, such as the one after a reset, from
            // stacking handlers, and leaves locked pins with no handler.
            pin.button.onClick.RemoveAllListeners();
            
            if (isUnlocked)
            {
                pin.button.onClick.AddListener(() => OnLevelPinClicked(lvlIdx, targetScene, island));
            }
        }
    }

    /// <summary>
    /// Fungsi yang dipanggil saat tombol pin pulau ditekan.
    /// </summary>
    public void OnLevelPinClicked(int levelIndex, string sceneName, string islandName = "Sumatra")
    {
        Debug.Log($"[LevelSelect] Memilih Level {levelIndex} ({islandName} - {sceneName})...");
        
        // Simpan nomor level & pulau yg dipilih
        LevelManager.SetCurrentLevelInfo(levelIndex, sceneName, islandName);

        // Aktifkan loading screen dan mulai coroutine
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }

        // The level info is saved before loading so the next scene can read it through
        // LevelManager.
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    private IEnumerator LoadSceneAsync(string sceneName)
    {
        // Waiting one frame lets the loading panel that was just turned on be drawn before loading
        // starts.
        yield return null;

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        
        // LoadSceneAsync returns null for a scene missing from Build Settings, so the panel is
        // hidden again and the coroutine stops.
        if (asyncLoad == null)
        {
            Debug.LogError($"<color=red>[LevelSelect] Gagal memuat! Scene '{sceneName}' tidak ditemukan di Build Settings!</color>");
            if (loadingPanel != null)
            {
                loadingPanel.SetActive(false);
            }
            yield break;
        }
        
        // The load keeps running in the background but stops short of switching scenes until this
        // is set back to true.
        asyncLoad.allowSceneActivation = false;

        float timer = 0f;
        while (timer < minLoadingTimeSeconds)
        {
            // Unscaled time keeps the wait going even when Time.timeScale is 0.
            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        asyncLoad.allowSceneActivation = true;

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fungsi bonus untuk memulai tantangan di level terakhir yang terbuka.
    /// </summary>
    public void PlayLatestUnlockedLevel()
    {
        int latestUnlocked = LevelManager.GetUnlockedLevel();
        string targetScene = "Level1";
        string islandName = "Sumatra";
        
        foreach (LevelPinUI pin in levelPins)
        {
            // The first pin with a matching number wins; if none matches, the Level1 and Sumatra
            // defaults are used with the unlocked number.
            if (pin.levelIndex == latestUnlocked)
            {
                targetScene = pin.sceneName;
                islandName = pin.islandName;
                break;
            }
        }
        
        Debug.Log($"[LevelSelect] Memulai Level Terakhir yang Terbuka: Level {latestUnlocked} ({islandName} - {targetScene})");
        LevelManager.SetCurrentLevelInfo(latestUnlocked, targetScene, islandName);

        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }
        StartCoroutine(LoadSceneAsync(targetScene));
    }

    public void GoBackToMainMenu()
    {
        Debug.Log("[LevelSelect] Kembali ke Welcome Scene.");

        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }
        // The saved level info is left as it was.
        StartCoroutine(LoadSceneAsync("Welcome"));
    }

    [ContextMenu("Reset All Level Progress")]
    public void ResetAllLevelProgress()
    {
        LevelManager.ResetLevelProgress();
        // Refreshing right after the reset relocks the pins and clears their ratings on screen.
        UpdateMapLevelPins();
    }
}
