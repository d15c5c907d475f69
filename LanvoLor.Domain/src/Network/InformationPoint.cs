/*
 * Represents a described, timed point. Description, Time, Hour and Min are held in field slots of
 * the base element, reached through indexes that the static constructor looks up once from
 * GL.Model.InformationPointType. Each setter stores its value and then raises PropertyChanged.
 * Setting Time also derives Hour and Min by rounding the seconds to the nearest minute.
 * ValidateTimes runs as self-validation and compares Time across the information points of the
 * parent Node.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Dradetro.FieldValues.Base;
using Dradetro.FieldValues.Changes;

namespace LanvoLor.Domain.Network
{
	[Serializable()]
	[HasSelfValidation]
	public sealed class InformationPoint : GLElement
	{
		#region Field Indexes
		/// <summary>
		/// These are slot indexes into the base element's field storage. The static constructor
		/// fills them before any instance exists, and the property getters and setters pass them to
		/// Get and Set.
		/// </summary>
		public static int DescriptionFieldIndex;
		public static int TimeFieldIndex;
		#endregion

        public static int HourFieldIndex;
        public static int MinFieldIndex;

        #region Entity Type
		public static EntityType EntityType;
		#endregion

		#region Field Properties
		[NotNullValidator(MessageTemplate = "0$Domain_InformationPoint_Description_Empty"),
         StringLengthValidator(0, 0, Negated = true, MessageTemplate = "1$Domain_InformationPoint_Description_Empty")]
		public string Description
		{
			get
			{
				return Get<string>(DescriptionFieldIndex);
			}
			set
			{
				Set(DescriptionFieldIndex, value);
				OnPropertyChanged("Description");
			}
		}

        [NotNullValidator(MessageTemplate = "0$Domain_InformationPoint_Time_Empty"),
         RangeValidator(0, RangeBoundaryType.Inclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "1$Domain_InformationPoint_Time_Empty")]
		public int? Time
		{
			get
			{
				return Get<int?>(TimeFieldIndex);
			}
			set
			{
                // With a null value, Hour and Min keep their previous values and only Time is
                // cleared.
                if (value.HasValue)
                {
                    // Time is a count of seconds split into whole hours and minutes. For 3690,
                    // Hour is 1 and Min is 61 - 60 = 1, then the 30 leftover seconds round Min up
                    // to 2.
                    Hour = (value / 3600).Value;
                    var hoursMinutes = (value / 60);
                    Min = hoursMinutes.Value - (Hour * 60);
                    if (value % 60 >= 30)
                    {
                        Min += 1;
                        // Rounding can carry into the hour. 3599 gives Hour 0 and Min 59, the 59
                        // leftover seconds push Min to 60, and that becomes Hour 1, Min 0.
                        if (Min == 60)
                        {
                            Hour += 1;
                            Min = 0;
                        }
                    }
                }
				// Hour and Min are stored before Time, so their PropertyChanged events fire ahead
				// of the one for Time.
				Set(TimeFieldIndex, value);
				OnPropertyChanged("Time");
			}
		}

        public int Hour
		{
			get
			{
				return Get<int>(HourFieldIndex);
			}
			set
			{
				Set(HourFieldIndex, value);
				OnPropertyChanged("Hour");
			}
		}

        public int Min
		{
			get
			{
				return Get<int>(MinFieldIndex);
			}
			set
			{
				Set(MinFieldIndex, value);
				OnPropertyChanged("Min");
			}
		}

		#endregion

        /// <summary>
        /// This plain auto-property sits outside the field slots, so setting it goes through no Set
        /// call and raises no PropertyChanged.
        /// </summary>
        public bool IsCopy { get; set; }

		static InformationPoint()
		{
			EntityType = GL.Model.InformationPointType;
			DescriptionFieldIndex = EntityType.GetIndex("Description");
			TimeFieldIndex = EntityType.GetIndex("Time");
            HourFieldIndex = EntityType.GetIndex("Hour");
            MinFieldIndex = EntityType.GetIndex("Min");
		}

		public InformationPoint(int id) : base(GL.Model.InformationPointType, id)
		{
		}

		public InformationPoint(IDomainWorld world) : base(world, GL.Model.InformationPointType)
		{
		}

		/// <summary>
		/// Checks Time uniqueness across all information points of the parent Node. Each repeated
		/// time adds one result, reported against this point. Siblings with no Time are skipped.
		/// Points with no parent are not checked.
		/// </summary>
		[SelfValidation]
		public void ValidateTimes(ValidationResults results)
		{
            if (Parent != null)
            {
                // Every sibling of the parent Node is read, not only the ones sharing this point's
                // Time. With three siblings at 60, the first is recorded and each of the other two
                // adds a result naming this point.
                var infoPointsEnumerator = ((Node)Parent).InformationPoints.GetEnumerator();
                var validatedTimes = new System.Collections.Generic.List<int>();
                while (infoPointsEnumerator.MoveNext())
                {
                    var infoPoint = infoPointsEnumerator.Current;
                    if (!infoPoint.Time.HasValue)
                    {
                        continue;
                    }
                    if (!validatedTimes.Contains(infoPoint.Time.Value))
                    {
                        validatedTimes.Add(infoPoint.Time.Value);
                    }
                    else
                    {
                        results.AddResult(new ValidationResult("Domain_Node_InformationPointDuplicatedTime", this, "Time", null, null));
                    }
                }
            }
		}
	}
}
