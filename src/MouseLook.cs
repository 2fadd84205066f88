using UnityEngine;
using UnityEngine.InputSystem;

public class MouseLook : MonoBehaviour
{
    [Header("Settings")]
    public float mouseSensitivity = 100f;
    [Tooltip("Faktor pengali dasar untuk menyesuaikan input mouse agar tidak terlalu sensitif")]
    public float sensitivityMultiplier = 0.05f;
    public Transform playerBody;

    [Header("Input Reference")]
    public InputActionReference lookAction;

    private float xRotation = 0f;
    private float yRotation = 0f;

    void Start()
    {
        // Restores normal time in case the scene was entered while the game was paused.
        Time.timeScale = 1f;

        // Lock cursor ke tengah layar
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Ambil sensitivitas dari pengaturan game jika ada
        mouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity", mouseSensitivity);

        // Inisialisasi rotasi awal untuk mode free-look tanpa playerBody
        yRotation = transform.localEulerAngles.y;
    }

    void Update()
    {
        // Matikan rotasi kamera saat kursor tidak terkunci (misal: saat game paused)
        if (Cursor.lockState != CursorLockMode.Locked)
        {
            return;
        }

        if (lookAction == null || lookAction.action == null)
            return;

        // Input mouse dari Action Unity (delta value per frame)
        Vector2 look = lookAction.action.ReadValue<Vector2>();
        // The delta is already the movement of one frame, so it is scaled by both factors and by
        // a fixed 1/60 (the frame time the factors were tuned for), not by Time.deltaTime, which
        // would make the turn depend on the frame rate; e.g. a 10 pixel move at 100 × 0.05 turns
        // 0.83 degrees at any frame rate.
        float mouseX = look.x * mouseSensitivity * sensitivityMultiplier / 60f;
        float mouseY = look.y * mouseSensitivity * sensitivityMultiplier / 60f;

        // Naik-turun kamera (clamp agar tidak bisa lihat ke belakang terbalik)
        xRotation -= mouseY;
        // Pitch is held between -90 and 90 degrees so the view cannot flip over the top.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        if (playerBody != null)
        {
            // Opsi A: Rotasi karakter penuh & kontrol pitch kamera
            playerBody.Rotate(Vector3.up * mouseX);
            transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        }
        else
        {
            // Opsi B: Mode Kamera Bebas Murni (tanpa playerBody target)
            yRotation += mouseX;
            transform.localRotation = Quaternion.Euler(xRotation, yRotation, 0f);
        }
    }

    /// <summary>
    /// Mengembalikan rotasi lokal kamera ke posisi netral ke depan (pitch 0, rotasi lokal 0).
    /// </summary>
    public void ResetLookForward()
    {
        xRotation = 0f;
        // Mengatur rotasi lokal ke 0 berarti pas sama dengan orientasi playerBody
        transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
    }

    /// <summary>
    /// Menyesuaikan arah pandang free-look kamera dan playerBody agar persis mengikuti rotasi kamera referensi.
    /// </summary>
    public void AlignLookWith(Camera referenceCamera)
    {
        if (referenceCamera == null) return;

        // 1. Sinkronkan Horizontal (Yaw / Belok Kiri-Kanan)
        if (playerBody != null)
        {
            Vector3 forward = referenceCamera.transform.forward;
            // Only the flat direction is used; a camera looking straight up or down leaves the
            // body's yaw unchanged.
            forward.y = 0f;
            if (forward.sqrMagnitude > 0.001f)
            {
                playerBody.rotation = Quaternion.LookRotation(forward);
            }

            // 2. Sinkronkan Vertikal (Pitch / Angguk Atas-Bawah)
            // Ekstrak euler rotasi X dari kamera referensi
            float camPitch = referenceCamera.transform.eulerAngles.x;
            // Euler X comes back as 0 to 360; e.g. 350 becomes -10 so it matches the signed clamp
            // range.
            if (camPitch > 180f) camPitch -= 360f;
            // Not clamped here; the clamp applies on the next Update.
            xRotation = camPitch;
            
            transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        }
        else
        {
            // Mode Bebas: Sinkronkan Yaw & Pitch kamera sekaligus
            float camYaw = referenceCamera.transform.eulerAngles.y;
            yRotation = camYaw;

            float camPitch = referenceCamera.transform.eulerAngles.x;
            if (camPitch > 180f) camPitch -= 360f;
            xRotation = camPitch;

            transform.localRotation = Quaternion.Euler(xRotation, yRotation, 0f);
        }
    }

    void OnEnable()
    {
        if (lookAction != null)
        {
            // lookAction.action is not checked for null here, unlike in Update.
            lookAction.action.Enable();
        }
    }

    void OnDisable()
    {
        if (lookAction != null)
        {
            lookAction.action.Disable();
        }
    }
}
