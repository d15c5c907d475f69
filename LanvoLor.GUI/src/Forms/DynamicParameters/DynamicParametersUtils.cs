using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain;
using LanvoLor.Domain.Config;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.GUI.Forms.DynamicParameters {
	public class DynamicParametersUtils {
		private readonly GlDocument _glDocument;
		private readonly ParameterScope _scope;

		public DynamicParametersUtils(GlDocument glDocument, ParameterScope scope) {
			_glDocument = glDocument;
			_scope = scope;
		}

		public BindingList<ParameterValue> SetParametersValues(Window owner, IList<ParameterValue> parameterValues, DynamicParametersListControl dynamicParametersListControl) {
			return SetParametersValues(owner, parameterValues, dynamicParametersListControl, null);
		}
		public BindingList<ParameterValue> SetParametersValues(Window owner, IList<ParameterValue> parameterValues, DynamicParametersListControl dynamicParametersListControl, ParameterGroup? parameterGroup) {
			return SetParametersValues(owner, parameterValues, dynamicParametersListControl, parameterGroup, null);
		}

		public BindingList<ParameterValue> SetParametersValues(Window owner, IList<ParameterValue> parameterValues, DynamicParametersListControl dynamicParametersListControl, ParameterGroup? parameterGroup, DomainElement parent) {
			var allParameterValues = new BindingList<ParameterValue>();
			var existingParameters = new List<Parameter>();

			//Dictionary<parameter, List<index>>
			var controlDict = new Dictionary<Parameter, List<int?>>();

			var invalidValues = new List<ParameterValue>();

			foreach (ParameterValue curParameterValue in parameterValues) {
				// A parameter listed here is skipped entirely by CreateParametersValues, so one
				// with only some of its indices present gets no missing ones filled in.
				if(!existingParameters.Contains(curParameterValue.Parameter)) {
					existingParameters.Add(curParameterValue.Parameter);
				}

				var alreadyAdded = false;
				// Uniqueness is by parameter and index together; a null index counts as one slot,
				// so a second null-index value for the same parameter is a duplicate.
				if(!controlDict.ContainsKey(curParameterValue.Parameter)) {
					controlDict.Add(curParameterValue.Parameter, new List<int?> { curParameterValue.Index });
					alreadyAdded = true;
				} else {
					var indexes = controlDict[curParameterValue.Parameter];
					if(!indexes.Contains(curParameterValue.Index)) {
						indexes.Add(curParameterValue.Index);
						alreadyAdded = true;
					} else {
						//duplicata; não será modificado nem na grid nem bd
						invalidValues.Add(curParameterValue);
					}
				}

				//evita mostrar valor duplicado
				if(alreadyAdded) {
					allParameterValues.Add(curParameterValue);
				}
			}

			//remove parametros invalidos
			if(invalidValues.Count > 0) {
				foreach (ParameterValue curInvalidValue in invalidValues) {
					allParameterValues.Remove(curInvalidValue);
				}
				_glDocument.World.ConfirmChanges();
			}

			// Parameters go in Id order. The size lookup below searches values already in the
			// list, so a size value created in this pass is found only when its parameter has a
			// lower Id than the dependent one.
			CreateParametersValues(_glDocument.Config.Parameters.OrderBy(parameter => parameter.Id), existingParameters, allParameterValues, dynamicParametersListControl, parameterGroup, parent);
			
			if(dynamicParametersListControl != null) {
				//ordena para que dimensionParameter venha antes que o dimension correspondente, na grid
				var ordered = allParameterValues.OrderBy(pv => pv.Index).ToList();
				allParameterValues.Clear();
				foreach (ParameterValue orderedVal in ordered) {
					allParameterValues.Add(orderedVal);
				}

				dynamicParametersListControl.Start(_glDocument, owner, allParameterValues);
			}
			return allParameterValues;
		}

		private void CreateParametersValues(IEnumerable<Parameter> parameters, IEnumerable<Parameter> existingParameters, IList<ParameterValue> parameterValues, DynamicParametersListControl dynamicParametersListControl, ParameterGroup? parameterGroup, DomainElement parent) {
			foreach (Parameter curParameter in parameters) {
				if(existingParameters != null && existingParameters.Contains(curParameter)) {
					continue;
				}

				//System parameters don't have Scope, and we never want to create them here.
				var parameterScope = (ParameterScope?)curParameter.Scope;
				if(parameterScope == _scope) {
					//evita criar parametro de vetor de params, kind, etc, se for pelo menu (onde nao se sabe de que grupo eles vem)
					if(parameterGroup != null && curParameter.Group != (int)parameterGroup) {
						continue;
					}

					var isList = curParameter.UseType == (int)ParameterUseType.List;
					var isVectorSize = curParameter.UseType == (int)ParameterUseType.VectorSize;
					var isLocation = curParameter.UseType == (int)ParameterUseType.Location;

					//a lista existe mas não tem indices, só o parametro nodeIndex
					if(isLocation) {
						// ignores user value
						ParameterValue nodeIndexParameterValue = null;
						if(parent != null) {
							nodeIndexParameterValue = CreateParameterValueInParent(curParameter, parent, nodeIndexParameterValue);
						} else {
							nodeIndexParameterValue = new ParameterValue(0) {
								Parameter = curParameter,
								Index = null,
								Value = curParameter.DefaultValue
							};
						}

						parameterValues.Add(nodeIndexParameterValue);
						continue;
					}

					//VectorSize parametros não precisam de indice.
					//Lista de dimensao 1 usa um valor só
					if(isList || isVectorSize) {
						// && binds tighter than ||: any Dimension of 1 gives one value, and a null
						// Dimension gives one value only for VectorSize.
						if(curParameter.Dimension == 1 || curParameter.Dimension == null && isVectorSize) {
							ParameterValue singleValueParameterValue = null;

							if(parent != null) {
								singleValueParameterValue = CreateParameterValueInParent(curParameter, parent, singleValueParameterValue);
							} else {
								singleValueParameterValue = new ParameterValue(0) {
									Parameter = curParameter,
									Index = null,
									Value = curParameter.DefaultValue
								};
							}
							parameterValues.Add(singleValueParameterValue);
							continue;
						}

						//Cria um valor pros indices da lista/vetor
						if(curParameter.Dimension != null) {
							for (var i = 0; i < curParameter.Dimension; i++) {
								ParameterValue parameterValue = null;
								if(parent != null) {
									parameterValue = CreateParameterValueInParent(curParameter, parent, parameterValue, i);
								} else {
									parameterValue = new ParameterValue(0) {
										Parameter = curParameter,
										Index = i,
										Value = curParameter.DefaultValue
									};
								}
								parameterValues.Add(parameterValue);
							}
						} else if(curParameter.DimensionParameter != null) {
							//depende de outro parametro que marca o tamanho da lista

							//coleciona tamanhos se não tem ainda
							var size = 0;
							if(dynamicParametersListControl == null || !dynamicParametersListControl.ParameterVectorSize.ContainsKey(curParameter.DimensionParameter)) {
								var foundSize = false;
								//busca na lista de collections
								foreach (ParameterValue potentialCollectionParameterValue in parameterValues) {
									if(potentialCollectionParameterValue.Parameter == curParameter.DimensionParameter) {
										//nao eh vectorsize mas poode ter sido definido antes, na grid de params de collection
										if(potentialCollectionParameterValue.Value == null) {
											//valor de index depende de outro parametro pra ser definido
											break;
										}
										// Convert.ToInt32 rounds half to even, so a size of 2.5
										// becomes 2 and 3.5 becomes 4.
										size = Convert.ToInt32(potentialCollectionParameterValue.Value.Value);
										if(dynamicParametersListControl != null) {
											dynamicParametersListControl.ParameterVectorSize.Add(curParameter.DimensionParameter, size);
										}
										foundSize = true;
										break;
									}
								}
								//nao adianta criar valores sem a quantidade de dimensoes
								if(!foundSize) {
									continue;
								}
							} else {
								size = dynamicParametersListControl.ParameterVectorSize[curParameter.DimensionParameter];
							}

							//totalmente dependente da collection correspondente (driverduties x params, ou kinds x params)
							CreateParametersInCollection(curParameter, parameterValues, size, parent);
						}
					}
				}
			}
		}

		/// <summary>
		/// A parent that is not a Schedule, DriverDuty or DriverDutyType gets back the passed-in
		/// value unchanged.
		/// </summary>
		private ParameterValue CreateParameterValueInParent(Parameter parameter, DomainElement parent, ParameterValue paramValue, int? index = null) {
			if(parent is Domain.Schedule.Schedule) {
				var blockType = (Domain.Schedule.Schedule)parent;
				paramValue = blockType.CreateParameterValue();
			} else if(parent is DriverDuty) {
				var driverDuty = (DriverDuty)parent;
				paramValue = driverDuty.CreateParameterValue();
			} else if(parent is DriverDutyType) {
				var driverDutyType = (DriverDutyType)parent;
				paramValue = driverDutyType.CreateParameterValue();
			}
			if(paramValue != null) {
				paramValue.Parameter = parameter;
				paramValue.Index = index;
				paramValue.Value = parameter.DefaultValue;
			}
			return paramValue;
		}

		/// <summary>
		/// The delta is added to the size before creating values. Size 3 with delta -1 gives
		/// indices 0 and 1; a total of zero or less creates nothing.
		/// </summary>
		public void CreateParametersInCollection(Parameter parameter, IList<ParameterValue> parameterValues, int dimensionSize, DomainElement parent) {
			//soma o delta do tamanho em relacao ao vectorsize
			if(parameter.DimensionParameterDelta != null) {
				dimensionSize += (int)parameter.DimensionParameterDelta;
			}
			for (var i = 0; i < dimensionSize; i++) {
				ParameterValue parameterValue = null;
				if(parent != null) {
					parameterValue = CreateParameterValueInParent(parameter, parent, parameterValue, i);
				} else {
					parameterValue = new ParameterValue(0) {
						Parameter = parameter,
						Index = i,
						Value = parameter.DefaultValue
					};
				}
				parameterValues.Add(parameterValue);
			}
		}

		/// <summary>
		/// Keys hold the new size and values the old one; a null on either side counts as 0. Only
		/// driver-duty-scope vectors on driver duties are resized.
		/// </summary>
		public void UpdateParamValuesDriverDuty(Dictionary<ParameterValue, double?> changedVectorSizeParameter) {
			foreach (var kvp in changedVectorSizeParameter) {
				var vectorSizeParameterValue = kvp.Key;
				var oldValue = kvp.Value != null ? (double)kvp.Value : 0;

				var vectorSizeParameter = vectorSizeParameterValue.Parameter;
				var newValue = vectorSizeParameterValue.Value != null ? (double)vectorSizeParameterValue.Value : 0;

				// Sizes are doubles and the difference is truncated. Old 5 to new 3 gives diff 2;
				// old 2 to new 4.6 gives diff 2.
				var diff = (int)Math.Abs(newValue - oldValue);

				//for each vector parameter with dimensionparameter = vectorSizeParameter (changedVectorSizeParameter)
				foreach (var curParameter in _glDocument.Config.Parameters) {
					if(curParameter.Scope == (int)ParameterScope.DriverDuty &&
						curParameter.UseType == (int)ParameterUseType.Value &&
						curParameter.DimensionParameter == vectorSizeParameter) {

						// Each duty is entered at most once, so it gets exactly diff new values
						// however many matching values it already holds.
						var driverDutyParamValuesToCreate = new Dictionary<DriverDuty, int>(); //driverduty, #diffs

						foreach (DriverDuty curDriverDuty in _glDocument.Schedule.DriverDuties) {
							var foundParameter = false;
							var needsToRemove = false; //nao needstoremove = needstoadd

							//verifica se já tem paramvalues pra esse driverduty
							foreach (var ddParamValue in curDriverDuty.ParametersValues) {
								if(ddParamValue.Parameter.DimensionParameter == vectorSizeParameter) {
									foundParameter = true;

									// When shrinking, the diff last values of this parameter are
									// removed from the duty.
									if(oldValue > newValue) {
										needsToRemove = true;
									} else if(oldValue < newValue) {
										//se tiver menos de 'diff' paramvalues, vai falta um tem que criar
										for (var i = 0; i < diff; i++) {
											if(!driverDutyParamValuesToCreate.ContainsKey(curDriverDuty)) {
												driverDutyParamValuesToCreate.Add(curDriverDuty, diff);
											}
										}
									}
								}
							}

							//subtrai (removeparamvalue())
							if(needsToRemove) {
								for (var i = 0; i < diff; i++) {
									curDriverDuty.RemoveLastParameterValue(curParameter);
								}
							}

							//appendar todos (acontece só na primeira alteração do vector size (size old = 0)
							if(!foundParameter) {
								var valuesToCreate = newValue;
								if(curParameter.DimensionParameterDelta != null) {
									valuesToCreate += (double)curParameter.DimensionParameterDelta;
								}
								for (var i = 0; i < valuesToCreate; i++) {
									var paramValue = curDriverDuty.CreateParameterValue();
									paramValue.Parameter = curParameter;
									paramValue.Index = i;
									paramValue.Value = curParameter.DefaultValue;
								}
							}
						}
						//appenda as que faltam
						foreach (var kvp2 in driverDutyParamValuesToCreate) {
							for (var i = 0; i < kvp2.Value; i++) {
								var driverDuty = kvp2.Key;
								var curParamValue = driverDuty.CreateParameterValue();
								curParamValue.Parameter = curParameter;
								// New indices continue from the old size: old 2 with diff 3 gives
								// indices 2, 3 and 4.
								curParamValue.Index = ((int)oldValue) + i;
								curParamValue.Value = curParameter.DefaultValue;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same resizing as for driver duties, but for duty-type-scope vectors on driver duty types.
		/// </summary>
		public void UpdateParamValuesDriverDutyType(Dictionary<ParameterValue, double?> changedVectorSizeParameter) {
			foreach (var kvp in changedVectorSizeParameter) {
				var vectorSizeParameterValue = kvp.Key;
				var oldValue = kvp.Value != null ? (double)kvp.Value : 0;

				var vectorSizeParameter = vectorSizeParameterValue.Parameter;
				var newValue = vectorSizeParameterValue.Value != null ? (double)vectorSizeParameterValue.Value : 0;

				var diff = (int)Math.Abs(newValue - oldValue);

				var addedParameters = new List<Parameter>();

				//varre cada vector parameter que depende do vectorsizeparameter (realParameter)
				foreach (var curParameter in _glDocument.Config.Parameters) {
					if(curParameter.Scope == (int)ParameterScope.DutyType &&
						curParameter.UseType == (int)ParameterUseType.Value &&
						curParameter.DimensionParameter == vectorSizeParameter) {

						var blockTypeParamValuesToCreate = new Dictionary<DriverDutyType, int>(); //driverdutytype, #diffs

						//para cada driverdutytype
						foreach (var curBlockType in _glDocument.Schedule.DriverDutyTypes) {
							var foundParameter = false;
							var needsToRemove = false; //nao needstoremove = needstoadd
							var paramValuesToRemove = new List<ParameterValue>();

							foreach (var blockTypeParamValue in curBlockType.ParametersValues) {
								if(blockTypeParamValue.Parameter.DimensionParameter == vectorSizeParameter) {
									foundParameter = true;

									// When the size stays at zero, the parameter is marked here,
									// and its values are removed from this duty type and from
									// every later one visited in this loop.
									if(oldValue == 0 && newValue == 0 && !addedParameters.Contains(curParameter)) {
										addedParameters.Add(curParameter);
									}
									// A negative new size never triggers removal.
									if(oldValue > newValue && newValue >= 0) {
										needsToRemove = true;
									} else if(oldValue < newValue) {
										if(!blockTypeParamValuesToCreate.ContainsKey(curBlockType)) {
											blockTypeParamValuesToCreate.Add(curBlockType, diff);
										}
									}
								}
							}

							//subtrai
							if(needsToRemove) {
								for (var i = 0; i < diff; i++) {
									curBlockType.RemoveLastParameterValue(curParameter);
								}
							}

							//appendar todos
							if(!foundParameter) {
								var valuesToCreate = newValue;
								if(curParameter.DimensionParameterDelta != null) {
									valuesToCreate += (double)curParameter.DimensionParameterDelta;
								}
								for (var i = 0; i < valuesToCreate; i++) {
									var paramValue = curBlockType.CreateParameterValue();
									paramValue.Parameter = curParameter;
									paramValue.Index = i;
									paramValue.Value = curParameter.DefaultValue;
								}
							}

							//remove os valores dos parametros marcados
							foreach (var currentParamValue in curBlockType.ParametersValues) {
								foreach (var addedParamValue in addedParameters) {
									if(currentParamValue.Parameter == addedParamValue) {
										paramValuesToRemove.Add(currentParamValue);
									}
								}
							}
							foreach (var paramValueToRemove in paramValuesToRemove) {
								curBlockType.RemoveParameterValue(paramValueToRemove);
							}
						}

						//appenda as que faltam
						foreach (var kvp2 in blockTypeParamValuesToCreate) {
							for (var i = 0; i < kvp2.Value; i++) {
								var driverDutyType = kvp2.Key;
								var curParamValue = driverDutyType.CreateParameterValue();
								curParamValue.Parameter = curParameter;
								curParamValue.Index = ((int)oldValue) + i;
								curParamValue.Value = curParameter.DefaultValue;
							}
						}
					}
				}
			}
		}
	}
}
