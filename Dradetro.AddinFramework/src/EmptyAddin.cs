/*
 * A placeholder add-in with an empty name and description whose IsEmpty is true; Addin.Empty holds
 * one.
 */
namespace Dradetro.AddinFramework
{
    public class EmptyAddin : Addin
    {
        public EmptyAddin()
            : base(string.Empty, string.Empty, "Dradetro.AddinFramework.EmptyAddin")
        {
            this.Name = string.Empty;
            this.Description = string.Empty;
            this._isEmpty = true;
        }
    }

}
