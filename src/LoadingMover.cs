using UnityEngine;

/// <summary>
/// Menggerakkan gambar ikon (misalnya: mobil) dari kiri ke kanan secara halus berdurasi alami sesuai pengaturan di Inspector.
/// Cukup lampirkan skrip ini pada objek gambar mobil atau ikon di dalam panel Loading Screen.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class LoadingMover : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("Lama waktu mobil berjalan dari kiri ke kanan dalam detik (misal: 3.0 detik)")]
    public float durationSeconds = 3.0f;
    
    [Tooltip("Posisi X paling kiri (saat mulai meluncur)")]
    public float startX = -1000f;
    
    [Tooltip("Posisi X paling kanan (saat tiba di tujuan)")]
    public float endX = 1000f;

    [Header("Bumpy Road Effect (Efek Mobil Berjalan)")]
    [Tooltip("Aktifkan efek membal naik-turun seperti mobil berjalan")]
    public bool enableBounceEffect = true;
    public float bounceSpeed = 12f;
    public float bounceHeight = 6f;

    [Tooltip("Jika dicentang, mobil akan mengulang berjalan dari kiri lagi jika loading belum selesai")]
    public bool loop = false;

    private RectTransform rectTransform;
    private float elapsedTime = 0f;
    private float initialY;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            initialY = rectTransform.anchoredPosition.y;
        }
    }

    /// <summary>
    /// Runs each time the loading panel is shown, so the icon restarts from the left on every load.
    /// </summary>
    void OnEnable()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        
        if (rectTransform != null)
        {
            // Y is read again here because the layout may have moved the icon since Awake.
            initialY = rectTransform.anchoredPosition.y;
            elapsedTime = 0f;
            rectTransform.anchoredPosition = new Vector2(startX, initialY);
        }
    }

    void OnDisable()
    {
        // Kembalikan Y ke posisi diam agar OnEnable berikutnya tidak membaca Y yang sedang membal
        if (rectTransform != null)
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, initialY);
        }
    }

    void Update()
    {
        if (rectTransform == null) return;

        // Tambah waktu berlalu (menggunakan unscaled time agar jalan mulus meskipun game Time.timeScale = 0 karena pause)
        elapsedTime += Time.unscaledDeltaTime;

        // Hitung persentase progres (0.0 sampai 1.0) sesuai durasi yang diset
        float progress = elapsedTime / durationSeconds;

        // Cek jika sudah selesai
        if (progress >= 1.0f)
        {
            // Looping restarts at startX with no catch-up, so any time past the duration is
            // dropped.
            if (loop)
            {
                // Ulangi lagi
                elapsedTime = 0f;
                progress = 0f;
            }
            else
            {
                progress = 1.0f; // Berhenti di posisi akhir kanan
            }
        }

        // Hitung posisi X linear dari kiri ke kanan
        float currentX = Mathf.Lerp(startX, endX, progress);

        // Hitung posisi Y dengan efek bump-naik turun
        float currentY = initialY;
        if (enableBounceEffect)
        {
            // Bounce follows global unscaled time rather than elapsed time, so it keeps going
            // after the icon stops at endX.
            currentY += Mathf.Sin(Time.unscaledTime * bounceSpeed) * bounceHeight;
        }

        // Terapkan langsung ke posisi UI
        rectTransform.anchoredPosition = new Vector2(currentX, currentY);
    }
}
