/*
 * Collects parameters, driver duty types and global parameter values that the caller hands in
 * through the public lists, turns them into serializable copies, and saves them as one XML
 * document at a path the user picks. Browsing must come first, because it is the only place the
 * target file name is set; pressing export without it just shows an error. During conversion every
 * parameter reference is repointed at the serializable copy of the parameter with the same Name,
 * so the saved document links to its own entries. Whether the export succeeds or fails, it closes
 * the window with a true dialog result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LanvoLor.Domain.Config;
using Dradetro.WPF.UI.Controls;
using System.Windows.Forms;
using LanvoLor.BusinessLogic;
using LanvoLor.Domain.Export.DynamicParameters;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.GUI.Forms.Export {
    /// <summary>
    /// Interaction logic for ExportDynamicParametersWindow.xaml
    /// </summary>
    public partial class ExportDynamicParametersWindow : Window {
        /// <summary>
        /// Target path chosen in the save dialog. It stays null until the user browses and
        /// confirms, and the export button checks for that.
        /// </summary>
        private string _fileName;
        public List<Parameter> ParametersList {get;set;}
        public List<DriverDutyType> DriverDutyTypesList { get; set; }
        public List<ParameterValue> GlobalParameters { get; set; }


        #region Constructors
        /// <summary>
        /// The lists start empty, so the export loops still have something to walk even if the
        /// caller assigns nothing.
        /// </summary>
        public ExportDynamicParametersWindow() {
            this.ParametersList = new List<Parameter>();
            this.DriverDutyTypesList = new List<DriverDutyType>();
            this.GlobalParameters = new List<ParameterValue>();

            InitializeComponent();
        }
        #endregion
        #region Events

        #region Click
        private void BtnBrowseFolderClick(object sender, RoutedEventArgs e) {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = System.Windows.Application.Current.Resources["Export_DynamicParameters_FileName"].ToString();
            saveFileDialog.DefaultExt = ".xml";
            saveFileDialog.Filter = "Extensible Markup Language (.xml)|*.xml";

            System.Windows.Forms.DialogResult result = saveFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK) {
                // The box is unlocked just long enough to focus it and move the caret to the end,
                // so the tail of a long path is visible. It is then locked again, so the path can
                // only come from the dialog.
                txtFolderPath.IsReadOnly = false;
                txtFolderPath.Focus();
                this._fileName = saveFileDialog.FileName;
                txtFolderPath.Text = this._fileName;
                txtFolderPath.CaretIndex = this._fileName.Length;
                txtFolderPath.IsReadOnly = true;
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            Close();
        }

        private void ExportToFile() {
            try {
                #region Parameters
                List<ParameterSerializable> parametersSerializable = new List<ParameterSerializable>();

                foreach (Parameter p in this.ParametersList) {
                    ParameterSerializable ps = new ParameterSerializable();
                    // One serializable entry is added per parameter, in list order. The second
                    // loop depends on that order to pair index i with its source parameter.
                    ClReflection.CopiarPropriedades(p, ps);
                    parametersSerializable.Add(ps);
                }
                // Second pass, run after all copies exist: each dimension reference is repointed
                // to the first copy whose Name matches. For example, the list [A, B] where B's
                // dimension is A gives copy B a dimension of copy A. If no copy has that name,
                // Find returns null.
                for (int i = 0; i < ParametersList.Count; i++) {
                    Parameter p = ParametersList[i]; 
                    if (p.DimensionParameter != null) {
                        try {
                            string pName = p.DimensionParameter.Name;
                            parametersSerializable[i].DimensionParameter = parametersSerializable.Find(pSer => pSer.Name == pName);
                        } catch (ArgumentNullException) { }
                    }
                }
                #endregion
                #region DriverDutyTypes
                List<DriverDutyTypeSerializable> driverDutiesSerializable = new List<DriverDutyTypeSerializable>();
                foreach (DriverDutyType d in this.DriverDutyTypesList) {
                    DriverDutyTypeSerializable dSer = new DriverDutyTypeSerializable();
                    ClReflection.CopiarPropriedades(d, dSer);
                    // Values are appended to dSer.ParametersValues without the list being created
                    // here, so it must already exist once the object is built. A null list would
                    // throw and end in the outer error message.
                    foreach (ParameterValue dp in d.ParametersValues) {
                        ParameterValueSerializable dpSer = new ParameterValueSerializable();
                        dpSer.Index = dp.Index;
                        dpSer.Value = dp.Value;

                        try {
                            if (dp.Parameter != null) {
                                string pName = dp.Parameter.Name;
                                // Links the value to the exported parameter copy by name, the same
                                // way dimension parameters are linked. Names that match no copy
                                // leave the parameter null.
                                dpSer.Parameter = parametersSerializable.Find(pSer => pSer.Name == pName);
                            }
                        }catch (ArgumentNullException) { }

                        dSer.ParametersValues.Add(dpSer);
                    }
                    driverDutiesSerializable.Add(dSer);
                }
                #endregion
                #region GlobalParameters
                List<ParameterValueSerializable> globalParametersSerializable = new List<ParameterValueSerializable>();
                // Global values get the same index, value and by-name parameter linking as driver
                // duty values.
                foreach (ParameterValue dp in this.GlobalParameters) {
                    ParameterValueSerializable dpSer = new ParameterValueSerializable();
                    dpSer.Index = dp.Index;
                    dpSer.Value = dp.Value;

                    try {
                        if (dp.Parameter != null) {
                            string pName = dp.Parameter.Name;
                            dpSer.Parameter = parametersSerializable.Find(pSer => pSer.Name == pName);
                        }
                    }
                    catch (ArgumentNullException) { }

                    globalParametersSerializable.Add(dpSer);
                }
                #endregion

                ExportParameters xmlObject = new ExportParameters() { Parameters = parametersSerializable, DriverDutyTypes = driverDutiesSerializable, GlobalParameters = globalParametersSerializable };
                // Any exception from the conversion above or from saving lands in the catch, which
                // shows the error message instead of the success one.
                ObjectXMLSerializer<ExportParameters>.Save(xmlObject, this._fileName);
                Messages.ShowSucess(this, System.Windows.Application.Current.Resources["ExportDynamicParametersWindow_WindowTitle"].ToString(), System.Windows.Application.Current.Resources["ExportWindow_Success"].ToString());
            }
            catch (Exception) {
                Messages.ShowError(this, System.Windows.Application.Current.Resources["ExportDynamicParametersWindow_WindowTitle"].ToString(), System.Windows.Application.Current.Resources["ExportWindow_Error"].ToString());
            }
            finally {
                // Runs after either message, so the caller gets a true dialog result from any
                // export attempt, including a failed one.
                this.DialogResult = true;
                Close();
            }
        }

        private void BtnExportClick(object sender, RoutedEventArgs e) {
            // Stops an export before a file is chosen. The window stays open so the user can
            // browse.
            if (string.IsNullOrEmpty(this._fileName)) {
                Messages.ShowError(this, System.Windows.Application.Current.Resources["ExportDynamicParametersWindow_WindowTitle"].ToString(), System.Windows.Application.Current.Resources["ExportWindow_FileNameEmpty"].ToString());
                return;
            }

            ExportToFile();
        }
        #endregion
        #endregion
    }
}
