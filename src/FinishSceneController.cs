using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Controller untuk FinishScene.
/// Menampilkan rangkuman hasil penilaian semua anak beserta grade visual (gambar + label).
/// Juga memiliki fitur Dummy Data untuk testing langsung di Editor tanpa lewat gameplay.
/// </summary>
public class FinishSceneController : MonoBehaviour
{
    [Header("UI References")]
    [Tooltip("TextMeshPro UI untuk menampilkan rangkuman penilaian semua anak")]
    public TextMeshProUGUI resultsText;

    [Header("Grade Display")]
    [Tooltip("Komponen Image UI untuk menampilkan gambar grade")]
    public Image gradeImage;

    [Tooltip("TextMeshPro UI untuk menampilkan label grade (misal: Excellent!)")]
    public TextMeshProUGUI gradeLabel;

    [Header("Grade Images (Drag gambar desain Anda ke sini)")]
    [Tooltip("Gambar untuk rata-rata bintang 1 (Very Poor)")]
    public Sprite gradeImage1Star;
    [Tooltip("Gambar untuk rata-rata bintang 2 (Poor)")]
    public Sprite gradeImage2Star;
    [Tooltip("Gambar untuk rata-rata bintang 3 (Good)")]
    public Sprite gradeImage3Star;
    [Tooltip("Gambar untuk rata-rata bintang 4 (Great)")]
    public Sprite gradeImage4Star;
    [Tooltip("Gambar untuk rata-rata bintang 5 (Excellent)")]
    public Sprite gradeImage5Star;

    [Header("Testing / Dummy Data (Matikan saat Build Final!)")]
    [Tooltip("Centang untuk mengisi data dummy saat scene ini dijalankan langsung (tanpa lewat gameplay)")]
    public bool useDummyData = false;

    [Tooltip("Atur grade dummy yang ingin dites (1-5)")]
    [Range(1, 5)]
    public int dummyGrade = 4;

    [Header("Level Progression Settings")]
    [Tooltip("Target rata-rata rating minimal untuk lulus level ini (default: 3.0 bintang)")]
    public float passTargetRating = 3.0f;

    [Tooltip("Tombol Lanjut ke Level Berikutnya (UI Canvas)")]
    public GameObject nextLevelButton;

    [Tooltip("Tombol Coba Lagi jika gagal (UI Canvas)")]
    public GameObject retryButton;

    [Tooltip("TextMeshPro UI untuk menampilkan status LULUS / GAGAL (opsional)")]
    public TextMeshProUGUI levelStatusLabel;

    private void Start()
    {
        // Pastikan cursor kembali terlihat dan bisa diklik
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Muat Dummy Data JIKA diaktifkan di Inspector
        if (useDummyData && GameResults.ratingHistory.Count == 0)
        {
            LoadDummyData();
        }

        DisplayFinalResults();
    }

    /// <summary>
    /// Memuat data dummy ke GameResults.ratingHistory untuk testing.
    /// Digunakan HANYA untuk development/testing.
    /// </summary>
    private void LoadDummyData()
    {
        GameResults.ratingHistory.Clear();

        // Data anak-anak dummy
        string[] names = { "Budi", "Siti", "Andi", "Rina", "Dimas" };
        int[] ages = { 8, 9, 10, 8, 11 };
        string[] comments = {
            "Makanannya enak dan bergizi!",
            "Saya suka menunya hari ini.",
            "Lumayan, tapi ada yang kurang cocok.",
            "Menu hari ini cukup memuaskan.",
            "Wah, lengkap banget nutrisinya!"
        };

        // Buat rating semua anak berdekatan dengan dummyGrade
        for (int i = 0; i < names.Length; i++)
        {
            // Variasikan rating: sebagian sama dengan dummyGrade, sebagian ±1
            int r = dummyGrade;
            // Clamping keeps ratings inside 1..5; with dummyGrade 5 the fifth child stays 5, and
            // with dummyGrade 1 the third child stays 1.
            if (i == 2) r = Mathf.Clamp(dummyGrade - 1, 1, 5);
            if (i == 4) r = Mathf.Clamp(dummyGrade + 1, 1, 5);

            GameResults.ratingHistory.Add(new GameResults.ChildRating
            {
                name = names[i],
                age = ages[i],
                rating = r,
                comment = comments[i]
            });
        }

        Debug.Log($"[FinishScene] Data dummy dimuat! {GameResults.ratingHistory.Count} anak, target grade: {dummyGrade}");
    }

    /// <summary>
    /// Menampilkan rangkuman hasil akhir untuk semua anak.
    /// </summary>
    private void DisplayFinalResults()
    {
        if (resultsText == null) return;

        // An empty history falls through to grade 0, which hides the grade image and reports a
        // fail.
        if (GameResults.ratingHistory.Count == 0)
        {
            resultsText.text = "Belum ada data penilaian yang tersimpan.";
            SetGradeDisplay(0);
            EvaluateLevelStatus(0);
            return;
        }

        // Bangun string rangkuman
        string fullText = "<b>LAPORAN HASIL PROGRAM MBG</b>\n";
        fullText += "==============================\n\n";

        foreach (var child in GameResults.ratingHistory)
        {
            string stars = "";
            // Filled stars come first, then grey ones up to five; a rating of 4 gives four gold
            // and one grey. A rating above 5 gives only gold stars.
            for (int i = 0; i < child.rating; i++) stars += "<color=#FFD700><size=130%>*</size></color>";
            for (int i = child.rating; i < 5; i++) stars += "<color=#555555><size=130%>*</size></color>";

            // Format: "Nama: ****** (4/5)"
            fullText += $"  <b>{child.name}</b>: {stars} ({child.rating}/5)\n";
        }

        fullText += "\n==============================\n";

        // Rata-rata keseluruhan
        float avg = GameResults.GetAverageRating();
        fullText += $"<b>RATA-RATA RATING: {avg:F1} / 5.0</b>";

        resultsText.text = fullText;

        // Tampilkan grade visual & evaluasi kelulusan level
        SetGradeDisplay(avg);
        EvaluateLevelStatus(avg);
    }

