namespace Milabex.WPF.Core.UndoRedo
{
    /// <summary>
    /// A state of the action history: the action that led to it and the action that leads on from it.
    /// </summary>
    public class SimpleHistoryNode
    {
        public SimpleHistoryNode()
        {
        }

        public SimpleHistoryNode(IAction previousAction, SimpleHistoryNode previousNode)
        {
            PreviousAction = previousAction;
            PreviousNode = previousNode;
        }

        public IAction PreviousAction { get; set; }
        public IAction NextAction { get; set; }
        public SimpleHistoryNode PreviousNode { get; set; }
        public SimpleHistoryNode NextNode { get; set; }
    }
}
