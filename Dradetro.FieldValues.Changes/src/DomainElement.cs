/*
 * Holds an element's field values in a State object indexed by its type's fields, and tracks
 * changes so they can be confirmed or cancelled together. Construction fills that state from the
 * type's statefull fields, with a tracked list or collection for each multi-valued reference
 * field, and may register the element with a world. Setting references and adding or removing
 * elements keep the targets' RefCount, Parent and world membership in step, and delete owned
 * children once they are dropped. StartChanges runs before each change so the world hears of the
 * first change to an existing element. ConfirmChanges runs the Verify hooks and then confirms
 * every changeable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Changes
{
    [Serializable()]
    public class DomainElement : IDomainElement
    {
        /// <summary>
        /// Backing field of the protected State property: current and old values of every field,
        /// addressed by field position.
        /// </summary>
        internal State _state;

        /// <summary>
        /// Not serialized, so a deserialized element comes back with IsDetached true until World is
        /// assigned.
        /// </summary>
        [NonSerialized]
        private IDomainWorld _world;
        private IElementType _type;
        /// <summary>
        /// Either "TypeName:id" built by the id overloads or the key passed in; Set compares
        /// children by this value.
        /// </summary>
        private string _key;

        /// <summary>
        /// Everything IsChanged, ConfirmChanges and CancelChanges walk: State, _refCount, then one
        /// entry per list or collection field, in field order.
        /// </summary>
        internal List<IChangeable> _changeables;
        private bool _isPersistent;
        /// <summary>
        /// Number of references other DomainElements hold to this one; kept as a StateValue so it
        /// is confirmed or cancelled with the rest of the element.
        /// </summary>
        private StateValue _refCount;

        /// <summary>
        /// The world's AddElement runs before _world is assigned, so during that call this element
        /// still reports IsDetached and World is null.
        /// </summary>
        public DomainElement(IDomainWorld world, IElementType elementType, Int32 id)
        {
            Constructor(elementType, id);

            world.AddElement(this);
            _world = world;
        }

        public DomainElement(IDomainWorld world, IElementType elementType, string key)
        {
            // A string key carries no numeric part, so Id is fixed at 0.
            Id = 0;

            Constructor(elementType, key);

            world.AddElement(this);
            _world = world;
        }

        /// <summary>
        /// Leaves the element detached; assigning World later attaches it and runs AfterCreate.
        /// </summary>
        public DomainElement(IElementType elementType, string key)
        {
            Constructor(elementType, key);
        }

        public DomainElement(IElementType elementType, Int32 id)
        {
            Constructor(elementType, id);
        }

        /// <summary>
        /// Chains to the (world, key) constructor, so the type is looked up again from the key's
        /// prefix through world.Model; GetNewKey must return a "Name:number" key for that parse to
        /// work.
        /// </summary>
        public DomainElement(IDomainWorld world, IElementType elementType)
            : this(world, world.GetNewKey(elementType.Name))
        {
        }

        public DomainElement(IDomainWorld world, string key)
        {
            // Splits at the last colon: "Order:7" gives type name "Order" and id 7. With no colon,
            // i is -1 and Substring throws; a non-numeric suffix makes Int32.Parse throw
            // FormatException.
            int i = key.LastIndexOf(':');
            IElementType elementType = world.Model.GetElementType(key.Substring(0, i));
            int id = Int32.Parse(key.Substring(i + 1));

            Constructor(elementType, id);

            world.AddElement(this);
            _world = world;
        }

        /// <summary>
        /// Returns the live list, so callers see lists and collections added during construction.
        /// </summary>
        public ICollection<IChangeable> Changeables 
        {
            get { return _changeables; }
        }

        public Int32 Id { get; private set; }

        public bool IsDeleted { get; private set; }

        public bool IsDetached { get { return _world == null; } }

        public bool IsNew { get; private set; }

        /// <summary>
        /// Assigned by SetChild when this element is placed in a child reference field of another
        /// DomainElement.
        /// </summary>
        public IElement Parent { get; internal set; }

        protected State State 
        {
            get { return _state; }
            private set { _state = value; }
        }
        
        /// <summary>
        /// Determina se o elemento pertence ao mondo em questao
        /// </summary>
        [XmlIgnore]
        public IDomainWorld World
        {
            get { return _world; }
            // Non-null on a live element runs AfterCreate; non-null on a deleted element only
            // clears IsDeleted without touching reference counts; null runs AfterDelete. Assigning
            // the current world does nothing, so each transition runs once.
            set
            {
                if (_world == value) return; // Ja foi tratado ou deve ficar descoordenado

                _world = value;
                if (value != null)
                {
                    if (!IsDeleted)
                        AfterCreate();
                    else
                        IsDeleted = false;
                }
                else
                    AfterDelete();
            }
        }

        /// <summary>
        /// Returns true at once if already deleted. Otherwise asks the world to remove the element;
        /// the result is true only if that led to World being set to null, since AfterDelete is the
        /// only place IsDeleted becomes true. A detached element returns false.
        /// </summary>
        public bool Delete()
        {
            if (IsDeleted) return true;

            if (_world != null)
            {
                _world.RemoveElement(this);
            }
            return IsDeleted;
        }

        /// <summary>
        /// Delegates to State, so list, collection and RefCount changes are reported by the methods
        /// below, not here.
        /// </summary>
        public IEnumerable<IStateChange> GetChanges()
        {
            return State.GetChanges();
        }

        /// <summary>
        /// Yields elements held in child reference fields; single-element fields give zero or one
        /// item through GetElements.
        /// </summary>
        public IEnumerable<IDomainElement> GetChildren()
        {
            for (int i = 0; i < _type.FieldCount; i++)
            {
                IField field = _type.GetField(i);
                if (field.IsStatefull)
                {
                    IFieldType fieldType = field.FieldType;
                    if (fieldType.IsReference)
                    {
                        IReference reference = (IReference)fieldType;
                        if (reference.IsChild)
                        {
                            foreach (IElement elem in GetElements(i))
                                yield return (IDomainElement)elem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Concatenates GetCollectionChanges over every index the type reports as a collection.
        /// </summary>
        public IEnumerable<ICollectionChange> GetCollectionChanges()
        {
            foreach (int collFieldIndex in _type.GetCollectionIndexes())
            {
                foreach (ICollectionChange collChange in GetCollectionChanges(collFieldIndex))
                    yield return collChange;
            }
        }

        /// <summary>
        /// For a changed collection, every removal is yielded before every addition.
        /// </summary>
        public IEnumerable<ICollectionChange> GetCollectionChanges(int collFieldIndex)
        {
            IElementCollection collection = Get<IElementCollection>(collFieldIndex);
            if (collection.IsChanged())
            {
                foreach (IElement elem in collection.Removed)
                    yield return new CollectionChange(collFieldIndex, CollOperation.Remove, elem);

                foreach (IElement elem in collection.Added)
                    yield return new CollectionChange(collFieldIndex, CollOperation.Add, elem);
            }
        }

        public IEnumerable<ICollectionChange> GetCollectionChanges(string collFieldName)
        {
            return GetCollectionChanges(_type.GetIndex(collFieldName));
        }

        public IEnumerable<IListChange> GetListChanges()
        {
            foreach (int listFieldIndex in _type.GetListIndexes())
            {
                foreach (IListChange listChange in GetListChanges(listFieldIndex))
                    yield return listChange;
            }
        }

        /// <summary>
        /// Removal positions come from _oldElems, the contents before this change cycle; addition
        /// positions from the current list. IndexOf finds the first match, so duplicates share one
        /// position. The cast needs the list CreateList builds.
        /// </summary>
        public IEnumerable<IListChange> GetListChanges(int listFieldIndex)
        {
            IElementList list = Get<IElementList>(listFieldIndex);
            if (list.IsChanged())
            {
                ElementList<IElement> el = (ElementList<IElement>)list;
                foreach (IElement elem in list.Removed)
                    yield return new ListChange(listFieldIndex, ListOperation.Remove, elem, el._oldElems.IndexOf(elem));
                
                foreach (IElement elem in list.Added)
                    yield return new ListChange(listFieldIndex, ListOperation.Add, elem, el.IndexOf(elem));
            }
        }

        public IEnumerable<IListChange> GetListChanges(string listFieldName)
        {
            return GetListChanges(_type.GetIndex(listFieldName));
        }

        /// <summary>
        /// Non-child references only; list fields contribute DiferentElements, other fields go
        /// through GetElements.
        /// </summary>
        public IEnumerable<IDomainElement> GetPointers()
        {
            for (int i = 0; i < _type.FieldCount; i++)
            {
                IField field = _type.GetField(i);
                if (field.IsStatefull)
                {
                    IFieldType fieldType = field.FieldType;
                    if (fieldType.IsReference)
                    {
                        IReference reference = (IReference)fieldType;
                        if (!reference.IsChild)
                        {
                            if (reference.IsList)
                            {
                                IElementList elementList = Get<IElementList>(i);
                                foreach (IElement elem in elementList.DiferentElements)
                                    yield return (IDomainElement)elem;
                            }
                            else
                            {
                                foreach (IElement elem in GetElements(i))
                                    yield return (IDomainElement)elem;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like GetPointers but includes child fields; this is the set IncrementReferences and
        /// DecrementReferences walk.
        /// </summary>
        public IEnumerable<IDomainElement> GetReferences()
        {
            for (int i = 0; i < _type.FieldCount; i++)
            {
                IField field = _type.GetField(i);
                if (field.IsStatefull)
                {
                    IFieldType fieldType = field.FieldType;
                    if (fieldType.IsReference)
                    {
                        IReference reference = (IReference)fieldType;
                        if (reference.IsList)
                        {
                            IElementList elementList = Get<IElementList>(i);
                            foreach (IElement elem in elementList.DiferentElements)
                                yield return (IDomainElement)elem;
                        }
                        else
                        {
                            foreach (IElement elem in GetElements(i))
                                yield return (IDomainElement)elem;
                        }
                    }
                }
            }
        }

        #region Novos Metodos

        /// <summary>
        /// Override point for collection fields. BaseAddElement and BaseRemoveElement record field
        /// indexes only on ElementCollection&lt;IDomainElement&gt;, so another type skips that
        /// bookkeeping.
        /// </summary>
        protected virtual IElementCollection CreateCollection(int fieldIndex)
        {
            IReference reference = (IReference)_type.GetField(fieldIndex).FieldType;
            return new ElementCollection<IDomainElement>(reference.RefType);
        }

        /// <summary>
        /// Override point for list fields. GetListChanges casts the stored value to
        /// ElementList&lt;IElement&gt;, so a different type makes it throw.
        /// </summary>
        protected virtual IElementList CreateList(int fieldIndex)
        {
            IReference reference = (IReference)_type.GetField(fieldIndex).FieldType;
            return new ElementList<IElement>(reference.RefType);
        }

        /// <summary>
        /// Counts this element's references on each target, then adds to the world any target
        /// changed since the last confirm that has no world. The null check is needed because a
        /// cleared single-element field yields null.
        /// </summary>
        private void AfterCreate()
        {
            IncrementReferences();
            foreach (IDomainElement elem in GetNewReferences())
            {
                if ((elem != null) && (elem.World == null))
                    _world.AddElement(elem);
            }
        }

        /// <summary>
        /// References are released before children are deleted, and IsDeleted is set last.
        /// </summary>
        private void AfterDelete()
        {
            DecrementReferences();
            DeleteChildren();
            IsDeleted = true;
        }

        /// <summary>
        /// Id 7 on type "Order" gives key "Order:7".
        /// </summary>
        private void Constructor(IElementType elementType, int id)
        {
            Id = id;
            Constructor(elementType, String.Format("{0}:{1}", elementType.Name, id));
        }

        private void Constructor(IElementType elementType, string key)
        {
            _type = elementType;
            _key = key;
            _isPersistent = _type.IsPersistent;
            // A fresh State per element; _refCount starts at 0 so VerifyDelete passes until
            // something references it.
            State = new State(elementType);

            _refCount = new StateValue(0);

            _changeables = new List<IChangeable>() { State, _refCount };

            // Only statefull fields get state; for list or collection references the slot holds
            // the tracking object itself, which is also registered as a changeable.
            for (int fieldIndex = 0; fieldIndex < _type.FieldCount; fieldIndex++)
            {
                IField field = _type.GetField(fieldIndex);
                if (field.IsStatefull)
                {
                    IFieldType fieldType = field.FieldType;
                    if (fieldType.IsReference)
                    {
                        IReference reference = (IReference)fieldType;
                        if (reference.IsList)
                        {
                            IElementList list = CreateList(fieldIndex);
                            State.Set(fieldIndex, list);
                            _changeables.Add(list);
                        }
                        else if (reference.IsCollection)
                        {
                            IElementCollection collection = CreateCollection(fieldIndex);
                            State.Set(fieldIndex, collection);
                            _changeables.Add(collection);
                        }
                    }

                    // The field's own default is applied after the type default, so it wins when
                    // both exist.
                    if (field.FieldType.Default != null)
                        State.Set(fieldIndex, field.FieldType.Default);

                    if (field.Default != null)
                        State.Set(fieldIndex, field.Default);
                }
            }

            // Confirming here makes defaults and empty collections the baseline, so a new element
            // is not reported as changed.
            State.ConfirmChanges();

            IsNew = true;
            IsDeleted = false;
        }

        /// <summary>
        /// Any exception, including a failed cast for an element of another class or a null
        /// element, is swallowed and the element is skipped.
        /// </summary>
        private static void DecrementRefCount(IElement element)
        {
            try
            {
                ((DomainElement)element).RefCount--;
            }
            catch
            {
            }
        }

        private void DecrementReferences()
        {
            foreach (IDomainElement reference in GetReferences())
                DecrementRefCount(reference);
        }

        private void DeleteChildren()
        {
            foreach (IDomainElement child in GetChildren())
                child.Delete();
        }

        private IReference GetReferenceType(int fieldIndex)
        {
            return (IReference)_type.GetField(fieldIndex).FieldType;
        }

        /// <summary>
        /// Same swallowing as DecrementRefCount; internal so other types in this assembly can count
        /// a reference.
        /// </summary>
        internal static void IncrementRefCount(IElement element)
        {
            try
            {
                ((DomainElement)element).RefCount++;
            }
            catch
            {
            }
        }

        private void IncrementReferences()
        {
            foreach (IDomainElement reference in GetReferences())
                IncrementRefCount(reference);
        }

        /// <summary>
        /// Elements of another class, or null, are left without a Parent.
        /// </summary>
        private void SetChild(IElement element)
        {
            try
            {
                ((DomainElement)element).Parent = this;
            }
            catch
            {
            }
        }

        /// <summary>
        /// For single-element fields changed since the last confirm, yields the current value,
        /// which may be null; for other reference fields yields the collection's Added items.
        /// </summary>
        internal IEnumerable<IDomainElement> GetNewReferences()
        {
            for (int i = 0; i < _type.FieldCount; i++)
            {
                IField field = _type.GetField(i);
                if (field.IsStatefull)
                {
                    IFieldType fieldType = field.FieldType;
                    if (fieldType.IsReference)
                    {
                        IReference reference = (IReference)fieldType;
                        if (reference.IsElement)
                        {
                            if (State.IsChanged(i))
                                yield return Get<IDomainElement>(i);
                        }
                        else
                        {
                            IElementCollection collection = Get<IElementCollection>(i);
                            if (collection.IsChanged())
                            {
                                foreach (IElement element in collection.Added)
                                    yield return (IDomainElement)element;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region IDomainElement Members

        public string GetKey()
        {
            return _key;
        }

        public IElementType ElementType
        {
            get { return _type; }
        }

        public bool IsPersistent
        {
            // Copied from the element type when constructed; subclasses may change it through the
            // protected setter.
            get { return _isPersistent; }
            protected set { _isPersistent = value; }
        }

        public virtual bool VerifyCreate()
        {
            return true;
        }

        /// <summary>
        /// Setting an equal value is ignored. StartChanges runs before the write because it does
        /// nothing once IsChanged is true, so writing first would keep the world from hearing of
        /// the change.
        /// </summary>
        public int RefCount
        {
            get { return _refCount.Get<int>(); }
            internal set
            {
                if (value != RefCount)
                {
                    StartChanges();
                    _refCount.Set(value);
                }
            }
        }

        /// <summary>
        /// Before any change this cycle, equals RefCount.
        /// </summary>
        public int OldRefCount
        {
            get
            {
                if (!_refCount.IsChanged()) return RefCount;
                return _refCount.GetOld<int>();
            }
        }

        /// <summary>
        /// Throws FVException naming the key and count if anything still references this element,
        /// so the base version never returns false.
        /// </summary>
        public virtual bool VerifyDelete()
        {
            if (RefCount != 0)
                throw new FVException(String.Format(Resource.VerifyDelete, _key, RefCount));
            return true;
        }

        /// <summary>
        /// Resolves all but the last dotted segment: "Customer.Address.City" returns the Address
        /// element with fieldName "City". A path starting with a dot is treated as a plain field
        /// name. A null element before the last hop makes the next Get throw.
        /// </summary>
        private static IElement GetPath(IElement element, string fieldPath, out string fieldName)
        {
            int i = fieldPath.IndexOf('.');
            if (i > 0)
            {
                IElement elem = element.Get<IElement>(fieldPath.Substring(0, i));
                return GetPath(elem, fieldPath.Substring(i + 1), out fieldName);
            }

            fieldName = fieldPath;
            return element;
        }

        public T Get<T>(string fieldPath)
        {
            string fieldName;
            IElement element = GetPath(this, fieldPath, out fieldName);
            // Only a null owner of the final field yields default(T); Set and GetOld have no such
            // check.
            if (element != null)
                return element.Get<T>(element.ElementType.GetIndex(fieldName));

            return default(T);
        }

        public void Set<T>(string fieldPath, T value)
        {
            string fieldName;
            IElement element = GetPath(this, fieldPath, out fieldName);
            element.Set<T>(element.ElementType.GetIndex(fieldName), value);
        }

        /// <summary>
        /// Throws FVException when the field is not readable.
        /// </summary>
        public virtual T Get<T>(int fieldIndex)
        {
            if (!_type.GetField(fieldIndex).AllowRead)
                throw new FVException();

            return State.Get<T>(fieldIndex);
        }

        public virtual void Set<T>(int fieldIndex, T value)
        {
            // Throws FVException when the field is not writable.
            if (!_type.GetField(fieldIndex).AllowWrite)
                throw new FVException();

            // Called even when the same reference is set again and nothing changes.
            StartChanges();

            IFieldType fieldType = _type.GetField(fieldIndex).FieldType;
            if (fieldType.IsReference)
            {
                IReference reference = (IReference)fieldType;
                if (reference.IsElement)
                {
                    IDomainElement oldValue = Get<IDomainElement>(fieldIndex);
                    // A value that is not an IDomainElement makes this cast throw
                    // InvalidCastException.
                    IDomainElement newValue = (IDomainElement)(object)value;
                    
                    // verifica se ja nao foi setado
                    if (oldValue != null)
                        if (newValue != null)
                            if (ReferenceEquals(oldValue,newValue))
                                return;

                    // Deleta magica dos filhos
                    if (reference.IsChild)
                    {
                        // For child fields: a replacement with a different key deletes the old
                        // child and parents the new one; a different instance with the same key
                        // does neither; clearing the field deletes the old child; filling an empty
                        // field parents the new one.
                        if (oldValue != null)
                            // se substituindo valor
                            if (newValue != null)
                                // se mesmo registro, nao faz nada
                                if (newValue.GetKey() != oldValue.GetKey())
                                {
                                    // caso contrario deleta o filho antigo
                                    // ou registro for diferente do original
                                    // deleta
                                    oldValue.Delete();
                                    // e atualiza o parent
                                    SetChild(newValue);
                                }
                                else;
                            else
                                // se apagando o valor do campo
                                oldValue.Delete();
                        else
                            if (newValue != null)
                                // setando o parent
                                SetChild(newValue);
                    }
                    // Stored even when the key is unchanged, so the field then holds the new
                    // instance.
                    State.Set(fieldIndex, newValue);

                    // A partir daqui tudo passa a ser trancacao
                    if (_world != null)
                    {
                        // Reference counts and world membership change only on an attached
                        // element; a detached one catches up in AfterCreate when attached.
                        if (newValue != null)
                        {
                            if (!ReferenceEquals(newValue.World, _world))
                                _world.AddElement(newValue);

                            IncrementRefCount(newValue);
                        }

                        if (oldValue != null)
                            DecrementRefCount(oldValue);
                    }
                }
                else
                    throw new FVException(Resource.CannotInstantiateCollections);
            }
            else
                State.Set(fieldIndex, value);
        }

        public T GetOld<T>(string fieldPath)
        {
            string fieldName;
            IElement element = GetPath(this, fieldPath, out fieldName);
            return element.GetOld<T>(element.ElementType.GetIndex(fieldName));
        }

        /// <summary>
        /// No AllowRead check, unlike Get.
        /// </summary>
        public T GetOld<T>(int fieldIndex)
        {
            return State.GetOld<T>(fieldIndex);
        }

        /// <summary>
        /// Tells the world only on the first change of a cycle and only for an element that is
        /// attached and not new.
        /// </summary>
        public void StartChanges()
        {
            if (IsChanged()) return;

            if ((!IsNew) && (_world != null))
                _world.ChangeElement(this);
        }

        /// <summary>
        /// Clearing IsNew after confirm or cancel means later changes notify the world through
        /// StartChanges.
        /// </summary>
        private void StopChanges()
        {
            IsNew = false;
        }

        public bool IsChanged()
        {
            foreach (IChangeable c in _changeables)
            {
                if (c.IsChanged()) return true;
            }
            return false;
        }

        /// <summary>
        /// Deleted elements are checked by VerifyDelete and detached without confirming their
        /// changeables. New elements run VerifyCreate, others VerifyChanges; any failure throws
        /// before anything is confirmed.
        /// </summary>
        public void ConfirmChanges()
        {
            if (IsDeleted)
            {
                if (!VerifyDelete()) throw new FVException();

                // Assigns the field directly, so the World setter and AfterDelete do not run
                // again.
                _world = null;
                return;
            }

            if (IsNew)
            {
                if (!VerifyCreate())
                {
                    _world = null;
                    throw new FVException();
                }
            }
            else
            {
                if (!VerifyChanges()) throw new FVException();
            }

            foreach (IChangeable c in _changeables)
                c.ConfirmChanges();

            StopChanges();
        }

        /// <summary>
        /// Rolls back every changeable, including RefCount and list contents, and also clears
        /// IsNew.
        /// </summary>
        public void CancelChanges()
        {
            foreach (IChangeable c in _changeables)
                c.CancelChanges();

            StopChanges();
        }

        public virtual bool VerifyChanges()
        {
            return State.VerifyChanges();
        }

        public bool IsChanged(string fieldName)
        {
            return IsChanged(_type.GetIndex(fieldName));
        }

        public void AddElement(string fieldName, IElement element)
        {
            AddElement(_type.GetIndex(fieldName), element);
        }

        public void AddElement(string fieldName, IElement element, int index)
        {
            AddElement(_type.GetIndex(fieldName), element, index);
        }

        public void MoveElement(string fieldName, int fromIndex, int toIndex)
        {
            MoveElement(_type.GetIndex(fieldName), fromIndex, toIndex);
        }

        public bool RemoveElement(string fieldName, IElement element)
        {
            return RemoveElement(_type.GetIndex(fieldName), element);
        }

        public void RemoveElement(string fieldName, int index)
        {
            RemoveElement(_type.GetIndex(fieldName), index);
        }

        public virtual void ClearElements(string fieldName)
        {
            ClearElements(_type.GetIndex(fieldName));
        }

        /// <summary>
        /// Also calls ResetKey on the world, so the element must be attached.
        /// </summary>
        public virtual void ClearElements(string fieldName, string entityTypeFieldName)
        {
            ClearElements(_type.GetIndex(fieldName));
            _world.ResetKey(entityTypeFieldName);
        }

        public IElement GetElement(string fieldName, string key)
        {
            return GetElement(_type.GetIndex(fieldName), key);
        }

        public IElement GetElement(string fieldName, int listIndex)
        {
            return GetElement(_type.GetIndex(fieldName), listIndex);
        }

        public IElement GetElement(string fieldName)
        {
            return GetElement(_type.GetIndex(fieldName));
        }

        public IEnumerable<IElement> GetElements(string fieldName)
        {
            return GetElements(_type.GetIndex(fieldName));
        }

        public ICollection<IElement> GetCollection(string fieldName)
        {
            return GetCollection(_type.GetIndex(fieldName));
        }

        public IList<IElement> GetList(string fieldName)
        {
            return GetList(_type.GetIndex(fieldName));
        }

        public int GetCount(string fieldName)
        {
            return GetCount(_type.GetIndex(fieldName));
        }

        public int GetCount(string fieldName, string key)
        {
            return GetCount(_type.GetIndex(fieldName), key);
        }

        public IElement CreateElement(string fieldName)
        {
            return CreateElement(_type.GetIndex(fieldName));
        }

        /// <summary>
        /// Scalars and single-element references are judged by State; lists and collections by
        /// their own tracking, because their State slot keeps the same object.
        /// </summary>
        public bool IsChanged(int fieldIndex)
        {
            IField field = _type.GetField(fieldIndex);
            IFieldType fieldType = field.FieldType;
            IReference reference = null;
            if (fieldType.IsReference)
                reference = (IReference)fieldType;

            if ((reference == null) || ((fieldType.IsReference) && (reference.IsElement)))
                return State.IsChanged(fieldIndex);

            IElementCollection collection = State.Get<IElementCollection>(fieldIndex);
            return (collection.IsChanged());
        }

        /// <summary>
        /// Appends to a collection, or to the end of a list. BeforeAdd can veto before anything
        /// changes.
        /// </summary>
        public void BaseAddElement(int fieldIndex, IElement element)
        {
            if (!BeforeAdd(fieldIndex, element)) return;

            StartChanges();

            IElementCollection list = Get<IElementCollection>(fieldIndex);
            // Taken before Add: true means the element was already held, so its count is not
            // raised again.
            bool isReference = list.Contains(element);

            list.Add(element);
            if (list is ElementCollection<IDomainElement>)
            {
                ElementCollection<IDomainElement> el = (ElementCollection<IDomainElement>)list;
                el.AddedFieldIndexs.Add(fieldIndex);
            }

            if (GetReferenceType(fieldIndex).IsChild)
                SetChild(element);

            if (_world != null)
            {
                IDomainElement domainElement = (IDomainElement)element;

                // Here the world is updated even for an element already held; the indexed overload
                // skips that.
                if (!ReferenceEquals(domainElement.World, _world))
                    _world.AddElement(domainElement);

                if (!isReference)
                    IncrementRefCount(element);
            }

            AfterAdd(fieldIndex, element);
        }

        /// <summary>
        /// Inserts into a list at index; unlike the other overload it records no field index.
        /// </summary>
        public virtual void BaseAddElement(int fieldIndex, IElement element, int index)
        {
            if (!BeforeAdd(fieldIndex, element)) return;

            StartChanges();

            IElementList list = Get<IElementList>(fieldIndex);
            bool isReference = list.Contains(element);

            list.Insert(index, element);


            if (GetReferenceType(fieldIndex).IsChild)
                SetChild(element);

            if (_world != null)
            {
                if (!isReference)
                {
                    IDomainElement domainElement = (IDomainElement)element;

                    if (!ReferenceEquals(domainElement.World, _world))
                        _world.AddElement(domainElement);

                    IncrementRefCount(element);
                }
            }

            AfterAdd(fieldIndex, element);
        }

        public virtual void AddElement(int fieldIndex, IElement element)
        {
            BaseAddElement(fieldIndex, element);
        }

        public virtual void AddElement(int fieldIndex, IElement element, int index)
        {
            BaseAddElement(fieldIndex, element, index);
        }

        /// <summary>
        /// Out-of-range indexes are ignored without starting changes. toIndex is a position in the
        /// final list: moving 0 to 2 in [A,B,C] gives [B,C] then [B,C,A]. Reference counts are not
        /// touched.
        /// </summary>
        public void MoveElement(int fieldIndex, int fromIndex, int toIndex)
        {
            IElementList list = Get<IElementList>(fieldIndex);
            if ((fromIndex < 0) || (fromIndex >= list.Count)) return;
            if ((toIndex < 0) || (toIndex >= list.Count)) return;

            StartChanges();

            IElement element = list[fromIndex];

            list.RemoveAt(fromIndex);
            list.Insert(toIndex, element);

            AfterMove(fieldIndex, fromIndex, toIndex);
        }

        protected virtual void AfterMove(int fieldIndex, int fromIndex, int toIndex)
        {
        }

        protected virtual bool BeforeAdd(int fieldIndex, IElement element)
        {
            return true;
        }

        protected virtual void AfterAdd(int fieldIndex, IElement element)
        {
        }

        /// <summary>
        /// The element is read before BeforeRemove so the hook can inspect it.
        /// </summary>
        public virtual void BaseRemoveElement(int fieldIndex, int index)
        {
            IReference reference = (IReference)_type.GetField(fieldIndex).FieldType;
            IElementList list = Get<IElementList>(fieldIndex);
            IDomainElement element = (IDomainElement)list[index];
            if (!BeforeRemove(fieldIndex, element)) return;

            StartChanges();

            list.RemoveAt(index);
            // Removing from a child field deletes the element itself.
            if (reference.IsChild)
                element.Delete();

            if (_world != null)
            {
                // The count drops only when no other occurrence remains, matching the single
                // increment per distinct element on add.
                if (!list.Contains(element))
                    DecrementRefCount(element);
            }

            AfterRemove(fieldIndex, element);
        }

        /// <summary>
        /// BeforeRemove is consulted before the collection is fetched. StartChanges runs even if
        /// the element is not found and false is returned.
        /// </summary>
        public bool BaseRemoveElement(int fieldIndex, IElement element)
        {
            if (!BeforeRemove(fieldIndex, element)) return false;

            IElementCollection list = Get<IElementCollection>(fieldIndex);
            StartChanges();

            if (list.Remove(element))
            {
                if (list is ElementCollection<IDomainElement>)
                {
                    ElementCollection<IDomainElement> el = (ElementCollection<IDomainElement>)list;
                    el.RemovedFieldIndexs.Add(fieldIndex);
                }
                else
                    if (list is ElementList<IElement>)
                    {
                        ElementList<IElement> el = (ElementList<IElement>)list;
                        // Records where the element sat before this cycle, from _oldElems.
                        FieldIndexPosition fip = new FieldIndexPosition()
                        {
                            FieldIndex = fieldIndex,
                            Position = el._oldElems.IndexOf(element)
                        };
                        el.RemovedFieldIndexPosition.Add(fip);
                    }

                if (((IReference)_type.GetField(fieldIndex).FieldType).IsChild)
                    ((IDomainElement)element).Delete();

                if (_world != null)
                    if (!list.Contains(element))
                        DecrementRefCount(element);

                AfterRemove(fieldIndex, element);
                return true;
            }
            return false;
        }

        public virtual void RemoveElement(int fieldIndex, int index)
        {
            BaseRemoveElement(fieldIndex, index);
        }

        public virtual bool RemoveElement(int fieldIndex, IElement element)
        {
            return BaseRemoveElement(fieldIndex, element);
        }

        /// <summary>
        /// Fields that are neither list nor collection are left unchanged.
        /// </summary>
        public virtual void ClearElements(int fieldIndex)
        {
            IReference reference = (IReference)_type.GetField(fieldIndex).FieldType;
            if (reference.IsList)
            {
                // Each pass removes position 0, so every BeforeRemove call must allow it for the
                // loop to finish.
                IElementList list = Get<IElementList>(fieldIndex);
                while (list.Count > 0) RemoveElement(fieldIndex, 0);
            }
            else if (reference.IsCollection)
            {
                // Copied first because each removal changes the collection being walked.
                List<IElement> elems = GetElements(fieldIndex).ToList();
                foreach (IElement elem in elems)
                    RemoveElement(fieldIndex, elem);
            }
        }

        protected virtual bool BeforeRemove(int fieldIndex, IElement element)
        {
            return true;
        }

        protected virtual void AfterRemove(int fieldIndex, IElement element)
        {
        }

        public virtual IElement GetElement(int fieldIndex, string key)
        {
            IElementCollection list = Get<IElementCollection>(fieldIndex);
            return list.GetElement(key);
        }

        public virtual IElement GetElement(int fieldIndex, int listIndex)
        {
            IElementList list = Get<IElementList>(fieldIndex);
            return list[listIndex];
        }

        public IElement GetElement(int fieldIndex)
        {
            return Get<IElement>(fieldIndex);
        }

        /// <summary>
        /// Single-element fields yield their value when non-null; other fields yield the read-only
        /// collection. Runs lazily, only when enumerated.
        /// </summary>
        public virtual IEnumerable<IElement> GetElements(int fieldIndex)
        {
            IFieldType fieldType = _type.GetField(fieldIndex).FieldType;
            IReference reference = (IReference)fieldType;
            if (reference.IsElement)
            {
                IElement element = GetElement(fieldIndex);
                if (element != null)
                    yield return element;
            }
            else
            {
                foreach (IElement element in GetCollection(fieldIndex))
                    yield return element;
            }
        }

        /// <summary>
        /// Read-only view; changes must go through AddElement and RemoveElement to keep counts and
        /// tracking correct.
        /// </summary>
        public ICollection<IElement> GetCollection(int fieldIndex)
        {
            IElementCollection list = Get<IElementCollection>(fieldIndex);
            return list.AsReadOnly();
        }

        public IList<IElement> GetList(int fieldIndex)
        {
            IElementList list = Get<IElementList>(fieldIndex);
            return list.AsReadOnlyList();
        }

        public virtual int GetCount(int fieldIndex)
        {
            IElementCollection list = Get<IElementCollection>(fieldIndex);
            return list.Count;
        }

        public virtual int GetCount(int fieldIndex, string key)
        {
            IElementList list = Get<IElementList>(fieldIndex);
            return list.GetCount(key);
        }

        /// <summary>
        /// The world creates the new element from the reference's RefType, so a detached owner
        /// throws FVException.
        /// </summary>
        public virtual IElement CreateElement(int fieldIndex)
        {
            if (_world == null)
                throw new FVException();

            IFieldType fieldType = _type.GetField(fieldIndex).FieldType;
            IReference reference = (IReference)fieldType;
            IElement element = _world.CreateElement((IElementType)reference.RefType);
            // List and collection fields both go through the two-argument AddElement, so a new
            // list item is appended at the end.
            if (reference.IsList)
                AddElement(fieldIndex, element);
            else if (reference.IsCollection)
                AddElement(fieldIndex, element);
            else if (reference.IsElement)
                Set<IElement>(fieldIndex, element);
            else
                throw new FVException(Resource.InvalidReferenceType);

            return element;
        }

        #endregion
    }
}
