/// <summary>
/// Marks a string field as a sorting layer name, for the inspector.
/// </summary>
public class SortingLayerNameAttribute : System.Attribute
{
    public readonly bool value;

    public SortingLayerNameAttribute(bool value)
    {
        this.value = value;
    }
}
