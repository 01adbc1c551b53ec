/*
 * Builds an Excel workbook in the file system service's cache directory from a control report
 * payload and returns its location as a URI. Encode creates the document and its stylesheet, then
 * builds three sheets in a fixed order: overview, events and menus. Each sheet goes through
 * CreateSheetData, which writes a bold header row followed by one row of mapped strings per item.
 * AddSheet then sizes the columns from the longest text in each column and registers the sheet
 * under the next id. Each string becomes a cell typed as number, boolean or text by parsing it
 * with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.IO;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BlueControl.Core.Sharing.ControlReport.Encode
{
    /// <summary>
    /// Keeps the sheet id counter as instance state, which is why Encode resets it at the start of
    /// every call.
    /// </summary>
    public class ControlReportExcelEncoder : IEncoder<ControlReportExcelEncoderInput, Uri>
    {
        /// <summary>
        /// Position of the header format in the CellFormats list built by GenerateStylesheet, so it
        /// must stay in step with that order. FindCharacterCountsForColumns also uses it to
        /// recognise header cells.
        /// </summary>
        private const int HeaderCellStyleIndex = 1;
        private const double FontSize = 11d;

        // Numbers 0-9 are the widest digits.
        // https://docs.microsoft.com/en-us/dotnet/api/documentformat.openxml.spreadsheet.column?view=openxml-2.8.1#remarks
        private const double FontMaximumDigitWidth = 7d;
        /// <summary>
        /// Padding in pixels and the 1/256 rounding step used by CalculateWidth.
        /// </summary>
        private const int ColumnWidthPadding = 5;
        private const int ColumnWidthFactor = 256;
        /// <summary>
        /// Upper bound for any column width. Character counts of 60 or more give a width above it
        /// and are capped in CreateColumns.
        /// </summary>
        private const double MaxColumnWidth = 60d;

        // Use a zero width space to make Excel identify a cell value as string even though it is a number. The zero width space is not displayed.
        private const char ZeroWidthSpace = '\u200B';

        private readonly IFileSystemService _fileSystem;

        /// <summary>
        /// Incremented before each sheet is added, which gives the sheets the ids 1, 2 and 3 in the
        /// order Encode adds them.
        /// </summary>
        private UInt32Value _currentSheetId = 0;

        public ControlReportExcelEncoder(IFileSystemService fileSystem)
        {
            Guard.NotNull(fileSystem, nameof(fileSystem));

            _fileSystem = fileSystem;
        }

        public Uri Encode(ControlReportExcelEncoderInput input)
        {
            string fileName = input.FileName;
            ControlReportPayload controlReportPayload = input.ControlReportPayload;

            // Resetting here makes each workbook's sheet ids start at 1 again when the same
            // encoder instance is reused.
            _currentSheetId = 0;

            // The file name is used exactly as given, relative to the cache directory.
            string path = _fileSystem.Path.Combine(_fileSystem.CacheDirectory, fileName);

            SpreadsheetDocument document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook);

            Workbook workbook = new Workbook();

            WorkbookPart workbookPart = document.AddWorkbookPart();
            workbookPart.Workbook = workbook;

            // Header cells refer to entries of this stylesheet by index, so it must contain the
            // formats GenerateStylesheet builds.
            WorkbookStylesPart workbookStylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
            workbookStylesPart.Stylesheet = GenerateStylesheet();
            workbookStylesPart.Stylesheet.Save();

            Sheets sheets = workbook.AppendChild(new Sheets());

            // The order of these three calls sets both the tab order and the sheet ids.
            AddSheet(document, sheets, CreateSheetData(controlReportPayload.Overview, OverviewHeader(), MapOverviewToRow), Strings.ServiceAndMaintenanceOverviewTitle);
            AddSheet(document, sheets, CreateSheetData(controlReportPayload.Events, EventsHeader(), MapEventToRow), Strings.ServiceAndMaintenanceEventfeedTitle);
            AddSheet(document, sheets, CreateSheetData(controlReportPayload.Menus, MenusHeader(), MapMenuToRow), Strings.ServiceAndMaintenanceSettingsTitle);

            workbook.Save();

            // Closing the document flushes it to path, and the copy below reads that file, so the
            // copy must come after the close.
            document.Close();
            document.Dispose();

            // MockFileSystemService acts differently
            if (_fileSystem.GetType().Name == "MockFileSystemService")
            {
                // Copies the bytes written to disk at path into the injected file system at the
                // same path.
                using (Stream source = File.OpenRead(path))
                using (Stream target = _fileSystem.File.OpenWrite(path))
                {
                    source.CopyTo(target);
                }
            }

            // The combined path must be absolute, because new Uri throws on a relative path.
            return new Uri(path);
        }

        /// <summary>
        /// Index 0 in each collection is the default look used by data cells, which set no
        /// StyleIndex. Index 1 is the bold header with a thin bottom border.
        /// </summary>
        private Stylesheet GenerateStylesheet()
        {
            Font normalFont = new Font(
                new FontSize
                {
                    Val = FontSize
                }
            );

            Font headerFont = new Font(
                new FontSize
                {
                    Val = FontSize
                },
                new Bold()
            );

            Fonts fonts = new Fonts(normalFont, headerFont);

            Border normalBorder = new Border();

            Border headerBorder = new Border(
                new BottomBorder(
                    new Color
                    {
                        Auto = true
                    }
                )
                {
                    Style = BorderStyleValues.Thin
                }
            );

            Borders borders = new Borders(normalBorder, headerBorder);

            // Assinging a font / border here wont have any effect if they're not ordered in the way these collections are ordered.
            // Because the CellFormat knows nothing about what font we want it to use and can not reference the font we've defined above, it internally seems to be ordered in the way the fonts / borders collections are ordered
            CellFormat normalCellFormat = new CellFormat
            {
                FontId = 0,
                ApplyFont = true
            };

            CellFormat headerCellFormat = new CellFormat
            {
                FontId = 1,
                BorderId = 1,
                ApplyFont = true,
                ApplyBorder = true
            };

            CellFormats cellFormats = new CellFormats(normalCellFormat, headerCellFormat);

            return new Stylesheet(fonts, borders, cellFormats);
        }

        /// <summary>
        /// Columns is placed before the sheet data, the order the worksheet schema requires. The
        /// worksheet part gets a relationship id, and the Sheet entry uses that id to point at it.
        /// </summary>
        private void AddSheet(SpreadsheetDocument document, Sheets sheets, SheetData data, string name)
        {
            Columns columns = CreateColumns(data);
            Worksheet sheet = new Worksheet(columns, data);

            WorkbookPart workbookPart = document.WorkbookPart;
            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = sheet;

            Sheet worksheet = new Sheet {
                Id = workbookPart.GetIdOfPart(worksheetPart),
                SheetId = ++_currentSheetId,
                Name = name
            };

            sheets.AppendChild(worksheet);
        }

        /// <summary>
        /// Creates columns dynamically going by the string with the highest characters in a column.
        /// </summary>
        /// <returns>The columns.</returns>
        private Columns CreateColumns(SheetData sheetData)
        {
            Columns columns = new Columns();

            foreach (KeyValuePair<uint, uint> columnMaximumCharactersCount in FindCharacterCountsForColumns(sheetData))
            {
                // Column Min and Max are 1-based, so the 0-based position from the counts is
                // shifted by one.
                uint columnNumber = columnMaximumCharactersCount.Key + 1;
                double width = CalculateWidth(columnMaximumCharactersCount.Value);

                if (width > MaxColumnWidth)
                {
                    width = MaxColumnWidth;
                }

                // Min and Max are equal, so each Column element covers exactly one column.
                columns.AppendChild(new Column
                {
                    BestFit = true,
                    Min = columnNumber,
                    Max = columnNumber,
                    CustomWidth = true,
                    Width = width
                });
            }

            return columns;
        }

        /// <summary>
        /// This method takes a character count and turns it into a column width.
        /// Width Calculation:
        ///         width = Truncate([{Number of Characters} * {Maximum Digit Width} + {5 pixel padding}]/{Maximum Digit Width}*256)/256
        /// </summary>
        /// <returns>The column width for the number of characters passed.</returns>
        /// <param name="numberOfChars">The number of characters in the column with the most amount of characters. Should usually be the bold characters.</param>
        private static double CalculateWidth(uint numberOfChars)
        {
            // For 10 characters: (10 * 7 + 5) / 7 * 256 = 2742.86, truncated to 2742, then 2742 /
            // 256 gives 10.7109375.
            double result = Math.Truncate((numberOfChars * FontMaximumDigitWidth + ColumnWidthPadding) / FontMaximumDigitWidth * ColumnWidthFactor) / ColumnWidthFactor;

            return result;
        }

        /// <summary>
        /// Finds the highest character count per column in the table (cells and column headers).
        /// The column header formatting is also taken into account, as font weight and size affect how much space is required to show a cell.
        /// </summary>
        /// <returns>The highest character count per column.</returns>
        private Dictionary<uint, uint> FindCharacterCountsForColumns(SheetData sheetData)
        {
            // Keys are the 0-based position of a cell within its row, not a cell reference. This
            // works because rows are built without gaps.
            var counts = new Dictionary<uint, uint>();

            IEnumerable<Row> allRows = sheetData.Elements<Row>();

            foreach (Row allRow in allRows)
            {
                // Rows can have different lengths, so a column's maximum only counts the rows that
                // reach that column.
                Cell[] cells = allRow.Elements<Cell>().ToArray();

                for (uint columnIndex = 0; columnIndex < cells.Length; columnIndex++)
                {
                    Cell cell = cells[columnIndex];

                    // A missing value counts as zero characters. The count includes the zero width
                    // space that NewCell appends to large integers.
                    uint currentCellCharactersCount = (uint) (cell.CellValue?.InnerText ?? string.Empty).Length;

                    // Headers are set in CreateHeaderRow
                    if (cell.StyleIndex != null && cell.StyleIndex == HeaderCellStyleIndex)
                    {
                        // Increase one character to show the column sort indicator, which is shown next to the column header's sting.
                        // ↕⏷⏶
                        currentCellCharactersCount++;
                    }

                    // Example: the header "Value" counts 6 and a data cell "12345678" counts 8, so
                    // the column keeps 8.
                    if (!counts.ContainsKey(columnIndex) || currentCellCharactersCount > counts[columnIndex])
                    {
                        counts[columnIndex] = currentCellCharactersCount;
                    }
                }
            }

            return counts;
        }

        private IEnumerable<string> OverviewHeader()
        {
            yield return Strings.CommonTitle;
            yield return Strings.CommonValue;
            yield return Strings.ServiceAndMaintenanceHeaderColumnSinceLastMaintenance;
        }

        /// <summary>
        /// The checks run in order and the first match wins. Two-value models leave the third
        /// column empty, and any other model gives a single cell from ToString.
        /// </summary>
        private IEnumerable<string> MapOverviewToRow(BaseItemViewModel model)
        {
            if (model is ValueInfoMaintenanceViewModel maintenanceModel)
            {
                yield return maintenanceModel.Label;
                yield return maintenanceModel.Value;
                yield return maintenanceModel.SinceLastMaintenanceValue;
            }
            else if (model is ValueInfoViewModel infoModel)
            {
                yield return infoModel.Label;
                yield return infoModel.Value;
            }
            else if (model is DoorCyclesViewModel doorCyclesModel)
            {
                yield return doorCyclesModel.LabelDoorCycles;
                // Cycle counts use the invariant culture so that DetectCellType parses them as
                // numbers.
                yield return doorCyclesModel.CyclesSinceInitialCommissioning.ToString(CultureInfo.InvariantCulture);
                yield return doorCyclesModel.CyclesSinceLastMaintenance.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                yield return model.ToString();
            }
        }

        private IEnumerable<string> EventsHeader()
        {
            yield return Strings.Time;
            yield return Strings.ReportEventfeedEventtype;
            yield return Strings.ReportEventfeedDescription1;
            yield return Strings.ReportEventfeedDescription2;
        }

        /// <summary>
        /// Anything that is not an EventViewModel yields no values, and CreateSheetData then drops
        /// the row. Every other row starts with the date and the localized type. The subtype checks
        /// add the description columns, so a row has two to four cells.
        /// </summary>
        private IEnumerable<string> MapEventToRow(EventBaseViewModel eventData)
        {
            if (!(eventData is EventViewModel eventModel))
            {
                yield break;
            }

            yield return eventModel.FormattedDate;

            var localizedEventType = new LocalizedEventType(eventModel.EventType, Strings.LanguageBinder);
            yield return localizedEventType.ToString();

            if (eventData is DailyRidesEventViewModel dailyRidesModel)
            {
                yield return dailyRidesModel.Text;
                yield break;
            }

            if (eventData is LabelledEventViewModel labelledModel)
            {
                yield return labelledModel.Text;
                yield break;
            }

            if (eventData is MenuHistoryEventViewModel menuHistoryModel)
            {
                yield return $"{menuHistoryModel.MenuNumber} {menuHistoryModel.Title}";
                yield return $"{menuHistoryModel.OldValue.ValueRepresentation} {menuHistoryModel.OldValue.Text} → {menuHistoryModel.NewValue.ValueRepresentation} {menuHistoryModel.NewValue.Text}";
                yield break;
            }

            if (eventData is WarningEventViewModel warningModel)
            {
                yield return $"{warningModel.MainGroup.Number} {warningModel.MainGroup.Description}";

                // The second description column appears only when a sub-warning exists.
                if (warningModel.HasSubWarning)
                {
                    yield return $"{warningModel.SubGroup.Number} {warningModel.SubGroup.Description}";
                }
            }
        }

        private IEnumerable<string> MenusHeader()
        {
            yield return Strings.Menu;
            yield return Strings.CommonTitle;
            yield return Strings.CommonValue;
        }

        private IEnumerable<string> MapMenuToRow(ControlReportMenuViewModel menuData)
        {
            yield return menuData.MenuNumber.ToString();
            yield return menuData.Name;
            yield return menuData.UserReadableValue;
        }

        /// <summary>
        /// The header row is always written, so a sheet with no data still shows its headers. Items
        /// whose mapping returns null or nothing are skipped instead of becoming empty rows.
        /// </summary>
        private SheetData CreateSheetData<T>(IEnumerable<T> data, IEnumerable<string> headerData, Func<T, IEnumerable<string>> mapRow)
        {
            Row header = CreateHeaderRow(headerData);

            var sheetData = new SheetData(header);

            foreach (T item in data)
            {
                string[] rowValues = mapRow(item)?.ToArray();
                if (rowValues == null || rowValues.IsEmpty())
                {
                    continue;
                }

                Row row = CreateDataRow(rowValues);
                sheetData.AppendChild(row);
            }

            return sheetData;
        }

        private Row CreateHeaderRow(IEnumerable<string> values)
        {
            // Header text goes through the same cell typing as data, and then each cell gets the
            // header format.
            Row row = CreateDataRow(values);

            foreach (Cell cell in row.Elements<Cell>())
            {
                cell.StyleIndex = HeaderCellStyleIndex;
            }

            return row;
        }

        private Row CreateDataRow(IEnumerable<string> values)
        {
            var row = new Row();
            // Cells carry no cell reference, so each cell's column follows from its position in
            // the row.
            row.Append(values.Select(NewCell));
            return row;
        }

        private Cell NewCell(string value)
        {
            // Integers above uint.MaxValue, such as 5000000000, get the zero width space appended.
            // That makes the parse in DetectCellType fail, so the cell is stored as text. Smaller
            // integers stay numbers.
            if (RepresentsULongValue(value))
            {
                value = $"{value}{ZeroWidthSpace}";
            }

            var cell = new Cell
            {
                DataType = DetectCellType(value),
                CellValue = new CellValue(value)
            };

            return cell;
        }

        private CellValues DetectCellType(string value)
        {
            // With invariant culture, text with a comma such as "1,000" is not a number. Leading and
            // trailing spaces and exponents such as "1e3" are also accepted.
            if (RepresentsDoubleValue(value))
            {
                return CellValues.Number;
            }

            // Boolean is chosen only for text that fails the number parse and equals True or
            // False, ignoring case.
            return RepresentsBooleanValue(value) ? CellValues.Boolean : CellValues.String;
        }

        private static bool RepresentsDoubleValue(string value)
        {
            return double.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out _);
        }

        private static bool RepresentsBooleanValue(string value)
        {
            return value.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase) || value.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase);
        }

        private static bool RepresentsULongValue(string value)
        {
            // Negative or non-integer text fails this parse and returns false.
            if (!ulong.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong ulongValue))
            {
                return false;
            }

            return ulongValue > uint.MaxValue;
        }
    }
}
