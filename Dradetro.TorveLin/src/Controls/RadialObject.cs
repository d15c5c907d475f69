using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using Dradetro.TorveLin.Drawing;

namespace Dradetro.TorveLin.Controls {
	/// <summary>
	/// Defines an object which represents a visual indication of a value as an angular offset from a value
	/// of zero, along a circular perimeter. Ranges in size from a hollow ring through to a pie slice.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class RadialObject : IDisposable {
		double _angle, _angleScale, _maxValue, _minValue, _threeSixyValue, _value, _valueScale, _zeroValue;
		Percent _innerRadius, _outerRadius;
		bool _isDisposed, _visible;
		PointF _origin;
		protected Angle _width;
		Matrix _rotationTransform;

		public static readonly RadialObject Null;

		protected readonly object SyncRoot;

		static RadialObject() {
			Null = new NullRadial();
		}

		public RadialObject(double minValue, double maxValue, Percent innerRadius, Percent outerRadius)
			: this(minValue, minValue, maxValue, maxValue, innerRadius, outerRadius, PointF.Empty) { }

		/// <summary>
		/// Throws unless minValue &lt;= zeroValue &lt;= maxValue; threeSixtyValue is not
		/// range-checked.
		/// </summary>
		public RadialObject(double minValue, double zeroValue, double maxValue, double threeSixtyValue, Percent innerRadius, Percent outerRadius, PointF origin) {
			_origin = PointF.Empty;
			_visible = true;
			// Placeholders until the checks pass; _value starts at double.MinValue so the later
			// Value = minValue differs and rotates.
			_minValue = double.MinValue;
			_maxValue = double.MinValue;
			_threeSixyValue = 100;
			_value = double.MinValue;

			_rotationTransform = new Matrix();
			SyncRoot = new object();

			if(minValue > maxValue)
				throw new ArgumentException("Parameters are invalid: minValue cannot be greater than maxValue");

			if(zeroValue < minValue || zeroValue > maxValue)
				throw new ArgumentException("Parameters are invalid: zeroValue must be between minValue and maxValue");

			_minValue = minValue;
			_zeroValue = zeroValue;
			_maxValue = maxValue;
			_threeSixyValue = threeSixtyValue;

			// Degrees per unit, 360 / (2 * threeSixtyValue - minValue - maxValue). With min 0, max
			// 100 and threeSixty 100, as the short constructor passes, this is 360 / 100 = 3.6.
			_valueScale = 360 / (threeSixtyValue - (minValue - (threeSixtyValue - maxValue)));
			_angleScale = 1 / _valueScale;

			_innerRadius = innerRadius;
			_outerRadius = outerRadius;

			_origin = origin;

			// Must follow the scale and zero assignments, since the setter calls RotateTo, which
			// reads both.
			Value = minValue;
		}

		/// <summary>
		/// Indicates whether or not the supplied angle is within the arc of the object.
		/// </summary>
		/// <param name="angle">The angle to check.</param>
		/// <returns>true if the angle is within the object's arc; otherwise, false.</returns>
		public bool ArcContains(Angle angle) {
			// The arc is centred on Angle and spans Width / 2 each side, both normalized.
			var startAngle = new Angle(Angle.DecimalDegrees - (Width.DecimalDegrees / 2)).Normalize().DecimalDegrees;
			var endAngle = new Angle(Angle.DecimalDegrees + (Width.DecimalDegrees / 2)).Normalize().DecimalDegrees;
			var test = angle.Normalize().DecimalDegrees;

			// The arc crosses 0 degrees. With start 350 and end 10, end becomes 370, and a test of
			// 5 becomes 365 so it falls inside.
			if(endAngle < startAngle) {
				endAngle += 360;

				if(test < startAngle)
					test += 360;
			}

			return (test >= startAngle && test <= endAngle);
		}

		/// <summary>
		/// With min 0 and max 100 this returns 50, the midpoint.
		/// </summary>
		internal static double Calculate0Value(double minValue, double maxValue) {
			var _range = maxValue - minValue;
			return (_range * .5) + minValue;
		}

		/// <summary>
		/// With min 0 and max 100 this returns 125, a quarter of the range past max.
		/// </summary>
		internal static double Calculate360Value(double minValue, double maxValue) {
			var _range = maxValue - minValue;
			return maxValue + (_range * .25);
		}

