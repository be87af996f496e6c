/*
 * Writes the speed to the world pitch parameter and sets a highpass cutoff of 10, 500 or 2000 for
 * speeds 1 to 3. Speed 0 keeps the previous cutoff.
 */
using UnityEngine;

public class SFXSpeedControl : MonoBehaviour {
	public UnityEngine.Audio.AudioMixer audioMixer;

	[System.NonSerialized]
	public int speed;

	public void SetSpeed(int _speed){
		audioMixer.SetFloat("3dWorldPitch",1 *_speed);
		speed = _speed;

		switch(_speed){
		case 0: break;
		case 1: audioMixer.SetFloat("3dWorldHighpassCutoff",10);break;
		case 2: audioMixer.SetFloat("3dWorldHighpassCutoff",500); break;
		case 3: audioMixer.SetFloat("3dWorldHighpassCutoff",2000);break;
		}
	}
}
