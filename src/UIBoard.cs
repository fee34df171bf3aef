/*
 * Shows and hides a board through the Animator bool UIBoardShow, with a sound each way. Hide
 * leaves the object active, and the bool doubles as the shown state.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class UIBoard : MonoBehaviour
{
	private Animator anim;

	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		anim.SetBool("UIBoardShow", true);
        MasterAudio.PlaySound("AirWhoosh");
	}

	public void Hide()
	{
        anim.SetBool("UIBoardShow", false);
        MasterAudio.PlaySound("Blinder");
	}

	public bool IsShowing()
	{
		return anim.GetBool("UIBoardShow");
	}
}
