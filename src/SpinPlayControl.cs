/*
 * Shows spin-mode progress: rank, stars, balls and time. Initiate waits for the spin files to be
 * parsed before calling SetUp, which reads a progress array and drives the star display, the text
 * fields and the rank image. From its uses here, index 0 is the rank, 1 the count of yellow stars,
 * 2 the count of visible stars, 3 the ball count and 4 a time in seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpinPlayControl : MonoBehaviour
{
	public Image[] StarIndicators;
	public HorizontalLayoutGroup StarIndicatorsLayoutGroup;
	public Text RankIndicator;
	public Text RankProgressLabel;
	public Text BallIndicator;
	public Text TimeIndicator;
	public Image RankIndicatorImage;
	public Sprite[] RankImages;

	private int[] CurrentProgress;

	public void Initiate()
	{
		if (!SpinHelperFunctions.SpinFilesParsed)
			StartCoroutine(SpinHelperFunctions.DelayedSpinLevelsLoad(()=>SetUp()));
		else
			SetUp();
	}

	public void SetUp()
	{
		CurrentProgress = SpinHelperFunctions.TranslateSpinString();
		int RankImageIndex = CurrentProgress[0];
		// At the last rank with every shown star earned, the image after the last rank is used:
		// with 5 ranks, rank index 4 and 3 of 3 stars picks image 5.
		if(CurrentProgress[1] == CurrentProgress[2] && RankImageIndex == SpinHelperFunctions.TotalRanksCount - 1)
		{
			RankImageIndex++;
		}
		UpdateStarIndicator();
		UpdateTextIndicators();
		SpinHelperFunctions.SetUpRankImage(RankIndicatorImage, RankImages, RankImageIndex, 0);
	}
	void UpdateStarIndicator()
	{
		// Re-enabled so hidden stars leave no gap, then turned off again after one rebuild.
		StarIndicatorsLayoutGroup.enabled = true;
		StarIndicators[0].gameObject.SetActive(false);
		StarIndicators[1].gameObject.SetActive(false);
		StarIndicators[2].gameObject.SetActive(false);

		for (int i = 0; i < 3; i++)
		{
			if(i < CurrentProgress[2])
			{
				StarIndicators[i].gameObject.SetActive(true);
			}
			if (i < CurrentProgress[1])
			{
				StarIndicators[i].color = new Color(1, 0.92f, 0.016f);
			}
			else
			{
				StarIndicators[i].color = Color.gray;
			}
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(StarIndicatorsLayoutGroup.GetComponent<RectTransform>());
		StarIndicatorsLayoutGroup.enabled = false;
	}
	void UpdateTextIndicators()
	{
		// Ranks are shown 1-based, so NextRank exceeds the rank count only on the last rank.
		int NextRank = CurrentProgress[0] + 2;
		RankIndicator.text = (CurrentProgress[0] + 1).ToString();
		RankProgressLabel.text = "Progress:";
		BallIndicator.text = CurrentProgress[3].ToString();
		if (NextRank > SpinHelperFunctions.TotalRanksCount && CurrentProgress[1] >= CurrentProgress[2])
		{
			RankProgressLabel.text = "Well done!";
			// Shows all three stars, with the yellow count still taken from index 1.
			CurrentProgress[2] = 3;
			UpdateStarIndicator();
		}
		// Shows only the minutes component and the seconds: 125 gives 02:05, and 3725 also gives
		// 02:05 because the hour is dropped.
		TimeIndicator.text = new TimeSpan(0, 0, CurrentProgress[4]).ToString("mm\\:ss");
	}
}