		/// <summary>
		/// Both results of Calculate0Value and Calculate360Value in one pass.
		/// </summary>
		internal static void CalculateProximals(double minValue, double maxValue, out double zeroValue, out double threeSixtyValue) {
			var _range = maxValue - minValue;

			zeroValue = (_range * .5) + minValue;
			threeSixtyValue = maxValue + (_range * .25);
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes the resources and surface area of this instance.
		/// </summary>
		public void Dispose() {
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Releases resources owned by this instance; valid overrides should call the
		/// base class implementation.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			// The flag stops a second call from disposing the matrix again, including the
			// finalizer path.
			if(!_isDisposed) {
				// Dispose of resources here.
				_rotationTransform.Dispose();
			}

			if(disposing) {
				// Dispose of managed resources here.
				_rotationTransform = null;
			}

			_isDisposed = true;
		}

		~RadialObject() {
			Dispose(false);
		}

		#endregion

		/// <summary>
		/// Hidden objects skip OnPaint, so their rotation is not applied to the buffer.
		/// </summary>
		internal void InvokePaint(GraphicsContextBase buffer) {
			if(Visible)
				OnPaint(buffer);
		}

		internal void InvokeResize(Matrix reverseTransform, Matrix worldTransform) {
			OnResize(reverseTransform, worldTransform);
		}

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event EventHandler Invalidated;
		protected virtual void OnInvalidated() {
			if(Invalidated != null)
				Invalidated(this, new EventArgs());
		}

		protected virtual void OnPaint(GraphicsContextBase buffer) {
			// Overrides should call this first so their drawing is rotated to the current value.
			buffer.Graphics.MultiplyTransform(_rotationTransform);
		}

		protected virtual void OnResize(Matrix reverseTransform, Matrix worldTransform) { }

		protected void RotateTo(double value) {
			// An offset of (value - zeroValue) * 3.6 gives 90 degrees for value 25 and zero 0,
			// turning about _origin.
			var a = (value - _zeroValue) * _valueScale;

			_angle = a;

			// Reset so each rotation replaces the previous one rather than adding to it.
			_rotationTransform.Reset();
			_rotationTransform.RotateAt((float)_angle, _origin);
		}

		/// <summary>
		/// Gets the angle of the object.
		/// </summary>
		public Angle Angle
		{ get { return new Angle(_angle); } }

		/// <summary>
		/// Gets the scale.
		/// </summary>
		protected double AngleScale
		{ get { return _angleScale; } }

		/// <summary>
		/// Gets or sets the inner radius of the object.
		/// </summary>
		public Percent InnerRadius
		{ get { return _innerRadius; } protected set { _innerRadius = value; } }

		/// <summary>
		/// Gets a value indicating whether or not the object has had its resources disposed.
		/// </summary>
		public bool IsDisposed
		{ get { return _isDisposed; } }

		/// <summary>
		/// Gets the maximum value of the object.
		/// </summary>
		public double MaximumValue
		{ get { return _maxValue; } }

		/// <summary>
		/// Gets the minimum value of the object.
		/// </summary>
		public double MinimumValue
		{ get { return _minValue; } }

		/// <summary>
		/// Gets or sets the outer radius of the object.
		/// </summary>
		public Percent OuterRadius
		{ get { return _outerRadius; } protected set { _outerRadius = value; } }

		protected Matrix RotationTransform
		{ get { return _rotationTransform; } }

		/// <summary>
		/// Gets or sets the value of the object.
		/// </summary>
		public virtual double Value {
			get { return _value; }

			set {
				// Out-of-range values throw before any state changes; equal values raise no
				// Invalidated event.
				if(value > _maxValue || value < _minValue)
					throw new ArgumentOutOfRangeException("Value", String.Format("Value must be between {0} and {1}", _minValue, _maxValue));

				if(!value.Equals(_value)) {
					_value = value;
					RotateTo(_value);
					OnInvalidated();
				}
			}
		}

		/// <summary>
		/// Gets the scale.
		/// </summary>
		protected double ValueScale
		{ get { return _valueScale; } }

		/// <summary>
		/// Gets or sets a value indicating whether or not the object is visible.
		/// </summary>
		public virtual bool Visible {
			get { return _visible; }

			set {
				if(!_visible.Equals(value)) {
					_visible = value;
					OnInvalidated();
				}
			}
		}

		/// <summary>
		/// Gets the angular width of the object.
		/// </summary>
		public Angle Width
		{ get { return _width; } protected set { _width = value; } }

		public virtual double ZeroValue {
			get { return _zeroValue; }

			set {
				if(value > _maxValue || value < _minValue)
					throw new ArgumentOutOfRangeException("Value", String.Format("Value must be between {0} and {1}", _minValue, _maxValue));

				if(!value.Equals(_zeroValue)) {
					_zeroValue = value;
					// The stored value is re-rotated against the new zero point.
					RotateTo(_value);
					OnInvalidated();
				}
			}
		}
	}
}
