using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Schedule
{
    /// <summary>
    /// Прогон дежурства водителей.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [Serializable]
    public sealed class DriverDutyRun : GLElement
    {
        /// <summary>
        /// Индекс поля Номер.
        /// </summary>
        public static int NumberFieldIndex;

        /// <summary>
        /// Индекс поля Рабочий блок.
        /// </summary>
        public static int WorkBlocksFieldIndex;

        /// <summary>
        /// Наименование типа.
        /// </summary>
        public static EntityType EntityType;

        /// <summary>
        /// Синхронизированная инициализация начального состояния объекта.
        /// </summary>
        static DriverDutyRun()
        {
            // The field indexes are resolved against GL.Model.DriverDutyRunType, the type the
            // instances are created with.
            EntityType = GL.Model.DriverDutyRunType;
            NumberFieldIndex = EntityType.GetIndex("Number");
            WorkBlocksFieldIndex = EntityType.GetIndex("WorkBlocks");
        }

        /// <summary>
        /// Создание экземпляра объекта.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        public DriverDutyRun(int id)
            : base(GL.Model.DriverDutyRunType, id)
        {
        }

        /// <summary>
        /// Создание экземпляра объекта.
        /// </summary>
        /// <param name="world">Рабочая область.</param>
        public DriverDutyRun(IDomainWorld world)
            : base(world, GL.Model.DriverDutyRunType)
        {
        }

        /// <summary>
        /// Номер.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_DriverDutyRun_Number_Empty")]
        [RangeValidator(1, RangeBoundaryType.Inclusive, int.MaxValue, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_DriverDutyRun_Number_Negative")]
        public int Number
        {
            // Number is stored as an int (the model's field type), which the range validator
            // checks against 1 to int.MaxValue.
            get { return Get<int>(NumberFieldIndex); }
            set
            {
                Set(NumberFieldIndex, value);
                OnPropertyChanged("Number");
            }
        }

        /// <summary>
        /// Рабочины блоки.
        /// </summary>
        public ICollection<WorkBlock> WorkBlocks
        {
            get
            {
                // A new collection is built on each get, so adding to or removing from it does not
                // change the run's work blocks. Every element must be a WorkBlock, or the cast
                // throws.
                var result = new ObservableCollection<WorkBlock>();
                foreach (IElement element in GetElements("WorkBlocks"))
                {
                    result.Add((WorkBlock)element);
                }

                return result;
            }
        }

        /// <summary>
        /// Признак копии, только для локальной рабочей области.
        /// </summary>
        public bool IsCopy { get; set; }
    }
}
