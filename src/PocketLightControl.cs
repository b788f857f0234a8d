/*
 * Drives a ring of sprite lights and a border-lighting material effect. TriggerLightOn and
 * LightUpSector light lights by swapping their sprite and adding a clipper material, recording
 * each index in LitUpLights. PowerDownLights moves those indexes into a pending batch and enables
 * the component. FixedUpdate then turns the batch off half a second later, ends border lighting
 * once its duration passes, and disables the component when both are idle. OnDisable then resets
 * the border material.
 */
using System.Collections.Generic;
using UnityEngine;
public class PocketLightControl : MonoBehaviour
{
	public GameObject CircleLightsHolder;
	public Sprite[] CircleLightsStates;
	public Material PocketShadowClipperMaterial, BorderLightingMaterial;
	/// <summary>
	/// Filled in Start from CircleLightsHolder's children; the order GetComponentsInChildren
	/// returns is the light index every method uses.
	/// </summary>
	SpriteRenderer[] CircleLightsRenderers;
	float PowerDownStartTime;
	List<int> CircleLightsToPowerDown, LitUpLights = new List<int>();
	bool CircleLighting, BorderLighting;
	int BorderLightingScenario;
	float BorderLightingStart, BorderLightingDuration;

	void Start()
	{
		CircleLightsRenderers = CircleLightsHolder.GetComponentsInChildren<SpriteRenderer>();
	}

	void FixedUpdate()
	{
		// The wait counts from the latest PowerDownLights call, so each new call restarts the half
		// second for the whole batch.
		if (CircleLighting && Time.fixedTime > PowerDownStartTime + 0.5f)
			TurnOffLights();
		if (BorderLighting && Time.fixedTime - BorderLightingStart >= BorderLightingDuration)
			BorderLightingTurnOff();

		if (!BorderLighting && !CircleLighting)
		{
			// Stopping the component halts FixedUpdate and runs OnDisable; PowerDownLights and
			// BorderLightUp enable it again.
			enabled = false;
		}
	}

	public void BorderLightingTurnOff()
	{
		BorderLighting = false;
		BorderLightingScenario = 0;
		BorderLightingMaterial.SetInt("_UVMap", 1);
		if (Persist.Sound is object)
			Persist.Sound.AudioPlayOneShot(22);
	}
	//-------------------------------------------------------------------------
	public void LightUpSector(int Sector)
	{
		// Lights five neighbours centred on Sector, wrapping through FindLight; Sector 0 lights 0,
		// 30, 31, 1 and 2.
		TriggerLightOn(FindLight(Sector));
		TriggerLightOn(FindLight(Sector - 2));
		TriggerLightOn(FindLight(Sector - 1));
		TriggerLightOn(FindLight(Sector + 1));
		TriggerLightOn(FindLight(Sector + 2));
	}
	//-------------------------------------------------------------------------

	public void PowerDownLights()
	{
		PowerDownStartTime = Time.fixedTime;
		// Adds the lit lights to the pending batch (a batch still waiting keeps its lights) and
		// clears the live list, so lights lit after this call go into the next call's batch.
		if (CircleLightsToPowerDown == null)
			CircleLightsToPowerDown = new List<int>();
		CircleLightsToPowerDown.AddRange(LitUpLights);
		LitUpLights = new List<int>();
		CircleLighting = true;
		enabled = true;
	}

	public void TriggerLightOn(int CircleLightIndex)
	{
		SpriteRenderer LightRenderer = CircleLightsRenderers[CircleLightIndex];
		LightRenderer.sprite = CircleLightsStates[1];
		// The new array is built from the first material plus the clipper, so relighting a lit
		// light does not grow it; the turn-off paths keep only the first material.
		LightRenderer.sharedMaterials = new Material[] { LightRenderer.sharedMaterial, PocketShadowClipperMaterial };
		LitUpLights.Add(CircleLightIndex);
		// Relighting a light queued for power-down takes every entry of it off the queue, so the
		// pending turn-off leaves it lit.
		if (CircleLightsToPowerDown != null)
		{
			CircleLightsToPowerDown.RemoveAll(Light => Light == CircleLightIndex);
		}
	}

	public void TurnOffLights()
	{
		if (CircleLightsToPowerDown != null)
		{
			for (int i = 0; i < CircleLightsToPowerDown.Count; i++)
			{
				CircleLightsRenderers[CircleLightsToPowerDown[i]].sprite = CircleLightsStates[0];
				CircleLightsRenderers[CircleLightsToPowerDown[i]].sharedMaterials = new Material[] { CircleLightsRenderers[CircleLightsToPowerDown[i]].sharedMaterial };
			}
			// Null marks that no batch is pending; PowerDownLights creates a fresh list.
			CircleLightsToPowerDown = null;
		}
		CircleLighting = false;
	}

	public void ForceTurnOffLights()
	{
		for (int i = 0; i < CircleLightsRenderers.Length; i++)
		{
			CircleLightsRenderers[i].sprite = CircleLightsStates[0];
			CircleLightsRenderers[i].sharedMaterials = new Material[] { CircleLightsRenderers[i].sharedMaterial };
		}
		CircleLighting = false;
		if (Persist.Sound is object)
			Persist.Sound.AudioPlayOneShot(22);
	}

	public void LightUpRing()
	{
		for (int i = 0; i < CircleLightsRenderers.Length; i++)
		{
			CircleLightsRenderers[i].sprite = CircleLightsStates[1];
			// Every index is queued, so the whole ring goes dark half a second after this call.
			LitUpLights.Add(i);
		}
		PowerDownLights();
	}

	public void BorderLightUp(int Scenario)
	{
		// A lower scenario cannot replace a higher active one; an equal one restarts its timer.
		if (BorderLightingScenario <= Scenario)
		{
			if (Scenario == 3)
			{
				BorderLightingScenario = 3;
				// With 9999 seconds, scenario 3 in practice lasts until BorderLightingTurnOff is
				// called.
				BorderLightingDuration = 9999;
				BorderLightingMaterial.SetInt("_UVMap", 2);
			}
			if (Scenario == 2)
			{
				BorderLightingScenario = 2;
				BorderLightingDuration = 1.5f;
				BorderLightingMaterial.SetInt("_UVMap", 3);
			}
			if (Scenario == 1)
			{
				BorderLightingScenario = 1;
				BorderLightingDuration = 1.0f;
				BorderLightingMaterial.SetInt("_UVMap", 0);
			}
			BorderLighting = true;
			BorderLightingStart = Time.fixedTime;
			if (Persist.Sound is object)
				Persist.Sound.AudioPlayOneShot(22);
			enabled = true;
		}
	}



	public Vector3 GetCorrectForwardVector(int SectorInput)
	{
		// Negating the light's world position and dropping y gives a horizontal direction from the
		// light toward the world origin; a light at (2, 1, 0) yields (-1, 0, 0).
		Vector3 Forward = -CircleLightsRenderers[FindLight(SectorInput)].transform.position;
		Forward.y = 0;
		return Forward.normalized;
	}

	public int FindLight(int LightInput)
	{
		// Wraps by one turn of 32: -2 gives 30 and 33 gives 1, so only inputs from -32 to 63 land
		// in 0 to 31.
		if (LightInput < 0)
			return 32 + LightInput;
		else if (LightInput > 31)
			return LightInput - 32;
		else return LightInput;
	}

	void OnDisable()
	{
		// Writes the same _UVMap value as BorderLightingTurnOff.
		BorderLightingMaterial.SetInt("_UVMap", 1);
	}
}
