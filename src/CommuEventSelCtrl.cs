/*
 * On Awake, sets CommuSelCtrl3 to Event mode before loading CommuSelect3, so the value is in place
 * when that scene starts.
 */
using UnityEngine;

public class CommuEventSelCtrl : MonoBehaviour {

	void Awake(){

		CommuSelCtrl3.mode = CommuSelCtrl3.Mode.Event;

		Application.LoadLevel("CommuSelect3" );

	}

}
