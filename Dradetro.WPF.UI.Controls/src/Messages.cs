/*
 * Shows modal message windows of several kinds through one static entry point per kind. Every
 * public Show method passes its kind and texts into a chain of private CreateMessageWindow
 * overloads. Each overload fills in defaults and calls the next one, ending in the overload with a
 * width parameter. That last overload builds a MessageWindow, shows it with ShowDialog and reads
 * back its Result, DoNotShowAgain and Answer. The static Style and Icon are shared by every window
 * and are read each time one is built, so callers set them beforehand.
 */
namespace Dradetro.WPF.UI.Controls
{
    using System.Windows;    
    using System.Windows.Media;

    public static class Messages
    {
        /// <summary>
        /// Assigned to the Style of each window at creation; changing it later affects only windows
        /// shown afterwards.
        /// </summary>
        public static Style Style;

        /// <summary>
        /// Assigned to each window's Icon in the same way as Style.
        /// </summary>
        public static ImageSource Icon;
        
        /// <summary>
        /// Returns the window's Result unchanged, so the caller can see null as well as true or
        /// false; no details are passed and the show-again label stays hidden.
        /// </summary>
        public static bool? ShowWindow(MessageType messageType, Window owner, string title, string message)
        {
            return CreateMessageWindow(messageType, owner, title, message);
        }

        public static void ShowError(Window owner, string title, string message)
        {
            // Hidden show-again label with empty content, and the out flag from the fuller
            // overload is dropped.
            Messages.ShowError(owner, title, message, false, string.Empty);
        }

        public static void ShowError(Window owner, string title, string message, bool isShowAgainVisible, string showAgainContent)
        {
            bool doNotShowAgain;
            Messages.ShowError(owner, title, message, isShowAgainVisible, showAgainContent, out doNotShowAgain);
        }

        /// <summary>
        /// doNotShowAgain comes back true whenever isShowAgainVisible is false, because the
        /// window's check value is only used when its label is shown.
        /// </summary>
        public static void ShowError(Window owner, string title, string message, bool isShowAgainVisible, string showAgainContent, out bool doNotShowAgain)
        {
            CreateMessageWindow(MessageType.Error, owner, title, message, string.Empty, isShowAgainVisible, showAgainContent, out doNotShowAgain);
        }

        public static void ShowErrorWithDetails(Window owner, string title, string message, string detailsText)
        {
            CreateMessageWindow(MessageType.ErrorWithDetails, owner, title, message, detailsText);
        }

        public static void ShowInfo(Window owner, string title, string message)
        {
            bool doNotShowAgain = false;
            Messages.ShowInfo(owner, title, message, false, string.Empty, ref doNotShowAgain);
        }

        public static void ShowInfo(Window owner, string title, string message, ref bool doNotShowAgain)
        {
            Messages.ShowInfo(owner, title, message, false, string.Empty, ref doNotShowAgain);
        }

        /// <summary>
        /// The incoming ref value is never read; it is handed on as an out argument and
        /// overwritten, with true when isShowAgainVisible is false.
        /// </summary>
        public static void ShowInfo(Window owner, string title, string message, bool isShowAgainVisible, string showAgainContent, ref bool doNotShowAgain)
        {
            CreateMessageWindow(MessageType.Info, owner, title, message, string.Empty, isShowAgainVisible, showAgainContent, out doNotShowAgain);
        }

        public static void ShowInfoWithDetails(Window owner, string title, string message, string detailsText)
        {
            CreateMessageWindow(MessageType.InfoWithDetail, owner, title, message, detailsText);
        }

        public static bool ShowYesNoWithDetails(Window owner, string title, string message, string details)
        {
            bool? ret = CreateMessageWindow(MessageType.YesNoWithDetails, owner, title, message, details);

            // Both a null and a false Result give false, so only an explicit true returns true.
            return ret.HasValue && ret.Value;
        }

        public static bool ShowYesNo(Window owner, string title, string message)
        {
            bool doNotShowAgain;
            return Messages.ShowYesNo(owner, title, message, false, string.Empty, out doNotShowAgain);
        }

        public static bool ShowYesNo(Window owner, string title, string message, bool isShowAgainVisible, string showAgainContent, out bool doNotShowAgain)
        {
            bool? ret = CreateMessageWindow(MessageType.YesNo, owner, title, message, string.Empty, isShowAgainVisible, showAgainContent, out doNotShowAgain);

            return ret.HasValue && ret.Value;
        }

        /// <summary>
        /// Unlike ShowYesNo, the nullable Result is returned as is, so the caller tells the three
        /// outcomes apart by true, false and null.
        /// </summary>
        public static bool? ShowYesNoCancel(Window owner, string title, string message)
        {
            return CreateMessageWindow(MessageType.YesNoCancel, owner, title, message, string.Empty);
        }

        public static Answer ShowYesNoAll(Window owner, string title, string message, string numberOfOccurrencesLeft, int occurrencesLeft)
        {
            bool doNotShowAgain;
            Answer answer;

            // With occurrences left, the window uses the all-variant and is widened to 530 so it
            // can show the count text. With none, the plain yes/no/cancel window at the default
            // width is shown with empty count text, although the count flag is still passed as
            // true.
            if (occurrencesLeft > 0)
                CreateMessageWindow(MessageType.YesNoCancelAll, owner, title, message, string.Empty, false, string.Empty, true, numberOfOccurrencesLeft, 530, out doNotShowAgain, out answer);
            else
                CreateMessageWindow(MessageType.YesNoCancel, owner, title, message, string.Empty, false, string.Empty, true, string.Empty, out doNotShowAgain, out answer);

            // The Result is discarded here; the caller only gets the Answer chosen in the window.
            return answer;
        }

