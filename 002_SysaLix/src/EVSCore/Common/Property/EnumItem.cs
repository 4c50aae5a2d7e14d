namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// One choice of an Enum property: the text shown and the int value stored.
    /// </summary>
    public class EnumItem
    {
        public string Name { get; set; }

        public int Value { get; set; }
    }
}
