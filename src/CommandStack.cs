using System;
using System.Collections.Generic;
using System.Windows.Ink;

namespace OfficeDocs
{
    /// <summary>
    /// Undo and redo of the changes made to one StrokeCollection
    /// </summary>
    public class CommandStack
    {
        private readonly Stack<CommandItem> _undoStack = new Stack<CommandItem>();
        private readonly Stack<CommandItem> _redoStack = new Stack<CommandItem>();

        // Set while Undo or Redo change the strokes, so that the StrokesChanged they raise is not
        // recorded as a new step.
        private bool _isUndoingOrRedoing;

        public CommandStack(StrokeCollection strokes)
        {
            StrokeCollection = strokes;
        }

        public StrokeCollection StrokeCollection { get; }

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return _redoStack.Count > 0; }
        }

        /// <summary>
        /// Takes back the latest step; does nothing when there is none
        /// </summary>
        public void Undo()
        {
            if (CanUndo)
            {
                CommandItem item = _undoStack.Pop();
                Replay(item.Undo);
                _redoStack.Push(item);
            }
        }

        /// <summary>
        /// Does the latest undone step again; does nothing when there is none
        /// </summary>
        public void Redo()
        {
            if (CanRedo)
            {
                CommandItem item = _redoStack.Pop();
                Replay(item.Redo);
                _undoStack.Push(item);
            }
        }

        /// <summary>
        /// Records a change: it joins the latest step when it belongs to the same operation, and
        /// drops what could have been redone
        /// </summary>
        /// <param name="item"></param>
        public void Enqueue(CommandItem item)
        {
            if (_isUndoingOrRedoing)
            {
                return;
            }

            if (!CanUndo || !_undoStack.Peek().Merge(item))
            {
                _undoStack.Push(item);
            }
            _redoStack.Clear();
        }

        /// <summary>
        /// Runs an undo or redo without recording the changes it makes
        /// </summary>
        /// <param name="action"></param>
        private void Replay(Action action)
        {
            _isUndoingOrRedoing = true;
            try
            {
                action();
            }
            finally
            {
                _isUndoingOrRedoing = false;
            }
        }
    }
}
