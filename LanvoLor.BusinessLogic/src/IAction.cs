using System.Collections.Generic;
using LanvoLor.Domain;

namespace LanvoLor.BusinessLogic
{
    /// <summary>
    /// Base of the actions on the document's elements (nodes, lines, paths, trips, duties...): each
    /// action edits, copies, compares and deletes elements of type T in the document it is bound
    /// to, and tells whether an element is still used by others.
    /// </summary>
    public abstract class IAction<T>
    {
        /// <summary>
        /// The document the action works on; callers that create the action with new() set it.
        /// </summary>
        public GlDocument _glDocument;

        protected IAction(GlDocument glDocument)
        {
            _glDocument = glDocument;
        }

        public abstract bool Edit(T newElement);

        public abstract object Delete(IEnumerable<T> elements);

        public abstract object Delete(IEnumerable<T> elements, object parent);

        public abstract bool Equal(T element1, T element2);

        public abstract T Copy(T element);

        public abstract void Copy(T elementOriginal, T elementToUpdate);

        public abstract bool IsUsed(T element);

        /// <summary>
        /// Confirms the pending changes of the document; false, with nothing confirmed, when they
        /// do not verify.
        /// </summary>
        protected bool ConfirmChanges(bool isToSaveHistory)
        {
            if (!_glDocument.World.VerifyChanges())
                return false;
            _glDocument.World.ConfirmChanges(isToSaveHistory);
            return true;
        }
    }
}
