using UnityEngine;

/// <summary>
/// The shop's choice of player model: an index into gameplay.Current_player and Civilian1.Gorilla.
/// </summary>
public class inappurchase : MonoBehaviour {

	public static int count;
}
