// Stand-in for Actipro's SyntaxEditor code editor control: a RichTextBox with the members VEE's formula boxes use.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public enum ScrollBarType
    {
        Vertical,
        Both
    }

    public class SyntaxEditor : RichTextBox
    {
        public SyntaxEditor()
        {
            SelectedView = new EditorView(this);
        }

        public bool BracketHighlightingVisible { get; set; }
        public IntelliPrompt IntelliPrompt { get; } = new IntelliPrompt();
        public Document Document { get; } = new Document();
        public EditorView SelectedView { get; }

        public ScrollBarType ScrollBarType
        {
            get { return ScrollBars == RichTextBoxScrollBars.Vertical ? ScrollBarType.Vertical : ScrollBarType.Both; }
            set { ScrollBars = value == ScrollBarType.Vertical ? RichTextBoxScrollBars.Vertical : RichTextBoxScrollBars.Both; }
        }
    }

    public class Document
    {
        public List<object> LineIndicators { get; } = new List<object>();
    }

    public class EditorView
    {
        private readonly SyntaxEditor editor;

        public EditorView(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        // Wraps the current selection (or the caret position) in the two texts and keeps the old text selected.
        public void InsertSurroundingText(string before, string after)
        {
            string text = editor.Text;
            int start = Math.Min(editor.SelectionStart, text.Length);
            int length = Math.Min(editor.SelectionLength, text.Length - start);
            editor.Text = text.Substring(0, start) + before + text.Substring(start, length) + after + text.Substring(start + length);
            editor.Select(start + before.Length, length);
        }
    }

    public class IntelliPrompt
    {
        public IntelliPromptMemberList MemberList { get; } = new IntelliPromptMemberList();
        public IntelliPromptParameterInfo ParameterInfo { get; } = new IntelliPromptParameterInfo();

        public static string EscapeMarkupText(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
    }

    public class IntelliPromptMemberList : List<IntelliPromptMemberListItem>
    {
        public IntelliPromptMemberListItem SelectedItem { get; set; }
        public bool Aborted { get; private set; }

        public new void AddRange(IEnumerable<IntelliPromptMemberListItem> items)
        {
            base.AddRange(items);
            Aborted = false;
        }

        /// <summary>
        /// In this stub, Abort only sets Aborted and clears SelectedItem, since nothing is shown.
        /// Actipro's member list closes its open popup without inserting the selection.
        /// </summary>
        public void Abort()
        {
            Aborted = true;
            SelectedItem = null;
        }
    }

    public class IntelliPromptParameterInfo
    {
        public List<string> Info { get; } = new List<string>();
        public bool Hidden { get; private set; }

        /// <summary>
        /// In this stub, Hide only sets Hidden. Actipro's parameter info closes its open tooltip.
        /// </summary>
        public void Hide()
        {
            Hidden = true;
        }
    }

    public class IntelliPromptMemberListItem
    {
        public IntelliPromptMemberListItem(string text, int imageIndex, string description)
            : this(text, imageIndex, description, null, null)
        {
        }

        public IntelliPromptMemberListItem(string text, int imageIndex, string description, string insertText, string insertPostText)
        {
            Text = text;
            ImageIndex = imageIndex;
            Description = description;
            InsertText = insertText;
            InsertPostText = insertPostText;
        }

        public string Text { get; }
        public int ImageIndex { get; }
        public string Description { get; set; }
        public string InsertText { get; }
        public string InsertPostText { get; }
    }
}
