using System.Collections.Generic;

namespace Dradetro.FieldValues.Changes {
	/// <summary>
	/// Common contract for anything that holds pending changes that can later be kept or thrown
	/// away.
	/// </summary>
	public interface IChangeable {
		/// <summary>
		/// Verify if there is changes.
		/// </summary>
		bool IsChanged();
		/// <summary>
		/// Confirm the current changes.
		/// </summary>
		void ConfirmChanges();
		/// <summary>
		/// Cancel all the changes.
		/// </summary>
		void CancelChanges();
		/// <summary>
		/// Verify if the changes are legal or have conflicts.
		/// </summary>
		bool VerifyChanges();
	}

	/// <summary>
	/// Adds a confirm overload that lets the caller decide whether history is kept.
	/// </summary>
	public interface IChangeableHistory : IChangeable {
		/// <summary>
		/// Confirm the current changes, saving the history or not.
		/// </summary>
		/// <param name="isToSaveHistory">true if is to save the history and false otherwise.</param>
		void ConfirmChanges(bool isToSaveHistory);
	}

	/// <summary>
	/// A collection with pending changes, plus a read-only view.
	/// </summary>
	public interface IChangeableCollection<T> : ICollection<T>, IChangeable {
		ICollection<T> AsReadOnly();
	}

	/// <summary>
	/// The list form of the same contract, with an ordered read-only view.
	/// </summary>
	public interface IChangeableList<T> : IChangeableCollection<T>, IList<T> {
		IList<T> AsReadOnlyList();
	}
}
