using System;
using Newtonsoft.Json;
using SysaLix.EVSCore.Common.Property;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// One region of a tool as the canvas shows it: its shape (RoiData), its role (RoiMode) and
    /// what the user may do with it. AutoRoiData is the region the tool works on: the region moved
    /// by the position correction when there is one, the drawn region otherwise.
    /// </summary>
    public class CanvasToolInfo
    {
        public CanvasToolInfo()
        {
        }

        public CanvasToolInfo(IRoiData roiData, string id)
        {
            RoiData = roiData;
            Id = id;
        }

        public CanvasToolInfo(string code, string name, string prompt, IRoiData roiData, InputProperty[] inputProperties)
        {
            Id = Guid.NewGuid().ToString();
            Code = code;
            Name = name;
            Prompt = prompt;
            RoiData = roiData;
            InputProperties = inputProperties;
        }

        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Prompt { get; set; }

        public CanvasToolType CanvasToolType { get; set; }

        public CanvasToolMode RoiMode { get; set; }

        public IRoiData RoiData { get; set; }

        /// <summary>RoiData moved by the position correction of the last run; null when not moved.</summary>
        [JsonIgnore]
        public IRoiData TransformedRoiData { get; set; }

        [JsonIgnore]
        public IRoiData AutoRoiData => TransformedRoiData ?? RoiData;

        /// <summary>False when the user switched the region off.</summary>
        public bool IsActived { get; set; } = true;

        public bool CanDisable { get; set; } = true;

        public bool CanMove { get; set; } = true;

        public bool CanAdjust { get; set; } = true;

        public bool CanDelete { get; set; } = true;

        public bool? IsGo { get; set; }

        public string FormLocationKey { get; set; }

        public bool IsShapeVariable { get; set; } = true;

        /// <summary>The tracing settings of a connected-area region; null for other shapes.</summary>
        public ConnectedAreaParams ConnectedAreaParams { get; set; }

        /// <summary>The settings that belong to this region (e.g. whether it is enabled).</summary>
        public InputProperty[] InputProperties { get; set; }
    }
}
