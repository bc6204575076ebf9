/*
 * Writes Application.version into this GameObject's Text component once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour {
    Text text;
    void Start() {
        text = this.GetComponent<Text>();
        text.text = Application.version;
    }
}
