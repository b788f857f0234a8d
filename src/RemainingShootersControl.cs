/*
 * Draws up to four shooter icons for a count from 0 to 4 that can include halves. Each icon takes
 * one unit while more than 0.5 remains, a half-size icon marks exactly 0.5, and the rest are made
 * transparent. A count of 2.5 gives full, full, half, empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemainingShootersControl : MonoBehaviour
{
	public Image[] ShootersIndicators;
	public float ShootersCount { get; set; }
	public void IncrementShooters(float Increment)
	{
		ShootersCount += Increment;
		// Clamped so the loop over four indicators never needs more than four.
		ShootersCount = Mathf.Clamp(ShootersCount, 0, 4);
		UpdateShooters();
	}
	private void UpdateShooters()
	{
		float ShootersCounter = ShootersCount;
		for (int i = 0; i < 4; i++)
		{
			if (ShootersCounter > 0.5f)
			{
				ShootersIndicators[i].sprite = Persist.ShooterContactPoint.Holder.sprite;
				ShootersIndicators[i].color = Color.white;
				ShootersIndicators[i].transform.localScale = new Vector3(1, 1, 1);
				ShootersCounter--;
			}
			else if (ShootersCounter == 0.5f)
			{
				ShootersIndicators[i].sprite = Persist.PocketGameplay.ShooterContactPoint.Holder.sprite;
				ShootersIndicators[i].color = Color.white;
				ShootersIndicators[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				ShootersCounter -= 0.5f;
			}
			else
			{
				ShootersIndicators[i].sprite = null;
				ShootersIndicators[i].color = new Color(1, 1, 1, 0);
			}
		}
	}
}
