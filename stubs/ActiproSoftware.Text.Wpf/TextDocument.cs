// Stand-in for Actipro's text document model (text library): a document whose every change makes a new
// snapshot, and version ranges that follow the changes from one snapshot to a later one.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Text
{
    public interface ITextDocument
    {
        ITextSnapshot CurrentSnapshot { get; }

        void SetText(string text);
    }

    /// <summary>A document shown in an editor, with the language that the editor uses for it.</summary>
    public interface IEditorDocument : ITextDocument
    {
        ISyntaxLanguage Language { get; set; }
    }

    public interface ITextSnapshot
    {
        ITextDocument Document { get; }

        string Text { get; }
    }

    /// <summary>A range of a document as it stood in one snapshot.</summary>
    public interface ITextVersionRange
    {
        ITextDocument Document { get; }

        TextSnapshotRange Translate(ITextSnapshot snapshot);
    }

    /// <summary>A zero-based line and character; the display values count from one.</summary>
    public struct TextPosition
    {
        public TextPosition(int line, int character)
        {
            Line = line;
            Character = character;
        }

        public int Line { get; }

        public int Character { get; }

        public int DisplayLine => Line + 1;

        public int DisplayCharacter => Character + 1;
    }

    public struct TextSnapshotRange
    {
        public TextSnapshotRange(ITextSnapshot snapshot, int startOffset, int endOffset)
        {
            Snapshot = snapshot;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public ITextSnapshot Snapshot { get; }

        public int StartOffset { get; }

        public int EndOffset { get; }

        public TextPosition StartPosition => PositionOf(StartOffset);

        public TextPosition EndPosition => PositionOf(EndOffset);

        private TextPosition PositionOf(int offset)
        {
            string text = Snapshot.Text;
            int line = 0, lineStart = 0;
            for (int i = 0; i < offset && i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    line++;
                    lineStart = i + 1;
                }
            }
            return new TextPosition(line, offset - lineStart);
        }
    }

    /// <summary>A plain text document; each change is recorded so ranges can be translated.</summary>
    public class TextDocument : ITextDocument
    {
        private TextSnapshot current;

        public TextDocument()
        {
            current = new TextSnapshot(this, string.Empty, 0, null);
        }

        public ITextSnapshot CurrentSnapshot => current;

        /// <summary>Raised after each change.</summary>
        public event EventHandler TextChanged;

        public void SetText(string text)
        {
            ReplaceText(0, current.Text.Length, text ?? string.Empty);
        }

        /// <summary>Replaces <paramref name="length"/> characters at <paramref name="offset"/>.</summary>
        public void ReplaceText(int offset, int length, string text)
        {
            string old = current.Text;
            if (offset < 0 || length < 0 || offset + length > old.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
            var change = new TextChange(offset, length, text.Length);
            current = current.Next = new TextSnapshot(this, old.Substring(0, offset) + text + old.Substring(offset + length), current.Version + 1, change);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A range of the current snapshot that follows later changes.</summary>
        public ITextVersionRange CreateVersionRange(int startOffset, int endOffset)
        {
            return new TextVersionRange(current, startOffset, endOffset);
        }

        internal struct TextChange
        {
            public TextChange(int offset, int removed, int inserted)
            {
                Offset = offset;
                Removed = removed;
                Inserted = inserted;
            }

            public int Offset { get; }
            public int Removed { get; }
            public int Inserted { get; }

            public int Translate(int position)
            {
                if (position <= Offset)
                    return position;
                if (position >= Offset + Removed)
                    return position - Removed + Inserted;
                return Offset + Inserted;
            }
        }

        internal class TextSnapshot : ITextSnapshot
        {
            public TextSnapshot(ITextDocument document, string text, int version, TextChange? change)
            {
                Document = document;
                Text = text;
                Version = version;
                Change = change;
            }

            public ITextDocument Document { get; }
            public string Text { get; }
            public int Version { get; }
            /// <summary>The change that made this snapshot from the one before.</summary>
            public TextChange? Change { get; }
            public TextSnapshot Next { get; set; }
        }

        private class TextVersionRange : ITextVersionRange
        {
            private readonly TextSnapshot snapshot;
            private readonly int start, end;

            public TextVersionRange(TextSnapshot snapshot, int start, int end)
            {
                this.snapshot = snapshot;
                this.start = start;
                this.end = end;
            }

            public ITextDocument Document => snapshot.Document;

            public TextSnapshotRange Translate(ITextSnapshot target)
            {
                var to = target as TextSnapshot;
                if (to == null || to.Document != snapshot.Document || to.Version < snapshot.Version)
                    throw new ArgumentException("The snapshot is not a later snapshot of this range's document.", nameof(target));
                int s = start, e = end;
                for (var step = snapshot; step != to; step = step.Next)
                {
                    TextChange change = step.Next.Change.Value;
                    s = change.Translate(s);
                    e = Math.Max(s, change.Translate(e));
                }
                return new TextSnapshotRange(target, s, e);
            }
        }
    }
}
