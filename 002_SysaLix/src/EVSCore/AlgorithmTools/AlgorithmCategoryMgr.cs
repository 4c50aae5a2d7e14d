/*
 * Keeps one list of tool categories for the program, built once when Default is first used. The
 * constructor reads the list from the JSON store in the settings folder and falls back to the
 * built-in array when the load gives null. GetCategories and Get both read that same list, which
 * never changes after construction.
 */
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.Storage;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// The tool categories: those of AlgorithmCategory.json in AlgorithmToolConstants.AlgorithmCategoryFolder,
    /// or, without that file, the categories the algorithm tools are registered under.
    /// </summary>
    public class AlgorithmCategoryMgr
    {
        /// <summary>
        /// This array must stay declared above Default, because static initializers run in text
        /// order. If Default came first, the constructor would find this array still null, and
        /// ToList would throw whenever the file gives no list.
        /// </summary>
        private static readonly AlgorithmCategory[] BuiltInCategories =
        {
            new AlgorithmCategory { Code = "PositionAdjustment", Name = "位置补正", Sequence = 1 },
            new AlgorithmCategory { Code = "CoordinateSystem", Name = "坐标系", Sequence = 2 },
            new AlgorithmCategory { Code = "PresenceDiscrimination", Name = "有无判别", Sequence = 3 },
            new AlgorithmCategory { Code = "PositionAngle", Name = "位置角度", Sequence = 4 },
            new AlgorithmCategory { Code = "Count", Name = "计数", Sequence = 5 },
            new AlgorithmCategory { Code = "StainFlaw", Name = "污点瑕疵", Sequence = 6 },
            new AlgorithmCategory { Code = "GeometricMeasurementDistance", Name = "几何测量-距离", Sequence = 7 },
            new AlgorithmCategory { Code = "GeometricMeasurementWidth", Name = "几何测量-宽度", Sequence = 8 },
            new AlgorithmCategory { Code = "GeometricMeasurementCircle", Name = "几何测量-圆", Sequence = 9 },
            new AlgorithmCategory { Code = "GeometricMeasurementLineAngle", Name = "几何测量-直线角度", Sequence = 10 },
            new AlgorithmCategory { Code = "GeometricMeasurementIntersectionCenter", Name = "几何测量-交点中心", Sequence = 11 },
            new AlgorithmCategory { Code = "Measurement3d", Name = "三维测量", Sequence = 12 },
            new AlgorithmCategory { Code = "Identification", Name = "识别", Sequence = 13 },
            new AlgorithmCategory { Code = "ImageProcessing", Name = "图像处理", Sequence = 14 },
            new AlgorithmCategory { Code = "MathematicalOperation", Name = "数值计算", Sequence = 15 },
            new AlgorithmCategory { Code = "Others", Name = "其他", Sequence = 16 },
        };

        private readonly List<AlgorithmCategory> _categories;

        public static AlgorithmCategoryMgr Default { get; } = new AlgorithmCategoryMgr();

        private AlgorithmCategoryMgr()
        {
            // When the file yields a list, it replaces the built-in categories entirely rather
            // than merging with them.
            _categories = new JsonStorage(AlgorithmToolConstants.AlgorithmCategoryFolder).Load<List<AlgorithmCategory>>("AlgorithmCategory")
                          ?? BuiltInCategories.ToList();
        }

        public IEnumerable<AlgorithmCategory> GetCategories()
        {
            // Returns the stored list itself in its stored order; Sequence is not applied here.
            return _categories;
        }

        /// <summary>The category of the code, or null.</summary>
        public AlgorithmCategory Get(string code)
        {
            // Compares codes by exact ordinal match and returns the first match when codes repeat.
            return _categories.FirstOrDefault(x => x.Code == code);
        }
    }
}
