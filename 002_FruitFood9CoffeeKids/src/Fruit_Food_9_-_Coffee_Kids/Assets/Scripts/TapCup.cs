/*
 * Passes a click on this object to the Holder's DrinkMachine.CheckDrink as the sender.
 */
using UnityEngine;

public class TapCup : MonoBehaviour {

	void OnMouseDown () {
		GameObject holder = GameObject.Find ("Holder");
		DrinkMachine dMachine = holder.GetComponent<DrinkMachine>();
		StartCoroutine (dMachine.CheckDrink(gameObject));
	}
}
