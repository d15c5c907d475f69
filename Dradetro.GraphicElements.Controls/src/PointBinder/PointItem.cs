/*
 * Traces a closed polar curve one point per GeneratePoint call: a parameter runs from -π to π,
 * each call adds one point, and IsFinished becomes true once the range is used up. Changes to the
 * point list are reported as changes to Points; call Init to start again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace PointBinder
{
   internal class PointItem : INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler PropertyChanged;

      private ObservableCollection<Point> _points = new ObservableCollection<Point>();

      private void _points_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
      {
        if( PropertyChanged != null )
         PropertyChanged( this, new PropertyChangedEventArgs( "Points" ) );
      }

      public ReadOnlyObservableCollection<Point> Points
      {
         get
         {
            // Returns a new read-only wrapper on each get, so callers can watch the points but not
            // change them.
            return new ReadOnlyObservableCollection<Point>( _points );
         }
      }

      private bool _isFinished = true;
      public bool IsFinished
      {
         get
         {
            return _isFinished;
         }
         private set
         {
            _isFinished = value;
            if( PropertyChanged != null )
               PropertyChanged( this, new PropertyChangedEventArgs( "IsFinished" ) );
         }
      }

      private int _maxPoints = 100;
      private double _tFactor;

      public PointItem()
      {
         _points.CollectionChanged += _points_CollectionChanged;

         Init();
      }

      public void Init()
      {
         _tFactor = -System.Math.PI;
         _points.Clear();
         // Set through the field, so no IsFinished change is raised here.
         _isFinished = false;
      }

      public void GeneratePoint( double maxWidth, double maxHeight )
      {
         if( _tFactor >= System.Math.PI )
         {
            IsFinished = true;
            return;
         }

         // The radius scales with maxWidth / 10; for example, at t = -π/2, sin is -1, so r is 0
         // and the point sits at the center.
         var r = ( 1 + System.Math.Sin( _tFactor ) ) * ( 1 + 0.9 * System.Math.Cos( 8 * _tFactor ) ) * ( 1 + 0.1 * System.Math.Cos( 24 * _tFactor ) ) * ( ( maxWidth ) / 10 );
         var point = new Point( maxWidth / 2 + r * System.Math.Cos( _tFactor ),
                                maxHeight / 2 - r * System.Math.Sin( _tFactor ) );

         AddPoint( point );

         // A step of π/100 covers -π to π in about 200 calls.
         _tFactor += System.Math.PI / _maxPoints;
      }

      public void AddPoint( Point point )
      {
         _points.Add( point );
      }
   }
}
