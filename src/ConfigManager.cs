/*
 * Lets the player view, save and reload the GameManager's config at runtime. Awake takes that
 * config, wires the panel buttons and, if a PlayerPrefs flag is set, overwrites the config's
 * numeric and boolean fields from the JSON file whose path is stored in PlayerPrefs. Saving writes
 * the config as JSON, then takes the same route as loading: SelectSavedFile stores the path and
 * flag and reloads scene 0, so the next Awake applies the file. Clearing the flag, through
 * LoadDefaultComponentFields or on quit, makes the next start keep the config as GameManager
 * provides it.
 */
using SimpleFileBrowser;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConfigManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; a later instance removes only its own ConfigManager component and
    /// leaves its GameObject in place.
    /// </summary>
    public static ConfigManager Instance;

    public Button showConfigButton;
    public Button hideConfigButton;
    public Button hierarchyButton;
    public Button inspectorButton;
    public Button configsButton;
    public GameObject runtimePanels;
    public RuntimeInspectorNamespace.RuntimeHierarchy runtimeHierarchy;
    public RuntimeInspectorNamespace.RuntimeInspector runtimeInspector;

    private GameManager.GameConfigs loadedGameConfig;
    /// <summary>
    /// The GameManager's config: shown in the inspector, serialized on save and overwritten field
    /// by field on load.
    /// </summary>
    private GameManager.GameConfigs gameConfigObject;
    /// <summary>
    /// PlayerPrefs int: 1 means apply the stored file on the next Awake, and 0 or an absent key
    /// means keep the current values.
    /// </summary>
    private static string IsLoadedPrefKey = "IsLoadedConfig";
    private static string LoadedFilePathPrefKey = "LoadedFilePathConfig";

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // Needs a GameManager in the loaded scene when this Awake runs, otherwise the member
            // access throws.
            gameConfigObject = FindObjectOfType<GameManager>().gameConfig;

            showConfigButton.onClick.AddListener(() => ShowConfigs());
            hideConfigButton.onClick.AddListener(() => HideConfigs());
            hierarchyButton.onClick.AddListener(() => runtimeHierarchy.GetComponent<RectTransform>().SetAsLastSibling());
            inspectorButton.onClick.AddListener(() => runtimeInspector.GetComponent<RectTransform>().SetAsLastSibling());
            configsButton.onClick.AddListener(() =>
            {
                runtimeInspector.GetComponent<RectTransform>().SetAsLastSibling();
                // Unlike ShowConfigs, this retargets the inspector at the config even when another
                // object is being inspected.
                runtimeInspector.Inspect(gameConfigObject);
            });

            CheckLoadedAndSetFile();
        }
        else
        {
            Destroy(this);
        }
    }

    private void CheckLoadedAndSetFile()
    {
        if (PlayerPrefs.GetInt(IsLoadedPrefKey, 0) == 1)
        {
            LoadFromFileComponentFields();
        }
    }

    public void SaveConfigs()
    {
        // null is passed as the cancel callback and false selects files, not folders; the chosen
        // path goes to SaveComponentFields.
        FileBrowser.ShowSaveDialog(this.SaveComponentFields, null, false,
                Application.persistentDataPath, "Save", "Save");
    }
    public void SaveComponentFields(string filePath)
    {
        // Example: "settings" is written as "settings.txt", while "settings.txt" is kept as it is.
        if (!filePath.EndsWith(".txt"))
        {
            filePath += ".txt";
        }

        File.WriteAllText(filePath, JsonUtility.ToJson(gameConfigObject));
        // The file just written becomes the loaded file, so after the restart its values are
        // applied back onto the config.
        SelectSavedFile(filePath);
    }


    public void LoadConfigs()
    {
        FileBrowser.ShowLoadDialog(this.SelectSavedFile, null, false,
                Application.persistentDataPath, "Load", "Select");
    }
    public void SelectSavedFile(string filePath)
    {
        PlayerPrefs.SetString(LoadedFilePathPrefKey, filePath);
        PlayerPrefs.SetInt(IsLoadedPrefKey, 1);
        PlayerPrefs.Save();

        Restart();
    }
    /// <summary>
    /// Copies only public int, float and bool fields. Strings, arrays, lists and nested objects
    /// keep their current values. Levels are copied up to the shorter of the two arrays; extra
    /// levels on either side are left unchanged.
    /// </summary>
    public void LoadFromFileComponentFields()
    {
        // Throws if the stored path is missing or unreadable; at that point nothing on the config
        // has been changed yet.
        loadedGameConfig = JsonUtility.FromJson<GameManager.GameConfigs>(File.ReadAllText(PlayerPrefs.GetString(LoadedFilePathPrefKey)));

        var gameConfigType = gameConfigObject.GetType();
        // GetFields() without binding flags returns only public fields, so private fields are
        // never copied.
        FieldInfo[] gameConfigFields = gameConfigType.GetFields();
        foreach (FieldInfo gameConfigField in gameConfigFields)
        {
            if (gameConfigField.FieldType == typeof(int) || gameConfigField.FieldType == typeof(float) || gameConfigField.FieldType == typeof(bool))
            {
                gameConfigField.SetValue(gameConfigObject, gameConfigField.GetValue(loadedGameConfig));
            }
        }

        for (int index = 0; index < gameConfigObject.levels.Length && index < loadedGameConfig.levels.Length; index++)
        {
            var levelType = gameConfigObject.levels[index].GetType();
            FieldInfo[] levelFields = levelType.GetFields();
            foreach (FieldInfo levelField in levelFields)
            {
                if (levelField.FieldType == typeof(int) || levelField.FieldType == typeof(float) || levelField.FieldType == typeof(bool))
                {
                    levelField.SetValue(gameConfigObject.levels[index], levelField.GetValue(loadedGameConfig.levels[index]));
                }
            }
        }

        var tutorialLevelType = gameConfigObject.tutorialLevel.GetType();
        FieldInfo[] tutorialLevelFields = tutorialLevelType.GetFields();
        foreach (FieldInfo tutorialLevelField in tutorialLevelFields)
        {
            if (tutorialLevelField.FieldType == typeof(int) || tutorialLevelField.FieldType == typeof(float) || tutorialLevelField.FieldType == typeof(bool))
            {
                tutorialLevelField.SetValue(gameConfigObject.tutorialLevel, tutorialLevelField.GetValue(loadedGameConfig.tutorialLevel));
            }
        }

        // Example: with 3 quests in memory and 5 in the file, quests 0 to 2 are updated and the
        // list keeps its 3 entries.
        for (int index = 0; index < gameConfigObject.badgeQuestList.Count && index < loadedGameConfig.badgeQuestList.Count; index++)
        {
            var badgeQuestType = gameConfigObject.badgeQuestList[index].GetType();
            FieldInfo[] badgeQuestFields = badgeQuestType.GetFields();
            foreach (FieldInfo badgeQuestField in badgeQuestFields)
            {
                if (badgeQuestField.FieldType == typeof(int) || badgeQuestField.FieldType == typeof(float) || badgeQuestField.FieldType == typeof(bool))
                {
                    badgeQuestField.SetValue(gameConfigObject.badgeQuestList[index], badgeQuestField.GetValue(loadedGameConfig.badgeQuestList[index]));
                }
            }
        }
    }

    public void LoadDefaultComponentFields()
    {
        // Only the flag is cleared; the stored path stays in PlayerPrefs but is ignored until a
        // file is chosen again.
        PlayerPrefs.SetInt(IsLoadedPrefKey, 0);
        PlayerPrefs.Save();

        Restart();
    }

    private void ShowConfigs()
    {
        showConfigButton.gameObject.SetActive(false);
        hideConfigButton.gameObject.SetActive(true);
        runtimePanels.SetActive(true);

        if(runtimeInspector.InspectedObject == null)
            runtimeInspector.Inspect(gameConfigObject);
    }

    private void HideConfigs()
    {
        showConfigButton.gameObject.SetActive(true);
        hideConfigButton.gameObject.SetActive(false);
        runtimePanels.SetActive(false);
    }

    public void Restart()
    {
        runtimeHierarchy.ExposeUnityScenes = false;
        HideConfigs();
        SceneManager.LoadScene(0);
    }

    private void OnApplicationQuit()
    {
        // Clearing the flag on quit means a chosen file lasts only for restarts within one run;
        // the next launch starts from the GameManager's values.
        PlayerPrefs.SetInt(IsLoadedPrefKey, 0);
        PlayerPrefs.Save();
    }
}