    /// <summary>
    /// Mengevaluasi kelulusan level berdasarkan rata-rata bintang rating.
    /// </summary>
    private void EvaluateLevelStatus(float averageRating)
    {
        // The comparison is inclusive: an average of exactly 3.0 passes the default target.
        bool isPassed = averageRating >= passTargetRating;
        int currentLevelIdx = LevelManager.GetCurrentLevelIndex();

        // Save high score rating for this level
        if (averageRating > 0)
        {
            LevelManager.SaveLevelRating(currentLevelIdx, averageRating);
        }

        if (isPassed)
        {
            // Unlock next levels
            LevelManager.UnlockNextLevel(currentLevelIdx);

            if (levelStatusLabel != null)
            {
                levelStatusLabel.text = "<color=#00FF00>STATUS: LEVEL LULUS!</color>";
            }

            // Tampilkan tombol Lanjut & sembunyikan tombol Coba Lagi
            if (nextLevelButton != null) nextLevelButton.SetActive(true);
            if (retryButton != null) retryButton.SetActive(false);
        }
        else
        {
            if (levelStatusLabel != null)
            {
                levelStatusLabel.text = "<color=#FF0000>STATUS: GAGAL (Target Min. " + passTargetRating.ToString("F1") + " Bintang)</color>";
            }

            // Sembunyikan tombol Lanjut & tampilkan tombol Coba Lagi
            if (nextLevelButton != null) nextLevelButton.SetActive(false);
            if (retryButton != null) retryButton.SetActive(true);
        }
    }

    /// <summary>
    /// Mengatur tampilan grade (Gambar + Label TMP) berdasarkan rata-rata rating.
    /// </summary>
    private void SetGradeDisplay(float averageRating)
    {
        // Bulatkan rata-rata ke bilangan bulat untuk menentukan grade
        int roundedRating = Mathf.Clamp(Mathf.RoundToInt(averageRating), 0, 5);

        // Tentukan gambar dan label berdasarkan rating
        Sprite selectedImage = null;
        string label = "";
        Color labelColor = Color.white;

        switch (roundedRating)
        {
            case 5:
                selectedImage = gradeImage5Star;
                label = "✨ EXCELLENT! ✨";
                labelColor = new Color(1f, 0.84f, 0f); // Gold
                break;
            case 4:
                selectedImage = gradeImage4Star;
                label = "🌟 GREAT!";
                labelColor = new Color(0.2f, 0.8f, 0.2f); // Green
                break;
            case 3:
                selectedImage = gradeImage3Star;
                label = "👍 GOOD";
                labelColor = new Color(0.3f, 0.6f, 1f); // Blue
                break;
            case 2:
                selectedImage = gradeImage2Star;
                label = "⚠️ POOR";
                labelColor = new Color(1f, 0.6f, 0.2f); // Orange
                break;
            case 1:
                selectedImage = gradeImage1Star;
                label = "❌ VERY POOR";
                labelColor = new Color(1f, 0.2f, 0.2f); // Red
                break;
            default:
                selectedImage = null;
                label = "Belum ada data.";
                labelColor = Color.gray;
                break;
        }

        // Tampilkan gambar jika ada
        if (gradeImage != null)
        {
            // A missing sprite hides the Image instead of leaving the previous sprite showing.
            if (selectedImage != null)
            {
                gradeImage.sprite = selectedImage;
                gradeImage.enabled = true;
            }
            else
            {
                gradeImage.enabled = false;
            }
        }

        // Tampilkan label
        if (gradeLabel != null)
        {
            gradeLabel.text = label;
            gradeLabel.color = labelColor;
        }
    }

    /// <summary>
    /// Lanjut ke Level Berikutnya.
    /// </summary>
    public void NextLevel()
    {
        // Results are cleared before leaving, since the static list would otherwise carry into the
        // next level's finish screen.
        GameResults.Reset();
        int nextIdx = LevelManager.GetCurrentLevelIndex() + 1;
        // The next scene name is built from the index, so with current index 2 it loads "Level3";
        // a scene with that name must exist in the build.
        string nextSceneName = "Level" + nextIdx;
        
        // The region passed is always "Sumatra", whatever the next level is.
        LevelManager.SetCurrentLevelInfo(nextIdx, nextSceneName, "Sumatra");
        SceneManager.LoadScene(nextSceneName);
    }

    /// <summary>
    /// Coba Ulang Level Saat Ini.
    /// </summary>
    public void RestartLevel()
    {
        GameResults.Reset();
        SceneManager.LoadScene(LevelManager.GetCurrentLevelSceneName());
    }

    /// <summary>
    /// Kembali ke Peta Indonesia (LevelSelect).
    /// </summary>
    public void BackToMap()
    {
        GameResults.Reset();
        SceneManager.LoadScene("LevelSelect");
    }

    /// <summary>
    /// Kembali ke scene awal (Welcome) untuk mengulang dari awal.
    /// </summary>
    public void RestartGame()
    {
        GameResults.Reset();
        SceneManager.LoadScene("Welcome");
    }
}
