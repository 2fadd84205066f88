using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Komponen kontrol untuk tombol Keluar/Selesai/Tutup.
/// Menyediakan fungsi keluar aplikasi, berpindah scene, dan menutup panel UI.
/// </summary>
public class ExitButtonController : MonoBehaviour
{
    /// <summary>
    /// Keluar dari game/aplikasi.
    /// </summary>
    public void QuitGame()
    {
        Debug.Log("[ExitButton] Keluar dari game / aplikasi.");
        // This has no effect when running inside the Editor.
        Application.Quit();
    }

    /// <summary>
    /// Berpindah ke scene tertentu berdasarkan nama scene.
    /// </summary>
    public void LoadSceneByName(string sceneName)
    {
        // Null or empty names are refused, so LoadScene is never called without a target.
        if (!string.IsNullOrEmpty(sceneName))
        {
            Debug.Log("[ExitButton] Memuat scene: " + sceneName);
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            Debug.LogWarning("[ExitButton] Nama scene kosong!");
        }
    }

    /// <summary>
    /// Menutup/Menyembunyikan panel UI tertentu.
    /// </summary>
    public void ClosePanel(GameObject panelToClose)
    {
        if (panelToClose != null)
        {
            panelToClose.SetActive(false);
            Debug.Log("[ExitButton] Menutup panel: " + panelToClose.name);
        }
        else
        {
            Debug.LogWarning("[ExitButton] Panel yang ingin ditutup belum dipasang!");
        }
    }
}
