/*
 * Lets the player fly a free camera after leaving the respawn screen, and hand the view back to
 * the third-person camera when Backspace is pressed. InitializeCameraOrb loads the saved controls,
 * hides the respawn UI and switches the active camera and AudioListener to this object. Update
 * then turns mouse motion into yaw and pitch and key presses into movement, each frame.
 * RestoreRespawnUI reverses the switch and destroys this object, so each instance serves one
 * spectate session.
 */
using UnityEngine;
using Invector.CharacterController;

public class SpectateCamera : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// These references are assigned only in InitializeCameraOrb, which must run before
    /// RestoreRespawnUI can switch control back.
    /// </summary>
    private BasicRespawnUI respawnUI;
    private vThirdPersonCamera tpCamera;
    private AudioListener tpCameraAudioListener;

    [Header("Camera Settings")]
    public string rotateCameraXInput = "Mouse X";
    public string rotateCameraYInput = "Mouse Y";

    public bool invertYAxis;

    // Movement setting
    public KeyCode forwardInput = KeyCode.W;
    public KeyCode backwardInput = KeyCode.S;
    public KeyCode leftInput = KeyCode.A;
    public KeyCode rightInput = KeyCode.D;

    private float xMouseSensitivity = 1;
    private float yMouseSensitivity = 1;
    public float cameraSensitivity = 90;
    public float climbSpeed = 4;
    public float normalMoveSpeed = 10;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3;

    public Camera cam;

    private float rotationX = 0.0f;
    private float rotationY = 0.0f;
    #endregion
    #region MonoBehaviour Functions

    public void LoadSettings()
    {
        // A stored 1 means inverted. A missing key gives 0, so the default is not inverted.
        invertYAxis = PlayerPrefs.GetInt("invertYAxisToggle", 0) == 1 ? true : false;
        // The current field value is the fallback, so unsaved settings keep the sensitivity of 1.
        xMouseSensitivity = PlayerPrefs.GetFloat("MouseXSensitivity", xMouseSensitivity);
        yMouseSensitivity = PlayerPrefs.GetFloat("MouseYSensitivity", yMouseSensitivity);
        forwardInput = GetPlayerPrefsKeyCode("Forward", forwardInput);
        backwardInput = GetPlayerPrefsKeyCode("Back", backwardInput);
        leftInput = GetPlayerPrefsKeyCode("Left", leftInput);
        rightInput = GetPlayerPrefsKeyCode("Right", rightInput);
    }

    private KeyCode GetPlayerPrefsKeyCode(string key, KeyCode defaultKeyCode)
    {
        string value = PlayerPrefs.GetString(key, defaultKeyCode.ToString());
        // The saved string must be an exact KeyCode name, because Enum.Parse throws on any other
        // text.
        return (KeyCode)System.Enum.Parse(typeof(KeyCode), value);
    }

    /// <summary>
    /// The camera under respawnUI.cam must carry both a vThirdPersonCamera and an AudioListener.
    /// The third-person listener is switched off before this one is switched on, so the scene ends
    /// with one active listener.
    /// </summary>
    public void InitializeCameraOrb(BasicRespawnUI respawnUI)
    {
        LoadSettings();

        // Lock Cursor
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        this.respawnUI = respawnUI;
        tpCamera = respawnUI.cam.GetComponent<vThirdPersonCamera>();
        tpCameraAudioListener = respawnUI.cam.gameObject.GetComponent<AudioListener>();

        // Deactivate respawn ui
        respawnUI.gameObject.SetActive(false);

        // disable other camera
        tpCamera.enabled = false;
        tpCameraAudioListener.enabled = false;
        cam.enabled = true;

        // Set FOV
        cam.fieldOfView = tpCamera.cameraFovOriginal;
        cam.gameObject.GetComponent<AudioListener>().enabled = true;
    }

    /// <summary>
    /// Undoes each switch made in InitializeCameraOrb, then destroys the object.
    /// </summary>
    private void RestoreRespawnUI()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        respawnUI.RestoreRespawnUI(true);

        // disable other camera
        cam.enabled = false;
        tpCamera.enabled = true;
        tpCameraAudioListener.enabled = true;
        cam.gameObject.GetComponent<AudioListener>().enabled = false;

        // Destroy this spectate camera
        Destroy(this.gameObject);
    }

    void Update()
    {
        // While the game is paused, all input is ignored, so the camera neither turns nor moves.
        if (Time.timeScale == 0) // can't use this when game is paused because timer stops
        {
            return;
        }

        // Exit spawn camera back to vThirdPersonCamera
        if (UnityEngine.Input.GetKeyDown(KeyCode.Backspace))
        {
            RestoreRespawnUI();
        }

        // Example: an axis value of 0.5 with sensitivity 1, a deltaTime of 0.02 and
        // cameraSensitivity 90 adds 0.9 degrees of yaw.
        rotationX += Input.GetAxis("Mouse X") * xMouseSensitivity * Time.deltaTime * cameraSensitivity;
        float yInput = Input.GetAxis("Mouse Y") * yMouseSensitivity * Time.deltaTime * cameraSensitivity;
        rotationY += invertYAxis ? -yInput : yInput;

        // Only pitch is clamped, to straight up or down, so the view cannot flip over. Yaw builds
        // up without a limit.
        rotationY = Mathf.Clamp(rotationY, -90, 90);

        // Yaw is set about world up first, then pitch is applied about the yawed local axis. This
        // order keeps the horizon level, with no roll.
        transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
        transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

        // When both keys of a pair are held, forward or right wins over its opposite.
        float forwardTranslation = Input.GetKey(forwardInput) ? 1f : Input.GetKey(backwardInput) ? -1f : 0f;
        float rightTranslation = Input.GetKey(rightInput) ? 1f : Input.GetKey(leftInput) ? -1f : 0f;

        // Shift is checked before Control, so holding both gives fast movement. With the defaults,
        // fast is 10×3 = 30 units/s and slow is 10×0.25 = 2.5 units/s.
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * forwardTranslation * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * rightTranslation * Time.deltaTime;
        }
        else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * forwardTranslation * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * rightTranslation * Time.deltaTime;
        }
        else
        {
            // Movement follows transform.forward, which includes pitch, so looking down while
            // pressing forward also descends.
            transform.position += transform.forward * normalMoveSpeed * forwardTranslation * Time.deltaTime;
            transform.position += transform.right * normalMoveSpeed * rightTranslation * Time.deltaTime;
        }

        // Q and E move along the camera's own up axis at a fixed climbSpeed that no modifier key
        // changes. Holding both keys cancels out.
        if (Input.GetKey(KeyCode.Q))
        {
            transform.position += transform.up * climbSpeed * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.E))
        {
            transform.position -= transform.up * climbSpeed * Time.deltaTime;
        }
    }

    #endregion
}
