// Stand-in for Rhino's SDK: message and edit boxes, shown on the console and answered by a typed
// line (Yes/No for YesNo boxes; OK boxes read nothing; any text for an edit box).
using System;
using Rhino.Input;

namespace Rhino.UI
{
    public enum ShowMessageButton { OK, YesNo }

    public enum ShowMessageIcon { None, Error, Question, Warning, Information, Stop }

    public enum ShowMessageResult { None, OK, Cancel, Yes, No }

    public static class Dialogs
    {
        public static ShowMessageResult ShowMessage(string message, string title) =>
            ShowMessage(message, title, ShowMessageButton.OK, ShowMessageIcon.None);

        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            Console.WriteLine("[" + title + "] " + message);
            if (buttons != ShowMessageButton.YesNo) return ShowMessageResult.OK;
            while (true)
            {
                var answer = TypedInput.ReadLine("Yes/No");
                if (answer == null) return ShowMessageResult.Cancel;
                if (answer.Equals("Yes", StringComparison.OrdinalIgnoreCase)) return ShowMessageResult.Yes;
                if (answer.Equals("No", StringComparison.OrdinalIgnoreCase)) return ShowMessageResult.No;
            }
        }

        public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
        {
            Console.WriteLine("[" + title + "] " + message);
            var line = TypedInput.ReadLine("Text");
            text = line ?? defaultText;
            return line != null;
        }
    }
}
