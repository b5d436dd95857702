// Stand-in for Actipro's text tagging (text library): tags tied to a version range of a document.
using System;

namespace ActiproSoftware.Text.Tagging
{
    public interface ITag
    {
    }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
    using ActiproSoftware.Text.Tagging;

    /// <summary>A tag and the range of text it marks.</summary>
    public class TagVersionRange<T> where T : ITag
    {
        public TagVersionRange(ITextVersionRange versionRange, T tag)
        {
            VersionRange = versionRange ?? throw new ArgumentNullException(nameof(versionRange));
            Tag = tag;
        }

        public ITextVersionRange VersionRange { get; }

        public T Tag { get; }
    }

    /// <summary>Marks a line that holds a breakpoint.</summary>
    public class BreakpointIndicatorTag : ITag
    {
        public bool IsEnabled { get; set; } = true;
    }
}
