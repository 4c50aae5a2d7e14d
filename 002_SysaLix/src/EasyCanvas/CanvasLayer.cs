using System.Collections.Generic;

namespace SysaLix.EasyCanvas
{
    /// <summary>A named layer of objects; layers are painted in the order they were made.</summary>
    public class CanvasLayer
    {
        public CanvasLayer(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Visible { get; set; } = true;

        public List<RoiObject> Objects { get; } = new List<RoiObject>();
    }
}
