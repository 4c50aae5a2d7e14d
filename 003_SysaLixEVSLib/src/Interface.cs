/*
 * Event payload for a scanned barcode: the code, whether it passed the rules, an optional message
 * and variables. BarCodeManager fills only BarCode and Valid.
 */
using SysaLix.EVSCore.AlgorithmTools;

namespace SysaLix.EVSLib
{
    public class BarCodeData
    {
        public string BarCode { get; set; }
        public bool Valid { get; set; }

        public string Message { get; set; }

        public AlgorithmVariable[] Variables { get; set; }
    }

    public class BarCodeEventArgs : System.EventArgs
    {
        public BarCodeData Data { get; set; }
    }
}
