/*
 * Drives the game from text. It names the physics layers and registers every scene builder with
 * Engine, then loads a starting scene and steps its first frame. After that it turns each typed
 * line into simulated input, a UI action or a reflective method call. Every command that changes
 * state ends by stepping Engine, so its result is already visible to the next command. Show reads
 * the live scene and writes a text picture of the screen. Malformed arguments are answered with
 * the usage line; any other exception is logged and the session continues.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Invector.CharacterController;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: registers the game's scenes, starts the title scene and carries out
/// typed commands, one a line, printing what a player would see.
/// </summary>
public static class Player
{
    /// <summary>
    /// Printed after a malformed command and for any unknown verb, so it should list the same verbs
    /// as the switch in Execute.
    /// </summary>
    public const string Usage =
        "commands: frames N | wait SECONDS | key K | hold K[+K] N | press K | release K | mouse DX DY | scroll AMOUNT | click NAME | call TYPE.METHOD [ARG] | set NAME VALUE | show";

    /// <summary>The project's layers: soldiers are on "Player"; 9 to 11 are the tank kit's, set up by Game_Controller_CS.</summary>
    static readonly string[] layers =
    {
        null, null, null, null, null, null, null, null,
        "Player", "Tank Wheels", "Tank Reinforce", "Tank Body", "Smoke", "Run Over", "Bullet", "Sightline"
    };

    /// <summary>
    /// Must run before any Engine.LoadScene, because scenes are looked up by the names registered
    /// here; Start calls it itself.
    /// </summary>
    public static void RegisterScenes()
    {
        // The array index is the layer number, so slot 8 names layer 8. Null slots are skipped and
        // get no name here.
        for (int i = 0; i < layers.Length; i++)
        {
            if (layers[i] != null) Engine.SetLayerName(i, layers[i]);
        }
        // The layer matrix: triggers on Ignore Raycast (zones and the player's near-miss sphere) do not meet each other.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Ignore Raycast"), true);
        // Each scene is registered as a name paired with a builder delegate, which Engine calls
        // when that scene is loaded.
        Engine.RegisterScene(TitleScene.Name, TitleScene.Build);
        Engine.RegisterScene(MainMenuScene.Name, MainMenuScene.Build);
        // MatchScene registers its own scenes through Register rather than as a single name and
        // builder pair here.
        MatchScene.Register();
        Engine.RegisterScene(NetworkTankScene.Name, NetworkTankScene.Build);
        Engine.RegisterScene(TankBattleScene.Name, TankBattleScene.Build);
        // TrackDemo is a second scene name on the same class, mapped to a different builder.
        Engine.RegisterScene(TankBattleScene.TrackDemo, TankBattleScene.BuildTrackDemo);
    }

    public static void Start(string scene)
    {
        // Registers the scenes, loads the named one and then runs exactly one step.
        RegisterScenes();
        Engine.LoadScene(scene);
        // The scene's first frame runs before the player can type.
        Engine.Step();
    }

    /// <summary>Carries out one command; what it shows goes to output.</summary>
    public static void Execute(string line, TextWriter output)
    {
        // Splits into at most three words, so the third word keeps the rest of the line with its
        // spaces: "call Foo.Bar a b" gives arg1 "Foo.Bar" and arg2 "a b". RemoveEmptyEntries stops
        // repeated spaces from producing empty words.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and runs no frame.
        if (words.Length == 0) return;
        // A missing argument is null. Commands that need it then fail in parsing with
        // ArgumentNullException, which is an ArgumentException, and the player gets the usage
        // line.
        string arg1 = words.Length > 1 ? words[1] : null;
        string arg2 = words.Length > 2 ? words[2] : null;
        try
        {
            switch (words[0])
            {
                // frames and hold count frames. wait counts seconds, parsed with a dot as the
                // decimal separator.
                case "frames": Engine.Run(int.Parse(arg1)); break;
                case "wait": Engine.RunSeconds(Float(arg1)); break;
                // key taps for exactly one frame: press, run one frame, release.
                case "key": Key(arg1, 1); break;
                case "hold": Key(arg1, int.Parse(arg2)); break;
                // press and release each change the held state and step one frame, so a key can
                // stay down across other commands until it is released.
                case "press": Input.Press(KeyName(arg1)); Engine.Step(); break;
                case "release": Input.Release(KeyName(arg1)); Engine.Step(); break;
                case "mouse":
                    // DY arrives in arg2 because the line was split into three words; joining and
                    // resplitting recovers both deltas. Given only "mouse 5", the joined text is
                    // "5 " and deltas[1] is empty, which float.Parse rejects with a
                    // FormatException.
                    string[] deltas = (arg1 + " " + arg2).Split(' ');
                    Input.MoveMouse(Float(deltas[0]), Float(deltas[1]));
                    Engine.Step();
                    break;
                case "scroll": Input.Scroll(Float(arg1)); Engine.Step(); break;
                // Takes the whole rest of the line after the five letters of "click", so button
                // names containing spaces work.
                case "click": Click(line.Trim().Substring(5).Trim()); break;
                case "call": Call(arg1, arg2); break;
                // A missing value becomes an empty string. That clears an input field, but
                // sliders, toggles and dropdowns reject it in parsing.
                case "set": Set(arg1, arg2 ?? ""); break;
                case "show": Show(output); break;
                default: output.WriteLine(Usage); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            // Parse and argument errors come from the typed line, so they are answered with the
            // message and the usage line instead of being logged.
            output.WriteLine(e.Message);
            output.WriteLine(Usage);
        }
        catch (Exception e)
        {
            // A script's exception is logged and the game goes on, as in Unity.
            Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
        }
    }

    static float Float(string text)
    {
        // Uses the invariant culture, so "0.5" parses on every machine and "0,5" does not.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static KeyCode KeyName(string name)
    {
        // Matching ignores case, so "leftshift" and "LeftShift" both work. Enum.Parse also accepts
        // a numeric string.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>Keys joined by + are held together (hold W+LeftShift 50).</summary>
    static void Key(string name, int frames)
    {
        // Every name is parsed before any key is pressed, so a bad name in "W+Foo" throws without
        // leaving W held.
        KeyCode[] keys = name.Split('+').Select(KeyName).ToArray();
        foreach (KeyCode key in keys) Input.Press(key);
        // The keys stay down for the whole run and are released together afterwards, with no extra
        // step here.
        Engine.Run(frames);
        foreach (KeyCode key in keys) Input.Release(key);
    }

    /// <summary>The first active object of that name that has the component, or any active one of that name.</summary>
    static GameObject Find(string name, Type component = null)
    {
        // The order of Engine.SceneObjects decides which of several same-named objects wins.
        // Inactive objects are never chosen.
        GameObject go = Engine.SceneObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy && (component == null || o.GetComponent(component) != null));
        // Execute catches this and prints it with the usage line.
        if (go == null) throw new ArgumentException("no active " + (component == null ? "object" : component.Name) + " named " + name);
        return go;
    }

    static void Click(string name)
    {
        // Only objects carrying a Button qualify, so a label or image with the same name is passed
        // over.
        GameObject go = Find(name, typeof(Button));
        Button button = go.GetComponent<Button>();
        // A disabled or non-interactable button is refused, since a real click would not reach it
        // either.
        if (!button.enabled || !button.interactable) throw new ArgumentException(name + " is not an active button");
        // Selects the button first, so code that reads the event system's selected object sees it
        // as it would after a real click.
        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(go);
        // Calls the listeners directly, with no pointer events, then steps one frame so their
        // effects show.
        button.onClick.Invoke();
        Engine.Step();
    }

    static void Call(string target, string arg)
    {
        // Only the text before the first dot names the type and the segment after it names the
        // method, so "A.B.C" calls B on A.
        string[] parts = target.Split('.');
        // Takes the first active and enabled MonoBehaviour whose exact class name matches; a
        // subclass does not match its base class's name.
        MonoBehaviour component = Engine.SceneComponents<MonoBehaviour>()
            .FirstOrDefault(c => c.GetType().Name == parts[0] && c.isActiveAndEnabled);
        if (component == null) throw new ArgumentException("no active " + parts[0]);
        // GetMethods returns public instance and static methods, inherited ones included. The
        // first one with the right name and a parameter count of zero (no argument) or one (an
        // argument given) is used.
        MethodInfo method = component.GetType().GetMethods()
            .FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null) throw new ArgumentException("no public " + target + " taking " + (arg == null ? "nothing" : "one argument"));
        // The argument is converted to the parameter's type. With no argument, Invoke receives
        // null, which a parameterless method accepts.
        object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
        // Exceptions thrown inside the method arrive wrapped in TargetInvocationException; Execute
        // unwraps them before logging.
        method.Invoke(component, args);
        Engine.Step();
    }

    static object Convert(string text, Type type)
    {
        // Conversion goes by parameter type. For a GameObject or Component parameter the text is
        // the name of an active scene object, so "call Foo.Bar Enemy1" passes that object or its
        // component.
        if (type == typeof(string)) return text;
        if (type == typeof(GameObject)) return Find(text);
        // Find only returns objects that carry the type, so GetComponent here finds one.
        if (typeof(Component).IsAssignableFrom(type)) return Find(text, type).GetComponent(type);
        if (type == typeof(bool)) return Bool(text);
        // All other types go through Convert.ChangeType with the invariant culture, so numbers use
        // a dot for decimals.
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static bool Bool(string text)
    {
        // "1" and "on" mean true, "0" and "off" mean false ("on" and "off" in any case). Anything
        // else goes to bool.Parse, so "True" works and "yes" throws a FormatException.
        return text == "1" || text.Equals("on", StringComparison.OrdinalIgnoreCase) || bool.Parse(text == "0" || text.Equals("off", StringComparison.OrdinalIgnoreCase) ? "false" : text);
    }

    static void Set(string name, string value)
    {
        // Only objects with a Selectable qualify. The value is then applied to the first match
        // among input field, slider, toggle and dropdown, in that order.
        GameObject go = Find(name, typeof(Selectable));
        if (go.GetComponent<InputField>() is InputField field)
        {
            field.text = value;
            // Setting text does not raise onEndEdit, so it is raised here as if the player had
            // finished typing; handlers such as the battle settings react only to it.
            field.onEndEdit.Invoke(field.text);
        }
        else if (go.GetComponent<Slider>() is Slider slider) slider.value = Float(value);
        else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = Bool(value);
        else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = Option(dropdown.options.Select(o => o.text).ToList(), value);
        else throw new ArgumentException(name + " has no input field, slider, toggle or dropdown");
        // One frame after the change lets the listeners' results show.
        Engine.Step();
    }

    /// <summary>A dropdown's value: the option's index, or the index of the option with that text.</summary>
    static int Option(System.Collections.Generic.List<string> options, string value)
    {
        // Option text is matched before numbers, so an option literally named "2" wins over index
        // 2. With options [Low, Medium, High], "High" gives 2 and "1" gives 1.
        int index = options.IndexOf(value);
        if (index >= 0) return index;
        // A number is returned as it is and left to the dropdown's value setter.
        if (int.TryParse(value, out index)) return index;
        throw new ArgumentException("no option " + value + "; the options are " + string.Join(", ", options));
    }

    static void Show(TextWriter output)
    {
        // Output order is fixed: scene, panels, cameras, texts and icons, toggle and slider
        // states, cursor, world objects, range targets, the player block and finally the kill
        // feed.
        output.WriteLine("scene: " + Engine.ActiveScene);
        // Any active object whose name ends in "Panel" is listed.
        var panels = Engine.SceneObjects().Where(go => go.name.EndsWith("Panel") && go.activeInHierarchy);
        output.WriteLine("panels: " + string.Join(", ", panels.Select(go => go.name)));
        foreach (Camera cam in Engine.SceneComponents<Camera>().Where(c => c.isActiveAndEnabled))
        {
            output.WriteLine("camera: " + cam.name + " at " + cam.transform.position + " facing " + cam.transform.forward);
        }
        Ambient.Show(output);
        // Graphic covers Text, TextMesh Pro text and Image; any other graphic yields null content
        // and is skipped.
        foreach (Graphic text in Engine.SceneComponents<Graphic>())
        {
            if (!text.isActiveAndEnabled) continue;
            // A graphic under a disabled canvas is not drawn, so it is skipped even if it is
            // active itself.
            if (text.GetComponentInParent<Canvas>() is Canvas canvas && !canvas.enabled) continue;
            string content = text is Text t ? t.text : text is TMP_Text tmp ? tmp.text : text is Image image ? Icon(image) : null;
            if (string.IsNullOrEmpty(content)) continue;
            // The parent's name tells same-named children apart, such as the label inside each
            // button.
            string label = text.transform.parent == null ? text.name : text.transform.parent.name + "/" + text.name;
            output.WriteLine(label + ": " + content);
        }
        foreach (Selectable control in Engine.SceneComponents<Selectable>())
        {
            if (!control.isActiveAndEnabled) continue;
            // Slider values print with up to two decimals: 0.5 prints "0.5", 1 prints "1" and
            // 0.3333 prints "0.33".
            if (control is Toggle toggle) output.WriteLine(toggle.name + ": " + (toggle.isOn ? "on" : "off"));
            else if (control is Slider slider) output.WriteLine(slider.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        }
        output.WriteLine("cursor: " + (Cursor.visible ? "shown" : "hidden") + (Cursor.lockState == CursorLockMode.Locked ? ", locked" : ""));
        // What the special abilities put into the world (aircraft, shells, supplies), and the training range.
        foreach (MonoBehaviour thing in Engine.SceneComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled && (m is AirplaneBombingRun || m is AirplaneStrafingRun
            || m is BasicSuicidePlane || m is BasicV2Rocket || m is BasicArtilleryShell || m is BasicAmmoBox || m is BasicMedkit || m is FreezeSandbagsInPlace)))
        {
            // World object positions are rounded to whole units.
            Vector3 at = thing.transform.position;
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "world: {0} at ({1:0}, {2:0}, {3:0})", thing.name, at.x, at.y, at.z));
        }
        foreach (ActivateIfEntered range in Engine.SceneComponents<ActivateIfEntered>())
        {
            // A range reads "targets up" when any of its objects is active itself, whatever its
            // parents' state.
            output.WriteLine("world: " + range.name + " " + (range.Objects.Any(o => o.activeSelf) ? "targets up" : "targets down"));
        }
        ShowPlayer(output);
        // The kill feed is drawn on the HUD's ticker object, so it shows only while that object does.
        BasicPlayerUI hud = Engine.SceneComponents<BasicPlayerUI>().FirstOrDefault();
        // With no HUD, or with the ticker hidden, the feed is left out; ShowPlayer has already
        // written its lines.
        if (hud == null || !hud.gameFeedTicker.activeInHierarchy) return;
        foreach (string item in Ticker.Ticker.LiveItems) output.WriteLine("feed: " + item);
    }

    /// <summary>While the player is deployed: where the player stands, the stance, health and ammo.</summary>
    static void ShowPlayer(TextWriter output)
    {
        // The player comes from the first BotContainerController. If there is none, or it has no
        // player, the kill-cam branch runs.
        BotContainerController match = Engine.SceneComponents<BotContainerController>().FirstOrDefault();
        var cc = match == null ? null : match.player;
        // When the player is dead or absent, the only possible line is the character the
        // third-person camera targets.
        if (cc == null || cc.isDead)
        {
            // The kill cam: the camera follows the killer.
            var cam = Engine.SceneComponents<Invector.CharacterController.vThirdPersonCamera>().FirstOrDefault();
            var followed = cam == null || cam.target == null ? null : cam.target.GetComponent<Invector.CharacterController.vThirdPersonController>();
            // Nothing is printed while the camera still follows the player or its target has no
            // controller.
            if (followed != null && followed != cc) output.WriteLine("camera: follows " + followed.displayName);
            return;
        }
        // A mounted player is reported through the vehicle it drives, with hit points from the
        // vehicle's dcs.durability instead of stance and health.
        if (cc.isMounted)
        {
            BasicVehicle vehicle = Engine.SceneComponents<BasicVehicle>().FirstOrDefault(v => v.driver == cc);
            // If no vehicle has this player as its driver, the line only says the player is in a
            // vehicle.
            Vector3 at = vehicle == null ? Vector3.zero : vehicle.transform.position;
            // Uses the vehicle's root object name, so a vehicle component on a child object
            // reports its top-level object's name.
            output.WriteLine(vehicle == null ? "player: " + cc.displayName + " in a vehicle" : string.Format(CultureInfo.InvariantCulture,
                "player: {0} in {1} at ({2:0.0}, {3:0.0}, {4:0.0}), hit points {5:0}", cc.displayName, vehicle.transform.root.name, at.x, at.y, at.z, vehicle.dcs.durability));
            return;
        }
        Vector3 p = cc.transform.position;
        // The first matching state wins. Prone beats crouching and crouching beats airborne, so a
        // crouched player in the air reads crouching. Sprinting shows only on the ground.
        string stance = cc.isProning ? "prone" : cc.isCrouching ? "crouching" : !cc.isGrounded ? "airborne" : cc.isSprinting ? "sprinting" : "standing";
        // Facing is the yaw from eulerAngles, from 0 to 360 degrees. The weapon part, "name
        // current | reserve", is added only when basicShoot is set.
        output.WriteLine(string.Format(CultureInfo.InvariantCulture, "player: {0} at ({1:0.0}, {2:0.0}, {3:0.0}) facing {4:0}°, {5}{6}, health {7:0}/{8:0}", cc.displayName, p.x, p.y, p.z, cc.transform.eulerAngles.y, stance, cc.isAiming ? " aiming" : "", cc.currentHealth, cc.originalHealth)
            + (cc.basicShoot == null ? "" : ", " + cc.basicShoot.weaponName + " " + cc.basicShoot.currentAmmo + " | " + cc.basicShoot.ammoReserve + (cc.basicShoot.isReloading ? " reloading" : "")));
        // The player's squad, with the order each member follows.
        foreach (BasicBotController bot in Engine.SceneComponents<BasicBotController>().Where(b => b.beingCommanded && b.isActiveAndEnabled))
        {
            // The order flags are checked in this priority. A commanded bot with none of them set
            // reads "commanded".
            string order = bot.followingPlayer ? "following" : bot.movingToCommandedPosition ? "moving to or holding a position" : bot.holdingPosition ? "holding" : "commanded";
            output.WriteLine("squad: " + bot.GetComponent<Invector.CharacterController.vThirdPersonController>().displayName + " " + order + (bot.GetComponent<Invector.CharacterController.vThirdPersonController>().isCrouching ? ", in cover" : ""));
        }
        // The living enemies in front of the camera within 150 m, with where they are from the aim.
        if (Camera.main == null) return;
        Transform view = Camera.main.transform;
        // Every living, active controller on another Team counts, not only bots.
        foreach (var enemy in Engine.SceneComponents<Invector.CharacterController.vThirdPersonController>().Where(e => e.Team != cc.Team && !e.isDead && e.gameObject.activeInHierarchy))
        {
            // Measured from the main camera to the enemy's spine transform rather than its root.
            Vector3 to = enemy.spine.transform.position - view.position;
            // Skips anything more than 150 m away, or level with or behind the camera (a dot
            // product that is not positive).
            if (to.magnitude > 150f || Vector3.Dot(to, view.forward) <= 0f) continue;
            // The bearing of the offset, Atan2(x, z) with 0 along +Z, minus the camera's yaw,
            // wrapped to -180..180; positive means right. For example, camera yaw 350° and enemy
            // bearing 10° give +20°, printed "20.0° right".
            float yaw = Mathf.DeltaAngle(view.eulerAngles.y, MathF.Atan2(to.x, to.z) * Mathf.Rad2Deg);
            // The offset's elevation over its horizontal distance, against the camera's pitch
            // negated, since eulerAngles.x is positive when looking down. For example, a camera at
            // x = 10 (10° down) and a level enemy give DeltaAngle(-10, 0) = 10, printed "10.0°
            // up".
            float pitch = Mathf.DeltaAngle(-view.eulerAngles.x, MathF.Atan2(to.y, new Vector2(to.x, to.z).magnitude) * Mathf.Rad2Deg);
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "enemy: {0} {1:0}m, {2:0.0}° {3}, {4:0.0}° {5}", enemy.displayName, to.magnitude, Mathf.Abs(yaw), yaw < 0f ? "left" : "right", Mathf.Abs(pitch), pitch < 0f ? "down" : "up"));
        }
    }

    /// <summary>A visible icon as [sprite name]; an image that is filling up (a cooldown, the reload or the deploy timer) with how full it is.</summary>
    static string Icon(Image image)
    {
        // Fully transparent images print nothing.
        if (image.color.a <= 0f) return null;
        // Any image filled less than fully is shown with its percentage, truncated: a fillAmount
        // of 0.456 prints 45%. It falls back to the object's name when there is no sprite.
        if (image.fillAmount < 1f) return "[" + (image.sprite != null ? image.sprite.name : image.name) + " " + (int)(image.fillAmount * 100f) + "%]";
        // Full images without a sprite, and button backgrounds, are left out.
        if (image.sprite == null || image.GetComponent<Button>() != null) return null;
        return "[" + image.sprite.name + "]";
    }
}
