using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;

public class MainMenu : MonoBehaviour
{
    [Header("Scene Navigation")]
    [Tooltip("Nama Scene Peta Peta Indonesia / Select Level")]
    public string levelSelectSceneName = "LevelSelect";
    
    [Tooltip("Nama Scene Tutorial / Petunjuk Permainan")]
    public string tutorialSceneName = "Tutorial";
    
    [Header("UI Reference")]
    [Tooltip("Panel UI untuk Loading Screen yang akan muncul saat berpindah scene")]
    public GameObject loadingPanel;

    [Header("Loading Screen Settings")]
    [Tooltip("Durasi minimal loading screen tampil (dalam detik) agar animasi sempat terlihat halus")]
    public float minLoadingTimeSeconds = 1.5f;

    [Header("Reset Data Feedback")]
    [Tooltip("Panel notifikasi pemberitahuan reset data berhasil (opsional)")]
    public GameObject resetFeedbackPanel;
    
    [Tooltip("TextMeshPro UI untuk menampilkan pesan notifikasi reset data (opsional)")]
    public TextMeshProUGUI resetFeedbackText;

    void Start()
    {
        // Lepaskan kunci kursor mouse agar bisa dipakai di UI
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Sembunyikan loading screen pada awal game muncul
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(false);
        }
    }

    // Fungsi untuk tombol Mulai Game / Play
    public void StartGame()
    {
        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }
        
        // The LevelSelect scene opens with its own loading panel hidden in its Start.
        StartCoroutine(LoadSceneAsync(levelSelectSceneName));
    }

    // Fungsi untuk tombol Tutorial
    public void OpenTutorial()
    {
        Debug.Log("[MainMenu] Membuka Scene Tutorial.");

        if (loadingPanel != null)
        {
            loadingPanel.SetActive(true);
        }

        StartCoroutine(LoadSceneAsync(tutorialSceneName));
    }

    /// <summary>
    /// Coroutine untuk memuat scene secara async di background,
    /// sekaligus menjamin loading screen tampil minimal selama beberapa detik agar animasi terlihat mulus.
    /// </summary>
    private IEnumerator LoadSceneAsync(string sceneName)
    {
        // One frame lets the loading panel appear before the load call begins.
        yield return null; // Frame tunggu setup awal

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        
        // Null means the scene name is not in Build Settings; the panel is hidden so the menu can
        // be used again.
        if (asyncLoad == null)
        {
            Debug.LogError($"<color=red>[MainMenu] Gagal memuat! Scene '{sceneName}' tidak ditemukan. Pastikan sudah dimasukkan ke Build Settings!</color>");
            if (loadingPanel != null)
            {
                loadingPanel.SetActive(false);
            }
            yield break;
        }
        
        // Cegah pindah scene secara otomatis begitu loading mencapai 90%
        asyncLoad.allowSceneActivation = false;

        // Hitung berapa lama coroutine ini berjalan
        float timer = 0f;
        while (timer < minLoadingTimeSeconds)
        {
            // Unscaled time so a paused timeScale does not keep the loading screen up forever.
            timer += Time.unscaledDeltaTime;
            yield return null;
        }

        // Setelah durasi loading screen terpenuhi, izinkan scene pindah
        asyncLoad.allowSceneActivation = true;

        // Tunggu sampai sepenuhnya selesai pindah scene
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    // Fungsi untuk tombol Keluar / Quit
    public void QuitGame()
    {
        Debug.Log("Game Keluar");
        Application.Quit();
    }

    /// <summary>
    /// Mereset semua data progres game (Buka Kunci Level & Rating bintang) kembali ke awal.
    /// </summary>
    public void ResetAllGameData()
    {
        LevelManager.ResetLevelProgress();
        // Clears the result data as well as level progress, so both are reset by one button.
        GameResults.Reset();
        
        Debug.Log("<color=yellow>[MainMenu] Seluruh data progres game telah di-reset kembali ke Level 1!</color>");

        // Tampilkan notifikasi UI pemberitahuan kalau reset berhasil
        if (resetFeedbackPanel != null)
        {
            resetFeedbackPanel.SetActive(true);
        }
        if (resetFeedbackText != null)
        {
            resetFeedbackText.text = "<color=#55FF55><b>[BERHASIL]</b></color> Seluruh data progres game telah di-reset ke awal.";
        }

        // Sembunyikan notifikasi setelah 2.5 detik
        StopCoroutine("HideResetFeedback");
        StartCoroutine("HideResetFeedback");
    }

    private IEnumerator HideResetFeedback()
    {
        // Scaled time, so the notice never hides while Time.timeScale is 0.
        yield return new WaitForSeconds(2.5f);
        if (resetFeedbackPanel != null)
        {
            resetFeedbackPanel.SetActive(false);
        }
        if (resetFeedbackText != null)
        {
            resetFeedbackText.text = "";
        }
    }

    /// <summary>
    /// Kembali langsung ke Main Menu (Welcome Scene) tanpa loading screen.
    /// </summary>
    public void GoToWelcomeScreen()
    {
        Debug.Log("[MainMenu] Kembali ke Welcome Scene.");
        SceneManager.LoadScene("Welcome");
    }
}
