namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// The value type of an input or output property. The code spells each type in several ways;
    /// every spelling is an alias of one value, so that the editors and the judgement treat them alike.
    /// Types whose values are real numbers but whose spelling says nothing of the precision (Real,
    /// Decimal, Number, the physical-unit ones...) are Double: their values may have a fraction, so
    /// they must never be parsed as integers.
    /// </summary>
    public enum PropertyValueType
    {
        Bool = 0,
        Boolean = Bool,
        BOOL = Bool,
        BooleanValue = Bool,
        布尔 = Bool,
        布尔值 = Bool,

        Int = 1,
        Integer = Int,
        INT = Int,
        Int32 = Int,
        Int_32 = Int,
        IntValue = Int,
        Uint = Int,
        整数 = Int,

        Float = 2,
        Single = Float,
        FLOAT = Float,
        FloatValue = Float,
        DecimalFraction = Float,
        浮点数 = Float,

        Double = 3,
        DOUBLE = Double,
        @double = Double,
        DoubleType = Double,
        Triple = Double,
        Real = Double,
        REAL = Double,
        RealNumber = Double,
        实数 = Double,
        Decimal = Double,
        Digit = Double,
        Number = Double,
        // Values in physical units (mm, mm²) of Physical*UnitOutputProperty outputs; the unit comes
        // from the property class, the value itself is a real number.
        PhysicalUnit = Double,
        PhysicalLengthUnit = Double,
        PhysicalLength = Double,
        PhysicalAreaUnit = Double,
        Physical = Double,
        Result = Double,

        Enum = 4,
        ENUM = Enum,
        Enumeration = Enum,
        EnumChoice = Enum,
        EnumTpye = Enum,
        EnumValue = Enum,
        枚举 = Enum,
        枚举值 = Enum,

        String = 5,
        STRING = String,
        Text = String,
        文本 = String,
        字符串 = String,

        /// <summary>A fraction edited as a ratio (1.1 = 110 %).</summary>
        Percent = 6,

        /// <summary>The id of another algorithm tool, stored as an int.</summary>
        CustomAlgorithmTool = 7,

        /// <summary>The grade of a result (the "ANS" output of a calculation tool).</summary>
        level = 8,
    }
}
