/*
 * Reads the changelog text embedded in the assembly, splits it into release entries and shows them
 * in a small read-only dialog. Changelog.Text loads the resource on first use and caches it, and
 * any failure gives an empty string. Parse turns the text into entries, starting a new one at each
 * "## " heading and attaching the lines after it as items. BuildText formats those entries for the
 * form's text box, or returns a fallback message when there are none.
 */
using System.Text;

namespace FenmeTec.Forms
{
    /// <summary>
    /// Parsed view of the embedded CHANGELOG.txt — what's-new dialog. Kept free of
    /// WinForms so it is unit-testable.
    /// </summary>
    public static class Changelog
    {
        /// <summary>
        /// Name the text is loaded under; if it does not match the embedded resource, ReadResource
        /// returns an empty string and the dialog shows the fallback message.
        /// </summary>
        public const string ResourceName = "FenmeTec.Resources.CHANGELOG.txt";

        /// <summary>
        /// Null means not loaded yet; an empty result from a failed read is cached too, so a failed
        /// read is not retried.
        /// </summary>
        private static string? _text;
        public static string Text
        {
            // Not synchronized, so two threads reading Text for the first time can both call
            // ReadResource and both assign the result.
            get { return _text ?? (_text = ReadResource()); }
        }

        private static string ReadResource()
        {
            try
            {
                using (var s = typeof(Changelog).Assembly.GetManifestResourceStream(ResourceName))
                {
                    // A missing resource yields an empty string rather than null, so Parse treats
                    // it like an empty changelog.
                    if (s == null) return "";
                    using (var r = new System.IO.StreamReader(s, Encoding.UTF8))
                        return r.ReadToEnd();
                }
            }
            catch
            {
                // Any exception while reading also becomes an empty string, which BuildText turns
                // into its fallback message.
                return "";
            }
        }

        /// <summary>
        /// One release: the heading's version text, an optional date text, and its item lines in
        /// file order.
        /// </summary>
        public sealed class Entry
        {
            public string Version = "";
            public string Date = "";
            public System.Collections.Generic.List<string> Items = new System.Collections.Generic.List<string>();
        }

        // One '## version · date' block per release; '- ' lines are bullet items.
        public static System.Collections.Generic.List<Entry> Parse(string text)
        {
            var list = new System.Collections.Generic.List<Entry>();
            if (string.IsNullOrEmpty(text)) return list;
            Entry? current = null;
            // CRLF is turned into LF before splitting; the Trim below strips any other stray
            // whitespace.
            foreach (var raw in text.Replace("\r\n", "\n").Split('\n'))
            {
                var line = raw.Trim();
                // Blank lines are skipped so they never become items.
                if (line.Length == 0) continue;
                if (line.StartsWith("## "))
                {
                    current = new Entry();
                    var head = line.Substring(3).Trim();
                    // Splits on the first middle dot: heading "X · Y" gives Version "X" and Date
                    // "Y", and heading "X" gives Version "X" with Date left empty.
                    var sep = head.IndexOf('·');
                    if (sep >= 0)
                    {
                        current.Version = head.Substring(0, sep).Trim();
                        current.Date = head.Substring(sep + 1).Trim();
                    }
                    else
                    {
                        current.Version = head;
                    }
                    list.Add(current);
                }
                else if (current != null)
                {
                    // Lines before the first heading are dropped because current is still null; "-
                    // " bullets lose the prefix, and other lines are kept as trimmed text.
                    current.Items.Add(line.StartsWith("- ") ? line.Substring(2).Trim() : line);
                }
            }
            return list;
        }
    }

    /// <summary>Modal what's-new dialog listing the embedded CHANGELOG.</summary>
    public class ChangelogForm : System.Windows.Forms.Form
    {
        public ChangelogForm()
        {
            Text = "업데이트 내역";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(520, 380);
            MinimumSize = new System.Drawing.Size(360, 240);
            Padding = new System.Windows.Forms.Padding(16);

            var box = new System.Windows.Forms.TextBox
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                Multiline = true,
                ReadOnly = true,
                ScrollBars = System.Windows.Forms.ScrollBars.Vertical,
                WordWrap = true,
                BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle,
                BackColor = System.Drawing.SystemColors.Window,
                Text = BuildText(),
                TabIndex = 0,
            };
            // Puts the caret at the start with nothing selected, so the text is not shown
            // highlighted when the box gets focus.
            box.Select(0, 0);

            var close = new System.Windows.Forms.Button
            {
                Text = "닫기",
                DialogResult = System.Windows.Forms.DialogResult.OK,
                Size = new System.Drawing.Size(84, 30),
                Margin = new System.Windows.Forms.Padding(0, 8, 0, 0),
                TabIndex = 1,
            };
            var bottom = new System.Windows.Forms.FlowLayoutPanel
            {
                Dock = System.Windows.Forms.DockStyle.Bottom,
                FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft,
                Height = 42,
                Padding = new System.Windows.Forms.Padding(0),
            };
            bottom.Controls.Add(close);

            // The fill box is added before the bottom panel, so the panel is docked first and the
            // box fills only the space above it.
            Controls.Add(box);
            Controls.Add(bottom);
            // Enter and Escape both press the close button, whose OK result ends a ShowDialog
            // call.
            AcceptButton = close;
            CancelButton = close;
        }

        internal static string BuildText()
        {
            var entries = Changelog.Parse(Changelog.Text);
            // Covers a missing resource, a failed read, and text with no "## " heading.
            if (entries.Count == 0) return "업데이트 내역을 읽지 못했습니다.";
            var sb = new StringBuilder();
            foreach (var e in entries)
            {
                // A blank line goes between entries but not before the first; for example, entry
                // "X" with date "Y" and one item "a" renders as "X   Y" followed by "  · a".
                if (sb.Length > 0) sb.AppendLine();
                sb.Append(e.Version);
                if (e.Date.Length > 0) sb.Append("   ").Append(e.Date);
                sb.AppendLine();
                foreach (var item in e.Items) sb.Append("  · ").AppendLine(item);
            }
            return sb.ToString();
        }
    }
}
