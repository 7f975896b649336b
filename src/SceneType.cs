using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
[CustomPropertyDrawer(typeof(SceneField))]
public class SceneFieldPropertyDrawer : PropertyDrawer
{
    private const string k_SceneAssetPropertyString = "m_SceneAsset";
    private const string k_SceneNamePropertyString = "m_SceneName";
    private bool _cachedIsValidSceneName = false;
    private readonly string _cachedSceneName = string.Empty;
    private SceneAsset _cachedSceneAssetStorage = null;

    private SceneAsset GetSceneAssetFromName(string sceneName)
    {
        if (sceneName == string.Empty)
        {
            _cachedIsValidSceneName = false;
            return null;
        }

        if (sceneName == _cachedSceneName && _cachedSceneAssetStorage && _cachedIsValidSceneName)
        {
            return _cachedSceneAssetStorage;
        }

        _cachedSceneAssetStorage = null;
        string[] scenesGUID = AssetDatabase.FindAssets("t:scene");
        foreach (string sceneGUID in scenesGUID)
        {
            string scenePath = AssetDatabase.GUIDToAssetPath(sceneGUID);

            var asset = AssetDatabase.LoadAssetAtPath<SceneAsset>(scenePath);
            if (!asset) continue;
            if (asset.name == sceneName)
            {
                _cachedSceneAssetStorage = asset;
                bool hasPath = _cachedSceneAssetStorage != null;
                if (hasPath)
                {
                    _cachedIsValidSceneName = true;
                }

                return _cachedSceneAssetStorage;
            }
        }

        Debug.LogError("No scene matching name '" + sceneName + "' found in project.");
        _cachedSceneAssetStorage = null;
        _cachedIsValidSceneName = false;
        return null;
    }

    public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
    {
        EditorGUI.BeginProperty(position, GUIContent.none, property);
        SerializedProperty sceneAssetProperty = property.FindPropertyRelative(k_SceneAssetPropertyString);
        SerializedProperty sceneNameProperty = property.FindPropertyRelative(k_SceneNamePropertyString);

        position = EditorGUI.PrefixLabel(position, GUIUtility.GetControlID(FocusType.Passive), label);
        if (sceneAssetProperty != null)
        {
            sceneAssetProperty.objectReferenceValue = EditorGUI.ObjectField(position, sceneAssetProperty.objectReferenceValue, typeof(SceneAsset), false);

            if (sceneAssetProperty.objectReferenceValue != null)
            {
                sceneNameProperty.stringValue = ((SceneAsset)sceneAssetProperty.objectReferenceValue).name;
            }
            else
            {
                sceneNameProperty.stringValue = string.Empty;
            }
        }
        else
        {
            GetSceneAssetFromName(sceneNameProperty.stringValue);
            EditorGUI.BeginChangeCheck();
            var newScene = (SceneAsset)EditorGUI.ObjectField(position, _cachedSceneAssetStorage, typeof(SceneAsset), false);
            if (EditorGUI.EndChangeCheck())
            {
                var newPath = AssetDatabase.GetAssetPath(newScene);
                var scenePathProperty = property.FindPropertyRelative("scenePath");
                scenePathProperty.stringValue = newPath;
            }
        }

        EditorGUI.EndProperty();
    }
}
#endif

[System.Serializable]
public class SceneField
{
    [SerializeField]
    private Object m_SceneAsset = null;

    [SerializeField]
    private string m_SceneName = "";

    public string SceneName => m_SceneName;

    // makes it work with the existing Unity methods (LoadLevel/LoadScene)
    public static implicit operator string(SceneField sceneField) => sceneField.SceneName;
}
