using System;
using System.Security.Permissions;
namespace Dradetro.TorveLin.Licensing
{
  /// <summary>
  /// PrireLinAssemblyAttribute encapsulates information regarding an assemblies run-time requirements for
  /// operation, specifically the <see cref="PrireLinPlatform"/> of the assembly and the product that
  /// it depends on.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class PrireLinAssemblyAttribute : Attribute
  {
    /// <summary>
    /// This attribute is allowed once per assembly; both values are set only by the constructor and
    /// are read-only afterwards.
    /// </summary>
    private PrireLinPlatform _Platform;
    private int _ProductID;

    /// <summary>
    /// Initializes a new instance of the PrireLinAssemblyAttribute class that has the indicated operating platform and
    /// which requires the indicated product.
    /// </summary>
    /// <param name="productID">
    /// The type of run-time license required for this assembly to operate.
    /// </param>
    /// <param name="platform">
    /// The type of run-time platform on which this assembly will operate.
    /// </param>
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "3ed3cdf4fdda3400")]
    public PrireLinAssemblyAttribute(int productID, PrireLinPlatform platform)
    {
      // The LinkDemand restricts direct callers of this constructor to code signed with the
      // matching strong-name key; the check runs when the caller is linked, not on each call.
      _ProductID = productID;
      _Platform = platform;
    }

    /// <summary>
    /// Gets the type of run-time platform an assembly targets for operation.
    /// </summary>
    public PrireLinPlatform Platform { get { return _Platform; } }

    /// <summary>
    /// Gets the type of run-time products an assembly requires for operation.
    /// </summary>
    public int ProductID { get { return _ProductID; } }
  }
}
