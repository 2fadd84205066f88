/*
 * Holds the AI key, backup keys, model names and timeout as a project asset created from the
 * Create menu. When none is assigned, GeminiAI loads one named GeminiConfig from Resources and
 * copies its values over its own fields. A blank model name or a non-positive timeout leaves
 * GeminiAI's value in place.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "GeminiConfig", menuName = "MBG Simulator/Gemini Config")]
public class GeminiConfig : ScriptableObject
{
    [Header("API Configuration")]
    [Tooltip("Masukkan API Key Utama. Diawali 'AI' = Gemini, selain itu = Groq")]
    public string apiKey = "MASUKKAN_API_KEY_UTAMA";

    [Tooltip("Daftar API Key Cadangan (akan digilir otomatis jika API Key sebelumnya limit/error)")]
    public List<string> backupApiKeys = new List<string>();

    [Header("Model Settings")]
    [Tooltip("Model Gemini: gemini-1.5-flash, gemini-2.0-flash-exp, dll")]
    public string geminiModelName = "gemini-1.5-flash";

    [Tooltip("Model Groq: qwen/qwen3.6-27b, llama-3.3-70b-versatile, dll")]
    public string groqModelName = "qwen/qwen3.6-27b";

    [Header("Network Settings")]
    [Tooltip("Batas waktu maksimal (dalam detik) menunggu respon API sebelum otomatis batal/ganti ke API Key backup (default: 8 detik)")]
    public int apiTimeoutSeconds = 8;
}
