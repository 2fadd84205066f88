using UnityEngine;
using TMPro;

public class LevelInfoDisplay : MonoBehaviour
{
    [Header("Display Format")]
    [Tooltip("Format teks. {0} = Nama Pulau, {1} = Nomor Level")]
    public string displayFormat = "PULAU {0}";

    [Header("UI References (Opsional jika script dipasang langsung di TextMeshPro)")]
    [Tooltip("TextMeshPro UI (Canvas) untuk menampilkan nama pulau/level")]
    public TextMeshProUGUI islandNameTextUI;
    
    [Tooltip("TextMeshPro 3D (World Space) untuk menampilkan nama pulau/level")]
    public TextMeshPro islandNameText3D;

    void Start()
    {
        UpdateLevelDisplayText();
    }

    /// <summary>
    /// Writes to the assigned labels and also to any TMP component on this object, so one label can
    /// be set twice.
    /// </summary>
    public void UpdateLevelDisplayText()
    {
        int currentLevel = LevelManager.GetCurrentLevelIndex();
        string islandName = LevelManager.GetCurrentLevelIslandName();
        // A format that uses an index above {1} throws FormatException.
        string text = string.Format(displayFormat, islandName, currentLevel);

        // Isi teks ke TextMeshProUGUI (Canvas) jika di-assign di Inspector
        if (islandNameTextUI != null)
        {
            islandNameTextUI.text = text;
        }

        // Isi teks ke TextMeshPro (3D) jika di-assign di Inspector
        if (islandNameText3D != null)
        {
            islandNameText3D.text = text;
        }

        // Fallback otomatis: Cek langsung komponen Text di objek ini tanpa perlu di-assign di Inspector
        TextMeshPro localTmp3D = GetComponent<TextMeshPro>();
        if (localTmp3D != null)
        {
            localTmp3D.text = text;
        }

        TextMeshProUGUI localTmpUGUI = GetComponent<TextMeshProUGUI>();
        if (localTmpUGUI != null)
        {
            localTmpUGUI.text = text;
        }
    }
}
