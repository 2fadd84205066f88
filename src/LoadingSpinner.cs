using UnityEngine;
using TMPro;

/// <summary>
/// Memutar ikon spinner secara konstan dan memberikan efek kedip (pulsing) pada teks loading secara dinamis.
/// </summary>
public class LoadingSpinner : MonoBehaviour
{
    [Header("Rotation Settings")]
    [Tooltip("Kecepatan rotasi gambar loading (derajat per detik)")]
    public float rotationSpeed = 200f;

    [Header("Text Pulsing (Optional)")]
    [Tooltip("Jika ingin teks ikut kedip-kedip (misal: Loading...)")]
    public TextMeshProUGUI loadingText;
    public float pulseSpeed = 2.0f;

    void Update()
    {
        // Putar roda loading secara terus menerus (searah jarum jam)
        transform.Rotate(0f, 0f, -rotationSpeed * Time.deltaTime);

        // Animasi kedip transparansi teks loading secara halus
        if (loadingText != null)
        {
            // Alpha rises from 0 to 1 and back; at pulseSpeed 2 one full fade in and out takes one
            // second.
            float alpha = Mathf.PingPong(Time.time * pulseSpeed, 1.0f);
            loadingText.color = new Color(loadingText.color.r, loadingText.color.g, loadingText.color.b, alpha);
        }
    }
}
