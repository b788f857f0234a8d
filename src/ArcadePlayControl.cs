/*
 * Shows arcade progress as a rank number and rank image, up to three stars, a ball count and a
 * time. Initiate waits until the arcade files are parsed before calling SetUp. SetUp reads a
 * progress array holding rank index, stars earned, stars available, balls and seconds, then fills
 * the star row, the texts and the image. The star row's layout group is enabled only for one
 * forced rebuild, so the star positions stay fixed afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArcadePlayControl : MonoBehaviour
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
        if (!ArcadeHelperFunctions.ArcadeFilesParsed)
        {
            StartCoroutine(ArcadeHelperFunctions.DelayedArcadeLevelsLoad(delegate
            {
                SetUp();
            }));
        }
        else
        {
            SetUp();
        }
    }

    public void SetUp()
    {
        CurrentProgress = ArcadeHelperFunctions.TranslateArcadeString();
        int RankImageIndex = CurrentProgress[0];
        // On the last rank with every available star earned, the image index moves one past the
        // last rank. With TotalRanksCount 5, index 4 becomes 5.
        if (CurrentProgress[1] == CurrentProgress[2] && RankImageIndex == ArcadeHelperFunctions.TotalRanksCount - 1)
        {
            RankImageIndex++;
        }
        UpdateStarIndicator();
        UpdateTextIndicators();
        ArcadeHelperFunctions.SetUpRankImage(RankIndicatorImage, RankImages, RankImageIndex, 0);
    }

    private void UpdateStarIndicator()
    {
        StarIndicatorsLayoutGroup.enabled = true;
        StarIndicators[0].gameObject.SetActive(false);
        StarIndicators[1].gameObject.SetActive(false);
        StarIndicators[2].gameObject.SetActive(false);
        // Stars with an index below [2] are shown, at most three. Those below [1] are coloured
        // with the same value as Color.yellow, and the rest are grey.
        for (int i = 0; i < 3; i++)
        {
            if (i < CurrentProgress[2])
            {
                StarIndicators[i].gameObject.SetActive(true);
            }
            if (i < CurrentProgress[1])
            {
                StarIndicators[i].color = new Color(1f, 0.92f, 0.016f);
            }
            else
            {
                StarIndicators[i].color = Color.gray;
            }
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(StarIndicatorsLayoutGroup.GetComponent<RectTransform>());
        StarIndicatorsLayoutGroup.enabled = false;
    }

    private void UpdateTextIndicators()
    {
        int RankCount = CurrentProgress[0] + 2;
        RankIndicator.text = (CurrentProgress[0] + 1).ToString();
        RankProgressLabel.text = "Progress:";
        BallIndicator.text = CurrentProgress[3].ToString();
        // RankCount above TotalRanksCount means [0] is the last rank: with 5 ranks, index 4 gives
        // 6 > 5. When enough stars are also earned, all three star slots are shown and the star
        // row is redrawn.
        if (RankCount > ArcadeHelperFunctions.TotalRanksCount && CurrentProgress[1] >= CurrentProgress[2])
        {
            RankProgressLabel.text = "Well done!";
            CurrentProgress[2] = 3;
            UpdateStarIndicator();
        }
        // Seconds are formatted as minutes and seconds, so 125 gives 02:05. Whole hours are not
        // shown.
        TimeIndicator.text = new TimeSpan(0, 0, CurrentProgress[4]).ToString("mm\\:ss");
    }
}
