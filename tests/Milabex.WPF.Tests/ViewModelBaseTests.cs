using System.Collections.Generic;
using System.Windows.Input;
using Milabex.WPF.Core;
using Xunit;

namespace Milabex.WPF.Tests
{
    public class ViewModelBaseTests
    {
        /// <summary>A dialog view model as the shell's: its commands are never assigned by hand.</summary>
        private class DialogModel : ViewModelBase
        {
            private string title;
            public object Closed;

            public string Title
            {
                get { return title; }
                set { Set(() => Title, ref title, value); }
            }

            public ICommand CloseDialogCommand { get; private set; }

            public ICommand UnboundCommand { get; private set; }

            private void DoCloseDialog(object param)
            {
                Closed = param;
            }
        }

        [Fact]
        public void CommandsAreBoundToTheirDoMethodsAndChangesAreNotified()
        {
            var model = new DialogModel();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.NotNull(model.CloseDialogCommand);
            Assert.Null(model.UnboundCommand);
            model.CloseDialogCommand.Execute("ok");
            Assert.Equal("ok", model.Closed);

            model.Title = "Import";
            model.Title = "Import";
            Assert.Equal(new[] { "Title" }, changed);
        }
    }
}
