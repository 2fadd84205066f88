using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Tangan pemain, dipasang pada kamera pemain.
/// Tombol Interact mengambil benda bertag "Pickup" yang ditunjuk kamera,
/// atau meletakkan benda yang sedang dipegang di permukaan yang ditunjuk.
/// </summary>
public class PlayerInteraction : MonoBehaviour
{
    [Header("Input Reference")]
    [Tooltip("Aksi Input System untuk mengambil / meletakkan benda")]
    public InputActionReference interactAction;

    [Header("Interaction Settings")]
    [Tooltip("Jarak jangkauan tangan pemain (dalam meter)")]
    public float reach = 3f;

    [Tooltip("Titik tempat benda dipegang (biasanya anak dari kamera pemain)")]
    public Transform holdPoint;

    private GameObject heldObject;
    private float cooldownEndTime = 0f;

    void Update()
    {
        if (interactAction == null || interactAction.action == null)
            return;

        if (!interactAction.action.WasPressedThisFrame())
            return;

        // Abaikan interaksi selama masa jeda (misal: tepat setelah tombol Continue ditekan)
        if (Time.time < cooldownEndTime)
        {
            Debug.Log("[PlayerInteraction] Interaksi diabaikan karena masih dalam jeda.");
            return;
        }

        // Tembakkan raycast lurus ke depan dari kamera sejauh jangkauan tangan
        RaycastHit hit;
        if (!Physics.Raycast(new Ray(transform.position, transform.forward), out hit, reach))
            return;

        if (heldObject == null)
        {
            if (hit.collider.CompareTag("Pickup"))
            {
                PickUp(hit.collider.gameObject);
            }
        }
        else
        {
            PlaceAt(hit.point);
        }
    }

    private void PickUp(GameObject obj)
    {
        // Keluarkan benda (dan isinya) dari daftar menu di meja
        InfoTable table = Object.FindFirstObjectByType<InfoTable>();
        if (table != null)
        {
            table.RemoveItemsManually(obj);
        }

        // Bekukan fisika selama benda dipegang
        Rigidbody rb = obj.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        obj.transform.SetParent(holdPoint);
        obj.transform.localPosition = Vector3.zero;
        heldObject = obj;

        Debug.Log("[PlayerInteraction] Mengambil " + obj.name);
    }

    private void PlaceAt(Vector3 point)
    {
        Transform item = heldObject.transform;
        item.SetParent(null);
        item.position = point;

        // Tegakkan benda (hanya sisakan rotasi Y) jika diminta oleh data makanan
        FoodItemData food = heldObject.GetComponent<FoodItemData>();
        if (food != null && food.keepUpright)
        {
            item.rotation = Quaternion.Euler(0f, item.eulerAngles.y, 0f);
        }

        // Kembalikan fisika benda
        Rigidbody rb = heldObject.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
        }

        Debug.Log("[PlayerInteraction] Meletakkan " + heldObject.name + " di " + point);
        heldObject = null;
    }

    /// <summary>
    /// Memblokir interaksi selama beberapa detik (waktu game).
    /// </summary>
    public void SetCooldown(float seconds)
    {
        cooldownEndTime = Time.time + seconds;
    }

    void OnEnable()
    {
        if (interactAction != null)
        {
            interactAction.action.Enable();
        }
    }

    void OnDisable()
    {
        if (interactAction != null)
        {
            interactAction.action.Disable();
        }
    }
}
