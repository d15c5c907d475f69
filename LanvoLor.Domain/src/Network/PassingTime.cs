using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.Domain.Network
{
    /// <summary>
    /// Оборотный рейс маршрута, проходящий по опорной точке.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [Serializable]
    public sealed class PassingTime : GLElement
    {
        /// <summary>
        /// Индекс поля Время.
        /// </summary>
        public static int TimeFieldIndex;

        /// <summary>
        /// Индекс поля Рейс.
        /// </summary>
        public static int TripFieldIndex;

        /// <summary>
        /// Индекс поля Опорная точка/остановка/т.сбора.
        /// </summary>
        public static int NodeFieldIndex;

        /// <summary>
        /// Индекс поля Признак используемости.
        /// </summary>
        public static int IsUsedFieldIndex;

        /// <summary>
        /// Индекс поля Признак разгона, только для опорных точек.
        /// </summary>
        public static int IsReliefPointFieldIndex;

        /// <summary>
        /// Наименование типа.
        /// </summary>
        public static EntityType EntityType;

        /// <summary>
        /// Синхронизированная инициализация начального состояния объекта.
        /// </summary>
        static PassingTime()
        {
            // Field indexes are looked up once by name from the model type, so the strings here
            // must match the field names defined on the passing-time type, or GetIndex gives an
            // index that Get and Set cannot use.
            EntityType = GL.Model.PassingTimeType;
            TimeFieldIndex = EntityType.GetIndex("Time");
            TripFieldIndex = EntityType.GetIndex("Trip");
            NodeFieldIndex = EntityType.GetIndex("Node");
            IsUsedFieldIndex = EntityType.GetIndex("IsUsed");
            IsReliefPointFieldIndex = EntityType.GetIndex("IsReliefPoint");
        }

        /// <summary>
        /// Создание экземпляра оборотного рейса.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        public PassingTime(int id)
            : base(GL.Model.PassingTimeType, id)
        {
        }

        /// <summary>
        /// Создание экземпляра оборотного рейса.
        /// </summary>
        /// <param name="world">Рабочая область.</param>
        public PassingTime(IDomainWorld world)
            : base(world, GL.Model.PassingTimeType)
        {
        }

        /// <summary>
        /// Признак копии, только для локальной рабочей области.
        /// </summary>
        public bool IsCopy { get; set; }

        /// <summary>
        /// Время прохождения.
        /// </summary>
        [RangeValidator(0, RangeBoundaryType.Inclusive, 86400*4 + 4*3600 - 60, RangeBoundaryType.Inclusive,
            MessageTemplate = "0$Domain_PassingTime_Time_Negative")]
        public int? Time
        {
            // Null means no time has been set yet, so Hour and Min also give null.
            get { return Get<int?>(TimeFieldIndex); }
            set
            {
                // Each setter raises change notification with the property name as a literal, so
                // renaming a property means updating this string as well.
                Set(TimeFieldIndex, value);
                OnPropertyChanged("Time");
            }
        }

        /// <summary>
        /// Часы прохождения.
        /// </summary>            
        public int? Hour
        {
            get
            {
                // Time is in seconds and may run past one day, up to the validator's upper bound
                // of 86400*4 + 4*3600 - 60, so Hour is not wrapped at 24. For example, 90000
                // seconds gives hour 25.
                return Time == null
                    ? null
                    : (Time + 30)/3600;
            }
        }

        /// <summary>
        /// Минуты прохождения.
        /// </summary>        
        public int? Min
        {
            get
            {
                int? result = null;
                if (Time != null)
                {
                    // Minutes within the hour, rounded to the nearest minute, with 30 seconds or
                    // more rounding up. For example, 3690 seconds gives 61 - 60 = 1, and 90
                    // seconds past that rounds up to 2.
                    result = Time/60 - Hour*60;
                    if (Time%60 >= 30)
                    {
                        // In the last half minute of an hour Hour has already moved on, so the
                        // minute comes to 0: 3599 seconds gives hour 1 and minute 0.
                        result = result + 1;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Опорная точка/остановка/т.сбора.
        /// </summary>
        [NotNullValidator(MessageTemplate = "0$Domain_PassingTime_NodeNull")]
        public Node Node
        {
            get { return Get<Node>(NodeFieldIndex); }
            set
            {
                Set(NodeFieldIndex, value);
                OnPropertyChanged("Node");
            }
        }

        /// <summary>
        /// Признак используемости.
        /// </summary>
        public bool IsUsed
        {
            get { return Get<bool>(IsUsedFieldIndex); }
            set
            {
                Set(IsUsedFieldIndex, value);
                OnPropertyChanged("IsUsed");
            }
        }

        /// <summary>
        /// Признак разгона, только для опорных точек.
        /// </summary>
        public bool IsReliefPoint
        {
            get { return Get<bool>(IsReliefPointFieldIndex); }
            set
            {
                Set(IsReliefPointFieldIndex, value);
                OnPropertyChanged("IsReliefPoint");
            }
        }

        /// <summary>
        /// Рейс.
        /// </summary>
        public Trip Trip
        {
            // The trip is the parent element, not a stored field. The cast throws if the parent is
            // some other element type, and it gives null when there is no parent.
            get { return (Trip) Parent; }
        }
    }
}
