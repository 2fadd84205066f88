using UnityEngine;

/// <summary>
/// Mengatur akses level, arsip pulau/lokasi, dan simpan/muat progres level & rating bintang.
/// </summary>
public class LevelManager : MonoBehaviour
{
    private const string UNLOCKED_LEVEL_KEY = "UnlockedLevel";
    private const string CURRENT_LEVEL_INDEX_KEY = "CurrentLevelIndex";
    private const string CURRENT_LEVEL_SCENE_KEY = "CurrentLevelScene";
    private const string CURRENT_LEVEL_ISLAND_KEY = "CurrentLevelIsland";

    /// <summary>
    /// Mendapatkan nomor level tertinggi yang terbuka.
    /// </summary>
    public static int GetUnlockedLevel()
    {
        // Defaults to 1 when nothing is saved, so level 1 is always open on a fresh install or
        // after a reset.
        return PlayerPrefs.GetInt(UNLOCKED_LEVEL_KEY, 1);
    }

    /// <summary>
    /// Dipanggil saat level menang/lulus untuk membuka level berikutnya secara otomatis.
    /// </summary>
    public static void UnlockNextLevel(int completedLevelIndex)
    {
        int currentUnlocked = GetUnlockedLevel();
        int nextLevel = completedLevelIndex + 1;

        // Only raises the unlock, never lowers it: replaying level 1 after level 3 is open leaves
        // 3 in place.
        if (nextLevel > currentUnlocked)
        {
            PlayerPrefs.SetInt(UNLOCKED_LEVEL_KEY, nextLevel);
            PlayerPrefs.Save();
            Debug.Log($"[LevelManager] Selamat! Level {nextLevel} terbuka!");
        }
    }

    // ========== SISTEM MENYIMPAN LEVEL YANG AKTIF (DINAMIS) ==========

    public static void SetCurrentLevelInfo(int levelIndex, string sceneName, string islandName = "Sumatra")
    {
        // Saved together so the loaded scene can read which level index, scene and island it was
        // started from.
        PlayerPrefs.SetInt(CURRENT_LEVEL_INDEX_KEY, levelIndex);
        PlayerPrefs.SetString(CURRENT_LEVEL_SCENE_KEY, sceneName);
        PlayerPrefs.SetString(CURRENT_LEVEL_ISLAND_KEY, islandName);
        PlayerPrefs.Save();
    }

    public static int GetCurrentLevelIndex()
    {
        // Falls back to level 1 and the "Main" scene if no level has been picked yet.
        return PlayerPrefs.GetInt(CURRENT_LEVEL_INDEX_KEY, 1);
    }

    public static string GetCurrentLevelSceneName()
    {
        return PlayerPrefs.GetString(CURRENT_LEVEL_SCENE_KEY, "Main");
    }

    public static string GetCurrentLevelIslandName()
    {
        return PlayerPrefs.GetString(CURRENT_LEVEL_ISLAND_KEY, "Sumatra");
    }

    // ========== SISTEM STAR RATING & SIMPAN SKOR ==========

    /// <summary>
    /// Menyimpan rating terbaik untuk nomor level tertentu (hanya menyimpan skor paling tinggi).
    /// </summary>
    public static void SaveLevelRating(int levelIndex, float rating)
    {
        // Ratings are stored per level under one key each, e.g. level 4 uses "BestRating_Level_4".
        string ratingKey = "BestRating_Level_" + levelIndex;
        float currentBest = GetLevelRating(levelIndex);

        // Strictly greater, so an equal or lower score leaves the stored best untouched; a first
        // rating of 0 is never written.
        if (rating > currentBest)
        {
            PlayerPrefs.SetFloat(ratingKey, rating);
            PlayerPrefs.Save();
            Debug.Log($"[LevelManager] Rating terbaik baru untuk Level {levelIndex}: {rating:F1} ★");
        }
    }

    /// <summary>
    /// Mendapatkan rating/bintang terbaik untuk nomor level tertentu.
    /// </summary>
    public static float GetLevelRating(int levelIndex)
    {
        return PlayerPrefs.GetFloat("BestRating_Level_" + levelIndex, 0f);
    }

    /// <summary>
    /// Mereset semua data progres level kembali ke Level 1.
    /// </summary>
    public static void ResetLevelProgress()
    {
        // The island key is not reset here, so the last island name stays saved.
        PlayerPrefs.SetInt(UNLOCKED_LEVEL_KEY, 1);
        PlayerPrefs.SetInt(CURRENT_LEVEL_INDEX_KEY, 1);
        PlayerPrefs.SetString(CURRENT_LEVEL_SCENE_KEY, "Main");

        // Hapus data rating bawaan
        for (int i = 1; i <= 10; i++)
        {
            PlayerPrefs.DeleteKey("BestRating_Level_" + i);
        }

        PlayerPrefs.Save();
        Debug.Log("[LevelManager] Progres level & rating telah di-reset.");
    }
}
