/*
 * A harbour deck or water structure tied to a tile, which switches between intact and destroyed
 * visuals and derives a randomized boat offset from its spawn position.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class HarbourBuilding : MonoBehaviour {
    [ProtoMember(1)] public Tile tile;
    public Vector3 myPosition;
    public Vector3 offsetPosition;

    
    public bool hasWharf;

    [SerializeField] GameObject usableBuilding;
    [SerializeField] GameObject destroyedBuilding;

    public MinMaxFloat offset;

    void Awake() {
        myPosition = transform.position;
    }

    /// <summary>
    /// Starts from the position captured in Awake and shifts it along z by a random value taken
    /// from offset.
    /// </summary>
    public void SetOffSetPos() {
        offsetPosition = new Vector3(myPosition.x, myPosition.y, myPosition.z + offset.RandomValue());
    }

    public void SetUsable(bool usable = true) {
        usableBuilding.SetActive(usable);
        destroyedBuilding.SetActive(!usable);
    }
}
