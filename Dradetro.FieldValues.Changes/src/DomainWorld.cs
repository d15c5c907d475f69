/*
 * Keeps the live set of domain elements for one model, indexed both by key and by element type
 * name, and gives each type its own running id counter for keys of the form "Type:id". Adding,
 * changing and removing elements only marks them as pending: created and deleted ones are tracked
 * by the element collection and changed ones in a key map. ConfirmChanges verifies all pending
 * work, snapshots it into a bounded undo stack, commits it and clears the redo stack.
 * CancelChanges rolls pending work back. UndoChanges and RedoChanges replay a stored snapshot and
 * then commit it through ConfirmChanges(false), so replaying writes no new history entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dradetro.Collections;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes {
    public class DomainWorld : IDomainWorld {
        /// <summary>
        /// Elements that went through ChangeElement since the last confirm or cancel, keyed by
        /// element key so each element is recorded once.
        /// </summary>
        private Dictionary<string, IDomainElement> _changedElements;
        /// <summary>
        /// Holds every element and tracks the pending Added and Removed sets that the created and
        /// deleted views and counts read.
        /// </summary>
        private ElementCollection<IDomainElement> _elements;
        /// <summary>
        /// Per element type name, a key-to-element map, filled in the constructor with one empty
        /// map for each type of the model, so type lookups throw for names the model did not list.
        /// </summary>
        private Dictionary<string, Dictionary<string, IDomainElement>> _typeElements;
        /// <summary>
        /// Highest id handed out or seen for each type name, starting at 0, so the first generated
        /// id is 1.
        /// </summary>
        private Dictionary<string, int> _typeLastId;
        private int? _undoPosition;

        public ElementCollection<IDomainElement> Elements {
            get { return _elements; }
        }
        public int ChangedCount {
            get { return _changedElements.Values.Count; }
        }
        public IEnumerable<IDomainElement> ChangedElements {
            get { foreach (IElement element in _changedElements.Values) yield return (IDomainElement)element; }
        }
        public int CreatedCount {
            // Added can be null when nothing was created, so the count falls back to 0.
            get { return _elements.Added == null ? 0 : _elements.Added.Count; }
        }
        public IEnumerable<IDomainElement> CreatedElements {
            get { if (_elements.Added != null) foreach (IDomainElement element in _elements.Added) yield return element; }
        }
        public int DeletedCount {
            get { return _elements.Removed == null ? 0 : _elements.Removed.Count; }
        }
        public IEnumerable<IDomainElement> DeletedElements {
            get { if (_elements.Removed != null) foreach (IDomainElement element in _elements.Removed) yield return element; }
        }
        public IDomainModel Model { get; private set; }

        /// <summary>
        /// Confirmed change sets, oldest first; OnBeforeConfirm keeps at most 99 entries by
        /// dropping the oldest.
        /// </summary>
        public List<UndoRedoHistory> UndoHistory { get; set; }

        /// <summary>
        /// Entries moved here by UndoChanges, newest last; a confirm that saves history replaces
        /// the list with an empty one.
        /// </summary>
        public List<UndoRedoHistory> RedoHistory { get; set; }

        /// <summary>
        /// The model's element types must be known here, because the per-type maps and id counters
        /// are created only once, in this constructor.
        /// </summary>
        public DomainWorld(IDomainModel model) {
            Model = model;
            _elements = new ElementCollection<IDomainElement>();
            _typeElements = new Dictionary<string, Dictionary<string, IDomainElement>>();
            _typeLastId = new Dictionary<string, int>();
            UndoHistory = new List<UndoRedoHistory>(99);
            RedoHistory = new List<UndoRedoHistory>();
            foreach (IElementType et in Model.ElementTypes) {
                _typeElements.Add(et.Name, new Dictionary<string, IDomainElement>());
                _typeLastId.Add(et.Name, 0);
            }
            _changedElements = new Dictionary<string, IDomainElement>();
        }

        public event WorldEventHandler BeforeCancel;
        public event WorldEventHandler BeforeConfirm;
        public event WorldEventHandler Changed;
        public event ElementEventHandler ElementChangeCanceled;
        public event ElementEventHandler ElementChangeConfirmed;
        public event ElementEventHandler ElementChanged;
        public event ElementEventHandler ElementCreateCanceled;
        public event ElementEventHandler ElementCreateConfirmed;
        public event ElementEventHandler ElementCreated;
        public event ElementEventHandler ElementDeleteCanceled;
        public event ElementEventHandler ElementDeleteConfirmed;
        public event ElementEventHandler ElementDeleted;

        /// <summary>
        /// Registers an element as created in this world; an element already attached to a
        /// different world is rejected with FVException.
        /// </summary>
        public void AddElement(IDomainElement element) {
            if (element.World != null && element.World != this) {
                throw new FVException();
            }
            // Changed fires only on the move from "no pending changes" to "some", which is why
            // IsChanged is read before the element is added.
            if (!IsChanged()) OnChanged();
            // Raises the type's id counter to this key's id, so later generated keys do not reuse
            // it; for example, adding "Order:40" when the counter is 12 makes the next new key
            // "Order:41".
            RegisterKey(element.GetKey());
            _elements.Add(element);
            // The indexer overwrites any entry with the same key in the type map instead of
            // throwing.
            _typeElements[element.ElementType.Name][element.GetKey()] = element;
            OnElementCreated(element);
            // World is assigned after ElementCreated has fired, so handlers still see a null World
            // on an element that arrived unattached.
            if (element.World == null) {
                DomainElement de = null;
                try { de = (DomainElement)element; }
                catch { };
                de.World = this;
            }
        }

        /// <summary>
        /// Only the first call per key since the last confirm or cancel records the element and
        /// raises ElementChanged; repeated calls do nothing.
        /// </summary>
        public void ChangeElement(IDomainElement element) {
            if (!_changedElements.ContainsKey(element.GetKey())) {
                if (!IsChanged()) OnChanged();
                _changedElements[element.GetKey()] = element;
                OnElementChanged(element);
            }
        }

        /// <summary>
        /// Uses up a fresh id for the type, so every call yields a new key such as "Order:13".
        /// </summary>
        public IDomainElement CreateElement(IElementType elementType) {
            return CreateElement(elementType, GetNewKey(elementType.Name));
        }

        public IDomainElement CreateElement(string key) {
            return CreateElement(key, false);
        }

        /// <summary>
        /// The element type is taken from the part of the key before its last colon.
        /// </summary>
        public IDomainElement CreateElement(string key,bool isToCreateInBase) {
            IElementType elementType;
            GetKeyIdType(key, out elementType);
            return CreateElement(elementType, key,isToCreateInBase);
        }

        public IDomainElement CreateElement(IElementType elementType, string key) {
            return CreateElement(elementType, key,false);
        }

        /// <summary>
        /// Each CreateElement overload is NewElement followed by AddElement: the element is built
        /// by the virtual factory and then registered as created.
        /// </summary>
        public IDomainElement CreateElement(IElementType elementType, string key,bool isToCreateInBase) {
            IDomainElement element = NewElement(elementType, key, isToCreateInBase);
            AddElement(element);
            return element;
        }

        /// <summary>
        /// AddElement registers this element's key, so the id counter is raised when the id passed
        /// in is above it.
        /// </summary>
        public IDomainElement CreateElement(IElementType elementType, int id) {
            IDomainElement element = NewElement(elementType, id);
            AddElement(element);
            return element;
        }

        public int GetCount(string typeName) {
            return _typeElements[typeName].Values.Count;
        }

        public IDomainElement GetElement(string key) {
            return _elements.GetDomainElement(key);
        }

        public IEnumerable<IDomainElement> GetElements(string typeName) {
            return _typeElements[typeName].Values;
        }

        public int GetKeyId(string key) {
            IElementType et;
            return GetKeyIdType(key, out et);
        }

        /// <summary>
        /// Splits at the last colon, so a type name may itself contain colons; "A:B:7" gives type
        /// "A:B" and id 7. A key without a colon makes Substring throw, and a non-numeric id makes
        /// int.Parse throw.
        /// </summary>
        public int GetKeyIdType(string key, out IElementType elementType) {
            int i = key.LastIndexOf(':');
            elementType = Model.GetElementType(key.Substring(0, i));
            return int.Parse(key.Substring(i + 1));
        }

        /// <summary>
        /// Pre-increments, so the counter always holds the last id issued; a counter of 0 yields 1.
        /// </summary>
        public int GetNewId(string typeName) {
            return ++_typeLastId[typeName];
        }
        public int GetLastId(string typeName) {
            return _typeLastId[typeName];
        }

        public string GetNewKey(string typeName) {
            return String.Format("{0}:{1}", typeName, GetNewId(typeName));
        }

        /// <summary>
        /// After a reset the next generated id is 1 again, whatever elements the type already
        /// holds.
        /// </summary>
        public void ResetKey(string typeName) {
            _typeLastId[typeName] = 0;
        }

        /// <summary>
        /// NewElement overloads only build an element and do not add it to the world; CreateElement
        /// does both.
        /// </summary>
        public IDomainElement NewElement(IElementType elementType) {
            return NewElement(elementType,GetNewKey(elementType.Name));
        }

        public IDomainElement NewElement(string key) {
            return NewElement(key, false);
        }

        public IDomainElement NewElement(string key, bool isToCreateInBase) {
            IElementType elementType;
            int id = GetKeyIdType(key, out elementType);
            return NewElement(elementType, id);
        }

        public virtual IDomainElement NewElement(IElementType elementType, string key) {
            return NewElement(elementType, key, false);
        }

        public virtual IDomainElement NewElement(IElementType elementType, string key, bool isToCreateInBase) {
            return new DomainElement(elementType, key);
        }

        /// <summary>
        /// Virtual factories let a derived world build its own element class; both build a plain
        /// DomainElement here.
        /// </summary>
        public virtual IDomainElement NewElement(IElementType elementType, int id) {
            return new DomainElement(elementType, id);
        }

        /// <summary>
        /// Returns false and raises no events when the collection does not remove the element.
        /// </summary>
        public bool RemoveElement(IDomainElement element) {
            // Read before removal because removing adds to the Removed set, and Changed should
            // fire only on the first pending change.
            bool isChanged = IsChanged();
            if (_elements.Remove(element)) {
                if (!isChanged) OnChanged();
                _typeElements[element.ElementType.Name].Remove(element.GetKey());
                
                DomainElement de = null;
                try { de = (DomainElement)element; }
                catch { };
                if (de != null) {
                    // Detaches the element so it can later be added to a world again without
                    // failing the ownership check in AddElement.
                    de.World = null;
                }
                OnElementDeleted(element);
                return true;
            }
            return false;
        }

        protected virtual void OnBeforeCancel() {
            OnBeforeCancel(true);
        }

        protected virtual void OnBeforeCancel(bool isToWrite) {
            if (BeforeCancel != null) {
                BeforeCancel(this,null);
            }
        }

        protected virtual void OnBeforeConfirm() {
            OnBeforeConfirm(true);
        }

        /// <summary>
        /// Builds the undo entry from the pending changes while elements still report them, which
        /// is why ConfirmChanges calls this before any element's own ConfirmChanges.
        /// </summary>
        protected virtual void OnBeforeConfirm(bool isToSaveHistory) {
            if (isToSaveHistory) {
                // One ChangeElement per changed element; elements that were only created or
                // deleted and never passed to ChangeElement get no entry of their own.
                List<ChangeElement> changedElements = new List<ChangeElement>();
                // Key-to-element snapshot of children of elements moved in or out of lists and
                // collections, so undo and redo can re-add elements that are no longer in the
                // world.
                Dictionary<string, DomainElement> _changedChildren = new Dictionary<string, DomainElement>();
                // Reference counts of elements pointed to by the changed elements, stored as old
                // and new values so undo and redo can restore either side.
                Dictionary<DomainElement, UndoRedoRefCount> _pointersRefCount = new Dictionary<DomainElement, UndoRedoRefCount>();

                foreach (IDomainElement element in ChangedElements) {
                    ChangeElement changeElement = new ChangeElement();
                    changeElement.Key = element.GetKey();
                    // Only DomainElement instances contribute field, list and collection changes;
                    // any other element is recorded with its key alone.
                    if (element is DomainElement) {
                        changeElement.StateChanges.AddRange(element.GetChanges());
                        IEnumerable<IListChange> _listChanges = element.GetListChanges();
                        changeElement.ListChanges.AddRange(_listChanges);

                        IEnumerable<ICollectionChange> _collChanges = element.GetCollectionChanges();
                        changeElement.CollectionChanges.AddRange(_collChanges);
                        
                        // Each collection or list change brings its moved element's pointer counts
                        // and children into the snapshot, whether the element was added or
                        // removed.
                        foreach (ICollectionChange collChange in _collChanges) {
                            DomainElement newChild = (DomainElement)collChange.Element;
                            GetPointersRefCount(newChild, ref _pointersRefCount);
                            GetChildrenElements(newChild, ref _changedChildren);
                        }

                        foreach (IListChange listChange in _listChanges) {
                            DomainElement newChild = (DomainElement)listChange.Element;
                            GetPointersRefCount((DomainElement)listChange.Element, ref _pointersRefCount);
                            GetChildrenElements(newChild, ref _changedChildren);
                        }

                        // The changed element's own outgoing pointers are snapshotted as well,
                        // after those of its moved elements, so its values win for the same
                        // target.
                        GetPointersRefCount((DomainElement)element, ref _pointersRefCount);
                    }
                    changedElements.Add(changeElement);
                }
                // An entry is written only when at least one element changed, so confirming pure
                // creations or deletions adds no undo step.
                if (ChangedElements.Count() > 0) {
                    // Drops the oldest entry first, so the stack never grows past 99.
                    if (UndoHistory.Count >= 99) {
                        UndoHistory.RemoveAt(0);
                    }

                    UndoHistory.Add(new UndoRedoHistory {
                        ChangedElements = changedElements,
                        ChangedChildren = _changedChildren,
                        PointersRefCount = _pointersRefCount
                    });
                    _undoPosition = _undoPosition + 1;
                }
            }

            // Handlers get the history flag in ObjectEventArgs, so they can tell a user confirm
            // from one made during undo or redo.
            if (BeforeConfirm!= null) BeforeConfirm(this, new ObjectEventArgs(isToSaveHistory));
        }

        protected virtual void OnChanged() {
            if (Changed != null) Changed(this, null);
        }

        protected virtual void OnElementChangeCanceled(IDomainElement element) {
            if (ElementChangeCanceled != null) ElementChangeCanceled(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementChangeConfirmed(IDomainElement element) {
            if (ElementChangeConfirmed != null) ElementChangeConfirmed(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementChanged(IDomainElement element) {
            if (ElementChanged != null) ElementChanged(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementCreateCanceled(IDomainElement element) {
            if (ElementCreateCanceled != null) ElementCreateCanceled(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementCreateConfirmed(IDomainElement element) {
            if (ElementCreateConfirmed != null) ElementCreateConfirmed(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementCreated(IDomainElement element) {
            if (ElementCreated != null) ElementCreated(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementDeleteCanceled(IDomainElement element) {
            if (ElementDeleteCanceled != null) ElementDeleteCanceled(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementDeleteConfirmed(IDomainElement element) {
            if (ElementDeleteConfirmed != null) ElementDeleteConfirmed(this, new ElementEventArgs(element));
        }

        protected virtual void OnElementDeleted(IDomainElement element) {
            if (ElementDeleted != null) ElementDeleted(this, new ElementEventArgs(element));
        }

        /// <summary>
        /// Only raises the counter, never lowers it, so adding an element with a low id keeps later
        /// generated keys above existing ones.
        /// </summary>
        private void RegisterId(IElementType elementType, int id) {
            if (id > _typeLastId[elementType.Name]) {
                _typeLastId[elementType.Name] = id;
            }
        }

        /// <summary>
        /// Unlike GetKeyIdType, this tolerates keys without a colon or with an unknown type by
        /// skipping registration; a non-numeric id after the colon still makes int.Parse throw.
        /// </summary>
        private void RegisterKey(string key) {
            int i = key.LastIndexOf(':');
            if (i >= 0) {
                IElementType elementType = Model.GetElementType(key.Substring(0, i));
                if (elementType != null) {
                    int id = int.Parse(key.Substring(i + 1));
                    RegisterId(elementType, id);
                }
            }
        }

        /// <summary>
        /// True when anything is pending: a changed element, a created one or a deleted one; Added
        /// and Removed may be null and count as empty.
        /// </summary>
        public bool IsChanged() {
            return (_changedElements.Count > 0 || (_elements.Added != null && _elements.Added.Count > 0) || (_elements.Removed != null && _elements.Removed.Count > 0));
        }

        /// <summary>
        /// Clears only the changed-element map; created and deleted tracking is reset by the
        /// element collection's own confirm or cancel.
        /// </summary>
        private void StopChanges() {
            _changedElements.Clear();
        }

        /// <summary>
        /// Applies the most recent undone entry again and returns false when there is nothing to
        /// redo.
        /// </summary>
        public bool RedoChanges() {
            int count = RedoHistory.Count;
            if (count > 0) {
                UndoRedoHistory history = RedoHistory[count-1];
                List<ChangeElement> changedElements = history.ChangedElements;
                // Reverse works in place on the stored list; UndoChanges reversed it before moving
                // it here, so this restores the original element order.
                changedElements.Reverse();
                foreach (ChangeElement enchangedElement in changedElements) {
                    IDomainElement element = GetElement(enchangedElement.Key);
                    // An element missing from the world, for instance one removed by the undo, is
                    // taken from the child snapshot and registered again.
                    if (element == null && history.ChangedChildren.ContainsKey(enchangedElement.Key)) {
                        element = history.ChangedChildren[enchangedElement.Key];
                        AddElement(element);
                    }
                    foreach (IStateChange stateChange in enchangedElement.StateChanges) {
                        // Redo writes each field's new value; undo writes the old one.
                        element.Set(stateChange.FieldIndex, stateChange.NewValue);
                    }
                    foreach (ICollectionChange collChange in enchangedElement.CollectionChanges) {
                        switch (collChange.Operation) {
                            case CollOperation.Remove:
                                element.BaseRemoveElement(collChange.FieldIndex,collChange.Element);
                                break;
                            case CollOperation.Add:
                                DomainElement newChangedElement = (DomainElement)collChange.Element;
                                if (newChangedElement.World == null) {
                                    AddElement(newChangedElement);
                                }
                                element.BaseAddElement(collChange.FieldIndex,newChangedElement);
                                break;
                        }
                    }
                    // List moves are replayed as all removals, highest position first, then all
                    // insertions, lowest position first, so removing an item never shifts a
                    // position still to be removed and each insertion sees the earlier ones
                    // already placed.
                    if (enchangedElement.ListChanges.Count > 0) {
                        List<IListChange> _listDelChanges = new List<IListChange>();
                        foreach (IListChange lChange in enchangedElement.ListChanges) {
                            if (lChange.Operation == ListOperation.Remove) {
                                _listDelChanges.Add(lChange);
                            }
                        }
                        _listDelChanges.Sort((IListChange ce1, IListChange ce2) => {
                            return ce2.Position - ce1.Position;
                        });
                        List<IListChange> _listAddChanges = new List<IListChange>();
                        foreach (IListChange lChange in enchangedElement.ListChanges) {
                            if (lChange.Operation == ListOperation.Add) {
                                _listAddChanges.Add(lChange);
                            }
                        }
                        _listAddChanges.Sort((IListChange ce1, IListChange ce2) => {
                            return ce1.Position - ce2.Position;
                        });
                        IEnumerable<IListChange> newChanges = _listDelChanges.Concat(_listAddChanges);
                        foreach (IListChange item in newChanges) {
                            switch (item.Operation) {
                                case ListOperation.Remove:
                                    element.BaseRemoveElement(item.FieldIndex, item.Position);
                                    break;
                                case ListOperation.Add:
                                    DomainElement newChangedElement = (DomainElement)item.Element;
                                    if (newChangedElement.World == null) {
                                        AddElement(newChangedElement);
                                    }
                                    element.BaseAddElement(item.FieldIndex, newChangedElement, item.Position);
                                    break;
                            }
                        }
                    }
                } 
                // Reference counts are set straight from the snapshot instead of being derived
                // from the replayed moves.
                UpdatePointersRefCount(history.PointersRefCount, false);
                // Commits the replayed state without writing history, so the redo stack is kept;
                // if verification fails, FVException propagates and the entry stays on the redo
                // stack.
                ConfirmChanges(false);
                // The same entry object moves back to the undo stack, so a later undo replays it
                // once more.
                UndoHistory.Add(RedoHistory[RedoHistory.Count-1]);
                RedoHistory.RemoveAt(RedoHistory.Count - 1);
                return true;
            }
            return false;
        
        }

        /// <summary>
        /// Reverts the most recent confirmed change set and returns false when the undo stack is
        /// empty.
        /// </summary>
        public bool UndoChanges() {
            int count = UndoHistory.Count;
            if (count > 0) {
                UndoRedoHistory history = UndoHistory[count -1];
                List<ChangeElement> changedElements = history.ChangedElements;
                // Reversing undoes elements in the opposite order to how they were recorded; the
                // list stays reversed when the entry moves to the redo stack.
                changedElements.Reverse();
                for (int itemIndex = 0; itemIndex < changedElements.Count; itemIndex++) {
                    ChangeElement enchangedElement = changedElements[itemIndex];
                    IDomainElement element = GetElement(enchangedElement.Key);
                    if (element == null && history.ChangedChildren.ContainsKey(enchangedElement.Key)) {
                        element = history.ChangedChildren[enchangedElement.Key];
                        AddElement(element);
                    }
                    for (int i = 0; i < enchangedElement.StateChanges.Count; i++) {
                        IStateChange stateChange = enchangedElement.StateChanges[i];
                        element.Set(stateChange.FieldIndex, stateChange.OldValue);
                    }
                    // Collection moves are inverted: an element that was removed is re-added,
                    // attached to this world first if it is detached, and one that was added is
                    // removed.
                    for (int i = 0; i < enchangedElement.CollectionChanges.Count; i++) {
                        ICollectionChange collChange = enchangedElement.CollectionChanges[i];
                        switch (collChange.Operation) {
                            case CollOperation.Remove:
                                DomainElement newChangedElement = (DomainElement)collChange.Element;
                                if (newChangedElement.World == null) {
                                    AddElement(newChangedElement);
                                }
                                element.BaseAddElement(collChange.FieldIndex,newChangedElement);
                                break;
                            case CollOperation.Add:
                                DomainElement changedElement = (DomainElement)collChange.Element;
                                element.BaseRemoveElement(collChange.FieldIndex,changedElement);
                                break;
                        }
                    }
                    // List moves are inverted in mirror order to redo: recorded insertions are
                    // removed highest position first, so lower positions stay valid, then recorded
                    // removals are reinserted lowest position first; undoing insertions at 2 and 4
                    // removes 4 and then 2.
                    if (enchangedElement.ListChanges.Count > 0) {
                        List<IListChange> _listDelChanges = new List<IListChange>();
                        foreach (IListChange lChange in enchangedElement.ListChanges) {
                            if (lChange.Operation == ListOperation.Remove) {
                                _listDelChanges.Add(lChange);
                            }
                        }
                        _listDelChanges.Sort((IListChange ce1, IListChange ce2) => {
                            return ce1.Position-ce2.Position;
                        });
                        List<IListChange> _listAddChanges = new List<IListChange>();
                        foreach (IListChange lChange in enchangedElement.ListChanges) {
                            if (lChange.Operation == ListOperation.Add) {
                                _listAddChanges.Add(lChange);
                            }
                        }
                        _listAddChanges.Sort((IListChange ce1, IListChange ce2) => {
                            return ce2.Position-ce1.Position;
                        });
                        IEnumerable<IListChange> newChanges = _listAddChanges.Concat(_listDelChanges);
                        foreach (IListChange item in newChanges) {
                            switch (item.Operation) {
                                    case ListOperation.Remove:
                                    DomainElement newChangedElement = (DomainElement)item.Element;
                                    if (newChangedElement.World == null) {
                                        AddElement(newChangedElement);
                                    }
                                    element.BaseAddElement(item.FieldIndex, newChangedElement,item.Position);
                                    break;
                                case ListOperation.Add:
                                    element.BaseRemoveElement(item.FieldIndex, item.Position);
                                    break;
                            }
                        }
                    }
                }
                // Restores each pointed-to element's reference count to the value it had before
                // the change.
                UpdatePointersRefCount(history.PointersRefCount, true);
                // Commits the reverted state without writing history, so the redo stack stays
                // intact; a failed verification throws FVException before the entry moves.
                ConfirmChanges(false);
                // Move the entry only after the commit, so the history stacks change only when the
                // replay has been confirmed.
                RedoHistory.Add(UndoHistory[UndoHistory.Count-1]);
                UndoHistory.RemoveAt(UndoHistory.Count - 1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the reference count of every element this one points to, through
        /// DomainElement.IncrementRefCount.
        /// </summary>
        private void UpdatePointers(DomainElement elem) {
            IEnumerable<IDomainElement> items = elem.GetPointers();
            foreach (IDomainElement item in items) {
                DomainElement.IncrementRefCount(item);
            }
        }

        /// <summary>
        /// Assigns RefCount directly from the snapshot: OldValue when undoing and NewValue when
        /// redoing.
        /// </summary>
        private void UpdatePointersRefCount(IDictionary<DomainElement, UndoRedoRefCount> pointersCount,bool isUndo) {
            foreach (KeyValuePair<DomainElement, UndoRedoRefCount> item in pointersCount) {
                DomainElement element = item.Key;
                UndoRedoRefCount value = item.Value;
                element.RefCount = isUndo ? value.OldValue : value.NewValue;
            }
        }

        /// <summary>
        /// For each element the given one points to, records its current RefCount as NewValue and
        /// OldRefCount as OldValue; a later call for the same target overwrites the earlier record.
        /// </summary>
        private void GetPointersRefCount(DomainElement elem, ref Dictionary<DomainElement, UndoRedoRefCount> pointersCount) {
            IEnumerable<IDomainElement> items = elem.GetPointers();
            // Each pointer is cast to DomainElement, so a pointer of any other element type makes
            // the cast throw.
            foreach (DomainElement item in items) {
                if (pointersCount.ContainsKey(item)) {
                    pointersCount[item] = new UndoRedoRefCount { NewValue = item.RefCount, OldValue = item.OldRefCount };
                } else {
                    pointersCount.Add(item, new UndoRedoRefCount { NewValue = item.RefCount, OldValue = item.OldRefCount });
                }
            }
        }

        /// <summary>
        /// Collects the element's children by key; when a key is seen again, the later element
        /// replaces the earlier one.
        /// </summary>
        private void GetChildrenElements(DomainElement elem, ref Dictionary<string, DomainElement> changedChildrenElements) {
            IEnumerable<IDomainElement> items = elem.GetChildren();
            foreach (DomainElement item in items) {
                string key = item.GetKey();
                if (!changedChildrenElements.ContainsKey(key)) {
                    changedChildrenElements.Add(key, item);
                } else {
                    changedChildrenElements[key] = item;
                }
            }
        }

        public void ConfirmChanges() {
            ConfirmChanges(true);
        }

        /// <summary>
        /// Order matters: verify first so nothing is touched on failure, snapshot the pending
        /// changes, and only then commit elements, which is when pending change data stops being
        /// reported.
        /// </summary>
        public void ConfirmChanges(bool isToSaveHistory) {
            if (!VerifyChanges()) {
                throw new FVException();
            }
            OnBeforeConfirm(isToSaveHistory);

            // A new confirmed change makes earlier undone steps unreachable, so the redo stack is
            // replaced with an empty list; undo and redo pass false and keep it.
            if (isToSaveHistory) {
                RedoHistory = new List<UndoRedoHistory>();
            }

            // Deleted elements are confirmed before created ones, and the collection then clears
            // its Added and Removed sets, which empties both views.
            if (_elements.IsChanged()) {
                foreach (IDomainElement element in DeletedElements) {
                    element.ConfirmChanges();
                    OnElementDeleteConfirmed(element);
                }
                foreach (IDomainElement element in CreatedElements) {
                    element.ConfirmChanges();
                    OnElementCreateConfirmed(element);
                }
                _elements.ConfirmChanges();
            }
            // Here the confirmed event fires before the element commits, while in CancelChanges
            // the element is rolled back first and the event follows.
            foreach (IDomainElement element in ChangedElements) {
                OnElementChangeConfirmed(element);
                element.ConfirmChanges();
            }
            StopChanges();
        }

        public void CancelChanges() {
            CancelChanges(true);
        }

        /// <summary>
        /// Rolls back pending work without touching either history stack: changed elements first,
        /// then created and deleted ones, and finally the collection's own tracking.
        /// </summary>
        public void CancelChanges(bool isToWrite) {
            OnBeforeCancel(isToWrite);
            foreach (IDomainElement element in ChangedElements) {
                element.CancelChanges();
                OnElementChangeCanceled(element);
            }
            if (_elements.IsChanged()) {
                foreach (IDomainElement element in CreatedElements) {
                    // Created elements leave the type index here; the collection cancel below
                    // drops them from the main set.
                    _typeElements[element.ElementType.Name].Remove(element.GetKey());
                    element.CancelChanges();
                    OnElementCreateCanceled(element);
                }
                foreach (IDomainElement element in DeletedElements) {
                    // Deleted elements are put back into the type index and reattached to this
                    // world, undoing what RemoveElement did.
                    _typeElements[element.ElementType.Name][element.GetKey()] = element;
                   
                    DomainElement de = null;
                    try { de = (DomainElement)element; }
                    catch { };
                    
                    de.World = this;
                    element.CancelChanges();
                    OnElementDeleteCanceled(element);
                }
                _elements.CancelChanges();
            }
            
            StopChanges();
        }

        /// <summary>
        /// Stops at the first element that fails its check: changed elements use VerifyChanges,
        /// created ones VerifyCreate and deleted ones VerifyDelete.
        /// </summary>
        public bool VerifyChanges() {
            foreach (IDomainElement element in _changedElements.Values) {
                if (!element.VerifyChanges()) return false;
            }
            if (_elements.IsChanged()) {
                foreach (IDomainElement element in _elements.Added) {
                    if (!element.VerifyCreate()) return false;
                }
                foreach (IDomainElement element in _elements.Removed) {
                    if (!element.VerifyDelete()) return false;
                }
            }
            return true;
        }
    }
}
