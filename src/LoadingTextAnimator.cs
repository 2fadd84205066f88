/*
 * Cycles the text through baseText with zero to three dots, changing it every dotInterval seconds.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Menganimasikan teks loading dengan titik yang berganti-ganti (Loading. -> Loading.. -> Loading... -> Loading.)
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class LoadingTextAnimator : MonoBehaviour
{
    [Header("Settings")]
    public string baseText = "Loading";
    
    [Tooltip("Waktu perpindahan antar titik (detik)")]
    public float dotInterval = 0.5f;
    
    private TextMeshProUGUI textMesh;
    private float timer;
    private int dotCount = 0;

    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
        if (textMesh != null)
        {
            textMesh.text = baseText + "...";
        }
    }

    void Update()
    {
        if (textMesh == null) return;

        timer += Time.deltaTime;

        if (timer >= dotInterval)
        {
            timer = 0f;
            // The first change after Start sets one dot, so the text goes from three dots to one.
            dotCount = (dotCount + 1) % 4; // Berputar dari 0, 1, 2, 3
            
            string dots = new string('.', dotCount);
            textMesh.text = baseText + dots;
        }
    }
}
