namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// How a VisibilityDependency compares the value of the property it depends on.
    /// </summary>
    public enum VisibilityType
    {
        /// <summary>Visible when the value equals the dependency's value.</summary>
        BeEqual = 0,
    }
}
