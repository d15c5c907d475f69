/*
 * Gives the whole program one GlModel through GL.Model, created on the first read and returned as
 * that same instance afterwards.
 */
using System.Windows;


namespace LanvoLor.Domain
{
	/// <summary>
	/// Глобальные переменные.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public static class GL
	{
		private static GlModel _glModel;

		/// <summary>
		/// Доменная модель.
		/// </summary>
		public static GlModel Model
		{
			get { return _glModel ?? (_glModel = new GlModel()); }
		}
	}
}
