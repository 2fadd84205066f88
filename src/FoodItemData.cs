using UnityEngine;
using System;

/// <summary>
/// Script ini menyimpan definisi struktur data nutrisi dan kategori.
/// Data akan di-generate otomatis melalui proses import JSON.
/// </summary>

[Serializable]
public class NutritionValue
{
    public float nilai;
    public string satuan = "gram";
}

[Serializable]
public class NutritionInfo
{
    public NutritionValue protein;
    public NutritionValue karbohidrat;
    public NutritionValue lemak;
    public NutritionValue gula;
    public NutritionValue serat;
    public NutritionValue garam;
    public NutritionValue kalori;
}

/// <summary>
/// Script ini ditempel pada Setiap Objek Makanan (Prefab) di dalam Unity.
/// Berfungsi sebagai "kartu nutrisi" yang menyimpan data pribadi makanan tersebut.
/// </summary>
public class FoodItemData : MonoBehaviour
{
    [Header("Input JSON")]
    [TextArea(5, 15)]
    [Tooltip("Paste data JSON di sini, lalu klik kanan pada komponen ini dan pilih 'Proses JSON'")]
    public string jsonInput; // Kotak untuk input JSON

    [Header("Data Terurai (Otomatis)")]
    public string id;
    public string nama;
    public string kategori; // Karbo, Protein, Sayur, Buah, Susu, Camilan, Minuman
    public NutritionInfo nutrisi;

    [Header("Physics Settings")]
    [Tooltip("Jika dicentang, benda akan selalu tegak lurus (tidak terbalik) saat diletakkan")]
    public bool keepUpright = false;

    [Tooltip("Gunakan ini untuk menurunkan titik berat benda agar lebih stabil (misal Y = -0.5)")]
    public Vector3 centerOfMassOffset = Vector3.zero;

    private void Start()
    {
        // Terapkan pusat massa saat game pertama kali jalan
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            // centerOfMass is in the Rigidbody's local space; the offset shifts the computed
            // centre, so a negative Y lowers it and makes the item harder to tip over.
            rb.centerOfMass += centerOfMassOffset;
        }
    }

    /// <summary>
    /// Fungsi untuk memproses JSON yang di-paste di Inspector.
    /// Klik kanan pada komponen script di Inspector, pilih "Proses JSON".
    /// </summary>
    [ContextMenu("Proses JSON")]
    public void LoadFromJSON()
    {
        // Awake calls this too, so an item with an empty jsonInput logs a warning each time it is
        // created.
        if (string.IsNullOrEmpty(jsonInput))
        {
            Debug.LogWarning("Kotak JSON Input kosong!");
            return;
        }

        try
        {
            // Mengisi data dari string JSON
            JsonUtility.FromJsonOverwrite(jsonInput, this);
            Debug.Log("<color=green>[FoodItemData]</color> Berhasil memuat data: " + nama);
        }
        catch (Exception e)
        {
            Debug.LogError("[FoodItemData] Gagal membaca JSON. Pastikan formatnya benar! Error: " + e.Message);
        }
    }

    // Memuat data dari JSON saat objek dibuat
    private void Awake()
    {
        // The JSON is parsed again on every Awake, so Inspector edits to the parsed fields are
        // overwritten by jsonInput at runtime.
        LoadFromJSON();
    }

    private void OnValidate()
    {
    }
}
