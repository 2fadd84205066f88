using System.Collections.Generic;

/// <summary>
/// Static class untuk menyimpan hasil penilaian semua anak (peserta).
/// Data ini bersifat persisten selama satu sesi game (tidak di-save ke file).
/// </summary>
public static class GameResults
{
    /// <summary>
    /// Struct yang merepresentasikan satu entri penilaian dari satu anak.
    /// </summary>
    [System.Serializable]
    public struct ChildRating
    {
        public string name;     // Nama anak
        public int age;         // Umur anak
        public int rating;      // Rating dari 1-5 bintang
        public string comment;  // Komentar / kesimpulan anak
    }

    /// <summary>
    /// Daftar penilaian dari semua anak yang telah mengisi form Mood Scale.
    /// </summary>
    public static List<ChildRating> ratingHistory = new List<ChildRating>();

    /// <summary>
    /// Reset semua data penilaian (dipanggil saat game di-restart).
    /// </summary>
    public static void Reset()
    {
        ratingHistory.Clear();
    }

    /// <summary>
    /// Mendapatkan rata-rata rating dari semua anak.
    /// </summary>
    public static float GetAverageRating()
    {
        // An empty list returns 0 rather than dividing by zero, and callers treat 0 as "no data".
        if (ratingHistory.Count == 0) return 0f;

        float total = 0f;
        foreach (var entry in ratingHistory)
        {
            total += entry.rating;
        }

        // The sum is a float, so the result keeps its fraction: ratings 4, 4 and 3 give 3.67.
        return total / ratingHistory.Count;
    }
}
