// Stand-in for Microsoft.Office.Interop.Excel (Excel's COM interop, which needs Excel installed).
// It holds only the members that the client's XLSX export calls and writes the workbook through
// ClosedXML. As in the interop, a cell indexer is dynamic: reading gives a Range, assigning sets
// the cell's value.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    /// <summary>The program: its open workbooks and the window of the active sheet.</summary>
    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }

        internal Workbook ActiveWorkbook { get; set; }

        public Window ActiveWindow
        {
            get { return ActiveWorkbook == null ? null : ActiveWorkbook.ActiveSheet.Window; }
        }
    }

    public class Workbooks
    {
        private readonly Application _application;

        internal Workbooks(Application application)
        {
            _application = application;
        }

        /// <summary>A new workbook of one sheet, which becomes the active workbook.</summary>
        public Workbook Add(object template = null)
        {
            Workbook workbook = new Workbook(_application);
            _application.ActiveWorkbook = workbook;
            return workbook;
        }
    }

    public class Workbook
    {
        internal readonly XLWorkbook Book = new XLWorkbook();

        internal Workbook(Application application)
        {
            Application = application;
            Worksheets = new Sheets(this);
            ActiveSheet = new Worksheet(this, Book.Worksheets.Add("Sheet1"));
        }

        public Application Application { get; private set; }
        public Sheets Worksheets { get; private set; }
        internal Worksheet ActiveSheet { get; set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            Book.SaveAs((string)Filename);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            Book.Dispose();
            if (Application.ActiveWorkbook == this)
                Application.ActiveWorkbook = null;
        }
    }

    public class Sheets
    {
        private readonly Workbook _workbook;
        private readonly Dictionary<IXLWorksheet, Worksheet> _sheets = new Dictionary<IXLWorksheet, Worksheet>();

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        internal Worksheet Wrap(Worksheet sheet)
        {
            _sheets[sheet.Sheet] = sheet;
            return sheet;
        }

        /// <summary>The sheet at the 1-based position.</summary>
        public Worksheet this[int index]
        {
            get { return _sheets[_workbook.Book.Worksheet(index)]; }
        }

        /// <summary>A new sheet before the active one, which becomes the active sheet.</summary>
        public Worksheet Add()
        {
            int number = _workbook.Book.Worksheets.Count + 1;
            while (_workbook.Book.Worksheets.Contains("Sheet" + number))
                number++;
            IXLWorksheet sheet = _workbook.Book.Worksheets.Add("Sheet" + number, _workbook.ActiveSheet.Sheet.Position);
            _workbook.ActiveSheet = new Worksheet(_workbook, sheet);
            return _workbook.ActiveSheet;
        }
    }

    public class Worksheet
    {
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Sheet = sheet;
            Application = workbook.Application;
            Window = new Window(sheet);
            workbook.Worksheets.Wrap(this);
        }

        public Application Application { get; private set; }
        internal Window Window { get; private set; }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        public Range Cells { get { return new Range(Sheet, 1, 1, int.MaxValue, int.MaxValue); } }
        public Range Columns { get { return new Range(Sheet, 1, 1, 0, int.MaxValue); } }
        public Range Rows { get { return new Range(Sheet, 1, 1, int.MaxValue, 0); } }
    }

    /// <summary>The window of a sheet: its split position and whether the panes are frozen there.</summary>
    public class Window
    {
        private readonly IXLWorksheet _sheet;

        internal Window(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public int SplitRow { get; set; }
        public int SplitColumn { get; set; }

        public bool FreezePanes
        {
            set
            {
                if (value)
                    _sheet.SheetView.Freeze(SplitRow, SplitColumn);
                else
                    _sheet.SheetView.Freeze(0, 0);
            }
        }
    }

    /// <summary>
    /// A block of cells from (row, column): rows x columns cells; 0 rows stands for whole
    /// columns, 0 columns for whole rows.
    /// </summary>
    public class Range
    {
        private readonly IXLWorksheet _sheet;
        private readonly int _row, _column, _rows, _columns;

        internal Range(IXLWorksheet sheet, int row, int column, int rows, int columns)
        {
            _sheet = sheet;
            _row = row;
            _column = column;
            _rows = rows;
            _columns = columns;
        }

        /// <summary>Reading gives the cell at (row, column) of this range; assigning sets its value.</summary>
        public dynamic this[int row, int column]
        {
            get { return new Range(_sheet, _row + row - 1, _column + column - 1, 1, 1); }
            set { _sheet.Cell(_row + row - 1, _column + column - 1).Value = ToCellValue(value); }
        }

        /// <summary>Of Columns: the column at that index; of Rows: the row.</summary>
        public Range this[int index]
        {
            get
            {
                return _rows == 0 ? new Range(_sheet, 1, _column + index - 1, 0, 1)
                    : new Range(_sheet, _row + index - 1, 1, 1, 0);
            }
        }

        public ResizedRange Resize { get { return new ResizedRange(this); } }

        /// <summary>Sets every cell of the range to the value.</summary>
        public object Value
        {
            set
            {
                for (int r = 0; r < _rows; r++)
                    for (int c = 0; c < _columns; c++)
                        _sheet.Cell(_row + r, _column + c).Value = ToCellValue(value);
            }
        }

        /// <summary>Sets the cells from a two-dimensional array, or every cell to a single value.</summary>
        public object Value2
        {
            set
            {
                object[,] values = value as object[,];
                if (values == null)
                {
                    Value = value;
                    return;
                }
                int rowBase = values.GetLowerBound(0), columnBase = values.GetLowerBound(1);
                for (int r = 0; r < Math.Min(_rows, values.GetLength(0)); r++)
                    for (int c = 0; c < Math.Min(_columns, values.GetLength(1)); c++)
                        _sheet.Cell(_row + r, _column + c).Value = ToCellValue(values[rowBase + r, columnBase + c]);
            }
        }

        public object NumberFormat
        {
            set
            {
                string format = Convert.ToString(value);
                if (_rows == 0)
                    _sheet.Columns(_column, _column + _columns - 1).Style.NumberFormat.Format = format;
                else if (_columns == 0)
                    _sheet.Rows(_row, _row + _rows - 1).Style.NumberFormat.Format = format;
                else
                    _sheet.Range(_row, _column, _row + _rows - 1, _column + _columns - 1).Style.NumberFormat.Format = format;
            }
        }

        public class ResizedRange
        {
            private readonly Range _range;

            internal ResizedRange(Range range)
            {
                _range = range;
            }

            public Range this[int rows, int columns]
            {
                get { return new Range(_range._sheet, _range._row, _range._column, rows, columns); }
            }
        }

        private static XLCellValue ToCellValue(object value)
        {
            if (value == null || value is DBNull)
                return Blank.Value;
            if (value is string)
                return (string)value;
            if (value is DateTime)
                return (DateTime)value;
            if (value is TimeSpan)
                return (TimeSpan)value;
            if (value is bool)
                return (bool)value;
            if (value is IConvertible && !(value is char))
                return Convert.ToDouble(value);
            return value.ToString();
        }
    }
}
