// Stands in for DevExpress.Utils.SerializableAppearanceObject (DevExpress WinForms): an appearance
// that designers create for editor buttons.
namespace DevExpress.Utils
{
    public class SerializableAppearanceObject : AppearanceObject
    {
    }
}
