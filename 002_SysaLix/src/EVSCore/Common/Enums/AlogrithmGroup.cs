namespace SysaLix.EVSCore.Common.Enums
{
    /// <summary>
    /// Category codes of the algorithm tools, for the tool attributes that name them by constant.
    /// </summary>
    public static class AlogrithmGroup
    {
        public const string PresenceDiscrimination = "PresenceDiscrimination";
    }
}
