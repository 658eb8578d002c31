/*
 * Holds up to three picked-up rigidbodies, hidden and unparented while stored. It mirrors them
 * into UI slot images by index. Retrieving, spawning and swapping place objects at the stick or
 * plank anchor held by the ObjectGrabber on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Inventory : MonoBehaviour
{
    /// <summary>
    /// Order matters: item i is drawn in inventorySlots[i], so at least three slots must be
    /// assigned.
    /// </summary>
    private List<Rigidbody> inventory = new List<Rigidbody>();
    public GameObject[] prefabsToSpawn;

    /// <summary>
    /// Found on the same GameObject in Start. It supplies the spawn anchors and marker handling
    /// used by the other methods.
    /// </summary>
    private ObjectGrabber objectGrabber;

    [Header("UI References")]
    public Image[] inventorySlots;

    [Header("Item Sprites")]
    public Sprite stickSprite;
    public Sprite plankSprite;
    public Sprite emptySprite;

    private FirstPersonController fpc;

    void Start()
    {
        objectGrabber = GetComponent<ObjectGrabber>();
        fpc = FindFirstObjectByType<FirstPersonController>();
        UpdateUI();
    }

    public void StoreObjectInInventory(Rigidbody grabbedObject)
    {
        // A null object or a full inventory of 3 makes the call a silent no-op.
        if (grabbedObject == null || inventory.Count >= 3)
            return;

        inventory.Add(grabbedObject);
        grabbedObject.gameObject.SetActive(false);
        grabbedObject.transform.SetParent(null); // Unparent properly
        objectGrabber.HideMarkers();

        UpdateUI();
    }

    public Rigidbody RetrieveObject(int index)
    {
        // An index past the end returns null and leaves the list unchanged.
        if (index >= inventory.Count) return null;

        Rigidbody obj = inventory[index];
        inventory.RemoveAt(index);

        // Items tagged neither Stick nor Plank are reactivated wherever they were stored.
        if (obj.CompareTag("Stick"))
        {
            obj.transform.position = objectGrabber.defaultStickPositionEmpty.transform.position;
            obj.transform.rotation = objectGrabber.defaultStickPositionEmpty.transform.rotation;
        }
        else if (obj.CompareTag("Plank"))
        {
            obj.transform.position = objectGrabber.defaultPlankPositionEmpty.transform.position;
            obj.transform.rotation = objectGrabber.defaultPlankPositionEmpty.transform.rotation;
        }
        obj.gameObject.SetActive(true);
        // Non-kinematic again so the object responds to physics once it is out of storage.
        obj.isKinematic = false;

        UpdateUI();

        return obj;
    }

    public Rigidbody SpawnObject(GameObject prefab)
    {
        if (prefab == null) return null;

        GameObject spawnedObject = null;

        // Kufer-tagged prefabs reuse the plank anchor. Any other tag spawns nothing and returns
        // null.
        if (prefab.CompareTag("Stick"))
        {
            spawnedObject = Instantiate(prefab, objectGrabber.defaultStickPositionEmpty.transform.position, objectGrabber.defaultStickPositionEmpty.transform.rotation);
        }
        else if (prefab.CompareTag("Plank"))
        {
            spawnedObject = Instantiate(prefab, objectGrabber.defaultPlankPositionEmpty.transform.position, objectGrabber.defaultPlankPositionEmpty.transform.rotation);
        }
        else if (prefab.CompareTag("Kufer"))
        {
            spawnedObject = Instantiate(prefab, objectGrabber.defaultPlankPositionEmpty.transform.position, objectGrabber.defaultPlankPositionEmpty.transform.rotation);
        }

        if (spawnedObject != null)
        {
            Rigidbody rb = spawnedObject.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Wakes the body so it starts simulating at once instead of resting until
                // disturbed.
                rb.WakeUp();
                return rb;
            }
        }
        return null;
    }

    public int GetInventoryCount()
    {
        return inventory.Count;
    }

    public bool HasItemWithTag(string tag)
    {
        foreach (var item in inventory)
        {
            if (item.CompareTag(tag))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Removes only the first matching entry and refreshes the UI. The stored object itself is left
    /// inactive and is not destroyed.
    /// </summary>
    public void RemoveItemWithTag(string tag)
    {
        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].CompareTag(tag))
            {
                inventory.RemoveAt(i);
                UpdateUI();
                return;
            }
        }
    }

    public GameObject GetPrefab(int index)
    {
        if (index < 0 || index >= prefabsToSpawn.Length) return null;
        return prefabsToSpawn[index];
    }

    /// <summary>
    /// First clears every slot, then fills slots 0 to Count-1. An item that is neither Stick nor
    /// Plank still enables its slot, showing the empty sprite.
    /// </summary>
    private void UpdateUI()
    {
        // Reset all slots
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            inventorySlots[i].sprite = emptySprite;
            inventorySlots[i].enabled = false;
        }

        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].CompareTag("Stick"))
            {
                inventorySlots[i].sprite = stickSprite;
            }
            else if (inventory[i].CompareTag("Plank"))
            {
                inventorySlots[i].sprite = plankSprite;
            }

            inventorySlots[i].enabled = true;
        }
    }

    /// <summary>
    /// The returned object is repositioned at its anchor but left inactive. This differs from
    /// RetrieveObject, which reactivates it and clears isKinematic.
    /// </summary>
    public Rigidbody SwapObject(int index, Rigidbody newObject)
    {
        if (index >= inventory.Count || newObject == null)
        {
            Debug.LogWarning("SwapObject: index mimo rozsah nebo null objekt");
            return null;
        }

        Debug.Log($"SwapObject: vymenuju slot {index} s {newObject.name}");

        // Uložíme referenci na předchozí objekt
        Rigidbody old = inventory[index];

        // Přepíšeme slot novým objektem
        inventory[index] = newObject;
        newObject.gameObject.SetActive(false); // Skryjeme nový objekt
        newObject.transform.SetParent(null);
        // Clears the grabber's hold on the incoming object before it is hidden in the slot.
        objectGrabber.ResetThingsAfterNoGrabbedObject(newObject);
        UpdateUI(); // Aktualizace UI

        // Pokud objekt byl Stick nebo Plank, přesunu ho na pozici v rohu
        if (old.CompareTag("Stick"))
        {
            old.transform.position = objectGrabber.defaultStickPositionEmpty.transform.position;
            old.transform.rotation = objectGrabber.defaultStickPositionEmpty.transform.rotation;

        }
        else if (old.CompareTag("Plank"))
        {
            old.transform.position = objectGrabber.defaultPlankPositionEmpty.transform.position;
            old.transform.rotation = objectGrabber.defaultPlankPositionEmpty.transform.rotation;
        }

        return old;
    }

}
