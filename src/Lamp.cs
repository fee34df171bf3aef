/*
 * Switches a lamp between lit and unlit looks by activating child objects. The halo and lit model
 * show when isLit is true, and the unlit model shows otherwise. Start looks up the three children
 * and begins unlit.
 */
using UnityEngine;

public class Lamp : MonoBehaviour {

    private GameObject halo;
    private GameObject unlit;
    private GameObject lit;

    private bool isLit;

    void Start() {
        halo = EvbeDex.Find.ChildByName(this, "Halo_01");
        unlit = EvbeDex.Find.ChildByName(this, "lamp_unlit");
        lit = EvbeDex.Find.ChildByName(this, "lamp_lit");

        turnOff();
    }

    public void power(bool powerOn) {
        if (powerOn) {
            turnOn();
        }
        else {
            turnOff();
        }
    }

    public void turnOn() {
        isLit = true;
        updateChildrenActiveStatus();
    }

    public void turnOff() {
        isLit = false;
        updateChildrenActiveStatus();
    }

    private void updateChildrenActiveStatus() {
        halo.SetActive(isLit);
        lit.SetActive(isLit);
        unlit.SetActive(!isLit);
    }
}
