namespace LanvoLor.Reports.LineDataSetTableAdapters {
    
    public class LineDataSet {
        
        public LineDataSet() {
        }
    }
}
