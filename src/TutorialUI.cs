/*
 * Shows a tutorial panel whose title and body text depend on a TutorialType, filling in the
 * player's current key bindings from a vThirdPersonInput. The panel hides itself on wake.
 * EnableTutorialCanvas stores the input, shows the panel and picks a text builder, and
 * DisableTutorialCanvas hides it again. Each builder replaces the description with its own text.
 * getInputString turns KeyCode enum names into labels a player can read.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Invector.CharacterController;

using UnityEngine.SceneManagement;

public class TutorialUI : MonoBehaviour {
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    vThirdPersonInput input;
    
    /// <summary>
    /// Awake runs on the object's first activation. With the object active at load, this hides the
    /// panel until EnableTutorialCanvas shows it.
    /// </summary>
    public void Awake () {
        this.gameObject.SetActive(false);
    }

    public void EnableTutorialCanvas(TutorialType type, vThirdPersonInput input) {
        // The input must be stored before the text is built, because most builders read their
        // bindings from it. Only Respawn, HealthCrate, EnemyPoint and NeutralPoint build their
        // text without it, so those are the only types that work with a null input.
        this.input = input;
        this.gameObject.SetActive(true);
        SetTutorialZoneType(type);
    }

    public void DisableTutorialCanvas() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The checks are independent ifs, but a type equals only one value, so at most one builder
    /// runs. A value with no branch leaves the previous title and text on the panel.
    /// </summary>
    private void SetTutorialZoneType(TutorialType type) {
        if (type == TutorialType.SHOOTING) {
            Shooting();
        }
        if (type == TutorialType.CROUCH) {
            Crouch();
        }
        if (type == TutorialType.JUMP) {
            Jump();
        }
        if (type == TutorialType.PRONE) {
            Prone();
        }
        if (type == TutorialType.RESPAWN) {
            Respawn();
        }
        if (type == TutorialType.GRENADE) {
            Grenade();
        }
        if (type == TutorialType.HEALTHCRATE) {
            HealthCrate();
        }
        if (type == TutorialType.BASICS) {
            TheBasics();
        }
        if (type == TutorialType.TANK) {
            Tank();
        }
        if (type == TutorialType.SPECIALABILITY) {
            SpecialAbility();
        }
        if (type == TutorialType.ENEMYPOINT) {
            EnemyPoint();
        }
        if (type == TutorialType.NEUTRALPOINT) {
            NeutralPoint();
        }
        if (type == TutorialType.SNIPING) {
            Sniping();
        }
        
    }

    /// <summary>
    /// With shootInput set to Mouse0, the first line reads "Fire: Left Mouse Button". Each binding
    /// line ends in a newline, and the two tips after them each start with a blank line.
    /// </summary>
    private void Shooting() {
        title.text = "Shooting";
        description.text = $"Fire: {getInputString(input.shootInput)}\n";
        description.text += $"Aim: {getInputString(input.aimInput)}\n";
        description.text += $"Reload: {getInputString(input.reloadInput)}\n";
        description.text += $"Change Weapon: {getInputString(input.nextWeaponInput)}\n";
        description.text += "\n\nMake sure your weapon's muzzle is clear of obstacles when firing.";
        description.text += "\n\nYour accuracy is affected by your stance. Crouching and proning make you more accurate.";
    }

    /// <summary>
    /// One of the text-only builders: it reads no bindings, so it works even without stored input.
    /// </summary>
    private void Respawn() {
        title.text = "Respawning";
        description.text = "Enter the supply tent to respawn as a different soldier or change teams.";
        description.text += "\n\nIf you die in combat, you will use up one redeployment ticket. When you kill enemy soldiers, you will deplete their redeployment tickets.";
    }

    private void Crouch() {
        title.text = "Crouch";
        // The first line assigns rather than appends, which clears the text of any tutorial shown
        // before.
        description.text = $"Crouch: {getInputString(input.crouchInput)}";
        description.text += $"\n\nCrouch under the obstacle.";
    }

    private void Prone() {
        title.text = "Prone";
        description.text = $"Prone: {getInputString(input.proneInput)}";
        description.text += $"\n\nProne under the low obstacle.";
    }

    private void Jump() {
        title.text = "Jump";
        description.text = $"Jump: {getInputString(input.jumpInput)}";
        description.text += "\n\nJump over the sandbags and other obstacles.";
    }

    private void Grenade() {
        title.text = "Explosives";
        // The title says "Explosives" for the GRENADE type, and the text lists the three explosive
        // kinds after the throw binding.
        description.text = $"Throw Explosive: {getInputString(input.throwGrenadeInput)}";
        description.text += "\n\nThrow an explosive into the bunker.";
        description.text += "\n\nGrenade: Useful against infantry.";
        description.text += "\n\nImpact: Anti-infantry, explodes on impact.";
        description.text += "\n\nTNT: Sticks to tanks and explodes after a delay or when shot";
    }

    private void HealthCrate() {
        title.text = "Resupply Crate";
        description.text = "Standing near a resupply crate will resupply your ammunition and fill up your health.";
        description.text += "\n\nYou can find crates like these around redeployment points and throughout the battlefields.";
    }

    /// <summary>
    /// Every movement line ends in a newline so the bindings stack vertically. The mouse-look line
    /// is fixed text rather than a value read from input.
    /// </summary>
    private void TheBasics() {
        title.text = "The Basics";
        description.text = $"Forward: {getInputString(input.forwardInput)}\n";
        description.text += $"Backward: {getInputString(input.backwardInput)}\n";
        description.text += $"Strafe Right: {getInputString(input.rightInput)}\n";
        description.text += $"Strafe Left: {getInputString(input.leftInput)}\n";
        description.text += $"Look Around: Mouse Input\n\n";
        description.text += $"Switch between 3rd/1st person: {getInputString(input.cameraViewInput)}";
        description.text += "\n\nApproach different stations to learn different combat skills.\n";
    }

    /// <summary>
    /// Reuses shootInput for the cannon, so it always shows the same key as the Shooting tutorial.
    /// The Machinegun line shows tankMGFireInput, the key BasicTankMachinegun polls each frame.
    /// </summary>
    private void Tank() {
        title.text = "Tanks";
        description.text = $"Enter/Exit: {getInputString(input.actionInput)}\n";
        description.text += $"Forward: {getInputString(input.forwardInput)}\n";
        description.text += $"Backward: {getInputString(input.backwardInput)}\n";
        description.text += $"Turn Right: {getInputString(input.rightInput)}\n";
        description.text += $"Turn Left: {getInputString(input.leftInput)}\n";
        description.text += $"Fire Cannon: {getInputString(input.shootInput)}\n";
        description.text += $"Machinegun: {getInputString(input.tankMGFireInput)}\n";
        description.text += $"Gun Sight: {getInputString(input.tankSightInput)}\n";
        description.text += "Zoom In: Mouse Wheel\n";
    }

    private void SpecialAbility() {
        title.text = "Special Equipment";
        // Only the equipment key is a binding; the remaining paragraphs are fixed text separated
        // by blank lines.
        description.text = $"Use special equipment: {getInputString(input.specialAbilityInput)}";
        description.text += "\n\nEach soldier has special equipment that can be used after a period of time.";
        description.text += "\n\nPersonal use equipment includes first aid kits & ammo boxes.";
        description.text += "\n\nBombing runs, strafing runs, and mortar strikes are placed where your crosshair is pointed.";
        description.text += "\n\nYou can practice calling these in on the range.";
    }

    /// <summary>
    /// Built as fixed text, so, like NeutralPoint, it needs no stored input.
    /// </summary>
    private void EnemyPoint() {
        title.text = "Axis Redeployment Point";
        description.text = "This is a sample Axis redeployment point. It has been disabled for training purposes.";
        description.text += "\n\nNormally, standing near these will capture the point for your team. You and your team can redeploy on these points once captured.";
        description.text += "\n\nA battle is won when all enemy points are captured or when all enemy troops are eliminated.";
    }

    private void NeutralPoint() {
        title.text = "Redeployment Point";
        description.text = "This is a neutral redeployment point. Stand near it to capture it.";
        description.text += "\n\nCapturing points will give your team more redeployment tickets.";
        description.text += "\n\nThe speed at which a point is captured is based on the number of enemies and allies nearby.";
        description.text += "\n\nA point cannot be captured if there are more enemies than allies on the point.";
    }

    /// <summary>
    /// The binding lines come after the explanation, each preceded by a blank line.
    /// </summary>
    private void Sniping() {
        title.text = "Sniping";
        description.text = "If your weapon has a scope, you can use it by switching to 1st person mode and zooming in. Remaining in 3rd person will allow you to zoom in the normal amount for shorter range engagements.";
        description.text += $"\n\nSwitch between 3rd/1st person: {getInputString(input.cameraViewInput)}";
        description.text += $"\n\nAim through the scope: {getInputString(input.aimInput)}";
    }

    /// <summary>
    /// Lowercases the KeyCode name and checks it against the three mouse buttons and the ten
    /// top-row digit keys. For example, Mouse0 gives "Left Mouse Button" and Alpha3 gives "3",
    /// while Keypad3 matches nothing and falls through.
    /// </summary>
    private string getInputString(KeyCode keyCode) {
        string sCode = keyCode.ToString();
        string lower = sCode.ToLower();

        if (lower.Equals("mouse0")) {
            return "Left Mouse Button";
        }
        if (lower.Equals("mouse1")) {
            return "Right Mouse Button";
        }
        if (lower.Equals("mouse2")) {
            return "Middle Mouse Button";
        }
        if (lower.Equals("alpha0")) {
            return "0";
        }
        if (lower.Equals("alpha1")) {
            return "1";
        }
        if (lower.Equals("alpha2")) {
            return "2";
        }
        if (lower.Equals("alpha3")) {
            return "3";
        }
        if (lower.Equals("alpha4")) {
            return "4";
        }
        if (lower.Equals("alpha5")) {
            return "5";
        }
        if (lower.Equals("alpha6")) {
            return "6";
        }
        if (lower.Equals("alpha7")) {
            return "7";
        }
        if (lower.Equals("alpha8")) {
            return "8";
        }
        if (lower.Equals("alpha9")) {
            return "9";
        }

        // Any other key returns its enum name in its original casing, such as "LeftShift", not the
        // lowercased copy used for matching.
        return sCode;
    }
}
