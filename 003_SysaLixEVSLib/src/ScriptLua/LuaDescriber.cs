/*
 * Holds a fixed, in-memory catalogue of Lua help text for callers that show script snippets with
 * their Chinese descriptions, grouped by category. The single static instance is built eagerly
 * with language code 0, and its constructor fills the category map. Callers get the category
 * titles through GetClassNames and the entries of one category through GetClassItems. Only the
 * constructor adds to the map, so after type initialization the catalogue stays the same unless a
 * caller changes a list it was handed.
 */
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.EVSLib.ScriptLua
{
    public class LuaDescriber
    {
        /// <summary>
        /// Created once during type initialization; InstanceChs hands out this same object, and the
        /// private constructor keeps any other instance from being made outside the class.
        /// </summary>
        static LuaDescriber s_chineseInstance = new LuaDescriber(0);
        /// <summary>
        /// Maps a category title to its help entries; keys are unique, so adding the same category
        /// title twice in the constructor would throw ArgumentException.
        /// </summary>
        Dictionary<string, List<string>> MapItemsChs = new Dictionary<string, List<string>>();

        private LuaDescriber(int nLan)
        {
            // Only language code 0 fills the map; any other code leaves it empty, so GetClassNames
            // returns an empty array and GetClassItems returns empty lists.
            if (nLan == 0)
            {
                // One list is built per category and handed to the map, then lstItems is pointed
                // at a fresh list, so each category keeps its own list object.
                List<string> lstItems = new List<string>();
                // Each entry is a Lua snippet, with CRLF line breaks when it spans several lines,
                // followed by ": " and a description; these snippets use the InputVariable, Output
                // and DebugMessage command names that ScriptLua dispatches.
                lstItems.Add("local V1 = InputVariable(\"A.B.C\")\r\n: 获取路径名为\"A.B.C\"的变量");
                lstItems.Add("OutputString(\"A.B.C\", V1)\r\n: 输出字符串到\"A.B.C\"");
                lstItems.Add("OutputBool(\"A.B.C\", V1)\r\n: 输出布尔变量到\"A.B.C\"");
                lstItems.Add("OutputInteger(\"A.B.C\", V1)\r\n: 输出整数到\"A.B.C\"");
                lstItems.Add("OutputFloat(\"A.B.C\", V1)\r\n: 输出浮点数到\"A.B.C\"");
                lstItems.Add("DebugMessage(strMsg)\r\n: 输出调试信息");

                MapItemsChs.Add("输入输出", lstItems);

                lstItems = new List<string>();
                lstItems.Add("local nA = 0: 定义数字变量nA");
                lstItems.Add("local nB = 0: 定义数字变量nB");
                lstItems.Add("local nC = 0: 定义数字变量nC");

                lstItems.Add("local bA = false: 定义布尔变量bA");
                lstItems.Add("local bB = false: 定义布尔变量bB");
                lstItems.Add("local bC = false: 定义布尔变量bC");

                lstItems.Add("local strA = \"\": 定义字符变量strA");
                lstItems.Add("local strB = \"\": 定义字符变量strB");
                lstItems.Add("local strC = \"\": 定义字符变量strC");

                MapItemsChs.Add("变量定义", lstItems);

                lstItems = new List<string>();
                // Traced with Lua's numeric for: start 0, limit 10 and step 1 run the body for i =
                // 0, 1, …, 10, which is eleven times.
                lstItems.Add("for i = 0,10,1 do\r\n--循环体\r\nend\r\n: 执行'循环体',计数变量i从0增加到10,步长为1(每执行1次i加1,直到i大于10)");
                lstItems.Add("while(condition)\r\ndo\r\n--循环体\r\nend\r\n: condition为true时执行'循环体'");
                lstItems.Add("repeat\r\n--循环体\r\nuntil(condition)\r\n: 先执行'循环体',condition为true时退出循环");
                lstItems.Add("break: 退出当前循环");

                lstItems.Add("if(condition)\r\nthen\r\n--执行体\r\nend\r\n: condition为true时执行'执行体'代码");
                lstItems.Add("if(condition)\r\nthen\r\n--真执行体\r\nelse\r\n--假执行体\r\nend\r\n: condition为true时执行'真执行体'代码，否则执行'假执行体'代码");

                MapItemsChs.Add("语法", lstItems);

                lstItems = new List<string>();
                // Operator entries start with a space and carry a worked example in the
                // description, such as 2 + 3 = 5; the string is text only and is never evaluated
                // here.
                lstItems.Add(" + : 两个数相加. 例:2 + 3 = 5");
                lstItems.Add(" - : 两个数相减. 例:5 - 3 = 2");
                lstItems.Add(" * : 两个数相乘. 例:2 * 3 = 6");
                lstItems.Add(" / :两个数相除. 例:3 / 5 = 0.6");
                lstItems.Add(" % :模运算,整数除法后的余数. 例:5 % 4 = 1");
                lstItems.Add(" ^ :指数运算符. 例:2^3 = 8");

                MapItemsChs.Add("算术运算符", lstItems);

                lstItems = new List<string>();
                lstItems.Add(" == :检查两个操作数的值是否相等, 如果是,则条件为真");
                lstItems.Add(" ~= :检查两个操作数的值是否不相等, 如果值不相等，则条件为真");
                lstItems.Add(" > :检查左操作数的值是否大于右操作数的值, 如果是,则条件为真");
                lstItems.Add(" < :检查左操作数的值是否小于右操作数的值, 如果是, 则条件为真");
                lstItems.Add(" >= : 检查左操作数的值是否大于或等于右操作数的值, 如果是, 则条件为真");
                lstItems.Add(" <= : 检查左操作数的值是否小于或等于右操作数的值, 如果是, 则条件为真");

                MapItemsChs.Add("关系运算符", lstItems);

                lstItems = new List<string>();
                lstItems.Add(" and : 逻辑与, 如果两个操作数都是真, 则条件为真");
                lstItems.Add(" or : 逻辑或, 如果有两个操作中有一个为真, 则条件为真");
                lstItems.Add(" not : 逻辑非, 如果操作数为假, 则条件为真");


                MapItemsChs.Add("逻辑运算符", lstItems);

                lstItems = new List<string>();
                lstItems.Add(" .. : 连接两个字符串. 例:\"A\" .. \"B\", 会返回 \"AB\".");
                lstItems.Add(" # : 返回字符串的长度. 例: #\"ABC\", 返回3.");

                MapItemsChs.Add("字符串运算符", lstItems);

                lstItems = new List<string>();
                // Math entries name standard Lua math library functions, with V1 and V2 as
                // placeholder arguments.
                lstItems.Add(" math.pi : 为圆周率常量=3.141592...");
                lstItems.Add(" math.abs(V1) : 取绝对值");
                lstItems.Add(" math.cos(V1) : 余弦函数");
                lstItems.Add(" math.cosh(V1) : 双曲线余弦函数");
                lstItems.Add(" math.acos(V1) : 反余弦函数");
                lstItems.Add(" math.sin(V1) : 正弦函数");
                lstItems.Add(" math.sinh(V1) : 双曲线正弦函数");
                lstItems.Add(" math.asin(V1) : 反正弦函数");
                lstItems.Add(" math.tan(V1) : 正切函数");
                lstItems.Add(" math.tanh(V1) : 双曲线正切函数");
                lstItems.Add(" math.atan(V1) : 反正切函数");
                lstItems.Add(" math.atan2(V1, V2) : 根据V1(y),V2(x)计算角度(弧度)");
                lstItems.Add(" math.floor(V1) : 不大于x的最大整数");
                lstItems.Add(" math.ceil(V1) : 不小于x的最小整数");
                lstItems.Add(" math.log10(V1) : 计算以10为基数的对数");
                lstItems.Add(" math.log(V1) : 计算一个数字的自然对数");
                lstItems.Add(" math.deg(V1) : 弧度转角度");
                lstItems.Add(" math.rad(V1) : 角度转弧度");
                lstItems.Add(" math.exp(V1) : 计算以e为底V1次方值");
                lstItems.Add(" math.max(V1,V2) : 取V1,V2中最大值");
                lstItems.Add(" math.min(V1,V2) : 取V1,V2中最小值");
                lstItems.Add(" math.pow(V1,V2) : 取V1的V2次方");
                lstItems.Add(" math.random(V1) : 取1-V1的随机数");
                lstItems.Add(" math.randomseed(os.time()) : 设随机数种子");
                lstItems.Add(" math.sqrt(V1) : 开平方");

                MapItemsChs.Add("数学函数库", lstItems);

                lstItems = new List<string>();
                // Date entries pair os.date format codes with os.time(); %Y, %m, %d, %H, %M and %S
                // are the standard strftime-style fields for year, month, day, hour, minute and
                // second.
                lstItems.Add(" os.date(\"%Y\", os.time()) : 取当前年份");
                lstItems.Add(" os.date(\"%m\", os.time()) : 取当前月");
                lstItems.Add(" os.date(\"%d\", os.time()) : 取当前日");
                lstItems.Add(" os.date(\"%H\", os.time()) : 取当前时");
                lstItems.Add(" os.date(\"%M\", os.time()) : 取当前分");
                lstItems.Add(" os.date(\"%S\", os.time()) : 取当前秒");

                MapItemsChs.Add("日期", lstItems);
            }
        }

        public string[] GetClassNames()
        {
            // Returns a new array of the category titles, so callers can change it without
            // touching the map.
            return MapItemsChs.Keys.ToArray();
        }

        public List<string> GetClassItems(string strName)
        {
            // An unknown name yields a fresh empty list; a null name makes ContainsKey throw
            // ArgumentNullException.
            if (!MapItemsChs.ContainsKey(strName))
            {
                return new List<string>(); ;
            }

            // Returns the stored list itself, not a copy, so adding to or removing from it changes
            // what later callers of this category see.
            return MapItemsChs[strName];
        }
        /// <summary>
        /// Exposes the single instance built at type initialization; every call returns the same
        /// object.
        /// </summary>
        public static LuaDescriber InstanceChs
        {
            get
            {
                return s_chineseInstance;
            }
        }
    }
}
