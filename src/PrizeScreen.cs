using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Spends 100 coins on a random vehicle, unlocks it and shows it in its crate; Use drives it from
/// the next run, Back returns to Game Over.
/// </summary>
public class PrizeScreen : MonoBehaviour
{
	const int prizeCost = 100;

	public static event Action onCoinsChanged;

	Text label;
	Button useButton;
	Button backButton;

	int prizeVehicle = -1;

	void Awake()
	{
		label = transform.Find("Label").GetComponent<Text>();

		useButton = transform.Find("Use").GetComponent<Button>();
		useButton.onClick.AddListener(Use);

		backButton = transform.Find("Back").GetComponent<Button>();
		backButton.onClick.AddListener(Back);
	}

	void OnEnable()
	{
		backButton.interactable = true;
		useButton.interactable = false;
		prizeVehicle = -1;
		label.text = string.Empty;

		if (GameData.GetTotalCoinCount() < prizeCost)
		{
			return;
		}

		// The prize is a standard vehicle: not the default one, not a premium one.
		VehicleInfo[] data = VehicleInfoSet.instance.data;
		int[] choices = VehicleInfoSet.instance.standardSet;
		prizeVehicle = (choices.Length > 0) ? choices[UnityEngine.Random.Range(0, choices.Length)] : GameData.DEFAULT_VEHICLE;

		bool wasAvailable = GameData.GetVehicleAvailable(prizeVehicle);

		GameData.SpendCoins(prizeCost);
		GameData.SetVehicleUnlocked(prizeVehicle);
		GameData.AddPrizeCollected();
		GameData.Save();

		if (onCoinsChanged != null)
		{
			onCoinsChanged();
		}

		Analytics.PrizeAwarded(prizeVehicle, wasAvailable);

		GameManager.instance.HideUIVehicle();
		GameManager.instance.CreateUIVehicle(prizeVehicle, true);
		label.text = data[prizeVehicle].label;
		useButton.interactable = true;
	}

	void Use()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

		useButton.interactable = false;
		backButton.interactable = false;

		GameData.CancelTrial();
		GameData.SetVehicle(prizeVehicle);
		GameData.Save();
		Analytics.VehicleSelected(prizeVehicle);

		GameManager.instance.Restart();
	}

	void Back()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
		GameManager.instance.HideUIVehicle();
		HUDManager.instance.GoToScreen(HUDManager.Screen.GameOver);
	}
}
