// Stand-in for Rhino's SDK: command-line options. The getters set CurrentValue when the user types
// Name=Value (or a toggle's Name alone).
namespace Rhino.Input.Custom
{
    public class OptionToggle
    {
        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue;
            OnValue = onValue;
        }

        internal string OffValue { get; }

        internal string OnValue { get; }

        public bool CurrentValue { get; set; }
    }

    public class OptionDouble
    {
        public OptionDouble(double initialValue) : this(initialValue, double.MinValue, double.MaxValue) { }

        public OptionDouble(double initialValue, double lowerLimit, double upperLimit)
        {
            CurrentValue = initialValue;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        public OptionDouble(double initialValue, bool setLowerLimit, double limit)
            : this(initialValue, setLowerLimit ? limit : double.MinValue, setLowerLimit ? double.MaxValue : limit) { }

        internal double LowerLimit { get; }

        internal double UpperLimit { get; }

        public double CurrentValue { get; set; }
    }

    public class OptionInteger
    {
        public OptionInteger(int initialValue) : this(initialValue, int.MinValue, int.MaxValue) { }

        public OptionInteger(int initialValue, int lowerLimit, int upperLimit)
        {
            CurrentValue = initialValue;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        public OptionInteger(int initialValue, bool setLowerLimit, int limit)
            : this(initialValue, setLowerLimit ? limit : int.MinValue, setLowerLimit ? int.MaxValue : limit) { }

        internal int LowerLimit { get; }

        internal int UpperLimit { get; }

        public int CurrentValue { get; set; }
    }

    /// <summary>The option the user picked last.</summary>
    public class CommandLineOption
    {
        internal CommandLineOption(int index, string englishName)
        {
            Index = index;
            EnglishName = englishName;
        }

        public int Index { get; }

        public string EnglishName { get; }

        public int CurrentListOptionIndex { get; internal set; }
    }
}
