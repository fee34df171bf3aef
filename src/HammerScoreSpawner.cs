/*
 * Shows floating score or time-bonus text. It takes a pooled text object, parents it here and
 * places it at the given point, then tweens it for one second and returns it to the pool when the
 * tween completes.
 */
using UnityEngine;
using EvbeDex.RGReload;
using UnityEngine.UI;

public class HammerScoreSpawner : EvbeDex.SingleInstanceBehavior<HammerScoreSpawner> 
{
	public void ShowScoreAt(int score, Vector3 pos)
	{
		GameObject go = ObjectPool.instance.GetObjectForType("ScoreText", true);
		ShowAt(go, score.ToString(), pos);
	}

	public void ShowTimeBonusAt(int time, Vector3 pos)
	{
		GameObject go = ObjectPool.instance.GetObjectForType("TimeBonusText", true);
		ShowAt(go, "+ " + time, pos);
	}


	void ShowAt(GameObject s, string amnt, Vector3 pos)
	{
		s.transform.SetParent(transform, false);
		s.transform.position = pos;
		EvbeDex.Find.ComponentOnGameObject<Text>(this, s).text = amnt.ToString();

		float distFromPoint = UnityEngine.Random.Range(0.2f, 0.23f);
		float movementDir = UnityEngine.Random.Range(-30, 30);
		// movementDir is set to 0, so the offset is (0, 0.2 to 0.23, 0): the text rises straight
		// up and gets no roll.
		movementDir = 0f;
		float moveDirRad = (movementDir + 90) * Mathf.Deg2Rad;
		Vector3 dirVec = new Vector3(Mathf.Cos(moveDirRad) * distFromPoint, Mathf.Sin(moveDirRad) * distFromPoint, 0);
		EvbeDex.Find.ComponentOnGameObject<HammerScore>(this, s).SetRotZ(movementDir);
		float scale = UnityEngine.Random.Range(0.95f, 1.05f);
		s.transform.localScale = new Vector3(scale, scale, scale);
		LeanTween.
			move(s, pos + dirVec, 1f).
			setEase(LeanTweenType.easeOutQuint).
			setOnComplete(() => { ObjectPool.instance.PoolObject(s); });
	}
}
