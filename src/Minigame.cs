/*
 * MonoBehaviour carrying the minigame Name enum, whose values are fixed integers with None at 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class Minigame : MonoBehaviour {
	
	public enum Name {
		None=0, 
		TinderTown=1000, 
		Pidgey=2000, 
		Slowpoke=4000, 
		Psyduck=5000, 
		Golfatchu=6000,
		Collection=7000,
		Basket = 8000,
		Hammer=9000,
		ScoreboardTester=11111}
}
