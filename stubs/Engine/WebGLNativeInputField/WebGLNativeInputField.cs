// Stand-in for WebGLNativeInputField: an InputField with the browser dialog settings as plain fields.
using UnityEngine.UI;

public class WebGLNativeInputField : InputField
{
    public enum EDialogType
    {
        Chat
    }

    public EDialogType m_DialogType;
    public int maxLength;
}
