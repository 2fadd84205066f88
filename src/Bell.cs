using UnityEngine;

/// <summary>
/// Script untuk komponen lonceng.
/// Lonceng membunyikan suara ketika dibunyikan.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Bell : MonoBehaviour
{
    private AudioSource audioSource;

    [Tooltip("Status kunci lonceng. Jika true, lonceng tidak bisa dibunyikan sama sekali.")]
    public bool isLocked = false;

    private float lastRingTime = -99f;
    private float ringCooldown = 10f;

    private void Start()
    {
        // Ambil komponen AudioSource pada lonceng
        audioSource = GetComponent<AudioSource>();
        isLocked = false;
    }

    /// <summary>
    /// Mengunci atau membuka lonceng (Enable/Disable).
    /// </summary>
    /// <param name="locked">Status kunci.</param>
    public static void SetLocked(bool locked)
    {
        // Only the first Bell found is affected; any other Bell in the scene keeps its state.
        Bell bell = Object.FindFirstObjectByType<Bell>();
        if (bell != null)
        {
            bell.isLocked = locked;
            Debug.Log("[Bell] Status lonceng: " + (locked ? "DIKUNCI / DISABLED" : "DIBUKA / ENABLED") + ".");
        }
    }

    /// <summary>
    /// Mengaktifkan cooldown lonceng.
    /// </summary>
    /// <param name="duration">Durasi cooldown dalam detik.</param>
    public static void TriggerCooldown(float duration = 10f)
    {
        Bell bell = Object.FindFirstObjectByType<Bell>();
        if (bell != null)
        {
            // Restarting the timer also resets the time-based cooldown in Ring, so both checks
            // line up with the same duration.
            bell.lastRingTime = Time.time;
            bell.ringCooldown = duration;
            bell.isLocked = true;

            // Cancelling first means repeated triggers extend the lock rather than letting an
            // earlier Invoke unlock it early.
            bell.CancelInvoke("UnlockBell");
            bell.Invoke("UnlockBell", duration);

            Debug.Log($"[Bell] Cooldown lonceng diaktifkan & dikunci selama {duration} detik.");
        }
    }

    private void UnlockBell()
    {
        isLocked = false;
        Debug.Log("<color=green>[Bell] Cooldown lonceng selesai. Lonceng aktif kembali.</color>");
    }

    /// <summary>
    /// Membunyikan lonceng (dipanggil dari tombol klik).
    /// </summary>
    public void Ring()
    {
        if (isLocked)
        {
            Debug.Log("[Bell] Bunyi lonceng diabaikan karena lonceng sedang DIKUNCI / DISABLED.");
            return;
        }

        // Ring is also rejected while less than ringCooldown seconds have passed since
        // lastRingTime; lastRingTime starts at -99 so the first ring is never blocked.
        if (Time.time - lastRingTime < ringCooldown)
        {
            Debug.Log("[Bell] Bunyi lonceng diabaikan karena masih dalam cooldown.");
            return;
        }

        // Aktifkan lock dan jalankan cooldown
        isLocked = true;
        lastRingTime = Time.time;

        if (audioSource != null && audioSource.clip != null)
        {
            // Start the bell sound at the 1.7s mark (where the actual ting is)
            float startTime = 1.7f;
            if (audioSource.clip.length > startTime)
            {
                audioSource.time = startTime;
            }
            else
            {
                // Fallback to start if clip is shorter than 1.7s
                audioSource.time = 0.0f;
                Debug.LogWarning("[Bell] Clip audio lebih pendek dari 1.7 detik! Memutar dari awal.");
            }

            audioSource.Play();
            Debug.Log("[Bell] Kringgg! (Diputar dari detik ke-1.7)");

            // The front NPC is evaluated only when a clip actually played, so a missing
            // AudioSource or clip also skips the evaluation.
            if (NPCQueueManager.Instance != null)
            {
                NPCQueueManager.Instance.EvaluateFrontNPC();
            }
        }
        else
        {
            Debug.LogWarning("[Bell] AudioSource atau AudioClip belum dipasang!");
        }
    }
}
