/*
 * Holds the persisted barcode configuration: which barcode checks are on, the validation rules,
 * and the scanner's identity. BarCodeManager reads the verify flags, MultiBarCodesAllowed, Rules
 * and Scanner ids.
 */
using SysaLix.EVSCore.Project;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSLib
{
    [JsonSerializeFlag("6b6debb0-0b37-4e29-8539-c31c8dac5f84")]
    public class BarCodeSetting : ISetting
    {
        /// <summary>
        /// Fixed names, each starting with $, for the lot and workpiece barcode values and their
        /// validity flags.
        /// </summary>
        public const string DefineVariable4LotBarCode = "$LotBarCode";
        public const string DefineVariable4LotBarCodeValid = "$LotBarCodeValid";
        public const string DefineVariable4WorkpieceBarCode = "$WorkPieceBarCode";
        public const string DefineVariable4WorkpieceBarCodeValid = "$WorkPieceBarCodeValid";

        public bool Enable2KeyInBarCode { get; set; }
        public bool NeedToVerifyLotBarCode { get; set; }
        public bool NeedToVerifyWorkpieceBarCode { get; set; }
        public bool ContinueDetectionForInvalidBarCode { get; set; }

        public int Timeout4DetectionInMs { get; set; } = 3000;
        /// <summary>
        /// False makes BarCodeManager keep only the latest scanned code.
        /// </summary>
        public bool MultiBarCodesAllowed { get; set; }

        /// <summary>
        /// Starts empty rather than null, so BarCodeManager's All check works and passes every
        /// code.
        /// </summary>
        public IRule[] Rules { get; set; } = new IRule[0];

        public BarCodeScanner Scanner { get; set; } = new BarCodeScanner();

        public class BarCodeScanner
        {
            public string Manufacturer { get; set; }
            public string Product { get; set; }

            /// <summary>
            /// BarCodeManager treats 0 in either id as not configured. Both ids must match a
            /// keyboard device for Start to succeed.
            /// </summary>
            public int VenderId { get; set; }
            public int ProductId { get; set; }
        }
    }
}
