/*
 * Writes score and remaining time to two jumbotron Text children. Score is zero-padded to five
 * digits, so 420 shows as "00420". Time uses the TimeSpan minute and second parts, so 75.4 s shows
 * "1:15".
 */
using EvbeDex;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BasketScoreDisplay : SingleInstanceBehavior<BasketScoreDisplay> {

	private Text scoreText;
	private Text timeText;

	private string scoreTemplateString = "{0:00000}"; // score is 5 digits long
	private string timeTemplateString = "{0:0}:{1:00}"; // time is m:ss

	public override void Awake() {
		base.Awake();

		scoreText = Find.ComponentOnChild<Text>(this, "BasketScoreJumbotronGeo/Canvas/ScoreText");
		timeText = Find.ComponentOnChild<Text>(this, "BasketScoreJumbotronGeo/Canvas/TimeText");

		SetTime(0f);
		SetScore(0);
	}

	public void SetScore(int score) {
		scoreText.text = String.Format(scoreTemplateString, score);
	}

	public void SetTime(float seconds) {
		TimeSpan ts = TimeSpan.FromSeconds(seconds);

		timeText.text = String.Format(timeTemplateString, ts.Minutes, ts.Seconds);
	}
}
