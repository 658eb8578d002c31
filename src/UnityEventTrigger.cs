/// <summary>
/// Fifteen event kinds as an enum, numbered 0 to 14 in declaration order; reordering members
/// renumbers them.
/// </summary>
public enum UnityEventTrigger
{
    ObjectGrabbed,
    ObjectReleased,
    StickAttached,
    ObjectResetRotation,
    ObjectManipulated,
    ObjectScrolled,
    PickedUpKufer,
    StoredInInventory,
    RetrievedFromInventory,
    OnLMBPressed,
    OnSpacePressed,
    OnStickSpawned,
    OnPlankSpawned,
    OnNailed,
    OnFailedNail
}
