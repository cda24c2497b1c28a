using UnityEngine;
using Utage;

public class NoNameHide : MonoBehaviour {

	public UguiNovelText name;
	public GameObject nameFrame;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The frame is toggled only when its state disagrees with the text, so an empty name hides
		// it and any text shows it again.
		if( name ) {
			if( nameFrame.activeSelf && (name.text.Length == 0) ) {
				nameFrame.SetActive (false);
			}
			else if( nameFrame.activeSelf == false && (name.text.Length != 0) ) {
				nameFrame.SetActive (true);
			}
		}
	}
}
