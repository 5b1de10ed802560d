namespace OfficeDocs
{
    /// <summary>
    /// One step on the CommandStack that can be taken back and done again
    /// </summary>
    public abstract class CommandItem
    {
        /// <summary>
        /// Takes the step back
        /// </summary>
        public abstract void Undo();

        /// <summary>
        /// Does the step again
        /// </summary>
        public abstract void Redo();

        /// <summary>
        /// Folds a newer change into this step when both belong to one editing operation
        /// </summary>
        /// <param name="newItem">the change that came after this step</param>
        /// <returns>true when newItem is now part of this step</returns>
        public abstract bool Merge(CommandItem newItem);
    }
}
