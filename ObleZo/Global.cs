/*
 * Program-wide helpers for one shared log dispatcher, indented console output, hex parsing and
 * message-box wrappers. Every WL call uses the static indent level, which the indent and list
 * methods raise and lower, so those calls should be paired. When CLI is true, the wrappers print
 * through WL and read yes/no answers from standard input instead of showing dialogs.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace ObleZo
{
    public delegate bool QuestionDelegate(string message);
    public delegate void MessageDelegate(string message);

    /// <summary>
    /// What the program's parts share: the log dispatcher, the CLI flag, console output with
    /// indentation, hex input and the message boxes (printed instead when running as CLI).
    /// </summary>
    static class Global
    {
        public static Solbetec.LogDispatcher log = new Solbetec.LogDispatcher();
        public static bool CLI = false;

        private const string indentUnit = "        ";
        /// <summary>
        /// Each level adds eight spaces; indentDecrease stops at zero, so this is never negative.
        /// </summary>
        private static int indent = 0;

        public static void WL(string text)
        {
            string prefix = "";
            for (int i = 0; i < indent; i++)
                prefix += indentUnit;
            // CRLF is normalized first so that each line is prefixed. For example, "a\r\nb" at
            // level 1 prints two lines, each starting with eight spaces.
            foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
                Console.WriteLine(prefix + line);
        }

        public static void WL(string format, params object[] args)
        {
            WL(String.Format(format, args));
        }

        public static void indentIncrease() { indent++; }
        public static void indentDecrease() { if (indent > 0) indent--; }
        public static void startList() { indentIncrease(); }
        public static void endList() { indentDecrease(); }

        /// <summary>"A0 00 00 01", "A0000001" or "A0:00:00:01" to bytes.</summary>
        public static byte[] HexToByte(string hex)
        {
            // Only spaces, colons and dashes are stripped. Any other non-hex character reaches
            // Convert.ToByte and throws FormatException there.
            StringBuilder digits = new StringBuilder();
            foreach (char c in hex)
                if (c != ' ' && c != ':' && c != '-')
                    digits.Append(c);
            if (digits.Length % 2 != 0)
                throw new FormatException("Odd number of hex digits: " + hex);
            // An empty or separator-only input yields an empty array. "A0:01" becomes "A001" and
            // then the bytes 0xA0, 0x01.
            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
            return bytes;
        }

        public static void MessageBoxError(IWin32Window owner, string text)
        {
            if (CLI)
                WL(text);
            else
                MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void MessageBoxInfo(IWin32Window owner, string text)
        {
            if (CLI)
                WL(text);
            else
                MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult MessageBoxYesNo(IWin32Window owner, string text)
        {
            if (CLI)
            {
                WL(text + " [y/n]");
                string answer = Console.ReadLine();
                // Any reply starting with y, such as " Yes", counts as Yes. End of input (null)
                // counts as No.
                return answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase) ? DialogResult.Yes : DialogResult.No;
            }
            return MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
