/*
 * Registers the current activity with ImmersiveMode once, during Awake.
 */
using UnityEngine;

public class ImmersiveModeInitializer : MonoBehaviour {

	void Awake() {
		ImmersiveMode.AddCurrentActivity();
	}

}
