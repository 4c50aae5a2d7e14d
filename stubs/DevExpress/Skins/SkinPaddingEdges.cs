// Stands in for DevExpress.Skins.SkinPaddingEdges (DevExpress WinForms): padding on four edges.
namespace DevExpress.Skins
{
    public class SkinPaddingEdges
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }
}
