/*
 * Connects the gameplay settings panel's toggles, sliders and name field to PlayerPrefs.
 * LoadAllSettings reads each key, falling back to a default when it is missing, and pushes the
 * value into its control. SaveAllSettings writes the toggle states back as ints (1 on, 0 off) and
 * re-stores the accuracy and damage sliders. The slider and name callbacks store their value as
 * soon as they run and refresh their labels, so those keys do not wait for a save.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GameplaySettingsMenu : MonoBehaviour
{
    public Slider objectiveTextFontSizeSlider;
    public Toggle killCamToggle;
    public Toggle drawObjectiveIconsToggle;
    public Toggle drawObjectiveIconsTextToggle;
    public Toggle tracerToggle;
    public Toggle supplyCrateToggle;
    public Toggle vehicleDepotToggle;
    public Toggle gameFeedToggle;
    public Toggle friendlyFireToggle;
    public TextMeshProUGUI damageMultiplierValueText;
    public TextMeshProUGUI weaponAccuracyValueText;
    public TextMeshProUGUI corpseMultiplierValueText;
    public Slider damageMultiplierSlider;
    public Slider weaponAccuracySlider;
    public Slider corsepMultiplierSlider;

    public InputField playerNameInput;

    /// <summary>
    /// Covers the toggles plus the accuracy and damage sliders; font size, corpse multiplier and
    /// player name are stored only by their own callbacks.
    /// </summary>
    public void SaveAllSettings(){
        SaveDrawObjectiveIconsText();
        SaveDrawObjectiveIcons();
        SaveKillcam();
        SaveTracer();
        SaveVehicleDepotIcons();
        SaveSupplyCrateIcons();
        SaveGameFeedToggle();
        SaveFriendlyFire();

        // Calling the change handlers directly stores the current slider values and refreshes
        // their labels in one step.
        OnWeaponAccuracySliderValueChanged(weaponAccuracySlider.value);
        OnDamageMultiplierSliderValueChanged(damageMultiplierSlider.value);
    }

    /// <summary>
    /// Order between loaders does not matter here, since each one reads and sets only its own key
    /// and control.
    /// </summary>
    public void LoadAllSettings(){
        LoadPlayerName();
        LoadDrawObjectivesIcons();
        LoadDrawObjectivesIconsText();
        LoadKillcam();
        LoadObjectiveTextFontSize();
        LoadTracer();
        LoadVehicleDepotIcons();
        LoadSupplyCrateIcons();
        LoadGameFeedToggle();
        LoadFriendlyFireToggle();
        LoadWeaponDamageModifier();
        LoadWeaponAccuracyModifier();
        LoadPlayerName();
        LoadCorpseMultiplier();
    }

    /// <summary>
    /// Saves first, so the stored toggles and sliders match what the panel showed when it was
    /// closed.
    /// </summary>
    public void CloseGameplaySettingsPanelAndSaveSettings(){
        SaveAllSettings();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The toggle Set methods only move a value into a control and do not write PlayerPrefs; the
    /// Load methods call them and the Save methods do the storing.
    /// </summary>
    public void SetKillcam(bool killcam){
        Debug.Log("Setting killcam to: "+killcam);
        killCamToggle.isOn = killcam;
    }

    public void SetTracer(bool tracer){
        tracerToggle.isOn = tracer;
    }


    public void SetDrawObjectiveIcons(bool drawObjectiveIcons){
        Debug.Log("Setting drawObjectiveIcons to: "+drawObjectiveIcons);
        drawObjectiveIconsToggle.isOn = drawObjectiveIcons;
    }

    public void SetDrawObjectiveIconsText(bool drawObjectiveIconsText){
        Debug.Log("Setting drawObjectiveIconsText to: "+drawObjectiveIconsText);
        drawObjectiveIconsTextToggle.isOn = drawObjectiveIconsText;
    }

    public void SetSupplyIcons(bool value){
        Debug.Log("Setting supplyIcons to: "+value);
        supplyCrateToggle.isOn = value;
    }

    public void SetVehicleDepotIcons(bool value){
        Debug.Log("Setting vehicle depots to: "+value);
        vehicleDepotToggle.isOn = value;
    }

    public void SetGameFeed(bool value){
        Debug.Log("Setting game feed to: "+value);
        gameFeedToggle.isOn = value;
    }

    /// <summary>
    /// Stored upper-cased while the field shows the input as given, e.g. typing 'alpha' stores
    /// 'ALPHA'. On load, the stored name comes back through here, so the field then shows it
    /// upper-cased too.
    /// </summary>
    public void OnPlayerNameEdit(string input){
        PlayerPrefs.SetString("playerDisplayName", input.ToUpper());
        playerNameInput.text = input;
    }

//save functions
    private void SaveFriendlyFire(){
        PlayerPrefs.SetInt("friendlyFire", (friendlyFireToggle.isOn ? 1 : 0));
    }

     public void SetFriendlyFireToggle(bool friendlyFire){
        friendlyFireToggle.isOn = friendlyFire;
    }

    private void SaveKillcam(){
        Debug.Log("Saving killcam: "+ (killCamToggle.isOn  ? "1" : "0"));
        PlayerPrefs.SetInt("killcam", (killCamToggle.isOn ? 1 : 0));
    }

    private void SaveTracer(){
        PlayerPrefs.SetInt("tracer", (tracerToggle.isOn ? 1 : 0));
    }

    private void SaveDrawObjectiveIcons(){
        PlayerPrefs.SetInt("drawObjectiveIcons", (drawObjectiveIconsToggle.isOn ? 1 : 0));
    }

    private void SaveDrawObjectiveIconsText(){
        PlayerPrefs.SetInt("drawObjectiveIconsText", (drawObjectiveIconsTextToggle.isOn ? 1 : 0));
    }

    private void SaveSupplyCrateIcons(){
        PlayerPrefs.SetInt("drawSupplyCrateIcons", (supplyCrateToggle.isOn ? 1 : 0));
    }
    private void SaveVehicleDepotIcons(){
        PlayerPrefs.SetInt("drawVehicleDepotIcons", (vehicleDepotToggle.isOn ? 1 : 0));
    }

    private void SaveGameFeedToggle(){
        PlayerPrefs.SetInt("gameFeed", (gameFeedToggle.isOn ? 1 : 0));
    }

    /// <summary>
    /// Only stores the size; the slider keeps its own value.
    /// </summary>
    public void SetAndSaveObjectiveTextFontSize(float size){
        PlayerPrefs.SetFloat("objectiveTextFontSize", size);
    }

//Load functions
    private void LoadTracer(){
        // Only a stored 1 loads as on; a missing key defaults to 1, so this and every other toggle
        // start on for a new player.
        int val = PlayerPrefs.GetInt("tracer", 1);
        SetTracer(val == 1 ? true : false);
    }

    private void LoadPlayerName(){
        // Without a stored name, DEFAULT NAME is used and, via the edit handler, stored as well.
        OnPlayerNameEdit(PlayerPrefs.GetString("playerDisplayName", "DEFAULT NAME"));
    }


    private void LoadSupplyCrateIcons(){
        int val = PlayerPrefs.GetInt("drawSupplyCrateIcons", 1);
        SetSupplyIcons(val == 1 ? true : false);
    }

    private void LoadVehicleDepotIcons(){
        int val = PlayerPrefs.GetInt("drawVehicleDepotIcons", 1);
        SetVehicleDepotIcons(val == 1 ? true : false);
    }

    private void LoadDrawObjectivesIcons(){
        int val = PlayerPrefs.GetInt("drawObjectiveIcons", 1);
        SetDrawObjectiveIcons(val == 1 ? true : false);
    }

    private void LoadDrawObjectivesIconsText(){
        int val = PlayerPrefs.GetInt("drawObjectiveIconsText", 1);
        SetDrawObjectiveIconsText(val == 1 ? true : false);
    }

    private void LoadKillcam(){
        int val = PlayerPrefs.GetInt("killcam", 1);
        SetKillcam(val == 1 ? true : false);
    }

    private void LoadGameFeedToggle(){
        int val = PlayerPrefs.GetInt("gameFeed", 1);
        SetGameFeed(val == 1 ? true : false);
    }

    private void LoadFriendlyFireToggle(){
        int val = PlayerPrefs.GetInt("friendlyFire", 1);
        SetFriendlyFireToggle(val == 1 ? true : false);
    }

    private void LoadObjectiveTextFontSize(){
        // Font size defaults to 20 when none has been stored.
        objectiveTextFontSizeSlider.value = PlayerPrefs.GetFloat("objectiveTextFontSize", 20);
    }

    public void OnDamageMultiplierSliderValueChanged(float value){
        PlayerPrefs.SetFloat("damageMultiplier", value);
        // The label shows two decimals, e.g. 1.5 becomes 1.50x.
        damageMultiplierValueText.text = value.ToString("n2") + "x";
    }

    public void OnWeaponAccuracySliderValueChanged(float value){
        PlayerPrefs.SetFloat("weaponAccuracyModifier", value);
        // e.g. 5 shows as 5.00/10.
        weaponAccuracyValueText.text = value.ToString("n2") + "/10";
    }
    public void OnCorpseMultiplierSliderValueChanged(float value){
        Debug.Log("Corpse multiplier set to "+(int)value);
        // Truncates to int, so 1.7 is stored as 1 while the label below still shows 1.7.
        PlayerPrefs.SetInt("corpseMultiplier", (int)value);
        // Split at 2: values under 2 get the plain label, and values of 2 and over add the warning
        // suffix.
        if(value < 2){ 
            corpseMultiplierValueText.text = value.ToString() + "x as many corpses as bots.";
        } 
        if(value >= 2){
            corpseMultiplierValueText.text = value.ToString() + "x as many corpses as bots - NOT RECOMMENDED!!!";
        }
    }

    private void LoadWeaponAccuracyModifier(){
        // Accuracy defaults to 5 and damage to 1 when nothing is stored.
        weaponAccuracySlider.value = PlayerPrefs.GetFloat("weaponAccuracyModifier", 5);
    }

    private void LoadWeaponDamageModifier(){
        damageMultiplierSlider.value = PlayerPrefs.GetFloat("damageMultiplier", 1);
    }

    private void LoadCorpseMultiplier(){
        // Read as an int to match how the corpse callback stores it; defaults to 0.
        corsepMultiplierSlider.value = PlayerPrefs.GetInt("corpseMultiplier", 0);
    }
}
