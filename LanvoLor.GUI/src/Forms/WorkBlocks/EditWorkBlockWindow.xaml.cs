/*
 * Dialog that creates or edits a single work block, opened from a vehicle duty, a driver duty, or
 * neither. The constructor sets up node pickers and an Escape key binding. WindowLoaded runs once:
 * it creates a block if none was given, records the original values, and locks fields that other
 * duties or adjacent crew travel time blocks depend on. btnOkClick validates the block's
 * attributes and then the duty rules. For a block opened from a driver duty it first shifts
 * neighbouring crew travel time blocks when the block's times moved. Only a first-level window
 * adds the block to its duty and confirms the document changes. Window_Closing compares the
 * recorded values with the current ones to decide whether to ask before discarding edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Bennedik.Validation.Integration.WPF;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using Dradetro.FieldValues.Gui;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;
using LanvoLor.BusinessLogic.Validation;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using LanvoLor.GUI.Forms.Trips;
using LanvoLor.GUI.Help;
using Dradetro.WPF.UI.Controls;

namespace LanvoLor.GUI.Forms.WorkBlocks {
  public partial class EditWorkBlockWindow : Window {
    /// <summary>
    /// Duty the window was opened from, if any. It is tested before _driverDuty, both in validation
    /// and in choosing which duty receives the block.
    /// </summary>
    readonly VehicleDuty _vehicleDuty;
    public DriverDuty DriverDuty { get; set; }
    /// <summary>
    /// Only this copy is read here, so setting the public DriverDuty after construction changes
    /// neither validation nor which duty receives the block.
    /// </summary>
    readonly DriverDuty _driverDuty;

    /// <summary>
    /// Null in create mode until WindowLoaded builds a new block.
    /// </summary>
    private WorkBlock _workBlock;
    public WorkBlock WorkBlock { get { return _workBlock; } }
    private bool _isReadOnly;
    /// <summary>
    /// Guards WindowLoaded so a second Loaded event neither rebuilds the block nor adds disabled
    /// fields twice.
    /// </summary>
    bool _isCreated;
    /// <summary>
    /// Filled through ref by MessageErrors.GetMessageErrors. Its count picks the singular or the
    /// plural error message.
    /// </summary>
    List<string> _fieldsWithErrors;

    /// <summary>
    /// When true, OK adds the block to its duty and confirms document changes. The flag is also
    /// passed to ConfirmExitWindow.
    /// </summary>
    public bool IsFirstLevelWindow { get; set; }
    /// <summary>
    /// Only matters together with IsFirstLevelWindow being false: OK then runs WorkBlockAction.Edit
    /// against the duty.
    /// </summary>
    public bool IsNew { get; set; }

    WorkBlockAction _workBlockAction;
    private readonly GlDocument _glDocument;
    private readonly GlElements _glElements;

    /// <summary>
    /// Start and end are recorded only in edit mode, with -1 standing for a null time. In create
    /// mode they stay 0, which the crew-travel-time adjacency and delta checks then compare
    /// against.
    /// </summary>
    private int _previousStartTime;
    private int _previousEndTime;
    private bool _previousIsActive;
    /// <summary>
    /// Node ids stay 0 when the block has no node.
    /// </summary>
    private int _previousStartNodeId;
    private int _previousEndNodeId;
    private String _previousNotes;

    public bool IsReadOnly {
      get {
        return _isReadOnly;
      }
      // The setter touches btnOk and btnCancel, so it may only run after InitializeComponent. The
      // fields editor receives the flag only in SetFieldsEditor, so setting it after load changes
      // just the buttons.
      set {
        _isReadOnly = value;

        if(_isReadOnly) {
          btnOk.Visibility = Visibility.Hidden;
          btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
        } else {
          btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
          btnOk.Visibility = Visibility.Visible;
        }
      }
    }

    /// <summary>
    /// Create mode with no block and no duty. WindowLoaded supplies a new block with a temporary
    /// id.
    /// </summary>
    public EditWorkBlockWindow(GlElements glElements)
      : this(glElements, null, null, null) {
    }

    public EditWorkBlockWindow(GlElements glElements, WorkBlock workBlock, DriverDuty driverDuty)
      : this(glElements, workBlock, null, driverDuty) {
    }

    public EditWorkBlockWindow(GlElements glElements, WorkBlock workBlock, VehicleDuty vehicleDuty)
      : this(glElements, workBlock, vehicleDuty, null) {
    }

    public EditWorkBlockWindow(GlElements glElements, WorkBlock workBlock, VehicleDuty vehicleDuty, DriverDuty driverDuty) {
      DriverDuty = driverDuty;
      InitializeComponent();

      GLHelp.SetGLHelp(this, GLHelp.PageType.WorkBlocks);
      _workBlock = workBlock;
      // Goes through the setter so the buttons get their editable captions and visibility.
      IsReadOnly = false;
      _isCreated = false;
      _fieldsWithErrors = new List<string>();
      // glElements must already reach a document, because every later step uses _glDocument.
      _glDocument = glElements.GlWorld.GlDocument;
      _vehicleDuty = vehicleDuty;
      _driverDuty = driverDuty;
      _glElements = glElements;

      // Both node fields get a picker whose choices come from GetAllNodes, so start and end offer
      // the same list of nodes.
      ReferencePicker startReferencePicker = new ReferencePicker();
      startReferencePicker.GetElementsCallback += GetAllNodes;
      var startNodeEntityField = WorkBlock.EntityType.GetField("StartNode");
      (startNodeEntityField.FieldType as FTReference).Picker = startReferencePicker;

      ReferencePicker endReferencePicker = new ReferencePicker();
      endReferencePicker.GetElementsCallback += GetAllNodes;
      var endNodeEntityField = WorkBlock.EntityType.GetField("EndNode");
      (endNodeEntityField.FieldType as FTReference).Picker = endReferencePicker;

      // Every way of closing passes through Window_Closing, including Escape and the Cancel
      // button.
      this.Closing += new CancelEventHandler(Window_Closing);

      // Escape is bound to btnCancelClick, so it takes the same path as Cancel, including the
      // unsaved-changes check.
      var cmd = new RoutedCommand();
      var ks = new KeyGesture(Key.Escape);
      cmd.InputGestures.Add(ks);
      CommandBindings.Add(new CommandBinding(cmd, btnCancelClick));
    }

    /// <summary>
    /// Copies every node of the document network into a new collection on each call. The element
    /// and field name arguments are not used.
    /// </summary>
    public virtual IEnumerable<IFieldValues> GetAllNodes(IFieldValues element, string fieldName) {
      Collection<IFieldValues> nodes = new Collection<IFieldValues>();

      foreach(var node in _glDocument.Network.Nodes) {
        nodes.Add(node);
      }

      return nodes;
    }

    /// <summary>
    /// Needs _workBlock to be set, so it runs from WindowLoaded after any new block has been
    /// created.
    /// </summary>
    private void SetFieldsEditor() {
      fieldsEditorWorkBlock.EntityType = WorkBlock.EntityType;
      fieldsEditorWorkBlock.Element = _workBlock;
      fieldsEditorWorkBlock.AllowBinding = true;
      fieldsEditorWorkBlock.AllowNull = false;
      // Values reach the block only when a control loses focus. That is why btnOkClick and
      // Window_Closing move focus to a button before reading the block.
      fieldsEditorWorkBlock.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
      fieldsEditorWorkBlock.BindingMode = BindingMode.TwoWay;
      fieldsEditorWorkBlock.IsReadOnly = _isReadOnly;

      // View choice: from a driver duty, the view depends on whether the block has trips.
      // Otherwise a vehicle view is set only when trips exist, and a block without trips and
      // without a driver duty keeps the editor's default view.
      var hasTrips = (WorkBlock.Trips.Count() > 0);

      if(_driverDuty != null) {
        fieldsEditorWorkBlock.ViewName = hasTrips ? "viewNameDriverDutiesWithTrips" : "viewNameDriverDuties";
      } else {
        if(hasTrips) {
          fieldsEditorWorkBlock.ViewName = "viewNameVehicleDutiesWithTrips";
        }
      }

      ErrorProvider.DataContext = _workBlock;
    }

    private void WindowLoaded(object sender, RoutedEventArgs e) {
      if(_isCreated == false) {
        //criação da acção dos veiculos nesta janela
        _workBlockAction = new WorkBlockAction(_glDocument);

        // Está em modo de criação de bloco
        if(_workBlock == null) {
          // New blocks take a temporary id from the document so they can exist before being added
          // to a duty.
          var newId = _glDocument.GetTemporaryNextNewId("WorkBlock");
          _workBlock = new WorkBlock(newId);
        }

        // Está em modo de edição de bloco
        else {
          // The original times are needed later to detect a time shift and to find crew travel
          // time blocks that touch this block.
          _previousStartTime = _workBlock.StartTime ?? -1;
          _previousEndTime = _workBlock.EndTime ?? -1;

          // A block with trips has its start and end times locked.
          if(WorkBlock.Trips.Count > 0) {
            fieldsEditorWorkBlock.FieldsDisabled.Add("StartTime");
            fieldsEditorWorkBlock.FieldsDisabled.Add("EndTime");
          }

          // Membership in a vehicle duty locks the crew travel time flag, and membership in a
          // driver duty locks IsActive.
          if(WorkBlock.VehicleDuties.Count > 0) {
            fieldsEditorWorkBlock.FieldsDisabled.Add("IsCrewTravelTime");
          }

          if(WorkBlock.DriverDuties.Count > 0) {
            fieldsEditorWorkBlock.FieldsDisabled.Add("IsActive");
          }
        }

        // Bloqueios para ct's.
        if(_workBlock.IsCrewTravelTime == true) {
          // For a crew travel time block, any time that meets a regular block in one of its driver
          // duties is locked, and so is the crew travel time flag. For example, an original start
          // of 480 with a regular block ending at 480 disables StartTime. The flags keep each
          // field from being added more than once.
          var stDisabled = false;
          var etDisabled = false;
          var isCtDisabled = false;

          var wb = _workBlock;

          // For a copy, duty membership is read from the block the schedule holds under the same
          // key.
          if(_workBlock.IsCopy) {
            wb = _glDocument.Schedule.GetWorkBlock(_workBlock.GetKey());
          }

          foreach(var dd in wb.DriverDuties) {
            foreach(var v in dd.WorkBlocks.Where(w => w.IsCrewTravelTime == false)) {

              if(!stDisabled && _previousStartTime == v.EndTime && v.EndTime != null) {
                fieldsEditorWorkBlock.FieldsDisabled.Add("StartTime");
                stDisabled = true;

                if(!isCtDisabled) {
                  fieldsEditorWorkBlock.FieldsDisabled.Add("IsCrewTravelTime");
                  isCtDisabled = true;
                }
              }

              if(!etDisabled && _previousEndTime == v.StartTime && v.StartTime != null) {
                fieldsEditorWorkBlock.FieldsDisabled.Add("EndTime");
                etDisabled = true;

                if(!isCtDisabled) {
                  fieldsEditorWorkBlock.FieldsDisabled.Add("IsCrewTravelTime");
                  isCtDisabled = true;
                }
              }

              if(stDisabled == true && etDisabled == true) {
                // Leaves only the inner loop. Further duties are still scanned, but the flags stop
                // any duplicate additions.
                break;
              }
            }
          }
        } else {
          // Only blocks that are not crew travel time show their trips in the read-only list.
          fvListViewCurrentTripsReadOnly.CreateColumns(Trip.EntityType, "viewNameForList");

          fvListViewCurrentTripsReadOnly.ItemsSource = _workBlock.Trips;

          fvListViewCurrentTripsReadOnly.OnGridViewColumnHeaderClickedHandlerEventDelegate += new RoutedEventHandler(FvListViewCurrentTripsReadOnlyColumnHeaderClicked);
        }

        SetFieldsEditor();

        _isCreated = true;

        // Recorded after the editor is set up, in both modes, so Window_Closing has a baseline
        // even for new blocks.
        _previousIsActive = _workBlock.IsActive;
        _previousNotes = _workBlock.Notes;
        if(WorkBlock.EndNode != null) {
          _previousEndNodeId = WorkBlock.EndNode.Id;
        }
        if(WorkBlock.StartNode != null) {
          _previousStartNodeId = WorkBlock.StartNode.Id;
        }
      }
    }

    private void WindowContentRendered(object sender, EventArgs e) {
      // Runs after rendering so the first field can take focus and the error provider finds its
      // controls.
      fieldsEditorWorkBlock.SetFirstControlFocused();
      ErrorProvider.ErrorProviderLoaded(sender, null);
    }

    private void btnOkClick(object sender, RoutedEventArgs e) {
      try {
        // Moving focus commits the field still being edited, because bindings update on LostFocus.
        btnOk.Focus();

        //Inicializar lista de erros nos campos
        _fieldsWithErrors.Clear();

        //Criar objecto que vai conter msgs de erros
        string detailsErrorMessage = string.Empty;
        // Duty rules are checked only when the block's own attribute validation passes.
        var valResults = Microsoft.Practices.EnterpriseLibrary.Validation.Validation.Validate(_workBlock);

        if(!valResults.IsValid) {
          MessageErrors.GetMessageErrors(Application.Current.Resources, valResults, ref _fieldsWithErrors, ref detailsErrorMessage);
        } else {
          var result = new List<FieldError>();

          // Verificações de campos por cada bloco duty associado, tanto VD's como DD's;
          // EditWorkBlockWindow pode ser aberto por várias janelas diferentes, por isso estas verificações são necessárias

          // Janela aberto a partir de um veículo duty
          if(_vehicleDuty != null) {
            // Opened from a vehicle duty: the block is checked against that duty and against every
            // driver duty that contains it.
            result = DutiesValidationEngine.GetVehicleDutyValidation(_vehicleDuty, WorkBlock);

            foreach(var dd in _workBlock.DriverDuties) {
              result.AddRange(DutiesValidationEngine.GetDriverDutyValidation(dd, _workBlock));
            }

            // Janela aberto a partir de um condutor duty
          } else if(_driverDuty != null) {
            var isStartTimeChanged = false;
            var isEndTimeChanged = false;
            // The start shift wins. If the start did not move, the end shift is used instead. For
            // example, 480–600 changed to 490–610 gives a delta of 10 through the start, while
            // 480–600 changed to 480–620 gives 20 through the end.
            var timeDelta = _workBlock.StartTime - _previousStartTime;

            if(timeDelta == 0) {
              timeDelta = _workBlock.EndTime - _previousEndTime;

              if(timeDelta != 0) {
                isEndTimeChanged = true;
              }
            } else {
              isStartTimeChanged = true;
            }

            if(isStartTimeChanged || isEndTimeChanged) {
              foreach(var dd in _workBlock.DriverDuties) {
                foreach(var wb in dd.WorkBlocks) {
                  if(wb.IsCrewTravelTime == true) {
                    // A crew travel time block is adjacent when it ended at the old start or began
                    // at the old end. In the first example, a crew travel time block at 420–480
                    // moves to 430–490.
                    var isNextToStart = isStartTimeChanged && _previousStartTime == wb.EndTime;
                    var isNextToEnd = isEndTimeChanged && _previousEndTime == wb.StartTime;

                    if(!isNextToStart && !isNextToEnd) {
                      continue;
                    }

                    // Both ends move by the same delta, so the crew travel time block keeps its
                    // length.
                    wb.StartTime += timeDelta;
                    wb.EndTime += timeDelta;

                    dd.RemoveUnusedCrewTravelTimes(wb);
                  }
                }
              }
            }

            if(_workBlock.VehicleDuties.Count > 0) {
              // Only the first vehicle duty of the block is validated here.
              result = DutiesValidationEngine.GetVehicleDutyValidation(_workBlock.VehicleDuties.First(), WorkBlock);
            }

            // With no vehicle duty, result is still the empty list created above, so AddRange can
            // extend it.
            result.AddRange(DutiesValidationEngine.GetDriverDutyValidation(_driverDuty, WorkBlock));

            foreach(var dd in _workBlock.DriverDuties) {
              // The opening driver duty was already validated above and is skipped to avoid
              // duplicate messages.
              if(dd != _driverDuty) {
                result.AddRange(DutiesValidationEngine.GetDriverDutyValidation(dd, WorkBlock));
              }
            }
          }

          if((result != null) && (result.Count > 0)) {
            MessageErrors.GetMessageErrors(Application.Current.Resources, result, ref _fieldsWithErrors, ref detailsErrorMessage);
          }
        }

        // Se não passou alguma validação, mostrar erros;
        if(!detailsErrorMessage.Equals(string.Empty)) {
          if(_fieldsWithErrors.Count == 1) {
            Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["workBlock_editWorkBlockHasError"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), detailsErrorMessage);
          } else {
            Messages.ShowInfoWithDetails(this, Title, string.Format(Application.Current.Resources["workBlock_editWorkBlockHasErrors"].ToString(), Utils.GetFieldsErrorMessage(_fieldsWithErrors)), detailsErrorMessage);
          }

          return;
        }

        if((IsNew) && (!IsFirstLevelWindow)) {
          // Because && binds tighter than ||, a failed Edit against whichever duty is present
          // throws. The catch below then shows the error and keeps the window open.
          if((_vehicleDuty != null) && (_workBlockAction.Edit(_workBlock, _vehicleDuty) == false) ||
            (_driverDuty != null) && (_workBlockAction.Edit(_workBlock, _driverDuty) == false)) {
            throw new Exception(Application.Current.Resources["workBlock_editWorkBlockEditActionHasError"].ToString());
          }
        }

        // A first-level window owns the commit. It adds the block to its duty and confirms the
        // world changes.
        if(IsFirstLevelWindow) {
          // Ficheiro validado sem erros após ter sido criado e associado ou editado por outra janela com block duty;
          // Adicionar janela WorkBlock ao block duty respetivo e efetuar os ajustes;
          if(_vehicleDuty != null) {
            _vehicleDuty.AddWorkBlock(_workBlock);
          } else if(_driverDuty != null) {
            _driverDuty.AddWorkBlock(_workBlock);
          }

          _glDocument.World.ConfirmChanges();
        }

        // With DialogResult set to true, Window_Closing skips the unsaved-changes check.
        DialogResult = true;
        Close();
      } catch(Exception ex) {
        GistErrors.GenericError(this, ex);
      }
    }

    private void btnCancelClick(object sender, RoutedEventArgs e) {
      // DialogResult is left unset, so Window_Closing compares values and may ask before closing.
      Close();
    }

    /// <summary>
    /// Closing after a successful OK skips the check; focusing Cancel otherwise commits any field
    /// being edited before comparing. Null nodes are not compared.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e) {
      if(DialogResult != true) {
        btnCancel.Focus();

        // Verificar se foram feitas alterações;
        bool isChanged = false;

        isChanged = isChanged || (_previousEndTime != _workBlock.EndTime);
        isChanged = isChanged || (_previousStartTime != _workBlock.StartTime);
        isChanged = isChanged || (_previousIsActive != _workBlock.IsActive);
        isChanged = isChanged || (_previousNotes != _workBlock.Notes);
        if(_workBlock.StartNode != null) {
          isChanged = isChanged || (_previousStartNodeId != _workBlock.StartNode.Id);
        }
        if(_workBlock.EndNode != null) {
          isChanged = isChanged || (_previousEndNodeId != _workBlock.EndNode.Id);
        }

        if(isChanged) {
          // The return value becomes e.Cancel, so true keeps the window open.
          e.Cancel = _glElements.ConfirmExitWindow(this, Title, _workBlock, IsFirstLevelWindow, isChanged);
        }
      }
    }

    private void fvListViewCurrentTripsReadOnly_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
      try {
        // Acts only on a single selected trip. Multiple selections are ignored.
        if(fvListViewCurrentTripsReadOnly.SelectedItem == null || fvListViewCurrentTripsReadOnly.SelectedItems.Count > 1) {
          return;
        }

        var trip = (Trip)fvListViewCurrentTripsReadOnly.SelectedItem;
        // The trip opens read-only as a child dialog, so nothing in it can change this block's
        // trips.
        EditTripWindow editTripWindow = new EditTripWindow(_glElements, trip) {
          Title = Application.Current.Resources["trip_editTripWindowTitle"].ToString(),
          Owner = this,
          IsNew = false,
          IsReadOnly = true,
          IsFirstLevelWindow = true
        };

        editTripWindow.ShowDialog();
      } catch(Exception ex) {
        GistErrors.GenericError(this, ex);
      }
    }

    private void FvListViewCurrentTripsReadOnlyColumnHeaderClicked(object sender, RoutedEventArgs e)
    {
      // Each header click replaces the sort with a TripsCustomSort built from the list's current
      // SortBy and Direction.
      fvListViewCurrentTripsReadOnly.CustomSort = new TripsCustomSort(fvListViewCurrentTripsReadOnly.SortBy, fvListViewCurrentTripsReadOnly.Direction);
    }
  }
}
