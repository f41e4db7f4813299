/*
 * Ties an input field to a remembered default: SetDefaultValue stores and displays it,
 * LoadDefaultValue copies it into the field, and GetValue parses the field's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigValue : MonoBehaviour
{
    public InputField input;
    public Button defaultButton;
    public Text defaultValueText;

    private float defaultValue;

    public void SetDefaultValue(float defaultValue)
    {
        this.defaultValue = defaultValue;
        defaultValueText.text = defaultValue.ToString();
    }

    public void LoadDefaultValue()
    {
        input.text = defaultValue.ToString();
    }

    public float GetValue()
    {
        return float.Parse(input.text);
    }

    public void LoadValue(float value)
    {
        input.text = value.ToString();
    }
}
