/*
 * Four inspector-set flags under a "Keep in" header, each true by default.
 */
using UnityEngine;

public class SpecificBuild : MonoBehaviour {

	[Header("Keep in")]
	public bool normalBuild = true;
	public bool steamBuild = true;
	public bool developmentBuild = true;
	public bool editor = true;
}
