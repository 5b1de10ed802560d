using System.Windows.Controls;
using System.Windows.Ink;

namespace OfficeDocs
{
    /// <summary>
    /// Strokes added to or removed from the CommandStack's strokes by one editing operation
    /// </summary>
    public class StrokesAddedOrRemovedCI : CommandItem
    {
        private readonly CommandStack _commandStack;
        private readonly InkCanvasEditingMode _editingMode;
        private readonly StrokeCollection _added;
        private readonly StrokeCollection _removed;
        private readonly int _editingOperationCount;

        public StrokesAddedOrRemovedCI(CommandStack commandStack, InkCanvasEditingMode editingMode,
                                       StrokeCollection added, StrokeCollection removed, int editingOperationCount)
        {
            _commandStack = commandStack;
            _editingMode = editingMode;
            _added = added;
            _removed = removed;
            _editingOperationCount = editingOperationCount;
        }

        /// <summary>
        /// Removes the strokes the operation added and brings back the ones it removed
        /// </summary>
        public override void Undo()
        {
            _commandStack.StrokeCollection.Remove(_added);
            _commandStack.StrokeCollection.Add(_removed);
        }

        /// <summary>
        /// Removes the strokes the operation removed and adds the ones it added
        /// </summary>
        public override void Redo()
        {
            _commandStack.StrokeCollection.Remove(_removed);
            _commandStack.StrokeCollection.Add(_added);
        }

        /// <summary>
        /// Joins a change of the same operation (same count and editing mode). A stroke that the
        /// operation added and then removed again, such as an eraser's piece, leaves the added set
        /// and never enters the removed one, so the step holds only the strokes there were before
        /// and after it.
        /// </summary>
        /// <param name="newItem"></param>
        /// <returns></returns>
        public override bool Merge(CommandItem newItem)
        {
            StrokesAddedOrRemovedCI change = newItem as StrokesAddedOrRemovedCI;
            if (change == null || change._editingOperationCount != _editingOperationCount ||
                change._editingMode != _editingMode)
            {
                return false;
            }

            foreach (Stroke stroke in change._removed)
            {
                if (_added.Contains(stroke))
                {
                    _added.Remove(stroke);
                }
                else
                {
                    _removed.Add(stroke);
                }
            }
            _added.Add(change._added);
            return true;
        }
    }
}
