// Stand-in for Rhino's SDK: what the interactive getters share. Each Get reads typed lines until
// one answers the prompt: Enter, Esc, an option (Name=Value, or a toggle's Name), a number where
// numbers are accepted, text where text is accepted, or what the getter itself reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;

namespace Rhino.Input.Custom
{
    public abstract class GetBaseClass
    {
        sealed class Entry
        {
            public string Name;
            public string[] List;
            public int ListIndex;
            public OptionToggle Toggle;
            public OptionDouble Double;
            public OptionInteger Integer;

            public string Text =>
                List != null ? List[ListIndex]
                : Toggle != null ? (Toggle.CurrentValue ? Toggle.OnValue : Toggle.OffValue)
                : Double != null ? Double.CurrentValue.ToString(CultureInfo.InvariantCulture)
                : Integer.CurrentValue.ToString(CultureInfo.InvariantCulture);
        }

        readonly List<Entry> options = new List<Entry>();
        string prompt = "";
        bool acceptNothing, acceptNumber, acceptZero = true, acceptString;
        double number;
        CommandLineOption option;
        Result commandResult = Result.Success;

        public object Tag { get; set; }

        public void SetCommandPrompt(string prompt) => this.prompt = prompt;

        public void AcceptNothing(bool enable) => acceptNothing = enable;

        public void AcceptEnterWhenDone(bool enable) => acceptNothing |= enable;

        public void AcceptNumber(bool enable, bool acceptZero)
        {
            acceptNumber = enable;
            this.acceptZero = acceptZero;
        }

        public void AcceptString(bool enable) => acceptString = enable;

        int AddOption(Entry entry)
        {
            options.Add(entry);
            return options.Count;
        }

        public int AddOptionList(string englishName, IEnumerable<string> listValues, int listCurrentIndex) =>
            AddOption(new Entry { Name = englishName, List = listValues.ToArray(), ListIndex = listCurrentIndex });

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) =>
            AddOption(new Entry { Name = englishName, Toggle = toggleValue });

        public int AddOptionDouble(string englishName, ref OptionDouble numberValue) =>
            AddOption(new Entry { Name = englishName, Double = numberValue });

        public int AddOptionInteger(string englishName, ref OptionInteger intValue) =>
            AddOption(new Entry { Name = englishName, Integer = intValue });

        public double Number() => number;

        public CommandLineOption Option() => option;

        public int OptionIndex() => option?.Index ?? -1;

        public Result CommandResult() => commandResult;

        internal bool NumbersAccepted { get; set; }

        string PromptText() =>
            options.Count == 0 ? prompt
            : prompt + " ( " + string.Join("  ", options.Select(o => o.Name + "=" + o.Text)) + " )";

        /// <summary>Reads typed lines until one answers; readOwn reads what the getter itself takes
        /// (null: not its kind of input; a message: refused, ask again).</summary>
        internal GetResult Read(Func<string, (GetResult? result, string refusal)> readOwn)
        {
            while (true)
            {
                option = null;
                var line = TypedInput.ReadLine(PromptText());
                commandResult = Result.Success;
                if (line == null || (line.Length == 0 && !acceptNothing))
                {
                    commandResult = Result.Cancel;
                    return GetResult.Cancel;
                }
                if (line.Length == 0) return GetResult.Nothing;

                string refusal;
                if (TryOption(line, out refusal)) return GetResult.Option;
                if (refusal == null && readOwn != null)
                {
                    var own = readOwn(line);
                    if (own.result != null) return own.result.Value;
                    refusal = own.refusal;
                }
                if (refusal == null && (acceptNumber || NumbersAccepted) &&
                    double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    if (value != 0 || acceptZero)
                    {
                        number = value;
                        return GetResult.Number;
                    }
                    refusal = "Zero is not allowed.";
                }
                if (refusal == null && acceptString)
                {
                    return GetResult.String;
                }
                Console.WriteLine(refusal ?? "Unknown input: " + line);
            }
        }

        bool TryOption(string line, out string refusal)
        {
            refusal = null;
            int equals = line.IndexOf('=');
            string name = equals < 0 ? line : line.Substring(0, equals).Trim();
            string value = equals < 0 ? null : line.Substring(equals + 1).Trim();
            int index = options.FindIndex(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                if (equals >= 0) refusal = "Unknown option: " + name;
                return false;
            }
            var entry = options[index];
            var picked = new CommandLineOption(index + 1, entry.Name);
            bool set = false;
            if (entry.List != null)
            {
                int listIndex = Array.FindIndex(entry.List, v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
                if (listIndex >= 0) { entry.ListIndex = picked.CurrentListOptionIndex = listIndex; set = true; }
            }
            else if (entry.Toggle != null)
            {
                if (value == null) { entry.Toggle.CurrentValue = !entry.Toggle.CurrentValue; set = true; }
                else if (string.Equals(value, entry.Toggle.OnValue, StringComparison.OrdinalIgnoreCase) || string.Equals(value, "On", StringComparison.OrdinalIgnoreCase)) { entry.Toggle.CurrentValue = true; set = true; }
                else if (string.Equals(value, entry.Toggle.OffValue, StringComparison.OrdinalIgnoreCase) || string.Equals(value, "Off", StringComparison.OrdinalIgnoreCase)) { entry.Toggle.CurrentValue = false; set = true; }
            }
            else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var typed))
            {
                if (entry.Double != null)
                {
                    if (typed < entry.Double.LowerLimit || typed > entry.Double.UpperLimit)
                    {
                        refusal = "Value out of range: " + value;
                        return false;
                    }
                    entry.Double.CurrentValue = typed;
                    set = true;
                }
                else if (typed == Math.Floor(typed))
                {
                    if (typed < entry.Integer.LowerLimit || typed > entry.Integer.UpperLimit)
                    {
                        refusal = "Value out of range: " + value;
                        return false;
                    }
                    entry.Integer.CurrentValue = (int)typed;
                    set = true;
                }
            }
            if (!set)
            {
                refusal = "Invalid value for " + entry.Name + ": " + (value ?? "(none)");
                return false;
            }
            option = picked;
            return true;
        }
    }
}