        public static Answer ShowDecisionForOverlap(Window owner, string title, string message)
        {
            Answer answer;
            bool doNotShowAgain;

            // Only the Answer matters for this kind, so both the Result and the show-again flag
            // are dropped.
            CreateMessageWindow(MessageType.DecisionForOverlap, owner, title, message, string.Empty, false, string.Empty, false, string.Empty, out doNotShowAgain, out answer);

            return answer;
        }

        public static void ShowSucess(Window owner, string title, string message)
        {
            bool doNotShowAgain;
            ShowSucess(owner, title, message, false, string.Empty, out doNotShowAgain);
        }

        /// <summary>
        /// Same show-again handling as ShowError: a hidden label reports true through
        /// doNotShowAgain.
        /// </summary>
        public static void ShowSucess(Window owner, string title, string message, bool isShowAgainVisible, string showAgainContent, out bool doNotShowAgain)
        {
            CreateMessageWindow(MessageType.Sucess, owner, title, message, string.Empty, isShowAgainVisible, showAgainContent, out doNotShowAgain);
        }

        public static bool ShowSucessWithYesNo(Window owner, string title, string message)
        {
            bool? ret = CreateMessageWindow(MessageType.SucessWithYesNo, owner, title, message, string.Empty);

            return ret.HasValue && ret.Value;
        }

        public static void ShowWarning(Window owner, string title, string message, ref bool doNotShowAgain)
        {
            Messages.ShowWarning(owner, title, message, string.Empty, ref doNotShowAgain);
        }

        public static void ShowWarning(Window owner, string title, string message, string showAgainContent, ref bool doNotShowAgain)
        {
            // The show-again label is always visible here, so doNotShowAgain is exactly the
            // window's check value; the incoming ref value is not read.
            CreateMessageWindow(MessageType.Warning, owner, title, message, string.Empty, true, showAgainContent, out doNotShowAgain);
        }

        public static void ShowLogWithDetails(Window owner, string title, string message, string detailsText)
        {
            CreateMessageWindow(MessageType.LogWithDetails, owner, title, message, detailsText);
        }

        public static void ShowOnlyMessage(Window owner, string title, string message)
        {
            // Plain message kind, with no details, no show-again label and no count.
            CreateMessageWindow(MessageType.Message, owner, title, message);
        }

        /// <summary>
        /// Shortest link of the chain: empty details, hidden show-again label and empty label
        /// content.
        /// </summary>
        private static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message)
        {
            return CreateMessageWindow(type, owner, title, message, string.Empty, false, string.Empty);
        }

        private static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message, string details)
        {
            bool doNotShowAgain;
            // Supplies the out flag so the shorter overloads need not declare one; its value is
            // dropped.
            return CreateMessageWindow(type, owner, title, message, details, false, string.Empty, out doNotShowAgain);
        }

        private static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message, string details, bool isShowAgainVisible, string showAgainContent)
        {
            bool doNotShowAgain;
            return CreateMessageWindow(type, owner, title, message, details, isShowAgainVisible, showAgainContent, out doNotShowAgain);
        }

        private static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message, string details, bool isShowAgainVisible, string showAgainContent, out bool doNotShowAgain)
        {
            Answer answer;            
            // Hides the occurrence count and discards the Answer, which only the yes/no/all and
            // overlap kinds return to callers.
            return CreateMessageWindow(type, owner, title, message, details, isShowAgainVisible, showAgainContent, false, string.Empty, out doNotShowAgain, out answer);
        }

        private static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message, string details, bool isShowAgainVisible, string showAgainContent, bool isNumberOccurrencesLeftVisible, string numberOccurrencesLeft, out bool doNotShowAgain, out Answer answer)
        {
            // A null width makes the final overload fall back to 450.
            return CreateMessageWindow(type, owner, title, message, details, isShowAgainVisible, showAgainContent, isNumberOccurrencesLeftVisible, numberOccurrencesLeft, default(double?), out doNotShowAgain, out answer);
        }

        private static bool? CreateMessageWindow(MessageType type, Window owner, string title, string message, string details, bool isShowAgainVisible, string showAgainContent, bool isNumberOccurrencesLeftVisible, string numberOccurrencesLeft, double? width, out bool doNotShowAgain, out Answer answer)
        {
            // All inputs are copied onto the window before it is shown; Owner ties it to the
            // calling window.
            var window = new MessageWindow
                         {
                             Title = title,
                             Type = type,
                             Message = message,
                             IsShowAgainLabelVisible = isShowAgainVisible,
                             IsNumberOccurrencesLeftVisible = isNumberOccurrencesLeftVisible,
                             Details = details,
                             Owner = owner,
                             Style = Messages.Style,
                             Icon = Messages.Icon,
                             ShowAgainContent = showAgainContent,
                             NumberOccurrencesLeftText = numberOccurrencesLeft,
                             Width = width.HasValue ? width.Value : 450,
                         };

            // ShowDialog blocks until the window closes, so the reads below see the user's final
            // choice; the result comes from window.Result, not from the ShowDialog return value.
            window.ShowDialog();

            var result = window.Result;

            // For example, with the label hidden this gives true whatever the window holds; with
            // it shown, it gives the window's DoNotShowAgain.
            doNotShowAgain = !isShowAgainVisible || window.DoNotShowAgain;

            answer = window.Answer;

            return result;
        }
    }
}
