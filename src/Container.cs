using UnityEngine;

/// <summary>
/// Script untuk wadah/kontainer tahap 2.
/// Script ini harus ditempel pada GameObject kosong yang berisi Collider (Is Trigger = true).
/// </summary>
public class Container : MonoBehaviour
{
    private void OnTriggerStay(Collider other)
    {
        // Cek apakah benda yang masuk memiliki tag "Pickup"
        if (other.CompareTag("Pickup"))
        {
            // Jika benda belum menjadi anak dari wadah, jadikan anak
            if (other.transform.parent == null)
            {
                other.transform.SetParent(this.transform);

                // Bekukan fisika benda selama berada di dalam wadah
                Rigidbody rb = other.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    // Kinematic and gravity off keep the item from sliding or falling while it
                    // moves with the container.
                    rb.isKinematic = true;
                    rb.useGravity = false;
                }

                Debug.Log("[Container] " + other.name + " mendarat di " + gameObject.name);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Cek apakah benda yang keluar adalah anak dari wadah ini
        if (other.CompareTag("Pickup"))
        {
            // The parent check keeps one container from releasing an item that belongs to another.
            if (other.transform.parent == this.transform)
            {
                other.transform.SetParent(null);

                // Kembalikan fisika benda setelah keluar dari wadah
                Rigidbody rb = other.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.isKinematic = false;
                    rb.useGravity = true;
                }

                Debug.Log("[Container] " + other.name + " telah dikeluarkan dari " + gameObject.name);
            }
        }
    }
}
