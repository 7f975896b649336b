/*
 * Loads, applies and saves the player's display, audio, effect and view settings through
 * PlayerPrefs. LoadAllSettings first fills the resolution dropdown. It then reads each key with a
 * default and pushes the value into the UI, and for fullscreen, resolution, vsync and quality also
 * into the engine. SaveAllSettings reads the current engine and UI state back into the same keys.
 * The effect toggles only change their toggle, and their values reach PlayerPrefs through
 * SaveAllSettings, for example from CloseSettingsPanelAndSaveSettings. FOV, corpse delay and
 * detail distance are written immediately by their edit handlers.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    public GameObject mainMenuPanel;
    public AudioMixer audioMixerMaster;
    
    public Dropdown resolutionDropdown;
    public Dropdown qualityDropdown;
    public Toggle fullscreenToggle;
    public Toggle vSyncToggle;

    public Toggle renderCasingsToggle;
    public Toggle ragdollToggle;
    public Toggle motionBlurToggle;
    public Toggle depthOfFieldToggle;
    public Toggle ambientOcclusionToggle;
    public Toggle antiAliasingToggle;
    public Toggle bulletImpactToggle;

    public InputField corpseDelayInput;

    public Slider detailDistanceSlider;
    public Slider detailDensitySlider;
    public TextMeshProUGUI detailDensityText;
    public TextMeshProUGUI detailDistanceText;

    public Slider masterVolumeSlider;
    public Slider soundEffectsVolumeSlider;
    public Slider musicVolumeSlider;

    public Slider normalFovSlider;
    public Slider aimedFovSlider;
    public TextMeshProUGUI normalFovText;
    public TextMeshProUGUI aimedFovText;
    



    /// <summary>
    /// A copy of Screen.resolutions made by PopulateResolutionDropdown. Dropdown index i maps to
    /// resolutions[i], so SetResolution depends on that method having run.
    /// </summary>
    Resolution[] resolutions;

    public void PopulateResolutionDropdown()
    {
        // Get all resolutions
        Resolution[] resolutions = Screen.resolutions;
        // The local shadows the field, which is why this.resolutions is needed. ToArray stores a
        // separate copy.
        this.resolutions = resolutions.ToArray();


        // Clearing first keeps repeated calls from appending duplicate options.
        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();

        int currentResolutionIndex = 0;
        // Options are matched by Resolution.ToString text, the same string SaveResolution stores.
        // With nothing saved, the current screen resolution's text is used, and if no entry
        // matches, index 0 stays selected.
        string savedResolution = PlayerPrefs.GetString("ResolutionString", Screen.currentResolution.ToString());
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].ToString();
            options.Add(option);

            // There is no break, so if two entries give the same text, the later one is selected.
            if (option.Equals(savedResolution))
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();
    }



    public void CloseSettingsPanelAndSaveSettings()
    {
        SaveAllSettings();
        gameObject.SetActive(false);
    }

    public void SetResolution(int resolutionIndex)
    {
        // Any out-of-range index, including -1, falls back to the last entry. For example, 12 on a
        // 10-entry array becomes 9.
        if (resolutionIndex >= resolutions.Length || resolutionIndex < 0)
        {
            resolutionIndex = resolutions.Length - 1;
        }

        Resolution resolution = resolutions[resolutionIndex];
        // This keeps the fullscreen mode that the toggle holds, which is why LoadAllSettings applies
        // fullscreen before resolution; Screen.fullScreen changes only at the end of the frame.
        Screen.SetResolution(resolution.width, resolution.height, fullscreenToggle.isOn);

    }

    public void SetMasterVolume(float volume)
    {
        // Converts the linear slider gain to decibels for the exposed mixer parameter. A value of
        // 1 gives 0 dB, 0.5 about -6 dB and 0.1 gives -20 dB, while 0 would give negative
        // infinity.
        audioMixerMaster.SetFloat("Master_Volume", Mathf.Log10(volume) *  20);
    }

    public void SetSoundEffectsVolume(float volume)
    {
        audioMixerMaster.SetFloat("SE_Volume", Mathf.Log10(volume) * 20);
    }

    public void SetMusicVolume(float volume)
    {
        audioMixerMaster.SetFloat("Music_Volume", Mathf.Log10(volume) * 20);
    }

    public void SetQuality(int index)
    {
        // This is done since for some reason changing quality sets vSync off
        int vSyncCount = QualitySettings.vSyncCount;

        QualitySettings.SetQualityLevel(index);

        // Reapplies the vsync state captured before the level change, mapping any nonzero count to
        // on. For example, a prior count of 2 comes back as 1.
        if (vSyncCount == 0)
        {
            SetVsync(false);
        }
        else
        {
            SetVsync(true);
        }

    }

    public void SetFullscreen(bool isFullscreen)
    {
        Debug.Log("Setting fullscreen to: " + isFullscreen);
        // Setting the toggle as well lets SetResolution, which reads fullscreenToggle.isOn, use
        // this value before Screen.fullScreen takes effect.
        fullscreenToggle.isOn = isFullscreen;
        Screen.fullScreen = isFullscreen;
    }
    public void SetVsync(bool vSync)
    {
        Debug.Log("Setting vsync to: " + vSync);
        // Maps the bool to a vSyncCount of 1 or 0 and keeps the toggle in step.
        QualitySettings.vSyncCount = (vSync ? 1 : 0);
        vSyncToggle.isOn = vSync;
    }

    public void SetBulletImpacts(bool bulletImpacts)
    {
        Debug.Log("Setting bulletImpacts to: " + bulletImpacts);
        // This setter and the effect setters below only log and set their toggle. Their Save
        // counterparts in SaveAllSettings later store the toggle state.
        bulletImpactToggle.isOn = bulletImpacts;
    }

    public void SetRenderBotCasings(bool renderCasings)
    {
        Debug.Log("Setting renderBotCasings to: " + renderCasings);

        renderCasingsToggle.isOn = renderCasings;
    }

    public void SetMotionBlur(bool motionBlur)
    {
        Debug.Log("Setting motionBlur to: " + motionBlur);

        motionBlurToggle.isOn = motionBlur;
        
    }

    public void SetAntiAliasing(bool antiAliasing)
    {
        Debug.Log("Setting AA to: " + antiAliasing);

        antiAliasingToggle.isOn = antiAliasing;

    }

    public void SetDepthOfField(bool depthOfField)
    {
        Debug.Log("Setting depthOfField to: " + depthOfField);

        depthOfFieldToggle.isOn = depthOfField;

    }
    public void SetAmbientOcclusion(bool ambientOcclusion)
    {
        Debug.Log("Setting ambientOcclusion to: " + ambientOcclusion);

        ambientOcclusionToggle.isOn = ambientOcclusion;
    }

    public void SetRagdolls(bool ragdolls)
    {
        Debug.Log("Setting ragdolls to: " + ragdolls);

        ragdollToggle.isOn = ragdolls;
    }

    public void OnNormalFovSliderChange(float fov)
    {

        // The value is truncated before saving, so 72.8 is stored as 72, while the label shows the
        // raw slider value.
        PlayerPrefs.SetInt("normalFov", (int)fov);
        UpdateSliderTexts();
    }

    public void OnAimedFovSliderChange(float fov)
    {

        PlayerPrefs.SetInt("aimedFov", (int)fov);
        UpdateSliderTexts();
    }

    void UpdateSliderTexts()
    {
        // Both labels are read from the sliders, so either handler refreshes both.
        normalFovText.text = normalFovSlider.value.ToString();
        aimedFovText.text = aimedFovSlider.value.ToString();
    }

    public void OnCorpseDelayEditAndSave(string input)
    {
        // Unparseable text falls back to 120, and the result is clamped to 1 through 600. For
        // example, "abc" saves 120, "0" saves 1 and "900" saves 600. The field is then rewritten
        // so it shows the stored value.
        if (!int.TryParse(input, out int newCorpseDelay)) newCorpseDelay = 120;
        if (newCorpseDelay < 1) newCorpseDelay = 1;
        if (newCorpseDelay > 600) newCorpseDelay = 600;

        PlayerPrefs.SetInt("CorpseDurationDelay", newCorpseDelay);
        corpseDelayInput.text = newCorpseDelay.ToString();
    }

    public void OnDetailDistanceEditAndSave(float value)
    {
        PlayerPrefs.SetFloat("detailDistance", value);
        // The label shows the truncated value, so 150.7 shows 150.
        detailDistanceText.text =  ((int)value).ToString();
    }

    public void OnDetailDensityEditAndSave(float value)
    {
        PlayerPrefs.SetFloat("detailDensity",value);
        // Density is stored as a fraction and shown as a percentage, so 0.5 shows 50 and 0.337
        // shows 33.
        detailDensityText.text = ((int)(value * 100)).ToString();
    }

    //save single settings event driven (such as an on-value-changed dropdown)

    public void SaveResolution(string resolution)
    {
        Debug.Log("Saving Resolution: " + resolution);
        // The option text is stored so that PopulateResolutionDropdown and LoadResolution can find
        // it again by string equality.
        PlayerPrefs.SetString("ResolutionString", resolution);
    }

    public void SaveBulletImpacts()
    {
        Debug.Log("BulletImpacts: " + (bulletImpactToggle.isOn ? 1 : 0));
        PlayerPrefs.SetInt("useBulletImpacts", (bulletImpactToggle.isOn ? 1 : 0));
    }

    public void SaveFullScreen(bool fullscreen)
    {
        Debug.Log("Fullscreen: " + (fullscreen ? 1 : 0));
        PlayerPrefs.SetInt("Fullscreen", (fullscreen ? 1 : 0));
    }

    private void SaveVSync(int vSyncCount)
    {
        Debug.Log("Saving VSyncCount: " + vSyncCount);
        // The raw count is stored, and LoadVsync treats any nonzero value as on.
        PlayerPrefs.SetInt("VSync", vSyncCount);
    }

    private void SaveRenderBotCasings()
    {
        Debug.Log("Saving RenderBotCasings: " + (renderCasingsToggle.isOn ? "1" : "0"));
        PlayerPrefs.SetInt("RenderBotCasings", (renderCasingsToggle.isOn ? 1 : 0));
    }

    private void SaveRagdolls()
    {
        Debug.Log("Saving ragdolls: " + (ragdollToggle.isOn ? "1" : "0"));
        PlayerPrefs.SetInt("UseRagdolls", (ragdollToggle.isOn ? 1 : 0));
    }

    private void SaveMotionBlur()
    {
        Debug.Log("Saving MotionBlur: " + (motionBlurToggle.isOn ? "1" : "0"));
        PlayerPrefs.SetInt("motionBlur", (motionBlurToggle.isOn ? 1 : 0));
    }

    private void SaveAntiAliasing()
    {
        Debug.Log("Saving AntiAliasing: " + (antiAliasingToggle.isOn ? "1" : "0"));
        PlayerPrefs.SetInt("antiAliasing", (antiAliasingToggle.isOn ? 1 : 0));
    }

    private void SaveDepthOfField()
    {
        Debug.Log("Saving depthOfField: " + (depthOfFieldToggle.isOn ? "1" : "0"));
        PlayerPrefs.SetInt("depthOfField", (depthOfFieldToggle.isOn ? 1 : 0));
    }

    private void SaveAmbientOcclusion()
    {
        Debug.Log("Saving Ambient Occlusion: " + (ambientOcclusionToggle.isOn ? "1" : "0"));
        PlayerPrefs.SetInt("ambientOcclusion", ambientOcclusionToggle.isOn ? 1 : 0);
    }

    public void SaveQualityIndex(int index)
    {
        Debug.Log("Quality Index: " + index);
        PlayerPrefs.SetInt("QualityIndex", index);
    }

    public void SaveSoundSettings()
    {
       
        // Linear slider values are stored, not decibels, so loading can assign them straight back
        // to the sliders.
        PlayerPrefs.SetFloat("MasterVolume", masterVolumeSlider.value);
        PlayerPrefs.SetFloat("SoundEffectsVolume", soundEffectsVolumeSlider.value);
        PlayerPrefs.SetFloat("MusicVolume", musicVolumeSlider.value);
    }

    public void SaveTerrainDetailDensity()
    {
        // OnDetailDensityEditAndSave already writes this key on every edit. This writes it again
        // from the slider's current value.
        PlayerPrefs.SetFloat("detailDensity", detailDensitySlider.value);
    }

    
    public void LoadSoundSettings()
    {
        masterVolumeSlider.value = PlayerPrefs.GetFloat("MasterVolume", 1);
        soundEffectsVolumeSlider.value = PlayerPrefs.GetFloat("SoundEffectsVolume", 1);
        musicVolumeSlider.value = PlayerPrefs.GetFloat("MusicVolume", 1);
    }

    public void LoadQualityIndex()
    {
        // Quality index 5 is used when nothing is saved. The dropdown is then set from the
        // engine's actual level rather than from the saved number.
        int qualityIndex = PlayerPrefs.GetInt("QualityIndex", 5);
        Debug.Log("Loaded Quality Index: " + qualityIndex);
        SetQuality(qualityIndex);

        //Updates shown value in dropdown after loading
        qualityDropdown.value = QualitySettings.GetQualityLevel();
        qualityDropdown.RefreshShownValue();
    }

    /// <summary>
    /// Reads the resolution from the dropdown text, fullscreen, vsync and quality from the engine,
    /// and everything else from UI controls. Corpse delay, FOV and detail distance are not written
    /// here because their edit handlers save them directly.
    /// </summary>
    public void SaveAllSettings()
    {
        //save resolution
        SaveResolution(resolutionDropdown.options[resolutionDropdown.value].text);

        //save fullscreen
        SaveFullScreen(Screen.fullScreen);

        //save vSync
        SaveVSync(QualitySettings.vSyncCount);

        //save quality
        SaveQualityIndex(QualitySettings.GetQualityLevel());

        //save sound settings
        SaveSoundSettings();

        //save bot casings
        SaveRenderBotCasings();

        // save ragdolls
        SaveRagdolls();

        //save effect settings
        SaveMotionBlur();
        SaveDepthOfField();
        SaveAmbientOcclusion();
        SaveAntiAliasing();

        //save terrain
        SaveTerrainDetailDensity();


        //save bullet impacts
        SaveBulletImpacts();
    }

    /// <summary>
    /// Order matters here. The dropdown is filled before LoadResolution searches it, fullscreen is
    /// set before resolution, and vsync is set before quality so SetQuality carries the loaded
    /// vsync state across the level change.
    /// </summary>
    public void LoadAllSettings()
    {
        PopulateResolutionDropdown();

        // Load full screen (do this before resolution in case user was on full screen at same resolution)
        LoadFullScreen();

        // Load resolution
        LoadResolution();

        // Load vSync
        LoadVsync();

        // Load quality
        LoadQualityIndex();

        // Load sound settings
        LoadSoundSettings();

        // Load bot casings rendering
        LoadRenderBotCasings();

        // Load corps durations
        LoadCorpseDurationDelay();

        //Load detail distance
        LoadDetailDistance();

        //Load ragdolls
        LoadRagdolls();

        //Load effect settings
        LoadDepthOfField();
        LoadMotionBlur();
        LoadAmbientOcclusion();
        LoadAntiAliasing();

        // Load FOV slider values
        LoadFovSliders();

        //Load terrain settings
        LoadTerrainDetailDensity();

        //Load bullet impacts
        LoadBulletImpacts();
    }

    void LoadTerrainDetailDensity()
    {
        // The default density is 0.5, which the label shows as 50.
        float detailDensity = PlayerPrefs.GetFloat("detailDensity", 0.5f);
        detailDensitySlider.value = detailDensity;
        detailDensityText.text = ((int)(detailDensity*100)).ToString();
    }

    private void LoadAmbientOcclusion()
    {
        int savedValue = PlayerPrefs.GetInt("ambientOcclusion", 1);
        // Only a stored 1 counts as on, so a stored 2 loads as off. The same rule holds for the
        // other toggle loaders except LoadVsync.
        SetAmbientOcclusion(savedValue == 1 ? true : false);
    }

    private void LoadDetailDistance()
    {
        float detailDistance = PlayerPrefs.GetFloat("detailDistance", 150);
        detailDistanceSlider.value = detailDistance;
        detailDistanceText.text = ((int)detailDistance).ToString();
    }

    private void LoadCorpseDurationDelay()
    {
        int corpseDelay = PlayerPrefs.GetInt("CorpseDurationDelay", 120);

        // This reuses the edit handler, so the stored value is clamped, written back to
        // PlayerPrefs and shown in the field. For example, a stored 0 is rewritten as 1.
        OnCorpseDelayEditAndSave(corpseDelay.ToString());
    }

    private void LoadResolution()
    {
        // The saved text is compared with the dropdown options rather than with Screen.resolutions
        // directly. The default matches the one in PopulateResolutionDropdown.
        string savedResolution = PlayerPrefs.GetString("ResolutionString", Screen.currentResolution.ToString());
        Debug.Log("Loaded Resolution: " + savedResolution);

        // Load resolution
        int resolutionOptionIndex = -1;
        for (int i = 0; i < resolutionDropdown.options.Count; i++)
        {
            if (resolutionDropdown.options[i].text.Equals(savedResolution))
            {
                resolutionOptionIndex = i;
                break;
            }
        }

        // When no option matches, for example because the saved mode is not offered now, the last
        // option is applied and shown instead.
        if (resolutionOptionIndex != -1)
        {
            Debug.Log("Applying saved resolution of " + savedResolution + " with index " + resolutionOptionIndex);
            SetResolution(resolutionOptionIndex);
            resolutionDropdown.value = resolutionOptionIndex;
            resolutionDropdown.RefreshShownValue();
        }
        else
        {
            SetResolution(resolutionDropdown.options.Count - 1);
            resolutionDropdown.value = resolutionDropdown.options.Count - 1;
            resolutionDropdown.RefreshShownValue();
        }
    }

    private void LoadFullScreen()
    {
        //load full screen
        int fullscreen = PlayerPrefs.GetInt("Fullscreen", 1);
        // Fullscreen is on when nothing has been saved.
        SetFullscreen(fullscreen == 1 ? true : false);
    }

    private void LoadVsync()
    {
        int vSyncCount = PlayerPrefs.GetInt("VSync", 1);
        // Any nonzero stored count turns vsync on, unlike the toggles that require exactly 1.
        SetVsync(vSyncCount == 0 ? false : true);
    }

    private void LoadRenderBotCasings()
    {
        // Bot casings default to off, as do motion blur and depth of field. Ragdolls, bullet
        // impacts, anti-aliasing and ambient occlusion default to on.
        int renderCasings = PlayerPrefs.GetInt("RenderBotCasings", 0);
        SetRenderBotCasings(renderCasings == 1 ? true : false);
    }

    private void LoadRagdolls()
    {
        int ragdolls = PlayerPrefs.GetInt("UseRagdolls", 1);
        SetRagdolls(ragdolls == 1 ? true : false);
    }

    private void LoadBulletImpacts()
    {
        int bulletImpact = PlayerPrefs.GetInt("useBulletImpacts", 1);
        SetBulletImpacts(bulletImpact == 1 ? true : false);
    }

    private void LoadMotionBlur()
    {
        int motionBlur = PlayerPrefs.GetInt("motionBlur", 0);
        SetMotionBlur(motionBlur == 1 ? true : false);
    }

    private void LoadAntiAliasing()
    {
        int antiAliasing = PlayerPrefs.GetInt("antiAliasing", 1);
        SetAntiAliasing(antiAliasing == 1 ? true : false);
    }

    private void LoadDepthOfField()
    {
        int depthOfField = PlayerPrefs.GetInt("depthOfField", 0);
        SetDepthOfField(depthOfField == 1 ? true : false);
    }

    private void LoadFovSliders()
    {
        // The defaults are 60 for normal FOV and 30 for aimed FOV. The labels are refreshed from
        // the sliders afterwards.
        normalFovSlider.value = PlayerPrefs.GetInt("normalFov", 60);
        aimedFovSlider.value = PlayerPrefs.GetInt("aimedFov", 30);
        UpdateSliderTexts();
    }

}
