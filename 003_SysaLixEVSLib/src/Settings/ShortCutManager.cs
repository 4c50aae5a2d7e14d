/*
 * Keeps shortcut settings in one shared instance. Init replaces the list with the given entries,
 * and the GetKey overloads look up a key value either by shortcut code or by an action and target
 * pair. Names such as Copy and Paste are exposed as static strings, so callers match entries by
 * the same text.
 */
using SysaLix.EVSCore.Common;
using SysaLix.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EVSLib.Settings
{
    public class ShortCutManager
    {
        public static ShortCutManager Instance { get; } = new ShortCutManager();
        public static readonly string ACTION_COPY = "Copy";
        public static readonly string ACTION_PASTE = "Paste";
        public static readonly string ACTION_EDIT = "Edit";
        public static readonly string ACTION_DELETE = "Delete";
        public static readonly string ALGORITHM_TOOL = "AlgorithmTool";
        public List<ShortCut> Settings { get; set; } = new List<ShortCut>();

        private ShortCutManager() { }

        public void Init(IEnumerable<ShortCut> settingList)
        {
            // The list is cleared before AddRange runs, so a null settingList throws with the list
            // already emptied.
            this.Settings.Clear();
            this.Settings.AddRange(settingList);
        }

        public int GetKey(string code)
        {
            // The first entry with a matching code wins, and a code with no entry gives 0.
            return this.Settings.FirstOrDefault(x => x.Code == code)?.Key ?? 0;
        }

        public int GetKey(string action, string target)
        {
            // Both action and target must match exactly; with no match the result is 0.
            return this.Settings.FirstOrDefault(x => x.Action == action && x.Target == target)?.Key ?? 0;
        }
    }
}
