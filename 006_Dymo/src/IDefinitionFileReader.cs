/*
 * Read-only lookup of label definitions by name: existence, orientation, width, height and all
 * names.
 */
namespace Dymo
{
    public interface IDefinitionFileReader
    {
        bool LabelExists(string name);
        Orientation GetOrientation(string name);
        int GetWidth(string name);
        int GetHeight(string name);
        string[] LabelNames { get; }
    }
}
