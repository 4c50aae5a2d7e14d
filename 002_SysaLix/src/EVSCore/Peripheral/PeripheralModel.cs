namespace SysaLix.EVSCore.Peripheral
{
    /// <summary>
    /// The model of a device (camera, lens, IO card...): the id its plug-in factory knows it by.
    /// </summary>
    public class PeripheralModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Id : Name;
        }
    }
}
