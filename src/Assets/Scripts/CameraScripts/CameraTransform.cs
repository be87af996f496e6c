/*
 * Saves and restores a camera's local position, yaw and pitch as protobuf members, reading and
 * writing a target transform that falls back to this object's own transform.
 */
using UnityEngine;
using ProtoBuf;

[AddComponentMenu("Camera/Transform")]
[ProtoContract]
public class CameraTransform : MonoBehaviour {

	[SerializeField]
	Transform cam;


	public static CameraTransform instance { get; private set; }

	void Awake()
	{
		instance = this;

		if (!cam)
        {
            cam = transform;
        }
    }

	void OnDestroy()
	{
		instance = null;
	}
	
	[ProtoMember(1)]
	public Vector3 position 
	{
		get {return cam.localPosition;}
		set {cam.localPosition = value;}
	}

	[ProtoMember(2)]
	public float yaw
	{
		get {return cam.localEulerAngles.y;}
		// Each angle setter keeps the other angle from the current rotation and forces roll to
		// zero.
		set {cam.localEulerAngles = new Vector3(pitch, value, 0);}
	}

	[ProtoMember(3)]
	public float pitch
	{
		get {return cam.localEulerAngles.x;}
		set {cam.localEulerAngles = new Vector3(value, yaw, 0);}
	}
}
