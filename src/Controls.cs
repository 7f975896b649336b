/*
 * Backs a controls settings menu: key bindings, mouse sliders and toggles are loaded from
 * PlayerPrefs into UI widgets on Awake and written back whenever the user changes them. Key
 * bindings live in a dictionary from action name to KeyCode that is filled with defaults, overlaid
 * with saved values, then shown in the button labels. Rebinding takes two steps: a button calls
 * ChangeKey, and the next OnGUI pass that sees a held key stores it, relabels the button and saves
 * every binding. Each slider and toggle handler persists one value and refreshes its display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Controls : MonoBehaviour
{
	/// <summary>
	/// UpdateSliderTexts copies each slider's value, to one decimal place, into the matching
	/// TextMeshPro label.
	/// </summary>
	public Slider xSensitivitySlider;                               // Reference to the UI Slider.
	public Slider ySensitivitySlider;                               // Reference to the UI Slider.
	public Slider scopeSensitivityMultiplierSlider;                 // Reference to the UI Slider.
	public Slider tankSensitivityMultiplierSlider;                  // Reference to the UI Slider.
	public Slider smoothingSlider;                                  // Reference to the UI Slider.
	public TextMeshProUGUI xText;
	public TextMeshProUGUI yText;
	public TextMeshProUGUI smoothingText;
	public TextMeshProUGUI scopeMultiplierText;
	public TextMeshProUGUI tankMultiplierText;
	/// <summary>
	/// Toggle states are stored in PlayerPrefs as ints, 1 for on and 0 for off.
	/// </summary>
	public Toggle crouchToggle;
	public Toggle proneToggle;
	public Toggle aimToggle;
	public Toggle crosshair3DToggle;
	public Toggle invertYAxisToggle;
	public Toggle mouseSmoothingToggle;

	/// <summary>
	/// Each label shows the bound key name for one action; PopulateKeyBindButtonsWithText fills
	/// them from keys by action name.
	/// </summary>
	public Text forward;
	public Text back;
	public Text left;
	public Text right;
	public Text jump;
	public Text sprint;
	public Text crouch;
	public Text prone;
	public Text reload;
	public Text throwGrenade;
	public Text action;
	public Text fire;
	public Text aim;
	public Text previousWeapon;
	public Text nextWeapon;
	public Text specialAbility;
	public Text cameraViewToggle;
	public Text bayonet;
	public Text command;
	public Text tankmgfire;
	public Text tanksight;

	/// <summary>
	/// The button waiting for a new key; while this is null no rebind is in progress and OnGUI does
	/// nothing.
	/// </summary>
	GameObject currentKey;

	/// <summary>
	/// Maps action names such as "Forward" to KeyCodes; the same names are used as the PlayerPrefs
	/// keys.
	/// </summary>
	Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>();

	void Awake()
	{
		// Defaults must come first: LoadAllKeyBinds only walks entries already in keys, so with an
		// empty dictionary it would load nothing.
		SetDefaultKeyMapping();
		LoadAllKeyBinds();
		LoadAllMouseSettings();
		// Each toggle load goes through its setter, so the loaded or default state is also saved
		// back.
		LoadToggles();
		PopulateKeyBindButtonsWithText();
	}

	private void LoadToggles()
	{
		LoadCrouchToggle();
		LoadProneToggle();
		LoadAimToggle();
		LoadCrosshair3DToggle();
		LoadInvertYAxisToggle();
		LoadMouseSmoothingToggle();
	}

	void OnGUI()
	{
		if (currentKey != null)
		{
			// Scans every KeyCode in enum order on each GUI event, and the first one held is
			// taken.
			foreach (KeyCode vKey in KeyCode.GetValues(typeof(KeyCode)))
			{
				if (Input.GetKey(vKey))
				{
					// The clicked button's GameObject name is used as the dictionary key, so
					// button names must match action names, e.g. a button named "Jump".
					keys[currentKey.name] = vKey;
					currentKey.GetComponentInChildren<Text>().text = vKey.ToString();
					// Clearing currentKey ends the capture, so later events do not overwrite the
					// new binding.
					currentKey = null;
					SaveAllKeyBindings();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Wired to a key-bind button's click; the new key itself is picked up in OnGUI.
	/// </summary>
	public void ChangeKey(GameObject clicked)
	{
		currentKey = clicked;
	}

	private void DeleteAllKeys()
	{
		keys.Clear();
	}

	/// <summary>
	/// Uses Add, which throws on a duplicate name, so keys must be empty before this runs;
	/// OnResetControlsButtonClick clears it first. Aim and TankMGFire both default to Mouse1, and
	/// Jump and TankSight both default to Space.
	/// </summary>
	private void SetDefaultKeyMapping()
	{
		keys.Add("Forward", KeyCode.W);
		keys.Add("Back", KeyCode.S);
		keys.Add("Left", KeyCode.A);
		keys.Add("Right", KeyCode.D);
		keys.Add("Jump", KeyCode.Space);
		keys.Add("Sprint", KeyCode.LeftShift);
		keys.Add("Crouch", KeyCode.C);
		keys.Add("Prone", KeyCode.Z);
		keys.Add("Reload", KeyCode.R);
		keys.Add("ThrowGrenade", KeyCode.G);
		keys.Add("Action", KeyCode.E);
		keys.Add("Fire", KeyCode.Mouse0);
		keys.Add("Aim", KeyCode.Mouse1);
		keys.Add("PreviousWeapon", KeyCode.V);
		keys.Add("NextWeapon", KeyCode.B);
		keys.Add("SpecialAbility", KeyCode.Q);
		keys.Add("CameraViewToggle", KeyCode.T);
		keys.Add("Bayonet", KeyCode.F);
		keys.Add("Command", KeyCode.X);
		keys.Add("TankMGFire", KeyCode.Mouse1);
		keys.Add("TankSight", KeyCode.Space);
	}

	/// <summary>
	/// Every label reads a fixed action name, so renaming an action means changing it here, in
	/// SetDefaultKeyMapping and on its button.
	/// </summary>
	private void PopulateKeyBindButtonsWithText()
	{
		forward.text = keys["Forward"].ToString();
		back.text = keys["Back"].ToString();
		left.text = keys["Left"].ToString();
		right.text = keys["Right"].ToString();
		jump.text = keys["Jump"].ToString();
		sprint.text = keys["Sprint"].ToString();
		crouch.text = keys["Crouch"].ToString();
		prone.text = keys["Prone"].ToString();
		reload.text = keys["Reload"].ToString();
		throwGrenade.text = keys["ThrowGrenade"].ToString();
		action.text = keys["Action"].ToString();
		fire.text = keys["Fire"].ToString();
		aim.text = keys["Aim"].ToString();
		previousWeapon.text = keys["PreviousWeapon"].ToString();
		nextWeapon.text = keys["NextWeapon"].ToString();
		specialAbility.text = keys["SpecialAbility"].ToString();
		cameraViewToggle.text = keys["CameraViewToggle"].ToString();
		bayonet.text = keys["Bayonet"].ToString();
		command.text = keys["Command"].ToString();
		tankmgfire.text = keys["TankMGFire"].ToString();
		tanksight.text = keys["TankSight"].ToString();
	}

	private void SaveAllKeyBindings()
	{
		// Stores each binding as the KeyCode's enum name, e.g. Forward -> "W", which
		// LoadAllKeyBinds parses back.
		foreach (KeyValuePair<string, KeyCode> entry in keys)
		{
			PlayerPrefs.SetString(entry.Key, entry.Value.ToString());
		}
	}

	private void LoadAllKeyBinds()
	{
		// Results go into a separate dictionary because keys cannot be modified while it is being
		// enumerated.
		Dictionary<string, KeyCode> tempKeys = new Dictionary<string, KeyCode>();
		foreach (KeyValuePair<string, KeyCode> entry in keys)
		{
			// Falls back to the binding already in keys (the default) when nothing has been saved
			// for this action.
			string valueFromPlayerPrefs = PlayerPrefs.GetString(entry.Key, keys[entry.Key].ToString());
			KeyCode keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), valueFromPlayerPrefs);
			tempKeys.Add(entry.Key, keyCode);
		}
		keys = new Dictionary<string, KeyCode>(tempKeys);
	}

	#region Sliders

	public void OnSensitivityXSliderValueChanged(float xSensitivity)
	{
		// Receives the slider's new value; LoadAllMouseSettings reads the same key back as the
		// slider's starting value.
		PlayerPrefs.SetFloat("MouseXSensitivity", xSensitivity);
		UpdateSliderTexts();
	}

	public void OnSensitivityYSliderValueChanged(float ySensitivity)
	{
		PlayerPrefs.SetFloat("MouseYSensitivity", ySensitivity);
		UpdateSliderTexts();
	}

	public void OnSmoothingSliderValueChanged(float smoothing)
	{
		PlayerPrefs.SetFloat("MouseSmoothing", smoothing);
		UpdateSliderTexts();
	}

	public void OnScopeSensitivityMultiplierSliderValueChanged(float multiplier)
	{
		PlayerPrefs.SetFloat("ScopeSensitivityMultiplier", multiplier);
		UpdateSliderTexts();
	}

	public void OnTankSensitivityMultiplierSliderValueChanged(float multiplier)
	{
		// Stored under "TankAimSensitivity", the key LoadAllMouseSettings reads for the tank
		// slider.
		PlayerPrefs.SetFloat("TankAimSensitivity", multiplier);
		UpdateSliderTexts();
	}

	private void LoadAllMouseSettings()
	{
		// Defaults when nothing is saved: X and Y sensitivity 3, smoothing 40, scope multiplier
		// 0.5, tank multiplier 1.
		xSensitivitySlider.value = PlayerPrefs.GetFloat("MouseXSensitivity", 3);
		ySensitivitySlider.value = PlayerPrefs.GetFloat("MouseYSensitivity", 3);
		smoothingSlider.value = PlayerPrefs.GetFloat("MouseSmoothing", 40);
		scopeSensitivityMultiplierSlider.value = PlayerPrefs.GetFloat("ScopeSensitivityMultiplier", 0.5f);
		tankSensitivityMultiplierSlider.value = PlayerPrefs.GetFloat("TankAimSensitivity", 1f);
		UpdateSliderTexts();
	}

	private void UpdateSliderTexts()
	{
		// Format "n1" gives one decimal place with group separators, e.g. 3 -> "3.0", 0.5 ->
		// "0.5", 1234 -> "1,234.0" under an English culture.
		xText.text = xSensitivitySlider.value.ToString("n1");
		yText.text = ySensitivitySlider.value.ToString("n1");
		smoothingText.text = smoothingSlider.value.ToString("n1");
		scopeMultiplierText.text = scopeSensitivityMultiplierSlider.value.ToString("n1");
		tankMultiplierText.text = tankSensitivityMultiplierSlider.value.ToString("n1");
	}
	#endregion

	#region Toggles
	public void SetAimToggle(bool aim)
	{
		// isOn is set first because the save method reads the state back from the toggle.
		aimToggle.isOn = aim;
		SaveAimToggle();
	}

	public void SetCrouchToggle(bool crouch)
	{
		crouchToggle.isOn = crouch;
		SaveCrouchToggle();
	}

	public void SetProneToggle(bool prone)
	{
		proneToggle.isOn = prone;
		SaveProneToggle();
	}

	public void SetInvertYAxisToggle(bool invertYAxis)
	{
		invertYAxisToggle.isOn = invertYAxis;
		SaveInvertYAxisToggle();
	}	

	public void SetCrosshair3DToggle(bool crosshair)
	{
		crosshair3DToggle.isOn = crosshair;
		SaveCrosshair3DToggle();
	}

	public void SetMouseSmoothingToggle(bool mouseSmoothing)
	{
		mouseSmoothingToggle.isOn = mouseSmoothing;
		SaveMouseSmoothingToggle();
	}

	private void SaveMouseSmoothingToggle()
	{
		Debug.Log("Saving MouseSmoothingToggle: " + (mouseSmoothingToggle.isOn ? "1" : "0"));
		// Saved under "EnableMouseSmoothing", the key LoadMouseSmoothingToggle reads.
		PlayerPrefs.SetInt("EnableMouseSmoothing", mouseSmoothingToggle.isOn ? 1 : 0);
	}

	private void SaveCrosshair3DToggle()
	{
		Debug.Log("Saving crosshair3DToggle: " + (crosshair3DToggle.isOn ? "1" : "0"));
		PlayerPrefs.SetInt("crosshair3DToggle", crosshair3DToggle.isOn ? 1 : 0);
	}

	private void SaveAimToggle()
	{
		Debug.Log("Saving aimToggle: " + (aimToggle.isOn ? "1" : "0"));
		PlayerPrefs.SetInt("aimToggle", aimToggle.isOn ? 1 : 0);
	}

	private void SaveCrouchToggle()
	{
		Debug.Log("Saving crouchToggle: " + (crouchToggle.isOn ? "1" : "0"));
		PlayerPrefs.SetInt("crouchToggle", crouchToggle.isOn ? 1 : 0);
	}

	private void SaveProneToggle()
	{
		Debug.Log("Saving proneToggle: " + (proneToggle.isOn ? "1" : "0"));
		PlayerPrefs.SetInt("proneToggle", proneToggle.isOn ? 1 : 0);
	}

	private void SaveInvertYAxisToggle()
	{
		Debug.Log("Saving invertAxisToggle: " + (invertYAxisToggle.isOn ? "1" : "0"));
		PlayerPrefs.SetInt("invertYAxisToggle", invertYAxisToggle.isOn ? 1 : 0);
	}

	private void LoadCrosshair3DToggle()
	{
		// Only a stored 1 counts as on; crosshair, invert Y and smoothing default to off, while
		// aim, crouch and prone default to on.
		int crosshair = PlayerPrefs.GetInt("crosshair3DToggle", 0);
		SetCrosshair3DToggle(crosshair == 1 ? true : false);
	}

	private void LoadAimToggle()
	{
		int aim = PlayerPrefs.GetInt("aimToggle", 1);
		SetAimToggle(aim == 1 ? true : false);
	}

	private void LoadCrouchToggle()
	{
		int crouch = PlayerPrefs.GetInt("crouchToggle", 1);
		SetCrouchToggle(crouch == 1 ? true : false);
	}

	private void LoadProneToggle()
	{
		int prone = PlayerPrefs.GetInt("proneToggle", 1);
		SetProneToggle(prone == 1 ? true : false);
	}

	private void LoadInvertYAxisToggle()
	{
		int invertYAxis = PlayerPrefs.GetInt("invertYAxisToggle", 0);
		SetInvertYAxisToggle(invertYAxis == 1 ? true : false);
	}

	private void LoadMouseSmoothingToggle()
	{
		int enableSmoothing = PlayerPrefs.GetInt("EnableMouseSmoothing", 0);
		SetMouseSmoothingToggle(enableSmoothing == 1 ? true : false);
	}
	#endregion
	/// <summary>
	/// Clears keys first so that Add does not meet existing names, saves so PlayerPrefs drop the
	/// old bindings, reloads, then refreshes the labels.
	/// </summary>
	public void OnResetControlsButtonClick()
	{
		DeleteAllKeys();
		SetDefaultKeyMapping();
		SaveAllKeyBindings();
		LoadAllKeyBinds();
		PopulateKeyBindButtonsWithText();
	}
}
