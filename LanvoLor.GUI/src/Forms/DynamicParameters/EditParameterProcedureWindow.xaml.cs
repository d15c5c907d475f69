/*
 * Dialog for editing a Parameter's procedure through an embedded procedure control. The parameter
 * changes only when OK is pressed and the control's Validate succeeds; Cancel closes the dialog
 * and leaves it untouched.
 */
using System.Windows;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;

namespace LanvoLor.GUI.Forms.DynamicParameters
{
    /// <summary>
    /// Interaction logic for EditParameterProcedureWindow.xaml
    /// </summary>
    public partial class EditParameterProcedureWindow : Window
    {
        // ================================================================ //
        // ------------------------ Variables ----------------------------- //
        // ================================================================ //

        // --------------------------------------------------------- //
        // Common

        private readonly Parameter _parameter;


        // ================================================================ //
        // ------------------------- Constructors ------------------------ //
        // ================================================================ //

        public EditParameterProcedureWindow(GlDocument glDocument, Parameter parameter)
        {
            _parameter = parameter;
            InitializeComponent();
            // Owner is read inside the constructor, before any object initializer in the caller
            // can assign it.
            procedureControl.Start(glDocument, parameter, Owner);
            procedureControl.txtProcedure.Focus();
        }

        // ================================================================ //
        // ------------------------ Aux Functions ------------------------- //
        // ================================================================ //

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            // If validation fails, the dialog stays open; setting DialogResult to true closes it,
            // and the procedure is copied into the parameter before ShowDialog returns.
            if (procedureControl.Validate())
            {
                DialogResult = true;
                _parameter.Procedure = procedureControl.Procedure;
            }
        }

        private void btnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
