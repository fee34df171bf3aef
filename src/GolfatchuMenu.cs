/*
 * Drives the golf menu's intro and outro: the ground rises into place, three boards pop in, and
 * only then are the menu and scroll arrow enabled. When the ground move ends it dispatches
 * MenuReady, which GolfVehiclePool listens for. A menu button click plays the reverse animation
 * and hides the pointer, and a recenter tutorial appears recenterTutDelay seconds after Start.
 */
using UnityEngine;
using EvbeDex;
using BelvaNia;
using System.Collections;

public class GolfatchuMenu : MonoBehaviour {

    public static Signal MenuReady = new Signal(6016, Signals.localQueue);

    public GameObject menuParent;

    public GameObject groundParent;
    HierarchicalMenu hierarchicalMenu;

    Vector3 groundInPosition;
    Vector3 groundOutPosition;

    public Animator set1Anim;
    public Animator set2Anim;
    public Animator set3Anim;

    public GameObject FirstPageScrollArrow;
    public Animator recenterTutorial;

    public float recenterTutDelay = 4; 

    void Awake() {
        hierarchicalMenu = Find.ComponentOnChild<HierarchicalMenu>(this, "HierarchicalMenu");
        groundInPosition = groundParent.transform.position;
        // The ground starts 2 units below its placed position; that lowered position is also where
        // AnimateOut sends it back.
        groundParent.transform.position += new Vector3(0, -2, 0);
        groundOutPosition = groundParent.transform.position;
    }

    private void Start() {
        hierarchicalMenu.enabled = false;
        FirstPageScrollArrow.SetActive(false);
        AnimateIn();

        GolfatchuMenuButton.Click.Dispatched += OnMenuButtonClick;

        StartCoroutine(ShowTutorialWithDelay());
    }

    private IEnumerator ShowTutorialWithDelay() {
        recenterTutorial.gameObject.SetActive(false);
        yield return new WaitForSeconds(recenterTutDelay);
        recenterTutorial.gameObject.SetActive(true);
        recenterTutorial.SetInteger("TutorialID", 5);
    }

    private void OnMenuButtonClick(string levelToLoad) {
        AnimateOut();
        SingleInstanceBehavior<ControllerPointer>.Instance.Hide();
        Camera.main.nearClipPlane = 0.3f;
    }

    /// <summary>
    /// Timeline from Start: ground height grows from 0.5 to 1 between 1.5 s and 2 s, the ground
    /// moves up from 2 s to 3.5 s, boards show at 3.5, 3.6 and 3.7 s, and the menu becomes
    /// interactive at 4.1 s.
    /// </summary>
    private void AnimateIn() {
        LeanTween.delayedCall(gameObject, 3.5f, delegate () {
            set1Anim.SetBool("UIBoardShow", true);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("AirWhoosh", transform);
        });
        LeanTween.delayedCall(gameObject, 3.7f, delegate () {
            set2Anim.SetBool("UIBoardShow", true);
        });
        LeanTween.delayedCall(gameObject, 3.6f, delegate () {
            set3Anim.SetBool("UIBoardShow", true);
        });
        LeanTween.delayedCall(gameObject, 4.1f, delegate () { FirstPageScrollArrow.SetActive(true); hierarchicalMenu.enabled = true; });
        groundParent.transform.localScale = new Vector3(1, 0.5f, 1);
        LeanTween.scaleY(groundParent, 1, 0.5f).setDelay(1.5f).setEase(LeanTweenType.easeInOutBack);
        LeanTween.move(groundParent, groundInPosition, 1.5f).setEase(LeanTweenType.easeInOutBack).setDelay(2).setOvershoot(0.75f)
            .setOnComplete(delegate () { MenuReady.DispatchImmediately(); });
    }

    private void AnimateOut() {
        // Reverse of AnimateIn: the ground sinks over 1.5 s while its height halves between 1 s
        // and 1.5 s.
        hierarchicalMenu.HideAndDeactivate();
        LeanTween.move(groundParent, groundOutPosition, 1.5f).setEase(LeanTweenType.easeInOutBack).setOvershoot(0.5f);
        LeanTween.scaleY(groundParent, 0.5f, 0.5f).setDelay(1).setEase(LeanTweenType.easeInOutBack);
    }

    private void OnDestroy() {
        GolfatchuMenuButton.Click.Dispatched -= OnMenuButtonClick;
        // Cancels the delayed board and menu-enable calls registered on this GameObject so they
        // don't fire after destruction.
        LeanTween.cancel(gameObject);
    }
}
