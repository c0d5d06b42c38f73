// Stand-in for JR.Utils.GUI.Forms.FlexibleMessageBox, outside code that is not served here. It
// has only the members Flasher Pro calls; the standard MessageBox does the work.
using System.Windows.Forms;

namespace JR.Utils.GUI.Forms
{
    public static class FlexibleMessageBox
    {
        public enum Icon
        {
            None,
            Info,
            Ok,
            Warning,
            Error,
            Question,
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, Icon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, Icon icon)
        {
            return Show(null, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, Icon icon)
        {
            // Always the standard MessageBox, unlike the real FlexibleMessageBox, whose own form
            // is resizable and scrolls long text.
            return owner == null
                ? MessageBox.Show(text, caption, buttons, ToMessageBoxIcon(icon))
                : MessageBox.Show(owner, text, caption, buttons, ToMessageBoxIcon(icon));
        }

        public static Icon ToIcon(MessageBoxIcon icon)
        {
            // Several MessageBoxIcon names share one value (Error = Hand = Stop, Warning =
            // Exclamation, Information = Asterisk).
            switch (icon)
            {
                case MessageBoxIcon.Information: return Icon.Info;
                case MessageBoxIcon.Warning: return Icon.Warning;
                case MessageBoxIcon.Error: return Icon.Error;
                case MessageBoxIcon.Question: return Icon.Question;
                default: return Icon.None;
            }
        }

        private static MessageBoxIcon ToMessageBoxIcon(Icon icon)
        {
            switch (icon)
            {
                case Icon.Info:
                case Icon.Ok: return MessageBoxIcon.Information;
                case Icon.Warning: return MessageBoxIcon.Warning;
                case Icon.Error: return MessageBoxIcon.Error;
                case Icon.Question: return MessageBoxIcon.Question;
                default: return MessageBoxIcon.None;
            }
        }
    }
}
